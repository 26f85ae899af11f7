/*
 * Declares the server status values and an interface exposing only the version string.
 */
namespace SmAudBrokerInterface
{
    public enum ServerStatusType : short
    {
        Offline = 1,
        Discovered = 2,
        Available = 3,
        Unreachable = 4
    }

    public interface IServerAdmin
    {
        string GetVersion();
    }
}
