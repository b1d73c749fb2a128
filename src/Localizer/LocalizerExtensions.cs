using Installer.Helpers;

namespace Installer.Localizer
{
    public static class LocalizerExtensions
    {
        private const string AppNamePlaceholder = "<AppName>";

        /// <summary>
        /// Returns the text for the user, with the app's name in place of &lt;AppName&gt;.
        /// </summary>
        public static string Translate(this string text)
        {
            return text.Replace(AppNamePlaceholder, ApplicationHelper.Data.Custom.ApplicationName);
        }
    }
}
