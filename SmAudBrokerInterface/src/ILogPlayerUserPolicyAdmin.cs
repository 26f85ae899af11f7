/*
 * Declares the playback user policy model and the admin interface that manages it. Policy groups
 * contain role policies, so role policies are enumerated per group Guid. Each role policy names a
 * user or group account and carries lists of users, groups, servers, applications and delivery
 * groups. Cloud variants of the role policy calls use their own info type and take no group Guid.
 */
using System;
using System.Collections;

namespace SmAudBrokerInterface
{
    /// <summary>
    /// The short backing keeps stored values small. Delete calls take this type alongside the Guid
    /// to say which kind of entry is removed.
    /// </summary>
    public enum PlayerUserAccountRoleType : short
    {
        Unknown,
        UserAccount,
        GroupAccount,
        CloudUserAccount
    }

    [Serializable]
    public struct PlayerUserAccountRolePolicyInfo
    {
        public Guid ID;
        public PlayerUserAccountRoleType AccountType;
        public string userInfo;
        public string domainGroupInfo;
        public PlayerUserPolicyGroupInfo GroupInfo;
        public PlayerUserPolicyConfigInfo configInfo;
        public bool enabled;

        /// <summary>
        /// Times are kept as Int64 ticks rather than DateTime.
        /// </summary>
        public Int64 CreateTimeTicks;
        public Int64 ModifiedTimeTicks;
    }

    [Serializable]
    public struct PlayerUserPolicyGroupInfo
    {
        public Guid ID;
        public string Name;
    }

    [Serializable]
    public struct PlayerUserPolicyConfigInfo {
        /// <summary>
        /// Each array holds one scope dimension of the policy; a null or empty array leaves that
        /// dimension unlisted.
        /// </summary>
        public string[] UserInfos;
        public string[] GroupInfos;
        public string[] ServersInfos;
        public string[] AppsInfos;
        public string[] DeliveryGroupInfos;
    }

    public enum PlayerUserPolicyType : short
    {
        Unknown,
        UserAccount,
        GroupAccount,
        Server,
        Application,
        DeliveryGroup
    }

    public interface ILogPlayerUserPolicyAdmin
    {
        //UserPolicy
        ArrayList EnumPlayerUserPolicyGroups();
        void NewPlayerUserPolicyGroup(string name, out PlayerUserPolicyGroupInfo newPlayerUserPolicyGroupInfo);
        void UpdatePlayerUserPolicyGroup(PlayerUserPolicyGroupInfo playerUserPolicyGroupInfo);
        void DeletePlayerUserPolicyGroup(Guid playerUserPolicyGroupId);

        ArrayList EnumPlayerUserRolePolicies(Guid playerUserPolicyGroupId);
        /// <summary>
        /// Passed by ref, so the implementation can write back into the caller's struct, for
        /// example a newly assigned ID.
        /// </summary>
        void NewPlayerUserRolePolicy(ref PlayerUserAccountRolePolicyInfo newPlayerUserAccountRolePolicyInfo);
        void UpdatePlayerUserRolePolicy(PlayerUserAccountRolePolicyInfo playerUserAccountRolePolicyInfo);
        void DeletePlayerUserRolePolicy(Guid playerUserRolePolicyId, PlayerUserAccountRoleType type);

        // UserCloudPolicy
        ArrayList EnumPlayerUserRolePoliciesOnCloud();
        /// <summary>
        /// Mirrors NewPlayerUserRolePolicy but takes a separate info type for cloud entries.
        /// </summary>
        void NewPlayerUserRolePolicyOnCloud(ref PlayerUserAccountRolePolicyInfo2 newPlayerUserAccountRolePolicyInfo);
        void UpdatePlayerUserRolePolicyOnCloud(PlayerUserAccountRolePolicyInfo2 playerUserAccountRolePolicyInfo);
        void DeletePlayerUserRolePolicyOnCloud(Guid playerUserRolePolicyId, PlayerUserAccountRoleType type);
    }
}
