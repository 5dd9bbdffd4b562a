// Stand-in for Unity's WWW download: a local path (or file:// URL) is read at once; this machine
// is offline for the game, so any other URL (or a missing file) gives no bytes.
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        public WWW(string url)
        {
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
        }
        public bool isDone => true;
        public byte[] bytes { get; } = new byte[0];
    }
}
