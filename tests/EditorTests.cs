using System.Reflection;
using System.Windows.Forms;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Core.Attributes.PropertyAttributes;
using RenlaTo.Core.Command;
using RenlaTo.Core.Editor;

namespace RenlaTo.Commands.GoogleWorkspace.Tests
{
    /// <summary>
    /// The commands in the engine's command editor, as it opens them (Render, then Shown) and
    /// as a person fills them in (the inputs write the properties, a dropdown's choice runs its handler).
    /// </summary>
    public class EditorTests
    {
        public static IEnumerable<object[]> AllCommands => typeof(SheetsHelper).Assembly.GetTypes()
            .Where(t => t.IsPublic && !t.IsAbstract && typeof(ScriptCommand).IsAssignableFrom(t))
            .OrderBy(t => t.Name).Select(t => new object[] { t.Name });

        [Theory]
        [MemberData(nameof(AllCommands))]
        public void EveryInputHasItsControlInDeclarationOrder(string command)
        {
            var cmd = Open(command, "");
            var controls = cmd.RenderedControls;
            var labelled = controls.Where(c => c.Name.StartsWith("lbl_")).Select(c => c.Name.Substring(4)).ToList();

            Assert.Equal(DeclaredInputs(cmd.GetType()), labelled);
            foreach (var name in labelled)
            {
                var input = controls[controls.FindIndex(c => c.Name == "lbl_" + name) + 1];
                Assert.Equal(name, input.Name);
                var options = cmd.GetType().GetProperty(name).GetCustomAttributes<SelectionOption>().Select(o => o.Value).ToList();
                if (options.Count > 0)
                    Assert.Equal(options, Assert.IsType<ComboBox>(input).Items.Cast<object>().Select(i => i.ToString()));
            }
        }

        [Theory]
        [InlineData("GoogleWorkspaceCreateSessionCommand", "v_InstanceName=vGoogle;v_ClientSecretsPath=\"secret.json\"",
            "Client Secrets '\"secret.json\"'", "New Instance Name 'vGoogle'")]
        [InlineData("SheetsCreateSessionCommand", "v_InstanceName=vGoogle;v_InstanceName1=vSheets",
            "Instance Name 'vGoogle'", "New Instance Name 'vSheets'")]
        [InlineData("SheetsAppendCellCommand", "v_InstanceName=vSheets;v_SheetName=\"Data\";v_TextToSet=\"hi\"",
            "Sheet '\"Data\"'", "Cell Value '\"hi\"'", "Instance Name 'vSheets'")]
        [InlineData("SheetsFormatRangeCommand", "v_InstanceName=vSheets;v_SheetName=\"Data\";v_Range=\"B2:C9\";v_DataType=Currency;v_Alignment=Right",
            "Sheet '\"Data\"'", "Range '\"B2:C9\"'", "Data Type 'Currency'", "Alignment 'Right'", "Instance Name 'vSheets'")]
        [InlineData("SlidesAddSlideCommand", "v_InstanceName=vSlides;v_SlideLocation=Index;v_SlideIndex=vIndex",
            "Slide Location 'Index - vIndex'", "Instance Name 'vSlides'")]
        [InlineData("SlidesAddImageCommand", "v_InstanceName=vSlides;v_SlideOptions=Slide Id;v_SlideId=vSlideId;v_ImageUrl=\"http://img/a.png\"",
            "Slide Options 'Slide Id'", "Image Url '\"http://img/a.png\"'", "Instance Name 'vSlides'")]
        [InlineData("SlidesAddVideoCommand", "v_InstanceName=vSlides;v_Source=YOUTUBE;v_VideoId=\"7U3axjORYZ0\"",
            "Source 'YOUTUBE'", "Video Id '\"7U3axjORYZ0\"'", "Instance Name 'vSlides'")]
        public void DisplayLineReadsBackWhatWasFilledIn(string command, string filled, params string[] expected)
        {
            var cmd = Open(command, "");
            foreach (var (name, value) in Pairs(filled))
            {
                var input = Control(cmd, name);
                if (input is ComboBox comboBox)
                    comboBox.SelectedItem = value;
                else
                    input.Text = value;
            }

            var line = cmd.GetDisplayValue();
            Assert.StartsWith(cmd.SelectionName, line);
            foreach (var fragment in expected)
                Assert.Contains(fragment, line);
        }

        [Theory]
        [InlineData("SlidesAddImageCommand", "v_SlideLocation=Index", "Slide Id", "v_SlideId", "v_SlideLocation,v_SlideIndex")]
        [InlineData("SlidesAddImageCommand", "v_SlideOptions=Slide Id;v_SlideLocation=Index", "Slide Location", "v_SlideLocation,v_SlideIndex", "v_SlideId")]
        [InlineData("SlidesAddVideoCommand", "v_SlideLocation=First", "Slide Id", "v_SlideId", "v_SlideLocation,v_SlideIndex")]
        [InlineData("SlidesAddVideoCommand", "v_SlideOptions=Slide Id;v_SlideLocation=First", "Slide Location", "v_SlideLocation", "v_SlideId,v_SlideIndex")]
        public void SlideOptionsShowsTheSlideIdOrTheLocation(string command, string presets, string choice, string shown, string hidden)
        {
            AssertSwitch(command, presets, "v_SlideOptions", choice, shown, hidden);
        }

