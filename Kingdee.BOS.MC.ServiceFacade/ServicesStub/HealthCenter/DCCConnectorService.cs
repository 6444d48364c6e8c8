/*
 * Forwards DCC operations to DCCConnectorServiceHelper: sending collected data, and checking the
 * connection status for an id. Both methods fetch the management data center context themselves on
 * every call and run the helper under it. Their results therefore come from that context rather
 * than from any context a caller passes.
 */
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Contracts.WS;
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.ServiceHelper.HealthCenter;
using Kingdee.BOS.WebApi.Client;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.BusinessEntity.CloudHealthCenter;
using Kingdee.BOS.JSON;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub.HealthCenter
{
    /// <summary>
    /// 数据库管理中心-DCC服务实现类
    /// </summary>
    public class DCCConnectorService : KDBaseService
    {
        /// <summary>
        /// 数据库管理中心-DCC服务实现类构造函数
        /// </summary>
        /// <param name="context"></param>
        public DCCConnectorService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 发送数据到DCC
        /// </summary>
        /// <returns></returns>
        public ResultInfo SendToDCC(CollectedData data)
        {
            // The context is fetched on each call; nothing is cached between calls.
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            return DCCConnectorServiceHelper.SendToDCC(ctx,data);
        }

        /// <summary>
        /// 是否已连接到DCC
        /// </summary>
        /// <param name="mgCtx"></param> 
        /// <param name="id"></param>
        public string IsConnectToDCC(Context mgCtx, string id)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // The helper's string is returned unchanged, so its format is set by
            // DCCConnectorServiceHelper.
            return DCCConnectorServiceHelper.IsConnectToDCC(ctx,id);
        }
    }
}
