using System.Windows;

namespace YCAssistant
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
