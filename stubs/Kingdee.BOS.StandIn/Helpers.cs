// Stand-in for the platform's service helpers that the management-center services call: data
// centers, parameters, versions, ISVs, tenants, CRM info and login. Reads are computed from
// PlatformState and writes stored into it; licence and key checks always refuse.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.JSON;
using Kingdee.BOS.MC.Contracts;
using Kingdee.BOS.MC.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.StandIn;

namespace Kingdee.BOS.ServiceHelper
{
    public class DataCenterService
    {
        protected DataCenterService() { }

        private static PlatformState State { get { return PlatformState.Current; } }

        public static Context GetManagementDataCenterContext(string tenantId)
        {
            return PlatformState.ContextOf(State.FindDataCenter("999"));
        }

        public static Context GetDataCenterContextByID(string id)
        {
            return PlatformState.ContextOf(State.FindDataCenter(id));
        }

        public static Context GetDataCenterContextByNum(string number)
        {
            return PlatformState.ContextOf(State.DataCenters.FirstOrDefault(dc => dc.Number == number));
        }

        public static AbstarctDataCenterInfo GetBusinessDataCenterInfo(string id)
        {
            return State.FindDataCenter(id);
        }

        public static AbstarctDataCenterInfo GetDataCenterInfoForDBConnect(Context mgmt, string id)
        {
            return State.FindDataCenter(id);
        }

        public static List<AbstarctDataCenterInfo> GetAllBusinessDataCenterInfo(Context ctx)
        {
            return State.DataCenters.Where(dc => dc.Id != "999" && !dc.IsThird).Cast<AbstarctDataCenterInfo>().ToList();
        }

        public static DataTable GetLangList(Context ctx)
        {
            DataTable table = new DataTable();
            table.Columns.Add("fmsnumber");
            table.Columns.Add("FName");
            foreach (LanguageRow row in State.Languages.Where(l => l.DataCenterId == ctx.DBId))
            {
                table.Rows.Add((object)row.Number ?? DBNull.Value, (object)row.Name ?? DBNull.Value);
            }
            return table;
        }

        public static bool IsDeployAsPublicCloud(Context ctx)
        {
            return State.IsPublicCloud;
        }

        public static void SynchronousProductInfoFromBC(Context ctx)
        {
            AbstarctDataCenterInfo dc = State.FindDataCenter(ctx.DBId);
            ctx.DataCenterName = dc.Name;
            ctx.DataCenterNumber = dc.Number;
        }

        public static AbstarctDataCenterInfo RegistBusinessDataCenter(SqlServerDataCenterInfo dc, bool created)
        {
            if (string.IsNullOrEmpty(dc.Id))
            {
                dc.Id = ObjectId.New14BitId();
            }
            dc.Created = created;
            State.DataCenters.RemoveAll(d => d.Id == dc.Id);
            State.DataCenters.Add(dc);
            return dc;
        }

        public static bool CreateDataCenter(SqlServerDataCenterInfo dc)
        {
            SqlServerDataCenterInfo row = State.FindDataCenter(dc.Id);
            if (row == null || row.Created)
            {
                return false;
            }
            row.Created = true;
            return true;
        }

        public static void DeleteDataCenter(Context mgmt, AbstarctDataCenterInfo[] dcs)
        {
            foreach (AbstarctDataCenterInfo dc in dcs)
            {
                State.DataCenters.RemoveAll(d => d.Id == dc.Id);
                State.InstalledPackages.RemoveAll(p => p.DataCenterId == dc.Id);
            }
        }
    }
}

namespace Kingdee.BOS.ServiceEntity.BD
{
    /// <summary>The same data-center helper, as the basic-data namespace offers it.</summary>
    public class DataCenterService : Kingdee.BOS.ServiceHelper.DataCenterService
    {
        private DataCenterService() { }
    }
}

namespace Kingdee.BOS.Cache
{
    public static class CacheUtil
    {
        public static void ClearCache(string area, string region)
        {
            PlatformState.Current.Caches.Remove(region + "/" + area);
        }
    }
}

namespace Kingdee.BOS.Core.Metadata.ElementMetadata
{
    public static class DomainModel
    {
        public static string GetModelTypeCacheKey(string formId, int modelTypeId)
        {
            return modelTypeId == 0 ? formId : formId + "_" + modelTypeId;
        }
    }
}

namespace Kingdee.BOS.ServiceFacade.ServicesStub.User
{
    public class UserService : KDBaseService
    {
        public UserService(KDServiceContext context) : base(context) { }

