/*
 * Holds domain lookup results, with related domains, controllers and trusts kept as strings.
 */
using System;

namespace SmAudBrokerInterface
{
    public class IdentityDomainResponseModel
    {
        public string Forest { get; set; }
        public string Parent { get; set; }
        public string Name { get; set; }
        public string[] Children { get; set; }
        public string Sid { get; set; }
        public string Guid { get; set; }
        public string NetBiosName { get; set; }
        public string DistinguishedName { get; set; }
        public string[] Controllers { get; set; }
        public string DefaultController { get; set; }
        public string[] TrustedDomains { get; set; }
        public bool PossibleLookupFailure { get; set; }
        /// <summary>
        /// A uint, the same width as IdentityDomainProperty, whose bits name the same properties as
        /// this class.
        /// </summary>
        public UInt32 PropertiesFetched { get; set; }
    }
}
