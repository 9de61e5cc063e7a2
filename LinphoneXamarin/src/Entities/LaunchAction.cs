/*
 * Launch reasons with implicit values from REGISTRATION_LOST at 0 to DEFAULT at 6.
 */
namespace LinphoneXamarin.Entities
{
    public enum LaunchAction { REGISTRATION_LOST, INCOMING_CALL,NEW_IM,ISSUE_MWI,COLLAB,CALLTO, DEFAULT }

}
