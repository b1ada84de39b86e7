/*
 * Holds an OAuth user credential and an application name together. The caller sets both, either
 * through the two-argument constructor or through the properties after using the empty
 * constructor.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using RenlaTo.Core.Enums;
using RenlaTo.Core.Utilities.CommonUtilities;

namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    public class GoogleWorkspaceAppInstance
    {
        public UserCredential Credential { get; set; }
        public string AppName { get; set; }
        public GoogleWorkspaceAppInstance()
        {

        }

        public GoogleWorkspaceAppInstance(UserCredential credential, string appName)
        {
            this.Credential = credential;
            AppName = appName;
        }
    }
}
