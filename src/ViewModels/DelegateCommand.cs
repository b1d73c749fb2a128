/*
 * Wraps an asynchronous action as an ICommand, and one flag stops a second run while the first is
 * awaited. CanExecuteChanged is raised when the flag is set and again when it is cleared, so bound
 * buttons are disabled and then enabled again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Installer.ViewModels
{
    /// <summary>
    /// A button's command running an asynchronous action; disabled while the action runs.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Func<Task> _execute;
        /// <summary>
        /// Set before the action's first await and cleared in finally.
        /// </summary>
        private bool _isExecuting;

        public DelegateCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return !_isExecuting;
        }

        /// <summary>
        /// As async void, an exception from the action is rethrown on the UI context, after the
        /// flag has been reset.
        /// </summary>
        public async void Execute(object parameter)
        {
            // Also guards calls that do not check CanExecute first.
            if (_isExecuting)
            {
                return;
            }

            SetExecuting(true);
            try
            {
                await _execute();
            }
            finally
            {
                // In finally, so a failing action does not leave the button disabled.
                SetExecuting(false);
            }
        }

        private void SetExecuting(bool isExecuting)
        {
            _isExecuting = isExecuting;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
