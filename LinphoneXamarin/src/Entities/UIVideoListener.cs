/*
 * Awaitable notification that video was switched on or off.
 */
using System.Threading.Tasks;
using Linphone;

namespace LinphoneXamarin.Entities
{
    public interface UIVideoListener
    {
        Task onVideoStatusChangedAsync(bool isvideo);
    }
}
