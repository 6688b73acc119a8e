/*
 * Workflow component that sends email. It pairs an EmailInstruction, which holds the message and
 * the SMTP or Outlook settings, with an EmailOutput, and ties both to the component's ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DO.Workflows
{
    public class EmailComponent : WorkflowComponentBase
    {
        private EmailInstruction _Instruction;
        private EmailOutput _Output;
        /// <summary>
        /// The base constructor has already generated ComponentID, so the instruction and output
        /// built here carry that ID, and each also gets its own fresh second Guid.
        /// </summary>
        public EmailComponent()
        {
            ComponentName = "Email";
            Description = "Send email via outlook or SMTP";
            ComponentIconName = "Envelop.png";
            ComponentImageName = "Envelop.png";
            // These defaults differ from EmailInstruction's parameterless constructor:
            // authentication and SSL start switched on here, and the port is 25.
            _Instruction = new EmailInstruction(ComponentID, Guid.NewGuid(), false, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, true, String.Empty, String.Empty, true, 25, new List<string>(), String.Empty, System.Net.Mail.MailPriority.Normal, new Dictionary<string, string>());
            _Output = new EmailOutput(ComponentID, Guid.NewGuid());
        }
        public override InstructionBase Instruction
        {
            get
            {
                return _Instruction;
            }
            set
            {
                // Only an EmailInstruction can be assigned; any other InstructionBase fails the
                // cast.
                _Instruction = (EmailInstruction)value;
            }
        }
        public override ResultBase Output
        {
            get
            {
                return _Output;
            }
            set
            {
                _Output = (EmailOutput)value;
            }
        }
    }
}
