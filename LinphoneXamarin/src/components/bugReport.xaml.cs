/*
 * Builds a bug-report page that gathers device details and stored login data into a text block,
 * logs it, and starts compressing the app logs in the background when the page appears. On send,
 * the user's title and description are checked, and an email is composed to the configured address
 * list with the compressed logs attached as a zip, after which the page is popped. Any failure is
 * written to the debug log and shown in the error label.
 */
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Plugin.DeviceInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BugReport : ContentPage
	{
		/// <summary>
		/// Stays null until background compression reports a path; validation blocks sending until
		/// then.
		/// </summary>
		string logPath;
		/// <summary>
		/// Diagnostic text appended to the user's description in the mail body; also gains the log
		/// path once compression ends.
		/// </summary>
		string description;
		public BugReport()
		{

			InitializeComponent();

        }

        protected override void OnAppearing()
        {
			base.OnAppearing();
			// Both credential sets are reloaded on every appearance, so the description reflects
			// the latest stored login.
			MyFileSystem fs = MyFileSystem.Instance;
			LoginInfo tr87 = fs.loadLoginCardential(CardentialState.TR87),
				aeonix = fs.loadLoginCardential(CardentialState.Fenleren);
			// With no Fenleren credential, only app and device fields are collected; the extended
			// branch also requires at least one TR87 SIP address, so its first-element reads
			// cannot fail.
			if (aeonix == null)
				description = "A-touch Version: " + SharedData.Instance.TouchVersion + "\n" +
					"Platform: " + CrossDeviceInfo.Current.Platform + "\n" +
					"Device ID: " + CrossDeviceInfo.Current.Id + "\n" +
					"Phone manufacturer: " + CrossDeviceInfo.Current.Manufacturer + " , " + CrossDeviceInfo.Current.Model + "\n" +
					"OS version : " + CrossDeviceInfo.Current.Version + "\n";
			else if (tr87 != null && tr87.sipAdresses != null && tr87.sipAdresses.Count > 0)
			{
				description = "A-touch Version: " + SharedData.Instance.TouchVersion + "\n" +

					"Platform: " + CrossDeviceInfo.Current.Platform + "\n" +
					"Device ID: " + CrossDeviceInfo.Current.Id + "\n" +
					"Phone manufacturer: " + CrossDeviceInfo.Current.Manufacturer + " , " + CrossDeviceInfo.Current.Model + "\n" +
					"OS version : " + CrossDeviceInfo.Current.Version + "\n" +
					"Phone ID: " + fs.loadEP() + "\n" +
					"User ID: " + aeonix.userName + "\n";
				// An out-of-range favoriteSipAdressIndex makes ElementAt throw before the +=
				// assigns, so description keeps the device and user fields and only the SIP and
				// version lines are lost; the bad index is logged.
				try
				{
					description +=
						"Login sip Address: " + tr87.sipAdresses.ElementAt(0).ip + ":" + tr87.sipAdresses.ElementAt(0).port.ToString() + "\n" +
						"EP sip Address: " + aeonix.sipAdresses.ElementAt(aeonix.favoriteSipAdressIndex).ip + ":" + aeonix.sipAdresses.ElementAt(aeonix.favoriteSipAdressIndex).port.ToString()
						+ "\n" +
						"Aeonix version: " + aeonix.fenlerenVersion;

				}
				catch (Exception ex)
				{
					addLog("favoriteSipAdressIndex: " + aeonix.favoriteSipAdressIndex + ", err: " + ex);
				}
			}
			// The collected text is written to the debug log before compression starts.
			addLog(description);
            errLbl.Text = "";
            titleEnrty.Focus();
            // Compression runs off the UI thread, so the page opens without waiting. Once it ends,
            // logPath is set and the path is appended to description on the UI thread, where
            // sendReport reads them.
            new Task(() => {
                string path = fs.CompressATouchLogs();
                Device.BeginInvokeOnMainThread(() => {
                    logPath = path;
                    addLog("logPath is: " + logPath);
                    description += "\nLog path: " + logPath;
                });
            }).Start();
            
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        enum MailValidation
        {
            VALID,
            NO_TITLE,
            ATTACMENT_ERR
        }

        /// <summary>
        /// The title is checked first, so an empty title is reported even while logs are still
        /// compressing.
        /// </summary>
        MailValidation isMailContentValidate()
        {
            if (titleEnrty.Text == null || titleEnrty.Text == "")
            {
                return MailValidation.NO_TITLE;
            }
            else if (logPath == null)
            {
                return MailValidation.ATTACMENT_ERR;

            }
           else return MailValidation.VALID;
        }

        async private void openLogFolder(object sender, EventArgs e)
        {
		}


		async void sendReport(object sender, EventArgs e)
        {
            try
            {
                List<string> addresses = SharedData.Instance.problemReportEmailList;
                string subject = titleEnrty.Text,
                    message = "\nDescription:\n" + descriptionEntry.Text + "\n\n" + description;
                MailValidation validState = isMailContentValidate();
                if (validState == MailValidation.VALID)
                {
                    errLbl.Text = "loading";
                    errLbl.TextColor = Color.DimGray;
                    var msg = new EmailMessage
                    {
                        To = addresses,
                        Subject = subject,
                        Body = message,

                        Attachments = new List<EmailAttachment>
                        {
                            new EmailAttachment(logPath,"zip")
                            
                        }
                    };
                    // The page is popped once the mail composer has opened; if it fails, the catch
                    // below shows why and the page stays.
                    await Email.ComposeAsync(msg);
                    Navigation.PopAsync();
                }
                else
                {
                    errLbl.TextColor = Color.Red;
                    // Exactly one state applies, so at most one of these texts is shown.
                    if (validState == MailValidation.NO_TITLE)
                    {
                        errLbl.Text = "Title Is Missing";
                    }
                    if (validState == MailValidation.ATTACMENT_ERR)
                    {
                        errLbl.Text = "Still Processing Log Files, Try Again Soon";
                    }
                }

            }
            catch (Exception ex)
            {
				// The full exception text, including stack trace, goes to both the log and the
				// on-screen label.
				addLog(ex.ToString());
                errLbl.Text = ex.ToString();
            }
        }

        /// <summary>
        /// Writes each message to the "Bug_Report" debug log and echoes it to the console with a
        /// fixed prefix.
        /// </summary>
        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "Bug_Report");
            Console.WriteLine("devlog56: " + message);
        }
    }
}
