/*
 * Links a command's enabled state to property changes published through EventService.Current.
 */
using System;

namespace SolveNor.Data
{
    public static class DataExtentions
    {
        /// <summary>
        /// Each call adds another handler to EventService.Current. It calls RaiseCanExecuteChanged
        /// when a TSender instance reports the named property, or any property when propertyName is
        /// null.
        /// </summary>
        public static void Subscribe<TSender>(this IDelegateCommand command, string propertyName = null)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            EventService.Current.EventRaised += (s, args) =>
            {
                if (!(s is TSender) || !(args is System.ComponentModel.PropertyChangedEventArgs) )
                {
                    return;
                }

                var e = (System.ComponentModel.PropertyChangedEventArgs)args;
                if (propertyName == null || propertyName == e.PropertyName)
                {
                    command.RaiseCanExecuteChanged();
                }
            };
        }
    }
}
