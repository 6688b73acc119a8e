/*
 * Tests the round trip of a whole design through Save, XmlData and Read, the handling of unknown
 * component types, the component register, saving, cloning and sorting a single component, and the
 * file store. BuildDesign is the shared fixture. It hands back its three components so that each
 * test can look them up by ID in the loaded copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Mail;
using System.Xml.Linq;
using Common;
using Xunit;

namespace DO.Workflows.Tests
{
    /// <summary>
    /// Jobs 1 to 4 and 14: designs and components saved, loaded, copied and kept. These use
    /// ComponentsRegister, which fills itself on first use, so they share one collection.
    /// </summary>
    [Collection("ComponentsRegister")]
    public class DesignTests
    {
        /// <summary>
        /// The out parameters give the caller the components' IDs, which are the only way to find
        /// them again after a reload.
        /// </summary>
        private static WorkflowDesign BuildDesign(out ManualStart start, out Timer timer, out EmailComponent email)
        {
            WorkflowDesign design = new WorkflowDesign("Ann");
            start = new ManualStart();
            timer = new Timer();
            ((TimerInstruction)timer.Instruction).Span = TimeSpan.FromMinutes(15);
            email = new EmailComponent();
            EmailInstruction mail = (EmailInstruction)email.Instruction;
            mail.Subject = "Report";
            mail.Attachments.Add("a.txt");
            mail.Attachments.Add("b.txt");
            mail.Priority = MailPriority.High;
            design.Components.Add(start.ComponentID, start);
            design.Components.Add(timer.ComponentID, timer);
            design.Components.Add(email.ComponentID, email);
            // Start has two success targets in the order email, then timer, and the read test
            // expects that order back.
            design.SuccessConnectors.Add(start.ComponentID, new List<Guid> { email.ComponentID, timer.ComponentID });
            design.FailureConnectors.Add(email.ComponentID, new List<Guid> { timer.ComponentID });
            // This mapper's own component IDs are never set. The read test still expects
            // ToComponentID to be the email's ID, so that value can only come from the dictionary
            // key the mapper is filed under.
            CodeFieldMapper mapper = new CodeFieldMapper { FromFieldName = "JobID", ToFieldName = "Subject", FromType = typeof(Guid), ToType = typeof(MailPriority), Code = "x" };
            design.DataPipeConverters.Add(start.ComponentID, new Dictionary<Guid, List<CodeFieldMapper>> { { email.ComponentID, new List<CodeFieldMapper> { mapper } } });
            design.Vars.Add(new GlobalVariable("Folder", SimpleDataType.String, "/srv"));
            // The Int variable is given an int, and after a read it comes back as the text "25".
            design.Vars.Add(new GlobalVariable("Port", SimpleDataType.Int, 25));
            return design;
        }

        [Fact]
        public void SaveWritesComponentsConnectorsMappersAndVariables()
        {
            ManualStart start;
            Timer timer;
            EmailComponent email;
            XElement workflow = BuildDesign(out start, out timer, out email).Save().Root;

            // Components are written in insertion order, and each has a Type attribute holding its
            // class name.
            Assert.Equal(new[] { "ManualStart", "Timer", "EmailComponent" }, workflow.Element("Components").Elements("Component").Select(c => c.Attribute("Type").Value));
            // Connectors are flattened to one element per target. Start's two success targets come
            // first, then the single error connector.
            Assert.Equal(new[] { "SuccessOutput", "SuccessOutput", "ErrorOutput" }, workflow.Element("Connectors").Elements().Select(c => c.Attribute("FromPortType").Value));
            XElement mapper = workflow.Element("FieldMappers").Element("FromComponent").Element("ToComponent").Element("FieldMapper");
            // Mapper types are stored as assembly-qualified names, so Read can turn them back into
            // Type objects.
            Assert.Equal(typeof(Guid).AssemblyQualifiedName, mapper.Attribute("FromType").Value);
            Assert.Equal(new[] { "Int" }, workflow.Element("Variables").Elements().Where(v => v.Attribute("Name").Value == "Port").Select(v => v.Attribute("DataType").Value));
        }

        [Fact]
        public void ReadRebuildsEachComponentAsItsOwnType()
        {
            ManualStart start;
            Timer timer;
            EmailComponent email;
            WorkflowDesign loaded = WorkflowDesign.Read(BuildDesign(out start, out timer, out email).XmlData);

            Assert.IsType<ManualStart>(loaded.Components[start.ComponentID]);
            Assert.Equal(TimeSpan.FromMinutes(15), ((TimerInstruction)loaded.Components[timer.ComponentID].Instruction).Span);
            EmailInstruction mail = (EmailInstruction)loaded.Components[email.ComponentID].Instruction;
            Assert.Equal("Report", mail.Subject);
            Assert.Equal(new[] { "a.txt", "b.txt" }, mail.Attachments);
            Assert.Equal(MailPriority.High, mail.Priority);
            Assert.Equal(new[] { email.ComponentID, timer.ComponentID }, loaded.SuccessConnectors[start.ComponentID]);
            Assert.Equal(new[] { timer.ComponentID }, loaded.FailureConnectors[email.ComponentID]);
            CodeFieldMapper mapper = loaded.DataPipeConverters[start.ComponentID][email.ComponentID].Single();
            Assert.Equal(typeof(Guid), mapper.FromType);
            Assert.Equal(typeof(MailPriority), mapper.ToType);
            Assert.Equal(email.ComponentID, mapper.ToComponentID);
            Assert.Equal(new[] { "Folder", "Port" }, loaded.Vars.Select(v => v.VarName));
            // Vars keeps insertion order, so index 1 is Port.
            Assert.Equal("25", loaded.Vars[1].VarValue);
        }

        [Fact]
        public void ReadTakesDottedTypeNamesAndSkipsUnknownTypes()
        {
            ManualStart start;
            Timer timer;
            EmailComponent email;
            XDocument doc = BuildDesign(out start, out timer, out email).Save();
            List<XElement> components = doc.Root.Element("Components").Elements().ToList();
            // A namespace-qualified type name is still expected to load as ManualStart.
            components[0].Attribute("Type").Value = "Vendor.Steps.ManualStart";
            // At design level an unknown type drops that component rather than failing. The
            // component-level Instantiate test further down expects a throw instead.
            components[1].Attribute("Type").Value = "NoSuchStep";

            WorkflowDesign loaded = WorkflowDesign.Read(doc);

            Assert.Equal(new[] { start.ComponentID, email.ComponentID }, loaded.Components.Keys);
            // Start's connector entry survives even though one of its targets, the timer, was
            // dropped.
            Assert.True(loaded.SuccessConnectors.ContainsKey(start.ComponentID));
        }

        [Fact]
        public void RegisterHoldsEveryConcreteComponent()
        {
            // The register is keyed by simple class name and holds exactly these three types.
            Assert.Equal(new[] { "EmailComponent", "ManualStart", "Timer" }, ComponentsRegister.ComponentTypes.Keys.OrderBy(k => k));
            Assert.Equal(typeof(Timer), ComponentsRegister.ComponentTypes["Timer"]);
        }

        [Fact]
        public void ComponentSavesLoadsClonesAndSorts()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so this checks that X and Y are saved and
                // read back independently of culture. The finally block restores the caller's
                // culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Timer timer = new Timer();
                timer.X = 100.5;
                timer.Y = 20.25;
                timer.Dependencies = new List<Guid> { Guid.NewGuid(), Guid.NewGuid() };

                // Instantiate on a fresh Timer builds a separate object from the XML and keeps the
                // saved ComponentID.
                WorkflowComponentBase loaded = new Timer().Instantiate(timer.Save());

                Assert.IsType<Timer>(loaded);
                Assert.Equal(timer.ComponentID, loaded.ComponentID);
                Assert.Equal(100.5, loaded.X);
                Assert.Equal(20.25, loaded.Y);
                Assert.Equal(timer.Dependencies, loaded.Dependencies);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            EmailComponent email = new EmailComponent();
            email.ComponentName = "Alpha";
            // Clone gives the copy a new ID but shares the same Instruction object, so changes to
            // one instruction show in both.
            WorkflowComponentBase copy = email.Clone();
            Assert.NotEqual(email.ComponentID, copy.ComponentID);
            Assert.Equal("Alpha", copy.ComponentName);
            Assert.Same(email.Instruction, copy.Instruction);
            List<WorkflowComponentBase> sorted = new List<WorkflowComponentBase> { new Timer(), email, new ManualStart() };
            // Sort orders by ComponentName: "Alpha" comes before the default names "Manual start"
            // and "Timer".
            sorted.Sort();
            Assert.Equal(new[] { "Alpha", "Manual start", "Timer" }, sorted.Select(c => c.ComponentName));
        }

        [Fact]
        public void InstantiateThrowsOnUnknownOrMissingType()
        {
            XElement saved = new Timer().Save();
            saved.Attribute("Type").Value = "NoSuchStep";
            // Assert.Throws requires the exact Exception type, not a subclass.
            Exception unknown = Assert.Throws<Exception>(() => new Timer().Instantiate(saved));
            Assert.Equal("Unable to handle this component NoSuchStep", unknown.Message);
            saved.Attribute("Type").Remove();
            Assert.Throws<Exception>(() => new Timer().Instantiate(saved));
        }

        [Fact]
        public void StoreKeepsDesignsAndListsTheirNames()
        {
            // Unique names keep these test files from clashing with other saved designs.
            string first = "Test " + Guid.NewGuid();
            string second = "Test " + Guid.NewGuid();
            try
            {
                WorkflowFALC.SaveWorkflow(new WorkflowDesign { FileName = first + ".wox" });
                WorkflowFALC.SaveWorkflow(new WorkflowDesign { FileName = second + ".wox" });

                // Names are listed without the ".wox" extension that SaveWorkflow was given.
                List<string> names = WorkflowFALC.ListWorkflows();

                Assert.Contains(first, names);
                Assert.Contains(second, names);
            }
            finally
            {
                // The finally block deletes both files from the user's isolated store, so repeated
                // runs leave nothing behind.
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    store.DeleteFile(first + ".wox");
                    store.DeleteFile(second + ".wox");
                }
            }
        }
    }
}
