using System;
using Newtonsoft.Json.Linq;

namespace LinphoneXamarin.Services
{
    public partial class FenlerenInfoService
    {
        /// <summary>
        /// Asks the PBX for a media message's file; onContent gets its base64 content, or null
        /// when the PBX answers with an error.
        /// </summary>
        internal void getMessageMedia(string name, Action<string> onContent)
        {
            sendInfoRequest("media", new JObject { ["name"] = name }, response =>
                onContent(isResponseOk(response) ? (string)response["content"] : null));
        }
    }
}
