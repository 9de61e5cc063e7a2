/*
 * Reports whether the ring sound is on after it is toggled.
 */
namespace LinphoneXamarin.Entities
{
    public interface RingListener
    {
        void onRingSoundToggled(bool isRing);
    }
}
