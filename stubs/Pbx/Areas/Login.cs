// Stand-in for the PBX's login service: the "loginInfo" answer in the tr87 session (the user's PBX
// account, its SIP address and its settings) and the sign-up provisioning page
// /atouch-auto-register/<name>, which gives the same TR87 login details as the user's QR image.
// Directory fields: "version" (top level); per user "smsAllowed", "whatsappAllowed",
// "collaborationAllowed" (true when missing) and "supportEmails" (else the top-level one).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pbx
{
    public partial class PbxServer
    {
        partial void RegisterLogin()
        {
            OnInfo("loginInfo", (session, request) =>
            {
                JObject user = session.User, account = tr87LoginOf(user);
                account["fenlerenVersion"] = Dir.Root["version"];
                account["smsSendAllowed"] = (bool?)user["smsAllowed"] ?? true;
                account["whatsappAllowed"] = (bool?)user["whatsappAllowed"] ?? true;
                account["isCollaborateAllowed"] = (bool?)user["collaborationAllowed"] ?? true;
                account["problemReportEmailList"] = user["supportEmails"] ?? Dir.Root["supportEmails"] ?? new JArray();
                return account;
            });
            OnHttp("/atouch-auto-register/", (path, body) =>
            {
                JObject user = Dir.FindUser(Uri.UnescapeDataString(path.Substring("/atouch-auto-register/".Length)));
                return user == null ? null : tr87LoginOf(user).ToString(Formatting.None);
            });
        }
    }
}
