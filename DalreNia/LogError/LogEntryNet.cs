/*
 * One log record: process name, title, message, a string-keyed bag of extra values, build number,
 * Manufactures, memory as a float and a trace severity.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace DalreNia.LogError
{
    public class LogEntryNet
    {
        public string ProcessName { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public Dictionary<string, object> ExtendedProperties { get; set; }
        public int Build { get; set; }
        public string Manufactures { get; set; }
        public float Memory { get; set; }
        public TraceEventType Severity { get; set; }
    }
}
