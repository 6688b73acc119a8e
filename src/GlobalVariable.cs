/*
 * Named, typed variable whose value is kept as an object converted for its SimpleDataType and
 * exposed as text.
 */
using System;
using Common;

namespace DO.Workflows
{
    public class GlobalVariable
    {
        private string _VarName;
        public string VarName
        {
            get { return _VarName; }
            set { _VarName = value; }
        }
        private SimpleDataType _DataType;
        public SimpleDataType DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }
        private object _VarValue;
        /// <summary>
        /// Reading gives an empty string for a null value. Writing converts the text through
        /// SimpleDataTypeUtil.ToDbValue using the current DataType, so DataType must be set first.
        /// </summary>
        public string VarValue
        {
            get { return _VarValue == null ? string.Empty : _VarValue.ToString(); }
            set { _VarValue = SimpleDataTypeUtil.ToDbValue(_DataType, value); }
        }
        public GlobalVariable()
        {
            _VarName = "Parameter 1";
            _VarValue = string.Empty;
            _DataType = SimpleDataType.String;
        }

        /// <summary>
        /// Stores val as given, without the conversion the VarValue setter applies.
        /// </summary>
        public GlobalVariable(string name, SimpleDataType dbtype, object val)
        {
            _VarName = name;
            _DataType = dbtype;
            _VarValue = val;
        }
    }
}
