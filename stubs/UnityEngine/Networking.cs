// Stand-in for Unity's WWW download: a local path (or file:// URL) is read at once; this machine
// is offline for the game, so any other URL ends with an error and no bytes.
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        public WWW(string url)
        {
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (!url.Contains("://") || url.StartsWith("file://"))
            {
                if (File.Exists(path)) bytes = File.ReadAllBytes(path);
                else error = "File not found: " + path;
            }
            else error = "No network: " + url;
        }
        public bool isDone => true;
        public byte[] bytes { get; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public string error { get; }
    }
}
