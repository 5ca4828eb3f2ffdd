/*
 * Event arguments that carry a progress value as a decimal.
 */
using System;

namespace Forms.Data.Services
{
    public class ProgressEventArgs : EventArgs
    {
        public decimal Progress { get; set; }
    }
}
