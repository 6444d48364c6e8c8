// Stand-in for the purchase-record service client: it always answers that nothing was bought.
namespace K3Cloud.ServiceApp
{
    public static class HttpWebResponseUtility
    {
        public static string HttpPost(string url, string param)
        {
            return "{\"Code\":200,\"Message\":\"\",\"Data\":[]}";
        }
    }
}
