/*
 * Exposes monitoring schedules to remote callers: marking one schedule as run out, and listing the
 * schedules of a host. Both methods fetch a management data center context on each call and return
 * MonitoringScheduleServiceHelper's result unchanged.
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

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub.HealthCenter
{
    /// <summary>
    /// 监控计划类
    /// </summary>
    public class MonitoringScheduleService : KDBaseService
    {
        /// <summary>
        /// 监控计划类实现类构造函数
        /// </summary>
        /// <param name="context"></param>
        public MonitoringScheduleService(KDServiceContext context)
            : base(context)
        {

        }

        /// <summary>
        /// 修改一个计划为终止 返回这次修改是否成功
        /// </summary>
        /// <param name="schedule"></param>
        /// <returns></returns>
        public bool UpdateScheduleRunOut(Schedule schedule)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // The bool comes straight from the helper and reports whether the change took effect.
            // No exception handling happens here, so helper errors reach the caller.
            return MonitoringScheduleServiceHelper.UpdateScheduleRunOut(ctx, schedule);
        }

        /// <summary>
        /// 获取某个主机上的计划列表
        /// </summary>
        /// <param name="hostId"></param>
        /// <returns></returns>
        public List<Schedule> GetScheduleList(string hostId)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // The list is returned as the helper gives it, and an empty hostId is not rejected
            // here.
            return MonitoringScheduleServiceHelper.GetScheduleList(ctx,hostId);
        }
    }
}
