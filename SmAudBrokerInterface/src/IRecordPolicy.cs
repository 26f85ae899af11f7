/*
 * Declares the record policy interface: recording queries singly or in batches, agent polling,
 * server configuration retrieval, ready-state access and the localized notification message.
 */
using System;

namespace SmAudBrokerInterface
{
    public interface IRecordPolicy
    {
        void RunRecordPolicyQuery(RecordPolicyQuery query, out RecordPolicyQueryResult result);
        void RunRecordPolicyQueries(RecordPolicyQuery[] queries, out RecordPolicyQueryResult[] results);

        /// <summary>
        /// One poll sends the agent's host name and active session count. It returns the
        /// live-playback file Guids plus the rollover size and time limits.
        /// </summary>
        void PollAgentActive(string agentHostName, int activeSessionCount,
                             out Guid[] livePlaybackRecordedSessionFileIds, out Int32 rolloverFileSizeInMB,
                             out Int32 rolloverTimeInHours);

        void GetServerConfigurations(out String strKeyValuePairs);

        Int32 GetPolicyQueryReadyState(Guid fileId);
        Int32 SetPolicyQueryReadyState(Guid fileId, Int32 policyQueryReadyState);

        void GetNotificationMessage(String preferredCultureName, out String notificationMessage);
    }
}
