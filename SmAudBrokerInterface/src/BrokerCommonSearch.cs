using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Principal;

namespace SmAudBrokerInterface
{
    #region Query condition

    /// <summary>
    /// Base of every recording search request, carried between caller and broker by binary
    /// serialization, so fields are public and renaming one changes what is sent.
    /// </summary>
    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public abstract class SearchQueryParameters
    {
        protected SearchQueryParameters() {}

        /// <summary>
        /// Defaults to 500; it is a plain field, so a caller can set zero or a negative value and
        /// this class does not check it.
        /// </summary>
        public int MaxResults = 500;
        public bool IncludeArchivedFiles;
        /// <summary>
        /// Null unless the caller sets it; a derived type may hide this field with a narrower
        /// condition type, which then serializes as a separate member.
        /// </summary>
        public TimeQueryCondition ActiveTime;
    }

    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public class FullTextSearchQueryParameters : SearchQueryParameters
    {
        public FullTextSearchQueryParameters() { }

        public string FullTextSearchString;
    }

    /// <summary>
    /// Sealed leaf of the full-text search family; it adds only a private flag to what its base
    /// sends.
    /// </summary>
    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public sealed class ExtFullTextSearchQueryParameters : FullTextSearchQueryParameters
    {
        public ExtFullTextSearchQueryParameters() {  }

        /// <summary>
        /// Private, yet still serialized as part of the object state, so it reaches the receiver as
        /// true unless set by reflection.
        /// </summary>
        private bool AppendSearch = true;
   }

    /// <summary>
    /// Derives from NormalSearchQueryParameters, so every normal filter is carried along with the
    /// rollover list.
    /// </summary>
    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public sealed class RolloverFilesSearchQueryParameters : NormalSearchQueryParameters
    {
        public RolloverFilesSearchQueryParameters() { }

       /// <summary>
       /// Held as one string; its separator format is not defined here.
       /// </summary>
       public string RolloverFileListStr;
    }

    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public class NormalSearchQueryParameters : SearchQueryParameters
    {
        public string SessionName;
        public string AAName;
        public string UserAccountName;
        public string GroupAccountName;
        public string ClientName;
        public string ClientAddress;
        public string ServerName;
        public string DeliveryGroupName;
        public string ServerZoneName;
        public string ServerFarmName;
        public string ApplicationName;
        /// <summary>
        /// Both duration bounds default to zero; what zero means as a bound is decided by the side
        /// that runs the query.
        /// </summary>
        public Int32 DurationMin = 0;
        public Int32 DurationMax = 0;
        public string EventText;
        public string EventTypeName;
        /// <summary>
        /// Guid.Empty is the default when no single file is asked for.
        /// </summary>
        public Guid FileID = Guid.Empty;
    };
    /// <summary>
    /// Repeats the normal search fields but derives straight from SearchQueryParameters, so it is
    /// not a NormalSearchQueryParameters and code that tests for that type will not match it.
    /// </summary>
    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public sealed class NormalSearchQueryParametersWithAbsoluteTime : SearchQueryParameters
    {
        // these types are client-side compatible:
        public AbsoluteTimeQueryCondition ActiveTime;
        /// <summary>
        /// This and the fields below mirror NormalSearchQueryParameters by name; a field added
        /// there must be added here too for the two to stay alike.
        /// </summary>
        public string SessionName;
        public string AAName;
        public string UserAccountName;
        public string GroupAccountName;
        public string ClientName;
        public string ClientAddress;
        public string ServerName;
        public string DeliveryGroupName;
        public string ServerZoneName;
        public string ServerFarmName;
        public string ApplicationName;
        public Int32 DurationMin = 0;
        public Int32 DurationMax = 0;
        public string EventText;
        public string EventTypeName;
        public Guid FileID = Guid.Empty;
    }

