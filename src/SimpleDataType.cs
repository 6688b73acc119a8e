namespace Common
{
    /// <summary>
    /// Data type of a global variable's value.
    /// </summary>
    public enum SimpleDataType
    {
        String,
        VarString,
        Int,
    }
}
