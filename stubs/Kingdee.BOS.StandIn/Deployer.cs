// Stand-in for the platform's package deployer and web-server commands (Kingdee.BOS.MC.Contracts):
// imports record packages in PlatformState, start and apply mark them installed in a data center,
// each step raises AddedMsg, install logs are kept, and site commands are recorded and answered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS.MC.ServiceFacade.KDServiceEntity;
using Kingdee.BOS.StandIn;
using Microsoft.Win32;
using Newtonsoft.Json;
using FacadeResult = Kingdee.BOS.ServiceFacade.KDServiceEntity.ResultInfo;

namespace Kingdee.BOS.MC.Contracts
{
    public interface IPackageService
    {
        void Initialize(Context ctx);
        List<DeployItem> GetAllDeploySites(string dcId);
        List<DeployItem> GetDeploySites(Context ctx, string dcId);
        ImportResult ImportPkg(Context ctx, ImportArg arg);
        StartResult StartPkg(Context ctx, StartArg arg);
        ResultInfo<ConflictInfo> Import(Context ctx, Dictionary<string, Stream> packages);
        ResultInfo<ConflictInfo> Start(Context ctx, List<string> pkgIds, int mode);
        bool SaveSuperComboPack(Context ctx, string batchNum, Manifest manifest, CompositePackage package);
        bool UpdateSuperInfoInDC(Context ctx, string batchNum, string dcId, Manifest manifest);
        List<InstalledPackage> GetInstalledPacakges(Context ctx, string dcId);
        string LogPreInstallPkg(Context ctx, string argObj);
        string LogBeginInstallPkg(Context ctx, string argObj);
        string LogReportInstall(Context ctx, string argObj);
        string LogCompleteInstallPkg(Context ctx, string argObj);
        List<HostInfo> GetHosts(Context ctx);
        List<SiteInfor> GetWebSites(Context ctx, string hostName);
        List<VirtualDirectoryInfo> GetVDList(Context ctx, string hostName, string siteName);
        FacadeResult CreateWebSite(string hostName, string siteName, int port, string physicalPath, int appPoolIdentityType, string publishChannel, string defaultPage, string uName, string uPwd);
        FacadeResult RemoveWebsite(string hostName, string siteName);
        FacadeResult CreateVirtualDirectory(string hostName, string siteName, string vdName, string physicalPath, int appPoolIdentityType, string publishChannel, string defaultPage, string uName, string uPwd);
        FacadeResult RemoveVirtualDirectory(string hostName, string siteName, string vdName);
        FacadeResult SetDefaultPage(Context ctx, string hostName, string siteName, string vdName, string defaultPage);
        FacadeResult SetSiteDefaultPage(Context ctx, string hostName, string siteName, string vdName, string defaultPage);
        FacadeResult ApplyExtPackage(Context ctx, string hostName, string siteName, string vdName, string pkgId, bool forced);
    }

    public static class ServiceFactory
    {
        public static T GetService<T>(Context ctx)
        {
            // Any type other than IMCDataCenterService gets a PackageService here, so a T it does
            // not implement throws InvalidCastException at the cast.
            object service = typeof(T) == typeof(IMCDataCenterService) ? (object)new MCDataCenterService() : new PackageService();
            return (T)service;
        }

        public static IPackageService GetPackageService(Context ctx)
        {
            return new PackageService();
        }

        /// <summary>
        /// This stub does nothing, unlike the platform, which releases the service it handed out.
        /// </summary>
        public static void CloseService(object service) { }
    }

