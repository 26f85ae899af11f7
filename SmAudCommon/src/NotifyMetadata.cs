/*
 * Notification metadata: a type string with local and UTC time ticks.
 */
using System;

namespace SmAudCommon
{
	[Serializable]
    public class NotifyMetadata : Metadata
	{
        public string  NotifyType;
        public long   NotifyTimeTicks;
        public long   NotifyTimeUtcTicks;
	}
}
