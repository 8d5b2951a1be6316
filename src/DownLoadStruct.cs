/*
 * Downloads one remote file on a BackgroundWorker, resuming into MainWindow.saveFilePath, and
 * reports progress through change notifications. StartDownload starts the worker, and the worker
 * runs StartDownload_DoWork. That method checks the target path and hands the work to
 * FtpUtils.FtpBrokenDownload, passing UpdateProgress to receive byte counts. It then calls the
 * callback on the UI dispatcher. StopDownload only requests cancellation, which the copy loop
 * polls between chunks.
 */
using System;
using System.ComponentModel;

namespace YCAssistant
{
    public class DownLoadStruct : INotifyPropertyChanged
    {
        /// <summary>
        /// Public because FtpUtils.FtpBrokenDownload reads its CancellationPending on every chunk.
        /// </summary>
        public BackgroundWorker _backgroundWorker;
        public FileStruct _fileStruct;
        public bool _compelete;
        public int _progress;
        public string _stateStr;
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged.Invoke(this, e);
            }
        }
        public FileStruct FileStruct
        {
            get { return _fileStruct; }
            set
            {
                _fileStruct = value;
            }
        }
        /// <summary>
        /// Unlike Progress and StateStr, this setter raises no change notification.
        /// </summary>
        public bool Compelete
        {
            get { return _compelete; }
            set
            {
                _compelete = value;
            }
        }
        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }
        public string StateStr
        {
            get { return _stateStr; }
            set
            {
                _stateStr = value;
                RaisePropertyChanged("StateStr");

            }
        }
        /// <summary>
        /// Two wrappers are equal when their remote FileStruct.Path strings match, so collections
        /// can find a download by file. The exact runtime types must match as well.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!obj.GetType().Equals(this.GetType()))
            {
                return false;
            }

            DownLoadStruct dl = (DownLoadStruct)obj;
            return FileStruct.Path.Equals(dl.FileStruct.Path);
        }
        /// <summary>
        /// Hashes the same Path that Equals compares, which keeps hashed collections consistent
        /// with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return FileStruct.Path.GetHashCode();
        }

        /// <summary>
        /// The callback is replaced on every call. A new worker is created only when none exists or
        /// the old one has finished, so a second call during a run keeps that run but redirects its
        /// result.
        /// </summary>
        public void StartDownload(IDownloadResultCallback callback)
        {
            _callback = callback;
            if (_backgroundWorker == null || _backgroundWorker.IsBusy == false)
            {
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.DoWork += StartDownload_DoWork;
                _backgroundWorker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Only requests cancellation. The copy loop stops at its next chunk boundary.
        /// </summary>
        public void StopDownload()
        {
            if (_backgroundWorker.IsBusy)
            {
                _backgroundWorker.CancelAsync();
            }
        }
        
        IDownloadResultCallback _callback;
        public interface IDownloadResultCallback
        {
            void onDownLoadFinish(bool success, DownLoadStruct downLoadStruct);
        }
        /// <summary>
        /// The resume offset is the current length of the local file, or 0 when it is missing. A
        /// name whose full path falls outside the save folder skips the transfer and reports false.
        /// </summary>
        private void StartDownload_DoWork(object sender, DoWorkEventArgs e)
        {
            string localPath = MainWindow.saveFilePath + "\\" + this.FileStruct.Name;
            bool success = false;
            if (IsInsideSaveFolder(localPath))
            {
                success = FtpUtils.FtpBrokenDownload(this, localPath, FtpUtils.ReaderFile(localPath), UpdateProgress);
            }
            if (_callback != null)
            {

                // Dispatcher.Invoke runs the callback on the UI thread, so the handler may touch
                // bound collections.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => {
                   
                    _callback.onDownLoadFinish(success, this);
                }));
            }
        }

       

        /// <summary>
        /// Both paths are normalised first, and the target must be strictly longer than the folder
        /// path and start with it, ignoring case. For example, with folder C:\d, the name ..\x
        /// resolves to C:\x, which lacks the C:\d\ prefix, so the result is false. An empty name
        /// yields exactly the folder path, which is not longer, so it is also false.
        /// </summary>
        private static bool IsInsideSaveFolder(string localPath)
        {
            try
            {
                string baseDir = System.IO.Path.GetFullPath(MainWindow.saveFilePath + "\\");
                string fullPath = System.IO.Path.GetFullPath(localPath);
                return fullPath.Length > baseDir.Length
                    && fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Receives the total and the downloaded byte counts. For example, 4000 of 10000 gives
        /// Round(400000.0 / 10000) = 40, and StateStr becomes "40%".
        /// </summary>
        private void UpdateProgress(long premax, long premin)
        {
                Progress = (int)Math.Round((Convert.ToDouble(premin * 100) / premax), 0);
                StateStr = Progress + "%";
        }
    }
}
