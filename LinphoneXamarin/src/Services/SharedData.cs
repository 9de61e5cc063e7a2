using System.Collections.Generic;
using LinphoneXamarin.Entities;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// State shared by the pages and services for the life of the process. launchAction starts at
    /// DEFAULT; MainActivity replaces it with the action its intent carries.
    /// </summary>
    public sealed class SharedData
    {
        private static readonly SharedData instance = new SharedData();

        public static SharedData Instance
        {
            get { return instance; }
        }

        public LaunchAction launchAction = LaunchAction.DEFAULT;
        public bool isCallView;
        public bool isCollaborateAllowed;
        public bool smsSendAllowed;
        public bool whatsappAllowed;
        public List<string> problemReportEmailList = new List<string>();
        public string TouchVersion = typeof(SharedData).Assembly.GetName().Version.ToString(3);
    }
}