    public static class RegistryHelper
    {
        public static string Read(RegistryHive hive, string path, string name)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(path))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }
    }

    internal class PackageService : IPackageService
    {
        private static PlatformState State { get { return PlatformState.Current; } }

        public void Initialize(Context ctx) { }

        public List<DeployItem> GetAllDeploySites(string dcId)
        {
            return State.DeployItems.Where(d => string.IsNullOrEmpty(dcId) || d.DataCenterId == dcId).ToList();
        }

        public List<DeployItem> GetDeploySites(Context ctx, string dcId)
        {
            return GetAllDeploySites(dcId);
        }

        private static void Record(string pkgId, long size)
        {
            State.Packages.RemoveAll(p => p.PkgId == pkgId);
            State.Packages.Add(new PackageRow { PkgId = pkgId, Size = size, ImportTime = DateTime.Now });
        }

        private static Msg Message(MsgType type, string text)
        {
            return new Msg { Type = type, Text = text, Group = "LogToFile" };
        }

        public ImportResult ImportPkg(Context ctx, ImportArg arg)
        {
            ImportResult result = arg.Result ?? new ImportResult();
            arg.Result = result;
            void Add(int progress, Msg msg)
            {
                result.AddMsg(progress, msg);
                arg.Installation?.Result?.RaiseAddedMsg(msg);
            }
            long size = 0;
            if (!string.IsNullOrWhiteSpace(arg.PkgUri))
            {
                if (!File.Exists(arg.PkgUri))
                {
                    result.Result = OpeResult.Fail;
                    Add(100, Message(MsgType.Error, "程序包文件不存在：" + arg.PkgUri));
                    return result;
                }
                size = new FileInfo(arg.PkgUri).Length;
                if (arg.NeedImportPkgs.Count == 0)
                {
                    arg.NeedImportPkgs.Add(Path.GetFileNameWithoutExtension(arg.PkgUri));
                }
            }
            for (int i = 0; i < arg.NeedImportPkgs.Count; i++)
            {
                Record(arg.NeedImportPkgs[i], size);
                Add((i + 1) * 100 / arg.NeedImportPkgs.Count, Message(MsgType.Info, "已导入程序包：" + arg.NeedImportPkgs[i]));
            }
            result.Result = OpeResult.Success;
            return result;
        }

        /// <summary>Marks each package installed in the data center; a package never imported is an error.</summary>
        internal static MsgResult Install(string dcId, IList<string> pkgIds, MsgResult result, Action<Msg> raise)
        {
            result.Result = OpeResult.Success;
            for (int i = 0; i < pkgIds.Count; i++)
            {
                Msg msg;
                if (State.Packages.Any(p => p.PkgId == pkgIds[i]))
                {
                    State.InstalledPackages.RemoveAll(p => p.DataCenterId == dcId && p.PkgId == pkgIds[i]);
                    State.InstalledPackages.Add(new InstalledPackage { DataCenterId = dcId, PkgId = pkgIds[i], InstallTime = DateTime.Now });
                    msg = Message(MsgType.Info, string.Format("程序包{0}已在数据中心{1}启用", pkgIds[i], dcId));
                }
                else
                {
                    result.Result = OpeResult.Fail;
                    msg = Message(MsgType.Error, "程序包未导入：" + pkgIds[i]);
                }
                result.AddMsg((i + 1) * 100 / pkgIds.Count, msg);
                raise?.Invoke(msg);
            }
            return result;
        }

        public StartResult StartPkg(Context ctx, StartArg arg)
        {
            arg.Result = arg.Result ?? new StartResult();
            return (StartResult)Install(ctx.DBId, arg.PkgIds.Select(p => p.PkgId).ToList(), arg.Result, arg.RaiseAddedMsg);
        }

        public ResultInfo<ConflictInfo> Import(Context ctx, Dictionary<string, Stream> packages)
        {
            ConflictInfo info = new ConflictInfo();
            foreach (KeyValuePair<string, Stream> package in packages)
            {
                if (package.Value == null)
                {
                    return new ResultInfo<ConflictInfo>("程序包内容为空：" + package.Key, info, false);
                }
                string pkgId = Path.GetFileNameWithoutExtension(package.Key);
                Record(pkgId, package.Value.Length);
                info.NeedImportedPackages.Add(pkgId);
            }
            return new ResultInfo<ConflictInfo>("", info, true);
        }

        public ResultInfo<ConflictInfo> Start(Context ctx, List<string> pkgIds, int mode)
        {
            MsgResult result = Install(ctx.DBId, pkgIds, new StartResult(), null);
            string errors = string.Join(";", result.ResultMsgs.Where(m => m.Type == MsgType.Error).Select(m => m.Text));
            return new ResultInfo<ConflictInfo>(errors, new ConflictInfo { NeedImportedPackages = pkgIds }, result.Result == OpeResult.Success);
        }

        public bool SaveSuperComboPack(Context ctx, string batchNum, Manifest manifest, CompositePackage package)
        {
            State.ComboPacks.Add(new ComboPackRow { BatchNum = batchNum, Manifest = manifest, Package = package });
            return true;
        }

        public bool UpdateSuperInfoInDC(Context ctx, string batchNum, string dcId, Manifest manifest)
        {
            DataCenterInfo.SqlServerDataCenterInfo dc = State.FindDataCenter(dcId);
            if (dc == null)
            {
                return false;
            }
            dc.Version = manifest.Version;
            return true;
        }

        public List<InstalledPackage> GetInstalledPacakges(Context ctx, string dcId)
        {
            return State.InstalledPackages.Where(p => p.DataCenterId == dcId).ToList();
        }

        private static string Log(string kind, string argObj)
        {
            JSONObject arg = JSONObject.Parse(argObj);
            object id;
            string installId = arg.TryGetValue("InstallID", out id) && id != null ? id.ToString() : ObjectId.New14BitId();
            if (kind == "Complete" && !State.InstallLogs.Any(l => l.InstallID == installId && l.Kind == "Begin"))
            {
                return "";
            }
            State.InstallLogs.Add(new InstallLogRow { Kind = kind, InstallID = installId, Content = argObj });
            return JsonConvert.SerializeObject(new InstallLogRet { InstallID = installId, Successful = true, LogCount = State.InstallLogs.Count(l => l.InstallID == installId) });
        }

        public string LogPreInstallPkg(Context ctx, string argObj) { return Log("Pre", argObj); }

        public string LogBeginInstallPkg(Context ctx, string argObj) { return Log("Begin", argObj); }

        public string LogReportInstall(Context ctx, string argObj) { return Log("Report", argObj); }

        public string LogCompleteInstallPkg(Context ctx, string argObj) { return Log("Complete", argObj); }

        public List<HostInfo> GetHosts(Context ctx)
        {
            return State.Hosts.ToList();
        }

        public List<SiteInfor> GetWebSites(Context ctx, string hostName)
        {
            return State.Sites.Where(s => s.HostName == hostName).ToList();
        }

        public List<VirtualDirectoryInfo> GetVDList(Context ctx, string hostName, string siteName)
        {
            return State.VirtualDirectories.Where(v => v.HostName == hostName && v.SiteName == siteName).ToList();
        }

        private static SiteInfor Site(string hostName, string siteName)
        {
            return State.Sites.FirstOrDefault(s => s.HostName == hostName && s.Name == siteName);
        }

        private static VirtualDirectoryInfo VD(string hostName, string siteName, string vdName)
        {
            return State.VirtualDirectories.FirstOrDefault(v => v.HostName == hostName && v.SiteName == siteName && v.Name == vdName);
        }

        private static FacadeResult Answer(bool done, string failure)
        {
            return new FacadeResult(done ? "" : failure, done);
        }

        public FacadeResult CreateWebSite(string hostName, string siteName, int port, string physicalPath, int appPoolIdentityType, string publishChannel, string defaultPage, string uName, string uPwd)
        {
            if (!State.Hosts.Any(h => h.Name == hostName))
            {
                return Answer(false, "主机不存在：" + hostName);
            }
            if (State.Sites.Any(s => s.HostName == hostName && (s.Name == siteName || s.Port == port)))
            {
                return Answer(false, "站点或端口已存在：" + siteName);
            }
            State.Sites.Add(new SiteInfor { HostName = hostName, Name = siteName, Port = port, PhysicalPath = physicalPath, Type = "WebSite", DefaultPage = defaultPage });
            return Answer(true, "");
        }

        public FacadeResult RemoveWebsite(string hostName, string siteName)
        {
            State.VirtualDirectories.RemoveAll(v => v.HostName == hostName && v.SiteName == siteName);
            return Answer(State.Sites.RemoveAll(s => s.HostName == hostName && s.Name == siteName) > 0, "站点不存在：" + siteName);
        }

        public FacadeResult CreateVirtualDirectory(string hostName, string siteName, string vdName, string physicalPath, int appPoolIdentityType, string publishChannel, string defaultPage, string uName, string uPwd)
        {
            if (Site(hostName, siteName) == null || VD(hostName, siteName, vdName) != null)
            {
                return Answer(false, "站点不存在或虚拟目录已存在：" + vdName);
            }
            State.VirtualDirectories.Add(new VirtualDirectoryInfo { HostName = hostName, SiteName = siteName, Name = vdName, DisplayName = vdName, PhysicalPath = physicalPath, Type = "VirtualDirectory", DefaultPage = defaultPage });
            return Answer(true, "");
        }

        public FacadeResult RemoveVirtualDirectory(string hostName, string siteName, string vdName)
        {
            return Answer(State.VirtualDirectories.RemoveAll(v => v.HostName == hostName && v.SiteName == siteName && v.Name == vdName) > 0, "虚拟目录不存在：" + vdName);
        }

        public FacadeResult SetDefaultPage(Context ctx, string hostName, string siteName, string vdName, string defaultPage)
        {
            VirtualDirectoryInfo vd = VD(hostName, siteName, vdName);
            if (vd != null)
            {
                vd.DefaultPage = defaultPage;
            }
            return Answer(vd != null, "虚拟目录不存在：" + vdName);
        }

        public FacadeResult SetSiteDefaultPage(Context ctx, string hostName, string siteName, string vdName, string defaultPage)
        {
            SiteInfor site = Site(hostName, siteName);
            if (site != null)
            {
                site.DefaultPage = defaultPage;
            }
            return Answer(site != null, "站点不存在：" + siteName);
        }

        public FacadeResult ApplyExtPackage(Context ctx, string hostName, string siteName, string vdName, string pkgId, bool forced)
        {
            if (!State.Packages.Any(p => p.PkgId == pkgId))
            {
                return Answer(false, "程序包未导入：" + pkgId);
            }
            Func<ExtPackageRow, bool> same = e => e.HostName == hostName && e.SiteName == siteName && e.VDName == vdName && e.PkgId == pkgId;
            if (State.ExtPackages.Any(same) && !forced)
            {
                return Answer(false, "扩展插件已安装：" + pkgId);
            }
            State.ExtPackages.RemoveAll(e => same(e));
            State.ExtPackages.Add(new ExtPackageRow { HostName = hostName, SiteName = siteName, VDName = vdName, PkgId = pkgId });
            return Answer(true, "");
        }
    }
}

