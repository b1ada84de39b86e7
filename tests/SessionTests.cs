/*
 * Checks the session commands: the Google Workspace sign-in that stores an app instance under a
 * variable name, its failure when the client secrets file is missing, and the Sheets and Slides
 * sessions opening an existing file from a Drive file variable. Each test sets up its state
 * through TestHost, which signs in or creates a spreadsheet or presentation first, then reads the
 * stored instance back through the host's indexer.
 */
using Google.Apis.Drive.v3.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Sheets;
using RenlaTo.Commands.GoogleWorkspace.Slides;
using RenlaTo.Core.Model.ApplicationModel;

namespace RenlaTo.Commands.GoogleWorkspace.Tests
{
    public class SessionTests
    {
        [Fact]
        public async Task CreateSessionSignsInWithTheStoredToken()
        {
            var host = await TestHost.SignIn();

            // The variable holds an OBAppInstance wrapper, and its Value is the workspace session
            // carrying the app name and credential.
            var instance = (OBAppInstance)host["vGoogle"];
            var workspace = (GoogleWorkspaceAppInstance)instance.Value;
            Assert.Equal("vGoogle", instance.Name);
            Assert.Equal("Tests", workspace.AppName);
            // The credential's access token must be the one held in the sign-in folder that SignIn
            // uses.
            Assert.Equal("stand-in-access-token", workspace.Credential.Token.AccessToken);
        }

        [Fact]
        public async Task CreateSessionNamesAMissingSecretsFile()
        {
            var host = new TestHost();
            // Paths are script expressions, so literal paths are quoted, and TestHost.Quote does
            // the same for the sign-in folder; the exception message must contain the secrets file
            // name given.
            var ex = await Assert.ThrowsAnyAsync<Exception>(() => host.Run(new GoogleWorkspaceCreateSessionCommand
            {
                v_InstanceName = "vGoogle",
                v_AppName = "\"Tests\"",
                v_ClientSecretsPath = "\"missing-secrets.json\"",
                v_TokenFolderPath = TestHost.Quote(TestHost.SignInFolder)
            }));
            Assert.Contains("missing-secrets.json", ex.Message);
        }

        [Fact]
        public async Task SheetsSessionCreatesThenOpensASpreadsheet()
        {
            var host = await TestHost.NewSpreadsheet(new object[] { "kept" });
            // Only the Id is set on the Drive file, and the command finds the spreadsheet from it.
            host.Engine.AddVariable("vFile", new File { Id = host.Sheets.GoogleSpreadsheet.SpreadsheetId });

            // v_InstanceName names the signed-in session and v_InstanceName1 the variable that
            // receives the opened spreadsheet.
            await host.Run(new SheetsCreateSessionCommand { v_InstanceName = "vGoogle", v_InstanceName1 = "vOpened", v_NewOpenSpreadsheet = "Open Spreadsheet", v_FileItem = "vFile" });

            var opened = (OBSheetsInstance)((OBAppInstance)host["vOpened"]).Value;
            Assert.Equal("Test", opened.GoogleSpreadsheet.Properties.Title);
            Assert.Equal(host.Sheets.GoogleSpreadsheet.SpreadsheetId, opened.GoogleSpreadsheet.SpreadsheetId);
        }

        [Fact]
        public async Task SlidesSessionCreatesThenOpensAPresentation()
        {
            var host = await TestHost.NewPresentation();
            host.Engine.AddVariable("vFile", new File { Id = host.Slides.GooglePresentation.PresentationId });

            await host.Run(new SlidesCreateSessionCommand { v_InstanceName = "vGoogle", v_InstanceName1 = "vOpened", v_NewOpenPresentation = "Open Presentation", v_FileItem = "vFile" });

            var opened = (OBSlidesInstance)((OBAppInstance)host["vOpened"]).Value;
            // The title and the single slide match what NewPresentation created, so the opened
            // deck is the same presentation.
            Assert.Equal("Deck", opened.GooglePresentation.Title);
            Assert.Single(opened.GooglePresentation.Slides);
        }
    }
}
