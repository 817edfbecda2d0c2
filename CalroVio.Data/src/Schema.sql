CREATE TABLE IF NOT EXISTS Flight (
    FlightId INTEGER PRIMARY KEY AUTOINCREMENT,
    TrackPoints INTEGER NOT NULL,
    TrackAddress INTEGER NOT NULL,
    StartAltitude INTEGER NOT NULL,
    MaxAltitude INTEGER NOT NULL,
    MaxClimb INTEGER NOT NULL,
    MaxSink INTEGER NOT NULL,
    TrackInterval INTEGER NOT NULL,
    StartTimeStamp INTEGER NOT NULL,
    EndTimeStamp INTEGER NOT NULL,
    TracksDownloaded INTEGER NOT NULL,
    TracksUploaded INTEGER NOT NULL,
    CalroVioFlightId INTEGER NULL,
    LaunchLocationId INTEGER NULL,
    LandingLocationId INTEGER NULL
);
CREATE TABLE IF NOT EXISTS FlightLog (
    FlightLogId INTEGER PRIMARY KEY AUTOINCREMENT,
    FlightId INTEGER NOT NULL REFERENCES Flight (FlightId),
    Data BLOB NULL
);
