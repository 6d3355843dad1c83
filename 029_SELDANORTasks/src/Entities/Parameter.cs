/*
 * Name, type and value of a parameter, all held as strings.
 */
using System;

namespace SELDANOR.Tasks.Entities
{
    public class Parameter
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
