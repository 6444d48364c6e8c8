/*
 * Serves health-center operations under the management data center context. It lists app host
 * nodes as JSON, runs a named command on a server, records a command result by task id, fetches
 * health data by host and data type, and returns product and cloud report data. String parameters
 * arrive as a JSON object, which DeserializeDictionary flattens into a string-to-string
 * dictionary, or null when the object has no keys. Results leave either as a ResultInfo<string>
 * carrying JSON text or as a string serialized by KDObjectConverter. Only GetServerNodesInfo
 * catches exceptions and turns them into an unsuccessful ResultInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.Log;
using Kingdee.BOS.WebApi.Client;
using Kingdee.BOS.JSON;
using Kingdee.BOS.ServiceHelper.HealthCenter;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.BusinessEntity.CloudHealthCenter;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.ServiceHelper.Base;
using Kingdee.BOS.ManagementService;
using Kingdee.BOS.Core.SysConfig.Serivce;
using Kingdee.BOS.Npgsql;
using Kingdee.BOS.ServiceHelper.Deploy;
using Kingdee.BOS.ConnectionManagement.Funclib;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub.HealthCenter
{
    /// <summary>
    /// 数据库管理中心-数据中心设置服务实现类
    /// </summary>
    public class HealthCenterService : KDBaseService
    {
        public HealthCenterService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 获取所有服务器节点信息
        /// </summary>
        /// <param name="strJsonParamters"></param>
        /// <returns></returns>
        public ResultInfo<string> GetServerNodesInfo(string strJsonParamters)
        {
            // Parsing runs before the try block, so a parse error reaches the caller as an
            // exception rather than as an unsuccessful ResultInfo.
            DeserializeDictionary(strJsonParamters);

            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);

            try
            {
                var nodes = DeployServiceHelper.GetAppHostNodeList(ctx, true);
                JSONArray results = ConvertJSON(nodes);
                // On success the message is empty and Result holds the node array as JSON text.
                return new ResultInfo<string>(string.Empty, results.ToJSONString(), true);
            }
            catch (Exception ex)
            {
                // The error is logged under the "HC" category, and only the exception message is
                // returned, with Successful false.
                Logger.Error("HC", "GetServerNodesInfo is error.", ex);
                return new ResultInfo<string>() { Successful = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 将节点转化成JSON串
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        private JSONArray ConvertJSON(List<AppHostNode> nodes)
        {
            // Builds one JSON object per node, in list order; an empty node list gives "[]".
            JSONArray results = new JSONArray();
            JSONObject result;
            foreach (AppHostNode node in nodes)
            {
                result = new JSONObject();
                result["ID"] = node.ID;
                result["HostType"] = node.HostType;
                result["HostName"] = node.HostName;
                result["DBServerType"] = node.DBServerType;
                result["IP4"] = node.IP4;
                // Stored as 1 or 0 rather than a boolean, and only a true value maps to 1.
                result["IsMaster"] = node.IsMaster == true ? 1 : 0;
                result["Name"] = node.Name;
                // Nodes without a parent get "" for ParentId, so the key is always present and
                // root nodes are recognized by the empty string.
                result["ParentId"] = node.Parent != null ? node.Parent.ID : "";

                results.Add(result);
            }
            return results;
        }

        /// <summary>
        /// 执行某个服务器命令
        /// </summary>
        /// <param name="command"></param>
        /// <param name="strJsonParamters"></param>
        /// <returns></returns>
        public string ExcuteCommad(string command, string strJsonParamters)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);

            // The dictionary is null when the JSON object has no keys, and the helper receives
            // that null.
            Dictionary<string, string> jsonParamters = DeserializeDictionary(strJsonParamters);
            ResultInfo<string> resultInfo = HealthCenterServiceHelper.ExcuteCommad(ctx, command, jsonParamters);
            // The whole ResultInfo is serialized, so the caller gets the message and success flag
            // along with the result.
            return KDObjectConverter.SerializeObject(resultInfo);
        }

        /// <summary>
        /// 设置命令执行的结果
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public string SetExcuteCommadResult(string taskId, ResultInfo<string> result)
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);

            // Records a command outcome reported back for taskId, and returns the helper's
            // ResultInfo serialized to a string.
            ResultInfo resultInfo = HealthCenterServiceHelper.SetExcuteCommadResult(ctx, taskId, result);
            return KDObjectConverter.SerializeObject(resultInfo);
        }

        /// <summary>
        /// 获取健康中心的一些数据
        /// </summary>
        /// <param name="hostid"></param>
        /// <param name="hostType"></param>
        /// <param name="dataType"></param>
        /// <param name="strJsonParamters"></param>
        /// <returns></returns>
        public ResultInfo<string> GetHealthCenterDatas(string hostid, string hostType, string dataType, string strJsonParamters)        
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);

            Dictionary<string, string> jsonParamters = DeserializeDictionary(strJsonParamters);
            ResultInfo<JSONArray> resultInfo = HealthCenterServiceHelper.GetHealthCenterDatas(ctx, hostid, hostType, dataType, jsonParamters);
            // Copies the result, message and flag into a string-typed ResultInfo. Result is turned
            // into its JSON text, so the helper must return a non-null array.
            return new ResultInfo<string>() { Result = resultInfo.Result.ToJSONString(), Message = resultInfo.Message, Successful = resultInfo.Successful };
        }

        /// <summary>
        /// 获取所有的产品信息
        /// </summary>
        /// <returns></returns>
        public string GetProductInfos()
        {
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            ResultInfo<JSONObject> resultInfo = HealthCenterServiceHelper.GetProductInfos(ctx);
            // Only the JSON of Result reaches the caller; the helper's message and success flag
            // are not passed on.
            return resultInfo.Result.ToJSONString();
        }

        /// <summary>
        /// 获取云报的数据
        /// </summary>
        /// <returns></returns>
        public string GetCloudReportData(bool isOnline = true)
        {
            // isOnline defaults to true when the caller omits it, and it goes to the helper
            // unchanged.
            Context ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
            ResultInfo<JSONObject> resultInfo = HealthCenterServiceHelper.GetCloudReportData(ctx, isOnline);
            return resultInfo.Result.ToJSONString();
        }

        /// <summary>
        /// 反序列化成Dictionary类型
        /// </summary>
        /// <param name="strJsonParamters"></param>
        /// <returns></returns>
        private Dictionary<string,string> DeserializeDictionary(string strJsonParamters)
        {
            JSONObject jsonObject = JSONObject.Parse(strJsonParamters);
            // An object with no keys yields null rather than an empty dictionary, so every
            // consumer of the result must accept null.
            if(jsonObject.Count<1)
            {
                return null;
            }

            Dictionary<string, string> jsonParamters = new Dictionary<string, string>();
            foreach (var kvp in jsonObject)
            {
                // Each value is flattened with ToString, so numbers and nested objects arrive as
                // text; for example, {"a":1} becomes the entry a -> "1".
                jsonParamters[kvp.Key] = kvp.Value.ToString();
            }

            return jsonParamters;
        }
    }
}
