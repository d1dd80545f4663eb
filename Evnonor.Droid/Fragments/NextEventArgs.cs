/*
 * Event data telling the listener whether children remain and whether a status changed.
 */
using System;

namespace Evnonor.Droid.Fragments
{
    public class NextEventArgs : EventArgs
    {
        public bool HasChildren { get; set; }
        public bool StatusChanged { get; set; }
    }
}
