/*
 * Command codes with explicit values 0 to 11, so each number stays fixed if members are reordered.
 */
namespace LinphoneXamarin.Entities
{
    public enum ESFCommandRequest
    {
        None=0,
        MakeCall=1,
        Answer =2,        
        Hold=3,
        Retrieve=4,
        Mute=5,
        DialDigits=6,
        MicStatus =7,
        Clear=8,
        ConferenceCall=9,
        AlternateCall=10,
        ConsultationCall=11
    }
}
