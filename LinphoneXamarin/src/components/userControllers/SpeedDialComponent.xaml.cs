/*
 * Shows up to five speed-dial buttons from DialSpeedService in one grid row and keeps them in step
 * with that service. The constructor registers this view as the service's listener, so the service
 * can call onSpeedDialChanged to rebuild the row, onSpeedDialStatusChanged to update statuses in
 * place, and onActionComponentVisibilityChanged to pass visibility to a bound command. Taps go
 * through onShortPressed, which finds the dial by position and either requests a collaboration
 * link or runs the dial's own action.
 */
using System;
using System.Collections.Generic;
using LinphoneXamarin.Entities;
using LinphoneXamarin.EsfUtil;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeedDialComponent : ContentView, SpeedDialListener
    {
        public SpeedDialComponent()
        {
            InitializeComponent();
            // Registering before the first populate lets later service changes reach this
            // instance.
            DialSpeedService.Instance.speedDialComponentListener = this;
            populateComponent(DialSpeedService.Instance.SpeedDials);
        }
        public void populateComponent(List<SpeedDial> speedDials)
        {
            // Clearing also removes whichever add button was shown, which is why one is re-added
            // after the loop.
            speedDialComponent.Children.Clear();
            var atLeastOneExist = false;
            foreach (var item in speedDials)
            {
                // Only positions below 5 get a button; a dial at position 7 is skipped.
                if (item.position < 5)
                {
                    var v = new speedDialView(item.position, item.Type, item.Status,item.Label, true, null,new Command<int>(onShortPressed),null,null);
                    v.VerticalOptions = LayoutOptions.FillAndExpand;
                    v.DragMode = DragMode.None;
                    // For positions 0 to 4 the modulo leaves the value unchanged, so position 3
                    // lands in column 3 of row 0.
                    var column = item.position % 5;
                    speedDialComponent.Children.Add(v, column, 0);
                    atLeastOneExist = true;
                }
            }
            // Exactly one of the two add buttons is visible: the wide one when the row is empty,
            // the small one otherwise.
            addActionBtn.IsVisible = !atLeastOneExist;
            addActionBtn2.IsVisible = atLeastOneExist;
            if (atLeastOneExist)
            {
                // Column 5 sits just after the five dial columns.
                speedDialComponent.Children.Add(addActionBtn2, 5, 0);
            }
            else
            {
                // The left, right, top and bottom overload spans columns 1 to 3 of row 0, since
                // the right and bottom bounds are exclusive.
                speedDialComponent.Children.Add(addActionBtn, 1, 4, 0, 1);
            }
            speedDialComponent.MinimumHeightRequest = 100;
        }

        public static readonly BindableProperty visibiltyCommandProperty =
            BindableProperty.Create(propertyName: "visibiltyCommand",
                returnType: typeof(System.Windows.Input.ICommand),
                declaringType: typeof(SpeedDialComponent),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay);
        public System.Windows.Input.ICommand visibiltyCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(visibiltyCommandProperty);
            set => SetValue(visibiltyCommandProperty, value);
        }
        public static readonly BindableProperty ToggleActionsComponentCommandProperty =
            BindableProperty.Create(propertyName: "ToggleActionsComponentCommand",
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(SpeedDialComponent),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public System.Windows.Input.ICommand ToggleActionsComponentCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ToggleActionsComponentCommandProperty);
            set => SetValue(ToggleActionsComponentCommandProperty, value);
        }

        /// <summary>
        /// Does nothing when no command is bound; CanExecute is checked with null even though
        /// Execute receives val.
        /// </summary>
        public static void Execute(System.Windows.Input.ICommand command, Object val)
        {
            if (command == null)
            {
                return;
            }
            if (command.CanExecute(null))
            {
                command.Execute(val);
            }
        }
        private void onShortPressed(int pos)
        {
            addLog("onShortPressed");
            // Find returns the first dial at that position, or null when none matches, in which
            // case the tap is ignored.
            var item = DialSpeedService.Instance.SpeedDials.Find(i => i.position == pos);
            if (item != null)
            {
                if (item.Type == SpeedDialType.Url)
                {
                    // Url dials pass the toggle command and the dial to a CollaborationHandler
                    // instead of acting directly.
                    FenlerenInfoService.Instance.getPersonalCollabLink(
                        new CollaborationHandler(ToggleActionsComponentCommand, item));
                }
                else
                {
                    item.onSpeedActionPressed();
                }
            }
        }
        private void addLog(string s)
        {
            Console.WriteLine("trace56: " + s);
            MyFileSystem.Instance.writeDebug(s, "SpeedDialComponent");
        }
        public void onSpeedDialChanged(List<SpeedDial> speedDials)
        {
            populateComponent(speedDials);
        }
        public void onActionComponentVisibilityChanged(bool isVisible)
        {
            Execute(visibiltyCommand, isVisible);
        }
        /// <summary>
        /// Updates only the Status of existing views matched by position, without rebuilding the
        /// row; any exception is logged and not rethrown.
        /// </summary>
        public void onSpeedDialStatusChanged(List<SpeedDial> speedDials)
        {
            try
            {
                foreach (var item in speedDials)
                {
                    foreach (View child in speedDialComponent.Children)
                    {
                        if (child is speedDialView dialView && dialView.position == item.position)
                        {
                            addLog("onSpeedDialStatusChanged");
                            dialView.Status = item.Status;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                addLog(ex.ToString());
            }
        }

        private void onAddQuickActions(object sender, EventArgs e)
        {
            // The push is not awaited and runs without animation.
            Navigation.PushAsync(new speedDialPage(), false);
        }
    }
}
