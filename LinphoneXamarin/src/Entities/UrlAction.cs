/*
 * URL actions with implicit values from COPY at 0 to OPEN at 3.
 */
namespace LinphoneXamarin.Entities
{
    public enum UrlAction { COPY, SHARE, MAIL, OPEN }
    
}
