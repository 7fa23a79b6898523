/*
 * Persisted entity that tracks one feed run: a running flag, start and end times, and a completed
 * count.
 */
using System;
using Nop.Core;

namespace Nop.Plugin.Feed.XMLFeeder
{
    public class XMLFeeder : BaseEntity
    {
        public bool IsRunning { get; set; }
        
        public DateTime Started { get; set; }
        
        public DateTime Ended { get; set; }

        public int CompletedCount { get; set; }
    }
}
