/*
 * Bindable graph point holding an altitude in centimetres, a time and an index. The metre and foot
 * values are computed from AltitudeCm on each read through extension methods. The AltitudeCm
 * setter raises change notices for all three properties, so bindings to the derived values refresh
 * too.
 */
using CalroVio.Shared;
using CalroVio.Shared.Extensions;
using System;
using System.Windows;

namespace CalroVio.Model.Data
{
    public class FlightGraphPoint : Model
    {
        #region Public Members
        private int _AltitudeCm;
        public int AltitudeCm
        {
            get { return _AltitudeCm; }
            set
            {
                _AltitudeCm = value;
                RaisePropertyChanged("AltitudeCm");
                RaisePropertyChanged("AltitudeM");
                RaisePropertyChanged("AltitudeFt");
            }
        }

        public double AltitudeFt
        {
            get 
            {
                // Writes a log line on every read, so each binding refresh of the foot value adds
                // an entry.
                Logging.Log(this.AltitudeCm + "\tft:\t" + this.AltitudeCm.CentimetersToFeet());

                return this.AltitudeCm.CentimetersToFeet(); 
            }
        }

        public double AltitudeM
        {
            get { return this.AltitudeCm.CentimetersToMeters(); }
        }

        private Duration _Time;
        public Duration Time
        {
            get { return _Time; }
            set
            {
                _Time = value;
                RaisePropertyChanged("Time");
            }
        }

        private int _Index;
        public int Index
        {
            get { return _Index; }
            set
            {
                _Index = value;
                RaisePropertyChanged("Index");
            }
        }
        #endregion
    }
}
