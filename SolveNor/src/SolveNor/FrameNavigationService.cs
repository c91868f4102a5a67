/*
 * Wraps a Frame behind INavigate so code can navigate by Uri without holding the frame; Current is
 * a settable shared instance that nothing here assigns.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolveNor
{
    public class FrameNavigationService : INavigate
    {
        public static FrameNavigationService Current
        {
            get;
            set;
        }

        Frame frame;

        public FrameNavigationService(Frame frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException("frame");
            }

            this.frame = frame;
        }


        public bool Navigate(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            return this.frame.Navigate(uri);
        }

        public void GoBack()
        {
            // GoBack does nothing when there is no back entry, and an InvalidOperationException
            // from the frame is swallowed.
            try
            {
                if (this.frame.CanGoBack)
                {
                    this.frame.GoBack();
                }
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
