using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GARSALIA.Logging;

namespace GARSALIA.Core
{
    /// <summary>One keyed piece of a SegmentedFile: the object and the schema it was written with.</summary>
    public class FileSegment
    {
        public string key;
        public object data;
        public ulong schema;
    }

    /// <summary>Header entry of a segment as stored in the file.</summary>
    public class SegmentHeader
    {
        public string segmentKey;
        public ulong segmentSchema;
        public long segmentLength;
    }

    /// <summary>The table of segments read from the start of a file.</summary>
    public class FileHeader
    {
        public List<SegmentHeader> segmentHeaders = new List<SegmentHeader>();

        /// <summary>Stream position of the first segment's data.</summary>
        public long dataStart;

        public SegmentHeader FindHeader(string key) => segmentHeaders.FirstOrDefault(h => h.segmentKey == key);
    }

    /// <summary>
    /// A file of keyed segments, each written by its own serializer. Layout: the file stamp, a
    /// format version, the segment table (key, schema, byte length per segment), then each
    /// segment's bytes. Subclasses give the stamp and pick serializers per key; segments without
    /// one use the default serializer. A segment that cannot be read can be skipped by loading
    /// only the wanted keys (LoadPartial).
    /// </summary>
    public abstract class SegmentedFile
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(SegmentedFile));
        private const int FormatVersion = 1;

        public List<FileSegment> Segments { get; } = new List<FileSegment>();

        /// <summary>Bytes that open every file of this kind.</summary>
        protected virtual byte[] FileStamp => Encoding.ASCII.GetBytes("GARSALIA.SegmentedFile");

        /// <summary>Serializers for particular segment keys; null when there are none.</summary>
        protected virtual Dictionary<string, ISerializer> GetCustomSegmentSerializers() => null;

        protected virtual ISerializer GetDefaultSerializer() => new BinarySerializer();

        public FileSegment FindSegment(string key) => Segments.FirstOrDefault(s => s.key == key);

        /// <summary>
        /// Writes every segment. All segments are serialized before anything is written, so a
        /// failure leaves the stream untouched and returns false.
        /// </summary>
        public bool Save(Stream stream)
        {
            try
            {
                var blocks = Segments.Select(s => SerializeSegment(s)).ToList();
                var writer = new BinaryWriter(stream, Encoding.UTF8, true);
                var stamp = FileStamp;
                writer.Write(stamp);
                writer.Write(FormatVersion);
                writer.Write(Segments.Count);
                for (int i = 0; i < Segments.Count; i++)
                {
                    writer.Write(Segments[i].key ?? string.Empty);
                    writer.Write(Segments[i].schema);
                    writer.Write((long)blocks[i].Length);
                }
                foreach (var block in blocks)
                {
                    writer.Write(block);
                }
                writer.Flush();
                return true;
            }
            catch (Exception ex)
            {
                logger.Error($"Unable to save {GetType().Name}: {ex.Message}", ex);
                return false;
            }
        }

        /// <summary>
        /// Reads the segment table from the start of the stream; null when the stream does not
        /// start with this file kind's stamp or the table cannot be read.
        /// </summary>
        public FileHeader LoadHeader(Stream stream)
        {
            try
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                var reader = new BinaryReader(stream, Encoding.UTF8, true);
                var stamp = FileStamp;
                if (!reader.ReadBytes(stamp.Length).SequenceEqual(stamp))
                {
                    logger.Warn($"Not a {GetType().Name}: file stamp does not match");
                    return null;
                }
                if (reader.ReadInt32() != FormatVersion)
                {
                    logger.Warn($"Unknown {GetType().Name} format version");
                    return null;
                }
                var header = new FileHeader();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    header.segmentHeaders.Add(new SegmentHeader
                    {
                        segmentKey = reader.ReadString(),
                        segmentSchema = reader.ReadUInt64(),
                        segmentLength = reader.ReadInt64()
                    });
                }
                header.dataStart = stream.CanSeek ? stream.Position : 0;
                return header;
            }
            catch (Exception ex)
            {
                logger.Error($"Unable to read the {GetType().Name} header: {ex.Message}", ex);
                return null;
            }
        }

        /// <summary>Reads every segment; false when any of them cannot be read.</summary>
        public bool Load(Stream stream)
        {
            var header = LoadHeader(stream);
            return header != null && Load(stream, header);
        }

        /// <summary>Reads every segment listed in a header read before from the same stream.</summary>
        public bool Load(Stream stream, FileHeader header) => LoadSegments(stream, header, null);

        /// <summary>
        /// Reads only the segments with the given keys, skipping the others unread; false when one
        /// of the wanted segments cannot be read.
        /// </summary>
        public bool LoadPartial(Stream stream, List<string> keys)
        {
            var header = LoadHeader(stream);
            return header != null && LoadSegments(stream, header, keys ?? new List<string>());
        }

        private bool LoadSegments(Stream stream, FileHeader header, List<string> wantedKeys)
        {
            if (header == null)
            {
                return false;
            }
            Segments.Clear();
            try
            {
                if (stream.CanSeek)
                {
                    stream.Position = header.dataStart;
                }
                var reader = new BinaryReader(stream, Encoding.UTF8, true);
                foreach (var segmentHeader in header.segmentHeaders)
                {
                    var bytes = reader.ReadBytes(checked((int)segmentHeader.segmentLength));
                    if (bytes.Length != segmentHeader.segmentLength)
                    {
                        throw new EndOfStreamException($"Segment '{segmentHeader.segmentKey}' is cut short");
                    }
                    if (wantedKeys != null && !wantedKeys.Contains(segmentHeader.segmentKey))
                    {
                        continue;
                    }
                    using (var segmentStream = new MemoryStream(bytes, false))
                    {
                        Segments.Add(new FileSegment
                        {
                            key = segmentHeader.segmentKey,
                            schema = segmentHeader.segmentSchema,
                            data = SerializerFor(segmentHeader.segmentKey).Deserialize<object>(segmentStream)
                        });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error($"Unable to load {GetType().Name}: {ex.Message}", ex);
                return false;
            }
        }

        private byte[] SerializeSegment(FileSegment segment)
        {
            using (var memory = new MemoryStream())
            {
                SerializerFor(segment.key).Serialize(memory, segment.data);
                return memory.ToArray();
            }
        }

        private ISerializer SerializerFor(string key)
        {
            var custom = GetCustomSegmentSerializers();
            return custom != null && key != null && custom.TryGetValue(key, out var serializer) && serializer != null
                ? serializer
                : GetDefaultSerializer();
        }
    }
}
