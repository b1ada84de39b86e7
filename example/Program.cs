// Stand-in for the RenlaTo host: runs a JSON script of the plug-in's commands, or edits one command.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Google;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenlaTo.Core.Command;
using RenlaTo.Core.Editor;
using RenlaTo.Core.Engine;
using RenlaTo.Core.Model.ApplicationModel;

namespace Example
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--edit")
                return Edit(args[1]);
            if (args.Length == 1)
                return Run(args[0]).GetAwaiter().GetResult();
            Console.WriteLine("Usage: Example.exe script.json | Example.exe --edit CommandClassName");
            return 2;
        }

        /// <summary>Runs {"variables": {...}, "commands": [{"Command": "ClassName", "v_Field": "expression"}]}.</summary>
        private static async Task<int> Run(string scriptPath)
        {
            var engine = new AutomationEngineInstance();
            JArray commands;
            try
            {
                scriptPath = Path.GetFullPath(scriptPath);
                var script = JObject.Parse(File.ReadAllText(scriptPath));
                foreach (var variable in (script["variables"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                    engine.AddVariable(variable.Name, ToValue(variable, Path.GetDirectoryName(scriptPath)));
                commands = script["commands"] as JArray ?? new JArray();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error in script '{scriptPath}': {Unwrap(ex).Message}");
                return 1;
            }

            foreach (var item in commands.OfType<JObject>())
            {
                ScriptCommand command = null;
                try
                {
                    command = CreateCommand((string)item["Command"]);
                    foreach (var field in item.Properties().Where(p => p.Name != "Command"))
                        SetField(command, field);
                    Console.WriteLine(command.GetDisplayValue());
                    await command.RunCommand(engine);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in {command?.GetDisplayValue() ?? (string)item["Command"]}: {Unwrap(ex).Message}");
                    return 1;
                }
            }

            foreach (var variable in engine.Variables)
                Print(variable.Key, variable.Value);
            return 0;
        }

        /// <summary>Opens one command in the editor form; prints its display line when the form closes.</summary>
        private static int Edit(string className)
        {
            try
            {
                var command = CreateCommand(className);
                Application.EnableVisualStyles();
                Application.Run(new frmCommandEditor(command));
                Console.WriteLine(command.GetDisplayValue());
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error in {className}: {Unwrap(ex).Message}");
                return 1;
            }
        }

        private static ScriptCommand CreateCommand(string className)
        {
            var assembly = typeof(RenlaTo.Commands.GoogleWorkspace.Library.GmailHelper).Assembly;
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }

            var type = types.FirstOrDefault(t => t.Name == className && !t.IsAbstract && typeof(ScriptCommand).IsAssignableFrom(t));
            if (type == null)
                throw new Exception($"There is no command named '{className}' in {assembly.GetName().Name}.");
            return (ScriptCommand)Activator.CreateInstance(type);
        }

        private static void SetField(ScriptCommand command, JProperty field)
        {
            var property = command.GetType().GetProperty(field.Name);
            if (property == null || property.PropertyType != typeof(string) || !property.CanWrite)
                throw new Exception($"{command.GetType().Name} has no string property '{field.Name}'.");
            var value = field.Value.Type == JTokenType.String ? (string)field.Value
                : field.Value.Type == JTokenType.Null ? null
                : field.Value.ToString(Formatting.None);
            property.SetValue(command, value);
        }

        /// <summary>A string, int, double, bool, list of strings or of ints, {"MimeMessage": "file.eml"}, {"DriveFile": "id"} or {"DataRow": {"Column": "value"}} (the row of a one-row table).</summary>
        private static object ToValue(JProperty variable, string folder)
        {
            var token = variable.Value;
            switch (token.Type)
            {
                case JTokenType.String: return (string)token;
                case JTokenType.Integer: return (int)token;
                case JTokenType.Float: return (double)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Null: return null;
                case JTokenType.Array:
                    if (token.All(t => t.Type == JTokenType.String))
                        return token.Select(t => (string)t).ToList();
                    if (token.All(t => t.Type == JTokenType.Integer))
                        return token.Select(t => (int)t).ToList();
                    break;
                case JTokenType.Object:
                    if (token["MimeMessage"] != null)
                        return MimeKit.MimeMessage.Load(Path.Combine(folder, (string)token["MimeMessage"]));
                    if (token["DriveFile"] != null)
                        return new Google.Apis.Drive.v3.Data.File { Id = (string)token["DriveFile"] };
                    if (token["DataRow"] is JObject cells)
                    {
                        var table = new DataTable();
                        foreach (var cell in cells.Properties())
                            table.Columns.Add(cell.Name);
                        return table.Rows.Add(cells.Properties().Select(cell => (object)cell.Value.ToString()).ToArray());
                    }
                    break;
            }
            throw new Exception($"Variable '{variable.Name}': {token.ToString(Formatting.None)} is not a string, int, double, bool, list of strings or ints, MimeMessage, DriveFile or DataRow.");
        }

        private static void Print(string name, object value)
        {
            if (value is DataTable table)
            {
                Console.WriteLine($"{name} = DataTable [{string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName))}]");
                foreach (DataRow row in table.Rows)
                    Console.WriteLine("  " + string.Join(" | ", row.ItemArray.Select(Format)));
            }
            else if (value is IEnumerable list && !(value is string))
            {
                var items = list.Cast<object>().ToList();
                Console.WriteLine($"{name} = {TypeName(value.GetType())} ({items.Count} items)");
                foreach (var item in items)
                    Console.WriteLine("  " + Format(item));
            }
            else
                Console.WriteLine($"{name} = {Format(value)}");
        }

        private static string Format(object value)
        {
            if (value == null)
                return "null";
            if (value is OBAppInstance app)
                return $"OBAppInstance '{app.Name}' ({app.Value?.GetType().Name ?? "null"})";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string TypeName(Type type)
        {
            if (!type.IsGenericType)
                return type.Name;
            return type.Name.Substring(0, type.Name.IndexOf('`')) + "<" + string.Join(", ", type.GetGenericArguments().Select(TypeName)) + ">";
        }

        /// <summary>The innermost exception, stopping at a GoogleApiException, which carries the service's message.</summary>
        private static Exception Unwrap(Exception ex)
        {
            while (ex.InnerException != null && !(ex is GoogleApiException))
                ex = ex.InnerException;
            return ex;
        }
    }
}
