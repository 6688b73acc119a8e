/*
 * Result returned when Timer fires; it adds nothing to ResultBase.
 */
using System.Runtime.Serialization;


namespace DO.Workflows
{
    [DataContract]
    public class TimerOutput : ResultBase
    {

    }
}
