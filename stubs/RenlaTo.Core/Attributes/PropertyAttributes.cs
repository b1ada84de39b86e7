// Stand-in for the RenlaTo SDK: the attributes that describe a command's input properties.
using System;

namespace RenlaTo.Core.Attributes.PropertyAttributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SampleUsage : Attribute
    {
        public string Value { get; }
        public SampleUsage(string value) { Value = value; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class Remarks : Attribute
    {
        public string Value { get; }
        public Remarks(string value) { Value = value; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CompatibleTypes : Attribute
    {
        public Type[] Types { get; }
        public CompatibleTypes(Type[] types) { Types = types; }
    }

    /// <summary>One choice offered by the property's dropdown, in the order the attributes are written.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class SelectionOption : Attribute
    {
        public string Value { get; }
        public SelectionOption(string value) { Value = value; }
    }
}