namespace Kingdee.BOS.MC.ServiceHelper
{
    using Kingdee.BOS.MC.Contracts;

    public static class PackageServiceHelper
    {
        private static PlatformState State { get { return PlatformState.Current; } }

        private static readonly PackageService service = new PackageService();

        public static void Initialize(Context ctx) { }

        public static void InitializeMCKernalRunTime(Context ctx) { }

        public static ImportResult ImportPkg(Context ctx, ImportArg arg) { return service.ImportPkg(ctx, arg); }

        public static StartResult StartPkg(Context ctx, StartArg arg) { return service.StartPkg(ctx, arg); }

        public static ResultInfo<ConflictInfo> Import(Context ctx, Dictionary<string, Stream> packages) { return service.Import(ctx, packages); }

        public static ResultInfo<ConflictInfo> Start(Context ctx, List<string> pkgIds) { return service.Start(ctx, pkgIds, 0); }

        public static void Remove(Context ctx, List<string> pkgIds)
        {
            State.Packages.RemoveAll(p => pkgIds.Contains(p.PkgId));
            State.InstalledPackages.RemoveAll(p => pkgIds.Contains(p.PkgId));
        }

        public static StartResult ValidateToInstallPkg(Context ctx, List<Manifest> manifests)
        {
            StartResult result = new StartResult { Result = OpeResult.Success };
            string dcVersion = State.FindDataCenter(ctx.DBId).Version;
            Version current, wanted;
            foreach (Manifest manifest in manifests)
            {
                if (Version.TryParse(dcVersion, out current) && Version.TryParse(manifest.Version, out wanted) && wanted < current)
                {
                    result.Result = OpeResult.Fail;
                    result.AddMsg(100, new Msg { Type = MsgType.Error, Text = string.Format("程序包{0}的版本{1}低于数据中心版本{2}", manifest.Id, manifest.Version, dcVersion) });
                }
            }
            return result;
        }

