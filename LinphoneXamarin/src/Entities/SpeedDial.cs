using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// One quick action of the speed-dial grid: its cell (position, row-major), what it does (Type),
    /// what it shows (Label), its number, code or schedule (Number) and the PBX's feature-button
    /// Status. Types and statuses travel as their names.
    /// </summary>
    public class SpeedDial : ISpeedDialAction
    {
        public SpeedDial(int position, SpeedDialType type, string label, string number)
        {
            this.position = position;
            Type = type;
            Label = label;
            Number = number;
        }

        public int position { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public SpeedDialType Type { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public FeatureButtonStatus Status { get; set; }

        public string Label { get; set; }

        public string Number { get; set; }

        /// <summary>
        /// Numbers are called, VM opens the voicemail page; every other type is a PBX feature
        /// (Rod, Acc_*, PageQ, Force_Schedule, ...) sent as a featureCommand INFO request with the
        /// number, code or schedule it needs. Url dials are opened by the pages through
        /// getPersonalCollabLink instead.
        /// </summary>
        public void onSpeedActionPressed()
        {
            MyFileSystem.Instance.writeDebug("onSpeedActionPressed " + Type + " " + Number, "SpeedDial");
            switch (Type)
            {
                case SpeedDialType.Speedial:
                case SpeedDialType.Emergency:
                    CallService.Instance.callAsync(Number, "", false, Label, false);
                    break;
                case SpeedDialType.VM:
                    ((App)Application.Current).goVMPage();
                    break;
                default:
                    JObject fields = new JObject { ["type"] = Type.ToString(), ["position"] = position, ["number"] = Number ?? "" };
                    FenlerenInfoService.Instance.sendInfoRequest("featureCommand", fields, response =>
                        MyFileSystem.Instance.writeDebug("featureCommand " + Type + ": " + response["err"], "SpeedDial"));
                    break;
            }
        }
    }
}
