/*
 * A single process-wide relay created by the static constructor. Raise forwards any sender and
 * arguments unchanged to every EventRaised subscriber and does nothing when there are none.
 */
using System;

namespace SolveNor
{
    public class EventService
    {
        public static EventService Current
        {
            get;
            private set;
        }

        static EventService()
        {
            Current = new EventService();
        }

        public event EventHandler<EventArgs> EventRaised;
        public void Raise(object sender, EventArgs e)
        {
            var raised = EventRaised;
            if (raised != null)
            {
                raised(sender, e);
            }
        }
    }
}
