using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SELDANOR.Excel
{
    public static class ObjectExtensions
    {
        public static Dictionary<int, string> GetCustomAttributes<T>(this System.Type type)
        {
            PropertyInfo[] xxx = type.GetProperties();
            Dictionary<int, string> attributeIndexs = new Dictionary<int, string>();

            if (xxx == null) return attributeIndexs;

            foreach (PropertyInfo property in xxx)
            {
                string propertyname = property.Name;
                T test = property.GetCustomAttributes(typeof(T), true).Cast<T>().FirstOrDefault();

                if (test != null)
                    attributeIndexs.Add((int)test.GetPropertyValue("ColumnIndex"), propertyname);
            }

            return attributeIndexs;
        }

        public static object GetPropertyValue(this object instance, string fieldName) 
        {
            return instance?.GetType().GetProperty(fieldName).GetValue(instance, null);
        }
    }
}
