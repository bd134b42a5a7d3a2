using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DrameTro.OQ.Common
{
    public static class ObjectExtensions
    {
        private static IEnumerable<PropertyInfo> GetReadableProperties(object obj)
        {
            return obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
        }

        /// <summary>
        /// The names of the object's public properties, tab-separated (a header line for
        /// GetPropertiesValue).
        /// </summary>
        public static string GetPropertiesName(this object obj)
        {
            return string.Join("\t", GetReadableProperties(obj).Select(p => p.Name));
        }

        /// <summary>
        /// The values of the object's public properties, tab-separated, in the order of
        /// GetPropertiesName; null shows as an empty field.
        /// </summary>
        public static string GetPropertiesValue(this object obj)
        {
            return string.Join("\t", GetReadableProperties(obj).Select(p => Convert.ToString(p.GetValue(obj, null))));
        }

        /// <summary>
        /// Sets a public property by name, converting the value to the property's type (for
        /// example an int to a double or to an enum).
        /// </summary>
        public static void SetPublicProperty(this object obj, string propertyName, object value)
        {
            PropertyInfo property = obj.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
                throw new MissingMemberException(obj.GetType().FullName, propertyName);

            Type type = property.PropertyType;
            object converted = value;
            if (value != null && !type.IsInstanceOfType(value))
            {
                converted = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
            }
            property.SetValue(obj, converted, null);
        }
    }
}
