// Stand-in for Android.Media.MediaPlayer (Mono.Android): no sound card here, so playing a file prints
// "[sound] <file>" as the phone's speaker and then raises Completion on the main thread, as Android does
// when the file has played to its end.
using System;
using System.IO;
using StandIn;

namespace Android.Media
{
    public class MediaPlayer
    {
        string source;
        bool released;

        public event EventHandler Completion;

        public void SetDataSource(string path) { source = path; }

        public void Prepare()
        {
            if (!File.Exists(source)) throw new IOException("Prepare failed: no file " + source);
        }

        public void Start()
        {
            Phone.Print("[sound] " + source);
            MainLoop.Post(() => { if (!released) Completion?.Invoke(this, EventArgs.Empty); });
        }

        public void Release() { released = true; }
    }
}
