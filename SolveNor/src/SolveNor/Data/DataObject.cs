/*
 * Base for model objects whose property setters both notify listeners and mark an attached
 * DataContext as changed. A successful set raises PropertyChanged, then publishes the same change
 * on EventService.Current, then flags the context.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolveNor.Data
{
    public abstract class DataObject : ObservableObject
    {
        DataContext dataContext;


		/// <summary>
		/// Routes the base call through the tracking overload so plain SetProperty calls also mark
		/// the context.
		/// </summary>
		protected override bool SetProperty<T>(ref T property, T value, string propertyName = null)
		{
			return this.SetProperty(ref property, value, trackChanges: true, propertyName: propertyName);
		}

        protected bool SetProperty<T>(ref T property, T value, bool trackChanges = true, [CallerMemberName]string propertyName = null)
        {
            // Unchanged values return here, so there is no event and no change flag.
            if (!base.SetProperty(ref property, value, propertyName))
            {
                return false;
            }

            EventService.Current.Raise(this, new PropertyChangedEventArgs(propertyName));

            if (trackChanges && dataContext != null)
            {
                dataContext.IsChanged = true;
            }

            return true;
        }


        public virtual void Attach(DataContext dataContext)
        {
            this.dataContext = dataContext;
        }

        public virtual void Dettach()
        {
            this.dataContext = null;
        }
    }
}
