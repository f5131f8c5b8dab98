using System;
using System.Windows.Input;

namespace PictureControlUtility2
{
    /// <summary>
    /// A command made of two handlers. CanExecute is asked again whenever WPF requeries
    /// (CommandManager.InvalidateRequerySuggested); with no CanExecuteHandler it is always true.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public Action<object> ExecuteHandler { get; set; }
        public Func<object, bool> CanExecuteHandler { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return CanExecuteHandler == null || CanExecuteHandler(parameter);
        }

        public void Execute(object parameter)
        {
            ExecuteHandler?.Invoke(parameter);
        }
    }
}
