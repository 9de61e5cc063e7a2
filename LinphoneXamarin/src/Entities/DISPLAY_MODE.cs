namespace LinphoneXamarin.Entities
{
    // Don't change the ORDER!!!
    public enum DISPLAY_MODE { DEFAULT = 0, DARK = 1, LIGHT = 2 }
}
