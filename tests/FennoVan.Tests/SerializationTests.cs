/*
 * Serialization tests for the JSON and binary services through ISerializer. One test sends a
 * PropertyChangedEvent through JSON and checks that its id, channel and Transform value come back
 * typed. Another writes a long string and then a short one to the same file and checks that only
 * the short content remains. The last sends an EventLog of two events through both serializers,
 * then checks that an event carrying a Queue<int> serializes but is refused on reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Logging.Simple;
using FennoVan.Communication.Logging;
using FennoVan.Communication.Messaging;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Services.Serialization;
using LanreFen.FennoVan.Core.Services.Serialization.Binary;
using LanreFen.FennoVan.Core.Services.Serialization.JSon;
using Xunit;

namespace FennoVan.Tests
{
    public class SerializationTests
    {
        [Fact]
        public void EventSurvivesJsonRoundTripWithItsValueTypes()
        {
            var serializer = new JsonSerializationService(new NoOpLogger());
            var item = new BfKey(Guid.NewGuid());
            // The old value is the identity and the new one a transform with nonzero rotations, so
            // the values checked below are not zeros by chance.
            var sent = new PropertyChangedEvent(item, "Transform", Transform.Identity, Transform.Create(1, 2, 3, 0.1, 0.2, 0.3));

            Assert.True(serializer.TrySerialize(sent, out var message));
            Assert.True(serializer.TryDeserialize(message, out Event received));

            var change = Assert.IsType<PropertyChangedEvent>(received);
            Assert.Equal(item, change.ItemId);
            Assert.Equal(Channel.Data, change.Channel);
            // The new value has to come back as a Transform instance, not as a generic JSON
            // object, which is what the test name means by keeping value types.
            var transform = Assert.IsType<Transform>(change.NewValue);
            Assert.Equal(2, transform.Y, 9);
            Assert.Equal(0.3, transform.Rz, 9);
        }

        [Fact]
        public void BinaryFileRewriteLeavesNoStaleTail()
        {
            var serializer = new BinarySerializationService(new NoOpLogger());
            var file = Path.GetTempFileName();
            try
            {
                // The second write must replace the file: 10000 characters are written first, then
                // "short", and the length check below fails if bytes from the first write remain.
                Assert.True(serializer.TryWriteFile(new string('x', 10000), file));
                Assert.True(serializer.TryWriteFile("short", file));

                Assert.True(serializer.TryReadFile(out string back, file));
                Assert.Equal("short", back);
                Assert.True(new FileInfo(file).Length < 1000);
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void MessagesReadBackTheProgramsEventsAndRefuseAForeignType()
        {
            // Both serializers run the same checks through the ISerializer interface.
            foreach (ISerializer serializer in new ISerializer[] { new BinarySerializationService(new NoOpLogger()), new JsonSerializationService(new NoOpLogger()) })
            {
                var item = new BfKey(Guid.NewGuid());
                var sent = new EventLog(new List<Event>
                {
                    new PropertyChangedEvent(item, "Transform", Transform.Identity, Transform.Create(1, 2, 3, 0.1, 0.2, 0.3)),
                    new RequestAddItemToListEvent(item, "Targets", typeof(Transform))
                });

                Assert.True(serializer.TrySerialize(sent, out var message));
                Assert.True(serializer.TryDeserialize(message, out EventLog received));
                Assert.Equal(2, Assert.IsType<Transform>(Assert.IsType<PropertyChangedEvent>(received[0]).NewValue).Y, 9);
                // A System.Type value survives the round trip as the same type.
                Assert.Equal(typeof(Transform), Assert.IsType<RequestAddItemToListEvent>(received[1]).DataType);

                // Writing an event whose value is a Queue<int> still succeeds, but reading it back
                // must return false.
                Assert.True(serializer.TrySerialize(new PropertyChangedEvent(item, "Queue", null, new Queue<int>(new[] { 1 })), out message));
                Assert.False(serializer.TryDeserialize(message, out Event _));
            }
        }
    }
}
