/*
 * Edits one speed-dial entry on a Xamarin.Forms page. The constructor copies the given entry, or
 * builds a new one at the service's default position, into tempSpeedDial, fills the pickers and
 * decides which inputs show for its type. Picker events write the chosen type or schedule into
 * that copy and re-run the visibility rules, which test the type against flag masks. Saving
 * validates the copy, fills in a label if empty, hands it to DialSpeedService, uploads the grid
 * and leaves the page. Delete asks for confirmation first and then removes the original entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LinphoneXamarin.Services;
using LinphoneXamarin.Entities;
using Object = System.Object;
using LinphoneXamarin.Util;

namespace LinphoneXamarin.components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class speedDialEditorPage : ContentPage
	{
		DialSpeedService dialSpeedService;

		public SpeedDial OrigSpeedDial { get; set; }

		/// <summary>
		/// Working copy that lbl and numberLayout bind to; edits land here, and OrigSpeedDial is
		/// not changed by this page.
		/// </summary>
		public SpeedDial tempSpeedDial { get; set; }

		public List<SpeedDialType> typeList { get; set; }

		public List<SpeedDialType> typeListAcc { get; set; }


		public speedDialEditorPage (SpeedDial speedDial = null)
		{
			InitializeComponent ();

			dialSpeedService = DialSpeedService.Instance;

			OrigSpeedDial = speedDial;

			// A null argument means a new entry; onSaveClicked treats a default position of -1 on
			// a new entry as full capacity.
			if (OrigSpeedDial == null){
				// new speedDial

				tempSpeedDial = new SpeedDial(
					dialSpeedService.getSpeedDialDefaultPosition(),
					SpeedDialType.Speedial,
					"",
					""
				);
		
			} else {
				// existing speedDial

				tempSpeedDial = new SpeedDial(
					OrigSpeedDial.position,
					OrigSpeedDial.Type,
					OrigSpeedDial.Label,
					OrigSpeedDial.Number
				);

				// Delete appears only for an existing entry, because alertDeleteMessage removes
				// OrigSpeedDial.
				deleteBtn.IsVisible = true;
			}

			typeList = new List<SpeedDialType> {
				SpeedDialType.Speedial,
				SpeedDialType.VM,
				SpeedDialType.Rod,
				SpeedDialType.Emergency,
				SpeedDialType.Url,
				SpeedDialType.Alarm_Agent,
				SpeedDialType.Acc,
				SpeedDialType.RecordinPauseResume,
				SpeedDialType.Force_Schedule
			};

			// Sub-types offered in the second picker once Acc is chosen in the first.
			typeListAcc = new List<SpeedDialType> {
				SpeedDialType.Acc_EndWrapUP,
				SpeedDialType.Acc_ExtendWrapUp,
				SpeedDialType.Acc_GroupLog,
				SpeedDialType.Acc_GroupQInfo,
				SpeedDialType.Acc_LogPrimaryGroup,
				SpeedDialType.Acc_Release_Resume,
				SpeedDialType.Acc_Release_ResumeWithCode,
				SpeedDialType.Acc_WrapUpWithcode,
				SpeedDialType.Acc_Greeting
			};

			typePicker.ItemsSource = typeList;
			typePickerAcc.ItemsSource = typeListAcc;
			numberPicker.ItemsSource = DialSpeedService.Instance.scheduleList;

			// Visibility is set before any selection because the branches below read
			// subTypeLayout.IsVisible and numberPicker.IsVisible to decide what to select.
			NumberVisiblityHandler(tempSpeedDial.Type);
			subTypeVisiblityHandler(tempSpeedDial.Type);

			if (subTypeLayout.IsVisible){
				// must be account type
				var saveType = tempSpeedDial.Type;
				typePicker.SelectedItem = SpeedDialType.Acc;
				typePickerAcc.SelectedItem = saveType;
			} else {
				// all other types
				typePicker.SelectedItem = tempSpeedDial.Type;
			}


			if (numberPicker.IsVisible){
				numberPicker.SelectedItem = tempSpeedDial.Number;
			}

			lbl.BindingContext = tempSpeedDial;
			numberLayout.BindingContext = tempSpeedDial;
		}

		/* business logic */

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		private void addLog(string s){
			// Writes each message both to the console and to the debug file tagged with this
			// page's name.
			Console.WriteLine("debugger56: " + s);
			MyFileSystem.Instance.writeDebug (s,"speedDialEditorPage");
		}


		/* UI Events */

		private void onTypeSelected(object sender, EventArgs e){  // event for speedDialType
            Picker picker = sender as Picker;
			SpeedDialType type = (SpeedDialType)picker.SelectedItem;
			// Acc chosen again while the sub-type picker still shows a choice takes that choice,
			// since picking it again fires no event.
			if (type == SpeedDialType.Acc && typePickerAcc.SelectedItem != null)
				type = (SpeedDialType)typePickerAcc.SelectedItem;
			this.tempSpeedDial.Type = type;
			// Acc and every Acc sub-type keep the sub-type picker visible; any other type hides
			// it.
			subTypeVisiblityHandler (type);
			onTypedChanged (type);
		}

		private void onTypeSelectedAcc(object sender, EventArgs e){  // event for speedDial SubType
			Picker picker = sender as Picker;
			SpeedDialType type = (SpeedDialType)picker.SelectedItem;
			this.tempSpeedDial.Type = type;
			onTypedChanged (type);
		}

		private void onScheduleSelected(object sender, EventArgs e){  // event for schedule list
			this.addLog("onScheduleSelected1: " + e.ToString());
			var picker = sender as Picker;
			tempSpeedDial.Number = (String)picker.SelectedItem;
			this.addLog("onScheduleSelected2: " + (String)picker.SelectedItem);
		}
	

		private void onTypedChanged(SpeedDialType speedDialType){
			NumberVisiblityHandler (speedDialType);
		}

		/* UI logic */
		private void NumberVisiblityHandler(SpeedDialType speedDialType){

			// A type shows the number row when it shares a bit with this mask; for example
			// Acc_GroupLog is in the mask, so the AND is non-zero and the row shows.
			SpeedDialType requireFlags = SpeedDialType.Speedial | SpeedDialType.Emergency
				| SpeedDialType.PageQ | SpeedDialType.Acc_GroupLog
				| SpeedDialType.Acc_GroupQInfo | SpeedDialType.Acc_Release_ResumeWithCode
				| SpeedDialType.Acc_WrapUpWithcode | SpeedDialType.Force_Schedule;
			

			numberLayout.IsVisible = ((speedDialType & requireFlags) != 0);
			if (numberLayout.IsVisible){
				numberEntry.IsVisible = true;
				numberPicker.IsVisible = false;

				// Only the label text changes per type, taken from application resources;
				// Force_Schedule also swaps the text entry for the picker listing scheduleList.
				switch (speedDialType) {
					case SpeedDialType.Acc_GroupLog:
					case SpeedDialType.Acc_GroupQInfo:
						numberLbl.Text = (string)Application.Current.Resources["groupNumber"];
						break;
					case SpeedDialType.Acc_Release_ResumeWithCode:
					case SpeedDialType.Acc_WrapUpWithcode:
						numberLbl.Text = (string)Application.Current.Resources["code"];
						break;
					case SpeedDialType.Force_Schedule:
						numberLbl.Text = (string)Application.Current.Resources["schedule"];
						numberEntry.IsVisible = false;
						numberPicker.IsVisible = true;
						break;
					default:
						numberLbl.Text = (string)Application.Current.Resources["number"];
						break;
				}
			}				
		}

		private void subTypeVisiblityHandler(SpeedDialType speedDialType){
			SpeedDialType typeFlags = SpeedDialType.Acc | SpeedDialType.Acc_EndWrapUP
				| SpeedDialType.Acc_ExtendWrapUp | SpeedDialType.Acc_GroupLog
				| SpeedDialType.Acc_GroupQInfo | SpeedDialType.Acc_LogPrimaryGroup
				| SpeedDialType.Acc_Release_Resume | SpeedDialType.Acc_Release_ResumeWithCode
				| SpeedDialType.Acc_WrapUpWithcode | SpeedDialType.Acc_Greeting
				;

			// Acc itself is in the mask, so choosing Acc shows the sub-type picker before any
			// sub-type is picked.
			subTypeLayout.IsVisible = ((speedDialType & typeFlags) != 0);
		}

		/* buttons events */
        public void onSaveClicked(Object sender, EventArgs e){

			// A new entry still at position -1 has no free slot, so saving is refused.
			if (OrigSpeedDial == null && tempSpeedDial.position == -1){
				ErrLbl.Text = (string)Application.Current.Resources["maximum_capacity"];
				ErrLbl.IsVisible = true;
				return;
			}

			// Acc on its own only groups the sub-types and cannot be saved; the user must pick one
			// from typePickerAcc.
			if (tempSpeedDial.Type == SpeedDialType.Acc) {
				ErrLbl.Text =  (string)Application.Current.Resources["select_sub_type"];
				ErrLbl.IsVisible = true;
				return;
			}

			if (numberLayout.IsVisible) {
				// Null and empty are both rejected; the message ends with the current row label,
				// such as the "code" resource for wrap-up with code.
				if (tempSpeedDial.Number == null || tempSpeedDial.Number.Equals("")) {
					ErrLbl.Text = (string)Application.Current.Resources["please_add"] + " " + numberLbl.Text;
					ErrLbl.IsVisible = true;
					return;
				}
			}

			// empty number if not visible, for adding to empty string when types= rod, vm
			if (!numberLayout.IsVisible){
				tempSpeedDial.Number = "";
			}

			if (tempSpeedDial.Label == "") {
				var converter = new Util.SpeedDialTextConverter ();
				// Default label is the converter's text for the type, a space, then the number; a
				// hidden number is already "" here, so only a trailing space follows the type
				// text.
				tempSpeedDial.Label = (string)converter.Convert (tempSpeedDial.Type, null, null, null) + " " + tempSpeedDial.Number;
			}


			// The entry is stored before the grid upload, and the page closes without animation
			// afterwards.
			dialSpeedService.setSpeedDial (tempSpeedDial);
			dialSpeedService.uploadGrid();

			Navigation.PopAsync(false);
		}			

		public void onCancelClicked(Object sender, EventArgs e){
			Navigation.PopAsync(false);
		}

		public void onDeleteClicked(Object sender, EventArgs e){
			alertDeleteMessage ();
		}

		private async void alertDeleteMessage(){
			// Awaits the yes/no dialog; answer is true only when the "yes" button is tapped.
			bool answer = await DisplayAlert("", (string)Application.Current.Resources["want_to_delete"], (string)Application.Current.Resources["yes"], (string)Application.Current.Resources["no"]);

			addLog ("alertDeleteMessage: " + answer.ToString());

			if (answer) {
				// yes
				dialSpeedService.removeSpeedDial (OrigSpeedDial);
				dialSpeedService.uploadGrid();
				this.Navigation.PopAsync (false);
			}
		}
	}
}
