/*
 * Voicemail statuses with implicit values from NEW at 0 to FUTURE at 4.
 */
namespace LinphoneXamarin.Entities
{
    public enum VmMessageStatus { NEW, FAX, SAVED, DELETED, FUTURE }
}
