/*
 * Holds a workflow design (its components, the success and failure links between them, per-field
 * data mappings and global variables) and converts it to and from an XML document. Save writes a
 * Workflow root with attributes and four child sections: Components, Connectors, FieldMappers and
 * Variables. Read parses that same layout back and rebuilds each component through a registry of
 * types keyed by short type name. XmlData and the string overload of Read wrap these two so a
 * design can travel as a string, and the class is also marked for data contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Common;

namespace DO.Workflows
{
    [DataContract]
	public class WorkflowDesign
	{
		#region Properties
		[DataMember]
        public Guid WorkflowID { get; set; }
        [DataMember]
        public string WorkflowName { get; set; }
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public Version Version { get; set; }
		[DataMember]
		public string Author { get; set; }
		[DataMember]
		public DateTime CreatedOn { get; set; }
		[DataMember]
		public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// Dictionary key is the componentID
        /// </summary>
        [DataMember]
        public Dictionary<Guid, WorkflowComponentBase> Components { get; set; }
        /// <summary>
        /// Key is a source component ID and value the IDs reached from its success output; Save
        /// writes each pair as one Connector with FromPortType SuccessOutput.
        /// </summary>
        [DataMember]
        public Dictionary<Guid, List<Guid>> SuccessConnectors { get; set; }
        /// <summary>
        /// Same shape as SuccessConnectors for the error output; Read places every connector whose
        /// port type is not SuccessOutput here.
        /// </summary>
        [DataMember]
        public Dictionary<Guid, List<Guid>> FailureConnectors { get; set; }
        /// <summary>
        /// WorkflowDesign.DataPipeConverters = new Dictionary&lt; Guid, Dictionary&lt; Guid, List&lt; CodeFieldMapper &gt; &gt; &gt;();
        /// KEY: FromComponentID
        ///      VALUE (KEY: ToComponentID; VALUE( List&lt;CodeFieldMapper&gt;))
        ///            List&lt;CodeFieldMapper&gt; maps each individual property between two components;
        /// </summary>
        [DataMember]
        public Dictionary<Guid, Dictionary<Guid, List<CodeFieldMapper>>> DataPipeConverters { get; set; }
        [DataMember]
        public List<GlobalVariable> Vars { get; set; }
        [DataMember]
        public String FailureNotifyEmailAddress { get; set; }
        #endregion

        public WorkflowDesign()
        {
            WorkflowID = Guid.NewGuid();
            WorkflowName = "New workflow";
            FileName = "New workflow.wox";
            Version = new Version(1, 0, 0, 0);
            // Local time; Save writes it with the "o" round-trip format, and Read parses with
            // RoundtripKind so the Local kind is restored.
            CreatedOn = DateTime.Now;
            ModifiedOn = CreatedOn;
            // Empty rather than null matters because Save puts Author into an XAttribute, whose
            // constructor throws on a null value.
            Author = string.Empty;
            Components = new Dictionary<Guid, WorkflowComponentBase>();
            SuccessConnectors = new Dictionary<Guid, List<Guid>>();
            FailureConnectors = new Dictionary<Guid, List<Guid>>();
            DataPipeConverters = new Dictionary<Guid, Dictionary<Guid, List<CodeFieldMapper>>>();
            Vars = new List<GlobalVariable>();
            FailureNotifyEmailAddress = string.Empty;
        }

        /// <summary>
        /// Chains to the parameterless constructor so every default is set first, then replaces
        /// only the author.
        /// </summary>
        public WorkflowDesign(string author) : this()
        {
            Author = author;
        }



        /// <summary>
        /// Stamps ModifiedOn with the current time before writing, so each call, including each
        /// read of XmlData, changes this object's ModifiedOn.
        /// </summary>
        public XDocument Save()
        {
            ModifiedOn = DateTime.Now;

            XElement workflow = new XElement("Workflow",
                new XAttribute("WorkflowID", this.WorkflowID.ToString()),    
                new XAttribute("WorkflowName", this.WorkflowName),
                new XAttribute("FileName", this.FileName),
                new XAttribute("Version", this.Version.ToString()),
                new XAttribute("Author", this.Author),
                new XAttribute("CreatedOn", this.CreatedOn.ToString("o")),
                new XAttribute("ModifiedOn", this.ModifiedOn.ToString("o")),
                new XAttribute("FailureNotifyEmailAddress", this.FailureNotifyEmailAddress));
            
            //Components
            XElement components = new XElement("Components");
            foreach (var com in this.Components.Values)
            {
                // Each component serializes itself; the elements follow the dictionary's
                // enumeration order.
                XElement component = com.Save();
                components.Add(component);
            }
            workflow.Add(components);

            //Connectors
            XElement connectors = new XElement("Connectors");
            // Flattens adjacency lists: SuccessConnectors {A: [B, C]} yields two Connector
            // elements, A to B and A to C, both marked SuccessOutput.
            foreach (Guid fromKey in SuccessConnectors.Keys)
            {
                List<Guid> toComList = SuccessConnectors[fromKey];
                foreach (Guid toKey in toComList)
                {
                    // The PortType value is written as its enum name, which Read turns back into
                    // the enum with Enum.Parse.
                    XElement connector = new XElement("Connector",
                        new XAttribute("FromComponentID", fromKey.ToString()),
                        new XAttribute("ToComponentID", toKey.ToString()),
                        new XAttribute("FromPortType", PortType.SuccessOutput));
                    connectors.Add(connector);
                }
            }

            foreach (Guid fromKey in FailureConnectors.Keys)
            {
                List<Guid> toComList = FailureConnectors[fromKey];
                foreach (Guid toKey in toComList)
                {
                    XElement connector = new XElement("Connector",
                        new XAttribute("FromComponentID", fromKey.ToString()),
                        new XAttribute("ToComponentID", toKey.ToString()),
                         new XAttribute("FromPortType", PortType.ErrorOutput));
                    connectors.Add(connector);
                }
            }
            workflow.Add(connectors);

            //FieldMappers
            XElement fieldMappers = new XElement("FieldMappers");
            // Nests three levels: one FromComponent per source key, one ToComponent per target,
            // one FieldMapper per mapping; a source whose inner dictionary is empty still writes
            // an empty FromComponent.
            foreach(Guid fromkey in this.DataPipeConverters.Keys)
            {
                XElement frcomponent = new XElement("FromComponent", new XAttribute("ComponentID", fromkey.ToString()));
                fieldMappers.Add(frcomponent);
                foreach(Guid tokey in this.DataPipeConverters[fromkey].Keys)
                {
                    XElement tocomponent = new XElement("ToComponent", new XAttribute("ComponentID", tokey.ToString()));
                    frcomponent.Add(tocomponent);
                    foreach(CodeFieldMapper fieldMapper in this.DataPipeConverters[fromkey][tokey])
                    {
                        // Types are written as assembly-qualified names so Type.GetType in Read
                        // can resolve types living in other assemblies.
                        XElement fieldmapper = new XElement("FieldMapper",
                            new XAttribute("FromFieldName", fieldMapper.FromFieldName),
                            new XAttribute("ToFieldName", fieldMapper.ToFieldName),
                            new XAttribute("FromType", fieldMapper.FromType.AssemblyQualifiedName),
                            new XAttribute("ToType", fieldMapper.ToType.AssemblyQualifiedName),
                            new XAttribute("Code", fieldMapper.Code));
                        tocomponent.Add(fieldmapper);
                    }
                }
            }
            workflow.Add(fieldMappers);
            
            //Variables

            XElement variables = new XElement("Variables");
            foreach (GlobalVariable theVar in this.Vars)
            {
                // DataType is written as the enum name and parsed back with Enum.Parse in Read.
                XElement aVar = new XElement("Variable",
                    new XAttribute("Name", theVar.VarName),
                    new XAttribute("DataType", theVar.DataType.ToString()),
                    new XAttribute("Value", theVar.VarValue));
                variables.Add(aVar);
            }
            workflow.Add(variables); 
            

            // XDocument.ToString omits this declaration, so XmlData returns XML without it, and
            // XDocument.Parse accepts that form.
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                new XComment("Workflow design created by Jane Roe"),
                workflow);

            return doc;
        }



        /// <summary>
        /// Starts from a default design, so a missing section leaves the defaults in place; every
        /// root attribute is required, because Attribute returns null when absent and reading Value
        /// then throws.
        /// </summary>
        public static WorkflowDesign Read(XDocument xDoc)
        {
            WorkflowDesign workflowDesign = new WorkflowDesign();

            XElement workflow = xDoc.Element("Workflow");
            workflowDesign.WorkflowID = new Guid(workflow.Attribute("WorkflowID").Value);
            workflowDesign.WorkflowName = workflow.Attribute("WorkflowName").Value;
            workflowDesign.FileName = workflow.Attribute("FileName").Value;
            workflowDesign.Version = new Version(workflow.Attribute("Version").Value);
            workflowDesign.Author = workflow.Attribute("Author").Value;
            workflowDesign.CreatedOn = DateTime.Parse(workflow.Attribute("CreatedOn").Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
            workflowDesign.ModifiedOn = DateTime.Parse(workflow.Attribute("ModifiedOn").Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
            workflowDesign.FailureNotifyEmailAddress = workflow.Attribute("FailureNotifyEmailAddress").Value;

            //Components
            foreach (XElement comElement in workflow.Elements("Components").Elements("Component"))
            {
                // Keeps only the text after the last dot, which is the registry key: "A.B.Widget"
                // becomes "Widget"; with no dot, or a dot only at index 0, the name stays as
                // written.
                string comTypeName = comElement.Attribute("Type").Value;
                if (comTypeName.LastIndexOf(".") > 0)
                    comTypeName = comTypeName.Substring(comTypeName.LastIndexOf(".") + 1);

                // Components whose type is not registered, or all of them when the registry is
                // null, are skipped without error, while their connectors and mappers still load.
                if (ComponentsRegister.ComponentTypes != null &&
                    ComponentsRegister.ComponentTypes.ContainsKey(comTypeName))
                {

                    Type theType = ComponentsRegister.ComponentTypes[comTypeName];
                    // Needs a public parameterless constructor; this blank instance only serves to
                    // call Instantiate, whose returned component replaces it.
                    WorkflowComponentBase com = (WorkflowComponentBase)Activator.CreateInstance(theType);
                    com = com.Instantiate(comElement);

                    // Dictionary.Add throws if two Component elements carry the same ComponentID.
                    workflowDesign.Components.Add(com.ComponentID, com);
                }
            }

            //Connectors
            foreach (XElement connectorElement in workflow.Elements("Connectors").Elements("Connector"))
            {
                Guid fromComID = new Guid(connectorElement.Attribute("FromComponentID").Value);
                Guid toComID = new Guid(connectorElement.Attribute("ToComponentID").Value);
                // Parsing is case-sensitive; any port type other than SuccessOutput is routed to
                // FailureConnectors.
                PortType fromPortType = (PortType)Enum.Parse(typeof(PortType), connectorElement.Attribute("FromPortType").Value, false);
                if (fromPortType == PortType.SuccessOutput)
                {
                    // Regroups connectors by source into lists, the inverse of the flattening in
                    // Save; repeated pairs are kept as duplicates.
                    if (workflowDesign.SuccessConnectors.ContainsKey(fromComID))
                    {
                        workflowDesign.SuccessConnectors[fromComID].Add(toComID);
                    }
                    else
                    {
                        List<Guid> neighbours = new List<Guid>();
                        neighbours.Add(toComID);
                        workflowDesign.SuccessConnectors.Add(fromComID, neighbours);
                    }
                }
                else
                {
                    if (workflowDesign.FailureConnectors.ContainsKey(fromComID))
                    {
                        workflowDesign.FailureConnectors[fromComID].Add(toComID);
                    }
                    else
                    {
                        List<Guid> neighbours = new List<Guid>();
                        neighbours.Add(toComID);
                        workflowDesign.FailureConnectors.Add(fromComID, neighbours);
                    }
                }
            }

            //FieldMappers
            workflowDesign.DataPipeConverters = new Dictionary<Guid, Dictionary<Guid, List<CodeFieldMapper>>>();
            // Each FromComponent becomes a fresh inner dictionary, so a source ID repeated in the
            // XML makes the outer Add throw.
            foreach(XElement frcomponent in workflow.Elements("FieldMappers").Elements("FromComponent"))
            {
                Guid fromkey = new Guid(frcomponent.Attribute("ComponentID").Value);
                Dictionary<Guid, List<CodeFieldMapper>> toFieldMappers = new Dictionary<Guid,List<CodeFieldMapper>>();
                foreach(XElement tocomponent in frcomponent.Elements("ToComponent"))
                {
                    Guid tokey = new Guid(tocomponent.Attribute("ComponentID").Value);

                    List<CodeFieldMapper> fieldMappers = new List<CodeFieldMapper>();
                    foreach(XElement fieldMapper in tocomponent.Elements("FieldMapper"))
                    {
                        CodeFieldMapper fieldmapper = new CodeFieldMapper
                        {
                            FromComponentID = fromkey,
                            ToComponentID = tokey,
                            FromFieldName = fieldMapper.Attribute("FromFieldName").Value,
                            ToFieldName =fieldMapper.Attribute("ToFieldName").Value,
                            FromType = Type.GetType(fieldMapper.Attribute("FromType").Value),
                            ToType = Type.GetType(fieldMapper.Attribute("ToType").Value),
                            Code = fieldMapper.Attribute("Code").Value
                        };
                        fieldMappers.Add(fieldmapper);
                    }
                    // A ToComponent ID repeated under the same source makes this Add throw.
                    toFieldMappers.Add(tokey, fieldMappers);
                }
                workflowDesign.DataPipeConverters.Add(fromkey, toFieldMappers);
            }
            




            //Variables
            workflowDesign.Vars = new List<GlobalVariable>();
            // Variables load in document order, matching the list order Save wrote.
            foreach (XElement variable in workflow.Elements("Variables").Elements("Variable"))
            {
                string name = variable.Attribute("Name").Value;
                // This Enum.Parse overload is case-sensitive and throws for a name SimpleDataType
                // does not define.
                SimpleDataType dataType = (SimpleDataType)Enum.Parse(typeof(SimpleDataType), variable.Attribute("DataType").Value);
                string varValue = variable.Attribute("Value").Value;

                GlobalVariable gRef = new GlobalVariable(name, dataType, varValue);
                workflowDesign.Vars.Add(gRef);
            }
            

            return workflowDesign;
        }



        /// <summary>
        /// Rebuilds the document on each get, so reading this property also updates ModifiedOn
        /// through Save.
        /// </summary>
        public string XmlData
        {
            get
            {
                XDocument xDoc = Save();
                return xDoc.ToString();
            }
        }

        /// <summary>
        /// XDocument.Parse throws on malformed XML before the attribute reading in the other
        /// overload starts.
        /// </summary>
        public static WorkflowDesign Read(string xmlData)
        {
            var xDoc = XDocument.Parse(xmlData);
            return Read(xDoc);
        }

    }
}
