/*
 * Async contact source: the full list with an optional filter that defaults to null, plus deleted
 * IDs and updated contacts since a timestamp string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LinphoneXamarin.Entities
{
    public interface IContactService
    {
        Task<List<PhoneBookContact>> GetContactListAsync(System.Func<PhoneBookContact, bool> filter=null);
        Task<IList<string>> GetDeletedContactIdListAsync(string timeStamp);

        Task<IList<PhoneBookContact>> GetUpdateContactListAsync(string timeStamp);

    }
}
