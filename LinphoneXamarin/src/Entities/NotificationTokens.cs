namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// The push-notification tokens MyFileSystem keeps in "notificationTokens". No push service
    /// registers here, so there is nothing to hold.
    /// </summary>
    public class NotificationTokens
    {
    }
}
