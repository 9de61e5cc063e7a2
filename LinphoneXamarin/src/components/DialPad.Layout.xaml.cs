/*
 * Builds the dial pad page in code: a gradient header showing the dialed number, a call list, a
 * contact search set to call, a four-row keypad with letter labels, and a bar of call buttons.
 * Controls are kept in static fields so static members such as Show can toggle them without a page
 * instance, and each InitializeComponent call replaces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using LinphoneXamarin.Entities;
using LinphoneXamarin.components.userControllers;

namespace LinphoneXamarin.components {
    public partial class DialPad : ContentPage {

        /// <summary>
        /// Root of the page content; Show makes it visible again.
        /// </summary>
        public static StackLayout stack_layout;
        static Entry inumber;
        static Label number;
        static Button clearBtn;
        static CallListView _CallListView;
        static MySearch search;
        static Grid controlGrid;
        static Button zeroBtn;

        /// <summary>
        /// Starts hidden, so it only appears once other handlers reveal it.
        /// </summary>
        static Button dialPadBtn;

        /// <summary>
        /// The header's display slot is an OnPlatform value, so UWP gets the editable Entry while
        /// iOS and Android get the read-only Label.
        /// </summary>
        void InitializeComponent() {
            var plainButton = new Style(typeof(Button));
            plainButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            plainButton.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.White });
            plainButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
            plainButton.Setters.Add(new Setter { Property = Button.BorderRadiusProperty, Value = 5 });
            plainButton.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Button)) });
            plainButton.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(5) });

            var fenlerenButton = new Style(typeof(Button));
            fenlerenButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            fenlerenButton.Setters.Add(new Setter { Property = Button.BorderRadiusProperty, Value = 25 });
            fenlerenButton.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Button)) });

            Resources = new ResourceDictionary {
                { "plainButton", plainButton },
                { "FenlerenButton", fenlerenButton }
            };

            stack_layout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // header with the dialed number
            var header = new AbsoluteLayout {
                HeightRequest = 180,
                Background = BlueGradient()
            };

            inumber = new Entry {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry)),
                TextColor = Color.White
            };
            inumber.TextChanged += onDialEntryClicked;
            inumber.Completed += OnEnterPressed;
            AbsoluteLayout.SetLayoutBounds(inumber, new Rectangle(0.01, 0.99, 1, 1));
            AbsoluteLayout.SetLayoutFlags(inumber, AbsoluteLayoutFlags.All);

            number = new Label {
                Margin = new Thickness(5),
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            AbsoluteLayout.SetLayoutBounds(number, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(number, AbsoluteLayoutFlags.All);

            var display = new OnPlatform<View>();
            display.Platforms.Add(new On { Platform = new List<string> { Device.UWP }, Value = inumber });
            display.Platforms.Add(new On { Platform = new List<string> { Device.iOS, Device.Android }, Value = number });
            header.Children.Add(display);

            clearBtn = new Button {
                Text = "\uF55A",
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                FontFamily = IconFont()
            };
            clearBtn.Clicked += clear;
            AbsoluteLayout.SetLayoutBounds(clearBtn, new Rectangle(0.99, 0.9, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(clearBtn, AbsoluteLayoutFlags.PositionProportional);
            clearBtn.SetBinding(LongPressedEffect.CommandProperty, new Binding("."));
            clearBtn.Effects.Add(new userControllers.LongPressedEffect());
            header.Children.Add(clearBtn);

            var backBtn = new Button {
                Margin = new Thickness(-2),
                Text = "\uF053",
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                FontFamily = IconFont()
            };
            backBtn.Clicked += onBackClicked;
            backBtn.Effects.Add(new userControllers.LongPressedEffect());
            header.Children.Add(backBtn);

            stack_layout.Children.Add(header);

            _CallListView = new CallListView {
                HorizontalOptions = LayoutOptions.End
            };
            stack_layout.Children.Add(_CallListView);

            search = new MySearch {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            search.SetValue(MySearch.actionTypeProperty, ContactCellAction.Call);
            stack_layout.Children.Add(search);

            // keypad and call buttons
            var bottom = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            controlGrid = new Grid {
                BackgroundColor = Color.FromHex("#EEEEEE"),
                RowSpacing = 1,
                ColumnSpacing = 1
            };
            for (int row = 0; row < 4; row++)
                controlGrid.RowDefinitions.Add(new RowDefinition { Height = 55 });

            controlGrid.Children.Add(DialButton("1", 0, 0, plainButton));
            controlGrid.Children.Add(DialButton("2", 0, 1, plainButton));
            controlGrid.Children.Add(DialButton("3", 0, 2, plainButton));
            controlGrid.Children.Add(DialButton("4", 1, 0, plainButton));
            controlGrid.Children.Add(DialButton("5", 1, 1, plainButton));
            controlGrid.Children.Add(DialButton("6", 1, 2, plainButton));
            controlGrid.Children.Add(DialButton("7", 2, 0, plainButton));
            controlGrid.Children.Add(DialButton("8", 2, 1, plainButton));
            controlGrid.Children.Add(DialButton("9", 2, 2, plainButton));
            controlGrid.Children.Add(DialButton("*", 3, 0, plainButton));

            zeroBtn = DialButton("0", 3, 1, plainButton);
            zeroBtn.SetBinding(LongPressedEffect.CommandProperty, new Binding("."));
            zeroBtn.Effects.Add(new userControllers.LongPressedEffect());
            controlGrid.Children.Add(zeroBtn);

            controlGrid.Children.Add(DialButton("#", 3, 2, plainButton));

            controlGrid.Children.Add(LettersLabel("ABC", 0, 1, 2));
            controlGrid.Children.Add(LettersLabel("DEF", 0, 2, 3));
            controlGrid.Children.Add(LettersLabel("GHI", 1, 0, 4));
            controlGrid.Children.Add(LettersLabel("JKL", 1, 1, 5));
            controlGrid.Children.Add(LettersLabel("MNO", 1, 2, 6));
            controlGrid.Children.Add(LettersLabel("PQRS", 2, 0, 7));
            controlGrid.Children.Add(LettersLabel("TUV", 2, 1, 8));
            controlGrid.Children.Add(LettersLabel("WXYZ", 2, 2, 9));
            controlGrid.Children.Add(LettersLabel("+", 3, 1, 0));

            bottom.Children.Add(controlGrid);

            var callBar = new AbsoluteLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var videoBtn = new Button {
                WidthRequest = 50,
                HeightRequest = 50,
                CornerRadius = 25,
                Text = "\uF03D",
                Style = fenlerenButton,
                Margin = new Thickness(5),
                FontFamily = IconFont(),
                Background = BlueGradient()
            };
            videoBtn.Clicked += OnVideoCallClicked;
            AbsoluteLayout.SetLayoutBounds(videoBtn, new Rectangle(0.1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(videoBtn, AbsoluteLayoutFlags.PositionProportional);
            callBar.Children.Add(videoBtn);

            var callBtn = new Button {
                Text = "\uF095",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 150,
                Style = fenlerenButton,
                Margin = new Thickness(5),
                FontFamily = IconFont(),
                Background = BlueGradient()
            };
            callBtn.Clicked += OnCallClicked;
            AbsoluteLayout.SetLayoutBounds(callBtn, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(callBtn, AbsoluteLayoutFlags.PositionProportional);
            callBar.Children.Add(callBtn);

            dialPadBtn = new Button {
                IsVisible = false,
                Text = "\uF1E4",
                HeightRequest = 70,
                WidthRequest = 70,
                BorderColor = Color.Transparent,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                Margin = new Thickness(2),
                FontFamily = IconFont(),
                Background = BlueGradient()
            };
            dialPadBtn.SetValue(Button.BorderRadiusProperty, 35);
            dialPadBtn.Clicked += onDialPadBtn;
            AbsoluteLayout.SetLayoutBounds(dialPadBtn, new Rectangle(0.99, 0.95, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(dialPadBtn, AbsoluteLayoutFlags.PositionProportional);
            dialPadBtn.Effects.Add(new userControllers.LongPressedEffect());
            callBar.Children.Add(dialPadBtn);

            bottom.Children.Add(callBar);
            stack_layout.Children.Add(bottom);

            Content = stack_layout;
        }

        /// <summary>
        /// Every key shares one click handler; for example "5" lands at row 1, column 1.
        /// </summary>
        Button DialButton(string text, int row, int column, Style style) {
            var button = new Button {
                FontAttributes = FontAttributes.Bold,
                Text = text,
                Style = style
            };
            button.Clicked += onDialPadClicked;
            Grid.SetRow(button, row);
            Grid.SetColumn(button, column);
            return button;
        }

        /// <summary>
        /// Shares its digit's grid cell and sits at the bottom of it; tabIndex carries that digit,
        /// so "ABC" gets 2 and "+" gets 0.
        /// </summary>
        Label LettersLabel(string text, int row, int column, int tabIndex) {
            var label = new Label {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TabIndex = tabIndex,
                Text = text
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            var tap = new TapGestureRecognizer();
            tap.Tapped += onLabelClicked;
            label.GestureRecognizers.Add(tap);
            return label;
        }

        static LinearGradientBrush BlueGradient() {
            // A new brush is built on each call because several views use it; EndPoint (0,1) makes
            // the gradient run vertically.
            var brush = new LinearGradientBrush {
                EndPoint = new Point(0, 1)
            };
            brush.GradientStops.Add(new GradientStop { Color = Color.FromHex("#BAE9FF"), Offset = 0.1f });
            brush.GradientStops.Add(new GradientStop { Color = Color.FromHex("#0091D3"), Offset = 1f });
            return brush;
        }

        /// <summary>
        /// On any other platform this returns null, so the icon buttons get no explicit font
        /// family.
        /// </summary>
        static string IconFont() {
            switch (Device.RuntimePlatform) {
                case Device.iOS:
                    return "FontAwesome5FreeSolid";
                case Device.Android:
                    return "fa-solid-900.ttf#Font Awesome 5 Free Regular";
                case Device.UWP:
                    return "Assets/fa-solid-900.ttf#Font Awesome 5 Free Solid";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Static so other screens can reopen the pad without holding this page; it hides the
        /// reopen button again.
        /// </summary>
        public static void Show() {
            dialPadBtn.IsVisible = false;
            stack_layout.IsVisible = true;
        }
    }
}
