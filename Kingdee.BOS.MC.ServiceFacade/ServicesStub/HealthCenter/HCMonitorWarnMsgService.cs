/*
 * Serves health-center warning messages. It can mark one message as read, count messages by host,
 * read state, type and level, list the latest few, and count messages per level or in total within
 * a time window. Every method runs its HCMonitorWarnMsgServiceHelper call under a management data
 * center context fetched on each call. The query methods turn the helper's JSONObject or JSONArray
 * into a JSON string for the caller. GetWarnMessagsCount alone takes its arguments as one JSON
 * object and reads them through GetValue, which turns missing or null keys into default values.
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
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.ServiceHelper.HealthCenter;
using System.Collections.Generic;
using Kingdee.BOS.JSON.Linq;
using System;
using Kingdee.BOS.BusinessEntity.CloudHealthCenter;
using Kingdee.BOS.Log;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.SysConfig.Serivce;
using Kingdee.BOS.ManagementService;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub.HealthCenter
{
    /// <summary>
    /// 告警消息的服务实现类
    /// </summary>
    public class HCMonitorWarnMsgService : KDBaseService
    {
        /// <summary>
        /// 告警消息的服务实现类构造函数
        /// </summary>
        /// <param name="context"></param>
        public HCMonitorWarnMsgService(KDServiceContext context)
            : base(context)
        {
        }


        /// <summary>
        /// 更新消息状态为已读
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public ResultInfo UpdateMessagsReadedStatus(Context ctx, int id)
        {
            // The update runs under the freshly fetched management context.
            Context hcCtx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            HCMonitorWarnMsgServiceHelper.UpdateMessagsReadedStatus(hcCtx,id);
            // The result is built only after the helper returns, so Successful true means only
            // that no exception was thrown.
            return new ResultInfo() { Successful = true };
        }

        /// <summary>
        /// 根据条件获取消息个数
        /// </summary>
        /// <param name="hostId"></param>
        /// <param name="readStatus"></param>
        /// <param name="warnType"></param>
        /// <param name="warnLevle"></param>
        /// <returns></returns>
        public string GetMessagsCount(string hostId, int readStatus,int warnType,int warnLevle)
        {
            Context hcCtx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // The four filters go to the helper unchanged, and the returned JSONObject comes back
            // as a single JSON string.
            JSONObject obj = HCMonitorWarnMsgServiceHelper.GetMessagsCount(hcCtx,hostId, readStatus, warnType,warnLevle);
            return obj.ToJSONString();
        }

        /// <summary>
        /// 获取最近几条消息的JSON字符串
        /// </summary>
        /// <param name="topCount"></param>
        /// <param name="hostId"></param>
        /// <param name="readStatus"></param>
        /// <param name="warnType"></param>
        /// <param name="warnLevle"></param>
        /// <returns></returns>
        public string GetTopCountMessags(int topCount,string hostId, int readStatus, int warnType, int warnLevle)
        {
            Context hcCtx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // topCount is passed to the helper as the number of recent messages to fetch, and the
            // array is serialized whole.
            JSONArray array = HCMonitorWarnMsgServiceHelper.GetTopCountMessags(hcCtx, topCount ,hostId, readStatus, warnType, warnLevle);
            return array.ToJSONString();
        }

        /// <summary>
        /// 指定时间段获取指定主机中各个告警级别的消息个数JSON字符串列表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="hostId"></param>
        /// <param name="sTime"></param>
        /// <param name="eTime"></param>
        /// <returns></returns>
        public string GetWarnMessagsLevleCount(Context ctx, string hostId, DateTime sTime, DateTime eTime)
        {
            Context hcCtx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // sTime and eTime are plain DateTime values here and cannot be null, unlike in
            // GetWarnMessagsCount.
            JSONArray array = HCMonitorWarnMsgServiceHelper.GetWarnMessagsLevleCount(hcCtx, hostId, sTime, eTime);
            return array.ToJSONString();
        }

        /// <summary>
        /// 指定时间段获取指定主机中告警消息个数JSON字符串列表
        /// </summary>
        /// <param name="jsonParamter"></param>
        /// <returns></returns>
        public string GetWarnMessagsCount(string jsonParamter)
        {
            JSONObject paramsObject = JSONObject.Parse(jsonParamter);
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);

            // Missing or null keys come back as null. For example, {"hostId":"h1"} yields hostId
            // "h1" with both times null, and the helper then decides how an open time window is
            // treated.
            var hostId = this.GetValue<string>(paramsObject,"hostId");
            var sTime = this.GetValue<DateTime?>(paramsObject, "sTime");
            var eTime = this.GetValue<DateTime?>(paramsObject, "eTime");

            JSONArray array = HCMonitorWarnMsgServiceHelper.GetWarnMessagsCount(ctx, hostId, sTime, eTime);
            return array.ToJSONString();
        }

        /// <summary>
        /// Reads a key from the parsed JSON object, which is passed as a Dictionary&lt;string,
        /// object&gt;. It returns default(T) when the key is absent or its value is null. Otherwise
        /// it does a direct cast with no conversion, so the stored object must already be a T. For
        /// example, T string with stored "h1" gives "h1", and a missing key gives null.
        /// </summary>
        public T GetValue<T>(Dictionary<string,object> dic , string key)
        {
            if(!dic.ContainsKey(key))
            {
                return default(T);
            }

            var value = dic[key];
            if(value == null)
            {
                return default(T);
            }

            return (T)value;
        }
    }
}
