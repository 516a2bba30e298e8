/*
 * Pairs a display name with an id; equality and hashing use only Id, so Name never affects whether
 * two instances match.
 */
using System;

namespace LanreFen.FennoVan.Core.Data
{
	[Serializable]
	public class PluginId
	{
		public PluginId(string name, string id)
		{
			Name = name;
			Id = id;
		}

		public string Name { get; }
		public string Id { get; }

		public override bool Equals(object obj)
		{
			if (obj is PluginId other)
			{
				return GetHashCode() == other.GetHashCode();
			}
			else
			{
				return base.Equals(obj);
			}
		}
		
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
