using System;

namespace DO.Workflows
{
    /// <summary>
    /// A time utility class for procedures general purposes, i.e., handling with defaults etc.
    /// </summary>
    public class TimeUtil
    {
        /// <summary>
        /// This value represents the minimum time in DataEX and DIY.
        /// </summary>
        public static DateTime DbMinTime
        {
            // Each access builds a new value. It is a date-only midnight DateTime of kind
            // Unspecified.
            get { return new DateTime(1900, 1, 1); }
        }
        /// <summary>
        /// This value represents the maximum time in DataEX and DIY. 
        /// </summary>
        public static DateTime DbMaxTime
        {
            // This is midnight at the start of the day, so times later on the last day fall after
            // this maximum.
            get { return new DateTime(2099, 12, 31); }
        }
    }
}
