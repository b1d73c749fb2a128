using Installer.Interfaces.Views;
using Installer.Localizer;
using Installer.Models;
using System;
using System.Windows;
using System.Windows.Interop;

namespace Installer.Views
{
    /// <summary>
    /// The installer's window: shows the model's current screen.
    /// </summary>
    public partial class MainWindow : Window, IMainView
    {
        private const int WmSysCommand = 0x0112;
        private const int ScClose = 0xF060;

        private readonly InstallerModel _model;

        public MainWindow(InstallerModel model)
        {
            InitializeComponent();
            _model = model;
            Title = "<AppName> Setup".Translate();
            _model.CurrentViewChanged += view => ViewHost.Content = view;
            Loaded += async (s, e) => await _model.OnLoaded();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(WndProc);
        }

        /// <summary>
        /// Sends the user's close (title-bar X, Alt+F4) through the model, which asks and shuts the installer down.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmSysCommand && (wParam.ToInt64() & 0xFFF0) == ScClose)
            {
                handled = true;
                _ = _model.Exit();
            }

            return IntPtr.Zero;
        }
    }
}