        public static StartResult ApplyPkgsInSite(Context mgmt, string batchNum, bool runSameVer, List<string> pkgIds, InstallItem item)
        {
            StartResult result = new StartResult();
            bool failed = false;
            foreach (string dcId in item.DataCenterIds)
            {
                failed |= PackageService.Install(dcId, pkgIds, result, null).Result == OpeResult.Fail;
                foreach (SiteInfo site in item.DeployItems)
                {
                    State.DeployItems.RemoveAll(d => d.DataCenterId == dcId && d.HostName == site.HostName && d.SiteName == site.SiteName);
                    State.DeployItems.Add(new DeployItem { DataCenterId = dcId, HostName = site.HostName, SiteName = site.SiteName, DisplayName = site.VDName });
                }
            }
            result.Result = failed ? OpeResult.Fail : OpeResult.Success;
            result.Completed = true;
            return result;
        }

        public static List<SiteInfo> GetBizSites(Context mgmt, string dcId)
        {
            return service.GetAllDeploySites(dcId).Select(d => new SiteInfo { HostName = d.HostName, SiteName = d.SiteName, VDName = d.DisplayName, DataCenterId = d.DataCenterId }).ToList();
        }

        public static List<StartPkgInfo> GetImportedPacakges(Context mgmt)
        {
            return State.Packages.Select(p => new StartPkgInfo { PkgId = p.PkgId }).ToList();
        }

        public static List<StartPkgInfo> GetSitePkgSets(Context mgmt, SiteInfoType siteType)
        {
            return State.Packages.Where(p => p.SiteType == siteType).Select(p => new StartPkgInfo { PkgId = p.PkgId }).ToList();
        }
    }
}
