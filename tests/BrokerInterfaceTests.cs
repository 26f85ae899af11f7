/*
 * Checks the SmAudBrokerInterface contracts with xUnit facts: FileMetadata durations, dormancy,
 * live updates and resolution order, clamped tick conversion, BrokerException's error and message,
 * policy type parsing, and whether search parameters and results survive a BinaryFormatter round
 * trip. RoundTrip serializes a value into a memory stream and reads it back, as a sender and a
 * receiver would. Session builds a FileMetadata from a start time and a length. Most facts use the
 * fixed NowUtc so that expected durations are exact, while the live-session fact uses the real
 * clock. The message translator is static state shared by every fact, so the fact that sets it
 * puts null back when it is done.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SmAudBrokerInterface;
using Xunit;

namespace Tests
{
	public class BrokerInterfaceTests
	{
		private static readonly DateTime NowUtc = new DateTime(2026, 3, 4, 12, 0, 0, DateTimeKind.Utc);

		private static T RoundTrip<T>(T value)
		{
			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, value);
			stream.Position = 0;
			return (T)formatter.Deserialize(stream);
		}

		private static FileMetadata Session(DateTime startUtc, TimeSpan length)
		{
			FileMetadata metadata = new FileMetadata();
			metadata.StartTimeUtcTicks = startUtc.Ticks;
			// A negative length gives an end before the start, which the first fact relies on.
			metadata.EndTimeUtcTicks = startUtc.Add(length).Ticks;
			return metadata;
		}

		[Fact]
		public void FinishedSessionDurationIsEndLessStartTrimmedToSeconds()
		{
			FileMetadata finished = Session(NowUtc.AddDays(-3), new TimeSpan(0, 1, 2, 3, 750));

			// For 1 h 2 min 3.750 s, Duration keeps the milliseconds, while DurationToSeconds and
			// DurationToSecondsEstimated are expected to drop them to 1:02:03; they trim rather
			// than round, since rounding would give 1:02:04.
			Assert.Equal(new TimeSpan(0, 1, 2, 3, 750), finished.Duration(NowUtc));
			Assert.Equal(new TimeSpan(1, 2, 3), finished.DurationToSeconds(NowUtc));
			Assert.Equal(new TimeSpan(1, 2, 3), finished.DurationToSecondsEstimated);
			Assert.False(finished.IsDormant);
			Assert.False(finished.IsLiveAndNotDormant);

			// An end five minutes before the start, and a FileMetadata with no times set, are
			// expected to give TimeSpan.MinValue rather than a negative or zero length.
			Assert.Equal(TimeSpan.MinValue, Session(NowUtc, TimeSpan.FromMinutes(-5)).Duration(NowUtc));
			Assert.Equal(TimeSpan.MinValue, Session(NowUtc, TimeSpan.FromMinutes(-5)).DurationToSecondsEstimated);
			Assert.Equal(TimeSpan.MinValue, new FileMetadata().Duration(NowUtc));
		}

		[Fact]
		public void LiveSessionRunsToNowUntilItIsDormant()
		{
			// Built from the real clock rather than NowUtc, because IsDormant, IsLiveAndNotDormant
			// and DurationEstimated take no time argument. The end equals the start.
			FileMetadata live = Session(DateTime.UtcNow.AddHours(-2), TimeSpan.Zero);
			live.LiveOrDormant = true;
			live.DormantTimeInHours = 24;
			DateTime now = DateTime.UtcNow;

			Assert.False(live.IsDormant);
			Assert.True(live.IsLiveAndNotDormant);
			// While the session is live and not dormant, Duration runs from the start to the given
			// time. A time three hours ago falls before the start two hours ago and is expected to
			// give zero, not a negative span.
			Assert.Equal(now - new DateTime(live.StartTimeUtcTicks, DateTimeKind.Utc), live.Duration(now));
			Assert.InRange(live.DurationEstimated, TimeSpan.FromHours(2), TimeSpan.FromHours(2.1));
			Assert.Equal(TimeSpan.Zero, live.Duration(DateTime.UtcNow.AddHours(-3)));

			// Two hours since the start now exceed the one-hour dormancy limit, so the session is
			// expected to count as dormant and its duration to drop to zero.
			live.DormantTimeInHours = 1;
			Assert.True(live.IsDormant);
			Assert.False(live.IsLiveAndNotDormant);
			Assert.Equal(TimeSpan.Zero, live.Duration(now));
		}

		[Fact]
		public void LiveFieldsUpdateAndOnlyEndUpdateRaisesUpdated()
		{
			FileMetadata metadata = Session(NowUtc, TimeSpan.Zero);
			int updatedCount = 0;
			metadata.Updated += (sender, e) => updatedCount++;
			FileMetadataLive live = new FileMetadataLive();
			live.EndTimeTicks = 5;
			live.EndTimeUtcTicks = NowUtc.AddMinutes(10).Ticks;
			live.FileSize = 4096;
			live.LiveOrDormant = true;
			live.NextFileId = Guid.NewGuid();

			// Between BeginUpdate and EndUpdate, UpdateLiveFields is expected to hold back
			// Updated. EndUpdate then raises it exactly once, and each live field set above is
			// expected to be copied.
			metadata.BeginUpdate();
			metadata.UpdateLiveFields(live);
			Assert.Equal(0, updatedCount);
			metadata.EndUpdate();

			Assert.Equal(1, updatedCount);
			Assert.Equal(5, metadata.EndTimeTicks);
			Assert.Equal(live.EndTimeUtcTicks, metadata.EndTimeUtcTicks);
			Assert.Equal(4096, metadata.FileSize);
			Assert.True(metadata.LiveOrDormant);
			Assert.Equal(live.NextFileId, metadata.NextFileId);
		}

		[Fact]
		public void ResolutionsCompareByWidthThenHeightThenDepth()
		{
			Func<int, int, int, FileMetadata.Resolution> resolution =
				(w, h, d) => new FileMetadata.Resolution { Width = w, Height = h, Depth = d };

			// Width decides first: 1920 beats 1280 even though its height and depth are smaller.
			// With equal widths, 1080 loses to 1200 whatever the depth. Only equal width and
			// height let depth decide, here 32 over 24.
			Assert.True(resolution(1920, 100, 8).CompareTo(resolution(1280, 2000, 32)) > 0);
			Assert.True(resolution(1920, 1080, 32).CompareTo(resolution(1920, 1200, 8)) < 0);
			Assert.True(resolution(1920, 1080, 32).CompareTo(resolution(1920, 1080, 24)) > 0);
			Assert.Equal(0, resolution(1920, 1080, 32).CompareTo(resolution(1920, 1080, 32)));
		}

		[Fact]
		public void TicksOutsideDateTimesRangeAreClamped()
		{
			// Tick -1 lies below DateTime.MinValue's 0 ticks and long.MaxValue lies above
			// DateTime.MaxValue's ticks, so both clamp instead of throwing. An in-range value
			// keeps its value and the Utc kind passed in.
			Assert.Equal(DateTime.MinValue, FileMetadata.GetDateTimeFromTicksSafe(-1, DateTimeKind.Utc));
			Assert.Equal(DateTime.MaxValue, FileMetadata.GetDateTimeFromTicksSafe(long.MaxValue, DateTimeKind.Utc));
			DateTime inRange = FileMetadata.GetDateTimeFromTicksSafe(NowUtc.Ticks, DateTimeKind.Utc);
			Assert.Equal(NowUtc, inRange);
			Assert.Equal(DateTimeKind.Utc, inRange.Kind);
		}

		private class Translator : BrokerException.IBrokerExceptionMessageTranslator
		{
			public string GetLocalizedMessage(BrokerException e)
			{
				return "translated " + e.Error;
			}
		}

		[Fact]
		public void BrokerExceptionKeepsItsErrorAcrossSerializationAndTranslatesItsMessage()
		{
			// The translator is static, so it is cleared first in case another fact left one set.
			// With no translator, Message is expected to be empty.
			BrokerException.SetMessageTranslator(null);
			BrokerException received = RoundTrip(new BrokerException(BrokerException.ErrorType.NameConflict));
			Assert.Equal(BrokerException.ErrorType.NameConflict, received.Error);
			Assert.Equal(string.Empty, received.Message);

			// received was deserialized before this translator was set, yet its Message is
			// expected to change. So the message is looked up when it is read, not fixed when the
			// exception is built or serialized.
			BrokerException.SetMessageTranslator(new Translator());
			try
			{
				Assert.Equal("translated NameConflict", received.Message);
			}
			finally
			{
				// Reset in finally so that a failed assertion does not leave this translator in
				// place for other facts.
				BrokerException.SetMessageTranslator(null);
			}
		}

		[Fact]
		public void PolicyTypeNamesParseExactly()
		{
			Assert.Equal(PlayerUserPolicyType.UserAccount, PlayerUserPolicyTypeHelper.ParserPlayerUserPolicyType("UserAccount"));
			Assert.Equal(PlayerUserPolicyType.GroupAccount, PlayerUserPolicyTypeHelper.ParserPlayerUserPolicyType("GroupAccount"));
			Assert.Equal(PlayerUserPolicyType.Server, PlayerUserPolicyTypeHelper.ParserPlayerUserPolicyType("Server"));
			Assert.Equal(PlayerUserPolicyType.Application, PlayerUserPolicyTypeHelper.ParserPlayerUserPolicyType("Application"));
			Assert.Equal(PlayerUserPolicyType.DeliveryGroup, PlayerUserPolicyTypeHelper.ParserPlayerUserPolicyType("DeliveryGroup"));
			// Names match case-sensitively: lower-case "server" and null both give Unknown rather
			// than an exception.
			Assert.Equal(PlayerUserPolicyType.Unknown, PlayerUserPolicyTypeHelper.ParserPlayerUserPolicyType("server"));
			Assert.Equal(PlayerUserPolicyType.Unknown, PlayerUserPolicyTypeHelper.ParserPlayerUserPolicyType(null));
		}

		[Fact]
		public void ContractsCrossASerializationBoundaryIntact()
		{
			NormalSearchQueryParametersWithAbsoluteTime search = new NormalSearchQueryParametersWithAbsoluteTime();
			// A one-day absolute window with Monday and Friday, the full time-of-day mask for
			// mornings and 0x0F for afternoons. Each part is expected back unchanged after the
			// round trip.
			search.ActiveTime = new AbsoluteTimeQueryCondition(NowUtc.AddDays(-1), NowUtc,
				TimeQueryCondition.DayOfWeek.Monday | TimeQueryCondition.DayOfWeek.Friday, TimeQueryCondition.FullTimeOfDayMask, 0x0F);
			search.UserAccountName = "alice";
			search.FileID = Guid.NewGuid();
			search.MaxResults = 20;

			NormalSearchQueryParametersWithAbsoluteTime searchReceived = RoundTrip(search);
			Assert.Equal(NowUtc.AddDays(-1).Ticks, searchReceived.ActiveTime.AfterServerTimeTicks);
			Assert.Equal(NowUtc.Ticks, searchReceived.ActiveTime.BeforeServerTimeTicks);
			Assert.Equal((TimeQueryCondition.DayOfWeek)0x11, searchReceived.ActiveTime.DayOfWeekMask);
			Assert.Equal(TimeQueryCondition.FullTimeOfDayMask, searchReceived.ActiveTime.MorningMask);
			Assert.Equal(0x0F, searchReceived.ActiveTime.AfternoonMask);
			Assert.Equal("alice", searchReceived.UserAccountName);
			Assert.Equal(search.FileID, searchReceived.FileID);
			Assert.Equal(20, searchReceived.MaxResults);

			RolloverFilesSearchQueryParameters rollover = new RolloverFilesSearchQueryParameters();
			rollover.ActiveTime = new RelativeTimeQueryCondition(TimeSpan.FromHours(6), TimeQueryCondition.DayOfWeek.All, 1, 2);
			rollover.RolloverFileListStr = "a;b";
			RolloverFilesSearchQueryParameters rolloverReceived = RoundTrip(rollover);
			// The relative condition is read back through ActiveTime and cast, so the round trip
			// must keep its concrete type, with the six hours held as ticks.
			Assert.Equal(TimeSpan.FromHours(6).Ticks, ((RelativeTimeQueryCondition)rolloverReceived.ActiveTime).BeforeNowTicks);
			Assert.Equal("a;b", rolloverReceived.RolloverFileListStr);

			FileMetadata metadata = Session(NowUtc, TimeSpan.FromMinutes(1));
			// An Updated handler is attached before serializing, so the round trip is checked with
			// a subscriber in place.
			metadata.Updated += (sender, e) => { };
			metadata.ClientResolution.Width = 1024;
			Assert.Equal(1024, RoundTrip(metadata).ClientResolution.Width);

			RecordRulePara rule = new RecordRulePara { ruleName = "r1", record = true, eventOnly = true };
			RecordRulePara ruleReceived = RoundTrip(rule);
			Assert.Equal("r1", ruleReceived.ruleName);
			// notify was never set, so it is expected back as false.
			Assert.True(ruleReceived.record && ruleReceived.eventOnly && !ruleReceived.notify);

			RecordPolicyQueryResult result = RoundTrip(new RecordPolicyQueryResult { ShouldRecord = true, RecordReason = "rule r1", ValidResult = true });
			Assert.True(result.ShouldRecord && result.ValidResult);
			Assert.Equal("rule r1", result.RecordReason);
		}
	}
}
