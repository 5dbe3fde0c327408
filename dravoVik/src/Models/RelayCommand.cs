using System;
using System.Windows.Input;

namespace dravoVik.Models
{
    /// <summary>
    /// Command that hands its parameter, as T, to the action; always enabled.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public bool CanExecute(object parameter) { return true; }

        public void Execute(object parameter) { execute(parameter == null ? default(T) : (T)parameter); }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
