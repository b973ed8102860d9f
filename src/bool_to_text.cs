/*
 * Converts between bool values and the text flags "1" and "0"; config_bool_read in main_class uses
 * to_bool.
 */
using System;
using System.Security.Cryptography;

namespace WpfApp5
{
    public class bool_to_text
    {
        /// <summary>
        /// Only "1" yields true; "0", null, an empty string and any other text all yield false.
        /// </summary>
        public static bool to_bool(String text)
        {
            bool FLG=false;
            if (text == "1")
            {
                FLG = true;
            }
            if (text == "0")
            {
                FLG = false;
            }
            return FLG;
        }

        /// <summary>
        /// true gives "1" and false gives "0", so the empty initial value is never returned.
        /// </summary>
        public static String to_st(bool text)
        {
            String FLG = "";
            if (text == true)
            {
                FLG = "1";
            }
            if (text == false)
            {
                FLG = "0";
            }
            return FLG;
        }
    }
}
