using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SELDANOR.Tasks
{
    public static class CodeUtils
    {

        /// <summary>
        /// Determina daca toate proprietatile declarate public intr-un obiect nu au valoare. (Métodă recursivă).
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>bool</returns>
        public static bool VerifyAllLeafObjectsNull(object obj)
        {
            // Daca obiectul curent NU este de tip simplu dar si nenul atunci ii iteram toate proprietatile definite public.
            if (!isObjSimpleType(obj))
            {
                // Ii iteram toate proprietatile declarate public.
                foreach (var pi in obj.GetType().GetProperties())
                {
                    if (pi.GetIndexParameters().Length > 0) continue;
                    // Daca proprietatea curenta are valoarea nenula
                    var child = pi.GetValue(obj);
                    if (child != null)
                    {
                        // Daca proprietate curenta NU este de tipul .NET.Framework ci de un tip ale carui proprietati publice trebuiesc parcurse
                        if (pi.PropertyType.IsClass || !isObjSimpleType(child))
                        {
                            // validez toate proprietatile publice ale obiectului copil 
                            if (!VerifyAllLeafObjectsNull(child)) return false;
                        }
                        // Daca proprietatea curenta NU este null atunci intoarcem fals
                        else if (child != null) return false;
                    }
                }
            }
            else
            {
                return obj == null;
            }
            // Returnam true daca toate proprietatile publice ale obiectului dat ca parametru sunt goale.
            return true;
        }

        /// <summary>
        /// Metoda verifica daca obektul este de tip de baza
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool isObjSimpleType(object obj)
        {
            // Daca obiectul este nul atunci este considerat ca fiind de tip de baza
            if (obj == null) return true;

            // Daca tipul obiectului este unul de baza functia da rezultat positiv.
            var Type = obj.GetType();
            if (Type.IsPrimitive || Type == typeof(string) ||
                Type == typeof(decimal) ||
                Type == typeof(DateTime) ||
                Type == typeof(TimeSpan) ||
                Type == typeof(Guid) ||
                Type == typeof(char) ||
                Type == typeof(byte) ||
                Type == typeof(sbyte) ||
                Type == typeof(short) ||
                Type == typeof(ushort) ||
                Type == typeof(int) ||
                Type == typeof(uint) ||
                Type == typeof(long) ||
                Type == typeof(ulong) ||
                Type == typeof(float) ||
                Type == typeof(double) ||
                Type == typeof(bool) ||
                Type == typeof(byte[])
            )
                return true;
            return false;
        }

        public static List<string> ConvertStringArrayToList(string[] stringArray)
        {
            var list = new List<string>();
            foreach(var str in stringArray)
            {
                list.Add(str);
            }
            return list;
        }
    }
}
