/*
 * Moves collected health data to the cloud platform. It lists upload plugins for a host, sends a
 * JSON data array, starts the send task, fetches a batch of pending data while locking it, and
 * marks ids as sent or unlocks them. Each method fetches the management data center context on
 * each call and returns UploadDataServiceHelper's result as-is. GetUpCloudDatasAndLock locks the
 * data it returns, UpdateSendDataFinish marks given ids as sent, and UpdateSendDataUnLock releases
 * the lock on given ids.
 */
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Contracts.WS;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.ServiceHelper.Application;
using Kingdee.BOS.ServiceHelper.Base;
using Kingdee.BOS.WebApi.Client;
using System.Collections.Generic;
using Kingdee.BOS.BusinessEntity.CloudHealthCenter;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.JSON;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub.HealthCenter
{
    /// <summary>
    /// 数据上送云平台的服务实现类
    /// </summary>
    public class UploadDataService : KDBaseService
    {
        public UploadDataService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 获取所有的插件信息
        /// </summary>
        /// <returns></returns>
        public List<UploadPluginInfo> GetAllPluginInfos(string hostId)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            return UploadDataServiceHelper.GetAllPluginInfos(ctx, hostId);
        }

        /// <summary>
        /// 发送数据上送云平台API
        /// </summary>
        /// <param name="dataArrayJson"></param>
        /// <returns></returns>
        public string SendUpCloudData(string dataArrayJson)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // dataArrayJson is forwarded without parsing; any check of its shape happens in the
            // helper.
            return UploadDataServiceHelper.SendUpCloudData(ctx, dataArrayJson);
        }

        /// <summary>
        /// 开始上送数据至云平台的任务
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public string StartSendCloudDataTask(string[] args)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // The argument array is forwarded unchanged, and the helper's string is the only
            // result.
            return UploadDataServiceHelper.StartSendCloudDataTask(ctx, args);
        }

        /// <summary>
        /// 获取需要上送云平台的数据并进行加锁
        /// </summary>
        /// <param name="maxCount"></param>
        /// <returns></returns>
        public string GetUpCloudDatasAndLock(int maxCount)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // maxCount is passed to the helper as the batch limit, and values such as zero or
            // negative are not checked here.
            return UploadDataServiceHelper.GetUpCloudDatasAndLock(ctx, maxCount);
        }

        /// <summary>
        /// 修改数据为上送成功的状态
        /// </summary>
        /// <param name="dataIds"></param>
        /// <returns></returns>
        public ResultInfo UpdateSendDataFinish(string[] dataIds)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // Takes ids of data that has been sent and has the helper mark them finished; the
            // helper's ResultInfo is returned unchanged.
            return UploadDataServiceHelper.UpdateSendDataFinish(ctx, dataIds);
        }

        /// <summary>
        /// 将需要上送云平台的数据解锁
        /// </summary>
        /// <param name="dataIds"></param>
        /// <returns></returns>
        public ResultInfo UpdateSendDataUnLock(string[] dataIds)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // Releases the lock on the given ids so the data can be picked up again by a later
            // GetUpCloudDatasAndLock.
            return UploadDataServiceHelper.UpdateSendDataUnLock(ctx, dataIds);
        }

    }
}
