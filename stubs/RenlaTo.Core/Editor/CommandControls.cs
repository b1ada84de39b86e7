// Stand-in for the RenlaTo engine: builds the editor controls for a command's string properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Interfaces;

namespace RenlaTo.Core.Editor
{
    /// <summary>
    /// Each group is a Label named "lbl_" + property (text: the DisplayName), the input named after the
    /// property, then any additional controls (given the name property + "_" + n when they have none).
    /// The input writes the property itself, in a handler attached before the group is returned.
    /// </summary>
    public class CommandControls : ICommandControls
    {
        public const int InputWidth = 400;

        public List<Control> CreateDefaultInputGroupFor(string propertyName, ScriptCommand command, IfrmCommandEditor editor, Control[] additionalControls = null)
        {
            return CreateTextBoxGroup(propertyName, command, additionalControls);
        }

        public List<Control> CreateDefaultDropdownGroupFor(string propertyName, ScriptCommand command, IfrmCommandEditor editor, IEnumerable items = null)
        {
            var property = GetStringProperty(propertyName, command);
            var options = items != null
                ? items.Cast<object>().Select(item => item?.ToString() ?? "")
                : property.GetCustomAttributes<SelectionOption>().Select(option => option.Value);

            var comboBox = new ComboBox { Name = propertyName, DropDownStyle = ComboBoxStyle.DropDownList, Width = InputWidth };
            comboBox.Items.AddRange(options.Cast<object>().ToArray());
            var current = (string)property.GetValue(command);
            comboBox.SelectedIndex = current == null ? -1 : comboBox.Items.IndexOf(current);
            comboBox.SelectedIndexChanged += (sender, e) =>
            {
                if (comboBox.SelectedItem != null)
                    property.SetValue(command, comboBox.SelectedItem.ToString());
            };
            return AddGroup(propertyName, command, property, comboBox, null);
        }

        public List<Control> CreateDefaultOutputGroupFor(string propertyName, ScriptCommand command, IfrmCommandEditor editor)
        {
            return CreateTextBoxGroup(propertyName, command, null);
        }

        public LinkLabel CreateLinkLabelFor(string text, string[] urls)
        {
            var linkLabel = new LinkLabel { Text = text, AutoSize = true, Tag = urls };
            linkLabel.LinkClicked += (sender, e) =>
            {
                foreach (var url in urls ?? new string[0])
                {
                    try { Process.Start(url); }
                    catch (Exception ex) { MessageBox.Show($"Cannot open {url}: {ex.Message}"); }
                }
            };
            return linkLabel;
        }

        private List<Control> CreateTextBoxGroup(string propertyName, ScriptCommand command, Control[] additionalControls)
        {
            var property = GetStringProperty(propertyName, command);
            var textBox = new TextBox { Name = propertyName, Width = InputWidth, Text = (string)property.GetValue(command) ?? "" };
            textBox.TextChanged += (sender, e) => property.SetValue(command, textBox.Text);
            return AddGroup(propertyName, command, property, textBox, additionalControls);
        }

        private static List<Control> AddGroup(string propertyName, ScriptCommand command, PropertyInfo property, Control input, Control[] additionalControls)
        {
            var displayName = property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? propertyName;
            var group = new List<Control> { new Label { Name = "lbl_" + propertyName, Text = displayName, AutoSize = true }, input };

            int n = 0;
            foreach (var extra in additionalControls ?? new Control[0])
            {
                n++;
                if (extra == null)
                    continue;
                if (string.IsNullOrEmpty(extra.Name))
                    extra.Name = propertyName + "_" + n;
                group.Add(extra);
            }

            command.AddRenderedControls(propertyName, group);
            return group;
        }

        private static PropertyInfo GetStringProperty(string propertyName, ScriptCommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));
            var property = command.GetType().GetProperty(propertyName ?? "", BindingFlags.Public | BindingFlags.Instance);
            if (property == null || property.PropertyType != typeof(string) || !property.CanRead || !property.CanWrite)
                throw new ArgumentException($"{command.GetType().Name} has no public string property '{propertyName}' with get and set.", nameof(propertyName));
            return property;
        }
    }
}
