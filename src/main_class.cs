/*
 * Runs ffmpeg and ffprobe as child processes to join several videos, optionally with chapters, or
 * to mux one video with one audio file, and reports progress through the window's textbox_add. The
 * public methods main_sub, main_sub3 and main_sub2 clear end_flag, gather paths from the window
 * and hand them to command, command3 and command2. Those build one ffmpeg command line from the
 * window's radio buttons and check boxes. main_sub and main_sub3 first write list.txt for ffmpeg's
 * concat demuxer, and main_sub3 also writes chapters.txt. The ffprobe helpers return an empty
 * string or zero on failure, and callers then fall back.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WpfApp5
{
    public class main_class
    {
        /// <summary>
        /// Source of every control read and every message; all access to it goes through its
        /// Dispatcher, because WPF controls may only be touched on the thread that owns them.
        /// </summary>
        MainWindow _Form1;
        /// <summary>
        /// Matches the (string, int) signature of _Form1.textbox_add so that method can be passed
        /// to Dispatcher.Invoke; every call here passes 2 as the second argument.
        /// </summary>
        delegate void del_mes(String mes_del, int select);
        public main_class(MainWindow Window)
        {
            _Form1 = Window;
        }
        /// <summary>
        /// Returns the bit_rate ffprobe prints for the first audio stream, such as "128000". It
        /// returns "" if ffprobe cannot start, prints nothing, or prints no such line, because the
        /// exception is swallowed and the regex then finds no match.
        /// </summary>
        private String ffprobe_audio(String path)
        {
            String err = "";
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();

                p.StartInfo.FileName = "ffprobe.exe";
                p.StartInfo.UseShellExecute = false;

                // Reading all of standard output before WaitForExit keeps ffprobe from blocking on
                // a full output pipe while this thread waits for it to exit.
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Arguments = "-i \"" + path + "\" -select_streams a:0 -show_entries stream=bit_rate";
                p.Start();										//起動する
                err = p.StandardOutput.ReadToEnd();			//実行終了まで待つ	
                p.WaitForExit();
                p.Close();
            }
            catch (System.Exception ex1)
            {

            }
            Console.WriteLine(err);
            // reg_chu_kan returns the digits of the last "bit_rate=" line. For "bit_rate=128000"
            // it yields "128000", which is passed to ffmpeg's -b:a unchanged as bits per second.
            return regexp_class.reg_chu_kan(err, "bit_rate=([0-9]+)");
        }
        /// <summary>
        /// Same process pattern as ffprobe_audio, but -show_format makes ffprobe print the
        /// container's fields, so the bit_rate parsed is the last one printed, normally the format
        /// section's overall rate.
        /// </summary>
        private String ffprobe_video(String path)
        {
            String err = "";
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();

                p.StartInfo.FileName = "ffprobe.exe";
                p.StartInfo.UseShellExecute = false;

                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Arguments = "-i \"" + path + "\" -select_streams v:0 -show_format";
                p.Start();										//起動する
                err = p.StandardOutput.ReadToEnd();			//実行終了まで待つ	
                p.WaitForExit();
                p.Close();
            }
            catch (System.Exception ex1)
            {

            }
            Console.WriteLine(err);
            return regexp_class.reg_chu_kan(err, "bit_rate=([0-9]+)");
        }
        /// <summary>
        /// Builds and runs the ffmpeg concat command for list.txt. The output name is derived from
        /// top_path, the first listed file. Its bit rates also decide the encoder settings for the
        /// whole joined output.
        /// </summary>
        private void command(String top_path)
        {

            // The warning is only shown; the command below still starts ffmpeg when error checking
            // is on.
            _Form1.Dispatcher.Invoke(() =>
            {
                if (_Form1.check_error.IsChecked == true)
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "注意：エラーチェックが有効になってます。", 2);
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "エラー取得するだけで、動画作成はできません。", 2);
                }

            });
            // By default audio is stream-copied. When check_audio_enc is checked, audio is
            // re-encoded to AAC at the first file's probed rate, or at 192k if probing returns
            // nothing.
            String acodec = " -acodec copy";
            {
              
                //audioのビットレート調べてから実行
                if (_Form1.Dispatcher.Invoke(() => _Form1.check_audio_enc.IsChecked) == true)
                {
                    #region audioのビットレート調べてから実行
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), top_path + "のオーディオのビットレートを取得します。", 2);
                    String audio_bit_rate = ffprobe_audio(top_path);
                    if (string.IsNullOrEmpty(audio_bit_rate))
                    {
                        audio_bit_rate = "192k";
                    }
                    else
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得オーディオビットレート：" + audio_bit_rate, 2);
                    }
                    // For example, a probed "128000" gives " -c:a aac -b:a 128000". The leading
                    // space lets it be concatenated directly into the argument string.
                    acodec = " -c:a aac -b:a " + audio_bit_rate;
                    #endregion
                }
            }
                // h264
                String codec = "copy";
            // The checks run in order and a later checked radio overwrites an earlier one. If none
            // of these six is checked, codec stays "copy". radio_copy is tested separately below.
            _Form1.Dispatcher.Invoke(() =>
            {
                if (_Form1.radio_nvenc.IsChecked == true)
                {
                    codec = "h264_nvenc";
                }
                if (_Form1.radio_h264.IsChecked == true)
                {
                    codec = "h264";
                }
                if (_Form1.radio_h265.IsChecked == true)
                {
                    codec = "libx265";
                }
                if (_Form1.radio_h264_amf.IsChecked == true)
                {
                    codec = "h264_amf";
                }
                if (_Form1.radio_hevc_amf.IsChecked == true)
                {
                    codec = "hevc_amf";
                }
                if (_Form1.radio_qsv.IsChecked == true)
                {
                    codec = "h264_qsv";
                }

            });
            try
            {
                Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "ffmpeg.exe";
                p.StartInfo.CreateNoWindow = false;
                // Standard error can only be redirected when UseShellExecute is false. With error
                // checking off, ffmpeg is started through the shell with its own console window
                // instead.
                _Form1.Dispatcher.Invoke(() =>
                {
                    if (_Form1.check_error.IsChecked == true)
                    {
                        p.StartInfo.UseShellExecute = false;
                    }
                    else
                    {
                        p.StartInfo.UseShellExecute = true;
                    }
                

                  
                });

                _Form1.Dispatcher.Invoke(() =>
                {
                    //結果出力
                    if (_Form1.check_error.IsChecked == true)
                    {
                        p.StartInfo.RedirectStandardError = true;
                    }

                });


                // For top_path "C:\v\clip.mp4" the output is "clip_output.mp4". Because the name
                // has no directory, it is written to the current working directory, like list.txt.
                String base_name = System.IO.Path.GetFileNameWithoutExtension(top_path);
                String ext = System.IO.Path.GetExtension(top_path);
                String filename = base_name + "_output" + ext;

                {

                    // radio_copy is read twice, once for each branch. Whether it is checked or not
                    // decides which of the two argument strings is set.
                    if (_Form1.Dispatcher.Invoke(() => _Form1.radio_copy.IsChecked) == false)
                    {
                        String temp_bit_rate = "";
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), top_path + "のビデオのビットレートを取得します。", 2);
                        temp_bit_rate=ffprobe_video(top_path);
                        
                        String ffm = "";

                        // An empty probe result drops -b:v entirely, so the encoder uses its own
                        // rate choice instead of receiving "-b:v " with no value.
                        ffm = " -b:v " + temp_bit_rate;
                        if (String.IsNullOrEmpty(temp_bit_rate))
                        {
                            ffm = "";

                        }
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得ビデオビットレート：" + temp_bit_rate, 2);
                        // "-f concat" reads the inputs from list.txt, and "-safe 0" lets that list
                        // hold absolute paths such as "C:\v\clip.mp4".
                        p.StartInfo.Arguments = " -f concat -safe 0 -i list.txt " + acodec + " -c:v " + codec + ffm + "  \"" + filename + "\"";

                    }
                    if (_Form1.Dispatcher.Invoke(() => _Form1.radio_copy.IsChecked) == true)
                    {
                        p.StartInfo.Arguments = " -f concat -safe 0 -i list.txt " + acodec + "  -c:v copy \"" + filename + "\"";

                    }

                }
               
              

                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "ffmpeg.exe " + p.StartInfo.Arguments, 2);

                // If Start throws, for example when ffmpeg.exe is not found, the catch below
                // reports the exception message.
                p.Start();      //起動する

                {
                    // Only in error-check mode does this method wait for ffmpeg: ReadToEnd returns
                    // when ffmpeg closes standard error, and the captured text is then shown.
                    if (_Form1.Dispatcher.Invoke(() => _Form1.check_error.IsChecked) == true)
                    {
                        //待機
                        String err = p.StandardError.ReadToEnd();

                        //画面に出力
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), err, 2);
                    }
                }
                // Close releases this Process object without waiting for the process. With error
                // checking off, command returns while ffmpeg may still be running.
                p.Close();
             
            }
            catch (System.Exception ee3)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), ee3.Message, 2);
            }
           
        }

        /// <summary>
        /// Muxes video_path and audio_path into one Matroska file using the same codec, shell and
        /// error-check handling as command. Audio is never given its own codec option here.
        /// </summary>
        private void command2(String video_path,String audio_path)
        {

            //出力状況
            _Form1.Dispatcher.Invoke(() =>
            {
                if (_Form1.check_error.IsChecked == true)
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "注意：エラーチェックが有効になってます。", 2);
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "エラー取得するだけで、動画作成はできません。", 2);
                }

            });
            // h264
            String codec = "copy";
            _Form1.Dispatcher.Invoke(() =>
            {
                if (_Form1.radio_nvenc.IsChecked == true)
                {
                    codec = "h264_nvenc";
                }
                if (_Form1.radio_h264.IsChecked == true)
                {
                    codec = "h264";
                }
                if (_Form1.radio_h265.IsChecked == true)
                {
                    codec = "libx265";
                }
                if (_Form1.radio_h264_amf.IsChecked == true)
                {
                    codec = "h264_amf";
                }
                if (_Form1.radio_hevc_amf.IsChecked == true)
                {
                    codec = "hevc_amf";
                }
                if (_Form1.radio_qsv.IsChecked == true)
                {
                    codec = "h264_qsv";
                }

            });
            try
            {
                Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "ffmpeg.exe";
                p.StartInfo.CreateNoWindow = false;
                _Form1.Dispatcher.Invoke(() =>
                {
                    if (_Form1.check_error.IsChecked == true)
                    {
                        p.StartInfo.UseShellExecute = false;
                    }
                    else
                    {
                        p.StartInfo.UseShellExecute = true;
                    }

                });

                _Form1.Dispatcher.Invoke(() =>
                {
                    //結果出力
                    if (_Form1.check_error.IsChecked == true)
                    {
                        p.StartInfo.RedirectStandardError = true;
                    }

                });

                //出力ファイル名
                String base_name = System.IO.Path.GetFileNameWithoutExtension(video_path);
                // The output is always "<video base name>_output.mkv" in the working directory,
                // whatever the input extensions are.
                String filename = base_name + "_output.mkv";



                {

                    if (_Form1.Dispatcher.Invoke(() => _Form1.radio_copy.IsChecked) == false)
                    {
                        String temp_bit_rate = "";
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), video_path + "のビデオのビットレートを取得します。", 2);
                        temp_bit_rate = ffprobe_video(video_path);
                        String ffm = "";

                        ffm = " -b:v " + temp_bit_rate;
                        if (String.IsNullOrEmpty(temp_bit_rate))
                        {
                            ffm = "";

                        }
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得ビットレート：" + temp_bit_rate, 2);
                        // Two -i inputs make the video file input 0 and the audio file input 1.
                        // The -c:v option applies only to video streams, and -b:v is added when
                        // the video file's bit rate was probed.
                        p.StartInfo.Arguments = "  -i \"" + video_path + "\" -i  \"" + audio_path + "\" -c:v " + codec + ffm + " \"" + filename + "\"";

                    }
                    if (_Form1.Dispatcher.Invoke(() => _Form1.radio_copy.IsChecked) == true)
                    {
                        // "-c copy" stream-copies every selected stream from both inputs without
                        // re-encoding.
                        p.StartInfo.Arguments = "  -i \"" + video_path + "\" -i  \"" + audio_path + "\" -c copy \"" + filename + "\"";

                    }

                }
               

                Console.WriteLine(p.StartInfo.Arguments);
                //動かす
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "ffmpeg.exe " + p.StartInfo.Arguments, 2);
                p.Start();      //起動する

                {

                    //待機
                    if (_Form1.Dispatcher.Invoke(() => _Form1.check_error.IsChecked) == true)
                    {
                        String err = p.StandardError.ReadToEnd();
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), err, 2);
                    }
                }
                p.Close();
               

            }
            catch (System.Exception ee3)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), ee3.Message, 2);
            }

            
            
        }
        /// <summary>
        /// Joins the paths listed in textbox_lines, one per line, by writing list.txt and calling
        /// command with the first path. Every path ends with the final message and end_flag set to
        /// true, including rejection of a quoted path and caught exceptions.
        /// </summary>
        public void main_sub()
        {

            _Form1.stop_flag = true;
            _Form1.end_flag = false;
            // list.txt is in the working directory. It is deleted first because entries are added
            // with AppendAllText, which would otherwise extend a previous run's list.
            String list = "list.txt";
                if (File.Exists(list))
                {
                    try
                    {
                        File.Delete(list);
                    }
                    catch (System.Exception e6)
                    {

                        // If deletion fails, only the message is shown, and new entries are then
                        // appended after the old ones.
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e6.Message, 2);
                    }


                }
            try
            {
                ((System.Action)(() =>
                {
                    // \nで分割して結果を配列で返す
                    string[] stArray = _Form1.Dispatcher.Invoke(() => _Form1.textbox_lines.Text).Split(
                        new string[] { Environment.NewLine },
                        StringSplitOptions.RemoveEmptyEntries
                    );
                    // An empty textbox gives an empty array, so this index throws. The catch at
                    // the end of the method then reports the message and command is never called.
                    String path1 = stArray[0];
                    // 1行ずつ処理
                    foreach (var str in stArray)
                    {
                        // The split drops only empty entries, so lines of spaces still reach here
                        // and are skipped.
                        if (!String.IsNullOrWhiteSpace(str))
                        {
                            Console.WriteLine(str);
                            const string SwitchPattern = "'";
                            // Each list entry is wrapped in single quotes, so a path containing
                            // one would end the quoted value early. Such input stops the whole
                            // join.
                            if (Regex.IsMatch(str, SwitchPattern, RegexOptions.IgnoreCase))
                            {
                                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), str + ":ファイル名に'があるので結合できません", 2);
                                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "このソフトは複数動画のパスが書かれるlist.txtに'で囲んでパスをいれてる", 2);
                                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "という仕様の都合上、ファイル名に'があると結合できないのです。", 2);
                                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "ファイル名をリネームしてやり直してください。", 2);
                                // This return leaves only the lambda, so command is skipped but
                                // the closing message and end_flag below still run.
                                return;
                            }
                            
                            
                                // For the line C:\v\a.mp4 this appends "file 'C:\v\a.mp4'".
                                // Entries keep the textbox order, which is the order ffmpeg joins
                                // them.
                                File.AppendAllText(list, "file " +'\''+ str +'\'' + Environment.NewLine);
                            
                        }
                    }
                    // Called only after every line has been written, because ffmpeg reads list.txt
                    // when it starts.
                    command(path1);
                }))();
              
            }
            catch (System.Exception e3)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e3.Message, 2);
            }
          
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            _Form1.end_flag = true;
        }
        /// <summary>
        /// Like main_sub, but it also writes an ffmpeg metadata file with one chapter per input,
        /// timed from ffprobe durations, and then calls command3. The chapter file is deleted and
        /// rewritten on each run.
        /// </summary>
        public void main_sub3()
        {

            _Form1.stop_flag = true;
            _Form1.end_flag = false;
            String list = "list.txt";
            String chapters = "chapters.txt ";
                if (File.Exists(chapters))
                {
                    try
                    {
                        File.Delete(chapters);
                    }
                    catch (System.Exception e6)
                    {

                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e6.Message, 2);
                    }


                }
            if (File.Exists(list))
            {
                try
                {
                    File.Delete(list);
                }
                catch (System.Exception e6)
                {

                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e6.Message, 2);
                }


            }
            try
            {
                ((System.Action)(() => {
                   

                    // \nで分割して結果を配列で返す
                    string[] stArray = _Form1.Dispatcher.Invoke(() => _Form1.textbox_lines.Text).Split(
                        new string[] { Environment.NewLine },
                        StringSplitOptions.RemoveEmptyEntries
                    );
                    String path1 = stArray[0];
                    Double chapter_time = 0;
                    // ";FFMETADATA1" must be the first line for ffmpeg to read the file as
                    // metadata. It is written once, before any chapter block.
                    File.AppendAllText(chapters, ";FFMETADATA1" + Environment.NewLine);
                    // 1行ずつ処理
                    foreach (var str in stArray)
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), list + "の再生時間を取得します。", 2);
                        if (!String.IsNullOrWhiteSpace(str))
                        {
                          
                            const string SwitchPattern = "'";
                            if (Regex.IsMatch(str, SwitchPattern, RegexOptions.IgnoreCase))
                            {
                                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), str + ":ファイル名に'があるので結合できません", 2);
                                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "このソフトは複数動画のパスが書かれるlist.txtに'で囲んでパスをいれてる", 2);
                                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "という仕様の都合上、ファイル名に'があると結合できないのです。", 2);
                                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "ファイル名をリネームしてやり直してください。", 2);
                                return;
                            }
                            Console.WriteLine(str);
                            
                            
                            // TIMEBASE=1/1000 makes START and END count milliseconds, which
                            // matches the millisecond durations returned by ffprobe_video_mkv.
                            File.AppendAllText(chapters, "[CHAPTER]" + Environment.NewLine);
                            File.AppendAllText(chapters, @"TIMEBASE=1/1000" + Environment.NewLine);
                            File.AppendAllText(chapters, "START=" + chapter_time.ToString() + Environment.NewLine);

                            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), str + @"の再生時間を取得します", 2);
                            // chapter_time is the running sum of durations, so each chapter starts
                            // where the previous one ended. Files of 12.345 s and 60 s give
                            // chapters 0–12345 and 12345–72345. A failed probe adds 0, which gives
                            // a chapter with START equal to END.
                            double duration=ffprobe_video_mkv(str);
                            chapter_time = chapter_time + duration;
                            File.AppendAllText(chapters, "END=" + chapter_time.ToString() + Environment.NewLine);
                            String filename = System.IO.Path.GetFileName(str);
                            // The chapter title is the file name with its extension, for example
                            // "a.mp4" for C:\v\a.mp4.
                            File.AppendAllText(chapters, @"title= '" + filename + "'" + Environment.NewLine);
                            File.AppendAllText(chapters, Environment.NewLine);
                            // list.txt and chapters.txt get entries in the same order, so each
                            // chapter lines up with its file in the joined output.
                            File.AppendAllText(list, "file '" + str + "'" + Environment.NewLine);
                            
                        }
                    }
                    command3(path1);
                }))();
               
            }
            catch (System.Exception e3)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e3.Message, 2);
            }
            
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            _Form1.end_flag = true;
        }
        /// <summary>
        /// Builds the concat command with chapters.txt as a second input. Audio and video options
        /// are chosen as in command, and the output is always "&lt;first base name&gt;_output.mkv".
        /// </summary>
        private void command3(String top_path)
        {
            _Form1.Dispatcher.Invoke(() => {
                if (_Form1.check_error.IsChecked == true)
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "注意：エラーチェックが有効になってます。", 2);
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "エラー取得するだけで、動画作成はできません。", 2);
                }
            });


            //出力ファイル名
            String base_name = System.IO.Path.GetFileNameWithoutExtension(top_path);
            String filename = base_name + "_output.mkv";

            try
            {
                Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "ffmpeg.exe";
                p.StartInfo.CreateNoWindow = false;
                _Form1.Dispatcher.Invoke(() =>
                {
                    if (_Form1.check_error.IsChecked == true)
                    {
                        p.StartInfo.UseShellExecute = false;
                    }
                    else
                    {
                        p.StartInfo.UseShellExecute = true;
                    }
    
                });
                _Form1.Dispatcher.Invoke(() =>
                {
                    //結果出力
                    if (_Form1.check_error.IsChecked == true)
                    {
                        p.StartInfo.RedirectStandardError = true;
                    }
                });
                String codec = "copy";
                _Form1.Dispatcher.Invoke(() =>
                {
                    if (_Form1.radio_nvenc.IsChecked == true)
                    {
                        codec = "h264_nvenc";
                    }
                    if (_Form1.radio_h264.IsChecked == true)
                    {
                        codec = "h264";
                    }
                    if (_Form1.radio_h265.IsChecked == true)
                    {
                        codec = "libx265";
                    }
                    if (_Form1.radio_h264_amf.IsChecked == true)
                    {
                        codec = "h264_amf";
                    }
                    if (_Form1.radio_hevc_amf.IsChecked == true)
                    {
                        codec = "hevc_amf";
                    }
                    if (_Form1.radio_qsv.IsChecked == true)
                    {
                        codec = "h264_qsv";
                    }
                    
                });


                
                        // Audio settings are probed from the first file only, as in command.
                        String acodec = " -acodec copy";
                {

                    //audioのビットレート調べてから実行
                    if (_Form1.Dispatcher.Invoke(() => _Form1.check_audio_enc.IsChecked) == true)
                    {
                        #region audioのビットレート調べてから実行
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), top_path + "のオーディオのビットレートを取得します。", 2);
                        String audio_bit_rate = ffprobe_audio(top_path);
                        if (string.IsNullOrEmpty(audio_bit_rate))
                        {
                            audio_bit_rate = "192k";
                        }
                        else
                        {
                            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), audio_bit_rate + "：取得オーディオビットレート", 2);
                        }
                        acodec = " -c:a aac -b:a " + audio_bit_rate;
                        #endregion
                    }
                }
                {
                    if (_Form1.Dispatcher.Invoke(() => _Form1.radio_copy.IsChecked) == false)
                    {
                        String temp_bit_rate = "";
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), top_path + "のビデオのビットレートを取得します。", 2);
                        temp_bit_rate = ffprobe_video(top_path);
                        String ffm = "";

                        ffm = " -b:v " + temp_bit_rate;
                        if (String.IsNullOrEmpty(temp_bit_rate))
                        {
                            ffm = "";

                        }
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得ビットレート：" + temp_bit_rate, 2);
                        p.StartInfo.Arguments = " -f concat -safe 0 -i list.txt  -i chapters.txt -map_metadata 1 -c copy \"" + filename + "\"";

                        // "-map_metadata 1" takes metadata from input 1, chapters.txt. acodec
                        // follows the video options here and still carries its own leading space.
                        p.StartInfo.Arguments = " -f concat -safe 0 -i list.txt  -i chapters.txt -map_metadata 1 -c:v " + codec + ffm + acodec+ " \"" + filename + "\"";

                    }
                }

                
                        if (_Form1.Dispatcher.Invoke(() => _Form1.radio_copy.IsChecked) == true)
                {
                    // Audio may still be re-encoded here, even though the video is stream-copied.
                    p.StartInfo.Arguments = " -f concat -safe 0 -i list.txt  -i chapters.txt -map_metadata 1 " + acodec + " -c:v copy \"" + filename + "\"";

                }
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "ffmpeg.exe " + p.StartInfo.Arguments, 2);
                p.Start();      //起動する


                {
                    if (_Form1.Dispatcher.Invoke(() => _Form1.check_error.IsChecked) == true)
                    {
                        //待機
                        String err = p.StandardError.ReadToEnd();

                        //画面に出力
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), err, 2);
                    }
                }
                p.Close();
                

            }
            catch (System.Exception ee3)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), ee3.Message, 2);
            }

        }
        /// <summary>
        /// Returns the duration of path in whole milliseconds, or 0 when ffprobe fails or its
        /// output does not parse. Each failure is reported through textbox_add.
        /// </summary>
        private double ffprobe_video_mkv(String path)
        {
            double duration = 0;
            String err = "";
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();

                p.StartInfo.FileName = "ffprobe.exe";
                p.StartInfo.UseShellExecute = false;

                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                // The default writer with noprint_wrappers=1:nokey=1 prints only the bare value,
                // for example "12.345000", with no section tags or "duration=" key.
                p.StartInfo.Arguments = "-i \"" + path + "\"  -show_entries format=duration -of default=noprint_wrappers=1:nokey=1";
                p.Start();										//起動する
                err = p.StandardOutput.ReadToEnd();			//実行終了まで待つ	
                p.WaitForExit();
                p.Close();
            }
            catch (System.Exception ex1)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), ex1.Message, 2);
            }
            Console.WriteLine("@@"+err);
            if (!String.IsNullOrEmpty(err))
            {
                try
                {
                    // Invariant culture keeps "." as the decimal separator whatever the system
                    // locale is. "12.345000" becomes 12.345 × 1000 = 12345 after rounding, and the
                    // trailing newline is accepted as whitespace.
                    duration = Math.Round(double.Parse(err, System.Globalization.CultureInfo.InvariantCulture) * 1000);
                }
                catch (System.Exception ty8)
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), ty8.Message, 2);
                }
            }
                return duration;
        }
        /// <summary>
        /// Reads both paths from the window in one dispatcher call, then hands them to command2.
        /// Empty paths are not checked here, so ffmpeg receives them as given.
        /// </summary>
        public void main_sub2()
        {

            _Form1.stop_flag = true;
            _Form1.end_flag = false;
            String video_path="";
            String audio_path = "";
                
            _Form1.Dispatcher.Invoke(() =>
            {
                video_path = _Form1.textbox_video_path.Text;
                audio_path = _Form1.textbox_audio_path.Text;
            });

            // command2 catches its own exceptions, so the closing message and end_flag below are
            // always reached.
            command2(video_path, audio_path);

            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            _Form1.end_flag = true;
        }
        /// <summary>
        /// Returns true only if the first value stored for keyword in appSettings is "1". A missing
        /// key makes GetValues return null, and the index then throws; the caught exception is
        /// reported and the result stays false.
        /// </summary>
        private bool config_bool_read(String keyword, MainWindow _Form1)
        {
            bool ss = false;
            try
            {
                ss = bool_to_text.to_bool(System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0].ToString());
            }
            catch (System.Exception e7)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e7.Message + e7.StackTrace, 2);
            }
            return ss;
        }
        /// <summary>
        /// Same lookup as config_bool_read, but it parses an integer. A missing key or non-numeric
        /// text gives 0 and is only written to the console. The _Form1 parameter is not used.
        /// </summary>
        private int config_int_read(String keyword, MainWindow _Form1)
        {
            int ss = 0;
            try
            {
                ss = Int32.Parse(System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0].ToString());
            }
            catch (System.Exception e7)
            {
                Console.WriteLine(e7.Message + e7.StackTrace);
            }
            return ss;
        }
        /// <summary>
        /// Returns the first appSettings value for keyword, or "" when the key is missing. Failures
        /// are reported through the window held in the field.
        /// </summary>
        private String config_text_read(String keyword)
        {
            String ss = "";
            try
            {
                ss = System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0].ToString();
            }
            catch (System.Exception e7)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e7.Message + e7.StackTrace, 2);
            }
            return ss;
        }
    }
}
