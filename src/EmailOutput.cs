/*
 * Defines an output result that carries no data: it serializes to a bare Output element.
 */
using System;
using System.Xml.Linq;

namespace DO.Workflows
{
    #region EmailOutput
    public class EmailOutput : ResultBase
    {
        public EmailOutput()
            : base(Guid.Empty, Guid.Empty)
        {
        }
        public EmailOutput(Guid componentID, Guid ticketID)
            : base(componentID, ticketID)
        {
        }
        public override XElement Serialize() { return new XElement("Output"); }
        /// <summary>
        /// The element passed in is ignored, so the result always has empty component and ticket
        /// IDs.
        /// </summary>
        public override ResultBase Instantiate(XElement xe) { return new EmailOutput(); }
    }
    #endregion
}
