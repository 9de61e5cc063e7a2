// Stand-in for the phone's OS around the app: starts MainActivity (see Launcher), runs the main thread and
// takes commands on standard input, one per line; each command ends with a line "ok" or "error: <text>".
//   show | tap <text|x:Name> | press <text|x:Name> (long press) | type <x:Name> <text> | enter <x:Name> | pick <x:Name> <item> | answer <button>
//   pull <x:Name> (pull a list down to refresh it) | drag <text|x:Name> <x> <y> (lets go at that screen point)
//   back | link <uri> | sleep | resume | broadcast <intent action> | telecom <request> (see Telecom) | wait <ms> | quit
// The Host exits (code 0) on quit, at the end of standard input and when the activity is finished.
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using LinphoneXamarin.Android;
using StandIn;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Phone.ActivityDestroyed += activity =>
            {
                Console.WriteLine("[activity] destroyed");
                Environment.Exit(0);
            };
            MainActivity activity;
            try
            {
                activity = Launcher.Start(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[launcher] the app did not start: " + e);
                return 1;
            }
            var screen = new Screen();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                int space = line.IndexOf(' ');
                string verb = space < 0 ? line : line.Substring(0, space);
                string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                if (verb == "wait" && int.TryParse(rest, out int ms)) Thread.Sleep(ms);
                MainLoop.Invoke(() =>
                {
                    try
                    {
                        Run(activity, screen, verb, rest);
                        Console.WriteLine("ok");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + e.Message.Replace("\n", " "));
                    }
                });
                if (verb == "quit") break;
            }
            // Ends the app's threads too, as the phone ends its process.
            Environment.Exit(0);
            return 0;
        }

        static void Run(MainActivity activity, Screen screen, string verb, string rest)
        {
            string first = rest.Split(' ')[0];
            string second = rest.Length > first.Length ? rest.Substring(first.Length + 1) : "";
            switch (verb)
            {
                case "show": screen.Show(); break;
                case "tap": screen.Tap(rest); break;
                case "press": screen.Press(rest); break;
                case "type": screen.Type(first, second); break;
                case "enter": screen.Enter(rest); break;
                case "pick": screen.Pick(first, second); break;
                case "pull": screen.Pull(rest); break;
                case "answer": Dialogs.Answer(rest); break;
                case "drag":
                    string[] words = rest.Split(' ');
                    screen.Drag(string.Join(" ", words[..^2]), double.Parse(words[^2]), double.Parse(words[^1]));
                    break;
                case "back": activity.OnBackPressed(); break;
                case "link": activity.PerformNewIntent(new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse(rest))); break;
                case "sleep": activity.PerformStop(); break;
                case "resume": activity.PerformResume(); break;
                case "broadcast": Broadcast(activity, rest); break;
                case "telecom": Telecom.Run(first, second); break;
                case "wait":
                    if (!int.TryParse(rest, out _)) throw new ArgumentException("wait <ms>");
                    break;
                case "quit": break;
                default: throw new ArgumentException("unknown command " + verb);
            }
        }

        // Delivers the intent to each receiver of the app whose intent filter lists the action, as the
        // manifest would.
        static void Broadcast(Activity activity, string action)
        {
            var receivers = activity.GetType().Assembly.GetTypes()
                .Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract)
                .Where(t => t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                .ToList();
            Console.WriteLine("[broadcast] " + action + " -> " + receivers.Count + " receiver(s)");
            foreach (Type type in receivers)
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, new Intent(action));
        }
    }
}
