/*
 * Serializable response models for directory lookups (sites, forests, users, containers) and for
 * server status, made only of auto-properties. User and container models inherit their domain,
 * forest, GUID and name fields from IdentityBaseResponseModel. The forest model does not inherit
 * it and declares its own PossibleLookupFailure. Because these are Serializable auto-properties,
 * the serialized fields are the compiler-generated backing fields, so renaming a property changes
 * the serialized form.
 */
using System;
using System.Collections.Generic;

namespace SmAudBrokerInterface
{
    /// <summary>
    /// This folder will contain helper class, which are not property related object 
    /// </summary>

    [Serializable]
    public class SiteResponseModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }
    }

    [Serializable]
    public class IdentityForestResponseModel
    {
        public string Name { get; set; }

        public string RootDomain { get; set; }

        public string[] Domains { get; set; }

        public string[] Sites { get; set; }

        public string[] TrustedForests { get; set; }

        public bool PossibleLookupFailure { get; set; }

        public uint PropertiesFetched { get; set; }
    }

    [Serializable]
    public class IdentityUserResponseModel : IdentityBaseResponseModel
    {
        public string DisplayName { get; set; }

        public string SamName { get; set; }

        public string SamAccountName { get; set; }

        public string CommonName { get; set; }

        public string PrincipalName { get; set; }

        public string Sid { get; set; }

        /// <summary>
        /// Both SID lists are interface-typed and start as null, so callers must check for null
        /// before enumerating.
        /// </summary>
        public IList<String> GroupSids { get; set; }

        public IList<String> DenyOnlySids { get; set; }

        /// <summary>
        /// The nullable types keep "not fetched" (null) apart from a real false or zero.
        /// </summary>
        public bool? PasswordCanExpire { get; set; }

        public long? DaysUntilPasswordExpiry { get; set; }

        public bool? IsBuiltIn { get; set; }

        public bool? IsGroup { get; set; }

        public string Name { get; set; }

        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string Mail { get; set; }

        public string TelephoneNumber { get; set; }

        public string HomePhone { get; set; }

        public string Mobile { get; set; }

        public bool? Enabled { get; set; }

        public bool? Locked { get; set; }

        public uint PropertiesFetched { get; set; }
    }

    [Serializable]
    public class IdentityContainerResponseModel : IdentityBaseResponseModel
    {
        public string Name { get; set; }

        public IdentityContainerType Type { get; set; }

        public uint PropertiesFetched { get; set; }
    }

    [Serializable]
    public class IdentityBaseResponseModel
    {
        public string Domain { get; set; }

        public string Forest { get; set; }

        /// <summary>
        /// The GUID is kept as a string here, while ServerResponseModel.ServerId uses System.Guid.
        /// </summary>
        public string Guid { get; set; }

        public string DistinguishedName { get; set; }

        public string CanonicalName { get; set; }

        public bool PossibleLookupFailure { get; set; }

        public string DirectoryServer { get; set; }
    }

    /// <summary>
    /// This model contains Server info
    /// </summary>
    [Serializable]
    public class ServerResponseModel
    {
        public string SiteName { get; set; }

        public string ServerName { get; set; }

        /// <summary>
        /// The property name starts lowercase, unlike its neighbours; renaming it changes the
        /// serialized backing field name.
        /// </summary>
        public ServerStatusType serverStatusType { get; set; }

        public string ServerDescription { get; set; }

        public DateTime StatusTime { get; set; }

        public Guid ServerId { get; set; }
    }
}
