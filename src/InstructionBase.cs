using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using System.Xml.Linq;
using System.Text.RegularExpressions;

using Common;

namespace DO.Workflows
{
    /// <summary>
    /// Task instructions adopt the driving format of <see cref="InstructionBase"/>.
    /// Instruction is a data structure to carry commands issued from both DataEX and UI.
    /// It plays the role of a messenger during information exchanges between cient and server sides.
    /// <para>One of the key items to note is that instructions, and results, carry a unique data field called ComponentID,
    /// indicating by which component of a workflow the instruction or result instance should be sent.</para>
    /// </summary>
    [DataContract]
    public class InstructionBase
    {
        private Guid _componentID;
        private Guid _ticketID;
        private DateTime _submitTime;

        [DataMember]
        public Guid ComponentID
        {
            get { return _componentID; }
            set { _componentID = value; }
        }

        [DataMember]
        public Guid JobTicketID
        {
            get { return _ticketID; }
            set { _ticketID = value; }
        }

        [DataMember]
        public DateTime SubmitTime
        {
            get { return _submitTime; }
            set { _submitTime = value; }
        }

        /// <summary>
        /// Each new instruction gets a fresh random component and job ticket ID, so two
        /// default-built instructions never share either ID.
        /// </summary>
        public InstructionBase() : this(Guid.NewGuid(), Guid.NewGuid()) { }

        public InstructionBase(Guid componentID, Guid ticketID)
        {
            this.ComponentID = componentID;
            this.JobTicketID = ticketID;
            // SubmitTime is local time, not UTC, and is set once at construction; Instantiate
            // overwrites it with the stored value.
            this.SubmitTime = DateTime.Now;
        }

        public virtual XElement Serialize()
        {
            // Dates are written in the round-trip format "o", so they read back under any culture
            // with their full precision and kind.
            XElement ret = new XElement("Instruction",
                new XAttribute("ComponentID", this.ComponentID.ToString()),
                new XAttribute("JobID", this.JobTicketID.ToString()),
                new XAttribute("SubmitTime", this.SubmitTime.ToString("o")));
            return ret;
        }

