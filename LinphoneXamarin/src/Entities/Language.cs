/*
 * Language choices with implicit values from HEBREW at 0 to CHINESE at 4.
 */
namespace LinphoneXamarin.Entities
{
    public enum Language { HEBREW, ENGLISH, SPANISH, PORTUGUESE, CHINESE }
}
