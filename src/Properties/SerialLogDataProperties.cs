/*
 * Reads logged data back from a connected logger for a chosen set of channels and dates, one board
 * at a time. Init stores the logger and its loggable start and end dates. Upload then records the
 * channels, collapses them to distinct boards, reports how many progress steps to expect, and runs
 * the worker either on a new thread or inline. The worker connects, calls Upload on each channel,
 * then requests one day of data per board and date, keeping the non-null results for enumeration.
 * Progress, failure and completion reach the caller only through the events, and completion is
 * raised even after a failure or a cancel.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Utilities;

#endregion

namespace Valmebex.Logger.XiLog.HW.Properties
{
    public class SerialLogDataProperties : IEnumerable
    {
        /// <summary>
        /// One DailyReportArgs for each board and date that returned data, in the order gathered.
        /// This list is what enumeration yields.
        /// </summary>
        private readonly ArrayList m_arlDays = new ArrayList();
        private readonly Hashtable m_objBoards = new Hashtable();
        private bool m_blnCancel;
        private DateTime m_dtEnd;
        private DateTime m_dtStart;
        private DateTime[] m_objDateRange;
        private ChannelProperties[] m_objChannels;
        private XiLogLogger m_objLogger;

        public SerialLogDataProperties()
        {
        }


        public DateTime Start
        {
            get { return m_dtStart; }
        }

        public DateTime End
        {
            get { return m_dtEnd; }
        }

        public ChannelProperties[] Channels
        {
            get { return m_objChannels; }
        }

        public bool Cancel
        {
            get { return m_blnCancel; }
            set { m_blnCancel = value; }
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new Enumerator(m_arlDays);
        }

        #endregion

        public event UploadEvent evtUploadComplete;

        public event FailEvent evtFailed;

        public event MessageEvent evtUploadStep;

        public event UploadDate evtUploadDate;

        /// <summary>
        /// Must be called before Upload: it stores the logger and the loggable date range. It
        /// throws if the logger returns no dates or fewer than two.
        /// </summary>
        public void Init(XiLogLogger a_objLogger)
        {
            a_objLogger.CheckConnected();
            DateTime[] dates = a_objLogger.GetLogDateRange();
            if (dates == null || dates.Length < 2)
            {
                throw new Exception(XiLogLogger.GetResourceString("srErrLogDateRange"));
            }
            // Only the first two returned dates are kept, as the start and end of the range.
            m_dtStart = dates[0];
            m_dtEnd = dates[1];
            m_objLogger = a_objLogger;
        }

        public void Upload(DateTime[] a_objDates, ChannelProperties[] a_objChannels, ref int a_intTotalSteps, bool a_blnUseSeperateThread)
        {
            m_objBoards.Clear();
            m_objDateRange = a_objDates;
            m_objChannels = a_objChannels;
            m_arlDays.Clear();

            foreach (ChannelProperties prop in m_objChannels)
            {
                BoardProperties boardProps = prop.BoardProps;
                // The first channel seen for a board ID supplies the BoardProperties that is kept,
                // and later channels on the same board are skipped. Each board is therefore read
                // once per date.
                var bp = m_objBoards[boardProps.ID] as BoardProperties;
                if (bp == null)
                {
                    m_objBoards[boardProps.ID] = boardProps;
                }                
            }

            // One step per board and date, plus three for connecting, connected and finishing. For
            // example, 7 dates and 2 boards give 7*2+3 = 17. A cancel ends the run with fewer
            // steps reported.
            a_intTotalSteps = (a_objDates.Length*m_objBoards.Count) + 3;
            if (a_blnUseSeperateThread)
            {
                var thread = new Thread(UploadThread);
                thread.Name = "XiLog Readback : SerialLogDataProperties.cs, line 109";
                // The worker uses the invariant culture for number and date formatting but keeps
                // the caller's UI culture. In this mode Upload returns at once and every event is
                // raised on the worker thread.
                thread.CurrentCulture = new CultureInfo("");
                thread.CurrentUICulture = CultureInfo.CurrentUICulture;
                thread.Priority = ThreadPriority.Highest;
                thread.Start();
            }
            else
            {
                UploadThread();
            }
        }

        private void UploadThread()
        {
            try
            {
                // Cancel is cleared here, so a cancel set before the run starts has no effect.
                Cancel = false;
                // Step and StepDate pass resource keys to the handlers, not translated text.
                Step("srConnecting");
                Thread.Sleep(2000);
                m_arlDays.Clear();
                m_objLogger.Connect(null);
                // The instrument time is read once and used below to decide which dates also get a
                // flow total.
                DateTime dtInstrument = m_objLogger.GetLoggerDateTime();
                Step("srConnected");

                foreach (ChannelProperties prop in m_objChannels)
                {
                    prop.Upload(m_objLogger);
                }

                if (m_objChannels.Length > 0 && m_objChannels[0].XiLog != null && m_objChannels[0].XiLog.Name.Length == 0)
                {
                    m_objChannels[0].XiLog.Name = m_objLogger.GetLoggerName();
                }

                // Hashtable order is not defined, so results for different boards can come back in
                // any order relative to the channel list.
                foreach (DictionaryEntry pair in m_objBoards)
                {
                    var bp = pair.Value as BoardProperties;
                    if (bp != null)
                    {
                        foreach (DateTime date in m_objDateRange)
                        {
                            // Cancel is checked before each date, so a request already in progress
                            // finishes first.
                            if (Cancel)
                            {
                                // evtUploadComplete is raised once, in the finally block.
                                return;
                            }

                            StepDate("srGettingDataFor", date);

                            DailyReportArgs args = m_objLogger.GetLogDataSerial(bp.Board, date);
                            if (args != null)
                            {
                                args.Board = bp;
                                m_arlDays.Add(args);
                            }
                            // Only dates on or after the instrument's current date get a flow
                            // total. With the instrument on the 10th, the 10th gets one and the
                            // 9th does not.
                            if (args != null && date.Date >= dtInstrument.Date)
                            {
                                args.FlowTotal = m_objLogger.GetFlowTotal(bp.Board);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is not thrown again. With no evtFailed handler, the only sign of a
                // failure is the completion event.
                if (evtFailed != null)
                {
                    evtFailed(e);
                }
            }
            finally
            {
                // Runs after success, failure or cancel: the logger is disconnected, then
                // srFinishing and completion are raised.
                m_objLogger.Disconnect();
                Step("srFinishing");
                if (evtUploadComplete != null)
                {
                    evtUploadComplete();
                }
            }
        }

        private void Step(string msg)
        {
            if (evtUploadStep != null)
            {
                evtUploadStep(msg);
            }
        }

        private void StepDate(string msg, DateTime dt)
        {
            if (evtUploadDate != null)
            {
                evtUploadDate(msg, dt);
            }
        }
    }

    #region Delegates

    public delegate void UploadEvent();

    public delegate void FailEvent(Exception e);

    public delegate void MessageEvent(string Message);

    public delegate void UploadDate(string Message, DateTime dt);

    #endregion
}
