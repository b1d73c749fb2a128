/*
 * Builds the license screen from its markup and binds that markup to the view model passed to the
 * constructor.
 */
using Installer.Interfaces.Views;
using Installer.ViewModels;
using System.Windows.Controls;

namespace Installer.Views
{
    /// <summary>
    /// The license screen.
    /// </summary>
    public partial class LicenseView : UserControl, ILicenseView
    {
        public LicenseView(LicenseViewModel viewModel)
        {
            InitializeComponent();
            // Child controls inherit this, so markup bindings read this view model.
            DataContext = viewModel;
        }
    }
}
