using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LinphoneXamarin.Entities;
using Newtonsoft.Json;

[assembly: Xamarin.Forms.Dependency(typeof(LinphoneXamarin.Android.PhoneContactService))]
namespace LinphoneXamarin.Android
{
    /// <summary>
    /// The phone's address book for the shared code (DependencyService). The phone keeps it as a
    /// JSON list of {id, displayName, numbers, email} in the file the setting PHONE_CONTACTS names;
    /// no setting means an empty book. The book has no per-entry history: after the file changes
    /// every entry counts as updated, and deletions show only as ids missing from the list.
    /// </summary>
    public class PhoneContactService : IContactService
    {
        public Task<List<PhoneBookContact>> GetContactListAsync(Func<PhoneBookContact, bool> filter = null)
        {
            return Task.Run(() => read().Where(filter ?? (c => true)).ToList());
        }

        public Task<IList<string>> GetDeletedContactIdListAsync(string timeStamp)
        {
            return Task.FromResult<IList<string>>(new List<string>());
        }

        public Task<IList<PhoneBookContact>> GetUpdateContactListAsync(string timeStamp)
        {
            string path = Environment.GetEnvironmentVariable("PHONE_CONTACTS");
            bool changed = path != null && File.Exists(path)
                && new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() > long.Parse(timeStamp ?? "0");
            return Task.FromResult<IList<PhoneBookContact>>(changed ? read() : new List<PhoneBookContact>());
        }

        private static List<PhoneBookContact> read()
        {
            string path = Environment.GetEnvironmentVariable("PHONE_CONTACTS");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return new List<PhoneBookContact>();
            return JsonConvert.DeserializeObject<List<PhoneBookContact>>(File.ReadAllText(path)) ?? new List<PhoneBookContact>();
        }
    }
}
