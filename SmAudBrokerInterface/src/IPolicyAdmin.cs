/*
 * Declares the policy document model, rule metadata and result structs, and the main policy
 * administration interface. Policy documents are typed by PolicyType and are addressed by Guid.
 * Rules inside a document are added, updated and deleted by name. Load and save calls pass a
 * modified-time tick value back and forth so that concurrent edits can be detected. A family of
 * overloads enables, disables or tests recording and events for a user, machine and application.
 * Those overloads can also be narrowed by delivery group and IP range.
 */
using System;
using System.Collections;

namespace SmAudBrokerInterface
{
    /// <summary>
    /// Unknown is 0, so a default PolicyType value is Unknown.
    /// </summary>
    public enum PolicyType:short
    {
        Unknown,
        Record,
        Playback,
        SessionEvent,
        Alert
    }

    [Serializable]
    public struct PolicyDocumentInfo
    {
        public Guid ID;
        public string Name;
        public string Description;
        /// <summary>
        /// UTC ticks, matching the tick values used in the load and save calls below.
        /// </summary>
        public Int64 CreatedTimeUtcTicks;
        public string CreatedUser;
        public Int64 ModifiedTimeUtcTicks;
        public string ModifiedUser;
        public bool ReadOnly;
        public bool SystemDefined;
        /// <summary>
        /// These version fields pair with the fileFormatMajorVersion and fileFormatMinorVersion
        /// arguments of LoadPolicyDocument and SavePolicyDocument.
        /// </summary>
        public Int32 PolicyFileFormatMajorVersion;
        public Int32 PolicyFileFormatMinorVersion;
        public PolicyType policyType;
        public bool isActive;
    }

    [Serializable]
    public struct RecordPolicyQuery
    {
        [System.Runtime.Serialization.OptionalField] public string ClientIPIDs;
        public string ApplicationIDs;
        public string ServerID;
        public string UserSID;
        public string UserGroupSIDs;
        public string PreferredCultureName;
    }

    [Serializable]
    public struct PolicyRuleMetaData
    {
        public string ClientIPRange;
        public string ApplicationName;
        public string ServerName;
        public string DeliveryGroupName;
        public string UserSID;
        /// <summary>
        /// A stream written without this field deserializes with EnableNotification false.
        /// </summary>
        [System.Runtime.Serialization.OptionalField] public bool EnableNotification;
    }

    [Serializable]
    public struct PolicyRuleOperationResult
    {
        public int ErrorCode;
        /// <summary>
        /// Message may be absent in older streams, which leaves it null; ErrorCode is always
        /// present.
        /// </summary>
        [System.Runtime.Serialization.OptionalField] public string Message;
    }

    public interface IPolicyAdmin
    {
        // Policy Rule Properties
        bool AddRecordRule(Guid policyDocumentId, RecordRulePara recordRule);
        /// <summary>
        /// The rule to update is found by existingRuleName. The new values come from recordRule, so
        /// the rule's name can change in the same call.
        /// </summary>
        bool UpdateRecordRule(Guid policyDocumentId, RecordRulePara recordRule, string existingRuleName);

        bool AddEventRule(Guid policyDocumentId, EventRulePara eventRule);
        bool UpdateEventRule(Guid policyDocumentId, EventRulePara eventRule, string existingRuleName);
        
        bool AddAlertRule(Guid policyDocumentId, AlertRulePara alertRule);
        bool UpdateAlertRule(Guid policyDocumentId, AlertRulePara alertRule, string existingRuleName);

        //Common Rule Operations
        ArrayList GetRecordRules(Guid policyDocumentId);
        ArrayList GetEventRules(Guid policyDocumentId);
        ArrayList GetAlertRules(Guid policyDocumentId);

        /// <summary>
        /// Rules are addressed by name within a document, not by a Guid.
        /// </summary>
        bool DeletePolicyRules(Guid policyDocumentId, string ruleName);

