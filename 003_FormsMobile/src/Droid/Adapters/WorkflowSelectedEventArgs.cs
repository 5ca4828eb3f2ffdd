/*
 * Carries the chosen workflow item to handlers of a selection event.
 */
using System;
using Forms.Data.Entities.Models;
using Java.Interop;

namespace Forms.Mobile.Droid.Adapters
{
    public class WorkflowSelectedEventArgs : EventArgs
    {
        public WorkflowItemOverviewModel Item { get; set; }
    }
}
