/*
 * Lists firmware images in a Firmware folder next to the running executable and preselects the
 * highest version. It copies the chosen image as firmware.bin to the root of a drive whose volume
 * label matches CALROVIO_VOLUME_LABEL. The constructor lists the images and starts a drive search
 * if no device is attached; a search also starts each time the device is removed. A search checks
 * the drives once and, failing that, polls every two seconds with a DispatcherTimer. OnBeginUpdate
 * needs the drive field that a successful search sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Timers;
using System.Windows.Threading;
using System.Windows;


namespace CalroVio.Model
{
    /// <summary>
    /// FileName is the full path returned by the folder enumeration, and Version is the number
    /// parsed from the file name.
    /// </summary>
    public class FirmwareItem
    {
        public string FileName { get; set;}
        public string FriendlyName { get; set; }
        public double Version { get; set; }
        
    }

    public class FirmwareUpgradeViewModel : CalroVioModel
    {
        /// <summary>
        /// Matched against each ready drive's VolumeLabel with case-sensitive string equality.
        /// </summary>
        public const string CALROVIO_VOLUME_LABEL = "CRP DISABLD";
        /// <summary>
        /// Only the latest timer is kept; BeginDriveSearch stops the previous one before replacing
        /// it.
        /// </summary>
        DispatcherTimer findDriveTimer;
        private List<FirmwareItem> _FirmwareUpdateList;
        private FirmwareItem _SelectedFirmwareItem;
        private bool _IsDriveAttached;

        /// <summary>
        /// Null until a search finds a matching drive, and OnBeginUpdate does nothing while it is
        /// null.
        /// </summary>
        public DriveInfo drive
        {
            get;
            set;
        }

        public DelegateCommand BeginUpdateCommand
        {
            get;
            set;
        }


        /// <summary>
        /// Nothing happens if no item is selected, its file is gone or the search has found no
        /// drive to copy it to.
        /// </summary>
        protected void OnBeginUpdate()
        {
            if ( SelectedFirmwareItem != null && File.Exists( SelectedFirmwareItem.FileName ) && drive != null )
            {
                // A drive root's full name ends with a separator, such as E:\, so this gives
                // E:\firmware.bin.
                var userFirmware = String.Format( @"{0}firmware.bin", drive.RootDirectory.FullName );
                // File.Delete does not throw for a missing file, and removing any old image first
                // keeps File.Copy, which has no overwrite here, from failing on an existing
                // target.
                File.Delete( userFirmware );
                File.Copy( SelectedFirmwareItem.FileName, userFirmware );
                // Delete and Copy errors are not caught here, so this message appears only after
                // both succeed.
                MessageBox.Show( "Update complete." );
            }
        }


        public FirmwareUpgradeViewModel()
        {

            BeginUpdateCommand = new DelegateCommand( ( c ) => OnBeginUpdate() );

            FindFirmwareUpdates();

            IsDriveAttached = false;

            // With a device attached no search starts now; the DeviceRemoved handler starts one
            // later.
            if ( !DeviceModel.IsDeviceAttached )
            {
                BeginDriveSearch();
            }

            DeviceModel.Device.DeviceRemoved += new EventHandler( Device_DeviceRemoved );

        }

        void Device_DeviceRemoved( object sender, EventArgs e )
        {
            BeginDriveSearch();
        }

        protected void BeginDriveSearch()
        {

            drive = FindDriveByLabel( CALROVIO_VOLUME_LABEL );

            if ( drive == null )
            {

                // Polling every two seconds goes on until a drive with the label appears. Each
                // call that fails to find one makes a new timer, stopping the one before it.
                if ( findDriveTimer != null )
                    findDriveTimer.Stop();
                findDriveTimer = new DispatcherTimer();
                findDriveTimer.Interval = new TimeSpan( 0, 0, 0, 2 );
                findDriveTimer.Tick += new EventHandler( findDriveTimer_Tick );
                findDriveTimer.Start();
            }
            else
            {
                OnFoundDrive();
            }
        }

        void findDriveTimer_Tick( object sender, EventArgs e )
        {
            // Cleared on every tick, so it stays false until a tick finds the drive.
            IsDriveAttached = false;
            drive = FindDriveByLabel( CALROVIO_VOLUME_LABEL );

            if ( drive != null )
            {
                findDriveTimer.Stop();
                // A new delegate for the same method on the same object compares equal, so this
                // removes the handler added in BeginDriveSearch.
                findDriveTimer.Tick -= new EventHandler( findDriveTimer_Tick );
                OnFoundDrive();
            }
        }

        /// <summary>
        /// Parses names of the form Name-Version.bin. For example, Main_Board-1.25.bin gives the
        /// friendly name Main Board and version 1.25, and any text after a second dash is ignored.
        /// A name with no dash keeps its whole name and gets version 0. Contains matches .bin
        /// anywhere in the path, and a missing Firmware folder makes the enumeration throw.
        /// </summary>
        protected void FindFirmwareUpdates()
        {
            var firmwareList = new List<FirmwareItem>();
            var processPath = Path.GetDirectoryName( Process.GetCurrentProcess().MainModule.FileName );
            var fileList = Directory.EnumerateFiles( String.Format( "{0}\\Firmware", processPath ) );

            foreach ( var file in fileList )
            {
                if ( file.Contains( ".bin" ) )
                {

                    var friendlyName = System.IO.Path.GetFileNameWithoutExtension( file );
                    var parts = friendlyName.Split( new char[]{ '-' } );
                    var ver = String.Empty;

                    if ( parts.Length >= 2 )
                    {

                        ver = parts[ 1 ];
                        friendlyName = parts[ 0 ].Replace( "_", " " );
                    }

                    var fi = new FirmwareItem();

                    double dVer = -1;
                    // TryParse sets dVer to 0 on failure, not -1, so a file with no version gets
                    // 0. The version's decimal separator is a point, whatever the culture.
                    double.TryParse( ver, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dVer );

                    fi.Version = dVer;
                    fi.FileName = file;

                    fi.FriendlyName = friendlyName;
                    firmwareList.Add( fi );
                }
            }

           
            {
                // Starting below zero lets a version-0 item win. Only a strictly greater version
                // replaces the pick, so ties keep the first file found, and an empty list leaves
                // the selection null.
                double topVersion = -1.0;
                FirmwareItem firmwareItem = null;
                
                foreach ( var item in firmwareList )
                {
                    if ( item.Version > topVersion )
                    {
                        firmwareItem = item;
                        topVersion = item.Version;
                    }
                }

                FirmwareUpdateList = firmwareList;
                SelectedFirmwareItem = firmwareItem;
            }
        }


        public List<FirmwareItem> FirmwareUpdateList
        {
            get
            {
                return _FirmwareUpdateList;
            }
            set
            {
                _FirmwareUpdateList = value;
                RaisePropertyChanged( "FirmwareUpdateList" );
            }
        }

        public FirmwareItem SelectedFirmwareItem
        {
            get
            {
                return _SelectedFirmwareItem;
            }
            set
            {
                _SelectedFirmwareItem = value;
                RaisePropertyChanged( "SelectedFirmwareItem" );
            }
        }


        protected DriveInfo FindDriveByLabel( string name )
        {
            foreach ( DriveInfo d in DriveInfo.GetDrives() )
            {

                // IsReady is tested first because reading VolumeLabel on a drive that is not ready
                // throws. The first match is returned.
                if ( d.IsReady && d.VolumeLabel == name )
                {
                    return d;
                }
            }

            return null;
        }


        protected void OnFoundDrive()
        {
            // Only sets the flag; the drive itself was already stored by the caller.
            IsDriveAttached = true;
        }


        public bool IsDriveAttached
        {
            get
            {
                return _IsDriveAttached;
            }
            set
            {
                _IsDriveAttached = value;
                RaisePropertyChanged( "IsDriveAttached" );
            }
        }
    }
}
