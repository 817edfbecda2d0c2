/*
 * Exercises the active records Flight and FlightLog and the FlightBroker lookup. NewFlight builds
 * a flight with fixed times and statistics and a track address no other flight in the run gets.
 * Each test saves, reloads, changes or deletes such flights and then checks what a fresh query
 * returns. Records go through the default connection unless the connection string "test" is given.
 * The last test expects that string to keep records out of what the default connection can find.
 */
using System;
using System.Linq;
using System.Threading;
using CalroVio.Data;
using Xunit;

namespace CalroVio.Tests
{
	public class DataTests
	{
		/// <summary>
		/// The counter is seeded from the clock, so each run starts at a different address and is
		/// unlikely to match rows left by earlier runs. Interlocked.Increment keeps every address
		/// distinct even if tests call NewFlight at the same time. Tests rely on this when they
		/// find flights by TrackAddress.
		/// </summary>
		static long address = DateTime.Now.Ticks % 1000000000;
		static readonly DateTime start = new DateTime(2026, 8, 1, 10, 15, 30);

		internal static Flight NewFlight(string connectionString = null)
		{
			// A null string takes the parameterless constructor. Any other string is passed with
			// an empty provider name.
			var flight = connectionString == null ? new Flight() : new Flight(connectionString, "");
			flight.TrackAddress = Interlocked.Increment(ref address);
			flight.TrackPoints = 50;
			flight.TrackInterval = 2;
			flight.StartTime = start;
			flight.EndTime = start.AddMinutes(75);
			flight.MaxAltitude = 210000;
			flight.MaxClimb = 420;
			flight.MaxSink = -380;
			return flight;
		}

		[Fact]
		public void ANewFlightGetsItsKeyAndItsLogReadsBackTheSameBytes()
		{
			var flight = NewFlight();
			flight.Save();
			Assert.True(flight.FlightId > 0);
			Assert.False(flight.IsNew());

			var bytes = new byte[150];
			new Random(3).NextBytes(bytes);
			var log = new FlightLog() { FlightId = flight.FlightId, Data = bytes };
			log.Save();
			Assert.True(log.FlightLogId > 0);

			var stored = FlightLog.SingleOrDefault(l => l.FlightId == flight.FlightId);
			Assert.Equal(bytes, stored.Data);
			Assert.Equal(start.AddMinutes(75), Flight.SingleOrDefault(f => f.FlightId == flight.FlightId).EndTime);
		}

		[Fact]
		public void FlightBrokerFindsTheStoredFlightByTrackAddressAndStartTime()
		{
			var flight = NewFlight();
			flight.Save();

			var found = FlightBroker.GetFlightByTrackAddress((uint)flight.TrackAddress, start);
			Assert.Equal(flight.FlightId, found.FlightId);
			Assert.False(found.IsNew());
			Assert.True(found.IsLoaded());
			// A start time only one second off is expected to find nothing, so both the address
			// and the start time must match.
			Assert.Null(FlightBroker.GetFlightByTrackAddress((uint)flight.TrackAddress, start.AddSeconds(1)));
		}

		[Fact]
		public void ALoadedFlightChangedAndSavedUpdatesOnlyItsChangedColumns()
		{
			var flight = NewFlight();
			flight.Save();
			// The same row is loaded twice and each copy changes a different column. Both changes
			// are expected to survive: other's Save must not write back the stale TracksDownloaded
			// of 0 over loaded's 1, which holds only if a save writes just its changed columns.
			var loaded = Flight.SingleOrDefault(f => f.FlightId == flight.FlightId);
			var other = Flight.SingleOrDefault(f => f.FlightId == flight.FlightId);

			loaded.TracksDownloaded = 1;
			Assert.True(loaded.IsDirty());
			loaded.Save();
			Assert.False(loaded.IsDirty());
			other.MaxClimb = 999;
			other.Save();

			var stored = new Flight(f => f.FlightId == flight.FlightId);
			Assert.True(stored.IsLoaded());
			Assert.Equal(1, stored.TracksDownloaded);
			Assert.Equal(999, stored.MaxClimb);
			Assert.Single(Flight.Find(f => f.FlightId == flight.FlightId));
		}

		[Fact]
		public void ANewRecordSavedTwiceIsNotWrittenAgain()
		{
			var flight = NewFlight();
			flight.Save();
			flight.TracksDownloaded = 1;
			flight.Save();
			// The change after the first Save is expected not to be stored, so the value read back
			// is still 0. The single match shows that no second row was inserted either.
			Assert.Equal(0, Flight.SingleOrDefault(f => f.FlightId == flight.FlightId).TracksDownloaded);
			Assert.Single(Flight.Find(f => f.TrackAddress == flight.TrackAddress));
		}

		[Fact]
		public void DeletesByKeyAndByExpression()
		{
			var first = NewFlight();
			first.Save();
			var second = NewFlight();
			second.Save();

			first.Delete();
			Assert.False(Flight.Exists(f => f.FlightId == first.FlightId));
			Assert.True(Flight.Exists(f => f.FlightId == second.FlightId));
			Flight.Delete(f => f.TrackAddress == second.TrackAddress);
			Assert.Null(Flight.SingleOrDefault(f => f.FlightId == second.FlightId));
		}

		[Fact]
		public void TheTestConnectionStringKeepsRecordsInMemory()
		{
			// The repo is cleared first because the next assertions expect the first saved flight
			// to get key 1.
			Flight.ResetTestRepo();
			var flight = NewFlight("test");
			Assert.True(flight.TestMode);
			flight.Save();
			Assert.Equal(1, flight.FlightId);

			Assert.Single(Flight.Find(f => f.TrackAddress == flight.TrackAddress, "test", ""));
			// The default connection is expected not to see a flight saved under "test". The
			// insert command built in that mode is expected to have empty text.
			Assert.Null(Flight.SingleOrDefault(f => f.TrackAddress == flight.TrackAddress));
			Assert.Equal("", flight.GetInsertCommand().CommandText);
		}
	}
}
