/*
 * A chat-message cell whose bindable properties carry one message's data, shown through the XAML
 * elements message_layout, stack, agentNameLbl and activityIndicator. OnAppearing sets binding
 * contexts, the bubble colour and its alignment for sent or received messages. A short press opens
 * a map for a location message or fetches its media through MessagesService. A long press toggles
 * a pending-delete look and passes the messageId to the bound longActionPressedCommand. A change
 * to searchResultText recolours the bubble at once.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LinphoneXamarin.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageViewCell : Xamarin.Forms.ViewCell
    {
        public static readonly BindableProperty isLocationProperty = BindableProperty.Create("isLocation", typeof(bool), typeof(MessageViewCell), null, BindingMode.OneWay);

        public static readonly BindableProperty longActionPressedCommandProperty = BindableProperty.Create("longActionPressedCommand", typeof(ICommand), typeof(MessageViewCell), null, BindingMode.OneWay);

        public static readonly BindableProperty agentNameProperty = BindableProperty.Create("agentName", typeof(string), typeof(MessageViewCell), null, BindingMode.OneWay);

        public static readonly BindableProperty messageTextProperty = BindableProperty.Create("messageText", typeof(string), typeof(MessageViewCell), null, BindingMode.OneWay);

        public static readonly BindableProperty messageMediaProperty = BindableProperty.Create("messageMedia", typeof(string), typeof(MessageViewCell), null, BindingMode.OneWay);

        public static readonly BindableProperty messageIdProperty = BindableProperty.Create("messageId", typeof(string), typeof(MessageViewCell), null, BindingMode.OneWay);

        public static readonly BindableProperty formattedTimeProperty = BindableProperty.Create("formattedTime", typeof(string), typeof(MessageViewCell), null, BindingMode.OneWay);

        /// <summary>
        /// isTemp, isMine and isRedMessage default to true, so a cell with no binding for isMine is
        /// drawn as the user's own message: right-aligned and green.
        /// </summary>
        public static readonly BindableProperty isTempProperty = BindableProperty.Create("isTemp", typeof(bool), typeof(MessageViewCell), true, BindingMode.OneWay);

        public static readonly BindableProperty isMineProperty = BindableProperty.Create("isMine", typeof(bool), typeof(MessageViewCell), true, BindingMode.OneWay);

        public static readonly BindableProperty isRedMessageProperty = BindableProperty.Create("isRedMessage", typeof(bool), typeof(MessageViewCell), true, BindingMode.OneWay);

        /// <summary>
        /// Empty by default, so a cell with no bound search text highlights nothing.
        /// </summary>
        public static readonly BindableProperty searchResultTextProperty = BindableProperty.Create("searchResultText", typeof(string), typeof(MessageViewCell), "", BindingMode.OneWay);

        /// <summary>
        /// Built once in the constructor and used in OnAppearing as message_layout's binding
        /// context.
        /// </summary>
        public ICommand longPressCommand { get; private set; }
        /// <summary>
        /// Set only on this cell instance and never reset by OnAppearing, so a bubble marked for
        /// deletion stays marked until it is long-pressed again.
        /// </summary>
        private bool isPendingDelete;

        public MessageViewCell()
        {
            InitializeComponent();
            // The string argument passed by whoever invokes the command is dropped by
            // onlongPressed.
            longPressCommand = new Command<string>(onlongPressed);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // message_layout gets the command as its context, while stack gets the cell itself, so
            // bindings under stack read the properties declared below.
            message_layout.BindingContext = longPressCommand;
            stack.BindingContext = this;
            // Recolour on every appearance, because isPendingDelete, agentName or the search text
            // may differ from the last time the cell was shown. An empty agentName still shows the
            // label; only null hides it.
            setMessageColor();
            agentNameLbl.IsVisible = agentName != null;
            // The 20-unit margin goes on the side away from the bubble's alignment, so it always
            // keeps a gap from the opposite edge.
            if (isMine)
            {
                this.message_layout.HorizontalOptions = LayoutOptions.End;
                this.message_layout.Margin = new Thickness(20, 0, 0, 0);
            }
            else
            {
                this.message_layout.HorizontalOptions = LayoutOptions.Start;
                this.message_layout.Margin = new Thickness(0, 0, 20, 0);
            }                            
        }

        /// <summary>
        /// A location message takes precedence, so its messageMedia is not fetched even if it is
        /// set.
        /// </summary>
        async void onShortPressed(object sender, EventArgs e)
        {

            if (this.isLocation)
            {
                try
                {
                    // Splits on both ':' and ',' and reads fields counted from the end, so any
                    // prefix before the coordinates is skipped. For "loc:12.5,lng:44.1" the parts
                    // are loc, 12.5, lng, 44.1, giving latitude 12.5 and longitude 44.1. Fewer
                    // than three parts or a non-numeric field throws and ends in the map alert. The
                    // numbers always use a point, whatever the phone's language.
                    string[] locationData = this.messageText.Split(new[] { ':', ',' });
                    var location = new Location(Double.Parse(locationData[locationData.Length - 3], CultureInfo.InvariantCulture), Double.Parse(locationData[locationData.Length - 1], CultureInfo.InvariantCulture));
                    await Map.OpenAsync(location);
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("There was a problem showing map ");
                }               
            }
            else if (!string.IsNullOrEmpty(this.messageMedia) && !activityIndicator.IsRunning)
            {
                activityIndicator.IsRunning = true;
                bool isOk = await MessagesService.Instance.getMediaAsync(this.messageMedia);
                activityIndicator.IsRunning = false;
                if (!isOk)
                {
                    UserDialogs.Instance.Alert("There was a problem loading the file! ");
                }
            }
        }

        void onlongPressed(string val)
        {
            doLongPress();
        }
        /// <summary>
        /// Each call flips the state. The first press gives a light-blue bubble at half opacity;
        /// the second restores the colour chosen by the other rules in setMessageColor. The
        /// messageId is sent on both presses.
        /// </summary>
        void doLongPress()
        {
            isPendingDelete = !isPendingDelete;
            setMessageColor();
            Execute(longActionPressedCommand, this.messageId);
        }

        /// <summary>
        /// Each wrapper below reads and writes its BindableProperty, so code and XAML bindings see
        /// the same value.
        /// </summary>
        public bool isLocation
        {
            get { return (bool)GetValue(isLocationProperty); }
            set { SetValue(isLocationProperty, value); }
        }

        public ICommand longActionPressedCommand
        {
            get { return (ICommand)GetValue(longActionPressedCommandProperty); }
            set { SetValue(longActionPressedCommandProperty, value); }
        }

        public string agentName
        {
            get { return (string)GetValue(agentNameProperty); }
            set { SetValue(agentNameProperty, value); }
        }
        /// <summary>
        /// Used as the shown text, as the search target in setMessageColor and, for location
        /// messages, as the source of the coordinates.
        /// </summary>
        public string messageText
        {
            get
            {
                return (string)GetValue(messageTextProperty);
            }
            set { SetValue(messageTextProperty, value); }
        }

        /// <summary>
        /// Only a non-empty value makes a short press request the file.
        /// </summary>
        public string messageMedia
        {
            get { return (string)GetValue(messageMediaProperty); }
            set { SetValue(messageMediaProperty, value); }
        }

        public string messageId
        {
            get
            {
                return (string)GetValue(messageIdProperty);
            }
            set { SetValue(messageIdProperty, value); }
        }
        public string formattedTime
        {
            get
            {
                return (string)GetValue(formattedTimeProperty);
            }
            set { SetValue(formattedTimeProperty, value); }
        }
        public bool isTemp
        {
            get
            {
                return (bool)GetValue(isTempProperty);
            }
            set { SetValue(isTempProperty, value); }
        }

        public bool isMine
        {
            get
            {
                return (bool)GetValue(isMineProperty);
            }
            set { SetValue(isMineProperty, value); }
        }

        public bool isRedMessage
        {
            get
            {
                return (bool)GetValue(isRedMessageProperty);
            }
            set { SetValue(isRedMessageProperty, value); }
        }

        public string searchResultText
        {
            get
            {
                return (string)GetValue(searchResultTextProperty);
            }
            set { SetValue(searchResultTextProperty, value); }
        }

        /// <summary>
        /// A null command is ignored. CanExecute is asked with null rather than val, so a command
        /// whose CanExecute checks its parameter sees null here.
        /// </summary>
        public static void Execute(ICommand command, object val)
        {
            if (command == null)
                return;
            if (command.CanExecute(null))
                command.Execute(val);
        }

        /// <summary>
        /// Rules are checked in a fixed order: pending delete, then search match, then agent
        /// message, then own or other. A match is a case-insensitive substring test: a search for
        /// "HeLLo" turns "say hello there" yellow. A null or empty search never matches.
        /// </summary>
        void setMessageColor()
        {
            if (isPendingDelete)
            {
                message_layout.BackgroundColor = Color.LightBlue;
                message_layout.Opacity = .5;
            }
            else if (searchResultText != null && searchResultText.Length > 0 && messageText != null && messageText.ToLower().IndexOf(searchResultText.ToLower()) > -1)
            {
                message_layout.BackgroundColor = Color.Yellow;
                message_layout.Opacity = 1;
            }
            else if (agentName != null)
            {
                message_layout.BackgroundColor = Color.FromHex("#bfd3f5");
                message_layout.Opacity = 1;
            }
            else
            {
                // Without an agent name, the colour depends only on isMine: green for own
                // messages, grey for others.
                message_layout.BackgroundColor = (this.isMine) ? Color.FromHex("#defae0") : Color.FromHex("#ede6e6");
                message_layout.Opacity = 1;
            }
        }



        /// <summary>
        /// Only a change to searchResultText recolours the bubble here; changes to other properties
        /// appear at the next OnAppearing or long press.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "searchResultText")
            {
                setMessageColor();
            }
        }
    }
}
