// Stand-in for the RenlaTo SDK: a named application instance (a session object) stored in a variable.
namespace RenlaTo.Core.Model.ApplicationModel
{
    public class OBAppInstance
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public OBAppInstance(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public override string ToString() => $"{Name} ({Value?.GetType().Name ?? "null"})";
    }
}
