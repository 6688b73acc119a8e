using System.Globalization;

namespace Common
{
    /// <summary>
    /// Converts a variable's text to the value of its SimpleDataType.
    /// </summary>
    public static class SimpleDataTypeUtil
    {
        /// <summary>
        /// String and VarString keep the text; Int parses it with the invariant culture and throws
        /// as int.Parse does on text that is no number.
        /// </summary>
        public static object ToDbValue(SimpleDataType type, string value)
        {
            if (type == SimpleDataType.Int)
                return int.Parse(value, CultureInfo.InvariantCulture);
            return value;
        }
    }
}
