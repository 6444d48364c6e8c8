/*
 * Runs the health-center services against the shared in-memory state and checks both their answers
 * and what they leave in that state. The constructor seeds every test with the same two nodes and
 * three warning messages. The tests cover collected data and data versions, warning counts, server
 * nodes and commands, monitoring schedules and schemes, and the upload queue. Each expected count
 * or order below is worked out from those seeded rows plus the rows that test adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.BusinessEntity.CloudHealthCenter;
using Kingdee.BOS.Core.SysConfig.Entiy;
using Kingdee.BOS.MC.ServiceFacade.ServicesStub.HealthCenter;
using Kingdee.BOS.StandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    public class HealthCenterTests : ServiceTests
    {
        /// <summary>
        /// Seeds n1 as master with n2 as its child, plus three warnings. Message 1 is on n1, type
        /// 1, level 1, dated 1 December. Message 2 is on n1, type 2, level 2, dated 2 December.
        /// Message 3 is on n2, type 1, level 2, dated 3 December. xUnit builds a new instance for
        /// each test, so this runs before every test.
        /// </summary>
        public HealthCenterTests()
        {
            State.Nodes.Add(new AppHostNode { ID = "n1", HostName = "web01", IsMaster = true, Name = "主节点" });
            State.Nodes.Add(new AppHostNode { ID = "n2", ParentId = "n1", HostName = "app01", Name = "应用节点" });
            State.WarnMessages.Add(new WarnMessage { Id = 1, HostId = "n1", WarnType = 1, WarnLevel = 1, Time = new DateTime(2026, 12, 1) });
            State.WarnMessages.Add(new WarnMessage { Id = 2, HostId = "n1", WarnType = 2, WarnLevel = 2, Time = new DateTime(2026, 12, 2) });
            State.WarnMessages.Add(new WarnMessage { Id = 3, HostId = "n2", WarnType = 1, WarnLevel = 2, Time = new DateTime(2026, 12, 3) });
        }

        [Fact]
        public void DCCAndDataVersions()
        {
            var dcc = new DCCConnectorService(KD);
            // The connection check for "c1" is expected to answer the string "false" until data
            // with Id "c1" has been sent, and "true" afterwards.
            Assert.Equal("false", dcc.IsConnectToDCC(Mgmt, "c1"));
            Assert.True(dcc.SendToDCC(new CollectedData { Id = "c1", Data = "{}" }).Successful);
            Assert.Equal("true", dcc.IsConnectToDCC(Mgmt, "c1"));
            State.DataVersions.Add(new DataVerRow { TagId = "db", Key = "schema", Version = "3" });
            // A version row added under tag "db" is read back keyed by its Key. A tag with no rows
            // is expected to give an empty dictionary rather than fail.
            Assert.Equal("3", new DataVerService(KD).GetAllVerInfos("db")["schema"]);
            Assert.Empty(new DataVerService(KD).GetAllVerInfos("other"));
        }

        [Fact]
        public void WarnMessages()
        {
            var service = new HCMonitorWarnMsgService(KD);
            // With an empty host and these arguments, all three seeded messages are counted.
            Assert.Equal(3, (int)JObject.Parse(service.GetMessagsCount("", 0, -1, -1))["Count"]);
            Assert.True(service.UpdateMessagsReadedStatus(Mgmt, 1).Successful);
            // Once message 1 has been marked read, n1 is expected to count 1. That is message 2,
            // because message 3 belongs to n2.
            Assert.Equal(1, (int)JObject.Parse(service.GetMessagsCount("n1", 0, -1, -1))["Count"]);
            // Of all hosts, the top 2 are expected as 3 then 2. That order is both descending Id
            // and descending date, and message 1, the oldest, falls outside the limit.
            Assert.Equal(new[] { 3, 2 }, JArray.Parse(service.GetTopCountMessags(2, "", -1, -1, -1)).Select(m => (int)m["Id"]));
            // Counts n1's December messages by level: message 1 gives level 1 and message 2 gives
            // level 2, one each. Message 1 still counts here even though it was marked read.
            var levels = JArray.Parse(service.GetWarnMessagsLevleCount(Mgmt, "n1", new DateTime(2026, 12, 1), new DateTime(2026, 12, 31)));
            Assert.Equal(new[] { "1:1", "2:1" }, levels.Select(l => l["WarnLevel"] + ":" + l["Count"]));
        }

        [Fact]
        public void WarnMessageCountTakesJSONParametersAndDefaultsMissingKeys()
        {
            var service = new HCMonitorWarnMsgService(KD);
            // An empty JSON object leaves every filter at its default. Type 1 then holds messages
            // 1 and 3, and type 2 holds message 2.
            var all = JArray.Parse(service.GetWarnMessagsCount("{}"));
            Assert.Equal(new[] { "1:2", "2:1" }, all.Select(l => l["WarnType"] + ":" + l["Count"]));
            // Host n1 from 2 December leaves only message 2. Message 1 is dated earlier and
            // message 3 is on n2.
            var some = JArray.Parse(service.GetWarnMessagsCount("{\"hostId\":\"n1\",\"sTime\":\"2026-12-02T00:00:00\"}"));
            Assert.Equal("2:1", some.Select(l => l["WarnType"] + ":" + l["Count"]).Single());
        }

        [Fact]
        public void ServerNodesAndCommands()
        {
            var service = new HealthCenterService(KD);
            var nodes = JArray.Parse(service.GetServerNodesInfo("{}").Result);
            // The expected strings mean nodes come back in seeded order, IsMaster arrives as 1 or
            // 0, and n1's missing ParentId reads as empty.
            Assert.Equal(new[] { "n1::1", "n2:n1:0" }, nodes.Select(n => n["ID"] + ":" + n["ParentId"] + ":" + n["IsMaster"]));

            // The command's JSON parameters are stored as a new task, and the answer's Result
            // field carries the task id used to report back.
            var accepted = JObject.Parse(service.ExcuteCommad("restart", "{\"host\":\"n2\"}"));
            string taskId = (string)accepted["Result"];
            Assert.Equal("n2", State.Commands.Single().Parameters["host"]);
            // Reporting for a known task id stores the result on that task and answers with "true"
            // in its text. An unknown id is expected to answer "false".
            Assert.Contains("true", service.SetExcuteCommadResult(taskId, new ResultInfo<string>("", "done", true)));
            Assert.Equal("done", State.Commands.Single().Result.Result);
            Assert.Contains("false", service.SetExcuteCommadResult("unknown", new ResultInfo<string>("", "x", true)));

            State.HealthData.Add(new HealthDataRow { HostId = "n1", HostType = "web", DataType = "cpu", Data = new Dictionary<string, object> { { "value", 42 } } });
            // The row matching host, host type and data type comes back as an array whose single
            // element is its Data dictionary.
            Assert.Equal(42, (int)JArray.Parse(service.GetHealthCenterDatas("n1", "web", "cpu", "{}").Result).Single()["value"]);
            State.Products.Add(new KDSimpleProductRow { Number = "ERP", Name = "云", Version = "8.1" });
            // Products are expected keyed by their Number.
            Assert.Equal("8.1", (string)JObject.Parse(service.GetProductInfos())["ERP"]["Version"]);
            // NodeCount 2 is the two seeded nodes.
            Assert.Equal(2, (int)JObject.Parse(service.GetCloudReportData())["NodeCount"]);
        }

        [Fact]
        public void Monitoring()
        {
            State.Schedules.Add(new Schedule { Id = "sc1", HostId = "n1", Name = "巡检" });
            State.Schemes.Add(new MonitoringSchemeInfo { Id = "sm1", Category = 1, TagId = "db" });
            State.ParameterInfos.Add(new ParameterInfo { Group = "CPU", Key = "Threshold", Value = "90", Category = 1, TagId = "db" });
            var schedules = new MonitoringScheduleService(KD);
            Assert.Equal("sc1", schedules.GetScheduleList("n1").Single().Id);
            // The first run-out update for schedule sc1 succeeds, and a second one for the same
            // schedule is expected to fail.
            Assert.True(schedules.UpdateScheduleRunOut(new Schedule { Id = "sc1" }));
            Assert.False(schedules.UpdateScheduleRunOut(new Schedule { Id = "sc1" }));
            var monitoring = new MonitoringService(KD);
            Assert.Equal("sm1", monitoring.GetAllSchemeInfo(1, "db").Single().Id);
            // Schemes are filtered by both category and tag, so category 2 under "db" finds
            // nothing.
            Assert.Empty(monitoring.GetAllSchemeInfo(2, "db"));
            Assert.Equal(2, monitoring.GetDataCenterInfos(1, "db").Count);
            // Parameter infos are grouped by their Group.
            Assert.Equal("90", monitoring.GetParameterInfos(1, "db")["CPU"].Single().Value);
        }

        [Fact]
        public void UploadDataIsLockedWhileHandedOutAndNeverSentTwiceOnceFinished()
        {
            State.Plugins.Add(new UploadPluginInfo { Id = "p1", HostId = "n1" });
            var service = new UploadDataService(KD);
            Assert.Equal("p1", service.GetAllPluginInfos("n1").Single().Id);
            // Each posted JSON item gets an id, and both items are then pending.
            var ids = JArray.Parse(service.SendUpCloudData("[{\"cpu\":1},{\"cpu\":2}]")).Select(i => (string)i).ToArray();
            Assert.Equal(2, (int)JObject.Parse(service.StartSendCloudDataTask(new[] { "now" }))["PendingCount"]);

            // Locking with a limit of 1 hands out only the first item. The next call, even with a
            // limit of 5, gets only the second, because the first is still locked. A third call
            // gets nothing.
            var first = JArray.Parse(service.GetUpCloudDatasAndLock(1));
            Assert.Equal(ids[0], (string)first.Single()["Id"]);
            Assert.Equal(ids[1], (string)JArray.Parse(service.GetUpCloudDatasAndLock(5)).Single()["Id"]);
            Assert.Empty(JArray.Parse(service.GetUpCloudDatasAndLock(5)));
            // After unlocking the second item and finishing the first, only the second can be
            // handed out again.
            Assert.True(service.UpdateSendDataUnLock(new[] { ids[1] }).Successful);
            Assert.True(service.UpdateSendDataFinish(new[] { ids[0] }).Successful);
            Assert.Equal(ids[1], (string)JArray.Parse(service.GetUpCloudDatasAndLock(5)).Single()["Id"]);
            // Unlocking both still hands out only the second item, because a finished item stays
            // out of the queue even when unlocked.
            Assert.True(service.UpdateSendDataUnLock(ids).Successful);
            Assert.Equal(ids[1], (string)JArray.Parse(service.GetUpCloudDatasAndLock(5)).Single()["Id"]);
            // Finishing an id that was never queued is expected to fail.
            Assert.False(service.UpdateSendDataFinish(new[] { "unknown" }).Successful);
        }
    }
}
