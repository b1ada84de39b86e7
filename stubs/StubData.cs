// Shared by the Google client stand-ins: the local data folder that stands in for Google's servers.
// The folder is named by the GOOGLE_WORKSPACE_DATA environment variable (default: ./google-data).
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace Google.Apis.Stubs
{
    internal static class StubData
    {
        public static string Folder(string kind)
        {
            var root = Environment.GetEnvironmentVariable("GOOGLE_WORKSPACE_DATA");
            var dir = Path.Combine(string.IsNullOrEmpty(root) ? "google-data" : root, kind);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string NewId() => Guid.NewGuid().ToString("N");

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.Indented };

        /// <summary>Reads kind/id.json, failing with 404 as the service does when there is none.</summary>
        public static T Load<T>(string service, string kind, string id)
        {
            var path = Path.Combine(Folder(kind), id + ".json");
            if (string.IsNullOrEmpty(id) || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(path))
                throw Error(service, HttpStatusCode.NotFound, $"Requested entity was not found: '{id}'.");
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Settings);
        }

        public static void Save<T>(string kind, string id, T value)
            => File.WriteAllText(Path.Combine(Folder(kind), id + ".json"), JsonConvert.SerializeObject(value, Settings));

        /// <summary>A deep copy through JSON, so a failed batch leaves the stored object untouched.</summary>
        public static T Copy<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, Settings), Settings);

        public static GoogleApiException Error(string service, HttpStatusCode status, string message)
            => new GoogleApiException(service, message) { HttpStatusCode = status };

        public static GoogleApiException BadRequest(string service, string message) => Error(service, HttpStatusCode.BadRequest, message);
    }
}
