using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Installer.ViewModels
{
    /// <summary>
    /// Base of the screens' view models: notifies the bindings of changed properties.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