    #endregion
    /// <summary>
    /// Serialized description of one recorded session file, with helpers that derive duration and
    /// dormancy from its UTC tick fields.
    /// </summary>
    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public sealed class FileMetadata
    {
        /// <summary>
        /// Serializable in its own right because it travels inside FileMetadata.
        /// </summary>
        [global::System.Serializable]
        public class Resolution
        {
            public Int32 Width = 0, Height = 0, Depth = 0;
            /// <summary>
            /// Orders by width, then height, then depth. For example 1920x1080x32 sorts after
            /// 1920x1080x24. Passing null throws, since other's fields are read with no check.
            /// </summary>
            public Int32 CompareTo(Resolution other)
            {
                int cmp = Width.CompareTo(other.Width);
                if (cmp == 0) {
                    cmp = Height.CompareTo(other.Height);
                    if (cmp == 0) {
                        cmp = Depth.CompareTo(other.Depth);
                    }}
                return cmp;
            }
        }

        public string SessionName;
        public string UserAccountName;
        public string AAName;
        public string ClientName;
        public string ClientAddress;
        public Int32 ClientProductId=0;
        public string ClientProductVersion;
        public string ServerName;
        public string DeliveryGroup;
        public string ZoneName;
        // these fields were added in recent times
        public string FarmName;
        public string ApplicationName;
        /// <summary>
        /// Starts as a non-null instance so CompareTo and readers of its fields work on metadata
        /// that never set a resolution.
        /// </summary>
        public Resolution ClientResolution = new Resolution();
        public Int64 StartTimeTicks;
        public Int64 StartTimeUtcTicks;
        public Int64 LoginTimeTicks;
        public Int64 LoginTimeUtcTicks;
        public Int64 EndTimeTicks;
        public Int64 EndTimeUtcTicks;
        public bool DaylightSavings;
        public string ClientEncryption;
        public Int64 FileSize = 0;

        /// <summary>
        /// Show if the recorded session is finished or ongoing
        /// true-ongoing; false-finished
        /// </summary>
        public bool LiveOrDormant=false;
        public bool Archived = false;
        public Int64 ArchiveTimeUtcTicks = 0;
        public Guid Id = Guid.Empty;
        /// <summary>
        /// PrevFileId and NextFileId chain rollover files of one session; Guid.Empty marks no
        /// neighbour.
        /// </summary>
        public Guid PrevFileId;
        public Guid NextFileId;
        public Int32 SREncType = 0;
        public Int32 SREncFps = 0;
        public Int32 SREncTimeSpan = 0;
        public Int32 SREncPicQuality = 0;
        public Int32 SREncMonitorNum = 0;
        public Int64 SREncTimeTicks = 0;
        public Int64 SREncTimeUtcTicks = 0;
        public Int64 SREncVersion = 0;
        /// <summary>
        /// Live sessions whose start is at least this many hours ago count as dormant. With the
        /// default of zero, any live session whose start is not in the future is dormant at once.
        /// </summary>
        public Int32 DormantTimeInHours = 0;
        public Int32 EventCount = 0;
        /// <summary>
        /// OptionalField lets older streams lacking this member deserialize without error; it is
        /// then left at its default value.
        /// </summary>
        [OptionalField()]
        public string SRServerName;

        /// <summary>
        /// IsEventOnly=true ,indicates this recording file is logging relevant session events based on recording policy
        /// IsEventOnly=false,indicates this recording file has both screen recording capability and session event logging capability based on recording policy
        /// </summary>
        [OptionalField()]
        public bool EventOnly = false;
        /// <summary>
        /// NonSerialized on the backing field keeps subscribers from being sent across the wire,
        /// and a copy arrives with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Updated;
        #region File Metadata persistence
        /// <summary>
        /// Copies only the fields that change while a file is still being written. Id in
        /// liveMetadata is not compared, so the caller must pass data for this same file.
        /// </summary>
        public void UpdateLiveFields(FileMetadataLive liveMetadata)
        {
            EndTimeTicks = liveMetadata.EndTimeTicks;
            EndTimeUtcTicks = liveMetadata.EndTimeUtcTicks;
            FileSize = liveMetadata.FileSize;
            LiveOrDormant = liveMetadata.LiveOrDormant;
            NextFileId = liveMetadata.NextFileId;
        }

        /// <summary>
        /// Signal start of metadata update transaction.
        /// <see cref="EndUpdate"/>
        /// </summary>
        public void BeginUpdate()
        {
        }

        /// <summary>
        /// Signal end of metadata update transaction.
        /// <see cref="BeginUpdate"/>
        /// </summary>
        public void EndUpdate()
        {
            // Updated is raised only here; a change made without calling EndUpdate never notifies
            // subscribers.
            if (null != Updated) {
                Updated(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Returns the number of seconds this session was active
        /// </summary>
        /// <returns>Duration, rounded to seconds</returns>
        public TimeSpan DurationToSecondsEstimated {                 
            // Truncates a positive duration to whole seconds, for example 1:02:03.750 becomes
            // 1:02:03. Zero and TimeSpan.MinValue pass through untouched.
            get {
                TimeSpan duration = DurationEstimated;
                if (duration > TimeSpan.Zero) {
                    duration = new TimeSpan(duration.Days, duration.Hours, duration.Minutes, duration.Seconds);
                }
                return duration;
            }

        }

        /// <summary>
        /// <see cref="DurationToSecondsEstimated"/>
        /// <see cref="Duration"/>
        /// </summary>
        /// <param name="currentTimeUtc"></param>
        /// <returns></returns>
        public TimeSpan DurationToSeconds(DateTime currentTimeUtc)
        {
            // Same truncation as DurationToSecondsEstimated, but against the given current time.
            TimeSpan duration = Duration(currentTimeUtc);
            if (duration > TimeSpan.Zero) {
                duration = new TimeSpan(duration.Days, duration.Hours, duration.Minutes, duration.Seconds);
            }
            return duration;
        }

        /// <summary>
        /// <see cref="Duration"/>
        /// Returns the number of seconds this session was active
        /// </summary>
        /// <returns>Duration</returns>
        public TimeSpan DurationEstimated {
            get {
                // DateTime.MinValue makes Duration use DateTime.UtcNow for live sessions.
                return Duration(DateTime.MinValue);
            }
        }

        /// <summary>
        /// <see cref="Duration"/>
        /// </summary>
        /// <returns>Duration</returns>
        public TimeSpan Duration(DateTime currentTimeUtc)
        {
	        // TimeSpan.MinValue is returned when there is no usable start time, or when a finished
	        // session ends before it starts; callers must check for it before they add or show the
	        // value.
	        TimeSpan retDuration = TimeSpan.MinValue;
            if (StartTimeUtcTicks > DateTime.MinValue.Ticks) {
                DateTime sessionStart = GetDateTimeFromTicksSafe(StartTimeUtcTicks, DateTimeKind.Utc);
                if (LiveOrDormant) {
                    // A live but dormant session reports zero, not the time that has passed since
                    // it started.
                    if (IsDormant) {
				        retDuration = TimeSpan.Zero;
			        } else {
                        // DateTime.MinValue here means take the clock now.
                        if (currentTimeUtc == DateTime.MinValue) {
                            currentTimeUtc = DateTime.UtcNow;
                        }
                        // Both sides are UTC, but currentTimeUtc's Kind is not checked, so a local
                        // time given by the caller skews the result.
                        retDuration = currentTimeUtc - sessionStart;
			        }
                } else if (EndTimeUtcTicks >= StartTimeUtcTicks) {
                    retDuration = GetDateTimeFromTicksSafe(EndTimeUtcTicks,DateTimeKind.Utc) - sessionStart;
                }
                // Clamps a negative result, such as a start time after currentTimeUtc, to zero.
                // The MinValue sentinel of a finished session that ends before it starts stays.
                if (retDuration < TimeSpan.Zero && retDuration != TimeSpan.MinValue) {
                    retDuration = TimeSpan.Zero;
                }
            }
	        return retDuration;
        }

        /// <summary>
        /// Tells if the session is live and not dormant
        /// </summary>
        public bool IsLiveAndNotDormant
        {
            get {
		        // True only while the session is live and dormancy has not yet been reached.
		        bool isLiveAndNotDormant = LiveOrDormant;
                if (isLiveAndNotDormant) {
                    isLiveAndNotDormant = !IsDormant;
                }
                return isLiveAndNotDormant;
            }
        }

        /// <summary>
        /// Tells if the session is live and dormant
        /// </summary>
        public bool IsDormant {
	        get {
		        bool isDormant = false;
		        if (LiveOrDormant) {
                    // Compares against DateTime.UtcNow itself and ignores any time that was passed
                    // to Duration.
                    DateTime sessionStart = GetDateTimeFromTicksSafe(StartTimeUtcTicks, DateTimeKind.Utc);
			        // For example, a start 30 hours ago with DormantTimeInHours of 24 gives
			        // dormant, because 30 is at least 24.
			        isDormant = (DateTime.UtcNow - sessionStart) >= TimeSpan.FromHours(DormantTimeInHours);
		        }
		        return isDormant;
	        }
        }

        /// <summary>
        /// Clamps ticks outside the range DateTime accepts, rather than letting the constructor
        /// throw. A clamped value takes the Kind of DateTime.MinValue or DateTime.MaxValue, not
        /// dateTimeKind.
        /// </summary>
        public static DateTime GetDateTimeFromTicksSafe(Int64 ticks, DateTimeKind dateTimeKind)
        {
            DateTime dateTime;
            if (ticks < DateTime.MinValue.Ticks) {
                dateTime = DateTime.MinValue;
            } else if (ticks > DateTime.MaxValue.Ticks) {
                dateTime = DateTime.MaxValue;
            } else {
                dateTime = new DateTime(ticks, dateTimeKind);
            }
            return dateTime;
        }
    }

    /// <summary>
    /// Intended to be used to atomically replace file attributes that are updated library in the indexing
    /// component.  In 3.x. releases this was done in the call to the persisted notification interface to
    /// index a session file.
    /// </summary>
    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public class FileMetadataLive
    {
        /// <summary>
        /// Holds the subset of FileMetadata that UpdateLiveFields copies, so the names and meanings
        /// must match those in FileMetadata.
        /// </summary>
        public Int64 EndTimeTicks;
        public Int64 EndTimeUtcTicks;
        public Int64 FileSize = 0;

        /// <summary>
        /// Show if the recorded session is finished or ongoing
        /// true-ongoing; false-finished
        /// </summary>
	    public bool LiveOrDormant=false;
        public Guid Id = Guid.Empty;
        public Guid NextFileId;

    }
    /// <summary>
    /// Used by the web service layer to relay typed exceptions to callers (not using SOAP faults since they
    /// can't be typed and don't own the SOAP service formatter to change the format of well known or default
    /// services to use another exception handling provider).
    /// </summary>
    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public class BrokerException : global::System.Runtime.Remoting.RemotingException, global::System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// This type actually transmitted
        /// </summary>
        private const string ErrorSerializationKey = "E";

        public interface IBrokerExceptionMessageTranslator
        {
            string GetLocalizedMessage(BrokerException e);
        }
        /// <summary>
        /// Shared by the whole process and not synchronized; it is set through SetMessageTranslator
        /// and read by Message.
        /// </summary>
        static BrokerException.IBrokerExceptionMessageTranslator MessageTranslator;

        public static void SetMessageTranslator(BrokerException.IBrokerExceptionMessageTranslator translator)
        {
            BrokerException.MessageTranslator = translator;
        }

        public BrokerException(ErrorType error) : base()
        {
            m_Error = error;
        }

        /// <summary>
        /// Deserialization constructor; it throws if the stream has no entry under
        /// ErrorSerializationKey.
        /// </summary>
        public BrokerException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
            m_Error = (ErrorType)info.GetValue(ErrorSerializationKey, typeof(ErrorType));
        }

        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            // The base data must be written first so the base exception's state goes around
            // together with the error type.
            base.GetObjectData(info, context);
            info.AddValue(ErrorSerializationKey, m_Error);
        }

        public ErrorType m_Error;

       public ErrorType Error {
            get {
                return m_Error;
            }
        }

       public override string Message
       {
           get {
               // With no translator set, Message is empty rather than the base exception text.
               if (MessageTranslator == null) {
                   return string.Empty;
               }
               return MessageTranslator.GetLocalizedMessage(this);
           }
       }

        /// <summary>
        /// Sent as its underlying number, so reordering or inserting members changes the meaning of
        /// values already sent; add new members at the end only.
        /// </summary>
        public enum ErrorType
        {
            UnknownError = 0,
            FileNotFound,
            FileNotComplete,
            FileNotOpen,
            FileCorrupt,
            AccessDenied,
            IOError,
            EncryptionError,
            NoEncryptionPublicKey,
            DatabaseError,
            UnknownContext,
            MaxReadersOpen,
            LivePlaybackDisallowed,
            UnknownPolicyType,
            UnknownPolicyDocument,
            InvalidForActivePolicyDocument,
            InvalidForReadOnlyPolicyDocument,
            InvalidForSystemDefinedPolicyDocument,
            SaveConflict,
            NameConflict,
            InvalidIPAddress,
            RuleNameNotFound,
            RuleNameConflict,
            IdentityNotMapped,
            InvalidPublishedResources,
            InvaliddeliveryGroupsOrMachines,
            NoActivePolicyDocument,
            UnsupportedPolicyDocumentVersion,
            PolicyEngineError,
            PlayerUserPolicyGroupNameConfict,
            UnknownPlayerUserPolicyType,
            UnknownPlayerUserAccountRoleType,
            UnknownPlayerUserAccountRole,
            PlayerUserAccountRoleConfigureConflict,
            UnknownPlayerUserPolicyGroup,
            PlayerUserPolicyGroupInUse,
            InvalidateUrlVersion,
            PlaybackLinkInternalException
        };
    }

