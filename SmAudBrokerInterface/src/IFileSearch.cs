/*
 * Declares the identity property and type enums and the interface for finding, streaming and
 * annotating recorded session files. Player calls follow a handle pattern: opening a file returns
 * a Guid reader context. That Guid is then passed to the read, progress and close calls. The
 * remaining methods enumerate lookup names and read or write file comments.
 */
using System;
using System.Collections;

namespace SmAudBrokerInterface
{
    /// <summary>
    /// Values are distinct powers of two, so they combine with bitwise OR. Without [Flags],
    /// ToString prints a combined value as a number, not as names.
    /// </summary>
    [Serializable]
    public enum IdentityUserProperty : uint
    {
        None = 0,
        CommonName = 1,
        PrincipalName = 2,
        SamName = 4,
        GroupSids = 8,
        DenyOnlySids = 16,
        Sid = 32,
        PasswordExpiry = 64,
        IsGroup = 128,
        IsBuiltIn = 256,
        CanonicalName = 512,
        DistinguishedName = 1024,
        Guid = 2048,
        DomainName = 4096,
        ForestName = 8192,
        SamAccountName = 16384,
        Name = 32768,
        StreetAddress = 65536,
        City = 131072,
        State = 262144,
        Country = 524288,
        Mail = 1048576,
        TelephoneNumber = 2097152,
        HomePhone = 4194304,
        Mobile = 8388608,
        Disabled = 16777216,
        Locked = 33554432,
        DirectoryServer = 67108864,
        /// <summary>
        /// 4294967295 is uint.MaxValue, so every bit is set and any mask tested against All
        /// matches.
        /// </summary>
        All = 4294967295
    }

    [Serializable]
    [Flags]
    public enum IdentityForestProperty : uint
    {
        None = 0,
        Name = 1,
        RootDomain = 2,
        Domains = 4,
        Sites = 8,
        Trusts = 16,
        All = 4294967295
    }

    [Serializable]
    [Flags]
    public enum IdentityDomainProperty : uint
    {
        None = 0,
        Sid = 1,
        Name = 2,
        Forest = 4,
        Parent = 8,
        Children = 16,
        NetBiosName = 32,
        Guid = 64,
        DistinguishedName = 128,
        PrimaryController = 256,
        Controllers = 512,
        Trusts = 1024,
        All = 4294967295
    }

    [Serializable]
    public enum IdentityContainerType
    {
        Unknown,
        OrganizationalUnit,
        Container,
        LostAndFound,
        BuiltInDomain,
    }

    [Serializable]
    public enum IdentityContainerProperty : uint
    {
        None = 0,
        Name = 1,
        Guid = 2,
        Type = 4,
        DistinguishedName = 8,
        /// <summary>
        /// The hex literals continue the power-of-two sequence: 0x010 is 16 and 0x080 is 128.
        /// </summary>
        CanonicalName = 0x010,
        DomainName = 0x020,
        ForestName = 0x040,
        DirectoryServer = 0x080,
        All = 4294967295
    }

    [Serializable]
    public enum IdentityUserType
    {
        Unknown,
        User,
        Group,
        /// <summary>
        /// All = 3 is numerically User | Group (1 | 2), while Unknown stays 0.
        /// </summary>
        All = 3
    }

    public interface IFileSearch
    {
        Int64 GetUtcTimeAdjustment(Int64 currentDateTimeUtcTicks);

        // For DDC Audit Service Web
        ArrayList FindRecordedSessionFiles(SearchQueryParameters parameters);
        ArrayList GetRecordedSessionFileLiveUpdates(Guid[] fileIds);

        //For Player
        Guid OpenRecordedSessionFileReader(Guid fileId, bool deemedLiveAndNotDormant, string playbackProtectionPublicKeyXml, out Int64 fileSize, out bool encryptedFile);
        Int32 GetEncryptionPercentComplete(Guid readerContext);

        /// <summary>
        /// Reads are positional. A caller advances filePosition by the bytes received in data and
        /// stops once moreData is false.
        /// </summary>
        void ReadRecordedSessionFile(Guid readerContext, Int64 filePosition, Int32 length, out Byte[] data, out Boolean moreData);
        /// <summary>
        /// Closing ends use of readerContext and hands back keyFile bytes, so it must come after
        /// the last read.
        /// </summary>
        void CloseRecordedSessionFileReader(Guid readerContext, out Byte[] keyFile);
    
        ArrayList EnumAccountAuthorityNames();
        ArrayList EnumUserAccountNames(String aaName);
        ArrayList EnumGroupAccountNames(String aaName);
        ArrayList EnumClientNames();
        ArrayList EnumClientAddresses();
        ArrayList EnumFarmNames();
        ArrayList EnumZoneNames(String farmName);
        ArrayList EnumServerNames(String farmName);
        /// <summary>
        /// This overload narrows the server list to one zone of the farm.
        /// </summary>
        ArrayList EnumServerNames(String farmName, String zoneName);
        ArrayList EnumApplicationNames();
        ArrayList EnumEventTypeNames();
        
        Int32 GetPolicyQueryReadyState(Guid fileId);
        ArrayList GetEventsInfo(Guid fileId);

        ArrayList GetFileComments(Guid fileId);
        ArrayList GetUserComments(string userName, int count);
        /// <summary>
        /// The caller supplies both local and UTC insert times; neither is derived from the other
        /// here.
        /// </summary>
        bool AddComment(Guid fileId, string userName, string commentText, Int32 commentTime, Int32 level, System.DateTime insertTime, System.DateTime insertTimeUtc);
        bool DeleteComment(Guid commentId, string userName, System.DateTime modifyTime, System.DateTime modifyTimeUtc);

        bool GetReceiverVersionCheckState();

        ArrayList GetReleateRolloverFiles(Guid fileId);
    }

}
