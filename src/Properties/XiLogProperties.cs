/*
 * Keeps one logger's settings in memory and moves them to and from an XiLogLogger. The settings
 * are name, notes, host and alarm numbers, message transmit and receive times, standby, event
 * window, clock, and channels grouped by board. Setters record changes in a dirty-flag table.
 * Download sends only the flagged settings; Upload reads everything back and clears the flags.
 * Both can run on a worker thread, reporting progress through evtUploadStep and ending with
 * evtUploadComplete and a disconnect. LoadType rebuilds the channel and board lists from the
 * logger type, Init resets the fields, and m_Loading holds back change events during loads and
 * transfers.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using DalleRex.CommonData;
using DalleRex.CommonLib;

using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Args;

namespace	Valmebex.Logger.XiLog.HW.Properties
{
	public class XiLogProperties
	{
		#region Constructors

		/// <summary>
		/// Init(true) keeps the Unknown logger type it creates, builds channels for it and clears
		/// the dirty flags. A new instance therefore starts with an empty dirty table.
		/// </summary>
		public XiLogProperties()
		{
			Init( true );
		}

		/// <summary>
		/// The default constructor leaves the type Unknown, so LoadType always does a full reset
		/// here and switches to the named type.
		/// </summary>
		public XiLogProperties( string strXiLogType ) : this()
		{
			LoadType( strXiLogType, true );
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// An existing logger type is kept; a new Unknown type is made only when none exists. With
		/// eraseChannels false, the channel and board lists survive and only the scalar settings
		/// return to defaults.
		/// </summary>
		private void Init( bool eraseChannels )
		{
			m_LoggerInfo = new LoggerInformationResponseEventArgs();
			if( m_LoggerType == null )
			{
				m_LoggerType = new LoggerType( LoggerType.LoggerTypeEnum.Unknown );
			}
			m_Name = "";
			m_Notes = "";
			DateTime now = DateTime.Now;

			m_PhoneNumber = "";
			m_Notes										= "";
			m_HN1											= "";
			m_bCommissioning							= false;
			// A new table drops every recorded change for this object's own settings. Channel
			// flags are only cleared by the ClearDirtyFlags call further down.
			m_DirtyFlags								= new Hashtable();
			m_bMRT										= false;
			m_bMTT										= false;
			// The default transmit time is 07:00 today and the default receive time is 15:00
			// today; only the hour and minute are ever sent to the logger.
			m_dtMTT										= new DateTime( now.Year, now.Month, now.Day, 7, 0, 0, 0 );
			m_dtMRT										= new DateTime( now.Year, now.Month, now.Day, 15, 0, 0, 0 );
			m_AN1										= "";
			m_AN2										= "";
			m_AlarmStandby								= 0;
			m_HostName									= "";
			
			// Standby and event window are reset in place rather than replaced, so existing
			// references see the reset. They are skipped if the lazy getters have not created them
			// yet.
			if( m_Standby != null ) m_Standby.Reset();
			if( m_EventWindow != null ) m_EventWindow.Reset();

			if( eraseChannels )
			{
				// LoadType sets Name to the "srUnknown" text when it is empty, and the setter
				// marks NAME dirty. The clear that follows is needed so a fresh object is not
				// reported as changed.
				LoadType();
				ClearDirtyFlags();
			}	
		}

		/// <summary>
		/// Init blanks the phone number, so it is saved and restored here. Existing channels,
		/// boards and clock are reset in place instead of being rebuilt.
		/// </summary>
		public void Reset()
		{
			string strSavePN			= m_PhoneNumber;
			Init( false );
			m_PhoneNumber				= strSavePN;

			foreach( ChannelProperties chnlprpNext in Channels )
			{
				chnlprpNext.Reset();
			}
			foreach( BoardProperties brdprpNext in Boards )
			{
				brdprpNext.Reset();
			}

			Clock.Reset();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// UploadThread checks this between stages, so setting it from another thread stops the
		/// upload before its next stage; the stage already running still finishes. The upload's
		/// finally block sets it back to false.
		/// </summary>
		public bool Cancel
		{
			get
			{
				return m_Cancel;
			}
			set
			{
				m_Cancel = value;
			}
		}
		/// <summary>
		/// While true, PropertyChanged raises no evtPropertyChanged event.
		/// </summary>
		internal bool Loading
		{
			get
			{
				return m_Loading;
			}
			set
			{
				m_Loading = value;
			}
		}
		/// <summary>
		/// Holds the strength read from the logger at the end of an upload. SignalStrength reads
		/// the first board instead.
		/// </summary>
		public int SignalStrengthEx
		{
			get
			{
				return m_SignalStrength;
			}
			set
			{
				m_SignalStrength = value;
			}
		}

		/// <summary>
		/// The dirty flag is set only when the value really changes, so assigning an equal name
		/// queues nothing for download. Most setters below follow the same rule.
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				if( m_Name != value )
				{
					m_Name = value;
					SetDirty( Flags.NAME, true );
				}
			}
		}
		/// <summary>
		/// Not dirty-tracked. It is copied to the logger's LoggerPhoneNumber after each connect,
		/// before any setting is read or written.
		/// </summary>
		public string PhoneNumber
		{
			get
			{
				return m_PhoneNumber;
			}
			set
			{
				m_PhoneNumber = value;
			}
		}
		public string HostName
		{
			get
			{
				return m_HostName;
			}
			set
			{
				m_HostName = value;
			}
		}
		public string Notes
		{
			get
			{
				return m_Notes;
			}
			set
			{
				if( m_Notes != value )
				{
					m_Notes = value;
					SetDirty( Flags.NOTES, true );
				}
			}
		}
		public string HostNumber1
		{
			get
			{
				return m_HN1;
			}
			set
			{
				if( m_HN1 != value )
				{
 					m_HN1 = value;
					SetDirty( Flags.HN1, true );
				}
			}
		}
		
		/// <summary>
		/// The getter creates a default LoggerType when none exists. The setter swaps the type
		/// without rebuilding channels or marking anything dirty.
		/// </summary>
		public string LoggerTypeName
		{
			get
			{
				if( m_LoggerType == null )
				{
					m_LoggerType = new LoggerType();
				}
				if( m_LoggerType != null )
				{
					return m_LoggerType.Name;
				}
				return "";
			}
			set
			{
				m_LoggerType = new LoggerType( value );
			}
		}
		/// <summary>
		/// Replacing the type here does not rebuild Channels or Boards; LoadType() does that.
		/// </summary>
		public LoggerType LoggerType
		{
			get
			{
				return m_LoggerType;
			}
			set
			{
				m_LoggerType = value;
			}
		}

		/// <summary>
		/// Holds the digital channels first and then the analogue ones, in the order LoadType built
		/// them. Each LoadType() call replaces the list.
		/// </summary>
		public ArrayList Channels
		{
			get
			{
				return m_Channels;
			}
		}
		public ArrayList Boards
		{
			get
			{
				return m_Boards;
			}
		}

		public bool IsInternal
		{
			get
			{
				return m_LoggerType != null && m_LoggerType.InternalTransducer;
			}
		}
		
		/// <summary>
		/// The description, pressure rating, hardware version and serial number live in
		/// m_LoggerInfo. GetLoggerInfo and SetLoggerInfo replace that object whole, so values set
		/// through these properties are lost on the next upload.
		/// </summary>
		public string LoggerDescription
		{
			get
			{
				return m_LoggerInfo.LoggerDescription;
			}
			set
			{
				m_LoggerInfo.LoggerDescription = value;
			}
		}
		public SWVersionProperties SoftwareVersion
		{
			get
			{
				return m_SWVersion;
			}
		}

		public string SoftwareVersionText
		{
			get
			{
				return m_SWVersion.ToString();
			}
		}

		public double PressureRating
		{
			get
			{
				return m_LoggerInfo.PressureRating;
			}
			set
			{
				m_LoggerInfo.PressureRating = value;
			}
		}
		public double HardwareVersion 
		{
			get
			{
				return m_LoggerInfo.HardwareVersion;
			}
			set
			{
				m_LoggerInfo.HardwareVersion = value;
			}
		}

		public string SerialNumber
		{
			get
			{
				return m_LoggerInfo.SerialNumber;
			}
			set
			{
				m_LoggerInfo.SerialNumber = value;
			}
		}
		/// <summary>
		/// The battery and signal readings all come from the first board in Boards. With no boards
		/// they are 0 or an empty unit.
		/// </summary>
		public double MainBattery
		{
			get
			{
				if( Boards.Count > 0 )
				{
					return ((BoardProperties)Boards[0]).MainBattery;
				}
				return 0;
			}
		}
		public string MainBatteryDataUnit
		{
			get
			{
				if( Boards.Count > 0 )
				{
					return ((BoardProperties)Boards[0]).MainBatteryDataUnit;
				}
				return "";
			}
		}

		public double AuxBattery
		{
			get
			{
				if( Boards.Count > 0 )
				{
					return ((BoardProperties)Boards[0]).AuxBattery;
				}
				return 0;
			}
		}
		public string AuxBatteryDataUnit
		{
			get
			{
				if( Boards.Count > 0 )
				{
					return ((BoardProperties)Boards[0]).AuxBatteryDataUnit;
				}
				return "";
			}
		}

		/// <summary>
		/// A negative board reading is reported as 0.
		/// </summary>
		public int SignalStrength
		{
			get
			{
				if( Boards.Count > 0 )
				{
					int strength = ((BoardProperties)Boards[0]).SignalStrength;
					if( strength >= 0 )
					{
						return strength;
					}
				}
				return 0;
			}
		}
		public string SignalStrengthDataUnit
		{
			get
			{
				if( Boards.Count > 0 )
				{
					return ((BoardProperties)Boards[0]).SignalStrengthDataUnit;
				}
				return "";
			}
		}

		/// <summary>
		/// Created on first use, so Reset, ClearDirtyFlags and IsDirty can use it without a null
		/// check.
		/// </summary>
		public XiLogClock Clock
		{
			get
			{
				if( m_Clock == null )
				{
					m_Clock = new XiLogClock();
				}
				return m_Clock;
			}
		}
		/// <summary>
		/// Unlike the other setters, this marks COMMISSIONING dirty on every assignment, even when
		/// the value is unchanged.
		/// </summary>
		public bool Commissioning
		{
			get
			{
				return m_bCommissioning;
			}
			set
			{
				m_bCommissioning = value;
				SetDirty( Flags.COMMISSIONING, true );
			}
		}

		/// <summary>
		/// Created on first use; Init resets an existing instance but never replaces it.
		/// </summary>
		public StartEndDaysArgs Standby
		{
			get
			{
				if( m_Standby == null )
				{
					m_Standby = new StartEndDaysArgs();
				}
				return m_Standby;
			}
		}
		public StartEndDaysArgs EventWindow
		{
			get
			{
				if( m_EventWindow == null )
				{
					m_EventWindow = new StartEndDaysArgs();
				}
				return m_EventWindow;
			}
		}
		
		/// <summary>
		/// The time and FlagMRT share the MRT flag, so changing either one sends both together as a
		/// single receive-time setting.
		/// </summary>
		public DateTime TimeMRT
		{
			get
			{
				return m_dtMRT;
			}
			set
			{
				if( m_dtMRT != value )
				{
					m_dtMRT = value;
					SetDirty( Flags.MRT, true );
				}
			}
		}
		public DateTime TimeMTT
		{
			get
			{
				return m_dtMTT;
			}
			set
			{
				if( m_dtMTT != value )
				{
					m_dtMTT = value;
					SetDirty( Flags.MTT, true );
				}
			}
		}

		public bool FlagMRT
		{
			get
			{
				return m_bMRT;
			}
			set
			{
				if( m_bMRT != value )
				{
					m_bMRT = value;
					SetDirty( Flags.MRT, true );
				}
			}
		}
		public bool FlagMTT
		{
			get
			{
				return m_bMTT;
			}
			set
			{
				if( m_bMTT != value )
				{
					m_bMTT = value;
					SetDirty( Flags.MTT, true );
				}
			}
		}	
		/// <summary>
		/// Validate accepts 0 to 1440; GetValues shows the value in minutes.
		/// </summary>
		public int AlarmStandby
		{
			get
			{
				return m_AlarmStandby;
			}
			set
			{
				if( m_AlarmStandby != value )
				{
					m_AlarmStandby = value;
					SetDirty( Flags.ALARM_STANDBY, true );
				}
			}
		}
		public string AlarmNumber1
		{
			get
			{
				return m_AN1;
			}
			set
			{
				if( m_AN1 != value )
				{
					m_AN1 = value;
					SetDirty( Flags.AN1, true );
				}
			}
		}
		public string AlarmNumber2
		{
			get
			{
				return m_AN2;
			}
			set
			{
				if( m_AN2 != value )
				{
					m_AN2 = value;
					SetDirty( Flags.AN2, true );
				}
			}
		}
		public DigitalChannelProperties[] DigitalChannels
		{
			get
			{
				return m_DigitalChannels;
			}
		}
		public AnalogueChannelProperties[] AnalogueChannels
		{
			get
			{
				return m_AnalogueChannels;
			}
		}

		/// <summary>
		/// SendRDR rejects a request whose day span times channel count is above this.
		/// </summary>
		public static int MaxRequestDataReportSMS
		{
			get
			{
				return 6;
			}
		}
		
		/// <summary>
		/// Starts true. DownloadChangesThread sets it true once validation passes and false on any
		/// exception, so it reflects only the last download.
		/// </summary>
		public bool DownloadPassed
		{
			get
			{
				return m_blnDownloadPassed;
			}
		}
		
		#region Dirty Flags
		/// <summary>
		/// Counts only flags whose value is true, plus each channel's own count. Clock, standby and
		/// event window changes are not included.
		/// </summary>
		public int TotalDirty
		{
			get
			{
			int retVal = 0;
			foreach( DictionaryEntry entry in m_DirtyFlags )
			{
				if( (entry.Value is bool) && (bool)entry.Value == true )
				{
					retVal++;
				}
			}

			foreach( ChannelProperties prop in m_Channels )
			{
				retVal += prop.TotalDirty;
			}
			return retVal;
			}
		}

		/// <summary>
		/// Any entry in the table counts, whatever its value. Reading EventWindow, Clock and
		/// Standby here creates them if they do not exist yet.
		/// </summary>
		public bool IsDirty
		{
			get
			{
			if( m_DirtyFlags.Count > 0 ||
				EventWindow.IsDirty ||
				Clock.IsDirty ||
				Standby.IsDirty )
			{
				return true;
			}

			foreach(ChannelProperties prop in Channels)
			{
				if( prop.IsDirty ||
					prop.Events.IsDirty )
				{
					return true;
				}
			}

			return false;
			}
		}

		/// <summary>
		/// Marks every Flags member dirty. CLOCK and STANDBY match no case in the download switch;
		/// those settings are sent through the IsDirty state of Clock and Standby instead.
		/// </summary>
		private void SetDirty()
		{
			Type t = typeof( Flags );
			object obj;
			foreach( string strNextFlag in Enum.GetNames( t ) )
			{
				obj = Enum.Parse( t, strNextFlag );
				if( obj != null )
				{
					SetDirty( (Flags)obj, true );
				}
			}
		}

		/// <summary>
		/// Also raises evtPropertyChanged(false), unless m_Loading holds it back.
		/// </summary>
		private void SetDirty(Flags flag, bool v)
		{
			m_DirtyFlags[flag] = v;
			PropertyChanged( false );
		}
		#endregion

		#endregion
		#region Download/Upload/Settings Functions
		/// <summary>
		/// Only a connected serial logger is accepted; anything else throws. A type mismatch shows
		/// a message box and returns false. A null type from the logger counts as a match.
		/// </summary>
		public bool CheckLoggerType( XiLogLogger logger )
		{
			if( logger.IsSerial )
			{
				if(!logger.SerialPort.IsConnected)
				{
					throw new Exception( XiLogRes.GetResourceString( "srNotConnected" ) );
				}
			}
			else
			{
				throw new Exception( XiLogRes.GetResourceString( "srErrSerialCommsInly" ) );
			}

			LoggerType type			= logger.GetLoggerType();
			// Check Type
			if( type != null && type.XiLogType != this.LoggerType.XiLogType )				
			{
				string error		= String.Format( XiLogRes.GetResourceString( "srErrLoggerType" ),
														this.LoggerType.Name,
														type.Name );
				ModelessMessageBox.Show( error, XiLogRes.GetErrorTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
				return false;
			}
			return true;
		}
		/// <summary>
		/// Removes just this one entry from this object's own table; channels and sub-objects are
		/// untouched.
		/// </summary>
		public void ClearDirtyFlag( XiLogProperties.Flags flag )
		{
			m_DirtyFlags.Remove( flag );
		}
		public void ClearDirtyFlags()
		{
			m_DirtyFlags.Clear();
			EventWindow.IsDirty				= false;
			Clock.IsDirty					= false;
			Standby.IsDirty					= false;
			
			foreach( ChannelProperties prop in Channels )
			{
				prop.ClearDirtyFlags();
			}
		}

		/// <summary>
		/// Runs the download on the calling thread and discards the step count.
		/// </summary>
		public bool DownloadChanges( XiLogLogger a_objLogger )
		{
			int intSteps				= 0;
			return DownloadChanges( a_objLogger, ref intSteps, false );
		}
		/// <summary>
		/// If no host number is set, or a channel wants daily reports while FlagMTT is off, the
		/// user must confirm first; each such channel adds its own line. Answering No returns false
		/// without touching the logger. Otherwise the result is true even if the download later
		/// fails; check DownloadPassed or evtFailed for that.
		/// </summary>
		public bool DownloadChanges( XiLogLogger a_objLogger, ref int a_intSteps, bool a_blnUseSeperateThread )
		{
			bool needConfirmation		= false;
			string confirmation			= "";
			if( HostNumber1.Length == 0 )
			{
				confirmation			= GetResourceString( "srNoHostPhoneNumberReports" )+"\r\n";
				needConfirmation		= true;
			}
			foreach( ChannelProperties prop in Channels )
			{
				if( !FlagMTT && prop.DailyReports )
				{
					confirmation		= confirmation+ XiLogRes.GetResourceString( "srNoReportsSent" ) + "\r\n";
					needConfirmation	= true;
				}
			}

			if( needConfirmation )
			{
				confirmation			+= GetResourceString( "srDoYouWantToContinue" );
				DialogResult result		= ModelessMessageBox.Show( confirmation, XiLogRes.GetErrorTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
				if( result == DialogResult.No )
				{
					return false;
				}
			}
			// The step count is table entries plus changed channels plus one. For example, NAME
			// and AN1 plus one changed channel gives 2 + 1 + 1 = 4. It is set before any thread
			// starts so the caller can size a progress display.
			a_intSteps					= m_DirtyFlags.Count;
 
			foreach( ChannelProperties prop in Channels )
			{
				if( prop.IsDirty )
				{
					a_intSteps			= a_intSteps+1;
				}
			}
			a_intSteps					= a_intSteps+1;

			// DownloadChangesThread reads the logger from this field, so it must be stored before
			// the thread starts.
			m_objLogger					= a_objLogger;
			if( a_blnUseSeperateThread )
			{
				Thread thrd				= new Thread( new ThreadStart(this.DownloadChangesThread ));
				thrd.Start();
			}
			else
			{
				DownloadChangesThread();
			}
			return true;
		}

		/// <summary>
		/// Order: validate, pause, connect, send the phone number, send flagged settings, then
		/// clock, standby, event window and changed channels. Flags are cleared only after all of
		/// it succeeds, so a failed download leaves them set and a retry sends the same changes
		/// again.
		/// </summary>
		private void DownloadChangesThread()
		{
			try
			{
				// A validation failure goes to the catch like any other error. The finally block
				// then still calls Disconnect and raises evtUploadComplete, even though Connect
				// was never reached.
				Validate();
				m_blnDownloadPassed = true;
				// Holds back property change events while settings are written and sub-objects
				// change.
				m_Loading					= true;
				Thread.Sleep( 2000 );
				
			
				Step( GetResourceString( "srConnecting" ) );
				if( !m_objLogger.Connect() )
				{
					throw new Exception( XiLogRes.GetResourceString( "srFailedToConnect" ) );
				}
				m_objLogger.LoggerPhoneNumber	= this.PhoneNumber;

				// Hashtable enumeration order is not defined, so settings are not sent in Flags
				// declaration order.
				foreach( DictionaryEntry entry in m_DirtyFlags )
				{
					bool v					= (bool)entry.Value;
					if( v )
					{

						Step(string.Format( "{0} : {1}", XiLogRes.GetResourceString( "srSetting" ), entry.Key.ToString() ));
						switch( (Flags)entry.Key )
						{
							case Flags.NAME :
								m_objLogger.SetLoggerName( Name );
								break;
							case Flags.NOTES :
								m_objLogger.SetLoggerNotes( Notes );
								break;
							case Flags.HN1 :
								m_objLogger.SetHostNumber( 1, HostNumber1 );
								break;
							case Flags.COMMISSIONING:
								m_objLogger.SetCommissioningMode( Commissioning );
								break;
							case Flags.MTT :
								// Only the hour and minute are sent. For example, a stored time of
								// 07:30 on any date becomes a TimeSpan of 07:30:00.
								TimeSpan time		= new TimeSpan( 0,
																	m_dtMTT.Hour,
																	m_dtMTT.Minute,
																	0,
																	0 );
								m_objLogger.SetMessageTransmitTime( time, m_bMTT );
								break;
							case Flags.MRT :
								time				= new TimeSpan( 0,
																	m_dtMRT.Hour,
																	m_dtMRT.Minute,
																	0,
																	0 );
								m_objLogger.SetMessageReceiveTime( time, m_bMRT );
								break;
							case Flags.ALARM_STANDBY :
								m_objLogger.SetAlarmStandby( m_AlarmStandby );
								break;
							case Flags.AN1 :
								m_objLogger.SetAlarmNumber( 1, m_AN1 );
								break;
							case Flags.AN2 :
								m_objLogger.SetAlarmNumber( 2, m_AN2 );
								break;
						}
					}
				}

				if( Clock.IsDirty )
				{
					Step( string.Format( "{0} : {1}", XiLogRes.GetResourceString( "srSetting" ), XiLogRes.GetResourceString( "srClock" ) ) );
					Clock.Download( m_objLogger );
					Clock.IsDirty = false;
				}
				if( Standby.IsDirty )
				{
					Step( string.Format( "{0} : {1}", XiLogRes.GetResourceString( "srSetting" ), "SS" ) );
					m_objLogger.SetStandby( Standby );
					Standby.IsDirty 	= false;
				}
				if( EventWindow.IsDirty )
				{
					Step( string.Format( "{0} : {1}", XiLogRes.GetResourceString( "srSetting" ), XiLogRes.GetResourceString( "srEventWindow" ) ) );
					m_objLogger.SetEventWindow( EventWindow );
					EventWindow.IsDirty = false;
				}

				foreach( ChannelProperties prpChannel in Channels )
				{
					// A step message is raised for every channel, but only channels that changed,
					// or whose events changed, are sent.
					Step( string.Format( "{0} : {1}", XiLogRes.GetResourceString( "srSetting" ), prpChannel.Text ) );
					if( prpChannel.IsDirty ||
						prpChannel.Events.IsDirty )
					{
						prpChannel.DownloadChanges( m_objLogger );
					}
				}
				ClearDirtyFlags();
			}
			catch( Exception e )
			{
				// With no evtFailed handler the exception is rethrown; on the worker thread
				// nothing above it catches it.
				m_blnDownloadPassed = false;
				if( evtFailed != null )
				{
					evtFailed( e );
				}
				else
				{
					throw e;
				}
			}
			finally
			{
				// Completion is reported through evtUploadComplete for downloads as well as
				// uploads, on success or failure.
				Step( GetResourceString( "srFinishing" ) );
				if( evtUploadComplete != null )
				{
					evtUploadComplete();
				}
					
				m_objLogger.Disconnect();
				m_Loading = false;
				Cursor.Current				= Cursors.Default;
			}
		}

		/// <summary>
		/// Marks every setting dirty, including each channel and its sensor and sensor type, so
		/// DownloadChanges sends the full configuration.
		/// </summary>
		public bool DownloadAll( XiLogLogger logger, ref int Steps, bool useSeperateThread )
		{
			SetDirty();
			Clock.IsDirty				= true;
			Standby.IsDirty				= true;
			EventWindow.IsDirty			= true;

			foreach( ChannelProperties chnlprpNext in m_Channels )
			{
				chnlprpNext.SetDirty();
				chnlprpNext.Sensor.IsDirty		= true;
				chnlprpNext.SensorType.IsDirty	= true;
			}
			bool retVal						= DownloadChanges( logger, ref Steps, useSeperateThread );

			// This overwrites the count set by DownloadChanges with a fixed 17 plus one per
			// channel, for example 21 for 4 channels. On the threaded path the work may already be
			// running when this is set.
			Steps							= 17 + m_Channels.Count;
			return retVal;
		}

		/// <summary>
		/// The connection must already be open. The logger's current type replaces this object's
		/// type and LoadType() rebuilds all channels, so earlier channel objects are dropped.
		/// </summary>
		public void UploadLoggerInfo( XiLogLogger logger )
		{
			logger.CheckConnected();
			GetLoggerInfo( logger );
			SetLoggerInfo( m_LoggerInfo );
			if( m_LoggerInfo != null )
			{
				LoggerType				= logger.CurrentLoggerType;
				LoadType();
				// Name is still the "srUnknown" text that LoadType puts in for an empty name, so
				// the logger's own description is used instead.
				if( String.Compare( Name, XiLogRes.GetResourceString( "srUnknown" ) ) == 0 )
				{
					Name				= m_LoggerInfo.LoggerDescription;
				}
			}
		}

		/// <summary>
		/// Runs on the calling thread and leaves the logger connected. With no evtFailed handler,
		/// errors reach the caller.
		/// </summary>
		public void Upload( XiLogLogger logger, bool loadChannels )
		{
			int Steps				= 0;
			Upload( logger, loadChannels, ref Steps, false );
		}
		/// <summary>
		/// Always starts a worker thread, which disconnects when it finishes.
		/// </summary>
		public void Upload( XiLogLogger a_objLogger, bool a_blnLoadChannels, ref int a_intUploadSteps )
		{
			Upload( a_objLogger, a_blnLoadChannels, ref a_intUploadSteps, true );
		}
		private void Upload( XiLogLogger a_objLogger, bool a_blnLoadChannels, ref int a_intUploadSteps, bool a_blnUseThread )
		{
			m_objLogger					= a_objLogger;
			m_blnLoadChannels			= a_blnLoadChannels;
			
			// The estimate is 12 steps plus one per channel for a serial logger, or 16 otherwise.
			// For example, a serial logger with 2 analogue and 1 digital channel gives 15.
			a_intUploadSteps					= 12;
			if( a_objLogger.IsSerial )
			{
				// On a serial logger the information is read here, before the upload connects, and
				// only to count channels; the type built from it is not stored.
				GetLoggerInfo( a_objLogger );
				LoggerType type					= new LoggerType( m_LoggerInfo.LoggerDescription );
				a_intUploadSteps					= a_intUploadSteps + ( type.NumberAnalogueChannels+type.NumberDigitalChannels );
			}
			else
			{
				a_intUploadSteps					= a_intUploadSteps + 4;
			}
			if( a_blnUseThread )
			{
				Thread thrd				= new Thread( new ThreadStart(this.UploadThread ));
				thrd.Priority			= ThreadPriority.Highest;
				thrd.Start();
			}
			else
			{
				UploadThread( false );
			}
		}

		/// <summary>
		/// Thread entry point. It disconnects at the end, and with no evtFailed handler an
		/// exception is dropped, because the rethrow applies only to the synchronous path.
		/// </summary>
		private void UploadThread()
		{
			UploadThread( true );
		}
		/// <summary>
		/// Every stage checks Cancel. Fields are assigned directly, bypassing the setters, so the
		/// logger's values are not recorded as local changes.
		/// </summary>
		private void UploadThread( bool bDisconnect)
		{
			m_Loading		= true;
			System.Globalization.CultureInfo currentCulture	= Thread.CurrentThread.CurrentCulture;

			try
			{
				//For parsing dates correctly
				Thread.CurrentThread.CurrentCulture= new System.Globalization.CultureInfo("en-GB");

				Thread.Sleep( 2000 );

				Step( GetResourceString( "srConnecting" ) );
				if( !m_objLogger.Connect() )
				{
					throw new Exception( XiLogRes.GetResourceString( "srFailedToConnect" ) );
				}
				m_objLogger.LoggerPhoneNumber = PhoneNumber;
				// Discards all unsent local edits and rebuilds channels for the current type
				// before reading; UploadLoggerInfo may then rebuild them again for the logger's
				// actual type.
				Init( true );

				if( !Cancel )
				{
					Step( GetResourceString( "srConnected" ) );
					UploadLoggerInfo( m_objLogger );
					GetLoggerName( m_objLogger );
				}
				if( !Cancel )
				{
					Step( string.Format( "{0} : {1}", GetResourceString( "srName" ), m_Name ) );
					GetLoggerNotes( m_objLogger );
					Step( string.Format( "{0} : {1}", GetResourceString( "srNotes" ), m_Notes ) );
				
				}
				if( !Cancel )
				{
					m_HN1 = m_objLogger.GetHostNumber( 1 );
					Step( string.Format( "{0} : {1}", GetResourceString( "srHostNumber" ), m_HN1 ) );
				}
				if( !Cancel )
				{
					m_bCommissioning	= m_objLogger.GetCommissioningMode();
				}
				if( !Cancel )
				{
					m_AlarmStandby		= m_objLogger.GetAlarmStandby();
				}
				if( !Cancel )
				{
					Step( GetResourceString( "srPhoneNumbers" ) );
					m_AN1				= m_objLogger.GetAlarmPhoneNumber( 1 );
					m_AN2				= m_objLogger.GetAlarmPhoneNumber( 2 );
				}
				if( !Cancel )
				{
					Step( GetResourceString( "srStandby" ) );
					// An existing standby object is filled by Copy instead of being replaced, so
					// references to it stay current.
					if( m_Standby == null )
					{
						m_Standby			= m_objLogger.GetStandby();
					}
					else
					{
						StartEndDaysArgs args = m_objLogger.GetStandby();
						m_Standby.Copy( args );
					}
				}
				if( !Cancel )
				{
					Step( GetResourceString( "srUploadClock" ) );
					Clock.Upload( m_objLogger );
				}
				if( !Cancel )
				{
					// The logger supplies only hour and minute; they are placed on today's date,
					// matching Init's defaults.
					DateTime now			= DateTime.Now;
					Step( GetResourceString( "srMessageDetails" ) );
					TimeSpan t;
					bool bValue;
					m_objLogger.GetMessageTransmitTime( out t, out bValue );
					m_dtMTT					= new DateTime( now.Year,
															now.Month, 
															now.Day,
															t.Hours,
															t.Minutes,
															0,
															0 );
					m_bMTT					= bValue;

					m_objLogger.GetMessageReceiveTime( out t, out bValue );
					m_dtMRT					= new DateTime( now.Year,
															now.Month, 
															now.Day,
															t.Hours,
															t.Minutes,
															0,
															0 );
					m_bMRT					= bValue;
				}

				if( !Cancel )
				{
					Step( GetResourceString( "srEventDetails" ) );
					if( m_EventWindow == null )
					{
						m_EventWindow		= m_objLogger.GetEventWindow();
					}
					else
					{
						m_EventWindow.Copy( m_objLogger.GetEventWindow() );
					}
				}
				if( !Cancel )
				{
					// When channel loading is off, a step message is still raised for each
					// channel, but nothing is read.
					GetChannels( m_objLogger, m_blnLoadChannels );
				}
				if( !Cancel )
				{
					Step( GetResourceString( "srGetSignalStrength" ) );
					m_SignalStrength = m_objLogger.GetSignalStrength();
					// Clears the NAME flag that UploadLoggerInfo may have set through the setter.
					// A cancelled upload skips this and keeps its flags.
					ClearDirtyFlags();
				}

			}
			catch( Exception e )
			{
				// Upload failures are reported through evtFailed; with no handler attached the
				// synchronous path hands them to its caller.
				if( evtFailed != null )
				{
					evtFailed( e );
				}
				else if( !bDisconnect )
				{
					// Synchronous path: the original exception reaches the Upload caller, with its
					// stack trace kept.
					throw;
				}
			}
			finally
			{
				Step( GetResourceString( "srFinishing" ) );
				// Only the threaded path closes the connection; the synchronous Upload leaves that
				// to its caller.
				if( bDisconnect ) m_objLogger.Disconnect();
				if( evtUploadComplete != null )
				{
					evtUploadComplete();
				}
				m_Loading		= false;
				Cancel			= false;
				Cursor.Current				= Cursors.Default;
			
				// The culture change is undone in finally, so an error cannot leave the thread in
				// en-GB.
				Thread.CurrentThread.CurrentCulture=currentCulture;
			}
		}

		/// <summary>
		/// Reads every channel under the en-GB culture and then restores the caller's culture. It
		/// neither connects nor disconnects, so the logger must already be connected.
		/// </summary>
		public void UploadChannels( XiLogLogger logger )
		{
			System.Globalization.CultureInfo currentCulture			= Thread.CurrentThread.CurrentCulture;

			try
			{
				Thread.CurrentThread.CurrentCulture					= new System.Globalization.CultureInfo("en-GB");
				GetChannels( logger, true );
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture=currentCulture;
			}
		}
		/// <summary>
		/// A step message is raised for each channel; data is read only when upload is true.
		/// </summary>
		private void GetChannels( XiLogLogger logger, bool upload )
		{
			foreach( ChannelProperties prpNext in Channels )
			{
				this.Step( GetResourceString( "srGettingDataFor" ) + prpNext.Text );
				if( upload ) prpNext.Upload( logger );
			}
		}

		public void LoadType( string type, bool ResetAll )
		{
			LoadType( new LoggerType( type ), ResetAll );
		}
		/// <summary>
		/// Without a known type, any new type is accepted with a full reset. A different type
		/// without ResetAll raises evtFailed with a null argument and then throws. The same type
		/// without ResetAll changes nothing.
		/// </summary>
		public void LoadType( LoggerType t, bool ResetAll )
		{
			if( m_LoggerType == null || m_LoggerType.XiLogType == LoggerType.LoggerTypeEnum.Unknown )
			{
				ResetAll						= true;
			}
			else if( m_LoggerType.XiLogType != t.XiLogType && !ResetAll )
			{
				string error				= string.Format(
																GetResourceString( "srErrLoggerType" ),
																m_LoggerType.Name,
																t.Name
																);
				if( evtFailed != null )
				{
					evtFailed( null );
				}
				throw new Exception( error );
			}

			if( ResetAll )
			{
				// Init(true) first rebuilds channels for the old type; the type is then replaced
				// and LoadType() builds them again. Only the second set is kept.
				Init( true );

				m_LoggerType							= t;
				LoadType();
			}
		}

		/// <summary>
		/// Discards the old lists and boards. Digital and analogue channel i both go on board i+1.
		/// For example, 2 digital and 3 analogue channels give boards 1 to 3: boards 1 and 2 hold
		/// one of each kind, and board 3 holds one analogue channel.
		/// </summary>
		private	void LoadType()
		{
			if( m_LoggerType == null )
			{
				return;
			}
			if( Name.Length == 0 )
			{
				Name										= XiLogRes.GetResourceString( "srUnknown" );
			}

			m_Channels									= new ArrayList();
			m_Boards									= new ArrayList();
	
			int n										= m_LoggerType.NumberDigitalChannels;
			m_DigitalChannels							= new DigitalChannelProperties[n];
			for( int i=0; i<n; i++ )
			{
				BoardProperties brd						= GetBoard( i+1 );
				if( brd != null )
				{
					m_DigitalChannels[i]					= new DigitalChannelProperties( this, brd );
					m_DigitalChannels[i].LoggingFunction	= LoggingFunctionEnum.NaturalFlow;
					m_Channels.Add( m_DigitalChannels[i] );
					brd.Add( m_DigitalChannels[i] );
				}
			}
			
			n											= m_LoggerType.NumberAnalogueChannels;
			m_AnalogueChannels							= new AnalogueChannelProperties[n];
			for( int i=0; i<n; i++ )
			{
				BoardProperties brd						= GetBoard( i+1 );
				if( brd != null )
				{
					m_AnalogueChannels[i]					= new AnalogueChannelProperties( this, brd );
					m_AnalogueChannels[i].LoggingFunction	= LoggingFunctionEnum.Level;
					m_Channels.Add( m_AnalogueChannels[i] );
					brd.Add( m_AnalogueChannels[i] );
				}
			}		
		}

		/// <summary>
		/// Turns the board number into a BoardType by parsing its decimal text. It returns the
		/// matching board already in Boards, or creates a new one and appends it.
		/// </summary>
		private BoardProperties	GetBoard( int board )
		{
			BoardProperties.BoardType brd;
			try
			{
				brd 										= (BoardProperties.BoardType)Enum.Parse( typeof( BoardProperties.BoardType ),
											board.ToString() );
			}
			catch
			{
				throw new Exception( XiLogRes.GetResourceString( "srWrongBoardType" ) + board.ToString() );
			}

			foreach( BoardProperties prp in Boards )
			{
				if( prp.Board == brd )
				{
					return prp;
				}
			}
			BoardProperties retVal						= new BoardProperties( brd );
			Boards.Add( retVal );
			return retVal;
		}
		/// <summary>
		/// These readers write the fields directly, so no dirty flag or change event follows.
		/// </summary>
		public void GetLoggerName( XiLogLogger logger )
		{
			m_Name										= logger.GetLoggerName();
		}
		public void GetLoggerNotes( XiLogLogger logger )
		{
			m_Notes										= logger.GetLoggerNotes();
		}
		public void GetLoggerInfo( XiLogLogger logger )
		{
			m_LoggerInfo								= logger.GetLoggerInformation();
		}

		/// <summary>
		/// The type is replaced only when the logger reports a different kind, and channels are not
		/// rebuilt here. The software version is always taken from the new information.
		/// </summary>
		public void SetLoggerInfo( LoggerInformationResponseEventArgs args )
		{
			LoggerType typeLogger						= new LoggerType( args.LoggerDescription );
			if( typeLogger.XiLogType != this.LoggerType.XiLogType )
			{
				this.LoggerType							= typeLogger;
			}
			m_LoggerInfo								= args;
		
			m_SWVersion.Version							= m_LoggerInfo.SoftwareVersion;
		}

		public string LoggerInfo()
		{
			return m_LoggerInfo.ToString();
		}

		/// <summary>
		/// Name is set through the setter once per board, so the last board's name is kept and NAME
		/// becomes dirty if it differs.
		/// </summary>
		public void GetCurrentValues( XiLogLogger logger )
		{
			foreach( BoardProperties brd in Boards )
			{
				brd.GetCurrentValues( logger );
				Name									= brd.Name;
			}
		}
		public void GetFlowTotal( XiLogLogger logger )
		{
			foreach( BoardProperties brd in Boards )
			{
				brd.GetFlowTotal( logger );
			}
		}

		public XiLogClock GetClockValues( XiLogLogger logger )
		{
			Clock.Upload( logger );
			return Clock;
		}

		/// <summary>
		/// Returns the number of requests sent, which is dates times channels. The SMS limit uses
		/// the span from the first to the last date, so dates are expected in order. The finally
		/// block calls Disconnect even on the early return for an empty array, before any Connect.
		/// </summary>
		public int SendRDR( XiLogLogger logger, DateTime[] dates, ChannelProperties[] channels )
		{
			try
			{
				int retVal			= 0;
				if( dates.Length == 0 ) return 0;
				if( !logger.Connect() )
				{
					throw new Exception( XiLogRes.GetResourceString( "srFailedToConnect" ) );
				}
				DateTime from		= dates[0];
				DateTime to			= dates[dates.Length-1];
				// For example, 3 days and 2 channels give 6, which is allowed; 4 days and 2
				// channels give 8, which throws before anything is sent.
				if( XiLogProperties.GetTotalReportSMS( from, to, channels ) > XiLogProperties.MaxRequestDataReportSMS )
				{
					throw new Exception( string.Format( GetResourceString( "srMaxSMS" ), XiLogProperties.MaxRequestDataReportSMS ) );
				}

				foreach( DateTime dtNext in dates )
				{
					foreach( ChannelProperties chnlprpNext in channels )
					{
						// Analogue channels use GetRDRP; every other channel type uses GetRDRF.
						if( chnlprpNext.ChannelType == ChannelProperties.ChannelTypeEnum.Analogue )
						{
							logger.GetRDRP( chnlprpNext.Board, dtNext );
						}
						else
						{
							logger.GetRDRF( chnlprpNext.Board, dtNext );
						}
						retVal++;
					}
				}
				return retVal;
			}
			finally
			{
				logger.Disconnect();
			}
		}
		#endregion

		#region Public Standby and Event Window Get/Set Methods
		/// <summary>
		/// This text is what SaveXml stores and what SetStandby parses back.
		/// </summary>
		public string GetStandby()
		{
			if( Standby != null )
			{
				return Standby.ToString();
			}
			return "";
		}

		public void SetStandby( string settings )
		{
			if( Standby != null )
			{
				Standby.Parse( settings );
			}
		}

		public string GetEventWindow()
		{
			if( EventWindow != null )
			{
				return EventWindow.ToString();
			}
			return "";
		}

		public void SetEventWindow( string settings )
		{
			if( EventWindow != null )
			{
				EventWindow.Parse( settings );
			}
		}
		
		#endregion

		#region Validation Methods and Functions
		/// <summary>
		/// Name errors throw straight away on their own. All other problems are gathered and thrown
		/// together as one exception with a line per error, so the user sees them all at once.
		/// </summary>
		public void Validate()
		{
			string strErrors			= "";
			ValidateName( true );

			// The cleaned notes are written straight to the field without a dirty flag, so they
			// reach the logger only if NOTES was already flagged.
			m_Notes = m_Notes.Replace("\r", "");
			m_Notes = m_Notes.Replace("\n", "");
			m_Notes = m_Notes.Replace("\t", "");

			if( HostNumber1.Length > 0 && !IsPhoneNumber(HostNumber1)	) 
			{
				strErrors 	+= string.Format(GetResourceString( "srErrPhoneNumberHost" ), HostNumber1 );
				strErrors	+= "\r\n";
			}

			if( Standby.Start > Standby.End )
			{
				strErrors	+= string.Format(GetResourceString("srErrStandby"), Standby.Start.ToShortTimeString(), Standby.End.ToShortTimeString() );
				strErrors	+= "\r\n";
			}
			if( m_AlarmStandby < 0 || m_AlarmStandby > 1440 )
			{
				strErrors	+= string.Format(GetResourceString( "srErrAlarmStandby" ), m_AlarmStandby );
				strErrors	+= "\r\n";
			}
			if( HostNumber1.Length == 0 )
			{
				if( FlagMRT || FlagMTT )
				{
					strErrors	+= GetResourceString( "srNoHostPhoneNumber" );
					strErrors	+= "\r\n";
				}
			}
 
			foreach(ChannelProperties prpNext in Channels )
			{
				string strErrorSensor	= "";
				if( !prpNext.Validate( ref strErrorSensor ) )
				{
					strErrors			+= strErrorSensor;
					strErrors			+= "\r\n";
				}
			}

			if( strErrors.Length > 0 )
			{
				throw new Exception( GetResourceString( "srErrValidation" ) + "\r\n\r\n" + strErrors );
			}	
		}
		// Logger name
		private bool ValidateName( bool bThrowExcpetion )
		{
			// Besides being non-empty, the name must pass Logger.IsValidSiteName.
			if( Name.Length == 0 )
			{
				if( bThrowExcpetion )
				{
					throw new Exception( XiLogRes.GetResourceString( "srErrNameRequired" ) );
				}
				return false;
			}
			else if ( !Logger.IsValidSiteName( Name ) )
			{
				if( bThrowExcpetion )
				{
					throw new Exception( string.Format( XiLogRes.GetResourceString( "srErrName" ), Name ) );
				}
				return false;
			}
			return true;
		}

		#endregion
		#region Misc Properties and Functions
		public static string GetResourceString( string id )
		{
			return XiLogLogger.GetResourceString( id );
		}

		public static bool IsNumeric( char c )
		{
			try
			{
				switch( c )
				{
					// Backspace, the delete character and the sign characters count as numeric so
					// that key-press filters let editing keys through.
					case (char)Keys.Back :
					case '\x7f' :
					case '-' :
					case '+' :
						return true;
					default :
						if( c >= '0' && c<= '9' )
						{
							return true;
						}
						// Any other character counts as numeric only if int.Parse accepts it; a
						// failed parse lands in the empty catch and returns false.
						int.Parse( string.Format( "{0}", c ) );
						return true;
				}
			}
			catch
			{
			}
			return false;		
		}

		/// <summary>
		/// The result is the inclusive day count times the channel count, with partial days dropped
		/// before adding one. For example, 10:00 on day 1 to 09:00 on day 3 is 1.96 days, giving 1
		/// + 1 = 2 days.
		/// </summary>
		public static int GetTotalReportSMS( DateTime from, DateTime to, ChannelProperties[] channels )
		{
			TimeSpan span					= to.Subtract( from );
			int totalDays					= (int)span.TotalDays+1;
			int totalChannels				= channels.Length;
			return totalDays*totalChannels;
		}

		/// <summary>
		/// Unlike IsNumeric, this rejects '-'. Other characters, including backspace and delete,
		/// fall through to IsNumeric, so it can filter key presses.
		/// </summary>
		public static bool IsPhoneNumber( char c )
		{
			switch( c )
			{
				case '+' :
					return true;
				case '-' :
					return false;
			}
			return IsNumeric( c );
		}

		/// <summary>
		/// The string must not be empty, because the first character is read at once; Validate
		/// checks the length before calling. After an optional leading '+', every character must
		/// pass IsNumeric and the rest must parse as a non-zero long. For example, "+441234"
		/// passes, while "000" and "12-3" fail.
		/// </summary>
		public static bool IsPhoneNumber( string phoneNumber )
		{
			int start						= phoneNumber[0]=='+' ? 1 : 0;

			for( int i=start; i<phoneNumber.Length; i++ )
			{
				if( !IsNumeric( phoneNumber[i] ) ) return false;
			}
			try
			{
				long val					= long.Parse( phoneNumber.Substring( start ) );
				if( val != 0 ) return true;
				
			}
			catch
			{
			}
			return false;
		}
		#endregion

		#region Copy, Save and Load Functions
		/// <summary>
		/// Standby and EventWindow end up as the same objects rhs uses. Channels, dirty flags and
		/// the MTT and MRT times are not copied; the logger type is rebuilt from rhs's kind.
		/// </summary>
		public void Copy( XiLogProperties rhs )
		{
			m_Name									= rhs.Name;
			m_Notes									= rhs.Notes;
			m_PhoneNumber							= rhs.PhoneNumber;
			m_bCommissioning						= rhs.Commissioning;
			m_Standby								= rhs.Standby;
			m_AlarmStandby							= rhs.AlarmStandby;
			m_AN1									= rhs.AlarmNumber1;
			m_AN2									= rhs.AlarmNumber2;
			m_bMRT									= rhs.m_bMRT;
			m_bMTT									= rhs.m_bMTT;
			m_EventWindow							= rhs.EventWindow ;
			m_HN1									= rhs.m_HN1;
			m_HostName								= rhs.m_HostName;
			m_LoggerType							= new LoggerType( rhs.m_LoggerType.XiLogType );
			SerialNumber							= rhs.SerialNumber;
			SoftwareVersion.Version					= rhs.SoftwareVersion.Version;
		}

		/// <summary>
		/// Values go through the setters while m_Loading suppresses change events; ClearDirtyFlags
		/// then discards the flags those setters raised. The earlier loading state is restored even
		/// if reading fails.
		/// </summary>
		public void LoadXml( XmlElement e, XmlDocument doc )
		{
			bool bTemp								= m_Loading;
			m_Loading								= true;
			try
			{
				Utilities.XmlHelper helper = new Utilities.XmlHelper( doc );
				// Host Phone Numbers
				HostNumber1							= helper.GetItemString( e, "HN1" );

				// Standby Details
				SetStandby( helper.GetItemString( e, "StandBy" ) );

				// Software Version
				SoftwareVersion.Version				= helper.GetItemDouble( e, "SoftwareVersion" );
		
				// Hardware Version
				HardwareVersion						= helper.GetItemDouble( e, "HardwareVersion" );

				PressureRating						= helper.GetItemDouble( e, "PressureRating" );

				Commissioning						= helper.GetItemBool( e, "Commissioning" );

				FlagMTT								= helper.GetItemBool( e, "MTT" );
				TimeMTT								= helper.GetItemDateTime( e, "MTTTime" );

				FlagMRT								= helper.GetItemBool( e, "MRT" );
				TimeMRT								= helper.GetItemDateTime( e, "MRTTime" );

				SetEventWindow( helper.GetItemString( e, "EventWindow" ) );

				AlarmStandby							= helper.GetItemInt( e, "AlarmStandby" );
				AlarmNumber1							= helper.GetItemString( e, "AN1" );
				AlarmNumber2							= helper.GetItemString( e, "AN2" );
				ClearDirtyFlags();
			}
			finally
			{
				m_Loading								= bTemp;
			}
		}

		/// <summary>
		/// Writes the same keys LoadXml reads. Name, notes and phone number are not stored here.
		/// </summary>
		public void SaveXml( XmlElement e, XmlDocument doc )
		{
			Utilities.XmlHelper helper = new Utilities.XmlHelper( doc );
			// Host Phone Numbers
			helper.SaveItem( e, "HN1", HostNumber1 );

			// Standby Details
			helper.SaveItem( e, "StandBy", GetStandby() );

			// Software Version
			helper.SaveItem( e, "SoftwareVersion", SoftwareVersion.ToString() );
		
			// Hardware Version
			helper.SaveItem( e, "HardwareVersion", HardwareVersion );

			helper.SaveItem( e, "PressureRating", PressureRating );

			helper.SaveItem( e, "Commissioning", Commissioning );

			helper.SaveItem( e, "MTT", FlagMTT );
			helper.SaveItem( e, "MTTTime", TimeMTT );

			helper.SaveItem( e, "MRT", FlagMRT );
			helper.SaveItem( e, "MRTTime", TimeMRT );

			helper.SaveItem( e, "EventWindow", GetEventWindow() );

			helper.SaveItem( e, "AlarmStandby", AlarmStandby );
			helper.SaveItem( e, "AN1", AlarmNumber1 );
			helper.SaveItem( e, "AN2", AlarmNumber2 );
		}
	
		#endregion	
		/// <summary>
		/// Appends alternating label and value entries, so arData grows by two items per setting.
		/// </summary>
		public void GetValues( ArrayList arData )
		{
			arData.Add( XiLogRes.GetResourceString( "srXiLogLogger" ) );
			arData.Add( LoggerTypeName );
			
			arData.Add( XiLogRes.GetResourceString( "srHostNumber" ) );
			arData.Add( HostNumber1 );
			
			arData.Add( XiLogRes.GetResourceString( "srStandby" ) );
			arData.Add( Standby.DisplayString() );
			
			arData.Add( XiLogRes.GetResourceString( "srSWVer" ) );
			arData.Add( SoftwareVersion.ToString() );

			arData.Add( XiLogRes.GetResourceString( "srHWVer" ) );
			arData.Add( HardwareVersion.ToString() );
			
			arData.Add( XiLogRes.GetResourceString( "srPressure" ) );
			arData.Add( PressureRating.ToString() );

			arData.Add( XiLogRes.GetResourceString( "srCommisioning" ) );
			if( Commissioning )
			{
				arData.Add( XiLogRes.GetResourceString( "srCommissioningModeOn" ) );
			}
			else
			{
				arData.Add( XiLogRes.GetResourceString( "srCommissioningModeOff" ) );
			}

			arData.Add( XiLogRes.GetResourceString( "srMTT" ) );
			if( FlagMTT )
			{
				arData.Add( XiLogRes.GetResourceString( "srOn" ) + " " + TimeMTT.ToShortTimeString() );
			}
			else
			{
				arData.Add( XiLogRes.GetResourceString( "srOff" ) + " " + TimeMTT.ToShortTimeString() );
			}

			arData.Add( XiLogRes.GetResourceString( "srMRT" ) );
			if( FlagMRT )
			{
				arData.Add( XiLogRes.GetResourceString( "srOn" ) + " " + TimeMRT.ToShortTimeString() );
			}
			else
			{
				arData.Add( XiLogRes.GetResourceString( "srOff" ) + " " + TimeMRT.ToShortTimeString() );
			}

			
			arData.Add( XiLogRes.GetResourceString( "srEventDetails" ) );
			arData.Add( EventWindow.DisplayString() );
			
			arData.Add( XiLogRes.GetResourceString( "srAlarmStandby" ) );
			arData.Add( AlarmStandby.ToString() + " " + XiLogRes.GetResourceString( "srMinutes" ) );
			
			arData.Add( XiLogRes.GetResourceString( "srAlarmPhoneNumber" ) + " 1" );
			arData.Add( AlarmNumber1 );

			arData.Add( XiLogRes.GetResourceString( "srAlarmPhoneNumber" ) + " 2" );
			arData.Add( AlarmNumber2 );

		}

		#region Event Methods 
		private	void Step( string msg )
		{
			if( evtUploadStep != null )
			{
				evtUploadStep( msg );
			}
		}

		/// <summary>
		/// Raised only while no load or transfer is running; calls from inside this class pass
		/// false.
		/// </summary>
		public	void PropertyChanged( bool InternalChange )
		{
			if( m_Loading ) return;
			if( evtPropertyChanged != null )
			{
				evtPropertyChanged( InternalChange );
			}
		}
		#endregion
		/// <summary>
		/// Keys of m_DirtyFlags. CLOCK and STANDBY are set by SetDirty() but sent through the
		/// IsDirty state of Clock and Standby.
		/// </summary>
		public enum Flags
		{
			NAME,
			NOTES,
			HN1,
			COMMISSIONING,
			CLOCK,
			STANDBY,
			MTT,
			MRT,
			ALARM_STANDBY,
			AN1,
			AN2,
		}
	
		#region Event Handlers
		public event UploadEvent		evtUploadComplete;
		public event FailEvent			evtFailed;
		public event MessageEvent		evtUploadStep;
		public event PropertyChanged	evtPropertyChanged;
		#endregion

		#region Private Variables
		private SWVersionProperties		m_SWVersion					= new SWVersionProperties(0);
		/// <summary>
		/// Replaced whole by GetLoggerInfo and SetLoggerInfo; the description, rating, version and
		/// serial properties read through it.
		/// </summary>
		LoggerInformationResponseEventArgs				m_LoggerInfo;

		private string					m_Name;
		private string					m_PhoneNumber;
		private string					m_HostName;
		private string					m_Notes;
		private string					m_HN1;
		private XiLogClock				m_Clock;
		/// <summary>
		/// Maps Flags values to bool. IsDirty counts any entry, while TotalDirty counts only true
		/// ones.
		/// </summary>
		private Hashtable				m_DirtyFlags;
		private bool					m_bCommissioning;

		private bool					m_bMRT;	// Message Receive Time
		private DateTime				m_dtMRT;
		private bool					m_bMTT;	// Message Transmit Time	
		private DateTime				m_dtMTT;

		private StartEndDaysArgs		m_Standby;
		private StartEndDaysArgs		m_EventWindow;
		private int						m_AlarmStandby;
		private string					m_AN1;
		private string					m_AN2;
		private LoggerType				m_LoggerType;
		private bool					m_blnDownloadPassed			= true;
		private bool					m_Loading;
		private	int						m_SignalStrength;
		private	bool					m_Cancel;
		private ArrayList				m_Channels;
		private ArrayList				m_Boards;
		private DigitalChannelProperties[]			m_DigitalChannels;
		private AnalogueChannelProperties[]			m_AnalogueChannels;

		/// <summary>
		/// Set by DownloadChanges and Upload and read by their thread methods, so transfers on one
		/// instance share this field.
		/// </summary>
		private XiLogLogger				m_objLogger;
		/// <summary>
		/// Decides whether UploadThread reads channel data or only raises a step message per
		/// channel.
		/// </summary>
		private	bool					m_blnLoadChannels			= true;
		#endregion

	}
}
