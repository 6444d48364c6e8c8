// Stand-in for the licence portal client: the portal can't be had here, so every request is refused.
namespace K3Cloud.ServiceApp
{
    public static class HttpService
    {
        public static string HttpServiceByParameters(string url, string postData)
        {
            return "<response><returnCode>1</returnCode><returnMsg>许可门户不可用，请求被拒绝。</returnMsg></response>";
        }
    }
}
