/*
 * Holds one entry of a remote directory listing for data binding. FtpUtils fills it from a LIST
 * line, sets Path to the entry's FTP URI and may attach a thumbnail entry. Only IsCheck raises a
 * change notification, so the other properties are expected to be set before binding.
 */
using System.ComponentModel;

namespace YCAssistant
{
    public class FileStruct : INotifyPropertyChanged
    {
        public bool IsDirectory { get; set; }
        public string CreateTime { get; set; }
        string _name ;
        bool _isCheck;
        bool _isVideo;
        /// <summary>
        /// A pack URI to a bundled image until FtpUtils.ListFilesAndDirectories overwrites it with
        /// the entry's FTP URI. DownLoadStruct equality and hashing depend on this value.
        /// </summary>
        string _path = "Pack://Application:,,,/images/logo.png";
        public long fileSize { get; set; }
        /// <summary>
        /// Another listing entry whose name matched this one during parsing, kept here instead of
        /// in the file list.
        /// </summary>
        FileStruct _thumbNail;
        /// <summary>
        /// Visible for names containing avi or mp4, Hidden otherwise, as set at parse time.
        /// </summary>
        System.Windows.Visibility _isVisibility;
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged.Invoke(this, e);
            }
        }

        #region 绑定属性
        public string Name {
            get { return _name; }
            set {
                _name = value;
            
            } }
        /// <summary>
        /// The only property here that raises PropertyChanged, so check boxes bound to it stay in
        /// sync when code changes it.
        /// </summary>
        public bool IsCheck 
        {
            get { return _isCheck ; }
            set {
                _isCheck = value;
                RaisePropertyChanged("IsCheck");
            } }

        public bool IsVideo
        {
            get { return _isVideo; }
            set { _isVideo = value; }
        } 

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        } 
        public FileStruct ThumbNail
        {
            get { return _thumbNail; }
            set { _thumbNail = value; }
        }

        public System.Windows.Visibility ISVisibility
        {
            get { return _isVisibility; }
            set { _isVisibility = value; }
        } 
        #endregion
    }
}
