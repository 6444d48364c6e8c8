// Stand-in for the platform's database: one static in-memory object that every stand-in helper
// reads and writes. At first use it is read from the JSON file that MC_STANDIN_DATA names, when set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.BusinessEntity.CloudHealthCenter;
using Kingdee.BOS.Core.SysConfig.Entiy;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.MC.DataEntity;
using Kingdee.BOS.MC.ServiceFacade.KDServiceEntity;
using Kingdee.BOS.ProductModel;
using Newtonsoft.Json;

namespace Kingdee.BOS.StandIn
{
    public class UserRow
    {
        public string DataCenterId { get; set; }
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class LanguageRow
    {
        public string DataCenterId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
    }

    public class TenantRow
    {
        public string TenantId { get; set; }
        public string Name { get; set; }
        public string Host { get; set; }
    }

    public class ParameterRow
    {
        public string ObjectId { get; set; }
        public long UserId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class PackageRow
    {
        public string PkgId { get; set; }
        public long Size { get; set; }
        public SiteInfoType SiteType { get; set; }
        public DateTime ImportTime { get; set; }
    }

    public class InstallLogRow
    {
        public string Kind { get; set; }
        public string InstallID { get; set; }
        public string Content { get; set; }
    }

    public class ComboPackRow
    {
        public string BatchNum { get; set; }
        public Manifest Manifest { get; set; }
        public CompositePackage Package { get; set; }
    }

    public class ExtPackageRow
    {
        public string HostName { get; set; }
        public string SiteName { get; set; }
        public string VDName { get; set; }
        public string PkgId { get; set; }
    }

    public class CommandTask
    {
        public string TaskId { get; set; }
        public string Command { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        public ResultInfo<string> Result { get; set; }
    }

    public class HealthDataRow
    {
        public string HostId { get; set; }
        public string HostType { get; set; }
        public string DataType { get; set; }
        public Dictionary<string, object> Data { get; set; }
    }

    public class DataVerRow
    {
        public string TagId { get; set; }
        public string Key { get; set; }
        public string Version { get; set; }
    }

    public class UploadDataRow
    {
        public string Id { get; set; }
        public object Data { get; set; }
        public bool Locked { get; set; }
        public bool Finished { get; set; }
    }

    public class PlatformState
    {
        private static PlatformState current;
        private static readonly object sync = new object();

        /// <summary>The state every helper uses; loaded from MC_STANDIN_DATA at first use.</summary>
        public static PlatformState Current
        {
            get
            {
                lock (sync)
                {
                    if (current == null)
                    {
                        string file = Environment.GetEnvironmentVariable("MC_STANDIN_DATA");
                        current = string.IsNullOrEmpty(file) ? new PlatformState()
                            : JsonConvert.DeserializeObject<PlatformState>(File.ReadAllText(file));
                    }
                    return current;
                }
            }
            set
            {
                lock (sync)
                {
                    current = value;
                }
            }
        }

        public bool IsPublicCloud { get; set; }
        public string WebServerHostName { get; set; } = "";
        public string TenantId { get; set; } = "";
        public List<SqlServerDataCenterInfo> DataCenters { get; set; } = new List<SqlServerDataCenterInfo>();
        public List<UserRow> Users { get; set; } = new List<UserRow>();
        public List<LanguageRow> Languages { get; set; } = new List<LanguageRow>();
        public List<TenantRow> Tenants { get; set; } = new List<TenantRow>();
        public List<ISV> ISVs { get; set; } = new List<ISV>();
        public string CurrentISVId { get; set; }
        public List<ParameterRow> Parameters { get; set; } = new List<ParameterRow>();
        public Dictionary<string, string> SysParameters { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, int> PermissionVersions { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> FileServerVersions { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, Dictionary<string, string>> Caches { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        public List<CRMServiceCustInfo> CRMCustInfos { get; set; } = new List<CRMServiceCustInfo>();
        public List<Dictionary<string, object>> CloudStorageAccounts { get; set; } = new List<Dictionary<string, object>>();
        public List<DeployItem> DeployItems { get; set; } = new List<DeployItem>();
        public List<PackageRow> Packages { get; set; } = new List<PackageRow>();
        public List<InstalledPackage> InstalledPackages { get; set; } = new List<InstalledPackage>();
        public List<InstallLogRow> InstallLogs { get; set; } = new List<InstallLogRow>();
        public List<ComboPackRow> ComboPacks { get; set; } = new List<ComboPackRow>();
        public List<HostInfo> Hosts { get; set; } = new List<HostInfo>();
        public List<SiteInfor> Sites { get; set; } = new List<SiteInfor>();
        public List<VirtualDirectoryInfo> VirtualDirectories { get; set; } = new List<VirtualDirectoryInfo>();
        public List<ExtPackageRow> ExtPackages { get; set; } = new List<ExtPackageRow>();
        public List<LoggedOnUserInfo> LoggedOnUsers { get; set; } = new List<LoggedOnUserInfo>();
        public List<LoggedOnUserInfo> Loggings { get; set; } = new List<LoggedOnUserInfo>();
        public List<LoggedOnUserInfo> KickedOffUsers { get; set; } = new List<LoggedOnUserInfo>();
        public List<FileUploadProgress> UploadProgress { get; set; } = new List<FileUploadProgress>();
        public List<AppHostNode> Nodes { get; set; } = new List<AppHostNode>();
        public List<WarnMessage> WarnMessages { get; set; } = new List<WarnMessage>();
        public List<Schedule> Schedules { get; set; } = new List<Schedule>();
        public List<MonitoringSchemeInfo> Schemes { get; set; } = new List<MonitoringSchemeInfo>();
        public List<ParameterInfo> ParameterInfos { get; set; } = new List<ParameterInfo>();
        public List<UploadPluginInfo> Plugins { get; set; } = new List<UploadPluginInfo>();
        public List<UploadDataRow> UploadData { get; set; } = new List<UploadDataRow>();
        public List<string> SendTasks { get; set; } = new List<string>();
        public List<DataVerRow> DataVersions { get; set; } = new List<DataVerRow>();
        public List<CollectedData> DCCData { get; set; } = new List<CollectedData>();
        public List<CommandTask> Commands { get; set; } = new List<CommandTask>();
        public List<HealthDataRow> HealthData { get; set; } = new List<HealthDataRow>();
        public List<KDSimpleProductRow> Products { get; set; } = new List<KDSimpleProductRow>();

        public SqlServerDataCenterInfo FindDataCenter(string id)
        {
            return DataCenters.FirstOrDefault(dc => dc.Id == id);
        }

        public static Context ContextOf(AbstarctDataCenterInfo dc)
        {
            return dc == null ? null : new Context { DBId = dc.Id, DataCenterNumber = dc.Number, DataCenterName = dc.Name, TenantId = dc.TenantId, DatabaseType = dc.DatabaseType };
        }
    }

    public class KDSimpleProductRow
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
