using LinphoneXamarin.Util;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// Unknown, Fenleren and External are 0, 1 and 2, with explicit values after them; a member
    /// added after None would get 17.
    /// </summary>
    public enum ContactType { Unknown, Fenleren, External, PhoneBook = 4, Group=8, None = 16 }
}
