using System;
using CalroVio.Shared.Extensions;

namespace CalroVio.Data
{
    public static class FlightBroker
    {
        /// <summary>
        /// The stored flight with this track address and start time, loaded and not new; null when
        /// none is stored.
        /// </summary>
        public static Flight GetFlightByTrackAddress(long trackAddress, DateTime startTime)
        {
            long startTimeStamp = startTime.ToUnixTime();
            return Flight.SingleOrDefault(f => f.TrackAddress == trackAddress && f.StartTimeStamp == startTimeStamp);
        }
    }
}
