using System;
using System.Collections.Generic;
using System.Windows;
using CalroVio.Data;
using CalroVio.Model.Data;
using CalroVio.Usb;

namespace CalroVio.Model.Services
{
    public static class FlightSampling
    {
        /// <summary>
        /// count points spread evenly over the part of the flight's stored track that Range
        /// selects (fractions of the flight); an empty list when no track is stored.
        /// </summary>
        public static List<FlightGraphPoint> SampleData( this FlightViewModel model, Flight flight, int count )
        {
            var points = new List<FlightGraphPoint>();
            var log = FlightLog.SingleOrDefault( l => l.FlightId == flight.FlightId );
            int entries = log == null || log.Data == null ? 0 : log.Data.Length / TrackEntry.Size;
            if ( entries == 0 )
            {
                return points;
            }

            int first = ( int )Math.Round( model.Range[ 0 ] * ( entries - 1 ) );
            int last = ( int )Math.Round( model.Range[ 1 ] * ( entries - 1 ) );
            for ( int i = 0; i < count; i++ )
            {
                int index = first + ( count > 1 ? ( int )Math.Round( ( double )i * ( last - first ) / ( count - 1 ) ) : 0 );
                points.Add( new FlightGraphPoint()
                {
                    AltitudeCm = TrackEntry.AltitudeCm( log.Data, index ),
                    Time = new Duration( TimeSpan.FromSeconds( index * flight.TrackInterval ) ),
                    Index = index
                } );
            }
            return points;
        }
    }
}
