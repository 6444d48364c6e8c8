/*
 * Exercises PackageMgtService, DeployerProxyHelper and SiteManagementService against the shared
 * State and KD that ServiceTests provides. The tests cover install logging, importing, starting,
 * applying and removing packages, combo packs, business data centres, and hosts, sites and virtual
 * directories. PackageFile writes a small file in the temp folder for calls that need a real path.
 * Reported picks the Report-kind install-log entries whose JSON names a given LogType, so a test
 * can check what each step logged. Warning 618 is the obsolete-member warning, and it is turned
 * off for the whole class.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Kingdee.BOS;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.MC.ServiceFacade.KDServiceEntity;
using Kingdee.BOS.MC.ServiceFacade.ServicesStub;
using Xunit;

namespace Program.Tests
{
#pragma warning disable 618
    public class PackageTests : ServiceTests
    {
        /// <summary>
        /// Each access wraps KD in a new service, so state shared between calls is held in State.
        /// </summary>
        private PackageMgtService Service
        {
            get { return new PackageMgtService(KD); }
        }

        /// <summary>
        /// Overwrites any temp file of that name. The content is plain text, so only the file's
        /// existence matters to the calls.
        /// </summary>
        private static string PackageFile(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, "package " + name);
            return path;
        }

        private string[] Reported(string logType)
        {
            // Matching is a substring test on the stored JSON, so it finds only "LogType":"X"
            // written with no spaces.
            return State.InstallLogs.Where(l => l.Kind == "Report" && l.Content.Contains("\"LogType\":\"" + logType + "\"")).Select(l => l.Content).ToArray();
        }

        [Fact]
        public void InstallLogs()
        {
            // Each log call adds one entry for the install ID, so LogCount runs 2, 3 and 4 after
            // begin. Input that is not JSON gives "".
            Assert.Contains("\"Successful\":true", Service.LogBeginInstallPkgEx("{\"InstallID\":\"B1\"}"));
            Assert.Contains("\"LogCount\":2", PackageMgtService.LogInstall("{\"InstallID\":\"B1\"}"));
            Assert.Contains("\"LogCount\":3", Service.LogReportInstallEx("{\"InstallID\":\"B1\"}"));
            Assert.Contains("\"LogCount\":4", Service.LogCompleteInstallPkgEx("{\"InstallID\":\"B1\"}"));
            Assert.Equal("", Service.LogBeginInstallPkgEx("not json"));

            Assert.True(DeployerProxyHelper.PreInstall(Mgmt, new PreInstallArg { InstallID = "B2" }).Successful);
            Assert.Equal("B2", DeployerProxyHelper.BeginInstall(Mgmt, new BeginInstallArg { InstallID = "B2" }).InstallID);
            // PreInstall and BeginInstall each added an entry, so the report is the third. The
            // overload without a context continues the same count at 4.
            Assert.Equal(3, DeployerProxyHelper.ReportInstall(Mgmt, new ReportInstallerArg { InstallID = "B2" }).LogCount);
            Assert.Equal(4, DeployerProxyHelper.ReportInstall(new ReportInstallerArg { InstallID = "B2" }).LogCount);
            Assert.True(DeployerProxyHelper.CompleteInstall(Mgmt, new CompleteInstallArg { InstallID = "B2" }).Successful);
            // Completing an install that never began gives null, not a failed result.
            Assert.Null(DeployerProxyHelper.CompleteInstall(Mgmt, new CompleteInstallArg { InstallID = "never-begun" }));
        }

        [Fact]
        public void InstallMCPackageImportsStartsAndReportsEachStep()
        {
            var arg = new InstallationArg { BatchNum = "I1", ImportArg = new ImportArg { PkgUri = PackageFile("mc.kdpkg"), NeedImportPkgs = L("mc") } };
            var result = Service.InstallMCPkg(Mgmt, arg);
            Assert.Equal(OpeResult.Success, result.Result);
            Assert.Single(result.ResultMsgs, m => m.Text == "已导入程序包：mc");
            // The package is started in data centre 999, the one these assertions tie to the
            // management centre.
            Assert.Single(result.ResultMsgs, m => m.Text == "程序包mc已在数据中心999启用");
            Assert.Equal("mc", State.InstalledPackages.Single(p => p.DataCenterId == "999").PkgId);
            var info = Reported("INFO");
            Assert.Contains("Begin Install MC DataModel", info.First());
            Assert.Contains("Finish Install MC DataModel", info.Last());
            // KD.Progress records the reported progress values, and both 50 and 60 must appear.
            Assert.Contains(KD.Progress, p => p.Key == 50);
            Assert.Contains(KD.Progress, p => p.Key == 60);

            // A missing package file fails with a single message.
            result = Service.InstallMCPkg(Mgmt, new InstallationArg { BatchNum = "I2", ImportArg = new ImportArg { PkgUri = "/no/such.kdpkg", NeedImportPkgs = L("x") } });
            Assert.Equal(OpeResult.Fail, result.Result);
            Assert.Contains("程序包文件不存在", result.ResultMsgs.Single().Text);

            // With the stream overload, the package id is the file name without its extension:
            // mc2.kdpkg becomes mc2.
            Assert.True(Service.InstallMCPackage(Mgmt, new[] { "mc2.kdpkg" }, new Stream[] { new MemoryStream(new byte[] { 1 }) }));
            Assert.Contains(State.InstalledPackages, p => p.PkgId == "mc2");
        }

        [Fact]
        public void Import()
        {
            var result = Service.ImportPkg(Mgmt, new ImportArg { PkgUri = PackageFile("a.kdpkg") });
            Assert.True(result.Completed);
            Assert.Equal(OpeResult.Success, result.Result);
            Assert.Equal(OpeResult.Fail, Service.ImportPkg(Mgmt, new ImportArg { PkgUri = "/no/such.kdpkg" }).Result);
            Assert.True(Service.ImportPackages(new[] { "b.kdpkg" }, new Stream[] { new MemoryStream(new byte[3]) }));
            Assert.True(Service.ImportPackage("c.kdpkg", new MemoryStream(new byte[2])));
            // A null stream throws KDException, while a missing file passed to
            // ImportPackageByPkgFile returns false.
            Assert.Throws<KDException>(() => Service.ImportPackage("d.kdpkg", null));
            Assert.True(Service.ImportPackageByPkgFile(PackageFile("e.kdpkg")));
            Assert.False(Service.ImportPackageByPkgFile("/no/such/file.kdpkg"));
            // Imported ids come back in import order. d failed to import, and f is only checked
            // for access.
            Assert.Equal(new[] { "a", "b", "c", "e" }, Service.GetImportedPacakges(Mgmt).Select(p => p.PkgId));
            Assert.True(Service.UriCanAccess(PackageFile("f.kdpkg")));
            // A local file path is reachable, while an http address is refused.
            Assert.False(Service.UriCanAccess("http://localhost/f.kdpkg"));
        }

        [Fact]
        public void StartApplyAndRemove()
        {
            Service.ImportPackage("p1.kdpkg", new MemoryStream(new byte[1]));
            var start = new StartArg { BatchNum = "S1", InstallItem = new InstallItem { DataCenterIds = L("100001") }, PkgIds = { new StartPkgInfo { PkgId = "p1" } } };
            Assert.Equal(OpeResult.Success, Service.StartPkg(Mgmt, start).Result);
            Assert.Equal("p1", Service.GetInstalledPackages("100001").Single().PkgId);

            var site = new SiteInfo { HostName = "web01", SiteName = "ERP", VDName = "erp" };
            // Applying in a site records the site's virtual directory for 100002. GetBizSites
            // without an id lists every site, here just this one.
            var applied = Service.ApplyPkgsInSite(Mgmt, "S2", false, L("p1"), new InstallItem { DataCenterIds = L("100002"), DeployItems = { site } });
            Assert.Equal(OpeResult.Success, applied.Result);
            Assert.Equal("erp", Service.GetBizSites("100002").Single().VDName);
            Assert.Single(Service.GetBizSites());
            // Validation refuses p1 at 7.0.0 and accepts it at 8.2.0 for 100001.
            Assert.Equal(OpeResult.Fail, Service.ValidateToInstallPkg(Mgmt, "100001", new[] { new Manifest { Id = "p1", Version = "7.0.0" } }.ToList()).Result);
            Assert.Equal(OpeResult.Success, Service.ValidateToInstallPkg(Mgmt, "100001", new[] { new Manifest { Id = "p1", Version = "8.2.0" } }.ToList()).Result);

            Assert.True(Service.ApplyPackage("100002", "p1"));
            // An id that was never imported throws KDException.
            Assert.Throws<KDException>(() => Service.ApplyPackages("100002", new[] { "missing" }));
            Assert.True(Service.ApplyInstallItem("p1", new InstallItem()).Successful);
            Assert.Equal("p1", Service.GetSitePkgSets(SiteInfoType.Resource).Single().PkgId);
            // RemovePackage takes the data-centre id as a number and drops p1 from both the
            // imported and the installed lists.
            Assert.True(Service.RemovePackage(100001, new[] { "p1" }));
            Assert.Empty(Service.GetImportedPacakges(Mgmt));
            Assert.Empty(Service.GetInstalledPackages("100001"));
        }

        [Fact]
        public void StartPkgNeedsExactlyOneDataCenterAndReportsItsMessages()
        {
            var two = new StartArg { InstallItem = new InstallItem { DataCenterIds = L("100001", "100002") } };
            // More than one data centre throws a plain Exception with this message. None throws
            // one whose message points to ApplyPkgsInSite.
            Assert.Equal("一次只能在一个数据中心启用包", Assert.Throws<Exception>(() => Service.StartPkg(Mgmt, two)).Message);
            var none = new StartArg { InstallItem = new InstallItem() };
            Assert.Contains("ApplyPkgsInSite", Assert.Throws<Exception>(() => Service.StartPkg(Mgmt, none)).Message);

            Service.ImportPackage("ok.kdpkg", new MemoryStream(new byte[1]));
            var start = new StartArg { BatchNum = "S3", InstallItem = new InstallItem { DataCenterIds = L("100001") }, PkgIds = { new StartPkgInfo { PkgId = "ok" }, new StartPkgInfo { PkgId = "missing" } } };
            // With one known and one missing package, the overall result is Fail. Exactly one INFO
            // entry names InstallDMToBizDC, and exactly one ERROR entry names the missing id.
            Assert.Equal(OpeResult.Fail, Service.StartPkg(Mgmt, start).Result);
            Assert.Contains("InstallDMToBizDC", Reported("INFO").Single());
            Assert.Contains("missing", Reported("ERROR").Single());
        }

        [Fact]
        public void SuperComboPacks()
        {
            // The manifest and composite package are passed as XML strings, and the composite's Id
            // is what gets stored.
            Assert.True(Service.SaveSuperComboPack(Mgmt, "C1", "<Manifest><Id>m</Id><Version>8.2.0</Version></Manifest>", "<CompositePackage><Id>c</Id></CompositePackage>"));
            Assert.Equal("c", State.ComboPacks.Single().Package.Id);
            // The version in the manifest is written to data centre 100002. An unknown data centre
            // gives false.
            Assert.True(Service.UpdateSuperInfoInDC(Mgmt, "C1", "100002", "<Manifest><Version>8.2.0</Version></Manifest>"));
            Assert.Equal("8.2.0", State.FindDataCenter("100002").Version);
            Assert.False(Service.UpdateSuperInfoInDC(Mgmt, "C1", "404", "<Manifest/>"));
        }

        [Fact]
        public void BusinessDataCenters()
        {
            var dc = new SqlServerDataCenterInfo { Id = "100003", Number = "003", Name = "新建", DBAUser = "dba", DBAPassword = "pw" };
            Assert.True(Service.CreateBusinessDC(dc));
            Assert.Equal("100003", Service.GetDataCenterContextByNum("003").DBId);
            Assert.True(Service.DeleteBusinessDC(100003));
            Assert.Null(Service.GetDataCenterContextByNum("003"));
            // The caller's object still holds its DBA credentials after the create and delete
            // calls.
            Assert.Equal("dba", dc.DBAUser);
            Assert.Equal("pw", dc.DBAPassword);
        }

        [Fact]
        public void BusinessSiteIsRegisteredOnceAndUnregistered()
        {
            var sites = new SiteManagementService(KD);
            // The environment file is App_Data/KDEnvironment.xml one directory above the service
            // assembly, and count tallies WebServer nodes for bizhost.
            string config = Path.Combine(Path.GetDirectoryName(typeof(SiteManagementService).Assembly.Location), "..", "App_Data", "KDEnvironment.xml");
            Func<int> count = () => { var doc = new XmlDocument(); doc.Load(config); return doc.SelectNodes("/KDEnvironment/WebServer[@HostName='bizhost']").Count; };
            Assert.True(sites.RegisterBizSite("bizhost", "127.0.0.1", "ERP", "erp"));
            // Registering the same host again in other case keeps a single node. Unregistering
            // needs only the host name.
            Assert.True(sites.RegisterBizSite("BIZHOST", "127.0.0.1", "ERP", "erp"));
            Assert.Equal(1, count());
            Assert.True(sites.UnRegisterBizSite("bizhost", "", "", ""));
            Assert.Equal(0, count());
        }

        [Fact]
        public void HostsSitesAndVirtualDirectories()
        {
            var sites = new SiteManagementService(KD);
            State.Hosts.Add(new HostInfo { Name = "web01" });
            Assert.Equal("web01", sites.GetHosts(Mgmt).Result.Single().Name);
            Assert.True(sites.CreateWebSite(Mgmt, "web01", "ERP", 8080, "/srv/erp"));
            // A second site on the same host and port is refused, and so is a site on an unknown
            // host.
            Assert.False(sites.CreateWebSite(Mgmt, "web01", "Other", 8080));
            Assert.False(sites.CreateWebSite(Mgmt, "nohost", "ERP", 80));
            Assert.Equal("/srv/erp", sites.GetWebSites(Mgmt, "web01").Result.Single().PhysicalPath);
            Assert.True(sites.CreateVirtualDirectory(Mgmt, "web01", "ERP", "erp", "/srv/erp/vd"));
            Assert.Equal("erp", sites.GetVDList(Mgmt, "web01", "ERP").Result.Single().DisplayName);
            Assert.True(sites.SetDefaultPage(Mgmt, "web01", "ERP", "erp", "index.html"));
            Assert.True(sites.SetSiteDefaultPage(Mgmt, "web01", "ERP", "erp", "home.html"));
            // SetDefaultPage writes to the virtual directory, and SetSiteDefaultPage writes to the
            // site.
            Assert.Equal("index.html", State.VirtualDirectories.Single().DefaultPage);
            Assert.Equal("home.html", State.Sites.Single().DefaultPage);

            // Traced: the call fails before the package is imported and succeeds once after
            // import. A repeat is refused unless the last argument is true.
            Assert.False(sites.ApplyExtPackage(Mgmt, "web01", "ERP", "erp", "ext", false).Result);
            Service.ImportPackage("ext.kdpkg", new MemoryStream(new byte[1]));
            Assert.True(sites.ApplyExtPackage(Mgmt, "web01", "ERP", "erp", "ext", false).Result);
            Assert.False(sites.ApplyExtPackage(Mgmt, "web01", "ERP", "erp", "ext", false).Result);
            Assert.True(sites.ApplyExtPackage(Mgmt, "web01", "ERP", "erp", "ext", true).Result);

            // Removing a virtual directory twice returns false the second time. Removing the
            // website leaves the host with no sites.
            Assert.True(sites.RemoveVirtualDirectory(Mgmt, "web01", "ERP", "erp"));
            Assert.False(sites.RemoveVirtualDirectory(Mgmt, "web01", "ERP", "erp"));
            Assert.True(sites.RemoveWebsite(Mgmt, "web01", "ERP"));
            Assert.Empty(sites.GetWebSites(Mgmt, "web01").Result);
        }
    }
#pragma warning restore 618
}
