using System;
using System.Runtime.Serialization;

namespace SmAudCommon
{
    /// Subclass of Metadata, basically a seriaization container for metadata. 
	[Serializable]
	public class LoginMetadata : Metadata
	{
        /// <summary>
        /// CPS session ID
        /// </summary>
        public int serverSessionId;

        /// <summary>
        /// Application name list.
        /// </summary>
        public string[] appName;

        /// <summary>
        /// Login time at server in ticks (100 nsec since 1/1/1)
        /// </summary>
        public long loginTimeTicks;

        /// <summary>
        /// Login time at server in UTC ticks (100 nsec since 1/1/1)
        /// </summary>
        public long loginTimeUtcTicks;

        /// <summary>
        /// Client horizontal resolution
        /// </summary>
        public int clientHRes;

        /// <summary>
        /// Client vertical resolution
        /// </summary>
        public int clientVRes;

        /// <summary>
        /// Client colour depth
        /// </summary>
        public int clientColourDepth;

        /// <summary>
        /// Server major version
        /// </summary>
        public int serverMajorVersion;

        /// <summary>
        /// Server minor version
        /// </summary>
        public int serverMinorVersion;

        /// <summary>
        /// Server build
        /// </summary>
        public int serverBuild;
        /// <summary>
        /// Delivery Group Name
        /// </summary>
        [OptionalField]
        public string deliveryGroupName = string.Empty;
        /// <summary>
        /// OS Major version
        /// </summary>
        public int osMajorVersion;

        /// <summary>
        /// OS minor version
        /// </summary>
        public int osMinorVersion;

        /// <summary>
        /// Client address family
        /// </summary>
        public AddressFamily clientAddrFamily;

        /// <summary>
        /// Client product Id
        /// </summary>
        public int clientProductId;

        /// <summary>
        /// Session name
        /// </summary>
        public string sessionName = string.Empty;

        /// <summary>
        /// Client encryption
        /// </summary>
        public string clientEncryption = string.Empty;

        /// <summary>
        /// Server name
        /// </summary>
        public string serverName = string.Empty;

        /// <summary>
        /// Zone name
        /// </summary>
        public string zoneName = string.Empty;

        /// <summary>
        /// Farm name
        /// </summary>
        public string farmName = string.Empty;

        /// <summary>
        /// Server product name
        /// </summary>
        public string serverProductName = string.Empty;

        /// <summary>
        /// Server service pack
        /// </summary>
        public string serverServicePack = string.Empty;

        /// <summary>
        /// OS name
        /// </summary>
        public string osName = string.Empty;

        /// <summary>
        /// Client name
        /// </summary>
        public string clientName = string.Empty ;

        /// <summary>
        /// Client address
        /// </summary>
        public string clientAddress = string.Empty;

        /// <summary>
        /// Client product version
        /// </summary>
        public string clientProductVersion;

        /// <summary>
        /// user name
        /// </summary>
        public string userName = string.Empty;

        /// <summary>
        /// user domain
        /// </summary>
        public string userAcctAuthName = string.Empty;

        /// <summary>
        /// Binary deserialization runs no constructor or field initializer, so this resets the
        /// field before any stored values are read in. A stream without deliveryGroupName, which is
        /// marked optional, leaves it empty instead of null, and a stream that has it overwrites
        /// this value.
        /// </summary>
        [OnDeserializing]
        void SetDeliveryGroupDefault(StreamingContext sc)
        {
            // Only this field gets a default. The other string fields initialised to string.Empty
            // stay null when the stream holds null for them.
            deliveryGroupName = string.Empty;
        }

        /// <summary>
        /// Not marked optional, so under version-tolerant rules a stream missing this field is not
        /// accepted.
        /// </summary>
        public string[] userGroups;
	}
}
