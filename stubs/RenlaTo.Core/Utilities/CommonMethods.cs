// Stand-in for the RenlaTo SDK: small string helpers the commands use as extension methods.
using System;
using System.ComponentModel;
using System.Reflection;

namespace RenlaTo.Core.Utilities.CommonUtilities
{
    public static class CommonMethods
    {
        /// <summary>
        /// The enum member whose [Description] equals the text, else the member of that name;
        /// throws an ArgumentException naming the text when neither exists.
        /// </summary>
        public static T GetValueFromDescription<T>(this string description) where T : struct, Enum
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = field.GetCustomAttribute<DescriptionAttribute>();
                if (attribute != null && attribute.Description == description)
                    return (T)field.GetValue(null);
            }
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.Name == description)
                    return (T)field.GetValue(null);
            }
            throw new ArgumentException($"'{description}' is not a {typeof(T).Name} value.");
        }

        /// <summary>Puts the prefix (e.g. "FW: ") in front of the subject unless the subject already
        /// starts with it, ignoring case; a null subject gives just the prefix.</summary>
        public static string SetEmailPrefix(this string subject, string prefix)
        {
            if (subject == null)
                return prefix;
            if (string.IsNullOrEmpty(prefix) || subject.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return subject;
            return prefix + subject;
        }
    }
}