    #region broker policy framework

    /// <summary>
    /// Schema of record policy (<see cref="IRecordPolicyGenerator"/> results)
    /// </summary>
    public class RecordPolicyConstants
    {
        /// <summary>
        /// Client end point address, for IP filtering
        /// </summary>
        public const string ClientIPIDs = "ClientIPIDs";

        /// <summary>
        /// Published app(s) id(s), for exe filtering
        /// </summary>
        public const string ApplicationIDs = "ApplicationIDs";

        /// <summary>
        /// The DDC where session will run, for DDC filtering
        /// </summary>
        public const string ServerID = "ServerID";

        /// <summary>
        /// User SID, for user account filtering
        /// </summary>
        public const string UserSID = "UserSID";

        /// <summary>
        /// User groups SIDs, for user account group filtering
        /// </summary>
        public const string UserGroupSIDs = "UserGroupSIDs";

        /// <summary>
        /// Unlike the Record.* keys below, the filter keys and RuleEnabled have no prefix and share
        /// names with the alert and event schemas.
        /// </summary>
        public const string RuleEnabled = "RuleEnabled";

        public const string Result = "Record.Result";
        public const string Reason = "Record.Reason";
        public const string Notify = "Record.Notify";
        public const string EventOnly = "Record.EventOnly";
        
      }

