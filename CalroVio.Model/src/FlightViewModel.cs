/*
 * Keeps the flight chosen for display and the graph data derived from it. Selecting a flight fills
 * both GraphData and ScrubberGraphData from SampleData at 100, and every non-null Range recomputes
 * GraphData only. Range starts at 0 to 1.
 */
using System;
using System.Collections.Generic;
using CalroVio.Model.Services;
using CalroVio.Model.Data;

namespace CalroVio.Model
{
    public partial class FlightViewModel : Model
    {
        private DashboardFlight _SelectedFlight;
        public DashboardFlight SelectedFlight
        {
            get
            {
                return _SelectedFlight;
            }
            set
            {
                _SelectedFlight = value;
                RaisePropertyChanged( "SelectedFlight" );
                // Selecting null leaves both graphs holding the previous flight's data.
                if ( value != null )
                {
                    // Both properties receive the same list instance. Later range changes replace
                    // only GraphData, so the scrubber keeps the data from selection time.
                    GraphData = ScrubberGraphData = this.SampleData( value.Flight, 100 );
                }
            }
        }


        protected void OnRangeChanged()
        {
            if ( this.SelectedFlight != null )
                this.GraphData = this.SampleData( this.SelectedFlight.Flight, 100 );
        }

        private List<FlightGraphPoint> _GraphData;
        public List<FlightGraphPoint> GraphData
        {
            get
            {
                return _GraphData;
            }
            set
            {
                _GraphData = value;
                RaisePropertyChanged( "GraphData" );
            }
        }


        private List<FlightGraphPoint> _ScrubberGraphData;
        public List<FlightGraphPoint> ScrubberGraphData
        {
            get
            {
                return _ScrubberGraphData;
            }
            set
            {
                _ScrubberGraphData = value;
                RaisePropertyChanged( "ScrubberGraphData" );
            }
        }


        private double[] _Range = new double[] { 0.0, 1.0 };
        public double[] Range
        {
            get
            {
                return _Range;
            }
            set
            {
                // A null resets the range to 0 to 1 with no change notification and no
                // recomputation, so the graph keeps its current data.
                if ( value == null )
                {
                    _Range = new double[] { 0.0, 1.0 };
                    return;
                }
                // The array is stored as given, with no check on its length or order.
                _Range = value;
                RaisePropertyChanged( "Range" );
                OnRangeChanged();
            }
        }
    }
}
