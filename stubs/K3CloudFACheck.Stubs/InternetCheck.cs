// Stand-in for the network check helper: asks the operating system whether a network is up.
using System.Net.NetworkInformation;

namespace K3Cloud.ServiceApp
{
    public static class InternetCheck
    {
        public static bool IsConnectInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
