using System;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using MahApps.Metro.Controls;

namespace YCAssistant
{
    /// <summary>
    /// WaitingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WaitingWindow : MetroWindow
    {
        private Action _Callback;
        private ExceptionDispatchInfo _Error;
        /// <summary>
        /// The callback runs on a thread-pool thread once the window loads; the window closes
        /// itself when it returns.
        /// </summary>
        public WaitingWindow(Action callback)
        {
            InitializeComponent();
            _Callback = callback;
            this.Loaded += new RoutedEventHandler(WaitingWindow_Loaded);
        }
        void WaitingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _Callback.BeginInvoke(new AsyncCallback(OnComplate), null);
        }
        private void OnComplate(IAsyncResult ar)
        {
            try
            {
                _Callback.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                _Error = ExceptionDispatchInfo.Capture(ex);
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Close();
            }));
        }
        /// <summary>
        /// ShowDialog blocks the caller until the callback finishes, so results set inside it are
        /// readable right after Show returns; an exception from the callback is thrown again here.
        /// The message argument is not displayed.
        /// </summary>
        public static void Show(FrameworkElement owner, Action callback, string mes = "有一种幸福，叫做等待...")
        {
            WaitingWindow wait = new WaitingWindow(callback);
            Window parent = Window.GetWindow(owner);
            wait.Owner = parent;
            wait.ShowDialog();
            if (wait._Error != null)
            {
                wait._Error.Throw();
            }
        }
    }
}
