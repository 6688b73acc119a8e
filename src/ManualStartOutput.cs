/*
 * Result returned when ManualStart fires; it adds nothing to ResultBase.
 */
using System.Runtime.Serialization;


namespace DO.Workflows
{
    [DataContract]
    public class ManualStartOutput : ResultBase
    {

    }
}
