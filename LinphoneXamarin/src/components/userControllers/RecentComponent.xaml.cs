/*
 * A Xamarin.Forms view that shows the call history grouped by day. It can switch between all calls
 * and missed calls only, supports pull-to-refresh, and loads older entries in chunks. The entries
 * are read from CallLogService.Instance. Chunk requests go to FenlerenInfoService, which reports
 * back through the CalllogListener callbacks, and those callbacks rebuild the list on the main
 * thread. chunkNumber, isMoreDataEnabled and the loading label are shared between the request path
 * and the callbacks: a request blocks further loads until a list change or a retryable error
 * allows them again.
 */
using System;
using System.Collections.Generic;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LinphoneXamarin.components.userControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecentComponent : ContentView, CalllogListener
    {
        private CallLogService callLogService;
        /// <summary>
        /// Assigned in resetCallLog, either as the service's own list or as a filtered list of
        /// copies when the missed-only mode is on.
        /// </summary>
        private List<MyCallLog> allCallsLog;
        private bool isMissedCall = false;
        bool _isRefreshing = false;
        /// <summary>
        /// Gates both triggers for loading more: the last item scrolling into view and the
        /// load-more button. getCallLogs clears it; onCallLogListChanged and any error other than
        /// NO_DATA set it again.
        /// </summary>
        private bool isMoreDataEnabled = true;
        /// <summary>
        /// Index of the chunk last requested. A refresh resets it to 0, each load-more increments
        /// it, and a retryable error decrements it so the same chunk is asked for again. For
        /// example, after two loads it is 2; a failure drops it to 1, so the next load requests 2
        /// again.
        /// </summary>
        private int chunkNumber = 0;

        public ICommand searchFieldNotEmptyCommand { get; private set; }

        /// <summary>
        /// One day's section of the grouped list, with Title as the section header.
        /// </summary>
        public class RecentGroup : List<MyCallLog>
        {
            public string Title { get; set; }

            public RecentGroup(string title)
            {
                Title = title;
            }

            public static IList<Contact> All { get; private set; }
        }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }

            set
            {
                _isRefreshing = value;
                // Raises the change notification so the bound list's refresh indicator follows the
                // value.
                OnPropertyChanged("IsRefreshing");
            }
        }


        public ICommand RefreshCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsRefreshing = true;
                    getCallLogs(true);
                });
            }
        }

        public ICommand MessageCommand { get; private set; }

        /// <summary>
        /// Runs on the thread that getCallLogs starts. It blocks that thread for five seconds, then
        /// clears the spinner on the main thread, so the indicator stops even if no callback
        /// arrives.
        /// </summary>
        public void refresherGurd()
        {
            System.Threading.Thread.Sleep(5000);
            Device.BeginInvokeOnMainThread(() =>
            {
                IsRefreshing = false;
                addLog("refresherGurd");
            });
        }

        public List<RecentGroup> groupedCallsLog { get; private set; } = new List<RecentGroup>();

        public RecentComponent()
        {
            addLog("RecentComponent()");
            InitializeComponent();

            isMissedCall = false;

            // Registers this view with both services so they can call onCallLogListChanged or
            // onCallLogRequestError.
            FenlerenInfoService.Instance.calllogListener = this;
            ImgService.Instance.calllogListener = this;
            callLogService = CallLogService.Instance;
            searchFieldNotEmptyCommand = new Command<bool>(onSearchFieldChanged);
            BindingContext = this;
            callsLogList.BindingContext = this;

            isMoreDataEnabled = true;
            loadingLbl.IsVisible = false;

            chunkNumber = 0;
            // Fills the list from whatever the service already holds; the work is queued to the
            // main thread.
            onCallLogListChanged();
        }

        ~RecentComponent()
        {
            addLog("~RecentComponent()");
        }

        private void onContactInfoPressed(MyCallLog c)
        {
            Page page = new contactDetail(c.contactUserName, c.callsInfo);
            Navigation.PushAsync(page, false);
        }

        private void switcher_Toggled(object sender, ToggledEventArgs e)
        {
            onCallLogListChanged();
        }

        private void onSearchFieldChanged(bool isEmpty)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                callLogsComponent.IsVisible = isEmpty;
            });
        }

        public void onCallLogListChanged()
        {
            addLog("onCallLogListChanged");
            Device.BeginInvokeOnMainThread(() =>
            {
                loadingLbl.IsVisible = false;
                resetCallLog();
                isMoreDataEnabled = true;
                // The load-more control is hidden only when the unfiltered service list is empty.
                if (allCallsLog.Count == 0)
                {
                    loadMore.IsVisible = false;
                }
                else
                {
                    loadMore.IsVisible = true;
                }
                IsRefreshing = false;
            });
        }

        public void resetCallLog()
        {
            allCallsLog = callLogService.allCallsLog;
            addLog($"resetCallLog, allCallsLog count: {allCallsLog.Count}");
            // The empty-state view depends on the unfiltered list, so a missed-only view with no
            // matches does not show it.
            noRecentContainer.IsVisible = allCallsLog.Count == 0;
            if (isMissedCall)
            {
                // Entries are copied before callsInfo is narrowed to missed calls.
                allCallsLog = allCallsLog.ConvertAll(c => c.copy()).FindAll(c =>
                {
                    var mc = c.callsInfo.FindAll(i => { return i.callDirection == CallDirection.Missed; });
                    if (mc != null && mc.Count > 0)
                    {
                        // This overwrites callsInfo on a copy of the service's log object, so the
                        // service's entry keeps its other calls for the unfiltered list.
                        c.callsInfo = mc;
                        return true;
                    }
                    return false;
                });
            }

            populateGroupedCallsLog();
            // The list gets a new ItemsSource on each reset because populateGroupedCallsLog
            // replaces the whole grouped collection.
            callsLogList.ItemsSource = groupedCallsLog;
        }

        private void populateGroupedCallsLog()
        {
            // There is always at least one group, left untitled when the list is empty or its
            // first entry has no calls.
            groupedCallsLog = new List<RecentGroup>{
                new RecentGroup("")
            };
            // Grouping is by adjacency: a new group starts whenever an entry's first call falls on
            // a different day from the current group. Days A, A, B give two groups, while A, B, A
            // give three. Only the first group can be titled with the "today" resource; later
            // groups always use the short date.
            if (allCallsLog.Count > 0 && allCallsLog[0].callsInfo.Count > 0)
            {
                TimeHelper timeHelper = TimeHelper.Instance;
                DateTime currentGroup = timeHelper.FromUnixTime(allCallsLog[0].callsInfo[0].time);
                groupedCallsLog[0].Title = timeHelper.isSameDay(currentGroup, DateTime.Now) ? (string)Application.Current.Resources["today"] : getDateTitle(currentGroup);
                for (int i = 0; i < allCallsLog.Count; i++)
                {
                    if (!timeHelper.isSameDay(currentGroup, timeHelper.FromUnixTime(allCallsLog[i].callsInfo[0].time)))
                    {
                        currentGroup = timeHelper.FromUnixTime(allCallsLog[i].callsInfo[0].time);
                        groupedCallsLog.Add(new RecentGroup(getDateTitle(currentGroup)));
                    }
                    groupedCallsLog[groupedCallsLog.Count - 1].Add(allCallsLog[i]);
                }
            }
        }

        public void onRecentSwitch(object sender, EventArgs e)
        {
            // Both buttons are removed and added back in swapped order. switchOn always carries
            // the label of the active mode and switchOff the other mode.
            isMissedCall = !isMissedCall;
            missedCallContainer.Children.Clear();
            if (isMissedCall)
            {
                missedCallContainer.Children.Add(switchOff);
                missedCallContainer.Children.Add(switchOn);
                switchOff.Text = (string)Application.Current.Resources["all"];
                switchOn.Text = (string)Application.Current.Resources["missed"];
            }
            else
            {
                missedCallContainer.Children.Add(switchOn);
                missedCallContainer.Children.Add(switchOff);
                switchOff.Text = (string)Application.Current.Resources["missed"];
                switchOn.Text = (string)Application.Current.Resources["all"];
            }
            onCallLogListChanged();
        }

        private string getDateTitle(DateTime date)
        {
            return date.ToShortDateString();
        }

        private void itemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (isMoreDataEnabled)
            {
                MyCallLog callLog = e.Item as MyCallLog;
                // Loading starts when the item that appears has the same id as the last entry of
                // allCallsLog.
                if (callLog != null && callLog.id != null && allCallsLog.Count > 0 && callLog.id.Equals(allCallsLog[allCallsLog.Count - 1].id))
                {
                    System.Console.WriteLine("dana458: last item");
                    getCallLogs(false);
                }
            }
        }

        private void getCallLogs(bool isRefresh)
        {
            if (isRefresh)
            {
                IsRefreshing = true;
                chunkNumber = 0;
            }
            else
            {
                // Moves on to the next chunk. It is rolled back in onCallLogRequestError if the
                // request fails.
                chunkNumber++;
            }
            loadingLbl.Text = "  " + (string)Application.Current.Resources["loading"] + "  ";
            loadingLbl.IsVisible = true;
            FenlerenInfoService.Instance.getCallLogs(chunkNumber, false);
            // Blocks further loads until a callback arrives, so repeated appearances of the last
            // item do not send duplicate requests.
            isMoreDataEnabled = false;
            loadMore.IsVisible = false;
            // A new thread is started for every request, each one clearing the spinner after its
            // own delay.
            new System.Threading.Thread(this.refresherGurd).Start();
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "Recent");
            System.Console.WriteLine("dana5226: " + message);
        }

        private void onItemTapped(object sender, ItemTappedEventArgs e)
        {
            onContactInfoPressed(e.Item as MyCallLog);
        }


        private void onLoadMoreBtn(object sender, EventArgs e)
        {
            if (isMoreDataEnabled)
            {
                getCallLogs(false);
            }
        }

        public void onCallLogRequestError(InfoErr err)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsRefreshing = false;
                loadingLbl.Text = MyEnumHelper.Instance.getInfoErrAsString(err);

                // NO_DATA ends paging. Any other error leaves paging enabled and steps chunkNumber
                // back, though never below 0.
                if (err == InfoErr.NO_DATA)
                {
                    isMoreDataEnabled = false;
                    loadMore.IsVisible = false;
                }
                else
                {
                    isMoreDataEnabled = true;
                    loadMore.IsVisible = true;
                    if (chunkNumber > 0)
                    {
                        chunkNumber--;
                    }
                }

                // The error text stays visible for 1.5 seconds. Returning false makes the timer
                // fire only once.
                Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
                {
                    loadingLbl.IsVisible = false;
                    System.Console.WriteLine("dana929: busyLbl");
                    return false;
                });
            });
        }
    }
}
