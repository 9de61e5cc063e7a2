/*
 * Error kinds with implicit values from BUSY at 0 to NOT_SUPPORTED at 2.
 */
namespace LinphoneXamarin.Entities
{
    public enum InfoErr { BUSY , NO_DATA, NOT_SUPPORTED}
}
