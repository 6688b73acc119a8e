using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace DO.Workflows
{
    /// <summary>
    /// Task Result adopt the driving format of <see cref="ResultBase"/>.
    /// Result is data structure represents intermediate stage states of task output results
    /// or final version/final results.
    /// The most basic format of a result contains a component ID, jobID and finish time.
    /// </summary>
    [DataContract]
    public abstract class ResultBase
    {
        private Guid _componentID;
        private Guid _jobID;
        private DateTime? _finishTime;

        [DataMember]
        public Guid ComponentID
        {
            get { return _componentID; }
            set { _componentID = value; }
        }

        [DataMember]
        public Guid JobID
        {
            get { return _jobID; }
            set { _jobID = value; }
        }

        [DataMember]
        public DateTime? FinishTime
        {
            get { return _finishTime; }
            set { _finishTime = value; }
        }

        /// <summary>
        /// Each new result gets fresh random IDs, and FinishTime is set to local time at
        /// construction.
        /// </summary>
        protected ResultBase() : this(Guid.NewGuid(), Guid.NewGuid()) { }

        protected ResultBase(Guid componentID, Guid jobTicketID)
        {
            ComponentID = componentID;
            JobID = jobTicketID;
            FinishTime = DateTime.Now;
        }

        public virtual XElement Serialize()
        {
            XElement ret = new XElement("Output",
                new XAttribute("ComponentID", this.ComponentID.ToString()),
                new XAttribute("JobID", this.JobID.ToString()),
                new XAttribute("FinishTime", this.FinishTime.HasValue ? this.FinishTime.Value.ToString("o") : string.Empty));
            return ret;
        }

        public virtual ResultBase Instantiate(XElement xe)
        {
            // The copy is created as the runtime type, so concrete results need a public
            // parameterless constructor.
            ResultBase ret = (ResultBase)Activator.CreateInstance(this.GetType());
            ret.ComponentID = new Guid(xe.Attribute("ComponentID").Value);
            ret.JobID = new Guid(xe.Attribute("JobID").Value);
            // An empty FinishTime reads back as null. A missing attribute throws.
            ret.FinishTime = !string.IsNullOrEmpty(xe.Attribute("FinishTime").Value) ? DateTime.Parse(xe.Attribute("FinishTime").Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind): new DateTime?();
            return ret;
        }

        /// <summary>
        /// Get result's members which the upper layer can bind to the value.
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
                    // A duplicate member name makes Add throw, just as it does for instructions.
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
        /// Clone the result.
        /// </summary>
        /// <remarks>
        /// Only valid properties will cloned.
        /// </remarks>
        public object Clone()
        {
            // This is a shallow copy of the readable and writable properties only. Public fields
            // are not copied.
            ResultBase ret = (ResultBase)Activator.CreateInstance(this.GetType());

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
    }
}
