// Example of a caller of SmAudBrokerInterface: it reads the durations and dormancy of a finished
// and of a live session's FileMetadata, and sends a BrokerException across a serialization
// boundary with a message translator in place.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using SmAudBrokerInterface;

namespace BrokerExample
{
	class Program
	{
		class EnglishMessages : BrokerException.IBrokerExceptionMessageTranslator
		{
			public string GetLocalizedMessage(BrokerException e)
			{
				return "The broker reports: " + e.Error;
			}
		}

		static void Main(string[] args)
		{
			DateTime nowUtc = DateTime.UtcNow;

			FileMetadata finished = new FileMetadata();
			finished.StartTimeUtcTicks = nowUtc.AddDays(-1).Ticks;
			finished.EndTimeUtcTicks = nowUtc.AddDays(-1).Add(new TimeSpan(0, 1, 30, 15, 500)).Ticks;
			Show("Finished session", finished, nowUtc);

			FileMetadata live = new FileMetadata();
			live.LiveOrDormant = true;
			live.DormantTimeInHours = 24;
			live.StartTimeUtcTicks = nowUtc.AddHours(-2).Ticks;
			Show("Live session", live, nowUtc);

			BrokerException.SetMessageTranslator(new EnglishMessages());
			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, new BrokerException(BrokerException.ErrorType.FileNotComplete));
			stream.Position = 0;
			BrokerException received = (BrokerException)formatter.Deserialize(stream);
			Console.WriteLine("BrokerException received: Error {0}, Message \"{1}\"", received.Error, received.Message);
		}

		static void Show(string title, FileMetadata metadata, DateTime nowUtc)
		{
			Console.WriteLine("{0}: duration {1}, to seconds {2}, dormant {3}, live and not dormant {4}",
				title, metadata.Duration(nowUtc), metadata.DurationToSeconds(nowUtc),
				metadata.IsDormant, metadata.IsLiveAndNotDormant);
		}
	}
}