    /// <summary>
    /// Result of evaluating the record policy for one session.
    /// </summary>
    [global::System.Serializable]
    public class RecordPolicyQueryResult
    {
        /// <summary>
        /// Read ShouldRecord only when ValidResult is true, because an invalid result means
        /// recording does not start.
        /// </summary>
        public bool ShouldRecord;
        public string RecordReason;
        /// <summary>
        /// invalid record policy will cause recording fail to begin, and no notification is sent
        /// currently we set it true if no record policy exists.
        /// </summary>
        public bool ValidResult;
        /// <summary>
        /// exceptions will be logged along with session info, thus will not be lost.
        /// </summary>
        public string ErrorReason;
        public bool NotifyUser;
        public string NotificationMessage;
        /// <summary>
        /// EventOnly state indicates that the file recording will be done without screen recording and only events will be recorded.
        /// </summary>
        [OptionalField()]
        public bool EventOnly;
    }

    /// <summary>
    /// Presently a simple passthrough of results from a PolicyEngine into the local recording service.
    /// </summary>
    [global::System.Serializable]
    public class AlertPolicyQueryResult
    {
        /// <summary>
        /// Arrays may be null when the policy sets no trigger of that kind.
        /// </summary>
        public bool EnableOnSessionStartAlerts;
        public bool EnableOnEventTriggerAlerts;
        public string[] AppStartTriggerList;
        public string[] AppEndTriggerList;
        public string[] FileCreateTriggerList;
        public string[] FileDeleteTriggerList;
        public string[] FileMoveTriggerList;
        public string[] FileRenameTriggerList;
        public string[] TopMostTriggerList;
        public string[] WebAcessTriggerList;
        public string[] CDMUSBDriveTrigger;
        public string[] GenericUSBDriveTrigger;
        public string[] IdleTriggerList;
        public string[] EmailReceiverList;
        public string[] FileTransferTriggerList;
        public string[] RegistryCreateTriggerList;
        public string[] RegistryDeleteTriggerList;
        public string[] RegistrySetValueTriggerList;
        public string[] RegistryDeleteValueTriggerList;
        public string[] RegistryRenameTriggerList;
        public string[] UserAccountModificationTriggerList;
        public string[] UnexpectedAppExitTriggerList;
        public string[] AppNotRespondingTriggerList;
        public string[] NewAppInstalledTriggerList;
        public string[] AppUninstalledTriggerList;
        public string[] RDPConnectionTriggerList;
        public string[] ClipboardTriggerList;
        public string[] PopupWindowsTriggerList;
        public string[] PerfDataTriggerList;
        public bool EnableAlerts;
        public bool ValidResult;
        public string RecordReason;
        public bool EnableOnTriggerRecording;
        /// <summary>
        /// Time spent recording after and before a trigger, in minutes and in seconds; the units
        /// differ between the two fields.
        /// </summary>
        public int ScreenRecordingTimeInMinutes;
        public int PreRecordingTimeInSeconds;
    }

