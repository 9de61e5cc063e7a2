/*
 * One parameterless callback invoked when a speed-dial action is pressed.
 */
namespace LinphoneXamarin.Entities
{
    public interface ISpeedDialAction
    {
        void onSpeedActionPressed();
    }
}
