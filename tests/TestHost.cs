using System.IO;
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Sheets;
using RenlaTo.Commands.GoogleWorkspace.Slides;
using RenlaTo.Core.Command;
using RenlaTo.Core.Engine;
using RenlaTo.Core.Model.ApplicationModel;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.UpdateRequest;

// The stand-ins share one data folder and the Gmail mailbox is global, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenlaTo.Commands.GoogleWorkspace.Tests
{
    /// <summary>
    /// Runs the plug-in's commands as the engine does: RunCommand with the engine as sender, on
    /// the stand-ins' data in a temporary folder.
    /// </summary>
    public class TestHost
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "renlato-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string SignInFolder = FindSignInFolder();

        static TestHost() => Environment.SetEnvironmentVariable("GOOGLE_WORKSPACE_DATA", DataFolder);

        public AutomationEngineInstance Engine { get; } = new AutomationEngineInstance();

        public object this[string variableName] => Engine.GetVariableValue(variableName);

        public async Task<TestHost> Run(params ScriptCommand[] commands)
        {
            foreach (var command in commands)
                await command.RunCommand(Engine);
            return this;
        }

        public static async Task<TestHost> SignIn()
        {
            var host = new TestHost();
            await host.Run(new GoogleWorkspaceCreateSessionCommand
            {
                v_InstanceName = "vGoogle",
                v_AppName = "\"Tests\"",
                v_ClientSecretsPath = Quote(Path.Combine(SignInFolder, "client_secret.json")),
                v_TokenFolderPath = Quote(SignInFolder)
            });
            return host;
        }

        /// <summary>Signs in and opens a new spreadsheet as vSheets, its Sheet1 filled with the rows given.</summary>
        public static async Task<TestHost> NewSpreadsheet(params object[][] rows)
        {
            var host = await SignIn();
            await host.Run(new SheetsCreateSessionCommand { v_InstanceName = "vGoogle", v_InstanceName1 = "vSheets", v_SpreadsheetName = "\"Test\"" });
            if (rows.Length > 0)
            {
                var update = host.Sheets.Service.Spreadsheets.Values.Update(new ValueRange { Values = rows.Select(r => (IList<object>)r.ToList()).ToList() }, host.Sheets.GoogleSpreadsheet.SpreadsheetId, "Sheet1!A1");
                update.ValueInputOption = ValueInputOptionEnum.USERENTERED;
                update.Execute();
            }
            return host;
        }

        /// <summary>Signs in and opens a new presentation (one title slide) as vSlides.</summary>
        public static async Task<TestHost> NewPresentation()
        {
            var host = await SignIn();
            await host.Run(new SlidesCreateSessionCommand { v_InstanceName = "vGoogle", v_InstanceName1 = "vSlides", v_PresentationName = "\"Deck\"" });
            return host;
        }

        public OBSheetsInstance Sheets => (OBSheetsInstance)((OBAppInstance)this["vSheets"]).Value;

        public OBSlidesInstance Slides => (OBSlidesInstance)((OBAppInstance)this["vSlides"]).Value;

        /// <summary>The values of a range as the service gives them, each row's cells as text.</summary>
        public List<List<string>> Read(string range)
        {
            var values = Sheets.Service.Spreadsheets.Values.Get(Sheets.GoogleSpreadsheet.SpreadsheetId, range).Execute().Values;
            return values == null ? new List<List<string>>() : values.Select(row => row.Select(cell => cell?.ToString()).ToList()).ToList();
        }

        public Google.Apis.Slides.v1.Data.Presentation Presentation => Slides.Service.Presentations.Get(Slides.GooglePresentation.PresentationId).Execute();

        public static string Quote(string text) => "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        private static string FindSignInFolder()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "signin")))
                    return Path.Combine(dir.FullName, "stubs", "signin");
            throw new DirectoryNotFoundException("stubs/signin was not found above the test folder.");
        }
    }
}