    /// <summary>
    /// Schema of alert policy (<see cref="IAlertPolicyGenerator"/> results)
    /// </summary>
    public class AlertPolicyConstants
    {
        /// <summary>
        /// Client end point address, for IP filtering
        /// </summary>
        public const string ClientIPIDs = "ClientIPIDs";

        /// <summary>
        /// Published app(s) id(s), for exe filtering
        /// </summary>
        public const string ApplicationIDs = "ApplicationIDs";

        /// <summary>
        /// The DDC where session will run, for DDC filtering
        /// </summary>
        public const string ServerID = "ServerID";

        /// <summary>
        /// User SID, for user account filtering
        /// </summary>
        public const string UserSID = "UserSID";

        /// <summary>
        /// User groups SIDs, for user account group filtering
        /// </summary>
        public const string UserGroupSIDs = "UserGroupSIDs";

        public const string RuleEnabled = "RuleEnabled";

        /// <summary>
        /// Bool, the list of client end point address as specified by the policy
        /// </summary>
        public const string EnableOnSessionStartAlerts = "Alert.EnableOnSessionStartAlerts";

        /// <summary>
        /// Bool, enable alerts for session events
        /// </summary>
        public const string EnableOnEventTriggerAlerts = "Alert.EnableOnEventTriggerAlerts";

