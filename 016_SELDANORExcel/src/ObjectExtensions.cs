/*
 * Reflection helpers that map each public property carrying a given attribute to that attribute's
 * ColumnIndex, read by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SELDANOR.Excel
{
    public static class ObjectExtensions
    {
        public static Dictionary<int, string> GetCustomAttributes<T>(this System.Type type)
        {
            PropertyInfo[] properties = type.GetProperties();
            Dictionary<int, string> attributeIndexs = new Dictionary<int, string>();

            if (properties == null) return attributeIndexs;

            foreach (PropertyInfo property in properties)
            {
                string propertyname = property.Name;
                // Inherited attributes count too, and only the first match per property is used.
                T attribute = property.GetCustomAttributes(typeof(T), true).Cast<T>().FirstOrDefault();

                if (attribute != null)
                    attributeIndexs.Add((int)attribute.GetPropertyValue("ColumnIndex"), propertyname);
            }

            return attributeIndexs;
        }

        public static object GetPropertyValue(this object instance, string fieldName) 
        {
            // A null instance yields null; a property name the type lacks makes GetProperty return
            // null, so the GetValue call throws.
            return instance?.GetType().GetProperty(fieldName).GetValue(instance, null);
        }
    }
}
