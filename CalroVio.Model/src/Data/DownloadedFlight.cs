/*
 * Bindable records for flights. DownloadedFlight holds a flight, its log index, its track bytes, a
 * downloaded flag and a nullable progress value, and DashboardFlight wraps only a flight. Every
 * setter stores the value and then raises PropertyChanged with no equality check, so assigning an
 * unchanged value still notifies listeners.
 */
using System.Collections.Generic;
using CalroVio.Data;

namespace CalroVio.Model.Data
{
    public class DownloadedFlight : Model
    {
        #region Properties
        private int _LogIndex;
        public int LogIndex
        {
            get { return _LogIndex; }
            set
            {
                _LogIndex = value;
                RaisePropertyChanged("LogIndex");
            }
        }

        private CalroVio.Data.Flight _Flight;
        public CalroVio.Data.Flight Flight
        {
            get { return _Flight; }
            set
            {
                _Flight = value;
                RaisePropertyChanged("Flight");
            }
        }

        /// <summary>
        /// Only replacing the whole list raises a change; adding or removing bytes in place
        /// notifies no binding, since List&lt;T&gt; has no change events.
        /// </summary>
        private List<byte> _Tracks;
        public List<byte> Tracks
        {
            get { return _Tracks; }
            set
            {
                _Tracks = value;
                RaisePropertyChanged("Tracks");
            }
        }

        private bool _IsDownloaded;
        public bool IsDownloaded
        {
            get { return _IsDownloaded; }
            set
            {
                _IsDownloaded = value;
                RaisePropertyChanged("IsDownloaded");
            }
        }

        /// <summary>
        /// Nullable, so a progress of null stays distinct from a progress of 0.
        /// </summary>
        private double? _DownloadProgress;
        public double? DownloadProgress
        {
            get { return _DownloadProgress; }
            set
            {
                _DownloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }
        #endregion
    }

    public class DashboardFlight : Model
    {
        private Flight _Flight;

        public Flight Flight {
            get { return _Flight; }
            set
            {
                _Flight = value;
                RaisePropertyChanged("Flight");
            }
        }

    }
}
