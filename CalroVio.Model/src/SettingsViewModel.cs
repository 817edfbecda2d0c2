/*
 * Holds the device's options for the settings screen and writes them back. When
 * VarioOptionsReceived fires, the handler copies every value and decodes the flag byte into
 * booleans and a climb tone, keeping the raw byte in oflags. OnSaveSettings does the reverse: it
 * packs the low five flag bits from the booleans and keeps the rest of oflags. The
 * RaisePropertyChanged override marks the model dirty on any property change except IsDirty
 * itself, and the options handler clears that mark last. Erase and factory-reset requests each
 * hook a completion event before starting and unhook it in the handler.
 */
using CalroVio.Shared.Controller;
using CalroVio.Shared;
using CalroVio.Usb;
using System;
using System.Collections.Generic;
using System.Windows;

namespace CalroVio.Model
{
    public class SettingsViewModel : CalroVioModel
    {
        #region Constants
        /// <summary>
        /// Format for audio paths, so alarm_beep.mp3 becomes Media/alarm_beep.mp3.
        /// </summary>
        private const string MEDIA_PATH = "Media/{0}";

        public const string HANGGLIDER = "Hang Glider";
        public const string PARAGLIDER = "Paraglider";
        public const string CUSTOM = "Custom";
        #endregion

        #region Public properties
        private bool _IsDirty;
        public bool IsDirty
        {
            get { return _IsDirty; }
            set
            {
                _IsDirty = value;
                RaisePropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Maps the sink alarm to a file: Beep gives Media/alarm_beep.mp3, Sad gives
        /// Media/alarm_sad.mp3, and any other value gives an empty string.
        /// </summary>
        public string SinkAlarmPath
        {
            get
            {
                if (this.SinkAlarm == SinkAlarm.Beep)
                {
                    return string.Format(MEDIA_PATH, "alarm_beep.mp3");
                }

                if (this.SinkAlarm == SinkAlarm.Sad)
                {
                    return string.Format(MEDIA_PATH, "alarm_sad.mp3");
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Same mapping for the climb tone: Beep and Chirp each get a file, and any other value
        /// gives an empty string.
        /// </summary>
        public string ClimbTonePath
        {
            get
            {
                if (this.ClimbTone == ClimbTone.Beep)
                {
                    return string.Format(MEDIA_PATH, "climb_beep.mp3");
                }

                if (this.ClimbTone == ClimbTone.Chirp)
                {
                    return string.Format(MEDIA_PATH, "climb_chirp.mp3");
                }

                return string.Empty;
            }
        }

        private SinkAlarm _SinkAlarm;
        public SinkAlarm SinkAlarm
        {
            get { return _SinkAlarm; }
            set
            {
                _SinkAlarm = value;
                RaisePropertyChanged("SinkAlarm");
                // The path has no setter, so this notice is what makes bindings to SinkAlarmPath
                // refresh.
                RaisePropertyChanged("SinkAlarmPath");
            }
        }

        private ClimbTone _ClimbTone;
        public ClimbTone ClimbTone
        {
            get { return _ClimbTone; }
            set
            {
                _ClimbTone = value;
                RaisePropertyChanged("ClimbTone");
                // Refreshes ClimbTonePath bindings for the same reason.
                RaisePropertyChanged("ClimbTonePath");
            }
        }

        private string _ProfileType;
        public string ProfileType
        {
            get { return _ProfileType; }
            set
            {
                _ProfileType = value;
                RaisePropertyChanged("ProfileType");
            }
        }

        private List<string> _ProfileList;
        public List<string> ProfileList
        {
            get { return _ProfileList; }
            set
            {
                _ProfileList = value;
                RaisePropertyChanged("ProfileList");
            }
        }

        private Volume _Volume;
        public Volume Volume
        {
            get { return _Volume; }
            set
            {
                _Volume = value;
                RaisePropertyChanged("Volume");
            }
        }

        /// <summary>
        /// Every setter comes through here, so any property change, including a derived path
        /// notice, marks the settings dirty.
        /// </summary>
        protected override void RaisePropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);

            // Without this check, setting IsDirty would raise IsDirty again and recurse until the
            // stack overflows.
            if (propertyName != "IsDirty")
            {
                this.IsDirty = true;
            }
        }

        private short _ClimbThreshold;
        public short ClimbThreshold
        {
            get { return _ClimbThreshold; }
            set
            {
                _ClimbThreshold = value;
                RaisePropertyChanged("ClimbThreshold");
            }
        }

        private short _SinkThreshold;
        public short SinkThreshold
        {
            get { return _SinkThreshold; }
            set
            {
                _SinkThreshold = value;
                RaisePropertyChanged("SinkThreshold");
            }
        }

        private short _ZeroThreshold;
        public short ZeroThreshold
        {
            get { return _ZeroThreshold; }
            set
            {
                _ZeroThreshold = value;
                RaisePropertyChanged("ZeroThreshold");
            }
        }

        private byte _TrackLogTrigger;
        public byte TrackLogTrigger
        {
            get { return _TrackLogTrigger; }
            set
            {
                _TrackLogTrigger = value;
                RaisePropertyChanged("TrackLogTrigger");
            }
        }

        private byte _VarioDamping;
        public byte VarioDamping
        {
            get { return _VarioDamping; }
            set
            {
                _VarioDamping = value;
                RaisePropertyChanged("VarioDamping");
            }
        }

        private byte _TrackLogInterval;
        public byte TrackLogInterval
        {
            get { return _TrackLogInterval; }
            set
            {
                _TrackLogInterval = value;
                RaisePropertyChanged("TrackLogInterval");
            }
        }

        private bool _IsAdaptiveFilteringEnabled;
        public bool IsAdaptiveFilteringEnabled
        {
            get { return _IsAdaptiveFilteringEnabled; }
            set
            {
                _IsAdaptiveFilteringEnabled = value;
                RaisePropertyChanged("IsAdaptiveFilteringEnabled");
                // Turning the combined switch on turns both parts on; turning it off leaves them
                // as they were.
                if (value)
                {
                    this.IsAdaptiveClimbEnabled = true;
                    this.IsAdaptiveDampingEnabled = true;
                }
            }
        }

        /// <summary>
        /// Starts true, as does adaptive damping, until options arrive from the device.
        /// </summary>
        private bool _IsAdaptiveClimbEnabled = true;
        public bool IsAdaptiveClimbEnabled
        {
            get { return _IsAdaptiveClimbEnabled; }
            set
            {
                _IsAdaptiveClimbEnabled = value;
                RaisePropertyChanged("IsAdaptiveClimbEnabled");
            }
        }

        private bool _IsAdaptiveDampingEnabled = true;
        public bool IsAdaptiveDampingEnabled
        {
            get { return _IsAdaptiveDampingEnabled; }
            set
            {
                _IsAdaptiveDampingEnabled = value;
                RaisePropertyChanged("IsAdaptiveDampingEnabled");
            }
        }

        private bool _IsSpeedAccelEnabled;
        public bool IsSpeedAccelEnabled
        {
            get { return _IsSpeedAccelEnabled; }
            set
            {
                _IsSpeedAccelEnabled = value;
                RaisePropertyChanged("IsSpeedAccelEnabled");
            }
        }

        private bool _IsZeroLiftClickEnabled;
        public bool IsZeroLiftClickEnabled
        {
            get { return _IsZeroLiftClickEnabled; }
            set
            {
                _IsZeroLiftClickEnabled = value;
                RaisePropertyChanged("IsZeroLiftClickEnabled");
            }
        }

        private short _AltitudeOffset;
        public short AltitudeOffset
        {
            get { return _AltitudeOffset; }
            set
            {
                _AltitudeOffset = value;
                RaisePropertyChanged("AltitudeOffset");
            }
        }

        /// <summary>
        /// Last flag byte read from the device, or 0 if none has arrived; its bits above the low
        /// five are written back on save.
        /// </summary>
        private byte oflags;

        #region Commands
        /// <summary>
        /// Each command wraps one handler below, and all are assigned in the constructor; the tone,
        /// alarm and audio commands convert their parameter first.
        /// </summary>
        public DelegateCommand EraseFlightsCommand { get; set; }
        public DelegateCommand GotoUpgradeViewCommand { get; set; }
        public DelegateCommand RefreshSettingsCommand { get; set; }
        public DelegateCommand UpdateSinkAlarmCommand { get; set; }
        public DelegateCommand UpdateClimbToneCommand { get; set; }
        public DelegateCommand SetFactoryDefaultsCommand { get; set; }
        public DelegateCommand SaveSettingsCommand { get; set; }
        public DelegateCommand UpdateAudioCommand { get; set; }        
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Setting ProfileList in this constructor already goes through the RaisePropertyChanged
        /// override, so IsDirty is true before any options are read.
        /// </summary>
        public SettingsViewModel()
            : base()
        {
            // Populate profile list
            this.ProfileList = new List<string>(new string[] { HANGGLIDER, PARAGLIDER, CUSTOM });

            this.GotoUpgradeViewCommand = new DelegateCommand((p) =>
            {
                this.OnGotoUpgradeView();
            });

            this.EraseFlightsCommand = new DelegateCommand((p) =>
            {
                this.OnEraseFlights();
            });

            this.SetFactoryDefaultsCommand = new DelegateCommand((p) =>
            {
                this.OnSetFactoryDefaults();
            });

            this.RefreshSettingsCommand = new DelegateCommand((p) =>
            {
                this.OnRefreshSettings();
            });

            // Casts the parameter directly, so it must arrive as a ClimbTone value; a string
            // throws InvalidCastException.
            this.UpdateClimbToneCommand = new DelegateCommand((p) =>
            {
                this.ClimbTone = (ClimbTone)p;
            });

            // Casts directly like the climb tone command, so the parameter must be a SinkAlarm
            // value.
            this.UpdateSinkAlarmCommand = new DelegateCommand((p) =>
            {
                this.SinkAlarm = (SinkAlarm)p;
            });

            this.SaveSettingsCommand = new DelegateCommand((p) =>
            {
                this.OnSaveSettings();
            });

            // Unlike the tone commands, this one parses the parameter's text, so either a Volume
            // value or its name as a string works.
            this.UpdateAudioCommand = new DelegateCommand((p) =>
            {
                this.OnUpdateAudio((Volume)Enum.Parse(typeof(Volume), p.ToString()));
            });

            // Handle VarioOptions received event
            DeviceModel.Device.VarioOptionsReceived += new VarioOptionsEvent(Device_VarioOptionsReceived);

            // base() has already created the shared DeviceModel, so Device is available here; each
            // instance adds its own handlers to that shared device.
            DeviceModel.Device.VarioInitialized += new EventHandler(Device_VarioInitialized);
        }

        void Device_VarioInitialized(object sender, EventArgs e)
        {
            // If settings screen is already showing, get settings
            if (ModelLocator.Instance.AppViewModel.CurrentView == CurrentView.Settings)
            {
                // Refreshes only when the settings view is current; otherwise initialization reads
                // no settings here.
                OnRefreshSettings();
            }
        }

        void Device_VarioOptionsReceived(object sender, VarioOptions o)
        {
            // Each assignment goes through a setter and marks the model dirty; IsDirty is cleared
            // at the end so freshly read values count as saved.
            this.AltitudeOffset = o.AltitudeOffset;
            this.ZeroThreshold = o.ZeroThreshold;
            this.Volume = o.Volume;
            this.VarioDamping = o.VarioDamping;
            this.TrackLogTrigger = o.TrackLogVerticalTrigger;
            this.TrackLogInterval = o.TrackLogInterval;
            this.ClimbThreshold = o.ClimbThreshold;
            this.SinkThreshold = o.SinkThreshold;
            // A clear chirp bit gives Beep and a set bit gives Chirp, so only these two tones come
            // from the device.
            this.ClimbTone = ((o.Flags & VarioFlags.IsClimbChirpEnabled) == 0) ? ClimbTone.Beep : ClimbTone.Chirp;
            this.IsAdaptiveClimbEnabled = (o.Flags & VarioFlags.IsAdaptiveClimbThresholdEnabled) != 0;
            this.IsAdaptiveDampingEnabled = (o.Flags & VarioFlags.IsAdaptiveDampingEnabled) != 0;
            this.IsSpeedAccelEnabled = (o.Flags & VarioFlags.IsSpeedAccelEnabled) != 0;
            this.IsZeroLiftClickEnabled = (o.Flags & VarioFlags.IsZeroLiftClickEnabled) != 0;
            // Set after both parts are read. It is true only when both are on, and then its setter
            // sets them to true again without changing them.
            this.IsAdaptiveFilteringEnabled = this.IsAdaptiveClimbEnabled && this.IsAdaptiveDampingEnabled;

            // Kept so that OnSaveSettings can write back the bits this class does not decode.
            oflags = o.Flags;

            // Must stay last, since every setter above sets IsDirty back to true.
            this.IsDirty = false;
        }
        #endregion

        #region Methods
        protected void OnRefreshSettings()
        {
            Logging.LogMessage("OnRefreshSettings");

            // GetOptions is sent only when no reply is outstanding; otherwise the request waits
            // for the next ReceivedVarioData event.
            if (!DeviceModel.Device.IsResponsePending)
            {
                DeviceModel.Device.GetOptions();
            }
            else
            {
                Logging.Postpone();
                // Each call made while a reply is pending adds another handler, and so another
                // retry.
                DeviceModel.Device.ReceivedVarioData += new EventHandler(Device_ReceivedVarioData);
            }
        }

        void Device_ReceivedVarioData(object sender, EventArgs e)
        {
            // Unhooked before retrying, so a retry that finds a reply still pending can hook it
            // again without leaving a second copy.
            DeviceModel.Device.ReceivedVarioData -= Device_ReceivedVarioData;
            OnRefreshSettings();
        }

        /// <summary>
        /// Opens the upgrade window with a new FirmwareUpgradeViewModel on each call.
        /// </summary>
        protected void OnGotoUpgradeView()
        {
            ViewController.ShowWindow("UpgradeView", new FirmwareUpgradeViewModel());
        }

        protected void OnEraseFlights()
        {
            // Any answer but Yes leaves the device untouched.
            MessageBoxResult result = MessageBox.Show("This will erase all flights on your CalroVio device.  Downloaded flights will not be erased. Are you sure?", "Continue", MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                // Hooked before the erase starts, so the completion handler is in place however
                // soon the device reports.
                DeviceModel.Device.EraseFlightsCompleted += new EventHandler(Device_EraseFlightsCompleted);
                DeviceModel.Device.EraseFlights();
            }
        }

        void Device_EraseFlightsCompleted(object sender, EventArgs e)
        {
            // A new EventHandler for the same method and instance equals the hooked one, so this
            // removes it.
            DeviceModel.Device.EraseFlightsCompleted -= new EventHandler(Device_EraseFlightsCompleted);

            DeviceModel.Device.EraseTracksCompleted += new EventHandler(Device_EraseTracksCompleted);
            // Tracks are erased only after the flight erase completes, one step after the other.
            DeviceModel.Device.EraseTracks();
        }

        void Device_EraseTracksCompleted(object sender, EventArgs e)
        {
            DeviceModel.Device.EraseTracksCompleted -= new EventHandler(Device_EraseTracksCompleted);

            // Shown only after both erase steps have completed.
            MessageBox.Show("Flights erased.");
        }

        protected void OnUpdateAudio(Volume level)
        {
            // Only changes the property and marks the model dirty; nothing reaches the device
            // until OnSaveSettings runs.
            this.Volume = level;
        }

        /// <summary>
        /// Bits 1 to 16 are built from the settings; the other bits of oflags, as read from the
        /// device, are written back unchanged.
        /// </summary>
        protected void OnSaveSettings()
        {
            VarioOptions options = new VarioOptions();

            options.AltitudeOffset = this.AltitudeOffset;
            options.ZeroThreshold = this.ZeroThreshold;
            options.VarioDamping = this.VarioDamping;
            options.TrackLogVerticalTrigger = this.TrackLogTrigger;
            options.TrackLogInterval = this.TrackLogInterval;
            options.ClimbThreshold = this.ClimbThreshold;
            options.SinkThreshold = this.SinkThreshold;
            options.Volume = this.Volume;

            // ~31 clears the five low bits and keeps the rest: an oflags of 229 (binary 11100101)
            // becomes 224 (11100000) before the settings' bits are added.
            byte flags = (byte)(oflags & ~31);

            // Each switch that is on ORs in its own VarioFlags bit; a switch that is off leaves
            // its bit 0, because the low bits were just cleared.
            if (this.ClimbTone == ClimbTone.Chirp) flags |= VarioFlags.IsClimbChirpEnabled;

            if (this.IsAdaptiveClimbEnabled) flags |= VarioFlags.IsAdaptiveClimbThresholdEnabled;

            if (this.IsAdaptiveDampingEnabled) flags |= VarioFlags.IsAdaptiveDampingEnabled;

            if (this.IsSpeedAccelEnabled) flags |= VarioFlags.IsSpeedAccelEnabled;

            if (this.IsZeroLiftClickEnabled) flags |= VarioFlags.IsZeroLiftClickEnabled;

            options.Flags = flags;

            DeviceModel.Device.WriteOptions(options);
        }

        protected void OnSetFactoryDefaults()
        {
            // Only a Yes answer starts the reset.
            MessageBoxResult result = MessageBox.Show("Restore factory settings", "Continue", MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                // Same pattern as the erase: the completion is hooked first and unhooked in its
                // handler.
                DeviceModel.Device.SetFactoryDefaultsCompleted += new EventHandler(Device_SetFactoryDefaultsCompleted);
                DeviceModel.Device.SetFactoryDefaults();
            }
        }

        void Device_SetFactoryDefaultsCompleted(object sender, EventArgs e)
        {
            DeviceModel.Device.SetFactoryDefaultsCompleted -= new EventHandler(Device_SetFactoryDefaultsCompleted);
            MessageBox.Show("Restored factory defaults.");
        }
        #endregion
    }
}