        /// <summary>
        /// List, the list of published app(s) as specified by the policy
        /// </summary>
        public const string AppStartTriggerList = "Alert.AppStartTriggerList";
        public const string AppEndTriggerList = "Alert.AppEndTriggerList";
        public const string FileMoveTriggerList = "Alert.FileMoveTriggerList";
        public const string FileDeleteTriggerList = "Alert.FileDeleteTriggerList";
        public const string FileRenameTriggerList = "Alert.FileRenameTriggerList";
        public const string FileCreateTriggerList = "Alert.FileCreateTriggerList";
        public const string TopMostTriggerList = "Alert.TopMostTriggerList";
        public const string WebAcessTriggerList = "Alert.WebAcessTriggerList";
        public const string CDMUSBDriveTrigger = "Alert.CDMUSBDriveTrigger";
        public const string GenericUSBDriveTrigger = "Alert.GenericUSBDriveTrigger";
        public const string IdleTriggerList = "Alert.IdleTriggerList";
        public const string FileTransferTriggerList = "Alert.FileTransferTriggerList";
        public const string RegistryCreateTriggerList = "Alert.RegistryCreateTriggerList";
        public const string RegistryDeleteTriggerList = "Alert.RegistryDeleteTriggerList";
        public const string RegistrySetValueTriggerList = "Alert.RegistrySetValueTriggerList";
        public const string RegistryDeleteValueTriggerList = "Alert.RegistryDeleteValueTriggerList";
        public const string RegistryRenameTriggerList = "Alert.RegistryRenameTriggerList";
        public const string UserAccountModificationTriggerList = "Alert.UserAccountModificationTriggerList";
        public const string UnexpectedAppExitTriggerList = "Alert.UnexpectedAppExitTriggerList";
        public const string AppNotRespondingTriggerList = "Alert.AppNotRespondingTriggerList";
        public const string NewAppInstalledTriggerList = "Alert.NewAppInstalledTriggerList";
        public const string AppUninstalledTriggerList = "Alert.AppUninstalledTriggerList";
        public const string RDPConnectionTriggerList = "Alert.RDPConnectionTriggerList";
        public const string ClipboardTriggerList = "Alert.ClipboardTriggerList";
        public const string PopupWindowsTriggerList = "Alert.PopupWindowsTriggerList";
        public const string PerfDataTriggerList = "Alert.PerfDataTriggerList";
        public const string EmailReceiverList = "Alert.EmailReceiverList";
        public const string Reason = "Alert.Reason";
        public const string ScreenRecordingTimeInMinutes = "Alert.ScreenRecordingTimeInMinutes";
        public const string PreRecordingTimeInSeconds = "Alert.PreRecordingTimeInSeconds";
    }

