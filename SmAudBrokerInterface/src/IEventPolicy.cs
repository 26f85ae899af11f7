/*
 * Declares the session event policy query struct, whose fields match the alert and record query
 * structs, and the interface that evaluates it singly or in batches.
 */
using System;

namespace SmAudBrokerInterface
{
    [Serializable]
    public struct EventPolicyQuery
    {
        [System.Runtime.Serialization.OptionalField] public string ClientIPIDs;
        public string ApplicationIDs;
        public string ServerID;
        public string UserSID;
        public string UserGroupSIDs;
        public string PreferredCultureName;
    }

    public interface IEventPolicy
    {
        #region "Session Event"
        void RunEventPolicyQuery(EventPolicyQuery query, out EventPolicyQueryResult result);
        void RunEventPolicyQueries(EventPolicyQuery[] queries, out EventPolicyQueryResult[] results);
        #endregion
    }
}
