/*
 * VarioOptions holds one block of vario settings as bindable properties, and each setter stores
 * its value and then raises PropertyChanged so any bound view refreshes. ToArray packs the fields
 * into a byte array: the four shorts go through BinaryUtility, then seven single bytes follow.
 * SetOptions reads the same fields, in the same order, back out of a received buffer that starts
 * at index 4.
 */
using CalroVio.Shared.Converters;
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;

namespace CalroVio.Usb
{
	public class VarioOptions : INotifyPropertyChanged
	{
		private short _AltitudeOffset;
		private short _ClimbThreshold;
		private short _SinkThreshold;
		private short _ZeroThreshold;
		private byte _TrackLogInterval;
		private byte _TrackLogVerticalTrigger;
		private byte _VarioDamping;
		private byte _Flags;
		private Volume _Volume;
		private byte _SamplingRate;
		private byte _LogWriteIndex;

		public short AltitudeOffset
		{
			get
			{
				return this._AltitudeOffset;
			}
			set
			{
				this._AltitudeOffset = value;
				this.RaisePropertyChanged("AltitudeOffset");
			}
		}

		public short ClimbThreshold
		{
			get
			{
				return this._ClimbThreshold;
			}
			set
			{
				this._ClimbThreshold = value;
				this.RaisePropertyChanged("ClimbThreshold");
			}
		}

		public short SinkThreshold
		{
			get
			{
				return this._SinkThreshold;
			}
			set
			{
				this._SinkThreshold = value;
				this.RaisePropertyChanged("SinkThreshold");
			}
		}

		public short ZeroThreshold
		{
			get
			{
				return this._ZeroThreshold;
			}
			set
			{
				this._ZeroThreshold = value;
				this.RaisePropertyChanged("ZeroThreshold");
			}
		}

		public byte TrackLogInterval
		{
			get
			{
				return this._TrackLogInterval;
			}
			set
			{
				this._TrackLogInterval = value;
				this.RaisePropertyChanged("TrackLogInterval");
			}
		}

		public byte TrackLogVerticalTrigger
		{
			get
			{
				return this._TrackLogVerticalTrigger;
			}
			set
			{
				this._TrackLogVerticalTrigger = value;
				this.RaisePropertyChanged("TrackLogVerticalTrigger");
			}
		}

		public byte VarioDamping
		{
			get
			{
				return this._VarioDamping;
			}
			set
			{
				this._VarioDamping = value;
				this.RaisePropertyChanged("VarioDamping");
			}
		}

		public byte Flags
		{
			get
			{
				return this._Flags;
			}
			set
			{
				this._Flags = value;
				this.RaisePropertyChanged("Flags");
			}
		}

		public Volume Volume
		{
			get
			{
				return this._Volume;
			}
			set
			{
				this._Volume = value;
				this.RaisePropertyChanged("Volume");
			}
		}

		public byte SamplingRate
		{
			get
			{
				return this._SamplingRate;
			}
			set
			{
				this._SamplingRate = value;
				this.RaisePropertyChanged("SamplingRate");
			}
		}
		public byte LogWriteIndex
		{
			get
			{
				return this._LogWriteIndex;
			}
			set
			{
				this._LogWriteIndex = value;
				this.RaisePropertyChanged("LogWriteIndex");
			}
		}


		/// <summary>
		/// The write order here mirrors the read order in SetOptions. Reordering either method
		/// alone would make the packed data and the parsed properties disagree.
		/// </summary>
		public byte[] ToArray()
		{
			var fields = new List<byte>();

			fields.AddRange(BinaryUtility.BytesFromShort(this.AltitudeOffset));
			fields.AddRange(BinaryUtility.BytesFromShort(this.ClimbThreshold));
			fields.AddRange(BinaryUtility.BytesFromShort(this.SinkThreshold));
			fields.AddRange(BinaryUtility.BytesFromShort(this.ZeroThreshold));

			fields.Add(this.TrackLogInterval);
			fields.Add(this.TrackLogVerticalTrigger);
			fields.Add(this.VarioDamping);
			fields.Add(this.Flags);
			// The cast writes the enum's numeric value as one byte, which matches the (Volume)
			// cast used when reading.
			fields.Add((byte)this.Volume);
			fields.Add(this.SamplingRate);
			fields.Add(this.LogWriteIndex);

			return fields.ToArray();
		}

		/// <summary>
		/// The data array needs at least 19 elements, because indexes up to 18 are read and a
		/// shorter array throws IndexOutOfRangeException. Indexes 0 to 3 are skipped. Each
		/// assignment goes through a setter, so one call raises eleven PropertyChanged events.
		/// </summary>
		public void SetOptions(byte[] data)
		{
			// Each short comes from two consecutive bytes. For example, data[4] and data[5]
			// together form AltitudeOffset.
			this.AltitudeOffset = BinaryUtility.BytesToShort(data[4], data[5]);
			this.ClimbThreshold = BinaryUtility.BytesToShort(data[6], data[7]);
			this.SinkThreshold = BinaryUtility.BytesToShort(data[8], data[9]);
			this.ZeroThreshold = BinaryUtility.BytesToShort(data[10], data[11]);
			this.TrackLogInterval = data[12];
			this.TrackLogVerticalTrigger = data[13];
			this.VarioDamping = data[14];
			this.Flags = data[15];
			// The cast does no range check, so a byte with no matching Volume member is still
			// stored.
			this.Volume = (Volume)data[16];
			this.SamplingRate = data[17];
			this.LogWriteIndex = data[18];
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string propName)
		{
			// The event is null when no handler has subscribed, and this check skips raising it in
			// that case.
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
	}
}
