/*
 * Adapts a parameterless Action and an optional Func<bool> to WPF's ICommand. The command
 * parameter is ignored, a null CanExecuteFunc means always enabled, and re-query notices come from
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace dravoVik
{
    public class DelegateCommand : ICommand
    {
        public Action CommandAction { get; set; }
        public Func<bool> CanExecuteFunc { get; set; }
        public void Execute(object parameter) { CommandAction(); }
        public bool CanExecute(object parameter) { return CanExecuteFunc == null || CanExecuteFunc(); }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
