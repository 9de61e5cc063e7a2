/*
 * Presence values numbered 0 to 5; the default is ONLINE at 0, not NONE.
 */
namespace LinphoneXamarin.Entities
{
    public enum Presence { ONLINE, OFFLINE , BUSY, DND , MEETING, NONE}
}
