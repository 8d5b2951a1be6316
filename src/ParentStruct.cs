/*
 * Groups a name, a check flag and a list of FileStruct entries for binding. IsCheck and FilesList
 * raise change notifications, while Name does not. Replacing FilesList notifies the binding, and
 * adding or removing items is reported by the ObservableCollection itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace YCAssistant
{
    public class ParentStruct : INotifyPropertyChanged
    {
        string _name ;
        bool _isCheck;
        ObservableCollection<FileStruct> _filesList;
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged.Invoke(this, e);
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;

            }
        }
        public bool IsCheck
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                RaisePropertyChanged("IsCheck");
            }
        }
        /// <summary>
        /// Setting a new collection rebinds the view, while edits to the current collection need no
        /// call here.
        /// </summary>
        public ObservableCollection<FileStruct> FilesList
        {
            get { return _filesList; }
            set
            { 
                _filesList = value;
                RaisePropertyChanged("FilesList");
            }
        }
    }
}
