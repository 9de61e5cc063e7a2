/*
 * Interface with two parameterless callbacks: one initiates the call view and one destroys it.
 */
namespace LinphoneXamarin.Entities
{
    public interface CallViewInitiater
    {
        void onInitiateCallView();
        void onDestroyCallView();
    }
}
