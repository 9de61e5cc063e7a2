/*
 * Actions a contact cell can trigger, numbered 0 to 3, with Default last.
 */
using LinphoneXamarin.Util;

namespace LinphoneXamarin.Entities
{
    public enum ContactCellAction { Message, Call, Info,Default }
}
