using System;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Gives an enum member a display text, read back through Value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public string Value { get; }

        public StringValueAttribute(string value)
        {
            Value = value;
        }
    }
}
