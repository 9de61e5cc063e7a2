using System;
using System.Collections.Generic;
using System.Linq;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Newtonsoft.Json.Linq;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// Keeps the user's speed-dial grid (SPEED_DIALS_ROWS x SPEED_DIALS_COLUMS cells, a dial's
    /// position is its row-major cell index). The grid is saved in the app's files and on the PBX,
    /// downloaded after every login, and its feature-button statuses follow the PBX's
    /// FEATUREBUTTONS events. speedDialComponentListener is the main screen's row,
    /// speedDialPageListener the grid page while it is shown.
    /// </summary>
    public sealed class DialSpeedService
    {
        private static DialSpeedService instance = null;
        private static readonly object padlock = new object();

        public readonly int SPEED_DIALS_ROWS = 4;
        public readonly int SPEED_DIALS_COLUMS = 4;

        public List<SpeedDial> SpeedDials;
        public List<string> scheduleList = new List<string>();
        public SpeedDialListener speedDialComponentListener;
        public SpeedDialListener speedDialPageListener;

        private DialSpeedService()
        {
            SpeedDials = MyFileSystem.Instance.loadSpeedials() ?? new List<SpeedDial>();
        }

        public static DialSpeedService Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new DialSpeedService();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The first free cell, or -1 when every cell holds a dial.
        /// </summary>
        public int getSpeedDialDefaultPosition()
        {
            for (int i = 0; i < SPEED_DIALS_ROWS * SPEED_DIALS_COLUMS; i++)
            {
                if (!SpeedDials.Any(sp => sp.position == i))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Puts the dial in its cell, replacing the dial that was there.
        /// </summary>
        public void setSpeedDial(SpeedDial speedDial)
        {
            SpeedDials.RemoveAll(sp => sp.position == speedDial.position);
            SpeedDials.Add(speedDial);
        }

        public void removeSpeedDial(SpeedDial speedDial)
        {
            SpeedDials.Remove(speedDial);
        }

        /// <summary>
        /// Saves the grid, shows it on both listeners and sends it to the PBX.
        /// </summary>
        public void uploadGrid()
        {
            MyFileSystem.Instance.saveSpeedials(SpeedDials);
            notifyChanged();
            JObject fields = new JObject { ["speedDials"] = JArray.FromObject(SpeedDials) };
            FenlerenInfoService.Instance.sendInfoRequest("uploadSpeedDials", fields, response =>
                addLog("uploadGrid: " + ((string)response["err"] ?? "ok")));
        }

        /// <summary>
        /// Info-process step after login: the grid, then the schedule list, then the next step.
        /// A failed download keeps the saved grid.
        /// </summary>
        internal void downloadGrid()
        {
            var info = FenlerenInfoService.Instance;
            info.sendInfoRequest("getSpeedDials", new JObject(), response =>
            {
                if (response["speedDials"] is JArray grid)
                {
                    SpeedDials = grid.ToObject<List<SpeedDial>>();
                    MyFileSystem.Instance.saveSpeedials(SpeedDials);
                    notifyChanged();
                }
                addLog("downloadGrid: " + SpeedDials.Count);
                info.sendInfoRequest("getScheduleList", new JObject(), schedules =>
                {
                    scheduleList = schedules["schedules"]?.ToObject<List<string>>() ?? scheduleList;
                    info.continueInfoProcess(true);
                });
            });
        }

        /// <summary>
        /// A FEATUREBUTTONS event: {"buttons":[{"position":0,"status":"Busy"}, ...]}. The dials at
        /// those positions take the new status and the listeners recolour them.
        /// </summary>
        internal void onFeatureButtons(JObject body)
        {
            List<SpeedDial> changed = new List<SpeedDial>();
            foreach (JToken button in (JArray)body["buttons"])
            {
                SpeedDial sp = SpeedDials.Find(i => i.position == (int)button["position"]);
                if (sp != null)
                {
                    sp.Status = (FeatureButtonStatus)Enum.Parse(typeof(FeatureButtonStatus), (string)button["status"]);
                    changed.Add(sp);
                }
            }
            MyFileSystem.Instance.saveSpeedials(SpeedDials);
            speedDialComponentListener?.onSpeedDialStatusChanged(changed);
            speedDialPageListener?.onSpeedDialStatusChanged(changed);
        }

        /// <summary>
        /// The list is kept in position order, so the views are made in the grid's order.
        /// </summary>
        private void notifyChanged()
        {
            SpeedDials.Sort((a, b) => a.position.CompareTo(b.position));
            speedDialComponentListener?.onSpeedDialChanged(SpeedDials);
            speedDialPageListener?.onSpeedDialChanged(SpeedDials);
        }

        private void addLog(string s)
        {
            MyFileSystem.Instance.writeDebug(s, "DialSpeedService");
        }
    }
}
