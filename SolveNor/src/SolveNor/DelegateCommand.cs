/*
 * ICommand implementations built from delegates. The generic type casts the parameter to T for an
 * execute action and an optional predicate, and RaiseCanExecuteChanged lets callers make bound
 * controls re-query the enabled state.
 */
using System;


namespace SolveNor
{
    [Obsolete]
    public class DelegateCommand<T>
        : IDelegateCommand
    {
        public event EventHandler CanExecuteChanged;

        private Action<T> executeAction;
        private Predicate<T> canExecutePredicate;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.executeAction = execute;
            this.canExecutePredicate = canExecute;
        }

        public void Execute(object parameter = null)
        {
            // A null parameter cannot be cast to a value type T, so for DelegateCommand<int>
            // Execute(null) does nothing and CanExecute(null) returns false.
            if (typeof(T).IsValueType && parameter == null)
            {
                return;
            }

            this.executeAction((T)parameter);
        }

        public bool CanExecute(object parameter = null)
        {
            if (typeof(T).IsValueType && parameter == null)
            {
                return false;
            }

            // Without a predicate the command is always executable.
            return this.canExecutePredicate == null
                || this.canExecutePredicate((T)parameter);
        }


        public void RaiseCanExecuteChanged()
        {
            var handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }


    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action<object> execute)
            : base(execute)
        {
        }

        /// <summary>
        /// Wraps a parameterless action so the parameter is ignored.
        /// </summary>
        public DelegateCommand(Action execute)
            : base(p => execute())
        {
        }
    }
}
