/*
 * Shortcut names with implicit values from CtrlQ at 0 to Enter at 6.
 */
namespace LinphoneXamarin.Entities
{
    public enum HotKey
    {
        CtrlQ, CtrlW, Ctrlf7, AltQ, AltW, Altf7, Enter
    }
}