        [Theory]
        [InlineData("SlidesAddSlideCommand", "", "Index", "v_SlideIndex,v_SlideLocation", "")]
        [InlineData("SlidesAddSlideCommand", "v_SlideLocation=Index", "First", "v_SlideLocation", "v_SlideIndex")]
        [InlineData("SlidesClearSlideCommand", "", "Index", "v_SlideIndex", "")]
        [InlineData("SlidesClearSlideCommand", "v_SlideLocation=Index", "Last", "", "v_SlideIndex")]
        [InlineData("SlidesDeleteSlideCommand", "", "Index", "v_SlideIndex", "")]
        [InlineData("SlidesDeleteSlideCommand", "v_SlideLocation=Index", "First", "", "v_SlideIndex")]
        [InlineData("SlidesAddImageCommand", "", "Index", "v_SlideIndex", "v_SlideId")]
        [InlineData("SlidesAddVideoCommand", "v_SlideLocation=Index", "Last", "v_SlideLocation", "v_SlideIndex,v_SlideId")]
        [InlineData("SlidesAddVideoCommand", "v_SlideOptions=Slide Id", "Index", "v_SlideId", "v_SlideIndex")]
        public void SlideLocationShowsTheIndexOnlyForIndex(string command, string presets, string choice, string shown, string hidden)
        {
            AssertSwitch(command, presets, "v_SlideLocation", choice, shown, hidden);
        }

        [Theory]
        [InlineData("SlidesCreateSessionCommand", "v_NewOpenPresentation", "", "Open Presentation", "v_FileItem", "v_PresentationName")]
        [InlineData("SlidesCreateSessionCommand", "v_NewOpenPresentation", "v_NewOpenPresentation=Open Presentation", "New Presentation", "v_PresentationName", "v_FileItem")]
        [InlineData("SheetsCreateSessionCommand", "v_NewOpenSpreadsheet", "", "Open Spreadsheet", "v_FileItem", "v_SpreadsheetName")]
        [InlineData("SheetsCreateSessionCommand", "v_NewOpenSpreadsheet", "v_NewOpenSpreadsheet=Open Spreadsheet", "New Spreadsheet", "v_SpreadsheetName", "v_FileItem")]
        public void NewOpenShowsTheNameOrTheFileItem(string command, string property, string presets, string choice, string shown, string hidden)
        {
            AssertSwitch(command, presets, property, choice, shown, hidden);
        }

        [Theory]
        [InlineData("", "Number", "v_ThousandsSeparator,v_DecimalNumbers")]
        [InlineData("", "Currency", "v_ThousandsSeparator,v_DecimalNumbers")]
        [InlineData("", "Percentage", "v_ThousandsSeparator,v_DecimalNumbers")]
        [InlineData("", "Date", "v_DateFormat")]
        [InlineData("", "Time", "v_TimeFormat")]
        [InlineData("", "Custom", "v_CustomFormat")]
        [InlineData("v_DataType=Number", "Text", "")]
        [InlineData("v_DataType=Custom", "General", "")]
        public void DataTypeShowsOnlyTheInputsItsFormatReads(string presets, string choice, string shown)
        {
            var dependent = new[] { "v_ThousandsSeparator", "v_DecimalNumbers", "v_DateFormat", "v_TimeFormat", "v_CustomFormat" };
            var hidden = string.Join(",", dependent.Except(Names(shown)));
            AssertSwitch("SheetsFormatRangeCommand", presets, "v_DataType", choice, shown + ",v_Range,v_Alignment,v_Font", hidden);
        }

        /// <summary>Chooses the option in the dropdown, then opens the command afresh with that choice
        /// already made; both times only the inputs in shown may be visible of those named.</summary>
        private static void AssertSwitch(string command, string presets, string property, string choice, string shown, string hidden)
        {
            var cmd = Open(command, presets);
            var comboBox = Assert.IsType<ComboBox>(Control(cmd, property));
            Assert.NotEqual(choice, comboBox.SelectedItem);
            comboBox.SelectedItem = choice;
            Assert.Equal(choice, comboBox.SelectedItem);
            AssertVisible(cmd, shown, hidden);

            AssertVisible(Open(command, presets + ";" + property + "=" + choice), shown, hidden);
        }

        private static void AssertVisible(ScriptCommand cmd, string shown, string hidden)
        {
            foreach (var name in Names(shown))
                Assert.True(Control(cmd, name).Visible && Control(cmd, "lbl_" + name).Visible, name + " should be shown");
            foreach (var name in Names(hidden))
                Assert.False(Control(cmd, name).Visible || Control(cmd, "lbl_" + name).Visible, name + " should be hidden");
        }

        /// <summary>The command with the properties set ("v_A=x;v_B=y"), loaded in the editor.</summary>
        private static ScriptCommand Open(string command, string presets)
        {
            var type = typeof(SheetsHelper).Assembly.GetTypes().Single(t => t.Name == command);
            var cmd = (ScriptCommand)Activator.CreateInstance(type);
            foreach (var (name, value) in Pairs(presets))
                type.GetProperty(name).SetValue(cmd, value);
            new frmCommandEditor(cmd).LoadCommand();
            Assert.True(cmd.HasRendered);
            return cmd;
        }

        private static Control Control(ScriptCommand cmd, string name)
        {
            return Assert.Single(cmd.RenderedControls, c => c.Name == name);
        }

        /// <summary>The v_ string inputs, base class first, each class's in the order they are written.</summary>
        private static List<string> DeclaredInputs(Type type)
        {
            var names = new List<string>();
            for (var t = type; t != typeof(ScriptCommand); t = t.BaseType)
                names.InsertRange(0, t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(p => p.Name.StartsWith("v_") && p.PropertyType == typeof(string))
                    .OrderBy(p => p.MetadataToken).Select(p => p.Name));
            return names;
        }

        private static IEnumerable<string> Names(string list) => list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        private static IEnumerable<(string, string)> Pairs(string list) =>
            list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => (p.Substring(0, p.IndexOf('=')), p.Substring(p.IndexOf('=') + 1)));
    }
}
