// A stand-in for the Windows Phone SDK (Microsoft.Phone, the Windows Phone Toolkit's TransitionFrame,
// the store tasks and the marketplace licence): the types and members that the project's code and
// XAML use. The store app and the licence server are not here: the tasks write a line naming what
// they would open, and the licence always says trial.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : Frame
    {
    }

    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public class PhoneApplicationPage : Page
    {
        public Microsoft.Phone.Shell.IApplicationBar ApplicationBar { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        IList Buttons { get; }

        IList MenuItems { get; }
    }

    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }

        bool IsEnabled { get; set; }

        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public IList Buttons { get; private set; }

        public IList MenuItems { get; private set; }

        public ApplicationBar()
        {
            this.Buttons = new List<object>();
            this.MenuItems = new List<object>();
        }
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public string Text { get; set; }

        public bool IsEnabled { get; set; }

        public event EventHandler Click;

        public ApplicationBarMenuItem()
        {
            this.IsEnabled = true;
        }

        /// <summary>
        /// The user's tap: the phone raises Click for an enabled item only.
        /// </summary>
        public void PerformClick()
        {
            var handler = this.Click;
            if (this.IsEnabled && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled,
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Created by App.xaml; the host raises its lifetime events as the phone would.
    /// </summary>
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService()
        {
            PhoneApplicationService.Current = this;
        }

        public void RaiseLaunching()
        {
            Raise(this.Launching, new LaunchingEventArgs());
        }

        public void RaiseDeactivated()
        {
            Raise(this.Deactivated, new DeactivatedEventArgs());
        }

        public void RaiseClosing()
        {
            Raise(this.Closing, new ClosingEventArgs());
        }

        private void Raise<T>(EventHandler<T> handler, T e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications = 1,
        Music = 2,
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("Store: review task");
        }
    }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }

        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Console.WriteLine("Store: detail task " + this.ContentIdentifier + " (" + this.ContentType + ")");
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>
    /// The licence server always refuses: the app is in trial.
    /// </summary>
    public sealed class LicenseInformation
    {
        public bool IsTrial()
        {
            return true;
        }
    }
}
