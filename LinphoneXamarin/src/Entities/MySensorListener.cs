/*
 * Two parameterless calls that start and stop proximity handling.
 */
namespace LinphoneXamarin.Entities
{
    public interface MySensorListener
    {
        void startProximity();

        void stopProximity();
    }
}
