/*
 * Defines a bit-flag options enum, a three-value sensor data type enum, and an interface for one
 * sensor sample. The sample carries an index, an optional position and an optional direction.
 */
using System;
using ZalviRio.General;
using ZalviRio.Point;
using ZalviRio.Math;


namespace ZalviRio.Scanner
{

    /**
	 *	Value for m_Options
	 */
    public enum MOptions
	{
		None				= 0,

		/// <summary>
		/// Each named flag is a distinct power of two from 1 to 64, so flags combine with bitwise
		/// OR.
		/// </summary>
		IsEdgePtMov			= 1 << 0,	// Mask 0000 000x
		IsGradientLength	= 1 << 1,	// Mask 0000 00x0
		IsGradientEnd		= 1 << 2,	// Mask 0000 0x00
		IsRandomized		= 1 << 3,	// Mask 0000 x000

		IsLaserPoint		= 1 << 4,	// Mask 000x 0000
		IsMechanical		= 1 << 5,	// Mask 00x0 0000
		MakeSharpEdge		= 1 << 6,	// Mask 0x00 0000

		/// <summary>
		/// 896 is 0x380, the bits 128, 256 and 512, so it overlaps none of the named flags above.
		/// </summary>
		FilterOptions		= 896

		};

	public  enum MSensorDataTypeEnum
	{
		IsNotLast = 0,
		IsLastBecauseRelease = 1,
		IsLastBecauseValidate = 2
	}

	
	public interface IMSensorData : IWrapper ,IDisposable
	{
		void SetSensorDataType  (MSensorDataTypeEnum iSensorDataType);
		MSensorDataTypeEnum GetSensorDataType  ();

		bool GetIsLastBecauseValidate ();
		bool GetIsLastBecauseRelease ();

		void SetDataIndex (uint DataIndex);
		uint GetDataIndex ();

		/// <summary>
		/// Position and direction are nullable, so a sample can carry neither.
		/// </summary>
		void SetSensorPosition (MGPointT<double>? SensorPosition);
		MGPointT<double>? GetSensorPosition ();

		void SetSensorDirection (MGVectorT<double>? NormalizedVectorSensorDir);
		MGVectorT<double>? GetSensorDirection ();

		void Transform (IMMatrix3x4 MatToMult);
	}
}
