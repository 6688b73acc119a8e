/*
 * Tests the two trigger components: how CanRun depends on activation and run times, what
 * UpdateNextRun and ProcessTrigger change on the instruction passed by ref, and how
 * TimerInstruction saves to XML across cultures. ProcessTrigger returns either an array of outputs
 * or null when nothing runs.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Xunit;

namespace DO.Workflows.Tests
{
    /// <summary>
    /// Jobs 6 to 8: the timer and manual start triggers and their settings as XML.
    /// </summary>
    public class TriggerTests
    {
        [Fact]
        public void TimerRunsWhenDueAndWaitsOutItsSpan()
        {
            Timer timer = new Timer();
            TimerInstruction own = (TimerInstruction)timer.Instruction;
            // A new timer is inactive, so it cannot run.
            Assert.False(timer.CanRun());
            own.IsActive = true;
            // Once active, with no earlier run, it is due right away.
            Assert.True(timer.CanRun());
            timer.UpdateNextRun();
            // With the default span the next run is set one day after the recorded last run, so
            // the timer is not due again.
            Assert.Equal(own.LastRunTime.Value.AddDays(1), own.NextRunTime);
            Assert.False(timer.CanRun());
            // A last run two days ago makes the timer overdue, so it can run.
            own.LastRunTime = DateTime.Now.AddDays(-2);
            Assert.True(timer.CanRun());

            WorkflowTriggerInstructionBase instruction = new TimerInstruction();
            // The instruction is passed by ref so that the trigger can update its run times for
            // the caller.
            ResultBase[] results = timer.ProcessTrigger(ref instruction);

            TimerOutput output = Assert.IsType<TimerOutput>(Assert.Single(results));
            Assert.Equal(timer.ComponentID, output.ComponentID);
            Assert.Equal(instruction.LastRunTime.Value.AddDays(1), instruction.NextRunTime);
            // Straight after a run the instruction is not due, so a second call returns null.
            Assert.Null(timer.ProcessTrigger(ref instruction));
        }

        [Fact]
        public void TriggersRefuseAnotherInstructionType()
        {
            WorkflowTriggerInstructionBase manual = new ManualStartInstruction();
            // An instruction of the wrong type, or null, throws a plain Exception.
            Assert.Throws<Exception>(() => new Timer().ProcessTrigger(ref manual));
            WorkflowTriggerInstructionBase timed = new TimerInstruction();
            Assert.Throws<Exception>(() => new ManualStart().ProcessTrigger(ref timed));
            WorkflowTriggerInstructionBase none = null;
            Assert.Throws<Exception>(() => new Timer().ProcessTrigger(ref none));
        }

        [Fact]
        public void ManualStartConsumesItsActivation()
        {
            ManualStart start = new ManualStart();
            ((ManualStartInstruction)start.Instruction).IsActive = true;
            Assert.True(start.CanRun());
            // For a manual start, UpdateNextRun clears the activation, so CanRun turns false.
            start.UpdateNextRun();
            Assert.False(start.CanRun());

            WorkflowTriggerInstructionBase instruction = new ManualStartInstruction { IsActive = true };
            Assert.IsType<ManualStartOutput>(Assert.Single(start.ProcessTrigger(ref instruction)));
            // Processing clears IsActive on the instruction passed in, so one activation gives one
            // output.
            Assert.False(instruction.IsActive);

            instruction.IsActive = true;
            // The test expects a second activation right away to yield null while still leaving
            // the instruction inactive.
            Assert.Null(start.ProcessTrigger(ref instruction));
            Assert.False(instruction.IsActive);
        }

        [Fact]
        public void TriggerSettingsWriteRunTimesOnlyWhenSet()
        {
            DateTime lastRun = new DateTime(2026, 3, 4, 5, 6, 7, 890);
            TimerInstruction instruction = new TimerInstruction { IsActive = true, Span = TimeSpan.FromMinutes(90), TriggerType = TriggerType.Timer, LastRunTime = lastRun };

            CultureInfo culture = CultureInfo.CurrentCulture;
            XElement xe;
            TimerInstruction loaded;
            try
            {
                // Written on one machine's culture and read back on another's.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                xe = instruction.Serialize();
                // The element is written under en-US and read under de-DE, so the run times must
                // not be parsed by culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                loaded = (TimerInstruction)new TimerInstruction().Instantiate(xe);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // A run time that is not set is not written at all, and it loads back as null.
            Assert.Null(xe.Attribute("NextRunTime"));

            Assert.True(loaded.IsActive);
            Assert.Equal(TimeSpan.FromMinutes(90), loaded.Span);
            Assert.Equal(TriggerType.Timer, loaded.TriggerType);
            Assert.Equal(lastRun, loaded.LastRunTime);
            Assert.Equal(instruction.SubmitTime, loaded.SubmitTime);
            Assert.Null(loaded.NextRunTime);
            Assert.Equal(instruction.ComponentID, loaded.ComponentID);
        }
    }
}
