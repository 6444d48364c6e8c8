/*
 * Gives read access to monitoring configuration for a scheme category and tag id. It returns
 * scheme infos, data center infos and parameter infos grouped under string keys. Each method
 * fetches the management data center context on each call and returns what MonitoringServiceHelper
 * gives. No filtering, caching or exception handling happens here, and no state is shared, so the
 * three calls can be made in any order.
 */
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Contracts.WS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.WebApi.Client;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.ServiceHelper.Base;
using Kingdee.BOS.Core.SysConfig.Serivce;
using System.Collections.Generic;
using Kingdee.BOS.Core.SysConfig.Entiy;
using Kingdee.BOS.Core.SysConfig;
using Kingdee.BOS.Core.MultiLanguage;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Core;
using Kingdee.BOS.BusinessEntity.CloudHealthCenter;
using Kingdee.BOS.DataCenterInfo;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub.HealthCenter
{
    /// <summary>
    /// 监控服务类
    /// </summary>
    public class MonitoringService : KDBaseService
    {
        public MonitoringService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 指定方案类型获取所有方案信息
        /// </summary>
        /// <param name="category"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        public List<MonitoringSchemeInfo> GetAllSchemeInfo(int category, string tagId)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // category and tagId pass through unchecked; since category is an int, its valid
            // values are defined by the helper.
            return MonitoringServiceHelper.GetAllSchemeInfo(ctx, category, tagId);
        }

        /// <summary>
        /// 获取数据中心的信息
        /// </summary>
        /// <param name="category"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        public List<AbstarctDataCenterInfo> GetDataCenterInfos(int category, string tagId)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // Returns the abstract base type, so the concrete data center info classes come from
            // the helper.
            return MonitoringServiceHelper.GetDataCenterInfos(ctx, category, tagId);
        }

        /// <summary>
        /// 获取参数配置
        /// </summary>
        /// <param name="category"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        public Dictionary<string, List<ParameterInfo>> GetParameterInfos(int category,string tagId)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);

            // The string keys that group the parameter lists are chosen by the helper; the
            // dictionary is returned unchanged.
            return MonitoringServiceHelper.GetParameterInfos(ctx, category, tagId);
        }
    }
}
