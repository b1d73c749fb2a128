/*
 * Builds the progress screen from its markup and binds that markup to the view model passed to the
 * constructor.
 */
using Installer.Interfaces.Views;
using Installer.ViewModels;
using System.Windows.Controls;

namespace Installer.Views
{
    /// <summary>
    /// The progress screen.
    /// </summary>
    public partial class ProgressView : UserControl, IProgressView
    {
        public ProgressView(ProgressViewModel viewModel)
        {
            InitializeComponent();
            // Child controls inherit this, so markup bindings read this view model.
            DataContext = viewModel;
        }
    }
}