    [global::System.Serializable]
    public class PlayerUserAccountRolePolicyInfo2
    {
        public Guid ID;
        public PlayerUserAccountRoleType AccountType;
        public string userInfo;
        public string domainGroupInfo;
        public string principalName;
        public PlayerUserPolicyGroupInfo GroupInfo;
        public PlayerUserPolicyConfigInfo configInfo;
        public bool enabled = false;
        public long CreateTimeTicks = 0;
        public long ModifiedTimeTicks = 0;
    }

    /// <summary>
    /// Maps the policy type strings below to PlayerUserPolicyType.
    /// </summary>
    public class PlayerUserPolicyTypeHelper
    {
        public const string UserAccountPolicy = "UserAccount";
        public const string GroupAccountPolicy = "GroupAccount";
        public const string ServerAccountPolicy = "Server";
        public const string AppAccountPolicy = "Application";
        public const string DeliveryGroupPolicy = "DeliveryGroup";
        /// <summary>
        /// Match is exact and case-sensitive; null or any other text gives
        /// PlayerUserPolicyType.Unknown and never throws.
        /// </summary>
        static public PlayerUserPolicyType ParserPlayerUserPolicyType(string policyType)
        {
            PlayerUserPolicyType retType = PlayerUserPolicyType.Unknown;
            if (policyType == UserAccountPolicy)
            {
                retType = PlayerUserPolicyType.UserAccount;
            }
            else if (policyType == GroupAccountPolicy)
            {
                retType = PlayerUserPolicyType.GroupAccount;
            }
            else if (policyType == ServerAccountPolicy)
            {
                retType = PlayerUserPolicyType.Server;
            }
            else if (policyType == AppAccountPolicy)
            {
                retType = PlayerUserPolicyType.Application;
            }
            else if (policyType == DeliveryGroupPolicy)
            {
                retType = PlayerUserPolicyType.DeliveryGroup;
            }
            return retType;
        }
    }
    [global::System.Serializable]
    public class Comment
    {
        public int level = 0;
        public int status = 0;
        public string commentText = null;
        public string domainName = null;
        public string userName = null;
        public long commentTime = 0;
        /// <summary>
        /// The local and UTC pairs are set on their own; nothing here keeps them consistent with
        /// each other.
        /// </summary>
        public DateTime insertTime;
        public DateTime insertTimeUTC;
        public DateTime modifiedTime;
        public DateTime modifiedTimeUTC;
        public Guid id = Guid.Empty;
        public Guid fileId = Guid.Empty;
        public Guid userId= Guid.Empty;
        public Guid modifiedUserId = Guid.Empty;
    }
    /// <summary>
    /// Settings of the recording server; the arrays are null when not set, not empty.
    /// </summary>
    [global::System.Serializable]
    public class serverConfig
    {
        public string[] fileStorageDirectories = null;
        public string fullRestorePath = null;
        public string  signingCertificateThumbprint = null;
        public int rolloverFileSizeInMB = 0;
        public int rolloverTimeInHours = 0;
        public bool playbackProtectionEnabled = false;
        #region fields added after WindowsBroker 22.0.0.26
        /// <summary>
        /// Live playback support is not support sizing cloud PSR, enable this parameter to support it on premise
        /// Don't set it to true in cloud PSR
        /// </summary>
        public bool allowLivePlayback = false;
        #endregion
        public string notifyMessageDefault = null;
        public string[] notifyMessageByCulture = null;
        public bool analyticsEnabled = false;
        public int loggingLoggingState = 0;
        public int loggingBlockState = 0;
        public int enableRBACState = 0;
        public int enableSendEmail = 0;
        public string strEmailTitle = null;
        public string strEmailBody = null;
        public string strEmailHost = null;
        public int port = 0;
        public int enabledSSL = 0;
        public string strEmailSender = null;
        public string strEmailSenderUserName = null;
        /// <summary>
        /// Holds the sender password as plain text in a serializable object.
        /// </summary>
        public string strEmailSenderPassword = null;
        public string[] serverCertificates = null;
    }

