using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LinphoneXamarin.Entities;

[assembly: Xamarin.Forms.Dependency(typeof(LinphoneXamarin.Android.PhoneContactService))]
namespace LinphoneXamarin.Android
{
    /// <summary>
    /// The phone's address book for the shared code (DependencyService), read through
    /// Xamarin.Essentials Contacts. The book has no per-entry history: the sync queries find
    /// neither updates nor deletions.
    /// </summary>
    public class PhoneContactService : IContactService
    {
        public async Task<List<PhoneBookContact>> GetContactListAsync(Func<PhoneBookContact, bool> filter = null)
        {
            var book = (await Xamarin.Essentials.Contacts.GetAllAsync()).Select(c => new PhoneBookContact
            {
                id = c.Id,
                displayName = c.DisplayName,
                numbers = c.Phones.Select(p => p.PhoneNumber).ToList(),
                email = c.Emails.FirstOrDefault()?.EmailAddress,
            });
            return book.Where(filter ?? (c => true)).ToList();
        }

        public Task<IList<string>> GetDeletedContactIdListAsync(string timeStamp)
        {
            return Task.FromResult<IList<string>>(new List<string>());
        }

        public Task<IList<PhoneBookContact>> GetUpdateContactListAsync(string timeStamp)
        {
            return Task.FromResult<IList<PhoneBookContact>>(new List<PhoneBookContact>());
        }
    }
}
