/*
 * Holds app-wide UI state: serial number, first-run and login flags, the last date the device
 * reported, and the current view. It also exposes commands that each forward to one method on
 * DeviceModel.Device. Every property setter stores its value and raises a change notification by
 * name. Setting CurrentView also broadcasts the new view through EventController, which
 * DashboardViewModel uses to pause or resume its transfers. The constructor subscribes to the
 * device's TimeReceived event, builds the commands, and then selects the Dashboard view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalroVio.Usb;

namespace CalroVio.Model
{
    public class AppViewModel : CalroVioModel
    {
        private string _SerialNumber;
        private bool _FirstRun;
        private bool _IsUserLoggedIn;
        private DateTime _DeviceDate;
        private CurrentView _CurrentView;

        public AppViewModel()
        {

            // Dates the device reports arrive through this event, and Device_TimeReceived copies
            // each one into DeviceDate.
            DeviceModel.Device.TimeReceived += Device_TimeReceived;
            // Each command ignores its parameter and is built without a CanExecute delegate, so
            // CanExecute is always true and Execute always runs it.
            TestCommand = new DelegateCommand((c) => OnTest());
            GetOptionsCommand = new DelegateCommand((c) => OnGetOptions());
            EraseTracksCommand = new DelegateCommand((c) => OnEraseTracks());
            EraseFlightsCommand = new DelegateCommand((c) => OnEraseFlights());
            SetFactoryDefaultsCommand = new DelegateCommand((c) => OnSetFactoryDefaults());
            ReadTimeCommand = new DelegateCommand((c) => OnReadTime());
            ResetTimeCommand = new DelegateCommand((c) => OnResetTime());

            // Assigning through the property rather than the field raises both the property change
            // and the EventController view broadcast, with the commands already in place.
            CurrentView = CurrentView.Dashboard;
        }
 

        void Device_TimeReceived( object sender, VarioTimeEventArgs e )
        {
            // Going through the setter lets bindings see the reported date.
            DeviceDate = e.Date;
        }

        public string SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
            set
            {
                _SerialNumber = value;
                RaisePropertyChanged( "SerialNumber" );
            }
        }

        public bool FirstRun
        {
            get
            {
                return _FirstRun;
            }
            set
            {
                _FirstRun = value;
                RaisePropertyChanged( "FirstRun" );
            }
        }

        public bool IsUserLoggedIn
        {
            get
            {
                return _IsUserLoggedIn;
            }
            set
            {
                _IsUserLoggedIn = value;
                RaisePropertyChanged( "IsUserLoggedIn" );
            }
        }

        public DateTime DeviceDate
        {
            get
            {
                return _DeviceDate;
            }
            set
            {
                _DeviceDate = value;
                RaisePropertyChanged( "DeviceDate" );
            }
        }
        public CurrentView CurrentView
        {
            get
            {
                return _CurrentView;
            }
            set
            {
                _CurrentView = value;
                RaisePropertyChanged( "CurrentView" );
                // The setter has no equality check, so assigning the current view again repeats
                // both notifications. DashboardViewModel's handler resumes on Dashboard and pauses
                // on any other view.
                Controllers.EventController.RaiseViewChanged( value );
            }
        }

        private List<VarioLog> logList = new List<VarioLog>();
        private ObservableCollection<VarioLog> _VarioLogCollection;
        public ObservableCollection<VarioLog> VarioLogCollection
        {
            get
            {
                return _VarioLogCollection;
            }
            set
            {
                _VarioLogCollection = value;
                RaisePropertyChanged( "VarioLogCollection" );
            }
        }


        public DelegateCommand ResetTimeCommand
        {
            get;
            set;
        }


        protected void OnResetTime()
        {
            // No time value is passed from here, so what is written is left to the device layer.
            DeviceModel.Device.SetTime();
        }


        public DelegateCommand ReadTimeCommand
        {
            get;
            set;
        }


        protected void OnReadTime()
        {
            // The call returns nothing here; DeviceDate changes only when the device raises
            // TimeReceived.
            DeviceModel.Device.ReadTime();
        }

        protected void OnGetOptions()
        {
            DeviceModel.Device.GetOptions();
        }
        public DelegateCommand GetOptionsCommand
        {
            get;
            set;
        }


        public DelegateCommand EraseTracksCommand
        {
            get;
            set;
        }


        protected void OnEraseTracks()
        {
            // Erase and factory-reset requests go straight to the device with no confirmation step
            // in this model.
            DeviceModel.Device.EraseTracks();
        }


        public DelegateCommand EraseFlightsCommand
        {
            get;
            set;
        }


        protected void OnEraseFlights()
        {
            DeviceModel.Device.EraseFlights();
        }

        public DelegateCommand SetFactoryDefaultsCommand
        {
            get;
            set;
        }


        protected void OnSetFactoryDefaults()
        {
            DeviceModel.Device.SetFactoryDefaults();
        }


        public DelegateCommand TestCommand
        {
            get;
            set;
        }


        protected void OnTest()
        {
        }
    }
}
