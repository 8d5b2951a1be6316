/*
 * Runs the startup window. It takes the saved language code, swaps in the matching language
 * resource dictionary and relabels its controls. Changing the combo box repeats that swap and
 * persists the choice. The connect button tests the FTP server behind a modal waiting dialog. On
 * success it opens MainWindow and closes itself, and otherwise it shows a localized failure
 * message.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace YCAssistant
{
    /// <summary>
    /// EntranceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EntranceWindow : MetroWindow
    {
        /// <summary>
        /// Filled once from the application's merged dictionaries whose Source contains "Lanuage".
        /// ChangeLanuage can clear the application's list, so later switches look up dictionaries
        /// only in this copy.
        /// </summary>
        List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
        private string language;
        public EntranceWindow()
        {
            InitializeComponent();
            InitLanuageDirectory();
        }
        /// <summary>
        /// 初始化多语言
        /// </summary>
        private void InitLanuageDirectory()
        {
            // Maps a code to a combo index: zh to 0, en to 1, jp to 2, and any other value to 0.
            this.language = YCAssistant.Properties.Settings.Default.Language;
            switch (this.language)
            {
                case "zh":
                    cblanuage.SelectedIndex = 0;
                    break;
                case "en":
                    cblanuage.SelectedIndex = 1;
                    break;
                case "jp":
                    cblanuage.SelectedIndex = 2;
                    break;
                default:
                    cblanuage.SelectedIndex = 0;
                    break;

            }
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
                if (dictionary.Source.OriginalString.Contains("Lanuage"))
                    this.dictionaryList.Add(dictionary);
            this.ChangeLanuage();
        }
        private void ChangeLanuage()
        {
            // Builds the exact Source string to match. For example, "en" becomes
            // "Res/Lanuage/en.xaml", and a code with no matching dictionary leaves the resources
            // and settings unchanged.
            string requestedCulture = string.Format("Res/Lanuage/{0}.xaml", this.language);
            ResourceDictionary resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture)); if (resourceDictionary != null)
            {
                // The clear is conditioned on this window's own merged dictionaries, and when it
                // runs it removes every application-level merged dictionary, not only the language
                // ones.
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    Application.Current.Resources.MergedDictionaries.Clear();
                }
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
                // The setting is saved only when a dictionary was found, so an unknown code is
                // never persisted.
                Properties.Settings.Default.Language = language;
                Properties.Settings.Default.Save();
            } //初始化窗体 
            // The labels are refreshed even when no dictionary changed. GetStr uses FindResource,
            // which throws when a key is missing.
            this.Title = GetStr("WinTitle");
            tb_pls_connect.Text = GetStr("pls_connect");
            tb_media_can_be.Text = GetStr("media_can_be");
            bt.Content = GetStr("connect");
            
        }

        /// <summary>
        /// Maps the index back to a code and reapplies it; any index outside 0–2 selects "en".
        /// </summary>
        private void LanuageSelectedchanged(object sender, RoutedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            switch (combo.SelectedIndex)
            {
                case 0:
                    language = "zh";
                    combo.SelectedItem = "中文";
                    break;
                case 1:
                    language = "en";
                    combo.SelectedItem = "English";
                    break;
                case 2:
                    language = "jp";
                    combo.SelectedItem = "日语";
                    break;
                default:
                    language = "en";
                    combo.SelectedItem = "English";
                    break;
            }
            ChangeLanuage();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //测试FTP是否连接成功；
            bool ftpSuccessful = false;
            // WaitingWindow.Show blocks until CheckFtp returns, so ftpSuccessful already holds the
            // result on the next line.
            WaitingWindow.Show(this, new Action(() =>
            {
                ftpSuccessful = FtpUtils.CheckFtp();

            }),"Loading...");
            if (ftpSuccessful)
            {
                MainWindow main = new MainWindow();
                main.Show();
               
                this.Close();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(GetStr("pls_check"), GetStr( "connect_failed"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }
        /// <summary>
        /// Looks the key up in application resources, so it returns text from whichever language
        /// dictionary is currently merged.
        /// </summary>
        private string GetStr(string id)
        {
            return Application.Current.FindResource(id).ToString();
        }

    }
}
