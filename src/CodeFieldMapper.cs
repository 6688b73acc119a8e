using System;

namespace DO.Workflows
{
    /// <summary>
    /// This class describes which segment of code should be codded to mapped fields between source/target filed names.
    /// If the code is empty or null, the Mapper will assume that it is mapped since the accompanied field names will be mapped using
    /// Microsoft mapping provider instead of MAP TransformCode.
    /// </summary>
    public class CodeFieldMapper
    {
        private Guid _fromCompID;
        private Guid _toCompID;
        private string _fromFieldName;
        private string _toFieldName;
        /// <summary>
        /// FromType and ToType describe the field types on each side. The class itself does not
        /// check them.
        /// </summary>
        private Type _fromType;
        private Type _toType;
        private string _code;

        public Guid FromComponentID
        {
            get { return _fromCompID; }
            set { _fromCompID = value; }
        }

        public Guid ToComponentID
        {
            get { return _toCompID; }
            set { _toCompID = value; }
        }

        public string FromFieldName
        {
            get { return _fromFieldName; }
            set { _fromFieldName = value; }
        }

        public string ToFieldName
        {
            get { return _toFieldName; }
            set { _toFieldName = value; }
        }

        public Type FromType
        {
            get { return _fromType; }
            set { _fromType = value; }
        }

        public Type ToType
        {
            get { return _toType; }
            set { _toType = value; }
        }

        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }
    }
}
