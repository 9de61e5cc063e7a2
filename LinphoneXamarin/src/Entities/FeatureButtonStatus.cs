/*
 * Button states with explicit values 0 to 8; None, at 0, is the default value of the type.
 */
namespace LinphoneXamarin.Entities
{
    public enum FeatureButtonStatus
    {
        None=0,
        Inactive =1,
        Idle=2,
        Busy=3,
        IncomingA=4,
        IncomingB=5,
        FlashRed=6,
        ConferenceA=7,
        ConferenceB=8
    }
}
