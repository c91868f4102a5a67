/*
 * Tracks whether a data graph has unsaved changes: attached objects and collections set IsChanged
 * to true, and each true assignment raises Changed. DontTrack drops assignments while it is open.
 * UnionChanges holds the latest assignment and applies it when disposed. An ended scope is cleared
 * from its field only by the next IsChanged assignment.
 */
using System;
using System.Xml.Serialization;

namespace SolveNor.Data
{
    public class DataContext : DataObject
    {
        public const string PropertyNameIsChanged = "IsChanged";
        bool _isChanged;
        DontTrackFlag dontTrack;
        UnionChangesFlag unionChanges;

        [XmlIgnore]
        public bool IsChanged
        {
            get
            {
                return this._isChanged;
            }
            set
            {
                // A live DontTrack scope is checked first, so it also discards assignments made
                // inside an open union scope.
                if (dontTrack != null)
                {
                    if (!dontTrack.IsDisposed)
                    {
                        return;
                    }

                    dontTrack = null;
                }

                if (unionChanges != null)
                {
                    if (!unionChanges.IsDisposed)
                    {
                        // Last write wins: true then false inside the union leaves false to apply
                        // on Dispose.
                        unionChanges.IsChanged = value;
                        return;
                    }

                    unionChanges = null;
                }

                // Passing false keeps this flag from marking any context this object is itself
                // attached to.
                this.SetProperty(ref this._isChanged, value, false, PropertyNameIsChanged);

                // Changed fires on every true assignment, even when the flag was already true.
                if (this._isChanged && this.Changed != null)
                {
                    this.Changed(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler Changed;

        public IDisposable DontTrack()
        {
            if (dontTrack != null && !dontTrack.IsDisposed)
            {
                throw new InvalidOperationException("Already in don't track mode.");
            }

            dontTrack = new DontTrackFlag();

            return dontTrack;
        }

        public IDisposable UnionChanges()
        {
            if (unionChanges != null)
            {
                throw new InvalidOperationException("Already in union changes mode.");
            }

            unionChanges = new UnionChangesFlag(this);

            return unionChanges;
        }
        private class DontTrackFlag : IDisposable
        {
            public bool IsDisposed
            {
                get;
                private set;
            }

            public void Dispose()
            {
                this.IsDisposed = true;
            }
        }

        private class UnionChangesFlag : IDisposable
        {
            DataContext dataContext;

            public bool IsDisposed
            {
                get;
                private set;
            }

            public bool IsChanged
            {
                get;
                set;
            }

            public UnionChangesFlag(DataContext dataContext)
            {
                this.dataContext = dataContext;
            }

            public void Dispose()
            {
                // IsDisposed is set before assigning, otherwise the setter would send the value
                // back into this flag instead of applying it.
                this.IsDisposed = true;
                dataContext.IsChanged = IsChanged;
            }
        }
    }
}
