/*
 * Shows the speed dials as a grid page, lets the user drag a dial to another cell, opens dials on
 * tap and opens the editor to add or change them. The constructor splits the display into cell
 * boundaries that `getColNumber` and `getRowNumber` use to turn drag coordinates into a cell
 * index. `populateGrid` rebuilds the grid, placing background cells first and dial views on top;
 * drag callbacks highlight the target cell and then move or swap positions in `SpeedDials` before
 * calling `uploadGrid`. While the page is visible it registers itself as the service's listener,
 * so list and status changes from the service rebuild or update the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinphoneXamarin.Entities;
using LinphoneXamarin.EsfUtil;
using LinphoneXamarin.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LinphoneXamarin.components.userControllers;

namespace LinphoneXamarin.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class speedDialPage : ContentPage, SpeedDialListener
    {

        /// <summary>
        /// Drag data from a dial view: `coords[0]` is x and `coords[1]` is y, compared against the
        /// `cols` and `rows` boundaries, and `position` is the cell the drag started from.
        /// </summary>
        public struct DragObj {
            public DragObj(float[] coords, int position)
            {
                this.position = position;
                this.coords = coords;
            }

            public float[] coords;
            public int position;
        }

        /// <summary>
        /// Upper-edge boundaries of each row and column, not counts; the array lengths give the
        /// grid's dimensions.
        /// </summary>
        double[] rows;
        double[] cols;
        int cellWidth;
        int cellHeight;
        /// <summary>
        /// Index of the background cell currently highlighted during a drag. It starts at 0 and is
        /// reset to the theme background before a new cell is highlighted.
        /// </summary>
        int overlaycellPos;
        DialSpeedService dialSpeedService;
        UrlActionsComponent urlActionsComponent;

        public speedDialPage()
        {
            InitializeComponent();

            BindingContext = this;
            this.dialSpeedService = DialSpeedService.Instance;
            this.rows = new double[this.dialSpeedService.SPEED_DIALS_ROWS];
            // Both arrays are sized from `SPEED_DIALS_ROWS`, so the grid is square here.
            this.cols = new double[this.dialSpeedService.SPEED_DIALS_ROWS];
            this.SpeedDials = DialSpeedService.Instance.SpeedDials;
            this.urlActionsComponent = new UrlActionsComponent();
            this.urlActionsComponent.ActionsComponentTappedCommand = new Command<UrlAction>(this.onUrlActionSelected);        
            
            // Integer division of the display size by the cell count, e.g. 1080 wide with 3
            // columns gives `cellWidth` 360.
            cellWidth = CrossCurrentActivity.Current.Activity.WindowManager.DefaultDisplay.Width / cols.Length;
            cellHeight = CrossCurrentActivity.Current.Activity.WindowManager.DefaultDisplay.Height / rows.Length;
            for (int i = 0; i < cols.Length; i++)
            {
                // Boundaries grow cumulatively: with `cellWidth` 360 the column edges are 324, 648
                // and 972, so x = 500 falls in column 1.
                cols[i] = (i + 1) * cellWidth * 0.9;
                rows[i] = (i + 1) * cellHeight * 0.75;
                addLog("col: " + cols[i].ToString() + ",row: " + rows[i].ToString());
            }

            this.abslayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Background `BoxView` cells are not `speedDialView`, so `as` gives null there
                    // and the resulting exception is caught. Only dial views leave edit mode.
                    foreach (View childView in this.speedDialGrid.Children)
                    {
                        try
                        {
                            var item = childView as speedDialView;
                            item.Edit = false;
                        }
                        catch (Exception exc)
                        {
                        }
                    }
                })
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The list is re-read on every appearance, so edits made on the editor page show up
            // when navigating back.
            SpeedDials = this.dialSpeedService.SpeedDials;
            populateGrid();
            // The listener is registered only while the page is visible and cleared in
            // `OnDisappearing`, so service callbacks do not rebuild a hidden page.
            this.dialSpeedService.speedDialPageListener = this;
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.dialSpeedService.speedDialPageListener = null;
        }


        private void populateGrid() {

            addLog("populateGrid()");

            this.speedDialGrid.Children.Clear();

            // With no dials, no background cells are created and only the add prompt is shown.
            if (SpeedDials.Count == 0)
            {
                this.addActionsContainer.IsVisible = true;
                return;
            }

            this.addActionsContainer.IsVisible = false;

            // Background cells are added first, in row-major order, so `Children[i]` is the cell
            // at column `i % cols.Length` and row `i / cols.Length`. `onDragInProgress` and
            // `onDragEnd` index `Children` by position and rely on this order.
            for (int i = 0, row = 0, length = rows.Length * cols.Length; i < length; i++)
            {
                if (i != 0 && i % cols.Length == 0)
                {
                    row++;
                }
                var cell = new BoxView()
                {
                };

                if (Application.Current.RequestedTheme == OSAppTheme.Dark)
                {
                    cell.BackgroundColor = Color.FromHex("#27262c");
                }
                else
                {
                    cell.BackgroundColor = Color.White;
                }

                if(row == 0)
                {
                    // Only the first row gets a 15-unit bottom margin.
                    cell.Margin = new Thickness(0, 0, 0, 15);
                }

                this.speedDialGrid.Children.Add(cell, i % cols.Length, row);
            }

            foreach (SpeedDial sp in SpeedDials)
            {
                speedDialView sdv = new speedDialView(sp.position, sp.Type, sp.Status, sp.Label, false, new Command<DragObj>(this.onDragEnd), new Command<int>(this.onShortPressed), new Command<int>(this.onEditPressed), new Command<DragObj>(this.onDragInProgress));
                sdv.VerticalOptions = LayoutOptions.FillAndExpand;
                // A dial at position 5 in a 3x3 grid goes to column 5 % 3 = 2 and row floor(5 / 3)
                // = 1. It sits above the background cell at the same index.
                this.speedDialGrid.Children.Add(sdv, sp.position % cols.Length, (int)Math.Floor((double)sp.position / (double)rows.Length));
            }
        }


        int getColNumber(double x)
        {
            for(int i = 0; i < cols.Length; i++)
            {
                if(cols[i] > x)
                {
                    return i;
                }
            }
            // -2 marks a coordinate beyond the last boundary; the callers treat any negative
            // result as outside the grid.
            return -2;
        }

        int getRowNumber(double y)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                if (rows[i] > y)
                {
                    return i;
                }
            }
            return -2;
        }


        void onDragEnd(DragObj dragObj)
        {
            addLog("onLongPressed");
            int col = getColNumber(dragObj.coords[0]);
            int row = getRowNumber(dragObj.coords[1]);
            // Row-major index, e.g. column 1 and row 2 in a 3-row grid give 1 + 2 * 3 = 7. If
            // either lookup fails the result is -1.
            int pos = (col < 0 || row < 0) ? -1 : col + (row * rows.Length);
            if(pos > -1)
            {
                SpeedDial droppedOnSp = null;
                SpeedDial draggedSp = null;
                // draggedSp is the dial being dragged, found by its start position. droppedOnSp is
                // whichever dial already occupies the drop cell, if any.
                foreach (SpeedDial sp in SpeedDials)
                {
                    if (sp.position == dragObj.position)
                    {
                        draggedSp = sp;
                    }
                    if (sp.position.Equals(pos))
                    {
                        droppedOnSp = sp;
                    }
                }
                if (draggedSp != null)
                {
                    
                    if (droppedOnSp != null)
                    {
                        // Dropped back on its own cell: only the highlight is cleared and nothing
                        // is uploaded.
                        if (draggedSp.Equals(droppedOnSp))
                        {
                            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
                            {
                                this.speedDialGrid.Children[overlaycellPos].BackgroundColor = Color.FromHex("#27262c");
                            }
                            else
                            {
                                this.speedDialGrid.Children[overlaycellPos].BackgroundColor = Color.White;
                            }
                            return;
                        }
                        // Occupied target: the two dials swap positions, so no cell ever holds two
                        // dials.
                        droppedOnSp.position = draggedSp.position;
                        draggedSp.position = pos;
                        this.dialSpeedService.uploadGrid();
                        return;
                    }
                    draggedSp.position = pos;
                    this.dialSpeedService.uploadGrid();

                }
            }
            else
            {
                // Dropped outside the grid: only the highlight is cleared.
                this.speedDialGrid.Children[overlaycellPos].BackgroundColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.FromHex("#27262c") : Color.White;
            }
        }

        private void onShortPressed(int pos)
        {
            addLog("onShortPressed: " + pos);
            SpeedDial sp = SpeedDials.Find(i => i.position == pos);
            if (sp != null)
            {
                if (sp.Type == SpeedDialType.Url)
                {
                    // URL dials do not act directly. The handler is given `urlActionTapped` and
                    // the dial, so the action popup is shown through the collaboration link
                    // request.
                    FenlerenInfoService.Instance.getPersonalCollabLink(new CollaborationHandler(new Command<SpeedDial>(urlActionTapped), sp));
                }
                else
                {
                    sp.onSpeedActionPressed();
                }
            }
        }

        private void onEditPressed(int pos)
        {
            addLog("onEditSpeedDialClicked: " + pos.ToString());
            onEditSpeedDialClicked(pos);
        }

        private void onDragInProgress(DragObj dragObj)
        {
            try
            {
                int col = getColNumber(dragObj.coords[0]);
                int row = getRowNumber(dragObj.coords[1]);
                // Same cell mapping as `onDragEnd`. Coordinates outside the grid leave the current
                // highlight unchanged.
                int pos = (col < 0 || row < 0) ? -1 : col + (row * rows.Length);
                if (pos > -1)
                {

                    if (Application.Current.RequestedTheme == OSAppTheme.Dark)
                    {
                        this.speedDialGrid.Children[overlaycellPos].BackgroundColor = Color.FromHex("#27262c");
                    }
                    else
                    {
                        this.speedDialGrid.Children[overlaycellPos].BackgroundColor = Color.White;
                    }

                    // Indexing works only because background cells occupy the first `Children`
                    // slots. An empty grid makes this throw, and the error is only logged.
                    this.speedDialGrid.Children[pos].BackgroundColor = Color.FromHex("#F3E5AB");
                    this.overlaycellPos = pos;
                }
            }
            catch (Exception ex)
            {
                addLog(ex.ToString());
            }
        }

        public void onlayoutTapped(object sender, EventArgs e)
        {
            this.abslayout.Children.Remove(urlActionsComponent);
        }

        void urlActionTapped(SpeedDial speedDial)
        {
            addLog("urlActionTapped");
            // Tapping a URL dial toggles the popup: a second tap closes it instead of moving it.
            if(this.abslayout.Children.Contains(urlActionsComponent))
            {
                this.abslayout.Children.Remove(urlActionsComponent);
                return;
            }

            var dss = DialSpeedService.Instance;
            // Proportional position of the cell's far corner. For position 4 with 3 columns and 3
            // rows: col = 2, x = 2/3; the integer division gives row 1 + 1 = 2, y = 2/3. The popup
            // is then placed at about (0.567, 0.567).
            int col = (speedDial.position % dss.SPEED_DIALS_COLUMS) + 1;
            var x = Convert.ToDouble(col) / dss.SPEED_DIALS_COLUMS;
            int row = (int)Math.Floor(Convert.ToDouble(speedDial.position / dss.SPEED_DIALS_ROWS)) + 1;
            var y = Convert.ToDouble(row) / dss.SPEED_DIALS_ROWS;
            addLog(String.Format("position: {0}",speedDial.position));
            addLog(String.Format("urlActionTapped col: {0}, row: {1}", col, row));
            addLog(String.Format("urlActionTapped x: {0}, y: {1}", x, y));
            this.urlActionsComponent.urlSpeedDial = speedDial;
            AbsoluteLayout.SetLayoutBounds(this.urlActionsComponent, new Rectangle(x - 0.1, y - 0.1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(this.urlActionsComponent, AbsoluteLayoutFlags.PositionProportional);
            this.abslayout.Children.Add(this.urlActionsComponent);
        }

        public void onAddSpeedDialClicked(object sender, EventArgs e)
        {
            // A null dial opens the editor for a new entry.
            var newEditorPage = new speedDialEditorPage(null);
            Navigation.PushAsync(newEditorPage,false);
        }

        public void onEditSpeedDialClicked(int pos)
        {
            // Opens the editor for the first dial at `pos`; if none matches, nothing happens.
            foreach(SpeedDial sp in SpeedDials)
            {
                if(sp.position == pos)
                {
                    var newEditorPage = new speedDialEditorPage(sp);
                    Navigation.PushAsync(newEditorPage, false);
                    break;
                }
            }

        }

        private void onUrlActionSelected(UrlAction urlAction)
        {
            addLog("onUrlActionSelected");
            this.abslayout.Children.Remove(urlActionsComponent);
        }

        private void addLog(String s)
        {
            // Each message goes both to the console with a fixed prefix and to the debug file
            // tagged with this page's name.
            Console.WriteLine("dbg01: "+s);
            Util.MyFileSystem.Instance.writeDebug(s,"speedDialPage");
        }

        /// <summary>
        /// A full list change replaces the list and rebuilds every view.
        /// </summary>
        public void onSpeedDialChanged(List<SpeedDial> speedDials)
        {
            addLog("onSpeedDialChanged");
            this.SpeedDials = speedDials;
            this.populateGrid();
        }

        /// <summary>
        /// Status changes update matching dial views in place, without a rebuild. Dials with no
        /// view at that position are ignored.
        /// </summary>
        public void onSpeedDialStatusChanged(List<SpeedDial> speedDials)
        {
            addLog("onSpeedDialStatusChanged");
            try
            {
                foreach (SpeedDial sp in speedDials)
                {
                    foreach(View childView in this.speedDialGrid.Children)
                    {
                        if(childView is speedDialView && ((speedDialView)childView).position == sp.position)
                        {
                            ((speedDialView)childView).Status = sp.Status;
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                addLog(exc.ToString());
            }
        }


        public List<SpeedDial> SpeedDials
        {
            get;
            set;
        }

        public void onActionComponentVisibilityChanged(bool isVisible)
        {
        }
    }
}
