/*
 * Lists the kinds of activity a workflow can contain.
 */
namespace DO.Workflows
{
    #region WorkflowActivityType
    public enum WorkflowActivityType
    {
        Trigger,
        Simple,
        Composite,
        Subflow,
        Exception,
    }
    #endregion
}
