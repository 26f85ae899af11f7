/*
 * Declares the serializable value types the broker interfaces exchange for alert policy queries,
 * email alert notification settings, capability negotiation and analytics counters. It also
 * declares the interface that evaluates alert policy queries, either one at a time or as an array.
 * There is no behavior here, only data shapes and method signatures.
 */
using System;

namespace SmAudBrokerInterface
{
    [Serializable]
    public struct AlertPolicyQuery
    {
        /// <summary>
        /// OptionalField lets serialization formatters that honor it read a stream without this
        /// field, leaving it null instead of failing.
        /// </summary>
        [System.Runtime.Serialization.OptionalField] public string ClientIPIDs;
        public string ApplicationIDs;
        public string ServerID;
        public string UserSID;
        public string UserGroupSIDs;
        public string PreferredCultureName;
    }

    [Serializable]
    public struct EmailAlertNotificationSetting
    {
        /// <summary>
        /// An int, not a bool, like EnableSSL below.
        /// </summary>
        public int EnableEmailAlertNotification;
        public string Title;
        public string Body;
        public string EmailHost;
        public int Port;
        public int EnableSSL;
        public string EmailSender;
        public string EmailSenderUserName;
        public string EmailSenderPassword;
    }

    [Serializable]
    public struct CapabilityNegotiationData
    {
        public string ServerOsVersion;
        public string ServerSoftwareVersion;
        public string ServerName;
        public int StorageDeploymentType;
        public int CloudServerDelegator;
        public int DBType;
    }

    [Serializable]
    public struct ServerAnalyticsDataCollection
    {
        public int SRAgentNumber;
        public int AppSessionNumber;
        public int DesktopSessionNumber;
        public int DynamicSessionNumber;
        public int EventNumber;
        public int EmailAlertNumber;
        public int SessionWithEventNumber;
        public int PlayerRestApiCalledNum;
        public int PolicyRestApiCalledNum;
        public int PropertyRestApiCalledNum;
        public int LoadBalanceStatus;
        public int AdminLoggingStatus;
        public int RBACStatus;
        /// <summary>
        /// These two are long, unlike the int counters above, so sizes can go past Int32.MaxValue.
        /// </summary>
        public long MaxFilesize;
        public long TotalFileSize;
    }

    public interface IAlertPolicy
    {
        #region "AlertPolicy"
        void RunAlertPolicyQuery(AlertPolicyQuery query, out AlertPolicyQueryResult result);
        /// <summary>
        /// The batch form returns its results as a new out array, not by filling one the caller
        /// passes in.
        /// </summary>
        void RunAlertPolicyQueries(AlertPolicyQuery[] queries, out AlertPolicyQueryResult[] results);
        #endregion
    }

}
