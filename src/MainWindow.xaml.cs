/*
 * Main window of a WPF program that takes video and audio file paths by drag and drop, loads
 * encoder and option choices from the exe's appSettings on load, and writes them back on close.
 * Each start button builds a new main_class around this window and runs one of its routines on a
 * worker thread. That code can reach back through the public flag and file-name properties and
 * through textbox_add. The settings keys tie save_config_file and read_config_file together, with
 * the encoder stored as a number from 0 to 7.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using System.Configuration;


namespace WpfApp5
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so every holder of a MainWindow shares the last dropped list; each drop handler
        /// overwrites it with the whole dropped array, not only the path it shows.
        /// </summary>
        private static string[] _strFileName;
        //変数宣言ここまで

        //誰のタイミングでも変数を変える為
        static bool _end_flag = true;
        /// <summary>
        /// Both flags are static behind instance properties, so a main_class given this window
        /// reads and sets the same values from its worker thread; nothing in this class changes
        /// them.
        /// </summary>
        static bool _stop_flag = false;

        /// <summary>
        /// Has the same (string, int) signature as textbox_add.
        /// </summary>
        private delegate void del_mes(string mes_del, int select);


        public MainWindow()
        {
            InitializeComponent();
            // Settings are read only after Loaded, when the XAML radio buttons and check boxes
            // exist; saving is tied to Closed so the last choices are written as the window goes
            // away.
            this.Loaded += Form1_Load;
            this.Closed += new EventHandler(this.formClosing);
         }

        private void formClosing(object sender, EventArgs e)
        {
            save_config_file();
        }


        //誰のタイミングでも変数を変える為
        public  bool end_flag
        {
            get { return _end_flag; }
            set { _end_flag = value; }
        }

        public bool stop_flag
        {
            get { return _stop_flag; }
            set { _stop_flag = value; }
        }



        /// <summary>
        /// mes_sel picks the action: 1 empties the message box, 2 appends mes_val as a new line and
        /// scrolls to it, and any other value only reaches the console. With 1, mes_val is logged
        /// but not shown. It touches WPF controls, so it has to run on the UI thread.
        /// </summary>
        public void textbox_add(String mes_val, int mes_sel)
        {
            Console.WriteLine(mes_val);
            if (mes_sel == 1)//クリア
            {
                textbox_main_mes.Text = "";
            }
            if (mes_sel == 2)//追加
            {
                textbox_main_mes.AppendText(mes_val + Environment.NewLine);
                textbox_main_mes.ScrollToEnd();
            }
           
        }




        /// <summary>
        /// Each start helper runs on its own new foreground thread and builds a fresh main_class
        /// around this window, so two clicks give two runs at once.
        /// </summary>
        void start_thread3()
        {
            main_class main = new main_class(this);
            main.main_sub3();
        }



        void start_thread2()
        {
            main_class main = new main_class(this);
            main.main_sub2();
        }




        void start_thread()
        {
            main_class main = new main_class(this);
            main.main_sub();
        }




        void Form1_Load(object sender, EventArgs e)
        {
            read_config_file();
        }


        //exe設定コンフィグ書き込み
        void save_config_file()
        {
            // When the exe's config file is absent, nothing is written and a message goes to the
            // log box instead.
            if (File.Exists(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile))
            {
                try
                {
                    System.Configuration.Configuration cw = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    var section = cw.AppSettings;

                    int enc_mode = 0;
                    // Settings[...] yields null for a key the file lacks, and the resulting
                    // exception lands in the catch, so keys are only updated, never added. Because
                    // Save comes after all three assignments, one missing key means nothing is
                    // saved.
                    section.Settings["エラー取得"].Value = bool_to_text.to_st(check_error.IsChecked.Value);
                    section.Settings["オーディオをエンコードする"].Value = bool_to_text.to_st(check_audio_enc.IsChecked.Value);

                    // The checks run in order and each one overwrites enc_mode, so the last
                    // checked button wins; with none checked, 0 is saved. For example, radio_h264
                    // alone gives 3.
                    if (radio_qsv.IsChecked == true)
                    {
                        enc_mode = 1;
                    }
                    if (radio_nvenc.IsChecked == true)
                    {
                        enc_mode = 2;
                    }
                    if (radio_h264.IsChecked == true)
                    {
                        enc_mode = 3;
                    }
                    if (radio_h265.IsChecked == true)
                    {
                        enc_mode = 4;
                    }
                    if (radio_copy.IsChecked == true)
                    {
                        enc_mode = 5;
                    }
                    if (radio_h264_amf.IsChecked == true)
                    {
                        enc_mode = 6;
                    }
                    if (radio_hevc_amf.IsChecked == true)
                    {
                        enc_mode = 7;
                    }


                    section.Settings["エンコーダー"].Value = enc_mode.ToString();


                    // Modified writes only changed entries; RefreshSection drops the cached
                    // appSettings, so later ConfigurationManager.AppSettings reads in this process
                    // see the new values.
                    cw.Save(ConfigurationSaveMode.Modified);

                    ConfigurationManager.RefreshSection("appSettings");
                }
                catch (Exception ex_c_w)
                {

                    textbox_add("config書き込みでエラー：" + ex_c_w.Message, 2);

                }


            }
            else
            {
                textbox_add("exe.Configが無いです。", 2);
            }
        }


        //exe設定コンフィグ読み込み
        void read_config_file()
        {
            

            if (File.Exists(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile))
            {
                try
                {
                    var appSettings_configname = ConfigurationManager.AppSettings;
                    string[] values = null;

                    
                        // GetValues returns null for a missing key, so values[0] then throws; like
                        // a non-numeric value in int.Parse, this jumps to the catch. One try
                        // covers all three settings, so the check boxes below then keep their XAML
                        // defaults.
                        values = appSettings_configname.GetValues("エンコーダー");
                        int enc_mode = int.Parse(values[0].ToString());
                        // The values 1 to 7 mirror what save_config_file writes; 0 or any other
                        // number leaves every radio button as XAML set it.
                        if (enc_mode == 1)
                        {
                            radio_qsv.IsChecked = true;
                        }
                        if (enc_mode == 2)
                        {
                            radio_nvenc.IsChecked = true;

                        }
                        if (enc_mode == 3)
                        {
                            radio_h264.IsChecked = true;

                        }
                        if (enc_mode == 4)
                        {
                            radio_h265.IsChecked = true;

                        }
                        if (enc_mode == 5)
                        {
                            radio_copy.IsChecked = true;

                        }
                        if (enc_mode == 6)
                        {
                            radio_h264_amf.IsChecked = true;

                        }
                        if (enc_mode == 7)
                        {
                            radio_hevc_amf.IsChecked = true;

                        }

                    

                    values = appSettings_configname.GetValues("エラー取得");
                    // The tests expect "1" to give true and "true" to give false, matching the
                    // "1"/"0" that to_st writes when saving.
                    check_error.IsChecked = bool_to_text.to_bool(values[0].ToString());

                    values = appSettings_configname.GetValues("オーディオをエンコードする");
                    check_audio_enc.IsChecked = bool_to_text.to_bool(values[0].ToString());


                }
                catch (Exception ex_c_r)
                {
                    textbox_add("config書き込みでエラー：" + ex_c_r.Message, 2);
                }
            }
            else
            {
                textbox_add("exe.Configが無いです。", 2);
            }
        }

        private void Grid_PreviewDragOver_video(object sender, System.Windows.DragEventArgs e)
        {
            // Effects is set on every drag-over so the cursor shows copy for file drops and none
            // for anything else; marking the event handled keeps the controls beneath from
            // replacing that effect.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop, true))
            {
                e.Effects = System.Windows.DragDropEffects.Copy;
            } 
            else
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
            e.Handled = true;
        }


        private void Grid_PreviewDragOver_audio(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop, true))
            {
                e.Effects = System.Windows.DragDropEffects.Copy;
            }
            else
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void Grid_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop, true))
            {
                e.Effects = System.Windows.DragDropEffects.Copy;
            }
            else
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
            e.Handled = true;
        }

        public string[] strFileName
        {
            get { return _strFileName; }
            set { _strFileName = value; }
        }

        private void Grid_Drop_video(object sender, System.Windows.DragEventArgs e)
        {
            // Only the first dropped path is used, and only if it exists as a file; it replaces
            // the video path rather than adding to it.
            strFileName = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, false);
            String full_path = strFileName[0];
             
            if (!string.IsNullOrEmpty(full_path))
            {
                

                if (File.Exists(full_path))
                {
                   
                        textbox_video_path.Text = full_path;
                    


                }
            }
        }

        private void Grid_Drop_audio(object sender, System.Windows.DragEventArgs e)
        {
            strFileName = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, false);
            String full_path = strFileName[0];

            if (!string.IsNullOrEmpty(full_path))
            {


                    // Unlike the video drop, there is no File.Exists check here, so any non-empty
                    // first path is shown.
                    textbox_audio_path.Text = full_path;


 
            }
        }

        private void Grid_Drop(object sender, System.Windows.DragEventArgs e)
        {
            strFileName = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, false);

            // One file goes through the first branch and several through the loop. Each existing
            // file path is appended as its own line, so drops add up: dropping a.mp4, then b.mp4
            // and c.mp4 together, leaves three lines.
            if (strFileName.Length < 2)
            {
                String full_path = strFileName[0];

                if (!string.IsNullOrEmpty(full_path))
                {
                    if (File.Exists(full_path))
                    {
                   
                            textbox_lines.AppendText(full_path + Environment.NewLine);

                    }
                }
            }
            if(strFileName.Length > 1)
            {


                foreach (var file_string_multi in strFileName)
                {
                    if (!string.IsNullOrEmpty(file_string_multi))
                    {
                        if (File.Exists(file_string_multi))
                        {
                        
                                textbox_lines.AppendText(file_string_multi + Environment.NewLine);

                        }
                    }
                    
                }
            }


        }




        //各種configファイルから値を読み込む
        private string config_text_read(string keyword)
        {
            string ret_str = "";

            try
            {
                var appSettings_configname = ConfigurationManager.AppSettings;


                var values = appSettings_configname.GetValues("エンコーダー");

                int enc_mode = int.Parse(values[0].ToString());
                if (enc_mode == 1)
                {
                    radio_qsv.IsChecked = true;
                }
                if (enc_mode == 2)
                {
                    radio_nvenc.IsChecked = true;

                }
                if (enc_mode == 3)
                {
                    radio_h264.IsChecked = true;

                }
                if (enc_mode == 4)
                {
                    radio_h265.IsChecked = true;

                }
                if (enc_mode == 5)
                {
                    radio_copy.IsChecked = true;

                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message + ex.StackTrace);
            }
            return ret_str;

        }


        private void Button_onsei_gousei(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread t2 = new System.Threading.Thread(new System.Threading.ThreadStart(start_thread2));
            t2.Start();

        }

        private void Button_ver(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("動画結合ソフトver1.0.2");
        }

        private void Button_start(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(start_thread));
            t.Start();
        }

       

        private void textbox_main_mes_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void textbox_audio_path_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Button_clear(object sender, RoutedEventArgs e)
        {

            // Only the text boxes are cleared; strFileName and the static flags keep their values.
            textbox_lines.Clear();
            textbox_main_mes.Clear();
            textbox_audio_path.Clear();
            textbox_video_path.Clear();
        }

        private void Button_MKV(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread t3 = new System.Threading.Thread(new System.Threading.ThreadStart(start_thread3));
            t3.Start();      
            
        }

        

        /// <summary>
        /// Blank lines are removed before sorting, and OrderBy with the default string comparer
        /// sorts culture-aware: lines "b.mp4", "", "A.mp4" become "A.mp4" then "b.mp4".
        /// </summary>
        private void Button_click_sort(object sender, RoutedEventArgs e)
        {
            // TextBoxのテキスト取得
            string[] lines = textbox_lines.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            // 行で分割し順番に入れ替え
            string[] sorted_lines = lines
                .OrderBy(s => s)
                .ToArray();

            
            //入れ替えた結果を表示
            textbox_lines.Text = string.Join(Environment.NewLine, sorted_lines);
        }
   
       

     
    }
}
