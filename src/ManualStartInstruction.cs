/*
 * Declares the data-contract trigger instruction used for manual starts, with no fields of its
 * own.
 */
using System.Runtime.Serialization;

namespace DO.Workflows
{
    #region ManualStartInstruction
    [DataContract]
    public class ManualStartInstruction : WorkflowTriggerInstructionBase
    {
        public ManualStartInstruction()
        {
        }
    }
    #endregion
}
