/*
 * The contact side of the TR87 service. It registers two presence NOTIFY handlers and three
 * info-process steps: my contact, favourites and the presence list. Each step calls
 * continueInfoProcess in its answer callback whether the answer is ok or BUSY, so the process
 * moves on after a failure too. Answers update ContactService and then notify favListener or
 * myContactListener. The address-book upload sends only what differs from a snapshot kept by
 * MyFileSystem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Newtonsoft.Json.Linq;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// The contact side of the info service: my contact, favourites, presence, directory search,
    /// the address-book upload and the device snapshot, and the presence NOTIFYs.
    /// </summary>
    public partial class FenlerenInfoService
    {
        public FavListener favListener;
        public MyContanctVM myContactListener;

        partial void registerContactsHandlers()
        {
            eventHandlers[InfoRecivedType.FAV_PRESENCE.ToString()] = onFavPresence;
            eventHandlers[InfoRecivedType.MY_CONTACT_PRESENCE.ToString()] = onMyContactPresence;
            // Steps run in the order they are added: these three come right after the
            // constructor's loginInfo step and before the call-log and speed-dial steps.
            infoProcessSteps.Add(() => getMyContact(true));
            infoProcessSteps.Add(() => getFavorites(true));
            infoProcessSteps.Add(() => getPresencelistAsync(true));
        }

        private void getMyContact(bool isInfoProcess)
        {
            sendInfoRequest("getMyContact", new JObject(), r =>
            {
                if (isResponseOk(r))
                {
                    ContactService.Instance.setMyContact(r["contact"].ToObject<BaseContact>());
                    myContactListener?.onMyInfoChanged(true);
                }
                continueInfoProcess(isInfoProcess);
            });
        }

        /// <summary>
        /// isInfoProcess: this request is a step of the info process, which goes on when it is done.
        /// </summary>
        public void getFavorites(bool isInfoProcess)
        {
            sendInfoRequest("getFavorites", new JObject(), r =>
            {
                if (isResponseOk(r))
                {
                    ContactService.Instance.setFavorites(r["contacts"].ToObject<List<BaseContact>>());
                    favListener?.onFavListChanged();
                }
                continueInfoProcess(isInfoProcess);
            });
        }

        /// <summary>
        /// The returned task completes once the answer, or the BUSY answer without a session, has
        /// been handled, so callers outside the info process can await it.
        /// </summary>
        public Task getPresencelistAsync(bool isInfoProcess)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            sendInfoRequest("getPresenceList", new JObject(), r =>
            {
                if (isResponseOk(r))
                {
                    // Each entry carries a userName and a presence; the favourites listener is
                    // told once, after all entries are applied.
                    foreach (JObject p in r["presence"])
                        setContactPresence((string)p["userName"], p["presence"].ToObject<Presence>());
                    favListener?.onPresenceListChanged();
                }
                continueInfoProcess(isInfoProcess);
                done.TrySetResult(true);
            });
            return done.Task;
        }

        internal void setMyPresence(Presence presence)
        {
            sendInfoRequest("setPresence", new JObject { ["presence"] = presence.ToString() }, r =>
            {
                // Success is applied locally through the MY_CONTACT_PRESENCE handler, so myContact
                // and its listener update without waiting for the PBX's NOTIFY.
                if (isResponseOk(r))
                    onMyContactPresence(new JObject { ["presence"] = presence.ToString() });
            });
        }

        internal void setFavorite(string aliasOrUserName, bool isGroup, bool fav, Action onDone)
        {
            // A group is keyed by "alias" and a user by "userName". onDone is not called when the
            // PBX fails or answers BUSY.
            JObject fields = new JObject { [isGroup ? "alias" : "userName"] = aliasOrUserName, ["fav"] = fav };
            sendInfoRequest("setFavorite", fields, r =>
            {
                if (isResponseOk(r))
                    onDone();
            });
        }

        /// <summary>
        /// Asks the directory for users and groups matching the text; they join the known contacts.
        /// </summary>
        internal void search(string text, MySearchListener listener)
        {
            sendInfoRequest("search", new JObject { ["text"] = text }, r =>
            {
                // On failure the listener still gets one answer, an empty list. On success each
                // hit goes through updateContact, so the list holds the contacts kept by
                // ContactService.
                List<Contact> found = new List<Contact>();
                if (isResponseOk(r))
                    found = r["contacts"].ToObject<List<BaseContact>>().Select(ContactService.Instance.updateContact).ToList();
                listener.onSearchResponse(found);
            });
        }

        /// <summary>
        /// Uploads the address-book contacts that changed since the last upload (all of them when
        /// uploadAll) and the ids of those deleted; what was uploaded is saved once the PBX agrees.
        /// </summary>
        public void updateExternalContacts(bool uploadAll)
        {
            // Only address-book contacts that have a phonebook id take part; that id keys both
            // snapshots.
            List<Contact> book = ContactService.Instance.allContacts.Where(c => c.type == ContactType.PhoneBook && c.phonebook != null).ToList();
            Dictionary<string, string> now = new Dictionary<string, string>();
            // The fingerprint is the display name and the numbers joined, for example
            // "Ann|123,456". Any change to the name, the numbers or their order makes the contact
            // count as changed.
            foreach (Contact c in book)
                now[c.phonebook] = c.displayName + "|" + string.Join(",", c.allExternalAliases.Select(n => n.number));
            // Example: if the last snapshot has "7" as "Ann|123" and now has "Ann|123,456",
            // contact 7 is sent; an id in the last snapshot but missing now is sent as deleted.
            // With uploadAll the old snapshot is empty, so every contact is sent and none is
            // deleted.
            Dictionary<string, string> last = uploadAll ? new Dictionary<string, string>() : (MyFileSystem.Instance.loadExternalContacts() ?? new Dictionary<string, string>());
            JArray changed = new JArray(book.Where(c => !last.ContainsKey(c.phonebook) || last[c.phonebook] != now[c.phonebook]).Select(c => new JObject
            {
                ["id"] = c.phonebook,
                ["displayName"] = c.displayName,
                ["numbers"] = new JArray(c.allExternalAliases.Select(n => n.number)),
            }));
            JArray deleted = new JArray(last.Keys.Where(id => !now.ContainsKey(id)));
            // With uploadAll the request is sent even when nothing changed.
            if (!uploadAll && changed.Count == 0 && deleted.Count == 0)
            {
                addLog("external contacts: nothing changed");
                return;
            }
            sendInfoRequest("uploadExternalContacts", new JObject { ["all"] = uploadAll, ["contacts"] = changed, ["deleted"] = deleted }, r =>
            {
                // The snapshot is saved only after success, so a failed or BUSY upload is sent
                // again as a diff next time.
                if (isResponseOk(r))
                    MyFileSystem.Instance.saveExternalContacts(now);
            });
        }

        /// <summary>
        /// Asks the PBX for my device's current calls to give call ids to the calls that have none
        /// yet (an app started by an incoming call), then runs the image process.
        /// </summary>
        public void getSnapShotDeviceRequest()
        {
            sendInfoRequest("getSnapShotDevice", new JObject(), r =>
            {
                if (isResponseOk(r))
                {
                    foreach (JObject call in r["calls"])
                    {
                        // Only a call with an empty callid and the same alias is patched, and only
                        // the first such call for each PBX call.
                        MyCall mine = CallService.Instance.myCalls?.Find(c => c != null && c.callid == "" && c.alias == (string)call["alias"]);
                        if (mine != null)
                            mine.callid = (string)call["callid"];
                    }
                }
                // The image process starts whether or not the snapshot answer was ok.
                ImgService.Instance.myInfoProccessListener = myInfoProccessListener;
                ImgService.Instance.updateImageproccess(true);
            });
        }

        private void onFavPresence(JObject body)
        {
            setContactPresence((string)body["userName"], body["presence"].ToObject<Presence>());
            favListener?.onPresenceListChanged();
        }

        private void onMyContactPresence(JObject body)
        {
            Contact me = ContactService.Instance.myContact;
            // myContact can still be null before getMyContact has answered; the listener is told
            // either way.
            if (me != null)
                me.presenceStatus = body["presence"].ToObject<Presence>();
            myContactListener?.onMyInfoChanged(false);
        }

        private void setContactPresence(string userName, Presence presence)
        {
            // Every non-phonebook contact sharing the userName gets the presence; address-book
            // entries never do.
            foreach (Contact c in ContactService.Instance.allContacts.Where(c => c.type != ContactType.PhoneBook && c.userName == userName))
                c.presenceStatus = presence;
        }

    }
}