        public virtual InstructionBase Instantiate(XElement xe)
        {
            // The copy is created as the runtime type, so every subclass needs a public
            // parameterless constructor. Attributes added by subclasses are read in their own
            // overrides.
            InstructionBase ret = (InstructionBase)Activator.CreateInstance(this.GetType());
            ret.ComponentID = new Guid(xe.Attribute("ComponentID").Value);
            ret.JobTicketID = new Guid(xe.Attribute("JobID").Value);
            ret.SubmitTime = DateTime.Parse(xe.Attribute("SubmitTime").Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
            return ret;
        }

        /// <summary>
        /// Get instruction's members which the upper layer can bind to the value.
        /// For example, in workflow UI, each instruction's property will be read out and put
        /// in property table. In most cases users will want to bind value from last component's
        /// output to the current component's instruction's properties.
        /// </summary>
        /// <param name="excludeMemberFromTypes">
        /// Types whose members are excluded.
        /// </param>
        /// <returns>
        /// Key Name/Value Name pair of the bindable member names.
        /// </returns>
        public virtual Dictionary<string, Type> GetBindableMemberNames(Type[] excludeMemberFromTypes)
        {
            Dictionary<string, Type> ret = new Dictionary<string, Type>();

            // Fields
            FieldInfo[] infos = this.GetType().GetFields();
            if (infos != null && infos.Length > 0)
            {
                foreach (FieldInfo info in infos)
                {
                    // Dictionary.Add throws on a duplicate name. A public field and a property
                    // with the same name, or a hiding member, would make this throw.
                    ret.Add(info.Name, info.FieldType);
                }
            }

            // Properties
            PropertyInfo[] pinfos = this.GetType().GetProperties();
            if (pinfos != null && pinfos.Length > 0)
            {
                foreach (PropertyInfo pinfo in pinfos)
                {
                    ret.Add(pinfo.Name, pinfo.PropertyType);
                }
            }

            // Exclude members from types
            if (excludeMemberFromTypes != null && excludeMemberFromTypes.Length > 0)
            {
                foreach (Type type in excludeMemberFromTypes)
                {
                    FieldInfo[] exinfos = type.GetFields();
                    if (exinfos != null && exinfos.Length > 0)
                    {
                        foreach (FieldInfo exinfo in exinfos)
                        {
                            // Exclusion is by name only, so a subclass member that shares a name
                            // with a member of an excluded type is dropped as well.
                            if (ret.ContainsKey(exinfo.Name)) ret.Remove(exinfo.Name);
                        }
                    }

                    PropertyInfo[] expinfos = type.GetProperties();
                    if (expinfos != null && expinfos.Length > 0)
                    {
                        foreach (PropertyInfo expinfo in expinfos)
                        {
                            if (ret.ContainsKey(expinfo.Name)) ret.Remove(expinfo.Name);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Read a member's value.
        /// </summary>
        public virtual object ReadMemberValue(string memberName)
        {
            // Fields are checked before properties. A name that matches neither returns null,
            // which is the same result as a member whose value is null.
            FieldInfo finfo = this.GetType().GetField(memberName);
            if (finfo != null)
            {
                return finfo.GetValue(this);
            }
            else
            {
                PropertyInfo pinfo = this.GetType().GetProperty(memberName);
                if (pinfo != null)
                {
                    return pinfo.GetValue(this, null);
                }
            }

            return null;
        }

        /// <summary>
        /// Set a member's value.
        /// </summary>
        public virtual void SetMemberValue(string memberName, object memberValue)
        {
            // Names that match nothing, or that match more than one member (for example overloaded
            // methods), are silently ignored. No type conversion is done, so a value of the wrong
            // type throws in SetValue.
            MemberInfo[] minfos = this.GetType().GetMember(memberName);
            if (minfos != null && minfos.Length == 1)
            {
                MemberInfo minfo = minfos[0];
                if (minfo.MemberType == MemberTypes.Field)
                {
                    ((FieldInfo)minfo).SetValue(this, memberValue);
                }
                else if (minfo.MemberType == MemberTypes.Property)
                {
                    ((PropertyInfo)minfo).SetValue(this, memberValue, null);
                }
            }
        }

        /// <summary>
        /// Clone the instruction.
        /// </summary>
        /// <remarks>
        /// Only valid properties will cloned.
        /// </remarks>
        public InstructionBase Clone()
        {
            // This is a shallow copy. Reference-typed values such as lists are shared with the
            // source, and public fields and read-only properties are not copied.
            InstructionBase ret = (InstructionBase)Activator.CreateInstance(this.GetType());

            PropertyInfo[] infos = this.GetType().GetProperties();
            foreach (PropertyInfo info in infos)
            {
                if (info.CanRead && info.CanWrite)
                {
                    object value = info.GetValue(this, null);
                    info.SetValue(ret, value, null);
                }
            }

            return ret;
        }

        /// <summary>
        /// Bind values to global variables.
        /// </summary>
        public void BindToGlobalVariableValues(List<GlobalVariable> gvars)
        {
            if (gvars == null || gvars.Count == 0) return;

            // Members declared on InstructionBase (IDs and SubmitTime) are never bound to
            // variables.
            Dictionary<string, Type> props = this.GetBindableMemberNames(new Type[] { typeof(InstructionBase) });
            if (props == null || props.Count == 0) return;

            Dictionary<string, GlobalVariable> varNames = new Dictionary<string, GlobalVariable>();
            foreach (GlobalVariable gvar in gvars)
            {
                // When variable names are duplicated, the first one in the list wins.
                if (!varNames.ContainsKey(gvar.VarName)) varNames.Add(gvar.VarName, gvar);
            }

            foreach (string id in props.Keys)
            {
                object ov = this.ReadMemberValue(id);
                if (ov == null) continue;
                string strv = ov.ToString();

                string sv = strv;
                // The lazy pattern \S+? stops at the first closing brace, so "${a}${b}" gives the
                // two names a and b.
                Regex regex = new Regex(@"\$\{(\S+?)\}");
                Match m = regex.Match(strv);
                bool matched = false;
                while (m.Success)
                {
                    string varName = m.Groups[1].Value;
                    if (varNames.ContainsKey(varName))
                    {
                        GlobalVariable gvar = varNames[varName];

                        // If the placeholder is the entire value, the member receives the variable
                        // converted to its declared data type. If it is only part of the value,
                        // plain text is spliced in. For example, "${Id}" becomes an int, while
                        // "id=${Id}" becomes the string "id=5".
                        if (m.Value.Length == strv.Length)
                        {
                            object par = SimpleDataTypeUtil.ToDbValue(gvar.DataType, gvar.VarValue);
                            this.SetMemberValue(id, par);
                            break;
                        }
                        else
                        {
                            matched = true;
                            // Replace swaps every occurrence of this placeholder in one pass.
                            // Matches keep coming from the original string, so later repeats of
                            // the same placeholder do nothing more.
                            sv = sv.Replace(m.Value, gvar.VarValue);
                        }
                    }
                    m = m.NextMatch();
                }

                if (matched)
                {
                    // A partial replacement always writes a string back. A member that is not a
                    // string would throw here.
                    this.SetMemberValue(id, sv);
                }
            }
        }

        /// <summary>
        /// Replace global variable values with global variables.
        /// </summary>
        public void ReplaceWithGlobalVariableBindings(List<GlobalVariable> gvars)
        {
            if (gvars == null || gvars.Count == 0) return;

            Dictionary<string, Type> props = this.GetBindableMemberNames(new Type[] { typeof(InstructionBase) });
            if (props == null || props.Count == 0) return;

            Dictionary<string, GlobalVariable> varValues = new Dictionary<string, GlobalVariable>();
            foreach (GlobalVariable gvar in gvars)
            {
                // Variables with empty values are skipped so that blank members are not turned
                // into bindings. For values that are duplicated, the first variable wins.
                if (!string.IsNullOrEmpty(gvar.VarValue) && !varValues.ContainsKey(gvar.VarValue))
                    varValues.Add(gvar.VarValue, gvar);
            }

            foreach (string id in props.Keys)
            {
                object ov = this.ReadMemberValue(id);
                if (ov == null) continue;
                string strv = ov.ToString();

                // Only an exact match of the whole value is reversed, and only for VarString
                // variables. Substrings are never turned back into "${name}".
                if (varValues.ContainsKey(strv))
                {
                    GlobalVariable gvar = varValues[strv];

                    if (gvar.DataType == SimpleDataType.VarString)
                    {
                        string sv = "${" + gvar.VarName + "}";
                        this.SetMemberValue(id, sv);
                    }
                }
            }
        }
    }
}
