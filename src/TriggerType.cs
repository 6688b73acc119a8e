/*
 * Lists the ways a workflow can be triggered: manually, by timer or by a file.
 */
namespace DO.Workflows
{
    #region TriggerType
    public enum TriggerType
    {
        ManualStart,
        Timer,
        FileTrigger
    }
    #endregion
}
