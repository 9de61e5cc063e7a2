/*
 * Kinds of received info, numbered implicitly from INFO at 0 to COLLAB_CANCELD at 10.
 */
namespace LinphoneXamarin.Entities
{
    public enum InfoRecivedType { INFO, EVENT, IMMESSAGE, FAV_PRESENCE , MY_CONTACT_PRESENCE , FEATUREBUTTONS , ESFCommand , COLLABORATION_ERR , OFFER_COLLAB_REQUEST, OFFER_COLLAB_STATUS,COLLAB_CANCELD}
}
