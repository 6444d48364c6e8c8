// Stand-in for the platform's product-model and seat helper. Every licence check (product model,
// genuineness, cloud validation, seat loans and returns, kick-off, registration) refuses; reads of
// seat data answer what PlatformState holds; IsPublicCloud reads the state's setting.
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.StandIn;

namespace Kingdee.BOS.MC.ServiceHelper
{
    public static class ProductModelManagerHelper
    {
        private static PlatformState State { get { return PlatformState.Current; } }

        public static ResultInfo<KDProduct> GetProductModel(Context ctx, string tenantId, bool isReLoadLicByKDCloud) { return Licence.Refuse<KDProduct>(); }

        public static ResultInfo<string> GetRequestId(Context ctx) { return Licence.Refuse<string>(); }

        public static ResultInfo<bool> IsGenuine(Context ctx) { return Licence.Refuse<bool>(); }

        public static ResultInfo<bool> HasBeenCMCloudValidated(Context ctx) { return Licence.Refuse<bool>(); }

        public static ResultInfo LoanByMobileDevice(Context ctx, string appId, MobileDevice device) { return Licence.Refuse(); }

        public static ResultInfo<string> GetProductCustomName(Context ctx) { return Licence.Refuse<string>(); }

        public static ResultInfo ValidateMCloudVInfo(Context ctx, JSONObject info) { return Licence.Refuse(); }

        public static ResultInfo ValidateMCloudAInfo(Context ctx, string info) { return Licence.Refuse(); }

        public static ResultInfo<string> GetActitityCode(Context ctx) { return Licence.Refuse<string>(); }

        public static ResultInfo<string> GetCloudValidatePara(Context ctx) { return Licence.Refuse<string>(); }

        public static ResultInfo<bool> NeedContinueSend(Context ctx, bool force) { return Licence.Refuse<bool>(); }

        public static ResultInfo LoanByUser(Context ctx, LoggedOnUserInfo userInfo, string pkgId, string domainId) { return Licence.Refuse(); }

        public static ResultInfo ReturnByUser(Context ctx, LoggedOnUserInfo userInfo, string pkgId, string domainId) { return Licence.Refuse(); }

        public static ResultInfo KickOffUser(Context ctx, string userToken, bool forced) { return Licence.Refuse(); }

        public static ResultInfo SyncProductModel(Context ctx, string siteHost, Dictionary<string, Dictionary<string, List<LoggedOnUserInfo>>> dataStatus) { return Licence.Refuse(); }

        public static ResultInfo<bool> CheckMobileDevicesInfo(Context ctx) { return Licence.Refuse<bool>(); }

        public static ResultInfo<KDSimpleProduct> GetSimpleProductInfo(Context ctx, string tenantId) { return Licence.Refuse<KDSimpleProduct>(); }

        public static ResultInfo<bool> ValidateProductFail(Context ctx) { return Licence.Refuse<bool>(); }

        public static ResultInfo<KDProduct> GetCurrentISVKDProduct(Context ctx) { return Licence.Refuse<KDProduct>(); }

        public static ResultInfo RemoveRegUser(Context ctx, string tenantId, string dataCenterId, long[] userIds) { return Licence.Refuse(); }

        public static ResultInfo<List<LoggedOnUserInfo>> AddLogging(Context ctx, string tenantId, LoggedOnUserInfo userInfo) { return Licence.Refuse<List<LoggedOnUserInfo>>(); }

        public static ResultInfo RegisterUser(Context ctx, List<LoggedOnUserInfo> userGroups, string tenantId) { return Licence.Refuse(); }

        public static ResultInfo AntiDisableRegUser(Context ctx, string tenantId, string dataCenterId, long[] userIds) { return Licence.Refuse(); }

        public static ResultInfo<JSONArray> LoadLicRefInfo(Context ctx, string softwareCode) { return Licence.Refuse<JSONArray>(); }

        public static ResultInfo ResetRegisterUser(Context ctx, string dataCenterId, List<LoggedOnUserInfo> userGroups, string tenantId) { return Licence.Refuse(); }

        public static string ResetLic(Context ctx, string tenantId) { return ""; }

        public static bool IsPublicCloud(Context ctx)
        {
            return State.IsPublicCloud;
        }

        public static ResultInfo<List<LoggedOnUserInfo>> GetKickedOffUsers(Context ctx, string siteHost)
        {
            return new ResultInfo<List<LoggedOnUserInfo>>("", State.KickedOffUsers.Where(u => u.SiteHost == siteHost).ToList(), true);
        }

        public static List<LoggedOnUserInfo> GetLoggedOnUsers(Context ctx, string tenantId)
        {
            return State.LoggedOnUsers.Where(u => u.TenantId == tenantId).ToList();
        }

        public static List<LoggedOnUserInfo> GetLoggings(Context ctx, string tenantId)
        {
            return State.Loggings.Where(u => u.TenantId == tenantId).ToList();
        }

        public static ResultInfo<bool> IsLoggedIn(Context ctx, string tenantId, LoggedOnUserInfo userInfo)
        {
            bool loggedIn = State.LoggedOnUsers.Any(u => u.TenantId == tenantId && u.UserId == userInfo.UserId && u.DataCenterId == userInfo.DataCenterId);
            return new ResultInfo<bool>("", loggedIn, true);
        }
    }
}
