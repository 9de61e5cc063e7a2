// Stand-in for Android's media player (android.media.MediaPlayer): playing a file prints "[sound] <file>".
using StandIn;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        string source;

        public void SetDataSource(string path) { source = path; }
        public void Prepare() { }
        public void Start() { Phone.Print("[sound] " + source); }
        public void Stop() { }
        public void Release() { }
    }
}
