/*
 * Declares an attribute for a property or field that records a bit offset and a bit length, each a
 * byte.
 */
using System;

namespace BrivoRio
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class BitFieldInfoAttribute : Attribute
	{
		public BitFieldInfoAttribute(byte offset, byte length)
		{
			Offset = offset;
			Length = length;
		}

		public byte Offset
		{
			get;
			private set;
		}

		public byte Length
		{
			get;
			private set;
		}
	}
}
