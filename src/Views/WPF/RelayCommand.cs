using System;
using System.Windows.Input;

namespace Ixvira.SmartRevit.Views.WPF
{
    /// <summary>
    /// Command that runs the given action with the command parameter. It can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            this.execute = execute;
        }

#pragma warning disable 0067
        /// <summary>
        /// Never raised, since CanExecute never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged;
#pragma warning restore 0067

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
