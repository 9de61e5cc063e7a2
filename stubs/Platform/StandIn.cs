// Stand-in for the phone's own machinery that has no .NET counterpart: the main (UI) thread's message loop,
// the dialogs on screen waiting for a touch, the page the screen shows, and where the phone keeps the app's
// files. The Android and Xamarin stand-ins use it; stubs/Host drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xamarin.Forms;

namespace StandIn
{
    public static class Phone
    {
        // The app's private data folder (Android's files dir): LocalApplicationData, i.e. XDG_DATA_HOME.
        public static string DataDir =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        // What the phone shows, on the screen or outside the app (browser, mail composer, share sheet ...), as one line.
        public static void Print(string line) { Console.WriteLine(line.Replace("\r", "").Replace("\n", "\\n")); }

        public static event Action<Android.App.Activity> ActivityDestroyed;

        internal static void OnActivityDestroyed(Android.App.Activity activity) { ActivityDestroyed?.Invoke(activity); }
    }

    // The main thread: runs posted work in order, and the timers that are due when no posted work waits, one
    // at a time, with a SynchronizationContext so that awaits in the app resume on it. Work that throws is
    // reported on stderr and the loop goes on; a timer whose tick throws keeps ticking.
    public static class MainLoop
    {
        class Timer { public long Due; public TimeSpan Every; public Func<bool> Tick; }

        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Timer> timers = new List<Timer>();
        static Thread thread;

        // Runs after each piece of work, as a screen would redraw.
        public static event Action AfterEach;

        public static bool IsMainThread => Thread.CurrentThread == thread;

        static void Start()
        {
            lock (gate)
            {
                if (thread != null) return;
                thread = new Thread(Run) { Name = "main", IsBackground = true };
                thread.Start();
            }
        }

        public static void Post(Action action)
        {
            Start();
            lock (gate) { queue.Enqueue(action); Monitor.Pulse(gate); }
        }

        public static void StartTimer(TimeSpan every, Func<bool> tick)
        {
            Start();
            lock (gate)
            {
                timers.Add(new Timer { Due = Environment.TickCount64 + (long)every.TotalMilliseconds, Every = every, Tick = tick });
                Monitor.Pulse(gate);
            }
        }

        // Runs the action on the main thread and waits for it; its exception is rethrown here.
        public static void Invoke(Action action)
        {
            if (IsMainThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            while (true)
            {
                Action next = NextWork();
                try
                {
                    next();
                    AfterEach?.Invoke();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[main] unhandled exception: " + e);
                }
            }
        }

        static Action NextWork()
        {
            lock (gate)
            {
                while (true)
                {
                    if (queue.Count > 0) return queue.Dequeue();
                    long now = Environment.TickCount64;
                    Timer first = timers.OrderBy(t => t.Due).FirstOrDefault();
                    if (first != null && first.Due <= now)
                    {
                        timers.Remove(first);
                        return () =>
                        {
                            bool again = true;
                            try { again = first.Tick(); }
                            finally { if (again) StartTimer(first.Every, first.Tick); }
                        };
                    }
                    Monitor.Wait(gate, first == null ? Timeout.Infinite : (int)(first.Due - now));
                }
            }
        }

        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { MainLoop.Post(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) { Invoke(() => d(state)); }
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    // A dialog on screen (alert, action sheet, confirm) until a button is touched or the app dismisses it.
    public sealed class Dialog : IDisposable
    {
        internal Action<int> answer;
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public IReadOnlyList<string> Buttons { get; internal set; }

        public void Dispose() { Dialogs.Remove(this); }
    }

    public static class Dialogs
    {
        static readonly List<Dialog> pending = new List<Dialog>();

        public static IReadOnlyList<Dialog> Pending { get { lock (pending) return pending.ToList(); } }

        public static Dialog Show(string title, string message, IEnumerable<string> buttons, Action<int> answer)
        {
            var dialog = new Dialog { Title = title ?? "", Message = message ?? "", Buttons = buttons.Where(b => b != null).ToList(), answer = answer };
            lock (pending) pending.Add(dialog);
            return dialog;
        }

        // Touches a button of the oldest dialog.
        public static void Answer(string button)
        {
            Dialog dialog = Pending.FirstOrDefault() ?? throw new InvalidOperationException("no dialog is shown");
            int index = dialog.Buttons.ToList().IndexOf(button);
            if (index < 0) throw new InvalidOperationException("the dialog has no button " + button);
            Remove(dialog);
            dialog.answer(index);
        }

        internal static void Remove(Dialog dialog) { lock (pending) pending.Remove(dialog); }
    }

    // The page the screen shows: the top modal page, else the main page, down through navigation to the
    // page that is in front.
    public static class Screen
    {
        public static Page ShownPage
        {
            get
            {
                Page page = Application.Current?.MainPage;
                if (page == null) return null;
                var modals = page.Navigation.ModalStack;
                if (modals.Count > 0) page = modals[modals.Count - 1];
                while (page is NavigationPage navigation && navigation.CurrentPage != null) page = navigation.CurrentPage;
                return page;
            }
        }
    }
}
