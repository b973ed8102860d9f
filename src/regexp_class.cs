/*
 * Extracts the first capture group of a regular expression from text, either ignoring case or with
 * "." matching newlines. ffprobe output in main_class is parsed with it.
 */
using System;
using System.Text.RegularExpressions;

namespace WpfApp5
{
    public class regexp_class
    {

      
        /// <summary>
        /// Walks every match and keeps group 1 of the last one, ignoring case. No match, or an
        /// invalid pattern (caught and logged), gives "".
        /// </summary>
        public static String reg_chu_kan(String text, String reg)
        {
            String ss = "";
            try
            {
                Regex mm = new Regex(reg, RegexOptions.IgnoreCase);
                for (Match m = mm.Match(text); m.Success; m = m.NextMatch())
                {
                    ss = m.Groups[1].Value;
                }
            }
            catch (System.Exception e3)
            {
                Console.WriteLine(e3.Message + e3.StackTrace);
            }
            return ss;
        }
        /// <summary>
        /// Like reg_chu_kan, but case-sensitive and in Singleline mode, so "." also matches line
        /// breaks and a group can span several lines.
        /// </summary>
        public static String reg_chu_mline(String text, String reg)
        {
            String ss = "";
            try
            {
                Regex mm = new Regex(reg,RegexOptions.Singleline );
                for (Match m = mm.Match(text); m.Success; m = m.NextMatch())
                {
                    ss = m.Groups[1].Value;
                }
            }
            catch (System.Exception e3)
            {
                Console.WriteLine(e3.Message + e3.StackTrace);
            }
            return ss;
        }
    }
}
