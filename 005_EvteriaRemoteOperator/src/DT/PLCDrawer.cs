/*
 * Runs the remote display from a single, lazily created instance. It builds a presenter from the
 * shared PLC in ConnectData and, in a background task, redraws it into the Delegator's building
 * list and then swaps the lists. Run needs a PLC to be set, because getPresenter throws otherwise.
 * Stop only clears the loop flag, and the next Run waits for the old task to finish before it
 * starts a new one. The loop paces itself by ConnectData.RefreshTime and reports each pass's
 * outcome through ConnectData.ConnectionStatus.
 */
using System;
using System.Threading.Tasks;

using Communication;
using Evteria.ComDriver;
using Evteria.RemoteOperator.DT;
using Xamarin.Forms;

namespace Evteria.RemoteOperator.DT {
    public class PLCDrawer {
        private static PLCDrawer _instance;
        /// <summary>
        /// Never returns null: if the field is null, whether initially or after a null was
        /// assigned, a new Delegator is created on the next read.
        /// </summary>
        public Delegator Delegator
        {
            get
            {
                if (_delegator == null)
                {
                    _delegator = new Delegator();
                }
                return _delegator;
            }
            set { _delegator = value; }
        }

        private bool m_NeedToBeStopped = false;
        private bool m_RedrawActive;
        private int m_PreviousKeyID = -1;
        private en_ViewMode m_ViewMode = en_ViewMode.DisplayOnly;
        private int screenRefreshInterval = 100;
        private Presenter m_Presenter;
        private Key m_CurrentKey;
        private RemoteDisplayStopEventArgs rdStopEventArgs;
        private bool isRunBuildingListThread = true;
        private int screenRefreshIntervalCounter;
        private System.Threading.Tasks.Task BuildingListThread;
        private Delegator _delegator;

        public static PLCDrawer Instance {
            get {
                if (_instance == null) {
                    _instance = new PLCDrawer();
                }

                return _instance;
            }
        }

        public en_ViewMode ViewMode {
            get {
                return m_ViewMode;
            }
            set {
                m_ViewMode = value;

                if (m_Presenter != null && m_Presenter.Drawer != null) {
                    m_Presenter.Drawer.ViewMode = m_ViewMode;
                }
            }
        }

        public PLC Plc {
            get { return ConnectData.Plc; }
            set { ConnectData.Plc = value; }
        }

        public bool UseCacheFile {
            get;
            set;
        }

        /// <summary>
        /// Forces one drawing pass on the first Run even when ConnectData.RunPlayer is false; the
        /// loop clears it, so later passes draw only while RunPlayer is set.
        /// </summary>
        bool _displayOnce;

        private PLCDrawer() {
            _displayOnce = true;

            // The color table is built once, when the single instance is first created.
            DrawingUtils.CreateColorTable();
        }


        public void Run()
        {
            // After a Stop the stopped loop ends its pass first; the new loop runs until the next
            // Stop.
            if (!isRunBuildingListThread && BuildingListThread != null)
                BuildingListThread.Wait();
            isRunBuildingListThread = true;
            InitializePresenter();
            // Every Run replaces any earlier drawer with a fresh 400 by 400 one in DisplayOnly
            // mode.
            m_Presenter.Drawer = new Drawer(m_Presenter.RemotePLC, new Size(400, 400), en_ViewMode.DisplayOnly);
            BuildingListThread = new Task(() =>
                                          {
			try
			{
				while (isRunBuildingListThread){
                    if (ConnectData.RunPlayer || _displayOnce)
                    {
                        var timeStart = DateTime.Now.Ticks;
                        _displayOnce = false;
                        try
                        {
                            // The list is cleared before Redraw and swapped only after Redraw
                            // returns, so a pass that throws never reaches SwitchLists, and
                            // ConnectionStatus gets the error message instead of Connected.
                            Delegator.BuildingList.Clear();
                            if (m_Presenter != null) m_Presenter.Redraw();
                            Delegator.SwitchLists();

                            ConnectData.ConnectionStatus = "Connected";
                            var time_passed = DateTime.Now.Ticks - timeStart;

                            // RefreshTime is in seconds, at 10,000,000 ticks each: with
                            // RefreshTime 1 and a pass that took 3,000,000 ticks, the loop waits
                            // 7,000,000 ticks (0.7 s); a pass longer than the refresh time gets no
                            // wait.
                            var wait_times = 10000000L * ConnectData.RefreshTime - time_passed;
                            if (wait_times > 0)
                            {
                                Task.Delay(new TimeSpan(wait_times)).Wait();
                            }
                        }
                        catch (ComDriveExceptions ex)
                        {
                            ConnectData.ConnectionStatus = ex.Message;
                        }
                        catch (Exception ex)
                        {
                            ConnectData.ConnectionStatus = ex.Message;
                        }
                    }
                    }

			}
				catch (Exception e)
				{
				}

			});
            BuildingListThread.Start();
        }


        public void InitializePresenter() {
            getPresenter();
        }

        public void SetAutoRefreshInterval(int interval) {
            screenRefreshInterval = interval;
        }

        /// <summary>
        /// Only clears the flag, so the running pass, including its wait, finishes before the loop
        /// exits.
        /// </summary>
        public void Stop() {
            isRunBuildingListThread = false;
        }

        /// <summary>
        /// Creates a CacheFile corresponding to your project while connected with PLC.
        /// </summary>
        public void CreateCacheFileFromPLC() {
            getPresenter();
            m_Presenter.CreateCacheFileFromPLC();
        }

        /// <summary>
        /// Refresh Screen in the CURRENT view.
        /// </summary>
        public void RefreshScreen() {
            // Does nothing until Run has created a drawer.
            if (m_Presenter != null && m_Presenter.Drawer != null) {
                m_Presenter.RefreshScreen();
            }
        }

        /// <summary>
        /// Checks if there is matching CacheFile available for current PLC Project.
        /// NOTE: PLC must be connected.
        /// </summary>
        /// <returns>True: Matching CacheFile is available.
        /// False: No CacheFile available.
        /// </returns>
        public bool HasMatchingCacheFile() {
            getPresenter();

            return m_Presenter.HasMatchingCacheFile();
        }

        /// <summary>
        /// Each call asks the factory afresh and replaces m_Presenter, so Run, the cache-file
        /// methods and HasMatchingCacheFile all act on a presenter for the current Plc.
        /// </summary>
        private void getPresenter() {
            if (Plc == null) {
                throw new RemoteDisplayException("PLC object cannot be null.\r\n Please make sure you set the PLC object in the Remote Access Usercontrol before calling Run.",
                                                            eRemotePlcException.GeneralException);
            }

            m_Presenter = PresenterFactory.getPresenter(Plc);

            m_Presenter.Plc = Plc;
        }
    }
}
