using System;
using System.Xml.Linq;

using Common;

namespace DO.Workflows
{
    /// <summary>
    /// Description of the workflow trigger instruction used by DataEX and DataAgent.
    /// </summary>
    public class WorkflowTriggerInstructionBase : InstructionBase
    {
        /// <summary>
        /// Whether the trigger is active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Time relative to which this instruction is activated. Internal use.
        /// </summary>
        public DateTime ActivatedOn { get; set; }

        /// <summary>
        /// Time span used together with <see cref="ActivatedOn"/> to calculate when will
        /// this instruction be fired.
        /// </summary>
        public TimeSpan Span { get; set; }

        /// <summary>
        /// Last time the workflow is ran. Also subject to DataAgent.
        /// </summary>
        public DateTime? LastRunTime { get; set; }

        /// <summary>
        /// Next time the workflow is ran. Also subject to DataAgent.
        /// </summary>
        public DateTime? NextRunTime { get; set; }
        
        /// <summary>
        /// How is the trigger fired.
        /// </summary>
        public TriggerType TriggerType { get; set; }

        public WorkflowTriggerInstructionBase()
            : base(Guid.Empty, Guid.Empty)
        {
            this.IsActive = false;
            this.ActivatedOn = DateTime.Now;
            // The default span is one day.
            this.Span = new TimeSpan(1, 0, 0, 0);
            this.LastRunTime = null; 
            this.NextRunTime = null;
            // The default is an inactive trigger with manual start and no run times recorded.
            this.TriggerType = TriggerType.ManualStart;
        }

        public WorkflowTriggerInstructionBase(Guid componentID, Guid ticketID, bool isActive, DateTime activatedOn, TimeSpan span, DateTime? lastRunTime, DateTime? nextRunTime)
            : base(componentID, ticketID)
        {
            this.IsActive = isActive;
            this.ActivatedOn = activatedOn;
            this.Span = span;
            this.LastRunTime = lastRunTime;
            this.NextRunTime = nextRunTime;
        }

        public override XElement Serialize()
        {
            XElement ret = base.Serialize();

            // Span is written with TimeSpan's invariant "c" format and the DateTime values with the
            // round-trip format "o", so all of them round-trip under any culture.
            ret.Add(new XAttribute("IsActive", this.IsActive.ToString()),
                    new XAttribute("ActivatedOn", this.ActivatedOn.ToString("o")),
                    new XAttribute("Span", this.Span.ToString()),
                    new XAttribute("TriggerType", this.TriggerType.ToString()));
            // The run times are written only when they are set. Instantiate treats a missing
            // attribute as null.
            if (this.LastRunTime.HasValue)
            {
                ret.Add(new XAttribute("LastRunTime", this.LastRunTime.Value.ToString("o")));
            }
            if (this.NextRunTime.HasValue)
            {
                ret.Add(new XAttribute("NextRunTime", this.NextRunTime.Value.ToString("o")));
            }

            return ret;
        }

        public override InstructionBase Instantiate(XElement xe)
        {
            WorkflowTriggerInstructionBase ret = (WorkflowTriggerInstructionBase)base.Instantiate(xe);

            // Instantiate requires IsActive, ActivatedOn, Span and TriggerType to be present. A
            // missing attribute throws a NullReferenceException.
            ret.IsActive = bool.Parse(xe.Attribute("IsActive").Value);
            ret.ActivatedOn = DateTime.Parse(xe.Attribute("ActivatedOn").Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
            ret.Span = TimeSpan.Parse(xe.Attribute("Span").Value);
            ret.TriggerType = (TriggerType)Enum.Parse(typeof(TriggerType), xe.Attribute("TriggerType").Value);
            if (xe.Attribute("LastRunTime") != null)
                ret.LastRunTime = DateTime.Parse(xe.Attribute("LastRunTime").Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
            if (xe.Attribute("NextRunTime") != null)
                ret.NextRunTime = DateTime.Parse(xe.Attribute("NextRunTime").Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);

            return ret;
        }
    }
}
