/*
 * Returns license data from LicenseServiceHelper. A BI license string for a tenant id is read
 * under a management data center context fetched on each call. A CY license is returned as bytes
 * wrapped in ResultInfo under the caller's own context. Both results are returned unchanged.
 */
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.Log;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.ServiceEntity.BD;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.Util;
using Kingdee.BOS.BusinessEntity;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// 许可服务。
    /// </summary>
    public class LicenseService : KDBaseService
    {
        public LicenseService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 根据租户获取BI许可
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public string GetBILicense(string tenantId)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext("");
            // The tenant id is passed as-is, with no check for empty values.
            return LicenseServiceHelper.GetBILicense(ctx, tenantId);
        }

        /// <summary>
        /// 获取企云许可服务
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public ResultInfo<byte[]> GetCYLicense(Context ctx)
        {
            // Unlike GetBILicense, this uses the context the caller passes and fetches none
            // itself.
            return LicenseServiceHelper.GetCYLicense(ctx);
        }
    }
}
