using System;
using System.Windows.Input;

namespace CalroVio.Model
{
    public class DelegateCommand : ICommand
    {
        // Fields
        /// <summary>
        /// Execute methot to run when command is invoked.
        /// </summary>
        protected ExecuteDelegate executeDelegate;
        /// <summary>
        /// Method delegate to inspect if the command can be run.
        /// </summary>
        protected CanExecuteDelegate canExecuteDelegate;

        // Methods

        /// <summary>
        /// Create a delegate command that always executes it's execute delegate.
        /// </summary>
        /// <param name="execute">Method to call when execute is invoked.</param>
        public DelegateCommand( ExecuteDelegate execute )
        {
            executeDelegate = execute;
        }

        /// <summary>
        /// Crete a delegate commant that only executes if the the canExecute delegate is true.
        /// </summary>
        /// <param name="execute">Method to call when execute is invoked.</param>
        /// <param name="canExecute">Method to evaluate to see if the command should be run.</param>
        public DelegateCommand( ExecuteDelegate execute, CanExecuteDelegate canExecute )
        {
            executeDelegate = execute;
            canExecuteDelegate = canExecute;
        }

        /// <summary>
        /// Evaluates if the commund can be run.
        /// </summary>
        /// <param name="parameter">Object to pass to the canExecuteDelegate method.</param>
        /// <returns>True if the command can be run.  False if the command cannot be run.</returns>
        public bool CanExecute( object parameter )
        {
            // With no canExecute delegate the command is always enabled.
            return canExecuteDelegate == null || canExecuteDelegate( parameter );
        }

        /// <summary>
        /// Raised when the command can execuete chagnes</summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command method.
        /// </summary>
        /// <remarks>
        /// Runs the executeDelegate method if CanExecute is true.
        /// </remarks>
        /// <param name="parameter"></param>
        public void Execute( object parameter )
        {
            // Execute checks CanExecute again, so a call made in code while disabled does nothing
            // at all.
            if ( CanExecute( parameter ) )
            {
                executeDelegate( parameter );
            }
        }

        /// <summary>
        /// Raises the CanExecuteChanged event.
        /// </summary>
        /// <remarks>
        /// Manually call to Raise the Can Excecute Chagned method.
        /// Some automatic commands on controls,
        /// such as the Closing button commmand should call this for you automatically. 
        /// </remarks>
        public void RaiseCanExecuteChanged()
        {
            // Bound controls read CanExecute again only when this event fires; there is no link to
            // CommandManager, so changes in state have to be raised by hand.
            if ( CanExecuteChanged != null )
            {
                CanExecuteChanged( this, EventArgs.Empty );
            }
        }

        // Delegates
        public delegate bool CanExecuteDelegate( object parameter );

        /// <summary>
        /// Delegate method.
        /// </summary>
        /// <param name="parameter">Object passed to the command.</param>
        public delegate void ExecuteDelegate( object parameter );
    }
}
