/*
 * Saves two segments to one memory stream and reads it back four ways: the header alone, a full
 * load, a partial load, and a header read by a file type with another stamp. Each read reuses the
 * stream without rewinding it, so the loads are expected to start from the stream's beginning
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GARSALIA.Core;
using Xunit;

namespace GARSALIA.Core.Tests
{
    public class SegmentedFileTests
    {
        /// <summary>Reading the "Broken" segment always fails, as a corrupt segment would.</summary>
        private sealed class TestFile : SegmentedFile
        {
            protected override Dictionary<string, ISerializer> GetCustomSegmentSerializers() =>
                new Dictionary<string, ISerializer> { { "Broken", new FailingReader() } };
        }

        private sealed class FailingReader : BinarySerializer
        {
            /// <summary>
            /// Only reading is overridden, so saving the Broken segment still goes through the
            /// plain binary writer.
            /// </summary>
            public override TType Deserialize<TType>(Stream stream) => throw new InvalidDataException("corrupt");
        }

        private sealed class OtherFile : SegmentedFile
        {
            protected override byte[] FileStamp => new byte[] { 1, 2, 3, 4 };
        }

        [Fact]
        public void SavedSegments_LoadBack_APartialLoadSkipsABrokenSegment_AndAForeignStampIsRefused()
        {
            var stream = new MemoryStream();
            var saved = new TestFile();
            saved.Segments.Add(new FileSegment { key = "Building", data = new List<string> { "a", "b" }, schema = 3 });
            saved.Segments.Add(new FileSegment { key = "Broken", data = "x" });
            Assert.True(saved.Save(stream));

            var header = new TestFile().LoadHeader(stream);
            Assert.Equal(3ul, header.FindHeader("Building").segmentSchema);

            // A full load fails because the Broken segment cannot be read, while a partial load
            // naming only Building succeeds and leaves Broken out.
            Assert.False(new TestFile().Load(stream));

            var partial = new TestFile();
            Assert.True(partial.LoadPartial(stream, new List<string> { "Building" }));
            Assert.Equal(new List<string> { "a", "b" }, partial.FindSegment("Building").data);
            Assert.Null(partial.FindSegment("Broken"));

            Assert.Null(new OtherFile().LoadHeader(stream));
        }
    }
}
