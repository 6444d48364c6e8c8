// Stand-in for the platform's health-center helpers: server nodes, warn messages, commands run on a
// node, schedules, schemes, parameter infos, plug-ins, upload data, data versions and the DCC link.
// Everything is read from and written to PlatformState.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.BusinessEntity.CloudHealthCenter;
using Kingdee.BOS.Core.SysConfig.Entiy;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.JSON;
using Kingdee.BOS.StandIn;

namespace Kingdee.BOS.MC.ServiceHelper
{
    public static class DeployServiceHelper
    {
        public static List<AppHostNode> GetAppHostNodeList(Context ctx, bool withParent)
        {
            List<AppHostNode> nodes = PlatformState.Current.Nodes;
            foreach (AppHostNode node in nodes)
            {
                node.Parent = withParent ? nodes.FirstOrDefault(n => n.ID == node.ParentId) : null;
            }
            return nodes.ToList();
        }
    }

    public static class HCMonitorWarnMsgServiceHelper
    {
        private static List<WarnMessage> Messages { get { return PlatformState.Current.WarnMessages; } }

        // A negative status, type or level and an empty host match every message.
        private static IEnumerable<WarnMessage> Filter(string hostId, int readStatus, int warnType, int warnLevel)
        {
            return Messages.Where(m => (string.IsNullOrEmpty(hostId) || m.HostId == hostId) && (readStatus < 0 || m.ReadStatus == readStatus)
                && (warnType < 0 || m.WarnType == warnType) && (warnLevel < 0 || m.WarnLevel == warnLevel));
        }

        private static IEnumerable<WarnMessage> Between(string hostId, DateTime? start, DateTime? end)
        {
            return Filter(hostId, -1, -1, -1).Where(m => (start == null || m.Time >= start) && (end == null || m.Time <= end));
        }

        public static void UpdateMessagsReadedStatus(Context ctx, int id)
        {
            foreach (WarnMessage message in Messages.Where(m => m.Id == id))
            {
                message.ReadStatus = 1;
            }
        }

        public static JSONObject GetMessagsCount(Context ctx, string hostId, int readStatus, int warnType, int warnLevel)
        {
            return new JSONObject { { "Count", Filter(hostId, readStatus, warnType, warnLevel).Count() } };
        }

        public static JSONArray GetTopCountMessags(Context ctx, int topCount, string hostId, int readStatus, int warnType, int warnLevel)
        {
            JSONArray array = new JSONArray();
            array.AddRange(Filter(hostId, readStatus, warnType, warnLevel).OrderByDescending(m => m.Time).Take(topCount)
                .Select(m => new JSONObject { { "Id", m.Id }, { "HostId", m.HostId }, { "ReadStatus", m.ReadStatus }, { "WarnType", m.WarnType }, { "WarnLevel", m.WarnLevel }, { "Time", m.Time }, { "Content", m.Content } }));
            return array;
        }

        private static JSONArray CountBy(IEnumerable<WarnMessage> messages, string name, Func<WarnMessage, int> key)
        {
            JSONArray array = new JSONArray();
            array.AddRange(messages.GroupBy(key).OrderBy(g => g.Key).Select(g => new JSONObject { { name, g.Key }, { "Count", g.Count() } }));
            return array;
        }

        public static JSONArray GetWarnMessagsLevleCount(Context ctx, string hostId, DateTime start, DateTime end)
        {
            return CountBy(Between(hostId, start, end), "WarnLevel", m => m.WarnLevel);
        }

        public static JSONArray GetWarnMessagsCount(Context ctx, string hostId, DateTime? start, DateTime? end)
        {
            return CountBy(Between(hostId, start, end), "WarnType", m => m.WarnType);
        }
    }

    public static class HealthCenterServiceHelper
    {
        private static PlatformState State { get { return PlatformState.Current; } }

        public static ResultInfo<string> ExcuteCommad(Context ctx, string command, Dictionary<string, string> parameters)
        {
            CommandTask task = new CommandTask { TaskId = ObjectId.New14BitId(), Command = command, Parameters = parameters };
            State.Commands.Add(task);
            return new ResultInfo<string>("", task.TaskId, true);
        }

        public static ResultInfo SetExcuteCommadResult(Context ctx, string taskId, ResultInfo<string> result)
        {
            CommandTask task = State.Commands.FirstOrDefault(t => t.TaskId == taskId);
            if (task == null)
            {
                return new ResultInfo { Successful = false, Message = "任务不存在：" + taskId };
            }
            task.Result = result;
            return new ResultInfo { Successful = true, Message = "" };
        }

        public static ResultInfo<JSONArray> GetHealthCenterDatas(Context ctx, string hostId, string hostType, string dataType, Dictionary<string, string> parameters)
        {
            JSONArray array = new JSONArray();
            array.AddRange(State.HealthData.Where(d => d.HostId == hostId && d.HostType == hostType && d.DataType == dataType)
                .Select(d => new JSONObject().Merge(d.Data)));
            return new ResultInfo<JSONArray>("", array, true);
        }

        private static JSONObject Merge(this JSONObject target, IDictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> value in values)
            {
                target[value.Key] = value.Value;
            }
            return target;
        }

        public static ResultInfo<JSONObject> GetProductInfos(Context ctx)
        {
            JSONObject products = new JSONObject();
            foreach (KDSimpleProductRow product in State.Products)
            {
                products[product.Number] = new JSONObject { { "Name", product.Name }, { "Version", product.Version } };
            }
            return new ResultInfo<JSONObject>("", products, true);
        }

