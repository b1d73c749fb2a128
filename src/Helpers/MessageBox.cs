/*
 * Wraps the WPF message box so that callers on background threads can show one: Dispatcher.Invoke
 * runs it on the UI thread and blocks the caller until the user closes it. Application.Current
 * must exist.
 */
using System.Windows;

namespace Installer.Helpers
{
    /// <summary>
    /// Shows WPF message boxes on the UI thread, whichever thread asks.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return Show(text, string.Empty);
        }

        public static MessageBoxResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            return Application.Current.Dispatcher.Invoke(() => System.Windows.MessageBox.Show(text, caption, button));
        }
    }
}
