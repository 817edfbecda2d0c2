
/*
 * Declares the choices for screens, dashboard transfers, climb tones and sink alarms, plus bit
 * masks for one vario settings byte.
 */
namespace CalroVio.Model
{
    public enum CurrentView
    {
        Dashboard,
        Flights,
        Settings,
        FlyingSites,
        Map
    }
    
    public enum DashboardTransferMode
    {
        None,
        Logs,
        Tracks
    }

    public enum ClimbTone
    {
        Beep,
        Chirp
    }

    public enum SinkAlarm
    {
        Off,
        Beep,
        Sad
    }

    /// <summary>
    /// These variables are bits in the ClimberFlags byte in the flybook data model.
    /// </summary>
    public static class VarioFlags
    {
        /// <summary>
        /// Each mask is a distinct single bit, so flags combine with | and test with &amp;, e.g.
        /// 0x01|0x10 gives 0x11.
        /// </summary>
        public const byte IsClimbChirpEnabled = 0x01;
        public const byte IsAdaptiveClimbThresholdEnabled = 0x02;
        public const byte IsAdaptiveDampingEnabled = 0x04;
        public const byte IsSpeedAccelEnabled = 0x08;
        public const byte IsZeroLiftClickEnabled = 0x10;
    }
}
