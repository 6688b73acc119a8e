/*
 * Common base for workflow components. It holds identity, display data, canvas position, enabled
 * state and a dependency list, plus abstract Instruction and Output that each subclass supplies.
 * Save writes a Component element with these values as attributes and the serialized instruction
 * and output as children. Instantiate reads such an element back and creates the concrete type
 * named in its Type attribute through ComponentsRegister. Clone copies properties by reflection
 * and gives the copy a new ID, and CompareTo orders components by name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml.Linq;
using System.Reflection;

namespace DO.Workflows
{
    public abstract class WorkflowComponentBase : IComparable<WorkflowComponentBase>
    {
        #region Members
        private Guid _ComponentID;
        private string _ComponentName;
        private string _ComponentCategory;
        private WorkflowActivityType _ActivityType;
        private string _ComponentIconName;
        private string _ComponentImageName;
        private bool _Enabled;
        private string _OutputName;
        private string _ErrorName;
        private double _X;
        private double _Y;
        private string _Description;
        /// <summary>
        /// IDs of other components. In XML they are stored as one string that DependencyConverter
        /// produces and parses; the same converter is the property's TypeConverter.
        /// </summary>
        private List<Guid> _Dependencies;
        #endregion

        #region Properties
        public Guid ComponentID
        {
            get { return _ComponentID; }
            set { _ComponentID = value; }
        }

        public string ComponentName
        {
            get { return _ComponentName; }
            set { _ComponentName = value; }
        }

        public string ComponentCategory
        {
            get { return _ComponentCategory; }
            set { _ComponentCategory = value; }
        }

        public WorkflowActivityType ActivityType
        {
            get { return _ActivityType; }
            set { _ActivityType = value; }
        }

        public string ComponentIconName
        {
            get { return _ComponentIconName; }
            set { _ComponentIconName = value; }
        }

        public string ComponentImageName
        {
            get { return _ComponentImageName; }
            set { _ComponentImageName = value; }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public string OutputName
        {
            get { return _OutputName; }
            set { _OutputName = value; }
        }

        public string ErrorName
        {
            get { return _ErrorName; }
            set { _ErrorName = value; }
        }

        public double X
        {
            get { return _X; }
            set { _X = value; }
        }

        public double Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        [TypeConverter(typeof(DependencyConverter))]
        public List<Guid> Dependencies
        {
            get { return _Dependencies; }
            set { _Dependencies = value; }
        }

        public abstract InstructionBase Instruction { get; set; }
        public abstract ResultBase Output { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Every new component gets a fresh ComponentID. Subclass constructors run after this one,
        /// so they can use that ID and override the name, icon and description.
        /// </summary>
        protected WorkflowComponentBase()
        {
            ComponentID = Guid.NewGuid();
            ComponentName = "New Component";
            ComponentCategory = "Simple activity";
            ActivityType = WorkflowActivityType.Simple;
            ComponentIconName = "StopWatch.png";
            ComponentImageName = "StopWatch.png";
            Enabled = true;
            OutputName = String.Empty;
            ErrorName = String.Empty;
            X = 100;
            Y = 100;
            Description = String.Empty;
            Dependencies = new List<Guid>();
        }
        #endregion

        #region Clone
        /// <summary>
        /// Needs a public parameterless constructor on the concrete type. The copy is shallow:
        /// reference values such as the Dependencies list and the Instruction object are assigned,
        /// so clone and source share them. The order in which reflection returns properties is not
        /// fixed.
        /// </summary>
        public WorkflowComponentBase Clone()
        {
            WorkflowComponentBase clone = (WorkflowComponentBase)Activator.CreateInstance(this.GetType());

            PropertyInfo[] properties = this.GetType().GetProperties();

            foreach (PropertyInfo pi in properties)
            {
                // Skips get-only members such as TriggerType on triggers.
                if (!pi.CanRead || !pi.CanWrite)
                    continue;

                object value = pi.GetValue(this, null);
                pi.SetValue(clone, value, null);
            }

            // Replaced after the copy so the clone has an ID of its own instead of the source's.
            clone.ComponentID = Guid.NewGuid();

            return clone;
        }
        #endregion

        #region Save / Instantiate
        /// <summary>
        /// Type holds the short class name, which Instantiate uses as the register key. Instruction
        /// and Output must be non-null, since both are serialized unconditionally and added as
        /// child elements after the attributes.
        /// </summary>
        public virtual XElement Save()
        {
            XElement newComponent = new XElement("Component",
                new XAttribute("Type", this.GetType().Name),
                new XAttribute("ComponentID", this.ComponentID.ToString()),
                new XAttribute("ComponentName", this.ComponentName),
                new XAttribute("ComponentCategory", this.ComponentCategory),
                new XAttribute("ActivityType", this.ActivityType),
                new XAttribute("ComponentIconName", this.ComponentIconName),
                new XAttribute("ComponentImageName", this.ComponentImageName),
                new XAttribute("Enabled", this.Enabled),
                new XAttribute("OutputName", this.OutputName),
                new XAttribute("ErrorName", this.ErrorName),
                new XAttribute("X", this.X),
                new XAttribute("Y", this.Y),
                new XAttribute("Description", this.Description),
                new XAttribute("Dependencies",
                new DependencyConverter().ConvertTo(this.Dependencies, typeof(string)).ToString())
            );

            XElement instructionElement = this.Instruction.Serialize();

            newComponent.Add(instructionElement);

            XElement outputElement = this.Output.Serialize();

            newComponent.Add(outputElement);

            return newComponent;
        }

        /// <summary>
        /// Works as a factory: the instance it is called on only supplies the Instruction and
        /// Output prototypes, and a new object of the registered type is returned.
        /// </summary>
        public virtual WorkflowComponentBase Instantiate(XElement xe)
        {
            string componentTypeName = null;

            // Scans the attributes by name; if Type appears more than once, the last one wins.
            foreach (XAttribute att in xe.Attributes())
            {
                if (att.Name == "Type")
                {
                    componentTypeName = att.Value;
                }
            }

            if (string.IsNullOrEmpty(componentTypeName))
                throw new Exception("Unable to find type attribute");

            // Strips any namespace prefix, so "DO.Workflows.Timer" becomes "Timer". A dot at index
            // 0 is left as is.
            if (componentTypeName.LastIndexOf(".") > 0)
                componentTypeName = componentTypeName.Substring(componentTypeName.LastIndexOf(".") + 1);

            // Throws when the register is not loaded or does not contain the name.
            if (ComponentsRegister.ComponentTypes == null || !ComponentsRegister.ComponentTypes.ContainsKey(componentTypeName))
                throw new Exception("Unable to handle this component " + componentTypeName);

            Type type = ComponentsRegister.ComponentTypes[componentTypeName];

            WorkflowComponentBase wcb = (WorkflowComponentBase)Activator.CreateInstance(type);
            wcb.ComponentID = new Guid(xe.Attribute("ComponentID").Value);
            wcb.ComponentName = xe.Attribute("ComponentName").Value;
            wcb.ComponentCategory = xe.Attribute("ComponentCategory").Value;
            wcb.ActivityType = (WorkflowActivityType)Enum.Parse(typeof(WorkflowActivityType), xe.Attribute("ActivityType").Value, false);
            wcb.ComponentIconName = xe.Attribute("ComponentIconName").Value;
            wcb.ComponentImageName = xe.Attribute("ComponentImageName").Value;
            wcb.Enabled = bool.Parse(xe.Attribute("Enabled").Value);
            wcb.OutputName = xe.Attribute("OutputName").Value;
            wcb.ErrorName = xe.Attribute("ErrorName").Value;
            // Parsed with the invariant culture, matching the culture-independent form in which
            // XAttribute writes doubles, so positions round-trip across locales.
            wcb.X = double.Parse(xe.Attribute("X").Value, System.Globalization.CultureInfo.InvariantCulture);
            wcb.Y = double.Parse(xe.Attribute("Y").Value, System.Globalization.CultureInfo.InvariantCulture);
            wcb.Description = xe.Attribute("Description").Value;
            wcb.Dependencies = (List<Guid>)new DependencyConverter().ConvertFrom(xe.Attribute("Dependencies").Value);

            XElement instructionElement = xe.Element("Instruction");

            // Uses this component's instruction prototype to read the Instruction child. The
            // result must suit the new object's Instruction setter, whose cast in the shown
            // subclasses throws for any other type.
            wcb.Instruction = this.Instruction.Instantiate(instructionElement);

            XElement outputElement = xe.Element("Output");

            wcb.Output = this.Output.Instantiate(outputElement);

            return wcb;
        }
        #endregion

        #region IComparable<WorkflowComponentBase> Members
        /// <summary>
        /// Orders by ComponentName using culture-aware string comparison. This component's name
        /// must not be null, and other must not be null either.
        /// </summary>
        public int CompareTo(WorkflowComponentBase other)
        {
            return this.ComponentName.CompareTo(other.ComponentName);
        }
        #endregion
    }
}
