/*
 * Trigger for starting a workflow by hand. It may run only while its instruction is active, and
 * each processing turns that flag off, so one activation gives at most one run. When due,
 * ProcessTrigger records the run time on the instruction passed in and returns a single
 * ManualStartOutput with a new job ID.
 */
using System;

namespace DO.Workflows
{
    public class ManualStart : WorkflowTrigger
    {
        private ManualStartInstruction _Instruction;
        private ManualStartOutput _Output;

        public override InstructionBase Instruction
        {
            get
            {
                return _Instruction;
            }
            set
            {
                _Instruction = (ManualStartInstruction)value;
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
                _Output = (ManualStartOutput)value;
            }
        }

        public ManualStart()
        {
            ComponentName = "Manual start";
            Description = "Start workflow manually for test";
            _Instruction = new ManualStartInstruction();
            _Output = new ManualStartOutput();
        }

        public override TriggerType TriggerType
        {
            get { return TriggerType.ManualStart; }
        }

        /// <summary>
        /// Depends only on IsActive; run times are not consulted here.
        /// </summary>
        public override bool CanRun()
        {
            if (_Instruction.IsActive)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Deactivates rather than scheduling, so the trigger waits until something sets IsActive
        /// again.
        /// </summary>
        public override void UpdateNextRun()
        {
            _Instruction.IsActive = false;
        }

        /// <summary>
        /// Accepts only an exact ManualStartInstruction; because GetType is compared, a derived
        /// type also throws.
        /// </summary>
        public override ResultBase[] ProcessTrigger(ref WorkflowTriggerInstructionBase instruction)
        {
            if (instruction == null || instruction.GetType() != typeof(ManualStartInstruction))
                throw new Exception("Invalid instruction for timer");

            // Cleared before the time check, so even a call that returns null uses up the
            // activation.
            instruction.IsActive = false;

            DateTime now = DateTime.Now;
            ManualStartInstruction manualInstruction = (ManualStartInstruction)instruction;
            // Fires when there is no previous run or its span has passed. With a last run at 10:00
            // and a 5-minute span, a call at 10:04 returns null, while one at 10:05 fires and sets
            // NextRunTime to 10:10.
            if (manualInstruction.LastRunTime == null || manualInstruction.LastRunTime.Value.Add(manualInstruction.Span) <= now)
            {
                instruction.LastRunTime = now;
                instruction.NextRunTime = now + instruction.Span;
                ManualStartOutput output = new ManualStartOutput()
                {
                    ComponentID = this.ComponentID,
                    FinishTime = DateTime.Now,
                    JobID = Guid.NewGuid()
                };

                return new ResultBase[] { output };
            }
            else
                return null;
        }
    }
}