        ArrayList GetResouceInfo(string ddcName, string resourceName, string filterName); 

        //Policy Load and Save (per consoleConfigurationFileSchema.xsd)
        void LoadPolicyConsoleConfigurationFile(PolicyType policyType, out Int64 configFileModifiedTimeUtcTicks, out Int32 configFileFormatMajorVersion, out Int32 configFileFormatMinorVersion, out Byte[] configFile);
        /// <summary>
        /// When lastConfigFileModifiedTimeUtcTicks no longer matches the stored file,
        /// forceSaveOnConflict selects whether to save anyway. Callers should keep
        /// newConfigFileModifiedTimeUtcTicks for their next save.
        /// </summary>
        void SavePolicyConsoleConfigurationFile(PolicyType policyType, Int64 lastConfigFileModifiedTimeUtcTicks, Int32 configFileFormatMajorVersion, Int32 configFileFormatMinorVersion, Byte[] configFile, Boolean forceSaveOnConflict, out Int64 newConfigFileModifiedTimeUtcTicks);
        
        //Policy CRUD Operations
        ArrayList EnumPolicyDocuments(PolicyType policyType);
        void GetPolicyDocument(Guid policyDocumentId, out PolicyDocumentInfo policyDocumentInfo);
        void NewPolicyDocument(PolicyType policyType, String name, String description, out PolicyDocumentInfo newPolicyDocumentInfo);

        #region RBACPOWERSHELL-BEGIN Member ID:3
        /// <summary>
        /// This function is modified for exposing openApi of working with records rule management.
        /// NewPolicyDocument: Create new policy document with policy type;
        /// </summary>
        void NewPolicyDocumentFromRestAPI(PolicyType policyType, String name, String description, out PolicyDocumentInfo newPolicyDocumentInfo);
        #endregion RBACPOWERSHELL-END
        
        void LoadPolicyDocument(Guid policyDocumentId, out PolicyType policyType, out Int64 modifiedTimeUtcTicks, out Int32 fileFormatMajorVersion, out Int32 fileFormatMinorVersion, out Byte[] policyFile);
        /// <summary>
        /// Uses the same round trip as the config file: pass the ticks from LoadPolicyDocument, and
        /// use newModifiedTimeUtcTicks for the next save.
        /// </summary>
        void SavePolicyDocument(Guid policyDocumentId, Int64 lastModifiedTimeUtcTicks, Int32 fileFormatMajorVersion, Int32 fileFormatMinorVersion, Byte[] policyFile, Boolean forceSaveOnConflict, out Int64 newModifiedTimeUtcTicks);
        void CopyPolicyDocument(Guid policyDocumentId, String newName, out PolicyDocumentInfo newPolicyDocumentInfo);
        void RenamePolicyDocument(Guid policyDocumentId, String newName);
        void SetPolicyDocumentDescription(Guid policyDocumentId, String description);
        void SetPolicyDocumentReadOnly(Guid policyDocumentId, bool readOnly);
        void DeletePolicyDocument(Guid policyDocumentId);

        // Misc
        Guid GetActivePolicyDocument(PolicyType policyType);
        // Active policy query
        string UniqueNameToAdministratorNameOnDDC(string ddcName, string appUniqueName);
        string GetVersion();
        string GetAssemblyVersion();
        bool IsUserAuthenticated();

        /// <summary>
        /// The three-argument forms match on user, machine and application. The five-argument forms
        /// add delivery group and IP range.
        /// </summary>
        bool IsRecordingEnabled(String userId, String machineName, String applicationName);
        bool IsEventsEnabled(String userId, String machineName, String applicationName);

        bool IsRecordingEnabled(String userId, String machineName, String applicationName, String deliveryGroupName, string ipRange);
        bool IsEventsEnabled(String userId, String machineName, String applicationName, String deliveryGroupName, string ipRange);
        /// <summary>
        /// Struct-based form: inputs arrive in PolicyRuleMetaData, and the outcome comes back as an
        /// ErrorCode with an optional Message instead of a return value.
        /// </summary>
        void IsRecordingEnabled(PolicyRuleMetaData ruleMetaData, out PolicyRuleOperationResult operationResult);
        void IsEventsEnabled(PolicyRuleMetaData ruleMetaData, out PolicyRuleOperationResult operationResult);

