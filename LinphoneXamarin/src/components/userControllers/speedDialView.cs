using System.Windows.Input;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Xamarin.Forms;

namespace LinphoneXamarin.components.userControllers
{
    /// <summary>
    /// One speed dial as a tile: its label (and, in the grid, its type), coloured by the PBX's
    /// feature-button status. A tap runs shortPress(position). Unless DragMode is None, a long press
    /// or the start of a drag (a pan) puts the tile in edit mode, which shows its edit button
    /// (edit(position)); moving reports the touch point to dragInProgress and letting go reports it
    /// to dragEnd, as a speedDialPage.DragObj with the screen point and the start position.
    /// </summary>
    public class speedDialView : ContentView
    {
        readonly Frame frame;
        readonly Button editBtn;
        readonly Label statusLbl;
        readonly ICommand dragEnd;
        readonly ICommand dragInProgress;
        FeatureButtonStatus status;
        float[] dragPoint;

        public speedDialView(int position, SpeedDialType type, FeatureButtonStatus status, string label, bool isRow,
            ICommand dragEnd, ICommand shortPress, ICommand edit, ICommand dragInProgress)
        {
            this.position = position;
            this.dragEnd = dragEnd;
            this.dragInProgress = dragInProgress;
            var textColumn = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center };
            textColumn.Children.Add(new Label { Text = label, FontSize = isRow ? 12 : 16, HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation });
            if (!isRow)
            {
                textColumn.Children.Add(new Label { Text = (string)new SpeedDialTextConverter().Convert(type, null, null, null), FontSize = 10, TextColor = Color.Gray, HorizontalTextAlignment = TextAlignment.Center });
            }
            statusLbl = new Label { FontSize = 10, HorizontalTextAlignment = TextAlignment.Center };
            textColumn.Children.Add(statusLbl);
            editBtn = new Button { Text = "Edit", IsVisible = false, FontSize = 10, Padding = 0, HeightRequest = 28, Command = edit, CommandParameter = position };
            textColumn.Children.Add(editBtn);
            frame = new Frame { Content = textColumn, Padding = 4, Margin = 3, CornerRadius = 10, HasShadow = false };
            frame.GestureRecognizers.Add(new TapGestureRecognizer { Command = shortPress, CommandParameter = position });
            frame.Effects.Add(new LongPressedEffect());
            LongPressedEffect.SetCommand(frame, new Command(() => Edit = DragMode != DragMode.None));
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += onPanUpdated;
            frame.GestureRecognizers.Add(pan);
            Content = frame;
            Status = status;
        }

        public int position { get; }

        public DragMode DragMode { get; set; } = DragMode.LongPress;

        public bool Edit
        {
            get => editBtn.IsVisible;
            set => editBtn.IsVisible = value;
        }

        /// <summary>
        /// Idle is green with a white border, busy and flashing states red, incoming orange,
        /// conferences blue; None and Inactive keep the plain tile. The status is also written
        /// under the label (not for None).
        /// </summary>
        public FeatureButtonStatus Status
        {
            get => status;
            set
            {
                status = value;
                statusLbl.Text = value.ToString();
                statusLbl.IsVisible = value != FeatureButtonStatus.None;
                frame.BorderColor = (Color)new FeatureButtonStatusBorderColorConverter().Convert(value, typeof(Color), null, null);
                switch (value)
                {
                    case FeatureButtonStatus.Idle: frame.BackgroundColor = Color.FromHex("#4CAF50"); break;
                    case FeatureButtonStatus.Busy:
                    case FeatureButtonStatus.FlashRed: frame.BackgroundColor = Color.FromHex("#E53935"); break;
                    case FeatureButtonStatus.IncomingA:
                    case FeatureButtonStatus.IncomingB: frame.BackgroundColor = Color.FromHex("#FB8C00"); break;
                    case FeatureButtonStatus.ConferenceA:
                    case FeatureButtonStatus.ConferenceB: frame.BackgroundColor = Color.FromHex("#1E88E5"); break;
                    default: frame.BackgroundColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.FromHex("#3a3940") : Color.FromHex("#E8F4FA"); break;
                }
            }
        }

        /// <summary>
        /// The pan's totals are from the tile's own place on the screen, so the touch point is that
        /// place plus the totals.
        /// </summary>
        void onPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (DragMode == DragMode.None)
            {
                return;
            }
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    Edit = true;
                    dragPoint = null;
                    break;
                case GestureStatus.Running:
                    double x = e.TotalX, y = e.TotalY;
                    for (VisualElement v = (VisualElement)sender; v != null; v = v.Parent as VisualElement)
                    {
                        x += v.X;
                        y += v.Y;
                    }
                    dragPoint = new float[] { (float)x, (float)y };
                    execute(dragInProgress);
                    break;
                case GestureStatus.Completed:
                    if (dragPoint != null)
                    {
                        execute(dragEnd);
                    }
                    break;
            }
        }

        void execute(ICommand command)
        {
            var dragObj = new speedDialPage.DragObj(dragPoint, position);
            if (command != null && command.CanExecute(dragObj))
            {
                command.Execute(dragObj);
            }
        }
    }
}
