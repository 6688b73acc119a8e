/*
 * Converts dependency lists between a comma-separated string of GUIDs and a List<Guid>, so they
 * can be edited as text. String is the only source and target type it accepts. Parsing splits on
 * commas and builds one Guid per part. Formatting joins the GUIDs back with commas, so a list
 * written out can be read in again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Globalization;

namespace DO.Workflows
{
    public class DependencyConverter : TypeConverter
    {
        #region TypeConverter Members

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            List<Guid> deps = new List<Guid>();
            // A null or empty value gives an empty list rather than an error. A single empty GUID
            // part, such as the one a trailing comma in "x," leaves, is not skipped.
            if (value != null && value.ToString().Length > 0)
            {
                string[] parts = value.ToString().Split(',');
                foreach (string part in parts)
                {
                    // Each part must be a complete GUID string. An invalid or empty part throws
                    // FormatException, and no partial list is returned.
                    Guid guid = new Guid(part);
                    deps.Add(guid);
                }
            }
            return deps;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            StringBuilder sb = new StringBuilder();
            // Only an exact List<Guid> is formatted, and any other value gives an empty string.
            // The destinationType is not checked. For example, two GUIDs a and b give "a,b", with
            // no spaces and in the default hyphenated form.
            if (value != null && value.GetType() == typeof(List<Guid>))
            {
                List<Guid> deps = (List<Guid>)value;
                foreach (Guid guid in deps)
                {
                    if (sb.Length > 0)
                        sb.Append(",");
                    sb.Append(guid.ToString());
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}
