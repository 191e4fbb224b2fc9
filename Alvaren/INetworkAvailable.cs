/*
 * Lets shared code ask whether a network connection is available.
 */
namespace Alvaren
{
    public interface INetworkAvailable
    {
        bool IsNetworkAvailable();
    }
}
