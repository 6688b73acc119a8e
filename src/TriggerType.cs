namespace DO.Workflows
{
    #region ITrigger
    /// <summary>
    /// How a workflow run is started: by hand, on a timer, or by a file event.
    /// </summary>
    public enum TriggerType
    {
        ManualStart,
        Timer,
        FileTrigger
    }
    #endregion
}