        public LoginResult ValidateUser(string serverUrl, string dataCenterId, string userName, string password, int lcid)
        {
            UserRow user = PlatformState.Current.Users.FirstOrDefault(u => u.DataCenterId == dataCenterId
                && string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
            if (user == null || user.Password != password)
            {
                return new LoginResult { IsSuccess = false, UserName = userName, Message = "用户名或密码错误" };
            }
            Context ctx = PlatformState.ContextOf(PlatformState.Current.FindDataCenter(dataCenterId));
            ctx.UserLocale = new System.Globalization.CultureInfo(lcid);
            return new LoginResult { IsSuccess = true, UserName = user.UserName, UserId = user.UserId, Context = ctx, Message = "" };
        }
    }
}

namespace Kingdee.BOS.MC.ServiceHelper
{
    internal static class Licence
    {
        public const string Refused = "未取得许可：许可校验未通过";

        public static ResultInfo<T> Refuse<T>()
        {
            return new ResultInfo<T>(Refused, default(T), false);
        }

        public static ResultInfo Refuse()
        {
            return new ResultInfo { Message = Refused, Successful = false };
        }
    }

    public static class ManagementCenterServiceHelper
    {
        private static PlatformState State { get { return PlatformState.Current; } }

        public static AbstarctDataCenterInfo GetManagementDataCenterInfo()
        {
            return State.FindDataCenter("999");
        }

        public static string GetUserRegistrationCode(Context ctx, bool needGenuine, string tenantId)
        {
            return "";
        }

        public static T GetMCSysParameterValue<T>(Context mgmt, string key)
        {
            string value;
            return State.SysParameters.TryGetValue(key, out value) ? (T)Convert.ChangeType(value, typeof(T)) : default(T);
        }

        public static List<DataCenter> GetDataCenterList(Context mgmt, Context.DataBaseCategory category, string siteId, string tenantId)
        {
            return ToDataCenters(State.DataCenters.Where(dc => dc.Category == category), siteId, tenantId);
        }

        internal static List<DataCenter> ToDataCenters(IEnumerable<SqlServerDataCenterInfo> dcs, string siteId, string tenantId)
        {
            return dcs.Where(dc => dc.Id != "999" && (string.IsNullOrEmpty(siteId) || dc.SiteId == siteId)
                    && (tenantId == null || dc.TenantId == tenantId))
                .Select(dc => new DataCenter { Id = dc.Id, Number = dc.Number, Name = dc.Name }).ToList();
        }

        public static List<ISV> GetISVList(Context ctx)
        {
            return State.ISVs.ToList();
        }

        public static bool SaveISV(Context ctx, ISV isv)
        {
            if (string.IsNullOrWhiteSpace(isv.Id))
            {
                isv.Id = ObjectId.New14BitId();
            }
            State.ISVs.RemoveAll(i => i.Id == isv.Id);
            State.ISVs.Add(isv);
            return true;
        }

        public static ISV GetCurrentISV(Context ctx)
        {
            return State.ISVs.FirstOrDefault(i => i.Id == State.CurrentISVId);
        }

        public static bool SetCurrentISV(Context ctx, ISV isv)
        {
            if (!State.ISVs.Any(i => i.Id == isv.Id))
            {
                return false;
            }
            State.CurrentISVId = isv.Id;
            return true;
        }

        public static bool MLIsUsed(Context mgmt, string dcId, int localeId)
        {
            return State.Languages.Any(l => l.DataCenterId == dcId && l.Number == localeId.ToString());
        }

        public static string CreateTenant(string json)
        {
            TenantRow tenant = Newtonsoft.Json.JsonConvert.DeserializeObject<TenantRow>(json);
            if (string.IsNullOrWhiteSpace(tenant.TenantId))
            {
                tenant.TenantId = ObjectId.New14BitId();
            }
            if (State.Tenants.Any(t => t.TenantId == tenant.TenantId))
            {
                return TenantAnswer(false, tenant.TenantId, "租户已存在");
            }
            State.Tenants.Add(tenant);
            return TenantAnswer(true, tenant.TenantId, "");
        }

        public static string UpdateTenant(string json)
        {
            TenantRow tenant = Newtonsoft.Json.JsonConvert.DeserializeObject<TenantRow>(json);
            TenantRow row = State.Tenants.FirstOrDefault(t => t.TenantId == tenant.TenantId);
            if (row == null)
            {
                return TenantAnswer(false, tenant.TenantId, "租户不存在");
            }
            row.Name = tenant.Name ?? row.Name;
            row.Host = tenant.Host ?? row.Host;
            return TenantAnswer(true, tenant.TenantId, "");
        }

