/*
 * A timer trigger instruction that adds no members, so all its state and XML handling come from
 * the trigger base.
 */
using System.Runtime.Serialization;

namespace DO.Workflows
{
    /// <summary>
    /// Timer instruction.
    /// </summary>
    [DataContract]
    public class TimerInstruction : WorkflowTriggerInstructionBase
    {
        /// <summary>
        /// Takes the base defaults: empty component and ticket IDs, inactive, a one-day span and
        /// manual start.
        /// </summary>
        public TimerInstruction() : base() { }
    }
}
