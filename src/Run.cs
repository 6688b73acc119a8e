/*
 * Describes one run of a workflow by its IDs, four optional timestamps and a list of global
 * variables. It also turns that variable list into XML text and back. SerializeVariables writes
 * the name, data type and value of each variable as attributes. InstantiateVariables reads those
 * same attributes back, so output from one is valid input to the other.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Common;

namespace DO.Workflows
{
    #region Run
    [DataContract]
    public class Run
    {
        [DataMember]
        public Guid RunID { get; set; }
        [DataMember]
        public Guid WorkflowID { get; set; }
        [DataMember]
        public DateTime? SubmitTime { get; set; }
        [DataMember]
        public DateTime? ReceiveTime { get; set; }
        [DataMember]
        public DateTime? StartTime { get; set; }
        [DataMember]
        public DateTime? FinishTime { get; set; }
        [DataMember]
        public List<GlobalVariable> Variables { get; set; }

        public Run()
        {
            RunID = Guid.Empty;
            WorkflowID = Guid.Empty;
            SubmitTime = null;
            ReceiveTime = null;
            StartTime = null;
            FinishTime = null;
            Variables = new List<GlobalVariable>();
        }

        /// <summary>
        /// Produces a Variables root with one Variable element per entry, in list order. An empty
        /// list gives an empty Variables element.
        /// </summary>
        public static string SerializeVariables(List<GlobalVariable> vars)
        {
            XElement xs = new XElement("Variables");
            foreach (GlobalVariable var in vars)
            {
                // XAttribute rejects a null value, so a variable whose name or value is null
                // throws here.
                XElement xv = new XElement("Variable",
                        new XAttribute("Name", var.VarName),
                        new XAttribute("DataType", var.DataType.ToString()),
                        new XAttribute("Value", var.VarValue)
                        );
                xs.Add(xv);
            }
            return xs.ToString();
        }

        /// <summary>
        /// Only direct Variable children are read, and the root's name is not checked. A missing
        /// Name, DataType or Value attribute throws NullReferenceException.
        /// </summary>
        public static List<GlobalVariable> InstantiateVariables(string xml)
        {
            XElement xe = XElement.Parse(xml);
            List<GlobalVariable> vars = new List<GlobalVariable>();
            foreach (XElement xv in xe.Elements("Variable"))
            {
                string varName = xv.Attribute("Name").Value;
                // Enum.Parse accepts the name that DataType.ToString() wrote. A name it does not
                // know throws ArgumentException.
                SimpleDataType sdt = (SimpleDataType)Enum.Parse(typeof(SimpleDataType), xv.Attribute("DataType").Value);
                string varValue = xv.Attribute("Value").Value;
                GlobalVariable var = new GlobalVariable(varName, sdt, varValue);
                vars.Add(var);
            }
            return vars;
        }
    }
    #endregion
}
