/*
 * Drives the dashboard's two-phase download from the vario. First it reads log entries one index
 * at a time, and each valid log with no saved flight becomes a DownloadedFlight. Then, on command,
 * it reads each queued flight's track bytes and saves the Flight and a FlightLog once enough bytes
 * arrive. Every step is a device request continued from the matching event handler, so the chain
 * is carried by currentLog, flightIndex and transferMode. Leaving the Dashboard view sets
 * isPaused, which stops handlers from sending the next request, and Resume restarts the chain
 * according to transferMode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CalroVio.Data;
using CalroVio.Model.Controllers;
using CalroVio.Model.Data;
using CalroVio.Shared;
using CalroVio.Shared.Extensions;
using CalroVio.Usb;

namespace CalroVio.Model
{
    public class DashboardViewModel : CalroVioModel
    {
        /// <summary>
        /// Tells Resume which chain to restart. Logs re-requests currentLog, Tracks continues or
        /// advances the current flight, and None restarts nothing.
        /// </summary>
        private DashboardTransferMode transferMode { get; set; }

        /// <summary>
        /// While true, handlers still store incoming replies but send no further request.
        /// </summary>
        private bool isPaused = false;
        /// <summary>
        /// Index into DownloadedFlightCollection of the flight whose tracks are being read.
        /// </summary>
        private int flightIndex = 0;
        /// <summary>
        /// Index of the next log to request. It advances only after an error-free reply, so an
        /// errored reply re-requests the same index.
        /// </summary>
        private int currentLog = 0;
        /// <summary>
        /// Number of log slots a scan covers; with 100 the scan requests indices 0 through 99.
        /// </summary>
        private int logCount = 100;

        public DashboardViewModel()
            : base()
        {

            // The view broadcast from AppViewModel.CurrentView is what pauses and resumes this
            // model's transfers.
            EventController.ViewChanged += new RoutedEventHandler( EventController_ViewChanged );

            Logging.LogMessage( "DashboardViewModel" );

            DeviceModel.Device.ProcessInvalidLogs = true;
            DeviceModel.Device.LogReceived += new VarioLogEventHandler( Device_VarioLogReceived );
            DeviceModel.Device.TrackReceived += new VarioTrackEventHandler( Device_TrackReceived );
            DeviceModel.Device.VarioInitialized += new EventHandler( Device_VarioInitialized );

            //Flights
            var flights = Flight.All();
            // Flights starts with every saved flight wrapped for display. Flights found invalid
            // during a track run are appended later.
            var lst = new ObservableCollection<DashboardFlight>();

            foreach ( var x in flights )
                lst.Add( new DashboardFlight { Flight = x } );

            Flights = lst;

            DownloadAllFlightsCommand = new DelegateCommand( ( c ) => OnDownloadAllFlightTracks() );
            ReadAllLogsCommand = new DelegateCommand( ( c ) => OnReadAllLogs() );
            DownloadedFlightCollection = new ObservableCollection<DownloadedFlight>();


            // Start processing logs when we initialize. The user may be viewing a flight and not on the dashboard.  the program will 
            // continue to process the log states until we finish.
            if ( DeviceModel.Device.IsInitialized && DeviceModel.Device.IsResponsePending == false )
            {
                Logging.LogMessage( "Device already initialized, Reading logs" );
                // Set before the scan starts, since the first log reply only updates the status
                // once it has been processed.
                LogStatus = "(reading logs 0% complete)";
                OnReadAllLogs();
            }
        }

        void EventController_ViewChanged( object sender, RoutedEventArgs e )
        {

            // The sender carries the new CurrentView value.
            var view = ( CurrentView )sender;

            if ( view == CurrentView.Dashboard )
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }

        /// <summary>
        /// Does nothing unless paused. If a device response is still pending, it sends nothing and
        /// waits for the next ReceivedVarioData to try again, so a new request does not go out over
        /// one in flight.
        /// </summary>
        protected override void Resume()
        {
            if ( isPaused == true )
            {
                if ( DeviceModel.Device.IsResponsePending == false )
                {
                    isPaused = false;
                    if ( transferMode == DashboardTransferMode.Logs )
                    {
                        // A reply that arrived while paused has already advanced currentLog, so
                        // this asks for the next index, not a repeat.
                        DeviceModel.Device.ReadLog( currentLog );
                    }
                    else if ( transferMode == DashboardTransferMode.Tracks )
                    {
                        // A flight whose tracks were completed while paused is followed by the
                        // next flight.
                        if ( DownloadedFlightCollection[ flightIndex ].IsDownloaded )
                        {
                            OnDownloadNextFlightTracks();
                        }
                        else
                        {
                            // The current flight's buffer is still short, so reading continues
                            // where the device stopped.
                            DeviceModel.Device.ContinueReadingTrackData();
                        }
                    }
                }
                else
                {
                    // The handler unsubscribes itself first, so it fires once and then calls
                    // Resume, which may wait again.
                    DeviceModel.Device.ReceivedVarioData += new EventHandler( Device_ReceivedVarioData );
                }
            }
        }

        void Device_ReceivedVarioData( object sender, EventArgs e )
        {
            DeviceModel.Device.ReceivedVarioData -= Device_ReceivedVarioData;
            Resume();
        }

        /// <summary>
        /// Only sets the flag. A request already sent still completes, and its reply is handled
        /// with isPaused true.
        /// </summary>
        protected override void Pause()
        {
            Logging.Log( "\n\n**** Paused*** \n\n" );
            isPaused = true;
        }

        /// <summary>
        /// Appends each error-free chunk to the current flight's buffer and compares its length
        /// with TrackPoints times TrackEntrySize. For example, with 50 points and an entry size of
        /// 16 the target is 800. After 512 bytes, progress is 0.64 and reading continues; at 800 or
        /// more the flight is saved.
        /// </summary>
        void Device_TrackReceived( object sender, ReceivingVarioData<VarioTrackEventArgs> e )
        {
            Logging.LogMessage( "Track" );
            if ( e.HasErrors == false )
            {

                var downloadedFlight = DownloadedFlightCollection[ flightIndex ];
                // trackCount is used only in the log line below.
                var trackCount = downloadedFlight.Tracks == null ? 0 : downloadedFlight.Tracks.Count ;

                Logging.LogMessage( "isPaused:"  + isPaused + ", trackCount:" + trackCount );


                // The buffer is created on the first chunk if none exists, though both download
                // starters set an empty one beforehand.
                if ( downloadedFlight.Tracks == null )
                {
                    downloadedFlight.Tracks = new List<byte>( e.Data.TrackData );
                }
                else
                {
                    downloadedFlight.Tracks.AddRange( e.Data.TrackData );
                }

                // With zero track points the target is 0, so progress becomes infinity (or NaN
                // after an empty chunk) and the flight counts as complete at once.
                var count = downloadedFlight.Flight.TrackPoints * DeviceModel.Device.TrackEntrySize;

                downloadedFlight.DownloadProgress = downloadedFlight.Tracks.Count / ( double )count;
                Logging.LogMessage( "tracks now:" + downloadedFlight.Tracks.Count );

                if ( downloadedFlight.Tracks.Count >= count )
                {
                    
                    /* We have enough data to declare victory */
                    try
                    {
                        // Save runs before the FlightLog is built, because the log takes its
                        // FlightId from the flight.
                        downloadedFlight.Flight.Save();

                    }
                    catch ( Exception )
                    {
                        /* trying to save the same flight twice will causege an exception */
                    }

                    Logging.LogMessage( string.Format( "Saved Flight, FlightId={0}", downloadedFlight.Flight.FlightId ) );
                    var flightLog = new FlightLog() { FlightId = downloadedFlight.Flight.FlightId };
                    Logging.LogMessage( "Preparing flight log." );
                    // The whole buffer is stored, including any bytes the last chunk carried past
                    // the target.
                    flightLog.Data = downloadedFlight.Tracks.ToArray();
                    flightLog.Save();
                    Logging.LogMessage( "Saved flight log." );
                    // Flagged before the second Save, so a Resume after a pause sees the flight as
                    // done and moves on to the next one.
                    downloadedFlight.IsDownloaded = true;
                    downloadedFlight.Flight.Save(); //update TracksDownladed now thad data is saved

                    // When paused, the next flight is not started here; Resume starts it.
                    if ( isPaused == false )
                    {
                        OnDownloadNextFlightTracks();
                    }
                }
                else
                {
                    /* continue reading */
                    if ( isPaused == false )
                    {
                        DeviceModel.Device.ContinueReadingTrackData();
                    }
                    else
                    {
                        Logging.LogMessage( "Paused - ContinueReadingTrackDataSuspended" );
                    }
                }
            }
            else
            {

                // An errored reply re-requests track data unless paused. While paused nothing is
                // sent, and Resume continues the same flight later because it is not yet marked
                // downloaded.
                if ( isPaused == false )
                {
                    DeviceModel.Device.ContinueReadingTrackData();
                    Logging.Log( String.Format( "Expected TRACK, got {0}", e.ActualResponse ) );
                }
            }
        }



        void Device_VarioInitialized( object sender, EventArgs e )
        {
            // Recomputes CanDownloadFlights from attachment, queued flights and pause state.
            UpdateDownloadStatus();

            Logging.LogMessage( "Device_VarioInitialized -  OnReadAllLogs();" );

            // A scan starts here only on the Dashboard view with no response pending; otherwise
            // this handler starts none.
            if ( ModelLocator.Instance.AppViewModel.CurrentView == CurrentView.Dashboard )
            {
                if ( DeviceModel.Device.IsResponsePending == false )
                    OnReadAllLogs();
            }

        }

        void Device_VarioLogReceived( object sender, ReceivingVarioData<VarioLogEventArgs> args )
        {

            // Guards against a null collection, although the constructor and OnReadAllLogs both
            // assign one.
            if ( DownloadedFlightCollection == null )
                DownloadedFlightCollection = new ObservableCollection<DownloadedFlight>();

            

            try
            {

                if ( args.HasErrors == false )
                {

                    ProcessLog( args );

                    // currentLog is advanced before the comparison. With logCount 100, the reply
                    // for index 99 makes it 100 and ends the scan.
                    if ( ( currentLog += 1 ) < logCount )
                    {
                        if ( isPaused == false )
                        {
                            DeviceModel.Device.ReadLog( currentLog );
                        }
                        // Updated even while paused. For example, after the reply for index 24,
                        // currentLog is 25 and the text reads 25% complete.
                        LogStatus = String.Format( "(finding logs {0}% complete)", ( int )Math.Round( 100.0 * ( currentLog ) / logCount ) );
                    }
                    else
                    {
                        // Setting None keeps a later Resume from re-reading logs. The download
                        // button is then enabled only if flights were queued.
                        transferMode = DashboardTransferMode.None;
                        UpdateDownloadStatus();

                        if ( DownloadedFlightCollection != null && DownloadedFlightCollection.Count > 0 )
                        {
                            LogStatus = "";
                        }
                        else
                        {
                            LogStatus = "No new logs found.";
                        }
                    }
                }
                else
                {
                    // The same index is requested again. While paused nothing is sent, and Resume
                    // re-requests currentLog.
                    if ( isPaused == false )
                    {
                        DeviceModel.Device.ReadLog( currentLog );
                        LogStatus = String.Format( "(finding logs {0}% complete)", ( int )Math.Round( 100.0 * ( currentLog ) / logCount ) );
                    }
                }

            }
            catch ( Exception e )
            {
                // If the exception is thrown before the next ReadLog, no request goes out and the
                // scan stops here.
                Logging.LogError( "[Exception] DashboardViewModel:" + e.Message );
            }

        }


        protected void UpdateDownloadStatus()
        {
            // True only when a device is attached, at least one new flight is queued and the
            // dashboard is not paused.
            CanDownloadFlights = DeviceModel.IsDeviceAttached && ( DownloadedFlightCollection != null && DownloadedFlightCollection.Count > 0 ) && isPaused == false;
        }


        /// <summary>
        /// For a valid log, looks up a saved flight by track address and start time. Only when none
        /// is found, or the one found is unsaved, is a new Flight built from the log fields and
        /// queued with its log index. Invalid logs and flights already saved are only written to
        /// the log.
        /// </summary>
        protected void ProcessLog( ReceivingVarioData<VarioLogEventArgs> args )
        {
            var log = args.Data.VarioLog;

            Flight flight = null;

            if ( args.Data.IsValid )
            {
                flight = FlightBroker.GetFlightByTrackAddress( args.Data.VarioLog.TrackAddress, args.Data.VarioLog.StartTime );
                
                if ( flight == null || flight.IsNew() == true )
                {
                    flight = new Flight()
                    {
                        StartTime = log.StartTime,
                        EndTime = log.EndTime,
                        MaxAltitude = log.MaxAltitude,
                        MaxClimb = log.MaxClimb,
                        MaxSink = log.MaxSink,
                        StartAltitude = log.StartAltitude,
                        TrackAddress = log.TrackAddress,
                        TrackInterval = log.TrackInterval,
                        TrackPoints = log.TrackPoints,
                        TracksDownloaded = 0,
                        TracksUploaded = 0,
                        LandingLocationId = 0,
                        LaunchLocationId = 0
                    };

                    var downloadedFlight = new DownloadedFlight()
                    {
                        LogIndex = currentLog,
                        Flight = flight,
                        Tracks = null
                    };
                    DownloadedFlightCollection.AddSafe( downloadedFlight );
                }
                else
                {
                    Logging.LogMessage( String.Format( " [Flight Exists] {0}", currentLog ) );
                }
            }
            else
            {
                Logging.LogMessage( String.Format( " [Bad Log] {0} ({1},{2},{3})", currentLog, log.StartTime, log.TrackPoints, log.TrackAddress ) );
            }
        }
       


        public DelegateCommand ReadAllLogsCommand
        {
            get;
            set;
        }


        /// <summary>
        /// Restarts from index 0 with a fresh collection, so flights queued by an earlier scan are
        /// dropped. The download button stays off until the scan reaches logCount.
        /// </summary>
        protected void OnReadAllLogs()
        {

            CanDownloadFlights = false;
            DownloadedFlightCollection = new ObservableCollection<DownloadedFlight>();
            currentLog = 0;
            transferMode = DashboardTransferMode.Logs;
            DeviceModel.Device.ReadLog( currentLog );

        }

        public DelegateCommand DownloadAllFlightsCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Starts with the first queued flight by indexing element 0, so an empty collection makes
        /// the indexer throw. CanDownloadFlights is false in that case.
        /// </summary>
        protected void OnDownloadAllFlightTracks()
        {
            transferMode = DashboardTransferMode.Tracks;
            flightIndex = 0;
            var flight = DownloadedFlightCollection[ flightIndex ];
            // As for the flights after it, a run starts with no bytes, and the flight counts as
            // downloaded again only once they are complete.
            flight.Tracks = new List<byte>();
            flight.IsDownloaded = false;

            // The device gets a VarioLog that carries only the point count and address, cast from
            // the Flight's stored values.
            DeviceModel.Device.ReadTracks( new VarioLog() { TrackPoints = ( int )flight.Flight.TrackPoints, TrackAddress = ( uint )flight.Flight.TrackAddress } );
        }

        /// <summary>
        /// Advances flightIndex and requests the next flight. A flight whose size fails
        /// IsTrackSizeValid is skipped by recursing at once. Example: with A done, B invalid and C
        /// valid, index 1 recurses to index 2, ReadTracks runs for C, and only then is B appended
        /// to Flights.
        /// </summary>
        protected void OnDownloadNextFlightTracks()
        {

            transferMode = DashboardTransferMode.Tracks;
            flightIndex++;

            if ( flightIndex < DownloadedFlightCollection.Count )
            {
                var flight = DownloadedFlightCollection[ flightIndex ];
                // The track buffer is reset so a retried flight does not add new bytes onto old
                // ones, and the flight counts as downloaded only once they are complete.
                flight.Tracks = new List<byte>();
                flight.IsDownloaded = false;

                if ( DeviceModel.Device.IsTrackSizeValid( ( int )flight.Flight.TrackPoints, ( int )flight.Flight.TrackAddress ) )
                {
                    DeviceModel.Device.ReadTracks( new VarioLog() { TrackPoints = ( int )flight.Flight.TrackPoints, TrackAddress = ( uint )flight.Flight.TrackAddress } );
                }
                else
                {
                    OnDownloadNextFlightTracks();
                    // The skipped flight still appears in Flights, with no track data read for it.
                    Flights.AddSafe( new DashboardFlight() { Flight = flight.Flight } );
                    Logging.Log( String.Format( "Found Invalid Flight log at {0} with {1} points", flight.Flight.TrackAddress, flight.Flight.TrackPoints ) );
                }
            }
            else
            {
                // Every flight is done, so a resume has nothing to pick up.
                transferMode = DashboardTransferMode.None;
            }
        }
        


        private ObservableCollection<DownloadedFlight> _downloadedFlightCollection;
        public ObservableCollection<DownloadedFlight> DownloadedFlightCollection
        {
            get
            {
                return _downloadedFlightCollection;
            }
            set
            {
                _downloadedFlightCollection = value;
                RaisePropertyChanged( "DownloadedFlightCollection" );
            }
        }

        void value_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            RaisePropertyChanged( "DownloadedFlightCollection" );
        }

        private ObservableCollection<DashboardFlight> _Flights;
        public ObservableCollection<DashboardFlight> Flights
        {
            get
            {
                return _Flights;
            }
            set
            {
                _Flights = value;
                RaisePropertyChanged( "Flights" );
            }
        }

        private bool _CanDownloadFlights;
        /// <summary>
        /// Cleared when a scan starts and recomputed by UpdateDownloadStatus.
        /// </summary>
        public bool CanDownloadFlights
        {
            get
            {
                return _CanDownloadFlights;
            }
            set
            {
                _CanDownloadFlights = value;
                RaisePropertyChanged( "CanDownloadFlights" );
            }
        }

        /// <summary>
        /// Shown until the constructor or a log reply replaces it.
        /// </summary>
        private string _LogStatus = "(device disconnected)";
        public string LogStatus
        {
            get
            {
                return _LogStatus;
            }
            set
            {
                _LogStatus = value;
                RaisePropertyChanged( "LogStatus" );
            }
        }
    }
}
