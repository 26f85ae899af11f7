/*
 * Tests the static helpers of Metadata and the data classes they carry. Chunk lays out a packet as
 * in a recording so that DeserializeFromChunk and PurgeInvisableMetaDataFromChunk can be fed
 * offsets into concatenated chunks. BinaryFormatter with the WrittenAs binder writes EventMetadata
 * streams that claim other assembly versions, to check which type Deserialize maps each one onto.
 * The remaining tests pin down the cloning, equality and disposal of EventMetadata, and the
 * copying done by DataMessageExt.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SmAudCommon;
using Xunit;

namespace Tests
{
	public class MetadataTests
	{
		// A packet as it stands in a recording: type, encoded time code, encoded length, data.
		private static byte[] Chunk(RecordedSessionFileConstants.PacketType type, long timeCode, byte[] data)
		{
			return new[] { (byte)type }
				.Concat(RecordedSessionFileEncoding.GetEncodedTimeCode(timeCode))
				.Concat(RecordedSessionFileEncoding.GetEncodedLength((uint)data.Length))
				.Concat(data).ToArray();
		}

		private static EventMetadata Event(string text)
		{
			EventMetadata eventMetadata = new EventMetadata("Obrotro.EventMonitor.FileCreate", text, new byte[] { 1, 2, 3 }, true);
			eventMetadata.Id = Guid.NewGuid();
			eventMetadata.eventTimeTicks = 42;
			return eventMetadata;
		}

		[Fact]
		public void ChunksDeserializeIntoTheirMetadata()
		{
			DateTime startUtc = new DateTime(2026, 2, 3, 4, 5, 6, DateTimeKind.Utc);
			byte[] start = Chunk(RecordedSessionFileConstants.PacketType.SystemMetadata, 0,
				new StartMetadata(startUtc, StartMetadata.StartReasons.Rollover, Guid.Empty).Serialize().ToArray());
			// Two filler bytes put the first chunk at offset 2. The time code 5000000 exceeds
			// 4194303, so it takes 4 bytes, and the decoder must skip that longer header to reach
			// the second chunk.
			byte[] recorded = new byte[] { 9, 9 }.Concat(start)
				.Concat(Chunk(RecordedSessionFileConstants.PacketType.EventMetadata, 5000000, Event("opened").Serialize().ToArray())).ToArray();

			StartMetadata startRead = (StartMetadata)Metadata.DeserializeFromChunk(recorded, 2);
			Assert.Equal(startUtc.Ticks, startRead.startTimeUtcTicks);
			Assert.Equal(StartMetadata.StartReasons.Rollover, startRead.startReason);
			EventMetadata eventRead = (EventMetadata)Metadata.DeserializeFromChunk(recorded, 2 + start.Length);
			Assert.Equal("opened", eventRead.text);
			Assert.Equal(42, eventRead.eventTimeTicks);

			byte[] thinwire = Chunk(RecordedSessionFileConstants.PacketType.Thinwire, 0, new byte[10]);
			// A packet type that carries no metadata gives null.
			Assert.Null(Metadata.DeserializeFromChunk(thinwire, 0));
		}

		[Fact]
		public void PurgeRemovesExactlyTheListedChunks()
		{
			byte[] first = Chunk(RecordedSessionFileConstants.PacketType.Thinwire, 100, new byte[] { 1, 1, 1 });
			byte[] hidden1 = Chunk(RecordedSessionFileConstants.PacketType.EventMetadata, 200, Event("one").Serialize().ToArray());
			byte[] middle = Chunk(RecordedSessionFileConstants.PacketType.Keyboard, 300, new byte[] { 2 });
			byte[] hidden2 = Chunk(RecordedSessionFileConstants.PacketType.EventMetadata, 5000000, Event("two").Serialize().ToArray());
			// The 70-byte data is over 63, so it needs a two-byte length, and time code 5000000
			// needs 4 bytes. The purge must handle both longer headers.
			byte[] last = Chunk(RecordedSessionFileConstants.PacketType.Thinwire, 5000001, new byte[70]);
			byte[] recorded = first.Concat(hidden1).Concat(middle).Concat(hidden2).Concat(last).ToArray();

			// The list holds the start offsets of the chunks to drop: first.Length is where
			// hidden1 starts, and the later sum is where hidden2 starts.
			byte[] purged = Metadata.PurgeInvisableMetaDataFromChunk(recorded,
				new System.Collections.Generic.List<int> { first.Length, first.Length + hidden1.Length + middle.Length });

			Assert.Equal(first.Concat(middle).Concat(last), purged);
		}

		// Writes a type into a stream under the name of another assembly version and type.
		private class WrittenAs : SerializationBinder
		{
			/// <summary>
			/// Holds the full assembly name that is written for event types.
			/// </summary>
			private readonly string m_AssemblyName;
			public WrittenAs(string version)
			{
				m_AssemblyName = "SmAudCommon, Version=" + version + ", Culture=neutral, PublicKeyToken=null";
			}
			/// <summary>
			/// Only types whose name starts with EventMetadata, EventMetadata_19_6 included, are
			/// written under the chosen version as SmAudCommon.EventMetadata. Null leaves the
			/// formatter's defaults for all other types.
			/// </summary>
			public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
			{
				bool isEvent = serializedType.Name.StartsWith("EventMetadata");
				assemblyName = isEvent ? m_AssemblyName : null;
				typeName = isEvent ? "SmAudCommon.EventMetadata" : null;
			}
			public override Type BindToType(string assemblyName, string typeName)
			{
				return null;
			}
		}

		private static byte[] Write(object graph, SerializationBinder binder)
		{
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter { Binder = binder }.Serialize(stream, graph);
			return stream.ToArray();
		}

		[Fact]
		public void EventMetadataOfOtherVersionsMapsOntoThisAssemblysTypes()
		{
			// A stream claiming version 19.6 comes back as EventMetadata_19_6, and one claiming
			// 20.1 comes back as the current EventMetadata. So the type is chosen by the recorded
			// version.
			byte[] old = Write(new EventMetadata_19_6("Obrotro.EventMonitor.AppStart", "old", new byte[] { 7 }, true), new WrittenAs("19.6.0.0"));
			EventMetadata_19_6 oldRead = Assert.IsType<EventMetadata_19_6>(Metadata.Deserialize(old, 0, old.Length, true));
			Assert.Equal("old", oldRead.text);
			Assert.Equal(new byte[] { 7 }, oldRead.data);

			byte[] newer = Write(Event("newer"), new WrittenAs("20.1.0.0"));
			Assert.Equal("newer", Assert.IsType<EventMetadata>(Metadata.Deserialize(newer, 0, newer.Length, true)).text);

			// An unrelated type in the stream makes Deserialize throw SerializationException.
			byte[] foreign = Write(new Version(1, 2), null);
			Assert.Throws<SerializationException>(() => Metadata.Deserialize(foreign, 0, foreign.Length, true));
		}

		[Fact]
		public void EventMetadataCopiesCompareAndDispose()
		{
			EventMetadata original = Event("copied");
			// The deep clone copies the data array, and the shallow clone shares it.
			EventMetadata deep = original.DeepClone();
			EventMetadata shallow = original.ShallowClone();

			Assert.NotSame(original, deep);
			Assert.NotSame(original.data, deep.data);
			Assert.Equal(original.data, deep.data);
			Assert.Same(original.data, shallow.data);
			Assert.True(original.Equals(deep) && original.Equals(shallow));
			Assert.Equal(original.GetHashCode(), deep.GetHashCode());

			// Equality ignores the data but compares the text and eventTimeTicks, and it is false
			// for null or another type.
			deep.data = new byte[0];
			Assert.True(original.Equals(deep));
			deep.text = "changed";
			Assert.False(original.Equals(deep));
			shallow.eventTimeTicks++;
			Assert.False(original.Equals(shallow));
			Assert.False(original.Equals(null));
			Assert.False(original.Equals("copied"));

			// Dispose clears every field to its default.
			original.Dispose();
			Assert.Equal(Guid.Empty, original.Id);
			Assert.Null(original.type);
			Assert.Null(original.text);
			Assert.Null(original.data);
			Assert.Equal(0, original.eventTimeTicks);
		}

		[Fact]
		public void DataMessageExtCopiesADataMessage()
		{
			DataMessage message = new DataMessage();
			message.guid = Guid.NewGuid();
			message.filePosition = 1234;
			message.moreFlag = MoreFlag.EventOnlyRecording;
			message.metaData = new[] { 1, 2 };
			message.logData = new byte[] { 3, 4, 5 };

			DataMessageExt extended = new DataMessageExt(message);

			// The extended message sets its own version and leaves ctxSessionGuid empty. It copies
			// the arrays rather than sharing them, and a null logData stays null.
			Assert.Equal(258, extended.version);
			Assert.Equal(message.guid, extended.guid);
			Assert.Equal(1234, extended.filePosition);
			Assert.Equal(MoreFlag.EventOnlyRecording, extended.moreFlag);
			Assert.Equal(Guid.Empty, extended.ctxSessionGuid);
			Assert.Equal(message.metaData, extended.metaData);
			Assert.NotSame(message.metaData, extended.metaData);
			Assert.Equal(message.logData, extended.logData);
			Assert.NotSame(message.logData, extended.logData);

			Assert.Null(new DataMessageExt(new DataMessage()).logData);
		}
	}
}
