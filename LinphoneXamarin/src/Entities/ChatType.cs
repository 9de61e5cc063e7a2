/*
 * Chat kinds with implicit values from IM at 0 to All at 5.
 */
namespace LinphoneXamarin.Entities
{
    public enum ChatType { IM, GROUP, SMS, WEB, WHATSAPP, All}
}