        int EnableEvents(String userId, String machineName, String applicationName);
        int EnableRecording(String userId, String machineName, String applicationName, bool enableNotification);
        /// <summary>
        /// The eventOnly overloads add one flag to the enableNotification forms.
        /// </summary>
        int EnableRecording(String userId, String machineName, String applicationName, bool enableNotification, bool eventOnly);

        int EnableRecording(String userId, String machineName, String applicationName, String deliveryGroupName, string ipRange, bool enableNotification);
        int EnableRecording(String userId, String machineName, String applicationName, String deliveryGroupName, string ipRange, bool enableNotification, bool eventOnly);
        int EnableEvents(String userId, String machineName, String applicationName, String deliveryGroupName, string ipRange);
        void EnableRecording(PolicyRuleMetaData ruleMetaData, out PolicyRuleOperationResult operationResult);
        void EnableEvents(PolicyRuleMetaData ruleMetaData, out PolicyRuleOperationResult operationResult);

        int DisableRecording(String userId, String machineName, String applicationName);
        int DisableEvents(String userId, String machineName, String applicationName);

        int DisableRecording(String userId, String machineName, String applicationName, String deliveryGroupName, string ipRange);
        int DisableEvents(String userId, String machineName, String applicationName, String deliveryGroupName, string ipRange);
        void DisableRecording(PolicyRuleMetaData ruleMetaData, out PolicyRuleOperationResult operationResult);
        void DisableEvents(PolicyRuleMetaData ruleMetaData, out PolicyRuleOperationResult operationResult);

        int UpgradePolicy();
        /// <summary>
        /// IRecordPolicy and IFileSearch declare the same ready-state calls with the same
        /// signatures.
        /// </summary>
        Int32 GetPolicyQueryReadyState(Guid fileId);
        Int32 SetPolicyQueryReadyState(Guid fileId, Int32 policyQueryReadyState);

        String GetActivePolicyName();
        void SetActivePolicyDocument(PolicyType policyType, Guid policyDocumentId);

        // For Web Admin
        // Policy Test
        void RunRecordPolicyDocumentTestQuery(Guid policyDocumentId, RecordPolicyQuery query, out RecordPolicyQueryResult result);
        void RunEventPolicyDocumentTestQuery(Guid policyDocumentId, EventPolicyQuery query, out EventPolicyQueryResult result);
        #region RBACPOWERSHELL-BEGIN Modify Member ID:8
        /// <summary>
        /// Batch forms return one out array of results for the query array.
        /// </summary>
        void RunRecordPolicyDocumentTestQueries(Guid policyDocumentId, RecordPolicyQuery[] queries, out RecordPolicyQueryResult[] results);
        void RunEventPolicyDocumentTestQueries(Guid policyDocumentId, EventPolicyQuery[] queries, out EventPolicyQueryResult[] results);
        #endregion RBACPOWERSHELL-END
        /// <summary>
        /// The bool return reports success; result is only meaningful when it is true.
        /// </summary>
        bool GetEmailAlertNotificationSetting(out EmailAlertNotificationSetting result);
        void SaveEmailAlertNotificationSetting(EmailAlertNotificationSetting emailSetting);
        bool LoadServerProperties(out serverConfig cfg);
        bool WriteServerProperties(serverConfig cfg, out string errorInfo);
        // Gather Analytics Data
        bool GetServerAnalyticsCollection(out ServerAnalyticsDataCollection result);
        /// <summary>
        /// Fills the CapabilityNegotiationData struct declared alongside the alert policy types.
        /// </summary>
        bool GetCapabilityNegotiationData(out CapabilityNegotiationData result);

    }
}
