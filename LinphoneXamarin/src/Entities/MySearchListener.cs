/*
 * Search results arrive through one of two overloads: a list of contacts or a single contact.
 */
using System.Collections.Generic;

namespace LinphoneXamarin.Entities
{
    public interface MySearchListener
    {
        void onSearchResponse(System.Collections.Generic.List<Contact> contacts);
        void onSearchResponse(Contact contact);
    }
}
