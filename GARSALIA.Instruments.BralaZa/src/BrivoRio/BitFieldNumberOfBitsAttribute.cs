/*
 * Declares a class or struct attribute holding a total bit count; values outside 1 to 64 leave
 * BitCount at 0.
 */
using System;

namespace BrivoRio
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
	public sealed class BitFieldNumberOfBitsAttribute : Attribute
	{
		public BitFieldNumberOfBitsAttribute(byte bitCount)
		{
			if (bitCount < 1 || bitCount > 64)
				return;
			BitCount = bitCount;
		}

		public byte BitCount
		{
			get;
			private set;
		}
	}
}
