using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GARSALIA.Core
{
    /// <summary>An object that writes itself to bytes and reads itself back.</summary>
    public interface IByteable
    {
        byte[] GetAsBytes();

        /// <summary>Reads from buf at bufPos; returns the number of bytes read.</summary>
        int SetFromBytes(byte[] buf, int bufPos);
    }

    public static class ByteArrayHelper
    {
        /// <summary>The arrays joined in order; null arrays add nothing.</summary>
        public static byte[] ConcatByteArrays(IEnumerable<byte[]> arrays)
        {
            var parts = arrays?.Where(a => a != null).ToList() ?? new List<byte[]>();
            var result = new byte[parts.Sum(a => a.Length)];
            int pos = 0;
            foreach (var part in parts)
            {
                Buffer.BlockCopy(part, 0, result, pos, part.Length);
                pos += part.Length;
            }
            return result;
        }
    }

    /// <summary>
    /// A list of IByteable items that serializes as one block of bytes (count, then each item's
    /// bytes) instead of an object graph per item.
    /// </summary>
    [Serializable]
    public class GARSALIAByteableList<T> : List<T>, ISerializable where T : IByteable, new()
    {
        public GARSALIAByteableList()
        {
        }

        protected GARSALIAByteableList(SerializationInfo info, StreamingContext context)
        {
            var count = info.GetInt32("Count");
            var buf = (byte[])info.GetValue("Bytes", typeof(byte[]));
            int pos = 0;
            for (int i = 0; i < count; i++)
            {
                var item = new T();
                pos += item.SetFromBytes(buf, pos);
                Add(item);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Count", Count);
            info.AddValue("Bytes", ByteArrayHelper.ConcatByteArrays(this.Select(item => item.GetAsBytes())));
        }

        public void ReplaceWith(IEnumerable<T> items)
        {
            var newItems = items?.ToList() ?? new List<T>();
            Clear();
            AddRange(newItems);
        }
    }

    /// <summary>
    /// A set of objects usable as a dictionary key: two sets are equal when they hold the same
    /// objects, in any order.
    /// </summary>
    public class GarsaliaDeepObSet<T> : IEquatable<GarsaliaDeepObSet<T>>
    {
        private readonly HashSet<T> _items;

        public GarsaliaDeepObSet(IEnumerable<T> items)
        {
            _items = new HashSet<T>(items ?? Enumerable.Empty<T>());
        }

        public bool Equals(GarsaliaDeepObSet<T> other) => other != null && _items.SetEquals(other._items);

        public override bool Equals(object obj) => Equals(obj as GarsaliaDeepObSet<T>);

        public override int GetHashCode()
        {
            // Order-independent: XOR of the members' hashes.
            return _items.Aggregate(_items.Count, (hash, item) => hash ^ (item?.GetHashCode() ?? 0));
        }
    }

    /// <summary>A progress report of a long CAD operation, passed through IProgress.</summary>
    public class ProgressUpdate
    {
    }
}

namespace GARSALIA.Core.Interfaces
{
    using System.Threading.Tasks;

    /// <summary>An importer that tells which files it reads and imports them.</summary>
    public interface ICanImportFiles
    {
        bool FileIsSupported(string filePath);

        Task ImportFile(string fileName);
    }
}
