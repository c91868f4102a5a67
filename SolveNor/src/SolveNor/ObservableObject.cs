/*
 * Minimal INotifyPropertyChanged base: SetProperty stores a new value and raises PropertyChanged
 * with the caller's member name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolveNor
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            var e = new PropertyChangedEventArgs(propertyName);
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual bool SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals handles nulls and boxed values, so assigning an equal value returns
            // false and raises nothing; derived overrides rely on that result.
            if (object.Equals(property, value))
            {
                return false;
            }

            property = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
