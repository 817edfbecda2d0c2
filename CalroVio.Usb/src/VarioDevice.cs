/*
 * Drives the vario over USB HID: public methods frame a command into an output report and write
 * it, and OnDataReceived decodes each reply and raises the matching event. Only one command may be
 * outstanding at a time. SendCommand records lastCommand and sets a pending flag, which is cleared
 * when a reply carrying GET_MAGIC arrives, when the write fails or when the device is removed.
 * Replies are routed by the response that commandToValue expects for lastCommand, and only once an
 * INITIALIZED reply has set IsInitialized. Track memory is read in chunks: ReadTracks requests the
 * first chunk, and the caller calls ContinueReadingTrackData after each TrackReceived to ask for
 * the next one or retry it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalroVio.Usb.Extensions;
using System.ComponentModel;
using CalroVio.Shared.Converters;
using CalroVio.Shared;

namespace CalroVio.Usb
{
	public class VarioDevice : HIDDevice, INotifyPropertyChanged
	{
        #region private fields
		/// <summary>
		/// Outgoing counter written into the last two bytes of every report. It is incremented
		/// after each write attempt, wrapping from 65535 to 0.
		/// </summary>
		ushort packetCounter;
		/// <summary>
		/// Counter taken from the last two bytes of the previous reply. A reply carrying the same
		/// value is treated as a repeat and ignored.
		/// </summary>
		ushort receivedPacketCounter;
		/// <summary>
		/// Set while a written command awaits its reply. SendCommand throws while it is set.
		/// </summary>
		bool _responsePending = false;
		/// <summary>
		/// Set by OnReadTrack when the last chunk came back with an unexpected response code, so
		/// ContinueReadingTrackData re-sends instead of advancing.
		/// </summary>
		bool _trackError = false;
		/// <summary>
		/// Device address of the chunk currently requested. It advances by _bytesRequested after
		/// each good chunk.
		/// </summary>
		uint _currentTrackAddress = 0;
		/// <summary>
		/// Progress of a track read, counted in entries rather than bytes.
		/// </summary>
		private int _tracksReceived = 0;
		private int _trackCount = 0;
		/// <summary>
		/// Length of the outstanding track request. GetTracks also uses it as the number of bytes
		/// to copy from the reply.
		/// </summary>
		private byte _bytesRequested = 0;

		/// <summary>
		/// Maps each command to the reply code it should produce. GetExpectedResponse reads it on
		/// every reply, so editing an entry changes how replies are routed.
		/// </summary>
		public Dictionary<VarioCommand, VarioResponse> commandToValue = new Dictionary<VarioCommand, VarioResponse>();
		VarioCommand lastCommand;
		/// <summary>
		/// Entry size used to turn byte counts into track counts and back.
		/// </summary>
		public byte TrackEntrySize
		{
			get
			{
				return _trackEntrySize;
			}
		}
		#endregion

		#region constants
		/// <summary>
		/// Largest chunk requested in one READ_TRACK. The value is held in a single length byte.
		/// </summary>
		private byte _trackPayloadSize = 57;
		private byte _trackEntrySize = TrackEntry.Size;
		internal const int VENDOR_ID = 9207;
		internal const int PRODUCT_ID = 1;
		internal const byte SET_MAGIC = 0x24;
		internal const byte GET_MAGIC = 0x23;
		/// <summary>
		/// Header length on both directions: report id, magic, command or response code, and
		/// checksum offset. Payload starts here.
		/// </summary>
		private const int MIN_PACKET_SIZE = 0x4;
		public const int FIRST_TRACK = 0x2000;
		/// <summary>
		/// Inclusive upper bound for track addresses, checked by OnReadTrack and IsTrackSizeValid.
		/// </summary>
		public const int LAST_TRACK = 0x1FFFFA;
		#endregion

		#region events
		public event EventHandler VarioInitialized;
		public event EventHandler EraseFlightsCompleted;
		public event EventHandler EraseTracksCompleted;
		public event EventHandler SetFactoryDefaultsCompleted;
		public event VarioLogEventHandler LogReceived;
		public event VarioTrackEventHandler TrackReceived;
		public event VarioTimeEventHandler TimeReceived;
		public event EventHandler ReceivedVarioData;
		public event VarioResponseEventHandler VarioError;
		public event VarioResponseEventHandler ReceivingVarioData;
		public event VarioCommandEventHandler VarioCommandSent;
		public event VarioOptionsEvent VarioOptionsReceived;
		#endregion

		#region constructor
		/// <summary>
		/// Every command sent by the public methods has an entry here, so GetExpectedResponse finds
		/// one for each of them.
		/// </summary>
		public VarioDevice()
			: base(VarioDevice.VENDOR_ID, VarioDevice.PRODUCT_ID)
		{
			commandToValue = new Dictionary<VarioCommand, VarioResponse>();
			commandToValue.Add(VarioCommand.ERASE_FLIGHTS, VarioResponse.OK);
			commandToValue.Add(VarioCommand.ERASE_TRACKS, VarioResponse.OK);
			commandToValue.Add(VarioCommand.INITIALIZE, VarioResponse.INITIALIZED);
			commandToValue.Add(VarioCommand.READ_ID, VarioResponse.ID);
			commandToValue.Add(VarioCommand.READ_LOG, VarioResponse.LOG);
			commandToValue.Add(VarioCommand.READ_OPTION, VarioResponse.OPTION);
			commandToValue.Add(VarioCommand.READ_OPTIONS, VarioResponse.OPTIONS);
			commandToValue.Add(VarioCommand.READ_RTC, VarioResponse.RTC);
			commandToValue.Add(VarioCommand.READ_TRACK, VarioResponse.TRACK);
			commandToValue.Add(VarioCommand.READ_TRACK_LOG_COUNT, VarioResponse.TRLOG_COUNT);
			commandToValue.Add(VarioCommand.REALTIME_DATA, VarioResponse.REALTIME_DATA);
			commandToValue.Add(VarioCommand.SET_FACTORY_DEFAULTS, VarioResponse.OK);
			commandToValue.Add(VarioCommand.WRITE_OPTION, VarioResponse.OK);
			commandToValue.Add(VarioCommand.WRITE_OPTIONS, VarioResponse.OK);
			commandToValue.Add(VarioCommand.WRITE_RTC, VarioResponse.OK);
			_responsePending = false;
		}
		#endregion

		#region device specific methods
		/// <summary>
		/// The indexer throws KeyNotFoundException if lastCommand has no entry. The result is valid
		/// only while lastCommand is the command the reply answers.
		/// </summary>
		public VarioResponse GetExpectedResponse()
		{
			return commandToValue[lastCommand];
		}

		protected override void OnDeviceRemoved()
		{
			base.OnDeviceRemoved();
			// After removal the device must be initialized again before replies are dispatched, and
			// no reply is awaited any more.
			IsInitialized = false;
			_responsePending = false;
		}

		/// <summary>
		/// Replies are filtered first: a repeated trailing counter or a wrong magic byte drops the
		/// packet. Accepted packets clear the pending flag and raise ReceivingVarioData. An
		/// INITIALIZED code marks the device ready; any other code goes to a handler chosen by the
		/// expected response, provided the device is initialized. Exceptions from handlers (e.g.
		/// OnReadTrack) propagate out of this method.
		/// </summary>
		protected override void OnDataReceived(byte[] data)
		{
			base.OnDataReceived(data);
			// The counter sits in the final two bytes of the report, at the same place SendCommand
			// writes its own counter.
			ushort count = BinaryUtility.BytesToUShort(data[data.Length - 2], data[data.Length - 1]);
			bool sameRec = receivedPacketCounter == count;
			receivedPacketCounter = count;
			if (!sameRec && IsAttached)
			{
				// Byte 1 is the direction magic and byte 2 the response code; byte 0 is the report
				// id.
				if (GET_MAGIC == data[1])
				{
					_responsePending = false;
					if (ReceivingVarioData != null)
					{
						ReceivingVarioData(this, new VarioResponseEventArgs() { Data = (VarioResponse)data[2] , RawData = data, ReceivedPacketNumber = receivedPacketCounter,OutgoingPacketCounter = packetCounter});
					}
					VarioResponse r = (VarioResponse)data[2];
					VarioResponse expectedResponse = GetExpectedResponse();
					//for write_rtc opt,track we need to look for ok to notify app
					//we get an init response even if user did not initiaze it in some scenarios
					if (VarioResponse.INITIALIZED == r)
					{
						// An INITIALIZED reply is accepted whatever command was last sent.
						OnVarioInitialized();
					}
					else
					{
						// Before initialization, replies still clear the pending flag and raise
						// the two general events but reach no specific handler.
						if (IsInitialized)
						{
							// hasErrors compares the code actually received with the code
							// expected. Only the log and track handlers receive it.
							bool hasErrors = expectedResponse != r;
							// Expected codes with no case here, such as ID and TRLOG_COUNT, reach
							// callers only through ReceivingVarioData and ReceivedVarioData.
							switch (expectedResponse)
							{
								case VarioResponse.LOG:
									OnReadLog(data, r, hasErrors);
									break;
								case VarioResponse.REALTIME_DATA:
									OnRealtimeData(data);
									break;
								case VarioResponse.RTC:
									OnTime(data);
									break;
								case VarioResponse.OK:
									OnOk();
									break;
								case VarioResponse.OPTION:
									OnOption(data);
									break;
								case VarioResponse.OPTIONS:
									OnOptions(data);
									break;
								case VarioResponse.TRACK:
									OnReadTrack(data, r, hasErrors);
									break;
							}

							if (IsError(r))
							{
								OnVarioError(data);
							}
							expectedResponse = VarioResponse.TIMING;

						}//if initialized
					}
					// Raised with null sender and arguments for every accepted reply, after any
					// specific handler has run.
					if (ReceivedVarioData != null)
					{
						ReceivedVarioData(null, null);
					}
				}//if data recieved
			}
		}

		/// <summary>
		/// Reached whenever the expected reply is OK, without checking the received code. Commands
		/// with no case here, such as WRITE_RTC and WRITE_OPTIONS, raise no completion event.
		/// </summary>
		protected void OnOk()
		{
			switch (lastCommand)
			{
				case VarioCommand.ERASE_FLIGHTS:
					if (EraseFlightsCompleted != null)
					{
						EraseFlightsCompleted(this, new EventArgs());
					}
					break;
				case VarioCommand.ERASE_TRACKS:
					if (EraseTracksCompleted != null)
					{
						EraseTracksCompleted(this, new EventArgs());
					}
					break;
				case VarioCommand.SET_FACTORY_DEFAULTS:
					if (SetFactoryDefaultsCompleted != null)
					{
						SetFactoryDefaultsCompleted(this, new EventArgs());
					}
					break;
			}

		}

		/// <summary>
		/// Reports the response code from byte 2 together with the raw packet and both counters.
		/// </summary>
		protected void OnVarioError(byte[] data)
		{
			if (VarioError != null)
			{
				VarioError(this, new VarioResponseEventArgs { Data = (VarioResponse)data[2], RawData = data,ReceivedPacketNumber = receivedPacketCounter,OutgoingPacketCounter = packetCounter});
			}
		}

		protected bool IsError(VarioResponse response)
		{
			return false;
		}

		/// <summary>
		/// Payload fields are little-endian from byte 4 on. Each setter raises PropertyChanged.
		/// </summary>
		protected void OnRealtimeData(byte[] data)
		{
			// Unsigned 24-bit value: bytes 0x10,0x27,0x00 give 10000.
			Altitude = data[4] | (data[5] << 8) | (data[6] << 16);
			// Cast to short makes this signed: bytes 0xFF,0xFF give -1. Bytes 0x2C,0x01 in the
			// next field give 300.
			ClimbRate = (short)( data[7] | (data[8] << 8));
			BatteryVoltagex100 = (short)(data[9] | (data[10] << 8));
		}

		#endregion

		#region business methods
		/// <summary>
		/// Clearing IsInitialized first stops other replies from being routed until the INITIALIZED
		/// reply arrives.
		/// </summary>
		public void InitializeVario()
		{
			IsInitialized = false ;
			SendCommand(VarioCommand.INITIALIZE);
		}

		protected void OnVarioInitialized()
		{
			IsInitialized = true;
			if (VarioInitialized != null)
			{
				VarioInitialized(this, new EventArgs());
			}
		}

		public void EraseTracks()
		{
			SendCommand(VarioCommand.ERASE_TRACKS);
		}

		public void EraseFlights()
		{
			SendCommand(VarioCommand.ERASE_FLIGHTS);
		}

		public void SetFactoryDefaults()
		{
			SendCommand(VarioCommand.SET_FACTORY_DEFAULTS);
		}

		/// <summary>
		/// Starts a chunked read at log.TrackAddress and always asks for a full 57 bytes first.
		/// Further chunks come from ContinueReadingTrackData.
		/// </summary>
		public void ReadTracks(VarioLog log)
		{
			_trackCount = log.TrackPoints;
			_tracksReceived = 0;
			_currentTrackAddress = log.TrackAddress;
			// Request payload is the 4-byte address followed by one length byte, 5 bytes in all.
			List<byte> data = new List<byte>(BinaryUtility.BytesFromUInt(_currentTrackAddress));
			_bytesRequested = _trackPayloadSize;
			data.Add(_trackPayloadSize);
			SendCommand(VarioCommand.READ_TRACK, data.ToArray());
		}

		/// <summary>
		/// The index is truncated to one byte, so 256 is sent as 0.
		/// </summary>
		public void ReadLog(int index)
		{
			SendCommand(VarioCommand.READ_LOG, (byte)index);
		}

		/// <summary>
		/// Exceptions from parsing or from a LogReceived handler are caught and logged, so a bad
		/// log packet raises no event.
		/// </summary>
		protected void OnReadLog(byte[] data, VarioResponse actualResponse, bool hasErrors)
		{
            try
            {
                // The log is flagged invalid when StartTime is DateTime.MinValue, or when
                // EndAltitude, MaxAltitude, MaxClimb and MaxSink are all -1, or all 0.
                VarioLog log = new VarioLog(data);
                //01/01/1900,-1,-1,-1,-1,-1
                bool isInvalid = log.StartTime == DateTime.MinValue 
                    || log.EndAltitude == -1
                    && log.EndAltitude == -1
                    && log.MaxAltitude == -1
                    && log.MaxClimb == -1
                    && log.MaxSink == -1 
                    ? true
                    :
                    log.EndAltitude == 0
                    && log.EndAltitude == 0
                    && log.MaxAltitude == 0
                    && log.MaxClimb == 0
                    && log.MaxSink == 0
                    ? true : false;
                bool isValid = !isInvalid;

                if (LogReceived != null)
                {
                    // Invalid logs are still passed on, with IsValid false, so subscribers decide
                    // what to do with them.
                    ReceivingVarioData<VarioLogEventArgs> dataEA = new ReceivingVarioData<VarioLogEventArgs>() { Data = new VarioLogEventArgs() { VarioLog = log, IsValid = isValid }, HasErrors = hasErrors, RawData = data, OutgoingPacketCounter = packetCounter, ReceivedPacketNumber = receivedPacketCounter, ActualResponse = actualResponse };
                    LogReceived(this, dataEA);
                }
            }
            catch (Exception ex)
            {
                CalroVio.Shared.Logging.LogMessage("Unhandled error:" + ex.Message);
            }
        }

		public void ReadDeviceId()
		{
			SendCommand(VarioCommand.READ_ID);
		}

		public void ReadTrackLogCount()
		{
			SendCommand(VarioCommand.READ_TRACK_LOG_COUNT);
		}

		public void ReadTime()
		{
			SendCommand(VarioCommand.READ_RTC);
		}

		/// <summary>
		/// Uses local time from DateTime.Now.
		/// </summary>
		public void SetTime()
		{
			SetTime(DateTime.Now);
		}

		/// <summary>
		/// Reads year from byte 4 as an offset from 2000, then month, day, hour, minute and second,
		/// skipping byte 6. SetTime fills that same position with the day of week.
		/// </summary>
		protected void OnTime(byte[] data)
		{
			//09/06/12 16:08:44 //MM/dd/yy
			DateTime time;
			try
			{
				time = new DateTime(data[4] + 2000, //year
											data[5], //month
											data[7], //day
											data[8], //hour
											data[9], //min
											data[10] //sec
											);
			}
			catch
			{
				// Out-of-range fields make the DateTime constructor throw. The event is then still
				// raised, with DateTime.MinValue.
				time = DateTime.MinValue;
			}
			if (TimeReceived != null)
				{
					TimeReceived(this, new VarioTimeEventArgs { Date = time });
				}
		}

		public void SetTime(DateTime time)
		{
			// Payload follows the 4-byte header, so the year lands at byte 4 and the day of week
			// at byte 6. Years outside 2000 to 2255 wrap in the byte cast. DayOfWeek counts Sunday
			// as 0, so adding 1 gives 1 to 7. The 8-byte payload makes a 13-byte command with the
			// checksum at 12.
			byte[] d ={(byte)(time.Year - 2000), 
							(byte)time.Month,
							(byte) (time.DayOfWeek+1), //from docs: 1=sun, 7=sat 
							(byte)time.Day,
							(byte)time.Hour,
							(byte)time.Minute, 
							(byte)time.Second, 
							0
							};
			SendCommand(VarioCommand.WRITE_RTC, d);
		}

		public void WriteOptions(VarioOptions options)
		{
			SendCommand(VarioCommand.WRITE_OPTIONS, options.ToArray());
		}

		protected void OnOption(byte[] data)
		{

		}

		public void GetOptions()
		{
			SendCommand(VarioCommand.READ_OPTIONS);
		}

		/// <summary>
		/// The whole packet, header included, is handed to VarioOptions.SetOptions. The options
		/// object itself is passed as the event argument.
		/// </summary>
		protected void OnOptions(byte[] data)
		{
			VarioOptions options = new VarioOptions();
			options.SetOptions(data);
			if (VarioOptionsReceived != null)
			{
				VarioOptionsReceived(this, options);
			}
		}

		/// <summary>
		/// Checks that the last entry ends below LAST_TRACK (0x1FFFFA = 2097146). The comparison is
		/// strict, so ending exactly at the bound fails. Starting at FIRST_TRACK (8192), tracks *
		/// entry size must stay under 2088954.
		/// </summary>
		public bool IsTrackSizeValid(int tracks, int trackAddress)
		{
			int size = tracks * _trackEntrySize;
			return (size + trackAddress) < LAST_TRACK;
		}

		/// <summary>
		/// Clears and then sets _trackError for ContinueReadingTrackData to read. On error, Data is
		/// left unset in the event arguments.
		/// </summary>
		protected void OnReadTrack(byte[] data, VarioResponse actualResponse, bool hasErrors)
		{
			_trackError = false;
			CalroVio.Shared.Logging.LogMessage("--OnReadTrack---");
			ReceivingVarioData<VarioTrackEventArgs> dataEA = new ReceivingVarioData<VarioTrackEventArgs>() { HasErrors = hasErrors,OutgoingPacketCounter = packetCounter,ReceivedPacketNumber = receivedPacketCounter,RawData = data,ActualResponse = actualResponse } ;
			// The thrown exception leaves OnDataReceived and reaches its caller. The pending flag
			// has already been cleared by then.
			if (_currentTrackAddress > LAST_TRACK) //cannot rely on lower bounds,theres log with first address and no tracks
			{
			   throw new Exception("Invalid log data found on device: _currentTrackAddress > LAST_TRACK");
			}

			// Chunk bytes are copied out only when the received code matches the expected one.
			if (!hasErrors)
			{
				byte[] tracklogData = GetTracks(data);
                dataEA.Data = new VarioTrackEventArgs { TrackData = tracklogData };
                if (TrackReceived != null)
                {
                    CalroVio.Shared.Logging.LogMessage("***TrackReceived***");

                    TrackReceived(this, dataEA);
                }
			}
			else
			{
				//We will not be using this track log data
				_trackError = true;
				CalroVio.Shared.Logging.LogMessage("***TrackReceived: Error ***");
				if (TrackReceived != null)
				{
					TrackReceived(this, dataEA);
				}
			}

		}

		/// <summary>
		/// Call after each TrackReceived. On success it advances the point count by the bytes just
		/// read divided by 3 and the address by those bytes. It then requests min(remaining bytes,
		/// 57), and only while points remain. After an error it re-requests the same address and
		/// size. Example: 50 points = 150 bytes are read as 57, 57 and 36. Returns false when it
		/// requested more, true when the track is complete.
		/// </summary>
		public bool ContinueReadingTrackData()
		{
			bool isFinished = true;
			CalroVio.Shared.Logging.LogMessage("Continue Reading Track Data:" + _bytesRequested);
			if (!_trackError)
			{      
				// Integer division: a partial entry at the end of a chunk is not counted.
				_tracksReceived += _bytesRequested / _trackEntrySize;
				_currentTrackAddress += _bytesRequested;
				int remainder = _trackCount - _tracksReceived;
				int bytesRemaining = remainder * _trackEntrySize;
				// The cast is safe here because the value is below 57. When nothing remains, this
				// becomes 0.
				_bytesRequested = bytesRemaining < _trackPayloadSize ? (byte)bytesRemaining : _trackPayloadSize;
				List<byte> data = new List<byte>(BinaryUtility.BytesFromUInt(_currentTrackAddress));
				data.Add(_bytesRequested);
				// When every entry is counted, no request is sent and true is returned.
				if (_tracksReceived < _trackCount)
				{
					SendCommand(VarioCommand.READ_TRACK, data.ToArray());
					isFinished = false;
				}

			}
			else
			{

				// No retry count is kept: each call after an error re-sends the same address and
				// length.
				List<byte> data = new List<byte>(BinaryUtility.BytesFromUInt(_currentTrackAddress));
				data.Add(_bytesRequested);
				SendCommand(VarioCommand.READ_TRACK, data.ToArray());
				isFinished = false;
			}

			return isFinished;
		}

		/// <summary>
		/// Must run before _bytesRequested changes, i.e. before ContinueReadingTrackData.
		/// ConstrainedCopy throws if the packet is shorter than 4 + _bytesRequested.
		/// </summary>
		protected byte[] GetTracks(byte[] data)
		{
			int offset = MIN_PACKET_SIZE;//packet header
			byte[] trackLogData = new byte[_bytesRequested];
			Array.ConstrainedCopy(data, offset, trackLogData, 0, _bytesRequested);
			return trackLogData;
		}

		public void EnableRealtime()
		{
			SendCommand(VarioCommand.REALTIME_DATA);
		}

		/// <summary>
		/// Sends the header and checksum with no payload, giving a 5-byte command with
		/// checksumOffset 4.
		/// </summary>
		protected void SendCommand(VarioCommand command)
		{
			SendCommand(command, new byte[0]);
		}

		protected void SendCommand(VarioCommand command, byte data)
		{
			SendCommand(command, new byte[] { data });
		}

		/// <summary>
		/// Does nothing when no device is attached and throws when a reply is still pending.
		/// Otherwise it builds the command, places it at the start of an OutputReportLength report
		/// with the counter at the end, and writes it.
		/// </summary>
		protected void SendCommand(VarioCommand command, byte[] data)
		{
            
			if (IsAttached)
			{
				if (!_responsePending)
				{
				byte headerSize = MIN_PACKET_SIZE;
				// Command length is header plus payload plus one checksum byte. READ_LOG with
				// index 3 gives 6 bytes, with the checksum at offset 5.
				int cmdSize = 1 + headerSize + data.Length;
				int checksumOffset = headerSize + data.Length;
				byte[] cmd = new byte[cmdSize];
				if (data != null)
					{
						data.CopyTo(cmd, MIN_PACKET_SIZE);
					}
					cmd[0] = 0x0; //report id
					cmd[1] = SET_MAGIC;
					cmd[2] = (byte)command;
					// Byte 3 carries the checksum's position, so the device can find the end of a
					// variable-length payload.
					cmd[3] = (byte)checksumOffset;
					// The checksum is computed over the whole array while its own slot is still 0.
					cmd[checksumOffset] = ByteArrayExtension.Checksum(cmd);
				try
				{
						byte[] report = new byte[OutputReportLength];
					// BitConverter uses the machine's byte order, so on a little-endian host the
					// low byte goes to OutputReportLength - 2.
					byte[] packetCounterBytes = BitConverter.GetBytes(packetCounter);
					report[OutputReportLength - 2] = packetCounterBytes[0];
					report[OutputReportLength - 1] = packetCounterBytes[1];
					cmd.CopyTo(report, 0);
					// lastCommand and the pending flag are set before the write so the reply is
					// matched to this command and further sends are refused until it arrives (or
					// the write fails, or the device is removed).
					lastCommand = command;
                    CalroVio.Shared.Logging.LogMessage("PENDING: " + command);
					_responsePending = true;
					fileStream.Write(report, 0, OutputReportLength);
					if (VarioCommandSent != null)
					{
						VarioCommandSent(this, new VarioCommandEventArgs { Data = command, RawData = report, ReceivedPacketNumber = receivedPacketCounter, OutgoingPacketCounter = packetCounter });
					}
				}
				catch (Exception)
				{
					// A failed write clears the pending flag so the next command can be sent. The
					// error event is raised with a null sender.
					_responsePending = false;
					if (VarioError != null)
					{
						VarioError(null, new VarioResponseEventArgs { Message = "USB Error" });
					}
				}
				// Counts write attempts, including failed ones.
				packetCounter++;
				}
			else
			{
					// The message names both the refused command and the one still awaiting its
					// reply.
					string msg = string.Format("Failed to execute {0} command. {1} command has not completed.", command, lastCommand);
                    CalroVio.Shared.Logging.LogMessage(msg);
					throw new Exception(msg);
			}
			}
		}

        bool _ProcessInvalidLogs;
        public bool ProcessInvalidLogs
        {
            get
            {
                return _ProcessInvalidLogs;
            }
            set
            {
                _ProcessInvalidLogs = value;
            }
        }
		#endregion

		#region implement INotifyPropertyChanged
		bool _IsInitialized;
		/// <summary>
		/// Every set raises PropertyChanged, even when the value does not change.
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				return _IsInitialized;
			}
			set
			{
				_IsInitialized = value;
				RaisePropertyChanged("IsInitialized");
			}
		}

		public bool IsResponsePending {
			get {
				return _responsePending;
			}
		}

		/// <summary>
		/// Set only from realtime replies.
		/// </summary>
		int _Altitude;
		public int Altitude
		{
			get
			{
				return _Altitude;
			}
			set
			{
				_Altitude = value;
				RaisePropertyChanged("Altitude");
			}
		}

		short _ClimbRate;
		public short ClimbRate
		{
			get
			{
				return _ClimbRate;
			}
			set
			{
				_ClimbRate = value;
				RaisePropertyChanged("ClimbRate");
			}
		}


		short _BatteryVoltagex100;
		public short BatteryVoltagex100
		{
			get
			{
				return _BatteryVoltagex100;
			}
			set
			{
				_BatteryVoltagex100 = value;
				RaisePropertyChanged("BatteryVoltagex100");
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
		#endregion

		/// <summary>
		/// Keeps the last written command after its reply arrives. It is set even when the write
		/// fails.
		/// </summary>
		public VarioCommand LastCommand
		{
			get
			{
				return lastCommand;
			}
		}
	}
}
