// Stand-in for Android.Media.MediaPlayer (Mono.Android): no sound card here, so playing a file prints
// "[sound] <file>" as the phone's speaker; Completion is raised on the main thread afterwards, as Android
// does when the file has played to its end (unless the player was stopped or released first).
using System;
using StandIn;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        string source;
        bool stopped;

        public event EventHandler Completion;

        public void SetDataSource(string path) { source = path; }
        public void Prepare() { }
        public void Start()
        {
            stopped = false;
            Phone.Print("[sound] " + source);
            MainLoop.Post(() => { if (!stopped) Completion?.Invoke(this, EventArgs.Empty); });
        }
        public void Stop() { stopped = true; }
        public void Release() { stopped = true; }
    }
}
