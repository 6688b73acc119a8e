/*
 * Recurring trigger that fires once per instruction Span while active. CanRun checks whether the
 * span since LastRunTime has passed. ProcessTrigger re-checks the instruction it is given and
 * stamps the new run time on it, while UpdateNextRun stamps the component's own instruction. All
 * times are local DateTime.Now values.
 */
using System;

namespace DO.Workflows
{
    public class Timer : WorkflowTrigger
    {
        private TimerInstruction _Instruction;
        private TimerOutput _Output;

        public override InstructionBase Instruction
        {
            get
            {
                return _Instruction;
            }
            set
            {
                _Instruction = (TimerInstruction)value;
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
                _Output = (TimerOutput)value;
            }
        }

        public Timer()
        {
            ComponentName = "Timer";
            Description = "Start workflow recursively using schedule";
            _Instruction = new TimerInstruction();
            _Output = new TimerOutput();
        }

        public override TriggerType TriggerType
        {
            get { return TriggerType.Timer; }
        }

        /// <summary>
        /// An inactive instruction never runs, and one that has never run runs at once. With a last
        /// run at 09:00 and a one-hour span, this returns true only after 10:00, because the
        /// comparison is strict.
        /// </summary>
        public override bool CanRun()
        {
            if (!_Instruction.IsActive)
                return false;

            if (_Instruction.LastRunTime != null)
            {
                if (_Instruction.LastRunTime.Value.Add(_Instruction.Span) < DateTime.Now)
                    return true;
                else
                    return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Moves the schedule forward from the current moment rather than from the previous
        /// NextRunTime, so a late run pushes later runs back by the same amount.
        /// </summary>
        public override void UpdateNextRun()
        {
            _Instruction.LastRunTime = DateTime.Now;
            _Instruction.NextRunTime = _Instruction.LastRunTime.Value.Add(_Instruction.Span);
        }

        /// <summary>
        /// Unlike ManualStart, this leaves IsActive alone, so the timer keeps firing once per span.
        /// It returns null when the run is not yet due.
        /// </summary>
        public override ResultBase[] ProcessTrigger(ref WorkflowTriggerInstructionBase instruction)
        {
            if (instruction == null || instruction.GetType() != typeof(TimerInstruction))
                throw new Exception("Invalid instruction for timer");

            // This holds local time, which is also what CanRun compares against.
            DateTime now = DateTime.Now;
            TimerInstruction timerInstruction = (TimerInstruction)instruction;
            // Uses <=, so a call made exactly at LastRunTime plus Span fires.
            if (timerInstruction.LastRunTime == null || timerInstruction.LastRunTime.Value.Add(timerInstruction.Span) <= now)
            {
                instruction.LastRunTime = now;
                instruction.NextRunTime = now + instruction.Span;
                TimerOutput output = new TimerOutput()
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
