/*
 * Wraps a Guid as a key whose equality, hash and text all come from that Guid, so two instances
 * made from the same Guid act as one key in sets and dictionaries.
 */
using System;
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Data
{
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class BfKey
	{
		public static BfKey Empty = new BfKey(Guid.Empty);

		/// <summary>
		/// Opt-in serialization makes this field the only member written to and read from JSON.
		/// </summary>
		[JsonProperty]
		private readonly Guid _uniqueKey;

		[JsonConstructor]
		private BfKey() { }

		public BfKey(Guid key)
		{
			_uniqueKey = key;
		}
		
		public override int GetHashCode()
		{
			return _uniqueKey.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is BfKey other)
				return other._uniqueKey == _uniqueKey;
			else
				return false;
		}

		public override string ToString()
		{
			return _uniqueKey.ToString();
		}
	}


	public static class BfKeyFactory
	{
		public static BfKey Create()
		{
			return new BfKey(Guid.NewGuid());
		}
	}
}
