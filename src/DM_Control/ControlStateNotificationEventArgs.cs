/*
 * Event arguments carrying a single read-write DM_State value, left at its default until State is
 * set.
 */
using System;

namespace DM_Control
{
    public class ControlStateNotificationEventArgs : EventArgs
    {
        DM_State state;

        public ControlStateNotificationEventArgs() { }

        public DM_State State
        {
            get { return state; }
            set { state = value; }
        }
    }
}
