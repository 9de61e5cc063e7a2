/*
 * Driven by FenlerenInfoService callbacks: appearing asks for the list, a tap asks for one
 * message's audio, and save or delete send a status command whose success triggers another list
 * fetch. selected holds the message those buttons act on, and each new list keeps it by id or
 * clears it. Fetched audio is saved by MyFileSystem under the message id and played from that
 * file; the player is released before the next one plays, on delete, at the end of playback and
 * when the page hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components
{
    /// <summary>
    /// The user's mailbox on the PBX: tapping a message fetches its audio, saves it and plays it;
    /// save and delete act on the last tapped message and the list is fetched again when the PBX
    /// has done it. The page listens to the info service only while it is shown.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoiceMailPage : ContentPage, IVMMessagesListener
    {
        /// <summary>
        /// select enables save and delete exactly while this is set.
        /// </summary>
        private MyVmMessage selected;
        private global::Android.Media.MediaPlayer player;

        public VoiceMailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            FenlerenInfoService.Instance.vMMessagesListener = this;
            FenlerenInfoService.Instance.getVmMessages();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (FenlerenInfoService.Instance.vMMessagesListener == this)
                FenlerenInfoService.Instance.vMMessagesListener = null;
            stopPlayer();
        }

        public void onVmMessageListChanged(List<MyVmMessage> VmMessages)
        {
            errLbl.Text = "";
            vmList.ItemsSource = VmMessages;
            // Matching by id keeps the selection across refreshes; when the message is gone, e.g.
            // after a delete, the selection clears.
            select(VmMessages.FirstOrDefault(m => m.id == selected?.id));
        }

        private void onMessageTapped(object sender, ItemTappedEventArgs e)
        {
            select((MyVmMessage)e.Item);
            errLbl.Text = "";
            playerLbl.Text = "Loading: " + title(selected);
            FenlerenInfoService.Instance.getVmAudioMessage(selected.id);
        }

        public void onVMAudioMessageResponed(int errCode, string messageID, string audioContent)
        {
            // On any non-zero code the current player is left alone, so an earlier message keeps
            // playing.
            if (errCode != 0)
            {
                playerLbl.Text = "";
                showError("The message could not be fetched", errCode);
                return;
            }
            MyFileSystem fs = MyFileSystem.Instance;
            // Saved first because the player reads the file, not the content.
            fs.saveAudioVmMessage(messageID, audioContent);
            stopPlayer();
            playerLbl.Text = "Playing: " + title(selected);
            addLog("play " + messageID);
            player = new global::Android.Media.MediaPlayer();
            player.Completion += PlaybackEndedListener;
            player.SetDataSource(fs.getAudioVmMessageFilePath(messageID));
            // Prepare is synchronous and returns once the file is ready to play.
            player.Prepare();
            player.Start();
        }

        public void PlaybackEndedListener(object sender, EventArgs e)
        {
            stopPlayer();
            playerLbl.Text = "Played: " + title(selected);
        }

        private void onSaveClicked(object sender, EventArgs e)
        {
            FenlerenInfoService.Instance.sendVmCommand(selected.id, VmMessageStatus.SAVED);
        }

        private void onDeleteClicked(object sender, EventArgs e)
        {
            stopPlayer();
            // The local file goes before the PBX answers; if the command fails, a tap fetches the
            // audio again.
            MyFileSystem.Instance.deleteAudioVmMessage(selected.id);
            FenlerenInfoService.Instance.sendVmCommand(selected.id, VmMessageStatus.DELETED);
        }

        public void onCommandResponed(int resultcode)
        {
            if (resultcode == 0)
                FenlerenInfoService.Instance.getVmMessages();
            else
                showError("Voicemail did not take the change", resultcode);
        }

        public void onBusy(int errCode)
        {
            playerLbl.Text = "";
            errLbl.Text = "Voicemail is busy, try again later";
        }

        private void select(MyVmMessage message)
        {
            selected = message;
            saveBtn.IsEnabled = deleteBtn.IsEnabled = message != null;
            if (message == null)
                playerLbl.Text = "";
        }

        private void stopPlayer()
        {
            if (player == null)
                return;
            player.Completion -= PlaybackEndedListener;
            // The handler was detached just before; clearing the field makes a second call do
            // nothing.
            player.Release();
            player = null;
        }

        private static string title(MyVmMessage message)
        {
            return message == null ? "" : message.name ?? message.from;
        }

        private void showError(string text, int errCode)
        {
            // The code is shifted down by one before showing as an InfoErr, so code 1 shows the
            // member whose value is 0; a code with no member prints as a number.
            errLbl.Text = text + " (" + (InfoErr)(errCode - 1) + ")";
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "VoiceMailPage");
        }
    }
}
