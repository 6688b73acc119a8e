/*
 * Lists the three kinds of port: one input, and a success and an error output.
 */
namespace DO.Workflows
{
    public enum PortType
    {
        Input,
        SuccessOutput,
        ErrorOutput,
    }
}
