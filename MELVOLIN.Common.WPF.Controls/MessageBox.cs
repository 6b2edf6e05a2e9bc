using System.Windows;

namespace MELVOLIN.Common.Controls
{
    /// <summary>
    /// Shows a message box owned by the application's main window when there is one.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var owner = Application.Current == null ? null : Application.Current.MainWindow;
            return owner == null
                ? System.Windows.MessageBox.Show(messageBoxText, caption, button, icon)
                : System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }
    }
}
