/*
 * Serializable data holders for alert and event policy rules, with no behaviour of their own.
 * AlertRulePara holds one alert rule: its session filters (client IPs, users or groups, published
 * resources, delivery groups or machines, controller) as strings, plus one string setting per
 * trigger kind. EventPolicyQueryResult carries per-category event flags and monitor lists.
 * EventPolicyConstants supplies the string keys that name those settings. Because the two classes
 * are marked Serializable, renaming or retyping a field changes their serialized form.
 */
using System;

namespace SmAudBrokerInterface
{
    /// <summary>
    /// The trigger fields are named after the ...TriggerList arrays of AlertPolicyQueryResult, but
    /// each holds a single string here, not an array.
    /// </summary>
    [global::System.Serializable]
    public sealed class AlertRulePara
    {
        public bool sessionStartAlert;
        public bool sessionEventResponse;
        public string ruleName;
        public string description;

        /// <summary>
        /// The filter strings start as null, unlike the same fields in RecordRulePara and
        /// EventRulePara, which start as string.Empty, so readers must handle both null and empty.
        /// </summary>
        public string clientIPs;
        public string usersOrGroups;
        public string publishedResources;
        public string deliveryGroupsOrMachines;
        public bool cloudDDC = false;
        public string deliveryControllerAddress;
        /// <summary>
        /// Until a caller sets it, this holds a prompt sentence rather than addresses, so a value
        /// equal to the default means no recipients were entered.
        /// </summary>
        public string emailRecipients = "Type the email addresses who will receive alerts according to this rule. Separate the addresses with a semicolon (;).";
        public int screenRecordTimeInMinutes = -1;
        public int PreRecordingTimeInSeconds = -1;
        /// <summary>
        /// Every trigger setting, from AppStartTrigger through PerfDataTrigger, starts as the
        /// literal "Default"; a setting the caller never assigns still reads "Default", not null.
        /// </summary>
        public string AppStartTrigger = "Default";
        public string AppEndTrigger = "Default";
        public string FileCreateTrigger = "Default";
        public string FileDeleteTrigger = "Default";
        public string FileMoveTrigger = "Default";
        public string FileRenameTrigger = "Default";
        public string TopMostTrigger = "Default";
        public string WebAcessTrigger = "Default";
        public string CDMUSBDriveTrigger = "Default";
        public string GenericUSBDriveTrigger = "Default";
        public string IdleTrigger = "Default";
        public string FileTransferTrigger = "Default";
        public string RegistryCreateTrigger = "Default";
        public string RegistryDeleteTrigger = "Default";
        public string RegistrySetValueTrigger = "Default";
        public string RegistryDeleteValueTrigger = "Default";
        public string RegistryRenameTrigger = "Default";
        public string UserAccountModificationTrigger = "Default";
        public string UnexpectedAppExitTrigger = "Default";
        public string AppNotRespondingTrigger = "Default";
        public string NewAppInstalledTrigger = "Default";
        public string AppUninstalledTrigger = "Default";
        public string RDPConnectionTrigger = "Default";
        public string ClipboardTrigger = "Default";
        public string PopupWindowsTrigger = "Default";
        public string PerfDataTrigger = "Default";
    }

    [global::System.Serializable]
    public class EventPolicyQueryResult
    {
        public bool EnableCDMUSBDriveEvents;
        public bool EnableGenericUSBDriveEvents;
        /// <summary>
        /// Declared as int, unlike the bool flags around it, so it can carry more than an on/off
        /// state.
        /// </summary>
        public int EnableAppLaunchEvents;
        public bool EnableFileOperationEvents;
        public bool EnableWebAccessEvents;
        public bool EnableTopMostEvents;
        public bool EnableClipboardEvents;
        public bool EnableSessionEvents;
        public bool ValidResult;
        public string[] AppMonitorList;
        public string[] FileOperationMonitorList;
        public string RecordReason;
        /// <summary>
        /// The registry flag and its monitor list pair the same way as the file-operation flag and
        /// FileOperationMonitorList above.
        /// </summary>
        public bool EnableRegistryOperationEvents;
        public string[] RegistryOperationMonitorList;
        public bool EnableAppFaultEvents;
        public bool EnableAccountChangeEvents;
        public bool EnableRDPConnectionEvents;
        public bool EnableAppChangeEvents;
        public bool EnablePerfDataEvents;
        public bool EnablePopupWindowEvents;
    }

    /// <summary>
    /// The first six keys have no prefix and repeat, string for string, the filter keys of
    /// RecordPolicyConstants and AlertPolicyConstants; the rest carry an "Events." prefix.
    /// </summary>
    public class EventPolicyConstants
    {
        public const string ClientIPIDs = "ClientIPIDs";
        public const string ApplicationIDs = "ApplicationIDs";
        public const string ServerID = "ServerID";
        public const string UserSID = "UserSID";
        public const string UserGroupSIDs = "UserGroupSIDs";
        public const string RuleEnabled = "RuleEnabled";
        /// <summary>
        /// Most result fields in EventPolicyQueryResult have a key here with the same name after
        /// the prefix; RecordReason pairs with Reason, while EnableSessionEvents and ValidResult
        /// have no key.
        /// </summary>
        public const string EnableCDMUSBDriveEvents = "Events.EnableCDMUSBDriveEvents";
        public const string EnableGenericUSBDriveEvents = "Events.EnableGenericUSBDriveEvents";
        public const string EnableAppLaunchEvents = "Events.EnableAppLaunchEvents";
        public const string EnableFileOperationEvents = "Events.EnableFileOperationEvents";
        public const string AppMonitorList = "Events.AppMonitorList";
        public const string FileOperationMonitorList = "Events.FileOperationMonitorList";
        public const string EnableWebAccessEvents = "Events.EnableWebAccessEvents";
        public const string EnableTopMostEvents = "Events.EnableTopMostEvents";
        public const string EnableClipboardEvents = "Events.EnableClipboardEvents";
        public const string Reason = "Events.Reason";
        public const string EnableRegistryOperationEvents = "Events.EnableRegistryOperationEvents";
        public const string RegistryOperationMonitorList = "Events.RegistryOperationMonitorList";
        public const string EnableAppFaultEvents = "Events.EnableAppFaultEvents";
        public const string EnableAccountChangeEvents = "Events.EnableAccountChangeEvents";
        public const string EnableAppChangeEvents = "Events.EnableAppChangeEvents";
        public const string EnableRDPConnectionEvents = "Events.EnableRDPConnectionEvents";
        public const string EnablePerfDataEvents = "Events.EnablePerfDataEvents";
        public const string EnablePopupWindowEvents = "Events.EnablePopupWindowEvents";
    }
}