        public static string DeleteTenant(string json)
        {
            TenantRow tenant = Newtonsoft.Json.JsonConvert.DeserializeObject<TenantRow>(json);
            bool removed = State.Tenants.RemoveAll(t => t.TenantId == tenant.TenantId) > 0;
            return TenantAnswer(removed, tenant.TenantId, removed ? "" : "租户不存在");
        }

        private static string TenantAnswer(bool successful, string tenantId, string message)
        {
            return new JSONObject { { "Successful", successful }, { "TenantId", tenantId }, { "Message", message } }.ToJSONString();
        }

        public static string GetTenantIdByHost(Context mgmt, string host)
        {
            TenantRow tenant = State.Tenants.FirstOrDefault(t => string.Equals(t.Host, host, StringComparison.OrdinalIgnoreCase));
            return tenant == null ? "" : tenant.TenantId;
        }

        public static string GetDataCenterVersion(Context ctx)
        {
            AbstarctDataCenterInfo dc = State.FindDataCenter(ctx.DBId);
            return dc == null ? "" : dc.Version;
        }

        public static void SaveCRMCustInfo(CRMServiceCustInfo info)
        {
            State.CRMCustInfos.RemoveAll(c => c.ProductCode == info.ProductCode);
            State.CRMCustInfos.Add(info);
        }

        public static CRMServiceCustInfo GetCRMCustInfo(string productCode)
        {
            return State.CRMCustInfos.FirstOrDefault(c => c.ProductCode == productCode);
        }

        public static DynamicObject GetDCSafeSetting(Context ctx, string dcId)
        {
            AbstarctDataCenterInfo dc = State.FindDataCenter(dcId);
            return dc == null || dc.SafeSetting == null ? null : new DynamicObject(dc.SafeSetting);
        }

        public static ValidateInstallResult ValidateInstallerByParam(Context mgmt, ValidateInstallParam param)
        {
            AbstarctDataCenterInfo mc = GetManagementDataCenterInfo();
            bool same = mc != null && mc.Version == param.Version;
            return new ValidateInstallResult { Successful = same, Message = same ? "" : "安装程序版本与管理中心版本不一致：" + (mc == null ? "" : mc.Version) };
        }

        public static MCInfo GetMCInfo(Context mgmt, string clientToken)
        {
            AbstarctDataCenterInfo mc = GetManagementDataCenterInfo();
            return new MCInfo
            {
                Number = mc == null ? "" : mc.Number,
                Version = mc == null ? "" : mc.Version,
                IsPublicCloud = State.IsPublicCloud,
                DataCenterCount = State.DataCenters.Count(dc => dc.Id != "999")
            };
        }

        public static DCVersionInfo GetDataCenterVersionInfo(Context mgmt, string dcId)
        {
            AbstarctDataCenterInfo dc = State.FindDataCenter(dcId);
            return dc == null ? null : new DCVersionInfo { DataCenterId = dc.Id, Version = dc.Version };
        }

        public static string GetHostNumberByDataCenterId(Context mgmt, string dcId)
        {
            AbstarctDataCenterInfo dc = State.FindDataCenter(dcId);
            return dc == null ? "" : dc.HostNumber;
        }

        public static DynamicObjectCollection GetCloudStroageAccountInfo(Context mgmt)
        {
            DynamicObjectCollection rows = new DynamicObjectCollection();
            rows.AddRange(State.CloudStorageAccounts.Select(a => new DynamicObject(a)));
            return rows;
        }

        public static ResultInfo<int> ServiceDeadlineValidate(Context mgmt, bool isOnline)
        {
            return Licence.Refuse<int>();
        }
    }

    /// <summary>A version per key: 0 until the first update, one up at each update.</summary>
    internal static class VersionCounter
    {
        public static int Get(Dictionary<string, int> versions, string key)
        {
            int version;
            versions.TryGetValue(key, out version);
            return version;
        }

        public static int Raise(Dictionary<string, int> versions, string key)
        {
            versions[key] = Get(versions, key) + 1;
            return versions[key];
        }
    }

    public static class PermissionVersionCacheServiceHelper
    {
        private static Dictionary<string, int> Versions { get { return PlatformState.Current.PermissionVersions; } }

        public static int UpdatePermissionVersion(Context mgmt, string key)
        {
            return VersionCounter.Raise(Versions, key);
        }

