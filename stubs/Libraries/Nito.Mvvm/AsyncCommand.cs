// Stand-in for Nito.Mvvm.AsyncCommand: an ICommand that runs a Func<Task>.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Nito.Mvvm
{
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private bool _isExecuting;

        public AsyncCommand(Func<Task> executeAsync)
        {
            _execute = executeAsync ?? throw new ArgumentNullException(nameof(executeAsync));
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// False while a run is in progress, so a second tap does not start it twice.
        /// </summary>
        public bool CanExecute(object parameter) => !_isExecuting;

        public async void Execute(object parameter)
        {
            _isExecuting = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await _execute();
            }
            finally
            {
                _isExecuting = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
