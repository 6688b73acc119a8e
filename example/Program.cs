/*
 * Both paths meet at WorkflowDesign.Read, so everything printed after the XML comes from the
 * parsed text and not from the objects BuildDesign made. BuildDesign links three components by
 * their IDs in the connector, mapper and component dictionaries. PrintConnectors flattens a
 * connector dictionary into one line for each source and target pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using DO.Workflows;

namespace DO.Workflows.Example
{
    /// <summary>
    /// Builds a design, prints its XML and reads it back; given a saved design file, reads that
    /// file instead. Either way it prints what the loaded design holds.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            string xml;
            // Only the first argument is read, and any others are ignored.
            if (args.Length > 0)
            {
                xml = File.ReadAllText(args[0]);
            }
            else
            {
                // Printing the text and then reading it back shows what a save followed by a load
                // keeps.
                xml = BuildDesign().XmlData;
                Console.WriteLine(xml);
                Console.WriteLine();
            }

            WorkflowDesign design = WorkflowDesign.Read(xml);
            Console.WriteLine("Workflow: " + design.WorkflowName);
            foreach (WorkflowComponentBase com in design.Components.Values)
            {
                // GetType().Name shows the concrete class that Read rebuilt for each saved
                // component.
                Console.WriteLine("Component: " + com.ComponentName + " (" + com.GetType().Name + ")");
            }
            PrintConnectors("Success", design.SuccessConnectors);
            PrintConnectors("Failure", design.FailureConnectors);
            foreach (GlobalVariable gvar in design.Vars)
            {
                Console.WriteLine("Variable: " + gvar.VarName + " (" + gvar.DataType + ") = " + gvar.VarValue);
            }
        }

        private static WorkflowDesign BuildDesign()
        {
            WorkflowDesign design = new WorkflowDesign("Example author");
            design.WorkflowName = "Daily report";
            design.FileName = "Daily report.wox";

            ManualStart start = new ManualStart();
            Timer timer = new Timer();
            EmailComponent email = new EmailComponent();
            // Instruction is typed as the base class, so a cast is needed to reach the email
            // fields.
            EmailInstruction mail = (EmailInstruction)email.Instruction;
            // "${Recipient}" is a placeholder for the Recipient variable added below, and variable
            // binding replaces it with that variable's value.
            mail.ToAddress = "${Recipient}";
            mail.Subject = "Daily report";
            // Each component is keyed by its own ComponentID, because connectors and mappers refer
            // to components by ID. Dictionary.Add throws on a duplicate key.
            design.Components.Add(start.ComponentID, start);
            design.Components.Add(timer.ComponentID, timer);
            design.Components.Add(email.ComponentID, email);

            // A source ID maps to the list of components that follow it. Here start leads to email
            // on success, and a failed email leads to the timer.
            design.SuccessConnectors.Add(start.ComponentID, new List<Guid> { email.ComponentID });
            design.FailureConnectors.Add(email.ComponentID, new List<Guid> { timer.ComponentID });

            CodeFieldMapper mapper = new CodeFieldMapper
            {
                FromComponentID = start.ComponentID,
                ToComponentID = email.ComponentID,
                FromFieldName = "JobID",
                ToFieldName = "Subject",
                FromType = typeof(Guid),
                ToType = typeof(string),
                Code = String.Empty
            };
            // Mappers nest two levels deep: source component ID, then target component ID, then
            // the list of field mappers between the two.
            Dictionary<Guid, List<CodeFieldMapper>> toMappers = new Dictionary<Guid, List<CodeFieldMapper>>();
            toMappers.Add(email.ComponentID, new List<CodeFieldMapper> { mapper });
            design.DataPipeConverters.Add(start.ComponentID, toMappers);

            design.Vars.Add(new GlobalVariable("Recipient", SimpleDataType.String, "team@example.com"));
            // The value is given as the int 3, but the tests show that VarValue reads back as
            // text, for example "25".
            design.Vars.Add(new GlobalVariable("Retries", SimpleDataType.Int, 3));
            return design;
        }

        private static void PrintConnectors(string kind, Dictionary<Guid, List<Guid>> connectors)
        {
            // A source whose list is empty prints no line.
            foreach (KeyValuePair<Guid, List<Guid>> pair in connectors)
            {
                foreach (Guid to in pair.Value)
                {
                    Console.WriteLine(kind + " connector: " + pair.Key + " -> " + to);
                }
            }
        }
    }
}
