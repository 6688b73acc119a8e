/*
 * Components that start workflows: each reports its trigger kind, whether it is due, and the
 * results it produces when fired.
 */
namespace DO.Workflows
{
    public abstract class WorkflowTrigger : WorkflowComponentBase
    {
        public abstract TriggerType TriggerType { get; }
        public abstract bool CanRun();
        public abstract void UpdateNextRun();
        public abstract ResultBase[] ProcessTrigger(ref WorkflowTriggerInstructionBase instruction);
    }
}
