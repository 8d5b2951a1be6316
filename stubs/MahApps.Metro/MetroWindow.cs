// Stand-in for MahApps.Metro: a plain WPF window in place of its styled MetroWindow.
namespace MahApps.Metro.Controls
{
    public class MetroWindow : System.Windows.Window
    {
    }
}
