// Stand-in for Xamarin.Essentials (the members the app uses). The NuGet package throws on .NET; here the
// phone's services print what a phone would show (browser, mail composer, share sheet, map, clipboard),
// the network comes from PHONE_NETWORK (wifi | cellular), the address book from the JSON file PHONE_CONTACTS
// names and version tracking is kept in a file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Bundle = Android.OS.Bundle;
using StandIn;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Assembly AppAssembly;

        /// <summary>
        /// Essentials keeps the activity and follows its lifecycle. This stub only records the
        /// app's assembly, which VersionTracking reads to find the version.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { AppAssembly = activity.GetType().Assembly; }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (MainLoop.IsMainThread) action();
            else MainLoop.Post(action);
        }
    }

    public enum ConnectionProfile { Cellular, WiFi }

    public static class Connectivity
    {
        /// <summary>
        /// Only the exact value "cellular" gives Cellular. Any other value, or none, gives WiFi.
        /// Android can report several profiles or none at all, but this stub always reports one.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            Environment.GetEnvironmentVariable("PHONE_NETWORK") == "cellular"
                ? new[] { ConnectionProfile.Cellular }
                : new[] { ConnectionProfile.WiFi };
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Phone.DataDir, "cache")).FullName;
    }

    // Records in "version_tracking.json" every version and build that was launched; the current one is
    // recorded on first use, as Essentials does.
    public static class VersionTracking
    {
        static readonly Lazy<bool[]> firstLaunch = new Lazy<bool[]>(Track);

        public static bool IsFirstLaunchForCurrentVersion => firstLaunch.Value[0];
        public static bool IsFirstLaunchForCurrentBuild => firstLaunch.Value[1];

        static bool[] Track()
        {
            Assembly app = Platform.AppAssembly ?? Assembly.GetEntryAssembly();
            string version = app.GetName().Version.ToString();
            string build = app.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? version;
            string file = Path.Combine(Phone.DataDir, "version_tracking.json");
            var seen = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, List<string>>>(File.ReadAllText(file))
                : new Dictionary<string, List<string>> { ["versions"] = new List<string>(), ["builds"] = new List<string>() };
            bool[] first = { !seen["versions"].Contains(version), !seen["builds"].Contains(build) };
            if (first[0]) seen["versions"].Add(version);
            if (first[1]) seen["builds"].Add(build);
            File.WriteAllText(file, JsonSerializer.Serialize(seen));
            return first;
        }
    }

    public class ContactPhone
    {
        public string PhoneNumber { get; set; }
    }

    public class ContactEmail
    {
        public string EmailAddress { get; set; }
    }

    public class Contact
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public List<ContactPhone> Phones { get; set; }
        public List<ContactEmail> Emails { get; set; }
    }

    // The address book: a JSON list of {id, displayName, numbers, email} in the file PHONE_CONTACTS
    // names; no setting means an empty book.
    public static class Contacts
    {
        class Entry
        {
            public string id { get; set; }
            public string displayName { get; set; }
            public List<string> numbers { get; set; } = new List<string>();
            public string email { get; set; }
        }

        /// <summary>
        /// Essentials asks for the contacts permission first. This stub reads the file straight
        /// away and never asks.
        /// </summary>
        public static Task<IEnumerable<Contact>> GetAllAsync()
        {
            string path = Environment.GetEnvironmentVariable("PHONE_CONTACTS");
            var book = string.IsNullOrEmpty(path) || !File.Exists(path) ? new List<Entry>()
                : JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(path));
            return Task.FromResult(book.Select(e => new Contact
            {
                Id = e.id,
                DisplayName = e.displayName,
                Phones = e.numbers.Select(n => new ContactPhone { PhoneNumber = n }).ToList(),
                Emails = e.email == null ? new List<ContactEmail>() : new List<ContactEmail> { new ContactEmail { EmailAddress = e.email } },
            }));
        }
    }

    public enum BrowserLaunchMode { SystemPreferred }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Phone.Print("[browser] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        /// <summary>
        /// Essentials puts the text on the system clipboard. This stub only prints it.
        /// </summary>
        public static Task SetTextAsync(string value)
        {
            Phone.Print("[clipboard] " + value);
            return Task.CompletedTask;
        }
    }

    public enum EmailBodyFormat { PlainText }

    public class EmailAttachment
    {
        /// <summary>
        /// Essentials keeps the content type. This stub drops it.
        /// </summary>
        public EmailAttachment(string fullPath, string contentType) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Phone.Print("[mail] to=" + string.Join(",", message.To ?? new List<string>()) + " subject=" + message.Subject
                + " body=" + message.Body + " attachments=" + string.Join(",", (message.Attachments ?? new List<EmailAttachment>()).Select(a => a.FullPath)));
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Phone.Print("[share] title=" + request.Title + " uri=" + request.Uri);
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location)
        {
            Phone.Print(FormattableString.Invariant($"[map] {location.Latitude},{location.Longitude}"));
            return Task.CompletedTask;
        }
    }
}
