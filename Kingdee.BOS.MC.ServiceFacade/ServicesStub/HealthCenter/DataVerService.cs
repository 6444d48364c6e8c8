/*
 * Returns database version information for a tag id as a string-to-string dictionary. The
 * dictionary comes from DataVerServiceHelper under a management data center context fetched on
 * each call.
 */
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Contracts.WS;
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.ServiceHelper.HealthCenter;
using Kingdee.BOS.WebApi.Client;
using Kingdee.BOS.MC.ServiceHelper;
using System.Collections.Generic;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub.HealthCenter
{
    /// <summary>
    /// 数据库管理中心-数据版本服务实现类
    /// </summary>
    public class DataVerService : KDBaseService
    {
        /// <summary>
        /// 数据库管理中心-数据版本服务实现类构造函数
        /// </summary>
        /// <param name="context"></param>
        public DataVerService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 获取数据库版本相关信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetAllVerInfos(string tagId)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // tagId is not checked here; an empty or unknown tag goes to the helper as-is, and the
            // helper's dictionary is returned unchanged.
            return DataVerServiceHelper.GetAllVerInfos(ctx,tagId);
        }
    }
}
