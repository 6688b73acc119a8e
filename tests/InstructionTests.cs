/*
 * Tests instruction and result objects: email settings through XML with defaults for missing
 * parts, placeholder binding in both directions, conversion of variable values, variable lists
 * saved as text, member access and cloning by name, and the text converter for the dependency
 * list. PortInstruction is a small instruction used only by these tests, with one untyped field
 * and one string property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Xml.Linq;
using Common;
using Xunit;

namespace DO.Workflows.Tests
{
    /// <summary>
    /// Jobs 5 and 9 to 13: email settings, variables, members of instructions and results, and
    /// the dependency list.
    /// </summary>
    public class InstructionTests
    {
        /// <summary>
        /// An instruction with an untyped member, to show a whole-value binding's typed value.
        /// </summary>
        public class PortInstruction : InstructionBase
        {
            /// <summary>
            /// A public field typed object shows that fields are bound and listed too, and that a
            /// whole "${Port}" value gets the variable's typed value.
            /// </summary>
            public object Port;
            public string Label { get; set; }
        }

        [Fact]
        public void EmailSettingsRoundTrip()
        {
            EmailComponent email = new EmailComponent();
            EmailInstruction mail = (EmailInstruction)email.Instruction;
            mail.SmtpServer = "localhost";
            mail.Subject = "Hi";
            mail.Attachments = new List<string> { "a.txt", "b.txt" };
            mail.BodyPlaceHolders = new Dictionary<string, string> { { "Name", "Ann" }, { "Day", "Mon" } };
            mail.Priority = MailPriority.Low;

            // Serialize gives an element, and Instantiate on a fresh instance builds a new object
            // from it.
            XElement xe = mail.Serialize();
            EmailInstruction loaded = (EmailInstruction)new EmailInstruction().Instantiate(xe);

            // The instruction carries its component's ID, and the ID survives the round trip.
            Assert.Equal(email.ComponentID, loaded.ComponentID);
            Assert.Equal("localhost", loaded.SmtpServer);
            Assert.Equal("Hi", loaded.Subject);
            Assert.Equal(new[] { "a.txt", "b.txt" }, loaded.Attachments);
            Assert.Equal("Mon", loaded.BodyPlaceHolders["Day"]);
            Assert.Equal(MailPriority.Low, loaded.Priority);
            // RequireAuthentication was never set, so this checks its default value of true.
            Assert.True(loaded.RequireAuthentication);

            // With the attribute and element removed, Instantiate falls back to an empty string
            // and an empty list rather than null.
            xe.Attribute("SmtpServer").Remove();
            xe.Element("Attachments").Remove();
            EmailInstruction bare = (EmailInstruction)new EmailInstruction().Instantiate(xe);
            Assert.Equal(string.Empty, bare.SmtpServer);
            Assert.Empty(bare.Attachments);

            // EmailOutput has no settings, so it saves as an empty Output element.
            Assert.Equal("<Output />", email.Output.Serialize().ToString());
            Assert.IsType<EmailOutput>(email.Output.Instantiate(email.Output.Serialize()));
            // The Instruction setter casts its value, so an instruction of the wrong type throws
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => email.Instruction = new TimerInstruction());
        }

        [Fact]
        public void BindingReplacesEachPlaceholderAndTypesAWholeValue()
        {
            List<GlobalVariable> vars = new List<GlobalVariable>
            {
                new GlobalVariable("Folder", SimpleDataType.String, "/srv/out"),
                new GlobalVariable("File", SimpleDataType.String, "r.txt"),
                new GlobalVariable("Port", SimpleDataType.Int, "2525"),
            };
            // Body holds two placeholders, and CC names a variable that does not exist.
            EmailInstruction mail = new EmailInstruction { Body = "${Folder}/${File}", Subject = "${Folder}", CC = "${Missing}" };
            mail.BindToGlobalVariableValues(vars);
            Assert.Equal("/srv/out/r.txt", mail.Body);
            Assert.Equal("/srv/out", mail.Subject);
            // A placeholder with no matching variable is left as written.
            Assert.Equal("${Missing}", mail.CC);

            PortInstruction ports = new PortInstruction { Port = "${Port}", Label = "port ${Port}" };
            ports.BindToGlobalVariableValues(vars);
            // The whole value "${Port}" in an object member becomes the int 2525, parsed by the
            // Int type. Inside Label the same placeholder is only replaced as text.
            Assert.Equal(2525, ports.Port);
            Assert.Equal("port 2525", ports.Label);
        }

        [Fact]
        public void OnlyVarStringValuesTurnBackIntoBindings()
        {
            List<GlobalVariable> vars = new List<GlobalVariable>
            {
                new GlobalVariable("Host", SimpleDataType.VarString, "mail.local"),
                new GlobalVariable("Who", SimpleDataType.String, "ann@local"),
            };
            // SmtpServer matches a VarString value exactly, ToAddress matches a String value
            // exactly, and Subject only contains a value.
            EmailInstruction mail = new EmailInstruction { SmtpServer = "mail.local", ToAddress = "ann@local", Subject = "on mail.local" };

            mail.ReplaceWithGlobalVariableBindings(vars);

            // Only exact matches to VarString variables turn back into placeholders. String
            // variables and partial matches stay as literal text.
            Assert.Equal("${Host}", mail.SmtpServer);
            Assert.Equal("ann@local", mail.ToAddress);
            Assert.Equal("on mail.local", mail.Subject);
        }

        [Fact]
        public void VariableValueIsConvertedByItsDataType()
        {
            GlobalVariable port = new GlobalVariable { DataType = SimpleDataType.Int };
            // For Int the setter parses the text and stores the normalized number, so "0042"
            // becomes "42". Text that is not a number throws FormatException.
            port.VarValue = "0042";
            Assert.Equal("42", port.VarValue);
            Assert.Throws<FormatException>(() => port.VarValue = "many");
            // With no DataType set, the text is kept as is, leading zeros included.
            GlobalVariable text = new GlobalVariable();
            text.VarValue = "0042";
            Assert.Equal("0042", text.VarValue);
        }

        [Fact]
        public void RunVariablesRoundTrip()
        {
            string xml = Run.SerializeVariables(new List<GlobalVariable>
            {
                new GlobalVariable("Host", SimpleDataType.VarString, "mail.local"),
                new GlobalVariable("Port", SimpleDataType.Int, 25),
            });

            List<GlobalVariable> vars = Run.InstantiateVariables(xml);

            Assert.Equal(new[] { "Host", "Port" }, vars.Select(v => v.VarName));
            Assert.Equal(new[] { SimpleDataType.VarString, SimpleDataType.Int }, vars.Select(v => v.DataType));
            Assert.Equal(new[] { "mail.local", "25" }, vars.Select(v => v.VarValue));
            // An unknown DataType name in the XML throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Run.InstantiateVariables(xml.Replace("\"Int\"", "\"Long\"")));
        }

        [Fact]
        public void MembersAreListedReadSetAndCopied()
        {
            PortInstruction ports = new PortInstruction { Port = 1, Label = "a" };
            // Members declared on the listed types are left out. With null, inherited members such
            // as ComponentID are included.
            Dictionary<string, Type> members = ports.GetBindableMemberNames(new[] { typeof(InstructionBase) });
            Assert.Equal(new[] { "Label", "Port" }, members.Keys.OrderBy(k => k));
            Assert.Equal(typeof(object), members["Port"]);
            Assert.Contains("ComponentID", ports.GetBindableMemberNames(null).Keys);

            ports.SetMemberValue("Label", "b");
            // Setting an unknown member name does nothing, and reading one returns null.
            ports.SetMemberValue("Nothing", "c");
            Assert.Equal("b", ports.ReadMemberValue("Label"));
            Assert.Equal(1, ports.ReadMemberValue("Port"));
            Assert.Null(ports.ReadMemberValue("Nothing"));

            // The test expects the clone to copy Label and ComponentID but to leave the
            // object-typed Port null.
            PortInstruction copy = (PortInstruction)ports.Clone();
            Assert.Equal("b", copy.Label);
            Assert.Equal(ports.ComponentID, copy.ComponentID);
            Assert.Null(copy.Port);
        }

        [Fact]
        public void ResultMembersRoundTrip()
        {
            TimerOutput output = new TimerOutput();
            Assert.Equal(new[] { "ComponentID", "FinishTime", "JobID" }, output.GetBindableMemberNames(null).Keys.OrderBy(k => k));
            // Excluding ResultBase leaves nothing, so all three members are declared there.
            Assert.Empty(output.GetBindableMemberNames(new[] { typeof(ResultBase) }));
            Assert.Equal(output.JobID, output.ReadMemberValue("JobID"));
            Assert.Equal(output.JobID, ((TimerOutput)output.Clone()).JobID);

            // FinishTime has a value by default. The null case below checks that a missing time
            // stays null after a reload.
            TimerOutput loaded = (TimerOutput)output.Instantiate(output.Serialize());
            Assert.Equal(output.ComponentID, loaded.ComponentID);
            Assert.NotNull(loaded.FinishTime);

            output.FinishTime = null;
            Assert.Null(output.Instantiate(output.Serialize()).FinishTime);
        }

        [Fact]
        public void DependencyListConvertsToTextAndBack()
        {
            // The converter is found through TypeDescriptor on Timer's Dependencies property.
            TypeConverter converter = TypeDescriptor.GetProperties(typeof(Timer))["Dependencies"].Converter;
            Guid first = Guid.NewGuid();
            Guid second = Guid.NewGuid();

            Assert.True(converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)));
            string text = (string)converter.ConvertTo(new List<Guid> { first, second }, typeof(string));

            // The IDs are joined with commas and no spaces. Empty text gives an empty list, and
            // text that is not a GUID throws FormatException.
            Assert.Equal(first + "," + second, text);
            Assert.Equal(new[] { first, second }, (List<Guid>)converter.ConvertFrom(text));
            Assert.Empty((List<Guid>)converter.ConvertFrom(string.Empty));
            Assert.Throws<FormatException>(() => converter.ConvertFrom("g1,g2"));
        }
    }
}
