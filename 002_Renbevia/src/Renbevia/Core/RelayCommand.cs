using System;
using System.Windows.Input;

namespace Renbevia.Core
{
    /// <summary>
    /// A command that runs a delegate. The two-parameter form takes its parameters from an
    /// object[] command parameter (first and second element).
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object, object> execute;
        private readonly Func<object, object, bool> canExecute;
        private readonly string commandName;

        public RelayCommand(Action<object> execute)
            : this(execute, null, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
            : this(execute, canExecute, null)
        {
        }

        public RelayCommand(Action<object> execute, string commandName)
            : this(execute, null, commandName)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute, string commandName)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            this.execute = (parameter, unused) => execute(parameter);
            if (canExecute != null)
            {
                this.canExecute = (parameter, unused) => canExecute(parameter);
            }

            this.commandName = commandName;
        }

        public RelayCommand(Action<object, object> execute, Func<object, object, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
            this.IsTwoParameterCommand = true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        private bool IsTwoParameterCommand { get; }

        public bool CanExecute(object parameter)
        {
            if (this.canExecute == null)
            {
                return true;
            }

            this.SplitParameter(parameter, out var first, out var second);
            return this.canExecute(first, second);
        }

        public void Execute(object parameter)
        {
            this.SplitParameter(parameter, out var first, out var second);
            this.execute(first, second);
        }

        public override string ToString()
        {
            return this.commandName ?? base.ToString();
        }

        private void SplitParameter(object parameter, out object first, out object second)
        {
            if (this.IsTwoParameterCommand && parameter is object[] parameters)
            {
                first = parameters.Length > 0 ? parameters[0] : null;
                second = parameters.Length > 1 ? parameters[1] : null;
            }
            else
            {
                first = parameter;
                second = null;
            }
        }
    }
}
