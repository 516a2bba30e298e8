/*
 * Identifies a measurement target device and its tip. Identity rests on serial number, device type
 * and tip serial number together: Equals and GetHashCode use exactly these three, so name, face
 * count, tip geometry and offset can change without changing which key it is. The string setters
 * turn null into an empty string, so comparison and hashing never see null.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Data
{
	[Serializable]
	public class TargetKey
	{
		#region Members

		private string _deviceName = "";
		private string _serialNumber = "";
		private string _tipSerialNumber = "";

		#endregion

		#region Properties

		public string DeviceName
		{
			get => _deviceName;
			set
			{
				if (string.IsNullOrEmpty(value))
					_deviceName = string.Empty;
				else
					_deviceName = value;
			}
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
			set
			{
				// Null and empty both store as empty, so a key given a null serial equals one
				// given an empty serial.
				if (string.IsNullOrEmpty(value))
					_serialNumber = string.Empty;
				else
					_serialNumber = value;
			}
		}

		public int NumOfFaces { get; set; }

		public DeviceType DeviceType { get; set; }

		public string TipSerialNumber
		{
			get { return _tipSerialNumber; }
			set
			{
				if (string.IsNullOrEmpty(value))
					_tipSerialNumber = string.Empty;
				else
					_tipSerialNumber = value;
			}
		}

		public double TipLength { get; set; }

		public Transform TipOffset { get; set; }

		public double TipBallRadius { get; set; }

		public double TipShaftDiameter { get; set; }

		#endregion

		public override bool Equals(object obj)
		{
			if (obj is TargetKey other)
				return SerialNumber == other.SerialNumber && DeviceType == other.DeviceType && TipSerialNumber == other.TipSerialNumber;

			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Combines the three identity fields by multiply-and-add in unchecked arithmetic,
				// so overflow wraps instead of throwing.
				int hashCode = -1233418648;
				hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(SerialNumber);
				hashCode = hashCode * -1521134295 + DeviceType.GetHashCode();
				hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TipSerialNumber);
				return hashCode;
			}
		}

		public override string ToString()
		{
			return $"[TargetKey - SerialNumber: {SerialNumber}, DeviceType: {DeviceType}, TipSerialNumber: {TipSerialNumber}, NumOfFaces: {NumOfFaces}]";
		}

	}
}