    /// <summary>
    /// This class is used to represent the record rule which includes rule name, 
    /// description, filter for IP Address, User, Server and App and actions for recording
    /// </summary>
    [global::System.Serializable]
    public sealed class RecordRulePara
    {
        public string ruleName = string.Empty;
        public string description = string.Empty;

        public string clientIPs = string.Empty;
        public string usersOrGroups = string.Empty;
        public string publishedResources = string.Empty;
        public string deliveryGroupsOrMachines = string.Empty;
        public bool cloudDDC = false;
        public string deliveryControllerAddress = string.Empty;

        /// <summary>
        /// Application Level settings
        /// </summary>
        public bool record = false; // Whether or not to record session opens for this user on this machine to this published application.
        public bool notify = false; // Notify user that this session is being recorded.
        public bool eventOnly = false; // Only log session events.
    }

    /// <summary>
    /// This class is used to represent the event rule which includes rule name, 
    /// description, filter for IP Address, User, Server and App and actions for events record
    /// </summary>
    [global::System.Serializable]
    public sealed class EventRulePara
    {
        public string ruleName = string.Empty;
        public string description = string.Empty;

        public string clientIPs = string.Empty;
        public string usersOrGroups = string.Empty;
        public string publishedResources = string.Empty;
        public string deliveryGroupsOrMachines = string.Empty;
        public bool cloudDDC = false;
        public string deliveryControllerAddress = string.Empty;

        /// <summary>
        /// Events setting
        /// CDM and Generic share one description, yet they are separate settings.
        /// </summary>
        public bool CDM = false;            // Record CD-ROM/USB activity for CD-ROM and removable USB devices
        public bool Generic = false;        // Record CD-ROM/USB activity for CD-ROM and removable USB devices
        /// <summary>
        /// An int rather than a bool, matching EventPolicyQueryResult.EnableAppLaunchEvents, so it
        /// can hold more than on and off.
        /// </summary>
        public int AppLaunch = 0;           // Record the launching of all apps within a session.  
        public bool SensitiveFile = false;  // Record the creation, deletion, move, rename within a session. Possible values are All files, or list of sensitive files.
        public string appLaunchText = "default";
        public string sensitiveFileText = "default";
        public bool WebAccess = false;
        public bool TopMost = false;
        public bool Clipboard = false;  // Record clipboard activity.
        public bool AccountChange = false;
        public bool AppChange = false;
        public bool AppFault = false;
        public bool PerfData = false;
        public bool RDP = false;
        public bool Registry = false;
        public string registryText = "default";
        public bool Popup = false;
    }
    #endregion
}
