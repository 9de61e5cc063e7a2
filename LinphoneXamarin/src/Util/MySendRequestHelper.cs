namespace LinphoneXamarin.Util
{
    /// <summary>
    /// Request and response shapes of the INFO requests sent to the PBX. Each area adds its nested
    /// types in MySendRequestHelper.&lt;Area&gt;.cs.
    /// </summary>
    public partial class MySendRequestHelper
    {
    }
}
