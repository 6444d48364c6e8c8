/*
 * Exercises ManagementCenterService against the shared State and context that ServiceTests
 * provides. The tests cover metadata and permission version caches, data-centre lookups, refused
 * licence calls, deploy sites, tenants, schedule slots and stored parameters. The Service property
 * builds a new service on every access. Anything a test relies on between calls therefore lives in
 * State, which tests seed directly, or in static fields such as backgroundJobSignIn. Expected
 * values such as data-centre numbers 002 and 001 or versions 8.0.0 and 8.1.0 come from what State
 * already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kingdee.BOS;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.MC.ServiceFacade.KDServiceEntity;
using Kingdee.BOS.MC.ServiceFacade.ServicesStub;
using Kingdee.BOS.StandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    public class ManagementCenterTests : ServiceTests
    {
        /// <summary>
        /// No instance field carries over from one call to the next, because each access wraps KD
        /// in a fresh service.
        /// </summary>
        private ManagementCenterService Service
        {
            get { return new ManagementCenterService(KD); }
        }

        [Fact]
        public void MetadataVersionCache()
        {
            // The form id list mixes a real id with an empty and a null one, and the update still
            // returns true.
            Assert.True(Service.UpdateFormTypeVersion2MCAppCache(new MetaVersionCacheParam { CacheAraeKey = "areaA", Formids = L("BD_Material", "", null), ModelTypeId = 1, Version = "v2" }));
            // Lookups ignore case in both the area key and the form id: "AREAA"/"bd_material" find
            // the entry stored under "areaA"/"BD_Material". A different model type (0) finds
            // nothing and gives "" rather than null.
            Assert.Equal("v2", Service.GetFormTypeVersionFromMCAppCache("AREAA", "bd_material", 1));
            Assert.Equal("", Service.GetFormTypeVersionFromMCAppCache("areaA", "BD_Material", 0));
            Assert.True(Service.ClearMCFormTypeVersionCache("areaA"));
            Assert.Equal("", Service.GetFormTypeVersionFromMCAppCache("areaA", "BD_Material", 1));

            // Region caches are keyed "region/area", so clearing r1 and a1 removes the "r1/a1"
            // entry and leaves Caches empty.
            State.Caches["r1/a1"] = new Dictionary<string, string> { { "k", "v" } };
            Assert.True(Service.ClearRegionAreaCache("r1", "a1"));
            Assert.Empty(State.Caches);
        }

        [Fact]
        public void AsyncMetaCacheReturnsWhatDiffersPlusWhatIsUnknown()
        {
            Service.UpdateFormTypeVersion2MCAppCache(new MetaVersionCacheParam { CacheAraeKey = "areaB", Formids = L("changed", "equal"), Version = "v1" });
            // The second update moves only "changed" to v2, while "equal" stays at v1.
            Service.UpdateFormTypeVersion2MCAppCache(new MetaVersionCacheParam { CacheAraeKey = "areaB", Formids = L("changed"), Version = "v2" });
            var asked = new Dictionary<string, string> { { "changed", "v1" }, { "equal", "v1" }, { "unknown", "v0" } };
            // Traced: "changed" is asked at v1 but stored at v2, so it comes back as v2. "equal"
            // matches at v1 and is left out. "unknown" is not stored, so it comes back with the
            // caller's own v0.
            var answer = Service.AsyncMetaCacheFromMC("areaB", asked);
            Assert.Equal(new Dictionary<string, string> { { "changed", "v2" }, { "unknown", "v0" } }, answer);

            var nothing = new Dictionary<string, string> { { "x", "1" } };
            var empty = Service.AsyncMetaCacheFromMC("no-such-area", nothing);
            Assert.Empty(empty);
            // An unknown area yields a new empty dictionary, not the caller's dictionary handed
            // back.
            Assert.NotSame(nothing, empty);
        }

        [Fact]
        public void PermissionVersions()
        {
            // Each update adds one to the stored version, starting from 0, and returns the new
            // value. A key never updated reads as 0.
            Assert.Equal(1, Service.UpdatePermissionVersion(Mgmt, "perm"));
            Assert.Equal(2, Service.UpdatePermissionVersion(Mgmt, "perm"));
            Assert.Equal(2, Service.GetPermissionVersion(Mgmt, "perm"));
            Assert.Equal(0, Service.GetPermissionVersion(Mgmt, "other"));
            // Only keys whose stored version differs from the caller's are returned: perm asked at
            // 1 with 2 stored gives {perm: 2}, and asked at 2 gives nothing.
            Assert.Equal(new Dictionary<string, int> { { "perm", 2 } }, Service.AsyncCacheFromMC(Mgmt, new Dictionary<string, int> { { "perm", 1 } }));
            Assert.Empty(Service.AsyncCacheFromMC(Mgmt, new Dictionary<string, int> { { "perm", 2 } }));
            Assert.Equal(2, Service.GetPermissionCacheVersionsFromMC(Mgmt)["perm"]);
        }

        [Fact]
        public void DataCenters()
        {
            // Seeds a third-party data centre with a password-length safe setting, a 1033 language
            // row for 100001 and one cloud storage account. The management centre MC and the
            // business centres 100001 (number 002) and 100002 (number 001) are expected to be in
            // State already.
            State.DataCenters.Add(new SqlServerDataCenterInfo { Id = "300001", Number = "T1", IsThird = true, SafeSetting = new Dictionary<string, object> { { "PwdLen", 8L } } });
            State.Languages.Add(new LanguageRow { DataCenterId = "100001", Number = "1033", Name = "English" });
            State.CloudStorageAccounts.Add(new Dictionary<string, object> { { "Account", "oss" } });
            Assert.Equal("MC", Service.GetManagementDataCenterInfo().Number);
            Assert.Equal("002", Service.GetBusinessDataCenterInfo(Mgmt, "100001").Number);
            // Results follow the order of the ids asked, not the numbers: 100001 gives 002 before
            // 100002 gives 001.
            Assert.Equal(new[] { "002", "001" }, Service.GetBusinessDataCenterInfoByIds(Mgmt, L("100001", "100002")).Select(d => d.Number));
            Assert.Equal(new[] { "100001", "100002" }, Service.GetAllBusinessDataCenterInfo(Mgmt, "").Select(d => d.Id));
            Assert.Equal("正式", Service.GetDataCenterContextByID("100002").DataCenterName);
            Assert.Equal("001", Service.GetDataCenterInfoForDBConnect("100002").Number);
            // Both business centres belong to site s1 under the Normal category, and none under
            // Test.
            Assert.Equal(new[] { "100001", "100002" }, Service.GetDataCenterList(Context.DataBaseCategory.Normal, "s1").Select(d => d.Id));
            Assert.Empty(Service.GetDataCenterList(Context.DataBaseCategory.Test, "s1"));
            Assert.Equal(2, Service.GetDataCenterListForSite(new DCListParam { SiteId = "s1" }).Count);
            Assert.Equal("8.0.0", Service.GetDataCenterVersion(new Context { DBId = "100002" }));
            Assert.Equal("8.1.0", Service.GetDataCenterVersionInfo("100001").Version);
            Assert.Equal("H1", Service.GetHostNumberByDataCenterId("100001"));
            Assert.Equal("T1", Service.GetThirdBusinessDataCenterFromMC("300001").Number);
            Assert.Single(Service.GetAllThirdBusinessDataCentersFromMC());
            // True only when a language row exists for that data centre and LCID: 1033 was seeded,
            // 2052 was not.
            Assert.True(Service.MLIsUsed("100001", 1033));
            Assert.False(Service.MLIsUsed("100001", 2052));
            Assert.Equal(8L, Service.GetDCSafeSetting(Mgmt, "300001")["PwdLen"]);
            Assert.Equal("oss", Service.GetCloudStroageAccountInfo().Single()["Account"]);
        }

        [Fact]
        public void LoginLanguagesSkipEmptyRowsAndRefuseUnknownDataCenters()
        {
            State.Languages.Add(new LanguageRow { DataCenterId = "100001", Number = "2052", Name = "中文" });
            // Rows with a null Number or a null Name are skipped, so of these three only 2052
            // becomes a login language.
            State.Languages.Add(new LanguageRow { DataCenterId = "100001", Number = null, Name = "无编号" });
            State.Languages.Add(new LanguageRow { DataCenterId = "100001", Number = "1033", Name = null });
            var languages = Service.GetDataCenterLoginLanguages("100001", DatabaseType.MS_SQL_Server, "zh-CN");
            Assert.Equal(2052, languages.Single().LCID);
            // An unknown data centre surfaces as a NullReferenceException whose message names the
            // id.
            var error = Assert.Throws<NullReferenceException>(() => Service.GetDataCenterLoginLanguages("nope", DatabaseType.MS_SQL_Server, "zh-CN"));
            Assert.Contains("nope", error.Message);
        }

        [Fact]
        public void KeysAndLicenceAreRefused()
        {
            State.TenantId = "T9";
            Assert.Equal("", Service.GetUserRegistrationCode(Mgmt));
            Assert.Equal(32, Service.GetSoftwareUniqueCode().Length);
            Assert.Equal("T9", Service.GetTenantId());
            // Key-code, management key-code and service-deadline checks all report failure, and
            // ResetLic answers with an empty string.
            Assert.False(Service.ValidateKeyCode().Successful);
            Assert.False(Service.ValidateMCKeyCode().Successful);
            Assert.Equal("", Service.ResetLic("T9"));
            Assert.False(Service.ServiceDeadlineValidate().Successful);
            Assert.False(Service.IsDeployAsPublicCloud(Mgmt));
            // The public-cloud flag is read from State on each call, so changing it changes the
            // next answer.
            State.IsPublicCloud = true;
            Assert.True(Service.IsDeployAsPublicCloud(Mgmt));
        }

        [Fact]
        public void AppServersInstallersAndDeploySites()
        {
            State.DeployItems.Add(new DeployItem { DataCenterId = "100001", HostName = "web01", SiteName = "ERP", DisplayName = "erp" });
            State.DeployItems.Add(new DeployItem { DataCenterId = "100002", HostName = "web02", SiteName = "ERP", DisplayName = "erp" });
            Assert.True(Service.RegistBusinessAppServer("web01", "127.0.0.1", "http://localhost/erp").Successful);
            Assert.True(Service.ValidateInstallerByParam(new ValidateInstallParam { Version = "8.1.0" }).Successful);
            // The installer check accepts version 8.1.0 and refuses 7.0.0.
            Assert.False(Service.ValidateInstallerByParam(new ValidateInstallParam { Version = "7.0.0" }).Successful);
            // The count is 2, matching the two business data centres in State.
            Assert.Equal(2, Service.GetMCInfo("token").DataCenterCount);
            // Deploy sites are filtered by data-centre id, so 100002 yields only web02.
            Assert.Equal("web02", Service.GetAllDeploySites("100002").Single().HostName);
            Assert.Equal(2, Service.GetDeploySites(Mgmt, "").Count);
        }

        [Fact]
        public void ISVs()
        {
            var isv = new ISV { Number = "ISV01", Name = "开发商" };
            Assert.True(Service.SaveISV(Mgmt, isv));
            Assert.Equal("ISV01", Service.GetISVList(Mgmt).Single().Number);
            // There is no current ISV until one is set. Setting an ISV whose Id "unknown" was
            // never saved is refused.
            Assert.Null(Service.GetCurrentISV(Mgmt));
            Assert.True(Service.SetCurrentISV(Mgmt, isv));
            Assert.Equal("开发商", Service.GetCurrentISV(Mgmt).Name);
            Assert.False(Service.SetCurrentISV(Mgmt, new ISV { Id = "unknown" }));
        }

        [Fact]
        public void Tenants()
        {
            // Tenant calls take and return JSON strings, so success is read from the Successful
            // property of the reply.
            var created = JObject.Parse(Service.CreateTenant("{\"TenantId\":\"T1\",\"Name\":\"租户\",\"Host\":\"t1.example\"}"));
            Assert.True((bool)created["Successful"]);
            // Creating a tenant again with an existing TenantId fails.
            Assert.False((bool)JObject.Parse(Service.CreateTenant("{\"TenantId\":\"T1\"}"))["Successful"]);
            Assert.True((bool)JObject.Parse(Service.UpdateTenant("{\"TenantId\":\"T1\",\"Host\":\"t1.new\"}"))["Successful"]);
            // Host lookup ignores case and finds the updated host. After the delete, the same host
            // gives "".
            Assert.Equal("T1", Service.GetTenantIdByHost("T1.NEW"));
            Assert.True((bool)JObject.Parse(Service.DeleteTenant("{\"TenantId\":\"T1\"}"))["Successful"]);
            Assert.Equal("", Service.GetTenantIdByHost("t1.new"));
        }

        [Fact]
        public void CRMCustomerInfo()
        {
            Service.SaveCRMCustInfo(new CRMServiceCustInfo { ProductCode = "P1", CustName = "客户" });
            Assert.Equal("客户", Service.GetCRMCustInfo("P1").CustName);
            // An unknown product code gives null.
            Assert.Null(Service.GetCRMCustInfo("P2"));
        }

        [Fact]
        public void ScheduleSlotIsClaimedKeptRefusedAndTakenOverWhenStale()
        {
            // Traced: jobA claims dcS and may claim it again. jobB is refused, and cancelling
            // jobB's sign does not free a slot that jobB never held.
            Assert.True(Service.CanGetScheduleByDataCenterId("dcS", "jobA", 10));
            Assert.True(Service.CanGetScheduleByDataCenterId("dcS", "jobA", 10));
            Assert.False(Service.CanGetScheduleByDataCenterId("dcS", "jobB", 10));
            Service.CancelSign("dcS", "jobB");
            Assert.False(Service.CanGetScheduleByDataCenterId("dcS", "jobB", 10));

            // Sign-in times live in a private static dictionary keyed by job, so they outlive
            // service instances. The test reaches the dictionary by reflection and backdates
            // jobA's entry by 16 minutes.
            var signIn = (Dictionary<string, DateTime>)typeof(ManagementCenterService).GetField("backgroundJobSignIn", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            signIn["jobA"] = DateTime.Now.AddMinutes(-16);
            // With jobA's sign 16 minutes old and 10 passed in, jobB takes the slot over and jobA
            // is refused. Cancelling "JOBB" in other case frees the slot for jobA again.
            Assert.True(Service.CanGetScheduleByDataCenterId("dcS", "jobB", 10));
            Assert.False(Service.CanGetScheduleByDataCenterId("dcS", "jobA", 10));
            Service.CancelSign("dcS", "JOBB");
            Assert.True(Service.CanGetScheduleByDataCenterId("dcS", "jobA", 10));

            Assert.True(Service.CanGetScheduleByDataCenterId("dcT", "jobC", 10));
            // Cancelling jobC under dcS leaves its claim on dcT in place, so jobD is refused
            // there.
            Service.CancelSign("dcS", "jobC");
            Assert.False(Service.CanGetScheduleByDataCenterId("dcT", "jobD", 10));
            // The dictionary is static, so these calls release the claims still held.
            Service.CancelSign("dcS", "jobA");
            Service.CancelSign("dcT", "jobC");
        }

        [Fact]
        public void ParametersAreSavedPerUserAndMDCStartFollowsTheDeployment()
        {
            // Parameters are stored per object id, user id and key, so user -1 is a separate entry
            // and reads as "".
            Assert.True(Service.SaveMCUserParamter("obj", 7, "<x/>", "k"));
            Assert.Equal("<x/>", Service.LoadMCUserParamter("obj", 7, "k"));
            Assert.Equal("", Service.LoadMCUserParamter("obj", -1, "k"));
            // A stored "true" reads as true, and a missing system parameter reads as false.
            State.SysParameters["Flag"] = "true";
            Assert.True(Service.GetMCSysParameterValue("Flag"));
            Assert.False(Service.GetMCSysParameterValue("Missing"));

            // Outside public cloud, each start replaces the AccId entry for user -1: 100001, then
            // 100002, leaves "100002". In public cloud, ids are appended with a comma, and an id
            // already present is refused, giving "100002,100001".
            Assert.True(Service.SaveMDCStart("100001"));
            Assert.True(Service.SaveMDCStart("100002"));
            Assert.Equal("100002", Service.LoadMCUserParamter("AccId", -1, "UserParameter"));
            State.IsPublicCloud = true;
            Assert.True(Service.SaveMDCStart("100001"));
            Assert.False(Service.SaveMDCStart("100001"));
            Assert.Equal("100002,100001", Service.LoadMCUserParamter("AccId", -1, "UserParameter"));
        }

        [Fact]
        public void CPAndSRMAccountFallBacks()
        {
            State.WebServerHostName = "web01";
            State.Hosts.Add(new HostInfo { Name = "host1" });
            var empty = new DCListParam();
            // With no parameter rows, the CP id is "".
            Assert.Equal("", Service.GetCPEnabledAcctId(empty));
            // Traced precedence: the SVM_SystemParameter row is used first. A row under host1 then
            // overrides it, and a row under the web server host name web01 overrides host1.
            State.Parameters.Add(new ParameterRow { ObjectId = "SVM_SystemParameter", UserId = -1, Key = "SRMDataCenterID", Value = "srm-last" });
            Assert.Equal("srm-last", Service.GetSRMEnabledAcctId(empty));
            State.Parameters.Add(new ParameterRow { ObjectId = "host1", UserId = -1, Key = "CPDataCenterID", Value = "cp-host" });
            State.Parameters.Add(new ParameterRow { ObjectId = "host1", UserId = -1, Key = "SRMDataCenterID", Value = "srm-host" });
            Assert.Equal("cp-host", Service.GetCPEnabledAcctId(empty));
            Assert.Equal("srm-host", Service.GetSRMEnabledAcctId(empty));
            State.Parameters.Add(new ParameterRow { ObjectId = "web01", UserId = -1, Key = "CPDataCenterID", Value = "cp-web" });
            Assert.Equal("cp-web", Service.GetCPEnabledAcctId(empty));

            State.IsPublicCloud = true;
            // In public cloud the id comes from the site's data centres instead: s1 gives 100002,
            // and an unknown site gives null.
            Assert.Equal("100002", Service.GetCPEnabledAcctId(new DCListParam { SiteId = "s1" }));
            Assert.Equal("100002", Service.GetSRMEnabledAcctId(new DCListParam { SiteId = "s1" }));
            Assert.Null(Service.GetCPEnabledAcctId(new DCListParam { SiteId = "none" }));
        }
    }
}
