// Stand-in for the Unity engine: WWW. A file:// address (or a plain file path, as Application.streamingAssetsPath
// gives here) is read at once; there is no network, so other addresses end with an error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            string path = LocalPath(url);
            if (path == null)
            {
                error = "no network";
            }
            else if (!File.Exists(path))
            {
                error = "Couldn't open file " + path;
            }
            else
            {
                try
                {
                    data = File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    error = "Couldn't open file " + path + ": " + e.Message;
                }
            }
            // The request is done as soon as it is constructed, so keepWaiting is false at once.
            // Unity's WWW loads in the background and is usually not done right after
            // construction.
            isDone = true;
        }

        static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
                {
                    return uri.LocalPath;
                }
                return Uri.UnescapeDataString(url.Substring("file://".Length));
            }
            if (!url.Contains("://") && Path.IsPathRooted(url))
            {
                return url;
            }
            return null;
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }

        public byte[] bytes
        {
            get { return data; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public void Dispose()
        {
        }
    }
}
