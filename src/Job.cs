/*
 * Holds the data-contract record of one job in a run. The record links a job ID to its run and
 * component, and lists the GUIDs of the jobs it depends on. It also holds error, cancel, first and
 * last flags, a thread priority and four optional timestamps. The constructor gives every field a
 * defined starting value so that a new job has no nulls except the times.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

namespace DO.Workflows
{
    #region Job
    [DataContract]
    public class Job
    {
        [DataMember]
        public Guid JobID { get; set; }
        [DataMember]
        public Guid RunID { get; set; }
        [DataMember]
        public Guid ComponentID { get; set; }
        [DataMember]
        public List<Guid> Dependencies { get; set; }
        [DataMember]
        public bool HasError { get; set; }
        [DataMember]
        public bool IsFirstJob { get; set; }
        [DataMember]
        public bool IsLastJob { get; set; }
        [DataMember]
        public bool Cancelled { get; set; }
        [DataMember]
        public ThreadPriority Priority { get; set; }
        [DataMember]
        public DateTime? ReceiveTime { get; set; }
        [DataMember]
        public DateTime? SubmissionTime { get; set; }
        [DataMember]
        public DateTime? StartTime { get; set; }
        [DataMember]
        public DateTime? FinishTime { get; set; }

        public Job()
        {
            JobID = Guid.Empty;
            RunID = Guid.Empty;
            // An empty list rather than null, so callers can add dependencies or test Count right
            // away.
            Dependencies = new List<Guid>();
            HasError = false;
            IsFirstJob = false;
            IsLastJob = false;
            Cancelled = false;
            Priority = ThreadPriority.Normal;
            // The timestamps stay null until set, which keeps "not yet recorded" apart from any
            // real time.
            ReceiveTime = null;
            SubmissionTime = null;
            StartTime = null;
            FinishTime = null;
        }
    }
    #endregion
}