        public static ResultInfo<JSONObject> GetCloudReportData(Context ctx, bool isOnline)
        {
            JSONObject report = new JSONObject
            {
                { "IsOnline", isOnline },
                { "DataCenterCount", State.DataCenters.Count(dc => dc.Id != "999") },
                { "NodeCount", State.Nodes.Count },
                { "UnreadWarnCount", State.WarnMessages.Count(m => m.ReadStatus == 0) },
                { "PendingUploadCount", State.UploadData.Count(d => !d.Finished) }
            };
            return new ResultInfo<JSONObject>("", report, true);
        }
    }

    public static class MonitoringScheduleServiceHelper
    {
        public static bool UpdateScheduleRunOut(Context ctx, Schedule schedule)
        {
            Schedule row = PlatformState.Current.Schedules.FirstOrDefault(s => s.Id == schedule.Id);
            if (row == null || row.IsRunOut)
            {
                return false;
            }
            row.IsRunOut = true;
            return true;
        }

        public static List<Schedule> GetScheduleList(Context ctx, string hostId)
        {
            return PlatformState.Current.Schedules.Where(s => s.HostId == hostId).ToList();
        }
    }

    public static class MonitoringServiceHelper
    {
        public static List<MonitoringSchemeInfo> GetAllSchemeInfo(Context ctx, int category, string tagId)
        {
            return PlatformState.Current.Schemes.Where(s => s.Category == category && (string.IsNullOrEmpty(tagId) || s.TagId == tagId)).ToList();
        }

        public static List<AbstarctDataCenterInfo> GetDataCenterInfos(Context ctx, int category, string tagId)
        {
            return PlatformState.Current.DataCenters.Where(dc => dc.Id != "999").Cast<AbstarctDataCenterInfo>().ToList();
        }

        public static Dictionary<string, List<ParameterInfo>> GetParameterInfos(Context ctx, int category, string tagId)
        {
            return PlatformState.Current.ParameterInfos.Where(p => p.Category == category && (string.IsNullOrEmpty(tagId) || p.TagId == tagId))
                .GroupBy(p => p.Group).ToDictionary(g => g.Key, g => g.ToList());
        }
    }

    public static class UploadDataServiceHelper
    {
        private static List<UploadDataRow> Rows { get { return PlatformState.Current.UploadData; } }

        public static List<UploadPluginInfo> GetAllPluginInfos(Context ctx, string hostId)
        {
            return PlatformState.Current.Plugins.Where(p => string.IsNullOrEmpty(hostId) || p.HostId == hostId).ToList();
        }

        public static string SendUpCloudData(Context ctx, string dataArrayJson)
        {
            JSONArray ids = new JSONArray();
            foreach (object data in JSONArray.Parse(dataArrayJson))
            {
                UploadDataRow row = new UploadDataRow { Id = ObjectId.New14BitId(), Data = data };
                Rows.Add(row);
                ids.Add(row.Id);
            }
            return ids.ToJSONString();
        }

        public static string StartSendCloudDataTask(Context ctx, string[] args)
        {
            string taskId = ObjectId.New14BitId();
            PlatformState.Current.SendTasks.Add(taskId + ":" + string.Join(",", args ?? new string[0]));
            return new JSONObject { { "TaskId", taskId }, { "PendingCount", Rows.Count(r => !r.Finished && !r.Locked) } }.ToJSONString();
        }

        public static string GetUpCloudDatasAndLock(Context ctx, int maxCount)
        {
            JSONArray array = new JSONArray();
            foreach (UploadDataRow row in Rows.Where(r => !r.Finished && !r.Locked).Take(maxCount).ToList())
            {
                row.Locked = true;
                array.Add(new JSONObject { { "Id", row.Id }, { "Data", row.Data } });
            }
            return array.ToJSONString();
        }

        private static ResultInfo Update(string[] dataIds, Action<UploadDataRow> change)
        {
            List<UploadDataRow> rows = Rows.Where(r => dataIds.Contains(r.Id)).ToList();
            rows.ForEach(change);
            bool all = rows.Count == dataIds.Length;
            return new ResultInfo { Successful = all, Message = all ? "" : "部分数据不存在" };
        }

        public static ResultInfo UpdateSendDataFinish(Context ctx, string[] dataIds)
        {
            return Update(dataIds, r => { r.Finished = true; r.Locked = false; });
        }

        public static ResultInfo UpdateSendDataUnLock(Context ctx, string[] dataIds)
        {
            return Update(dataIds, r => r.Locked = false);
        }
    }

    public static class DataVerServiceHelper
    {
        public static Dictionary<string, string> GetAllVerInfos(Context ctx, string tagId)
        {
            return PlatformState.Current.DataVersions.Where(v => string.IsNullOrEmpty(tagId) || v.TagId == tagId).GroupBy(v => v.Key).ToDictionary(g => g.Key, g => g.Last().Version);
        }
    }

    public static class DCCConnectorServiceHelper
    {
        public static ResultInfo SendToDCC(Context ctx, CollectedData data)
        {
            PlatformState.Current.DCCData.Add(data);
            return new ResultInfo { Successful = true, Message = "" };
        }

        public static string IsConnectToDCC(Context ctx, string id)
        {
            return PlatformState.Current.DCCData.Any(d => d.Id == id).ToString().ToLowerInvariant();
        }
    }
}
