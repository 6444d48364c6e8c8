/*
 * Tests run service classes against the shared platform state that the base class seeds, and check
 * what each call returns or records there. Every test builds its service from the base class's
 * service context and mostly passes the management-center context, which points at data center
 * 999. The product-model test seeds one user into three state lists, then checks that
 * licence-bound calls fail while reads of that state succeed. The other tests cover licence
 * refusal, management-center login, batch id generation, upload progress arithmetic and per-key
 * config version counters.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.MC.DataEntity;
using Kingdee.BOS.MC.ServiceFacade.ServicesStub;
using Kingdee.BOS.ProductModel;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests
{
    public class SmallServiceTests : ServiceTests
    {
        [Fact]
        public void ProductModelRefusesLicenceAndReadsSeats()
        {
            var service = new ProductModelManagerService(KD);
            var user = new LoggedOnUserInfo { TenantId = "T1", DataCenterId = "100001", UserId = 5, SiteHost = "web01" };
            // The same user goes into the logged-on, logging and kicked-off lists, so each read
            // call below finds exactly one entry for tenant T1 or host web01.
            State.LoggedOnUsers.Add(user);
            State.Loggings.Add(user);
            State.KickedOffUsers.Add(user);

            // With the management context, every licence-dependent call is expected to come back
            // unsuccessful, and the product model carries the refusal message with no result.
            var model = service.GetProductModel(Mgmt);
            Assert.False(model.Successful);
            Assert.Null(model.Result);
            Assert.Equal("未取得许可：许可校验未通过", model.Message);
            Assert.False(service.GetRequestId(Mgmt).Successful);
            Assert.False(service.IsGenuine(Mgmt).Result);
            Assert.False(service.HasBeenCMCloudValidated(Mgmt).Successful);
            Assert.False(service.LoanByMobileDevice(Mgmt, "app", new MobileDevice()).Successful);
            Assert.False(service.GetProductCustomName(Mgmt).Successful);
            Assert.False(service.ValidateMCloudVInfo(Mgmt, new JSONObject()).Successful);
            Assert.False(service.ValidateMCloudAInfo(Mgmt, "a").Successful);
            Assert.False(service.GetActitityCode(Mgmt).Successful);
            Assert.False(service.GetCloudValidatePara(Mgmt).Successful);
            Assert.False(service.NeedContinueSend(Mgmt).Successful);
            Assert.False(service.LoanByUser(Mgmt, user, "pkg", "d").Successful);
            Assert.False(service.ReturnByUser(Mgmt, user, "pkg", "d").Successful);
            Assert.False(service.KickOffUser(Mgmt, "token", true).Successful);
            Assert.False(service.SyncProductModel(Mgmt, "web01", null).Successful);
            Assert.False(service.CheckMobileDevicesInfo(Mgmt).Successful);
            Assert.False(service.GetSimpleProductInfo(Mgmt).Successful);
            Assert.False(service.ValidateProductFail(Mgmt).Successful);
            Assert.False(service.GetCurrentISVKDProduct(Mgmt).Successful);
            Assert.False(service.RemoveRegUser(Mgmt, "T1", "100001", new[] { 5L }).Successful);
            Assert.False(service.AddLogging(Mgmt, "T1", user).Successful);
            Assert.False(service.RegisterUser(Mgmt, new List<LoggedOnUserInfo> { user }).Successful);
            Assert.False(service.AntiDisableRegUser(Mgmt, "T1", "100001", new[] { 5L }).Successful);
            Assert.False(service.LoadLicRefInfo(Mgmt, "code").Successful);
            Assert.False(service.ResetRegisterUser(Mgmt, "100001", new List<LoggedOnUserInfo>(), "T1").Successful);

            // These calls read the seeded state directly, so they succeed even though the licence
            // is refused; the kicked-off lookup matches on the user's SiteHost of web01.
            Assert.False(service.IsPublicCloud(Mgmt));
            Assert.Equal(5, service.GetLoggedOnUsers(Mgmt, "T1").Single().UserId);
            Assert.Single(service.GetLoggings(Mgmt, "T1"));
            Assert.True(service.IsLoggedIn(Mgmt, "T1", user).Result);
            Assert.Single(service.GetKickedOffUsers(Mgmt, "web01").Result);

            // With a null context the two calls diverge: the sync reports success with an empty
            // message, while the kicked-off query returns no result and is unsuccessful.
            var synced = service.SyncProductModel(null, "web01", null);
            Assert.True(synced.Successful);
            Assert.Equal("", synced.Message);
            var kicked = service.GetKickedOffUsers(null, "web01");
            Assert.Null(kicked.Result);
            Assert.False(kicked.Successful);
        }

        [Fact]
        public void LicencesAreRefused()
        {
            var service = new LicenseService(KD);
            Assert.Equal("", service.GetBILicense("T1"));
            Assert.False(service.GetCYLicense(Mgmt).Successful);
        }

        [Fact]
        public void ManagementCenterLogin()
        {
            var service = new MCUserService(KD);
            // The name differs in case from the seeded Administrator row, yet login succeeds, so
            // the name match ignores case while the password must match exactly; the passed LCID
            // 1033 ends up on the context's locale.
            var login = service.LoginMgtCenter("administrator", "888888", 1033);
            Assert.True(login.IsSuccess);
            Assert.Equal(1033, login.Context.UserLocale.LCID);
            // Called without the locale argument; both a wrong password and an unknown user must
            // fail.
            Assert.False(service.LoginMgtCenter("Administrator", "wrong").IsSuccess);
            Assert.False(service.LoginMgtCenter("nobody", "888888").IsSuccess);
        }

        [Fact]
        public void NewIdsAreDistinct()
        {
            // A batch of 50 ids must contain no duplicates and each id must be exactly 14
            // characters long.
            string[] ids = new ObjectIdService(KD).GenerateNewId(50);
            Assert.Equal(50, ids.Distinct().Count());
            Assert.All(ids, id => Assert.Equal(14, id.Length));
        }

        [Fact]
        public void UploadProgressIsReported()
        {
            var service = new FileOpeService(KD);
            // Uploading 50 of 200 bytes gives 50 * 100 / 200 = 25 percent, and Completed stays
            // false because the upload is short of the total.
            var result = JsonConvert.DeserializeObject<ReportResult>(service.ReportUploadProgress("{\"FileId\":\"f1\",\"TotalSize\":200,\"UploadedSize\":50}"));
            Assert.Equal(25, result.Percent);
            Assert.False(result.Completed);
            Assert.Equal(50, State.UploadProgress.Single().UploadedSize);
        }

        [Fact]
        public void FileServerConfigVersionsAreKeptPerKey()
        {
            var service = new FileServerCacheService(KD);
            // Each key has its own counter starting at 0: two updates of a give 1 then 2, and b,
            // never updated, still reads 0.
            Assert.Equal(1, service.UpdateFileServerConfigVersion(Mgmt, "a"));
            Assert.Equal(2, service.UpdateFileServerConfigVersion(Mgmt, "a"));
            Assert.Equal(2, service.GetFileServerConfigVersion(Mgmt, "a"));
            Assert.Equal(0, service.GetFileServerConfigVersion(Mgmt, "b"));
        }
    }
}
