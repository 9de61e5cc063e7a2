using System;
using System.IO;
using Linphone;
using LinphoneXamarin.Util;
using Xamarin.Forms;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// Owns the VoIP engine's Core. init creates and starts it once and iterates it every 20 ms on
    /// the main thread, so every engine callback arrives on the main thread.
    /// </summary>
    public sealed class LinphoneBase
    {
        private static LinphoneBase instance = null;
        private static readonly object padlock = new object();

        public static LinphoneBase Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new LinphoneBase();
                    }
                    return instance;
                }
            }
        }

        public Core linphoneCore { get; private set; }

        private LinphoneBase()
        {
        }

        public void init(IntPtr context)
        {
            if (linphoneCore != null)
                return;
            string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "linphonerc");
            MyFileSystem.Instance.writeDebug("init core with " + configPath, "LinphoneBase");
            linphoneCore = Factory.Instance.CreateCore(configPath, null, context);
            linphoneCore.Start();
            Device.StartTimer(TimeSpan.FromMilliseconds(20), () =>
            {
                linphoneCore.Iterate();
                return true;
            });
        }

        /// <summary>
        /// Turns STUN and ICE on or off for the calls of every account.
        /// </summary>
        public void setNatSettings(bool enabled)
        {
            NatPolicy natPolicy = linphoneCore.NatPolicy ?? linphoneCore.CreateNatPolicy();
            natPolicy.StunEnabled = enabled;
            natPolicy.IceEnabled = enabled;
            linphoneCore.NatPolicy = natPolicy;
        }
    }
}
