/*
 * Finds the contacts whose photo is known to exist but is not yet on the device, and fetches all
 * of those photos in one "getImages" request. It looks at PBX-type contacts plus my own contact.
 * The reply's callback saves each photo, reloads every contact that was asked for and refreshes
 * the dependent screens. Both the early exit and the callback end in finished, so an info-process
 * caller hears back whether or not anything was fetched.
 */
using System.Collections.Generic;
using System.Linq;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Newtonsoft.Json.Linq;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// Fetches the photos the app lacks: every PBX contact (and my own) with an image signature and
    /// no saved photo. Photos are saved per user name; then the lists and the top bar are told.
    /// </summary>
    public sealed class ImgService
    {
        /// <summary>
        /// Created on first use of Instance; every access takes the lock, so two threads cannot
        /// create two instances.
        /// </summary>
        private static ImgService instance = null;
        private static readonly object padlock = new object();

        public static ImgService Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                        instance = new ImgService();
                    return instance;
                }
            }
        }

        /// <summary>
        /// Screens set these listeners and may leave them null; each call to them uses ?. so a
        /// missing one is skipped.
        /// </summary>
        public MyInfoProccessListener myInfoProccessListener;
        public FavListener favListener;
        public CalllogListener calllogListener;

        /// <summary>
        /// isInfoProcess: reports onImageProccessFinished to myInfoProccessListener when done.
        /// </summary>
        public void updateImageproccess(bool isInfoProcess)
        {
            ContactService cs = ContactService.Instance;
            // Append may add a null myContact, which is why the filter checks c != null first.
            List<Contact> lacking = cs.allContacts.Where(c => c.type == ContactType.Fenleren).Append(cs.myContact)
                .Where(c => c != null && c.imageSignature != 0 && !c.hasImage && !string.IsNullOrEmpty(c.userName)).ToList();
            // Distinct sends each user name once, so two contacts sharing user name "alice" give
            // one entry.
            JArray userNames = new JArray(lacking.Select(c => c.userName).Distinct());
            addLog("updateImageproccess: " + userNames.Count + " photos to fetch");
            // With nothing to fetch there is no request, but finished still runs so a waiting info
            // process is not left hanging.
            if (userNames.Count == 0)
            {
                finished(isInfoProcess);
                return;
            }
            FenlerenInfoService.Instance.sendInfoRequest("getImages", new JObject { ["userNames"] = userNames }, r =>
            {
                // A reply without an "images" array counts as a failure and only its "err" is
                // logged.
                if (r["images"] is JArray images)
                {
                    foreach (JObject img in images)
                        MyFileSystem.Instance.saveUserIdImage((string)img["userName"], (string)img["photo"]);
                    // Reloading after saving lets each contact pick up its new file.
                    lacking.ForEach(c => c.reloadImage());
                    FenlerenInfoService.Instance.myContactListener?.onMyInfoChanged(true);
                    favListener?.onFavListChanged();
                    calllogListener?.onCallLogListChanged();
                }
                else
                    addLog("getImages failed: " + r["err"]);
                finished(isInfoProcess);
            });
        }

        private void finished(bool isInfoProcess)
        {
            if (isInfoProcess)
                myInfoProccessListener?.onImageProccessFinished();
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "ImgService");
        }
    }
}
