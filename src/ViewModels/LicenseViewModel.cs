/*
 * The license screen reads the agreement once, at construction, from an embedded resource. Accept
 * sends the optional email event without waiting for it, then awaits the model's Start. Analytics
 * consent is kept in the model, not here.
 */
using Installer.Helpers;
using Installer.Localizer;
using Installer.Models;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Installer.ViewModels
{
    /// <summary>
    /// The license screen: the agreement, the optional email, the analytics consent and the start.
    /// </summary>
    public class LicenseViewModel : ViewModelBase
    {
        /// <summary>
        /// The manifest resource name is the plain file name, which is how ResourceHelper looks up
        /// resources.
        /// </summary>
        private const string LicenseResourceName = "License.txt";

        private readonly InstallerModel _model;
        private string _email;

        public LicenseViewModel(InstallerModel model)
        {
            _model = model;
            // When the resource is missing, the text is empty and no exception is thrown.
            LicenseText = ReadLicenseText();
            AcceptCommand = new DelegateCommand(Accept);
        }

        public string HeaderText => "Welcome to <AppName> Setup".Translate();

        public string LicensePromptText => "Please read the license agreement below.".Translate();

        public string EmailLabelText => "Your email (optional):".Translate();

        public string AnalyticsText => "Send anonymous usage statistics to help improve <AppName>".Translate();

        public string AcceptText => "Accept and continue".Translate();

        public string LicenseText { get; }

        /// <summary>
        /// When this is false, Accept ignores any email that was entered.
        /// </summary>
        public bool IsEmail => ApplicationHelper.Data.Settings.IsEmail;

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged();
            }
        }

        public bool IsAnalyticsAllowed
        {
            // There is no local field, so the checkbox always shows the model's value.
            get { return _model.GetAnalyticsAllowed(); }
            set
            {
                _model.SetAnalyticsAllowed(value);
                OnPropertyChanged();
            }
        }

        public ICommand AcceptCommand { get; }

        private async Task Accept()
        {
            if (IsEmail && !String.IsNullOrWhiteSpace(Email))
            {
                // The discard starts the event without awaiting it, so Start is not delayed, and a
                // failure of the event is not observed here. The email is sent trimmed;
                // whitespace-only input sends nothing.
                _ = _model.SendEmailEnteredAnalyticsEvent(Email.Trim());
            }

            // Awaited, so DelegateCommand keeps the button disabled until Start completes.
            await _model.Start();
        }

        private static string ReadLicenseText()
        {
            using (var stream = ResourceHelper.GetEmbeddedResourceStream(LicenseResourceName))
            {
                if (stream == null)
                {
                    return String.Empty;
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
