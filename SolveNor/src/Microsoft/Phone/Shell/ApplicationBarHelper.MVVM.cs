using Microsoft.Phone.Shell;
using System;
using System.Resources;
using System.Windows.Input;

namespace Microsoft.Phone.Shell
{
    /// <summary>
    ///     Methods for accessing an application bar.
    /// </summary>
    public static partial class ApplicationBarHelper
    {
        /// <summary>
        /// Binds a command to a <paramref name="menuItem"/>.
        /// If the command is disabled then the menu item is disabled.
        /// When user clicks the menu item then binded command is executed.
        /// Use the method to attach a MVVM CommandModel or a something based on the an <see cref="ICommand"/> interface.
        /// </summary>
        /// <param name="menuItem">A menu item.</param>
        /// <param name="command">A command to execute on menu item is clicked.</param>
        /// <param name="parameter">A parameter to pass to a command.</param>
        public static void ConnectCommand(this IApplicationBarMenuItem menuItem, ICommand command, object parameter = null)
        {
            if (menuItem == null)
            {
                throw new ArgumentNullException("menuItem");
            }

            if (command == null)
            {
                // A null command is ignored, leaving the item unbound and enabled as it was.
                return;
            }

            // The binder is kept alive by the item's Click and the command's CanExecuteChanged
            // subscriptions, which are never removed.
            new ApplicationBarItemToCommandBinder(menuItem, command, parameter);
        }
    }


    class ApplicationBarItemToCommandBinder
    {
        private readonly IApplicationBarMenuItem menuItem;
        private readonly ICommand command;
        private readonly object parameter;

        public ApplicationBarItemToCommandBinder(IApplicationBarMenuItem menuItem, ICommand command, object parameter)
        {
            this.menuItem = menuItem;
            this.command = command;
            this.parameter = parameter;

            menuItem.Click += MenuItem_Click;
            // Set now so the enabled state is correct before the command first raises
            // CanExecuteChanged.
            menuItem.IsEnabled = command.CanExecute(parameter);

            this.command.CanExecuteChanged += Command_CanExecuteChanged;
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            this.menuItem.IsEnabled = this.command.CanExecute(parameter);
        }

        private void MenuItem_Click(object sender, EventArgs e)
        {
            // Checked again on click because the state may have changed since the last
            // notification.
            if (this.command.CanExecute(this.parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
