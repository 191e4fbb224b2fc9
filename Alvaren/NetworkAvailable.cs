using System.Net.NetworkInformation;
using Xamarin.Forms;

[assembly: Dependency(typeof(Alvaren.NetworkAvailable))]
namespace Alvaren
{
    /// <summary>
    /// Registered with DependencyService by the assembly attribute and resolved through
    /// INetworkAvailable.
    /// </summary>
    public class NetworkAvailable : INetworkAvailable
    {
        public bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