        public static int GetPermissionVersion(Context mgmt, string key)
        {
            return VersionCounter.Get(Versions, key);
        }

        public static Dictionary<string, int> AsyncCacheFromMC(Context mgmt, Dictionary<string, int> dict)
        {
            return Versions.Where(v => !dict.ContainsKey(v.Key) || dict[v.Key] != v.Value).ToDictionary(v => v.Key, v => v.Value);
        }

        public static ConcurrentDictionary<string, int> GetPermissionCacheVersionsFromMC(Context mgmt)
        {
            return new ConcurrentDictionary<string, int>(Versions);
        }
    }

    public static class FileServerCacheServiceHelper
    {
        private static Dictionary<string, int> Versions { get { return PlatformState.Current.FileServerVersions; } }

        public static int GetFileServerConfigVersion(Context ctx, string key)
        {
            return VersionCounter.Get(Versions, key);
        }

        public static int UpdateFileServerConfigVersion(Context ctx, string key)
        {
            return VersionCounter.Raise(Versions, key);
        }
    }

    public static class MachineKeyServiceHelper
    {
        public static ResultInfo<string> GetKeyCode(Context mgmt)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                return new ResultInfo<string>("", BitConverter.ToString(hash).Replace("-", ""), true);
            }
        }

        public static string GetTenantId(Context mgmt)
        {
            return PlatformState.Current.TenantId;
        }

        public static ResultInfo<string> ValidateKeyCode(Context mgmt)
        {
            return Licence.Refuse<string>();
        }

        public static ResultInfo<string> ValidateMCKeyCode(Context mgmt)
        {
            return Licence.Refuse<string>();
        }
    }

    public static class UserParamterServiceHelper
    {
        public static string Load(Context mgmt, string objectId, long userId, string key)
        {
            ParameterRow row = PlatformState.Current.Parameters.FirstOrDefault(p => p.ObjectId == objectId && p.UserId == userId && p.Key == key);
            return row == null ? "" : row.Value;
        }

        public static bool Save(Context mgmt, string objectId, long userId, string xml, string key, bool formatXml)
        {
            PlatformState.Current.Parameters.RemoveAll(p => p.ObjectId == objectId && p.UserId == userId && p.Key == key);
            PlatformState.Current.Parameters.Add(new ParameterRow { ObjectId = objectId, UserId = userId, Key = key, Value = xml });
            return true;
        }
    }

    public static class PathServiceHelper
    {
        public static string GetWebServerHostName()
        {
            return PlatformState.Current.WebServerHostName;
        }
    }

    public static class K3CloudDataExtendServiceHelper
    {
        public static AbstarctDataCenterInfo GetThirdBusinessDataCenterFromMC(Context mgmt, string id)
        {
            return PlatformState.Current.DataCenters.FirstOrDefault(dc => dc.IsThird && dc.Id == id);
        }

        public static List<AbstarctDataCenterInfo> GetAllThirdBusinessDataCentersFromMC(Context mgmt)
        {
            return PlatformState.Current.DataCenters.Where(dc => dc.IsThird).Cast<AbstarctDataCenterInfo>().ToList();
        }
    }

    public static class LicenseServiceHelper
    {
        public static string GetBILicense(Context ctx, string tenantId)
        {
            return "";
        }

        public static ResultInfo<byte[]> GetCYLicense(Context ctx)
        {
            return Licence.Refuse<byte[]>();
        }
    }

    public static class CloudOpeServiceHelper
    {
        public static ReportResult ReportUploadProgress(Context ctx, FileUploadProgress progress)
        {
            int percent = progress.TotalSize <= 0 ? 0 : (int)(progress.UploadedSize * 100 / progress.TotalSize);
            PlatformState.Current.UploadProgress.RemoveAll(p => p.FileId == progress.FileId);
            PlatformState.Current.UploadProgress.Add(progress);
            return new ReportResult { FileId = progress.FileId, Percent = percent, Completed = percent >= 100, Successful = true, Message = "" };
        }
    }
}

namespace Kingdee.BOS.MC.Contracts
{
    public interface IMCDataCenterService
    {
        List<DataCenter> GetDataCenterListForSite(Context mgmt, DCListParam param);
    }

    internal class MCDataCenterService : IMCDataCenterService
    {
        public List<DataCenter> GetDataCenterListForSite(Context mgmt, DCListParam param)
        {
            return MC.ServiceHelper.ManagementCenterServiceHelper.ToDataCenters(PlatformState.Current.DataCenters, param.SiteId, param.TenantId);
        }
    }
}
