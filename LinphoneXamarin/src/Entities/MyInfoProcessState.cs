namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// Where the after-login info process of FenlerenInfoService stands.
    /// </summary>
    public enum MyInfoProcessState { Idle, Running, Finished }
}
