/*
 * Main window that shows files from an FTP server grouped by directory, then downloads or deletes
 * the ones the user checks. On load, LoadFiles fills parentList with one group per directory.
 * Download_Click then turns the checked files into entries in downLoadList, reusing any entry
 * already queued, and starts them with this window as the callback. onDownLoadFinish records each
 * outcome on its entry. Delete_Click removes checked files and their thumbnails, then checked
 * group directories, and reloads the list.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace YCAssistant
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow, DownLoadStruct.IDownloadResultCallback
    {
        /// <summary>
        /// The folder that downloads are saved into.
        /// </summary>
        public static string saveFilePath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
        /// <summary>
        /// Bound to lb_parent; LoadFiles replaces its contents, while CheckedFiles and Delete_Click
        /// read it.
        /// </summary>
        ObservableCollection<ParentStruct> parentList = new ObservableCollection<ParentStruct>();
        /// <summary>
        /// Bound to lb_download and never cleared, so entries outlive reloads and later Download
        /// clicks find them again.
        /// </summary>
        ObservableCollection<DownLoadStruct> downLoadList = new ObservableCollection<DownLoadStruct>();
        public MainWindow()
        {
            InitializeComponent();
            lb_parent.ItemsSource = parentList;
            lb_download.ItemsSource = downLoadList;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadFiles();
        }

        /// <summary>
        /// Each directory under disk0/part00 becomes a group holding its file list.
        /// </summary>
        private void LoadFiles()
        {
            List<ParentStruct> groups = new List<ParentStruct>();
            // Groups are gathered into a local list inside the action, and the bound parentList is
            // changed only after Show returns.
            WaitingWindow.Show(this, new Action(() =>
            {
                foreach (FileStruct dir in FtpUtils.GotoRootDir().Where(f => f.IsDirectory))
                {
                    // For a directory named A the listing path is "disk0/part00/A".
                    groups.Add(new ParentStruct { Name = dir.Name, FilesList = FtpUtils.GetFileList("disk0/part00/" + dir.Name) });
                }
            }), "Loading...");
            // Clearing first makes a reload replace the groups rather than append to them.
            parentList.Clear();
            groups.ForEach(parentList.Add);
        }

        /// <summary>
        /// A file counts as checked when it or its group is checked.
        /// </summary>
        private IEnumerable<FileStruct> CheckedFiles()
        {
            // A checked group with three unchecked files yields all three, and an unchecked group
            // yields only its checked files.
            return parentList.SelectMany(p => p.FilesList.Where(f => p.IsCheck || f.IsCheck));
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            foreach (FileStruct file in CheckedFiles())
            {
                DownLoadStruct downLoad = new DownLoadStruct { FileStruct = file };
                // DownLoadStruct.Equals compares paths: a file already queued keeps its entry and state.
                DownLoadStruct queued = downLoadList.FirstOrDefault(d => d.Equals(downLoad));
                if (queued == null)
                {
                    downLoadList.Add(downLoad);
                }
                else
                {
                    downLoad = queued;
                }
                // Completed entries are skipped, while new or stopped entries start again.
                if (!downLoad.Compelete)
                {
                    downLoad.StartDownload(this);
                }
            }
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            foreach (DownLoadStruct downLoad in downLoadList)
            {
                // This runs on every queued entry, completed ones included.
                downLoad.StopDownload();
            }
        }

        public void onDownLoadFinish(bool success, DownLoadStruct downLoadStruct)
        {
            // FtpBrokenDownload returns true when cancelled too, so a stopped download stays incomplete.
            if (success && !downLoadStruct._backgroundWorker.CancellationPending)
            {
                downLoadStruct.Compelete = true;
            }
            if (!success)
            {
                // FindResource throws if the download_failed key is missing from the application
                // resources.
                downLoadStruct.StateStr = Application.Current.FindResource("download_failed").ToString();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            foreach (FileStruct file in CheckedFiles())
            {
                // CheckedFiles includes every file of a checked group, so those directories are
                // emptied before the loop below.
                FtpUtils.DeleteFile(file.Path);
                if (file.ThumbNail != null)
                {
                    FtpUtils.DeleteFile(file.ThumbNail.Path);
                }
            }
            // RMD needs an empty directory, so groups go after their files.
            foreach (ParentStruct group in parentList.Where(p => p.IsCheck))
            {
                // DeleteDirectory gets a full ftp URL built from FtpUtils._ftp, unlike the
                // relative path given to GetFileList.
                FtpUtils.DeleteDirectory("ftp://" + FtpUtils._ftp + "/disk0/part00/" + group.Name);
            }
            // The reload builds new ParentStruct objects, so all check marks are cleared.
            LoadFiles();
        }
    }
}
