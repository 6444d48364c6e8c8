/*
 * Manages web hosting setup in two ways. It keeps the WebServer host list in
 * App_Data\KDEnvironment.xml, and it forwards host, site, virtual directory, default page and
 * extension package requests to IPackageService. The two XML methods reload the file on every
 * call, edit the host list and write it back through SaveConfig only when something changed. The
 * remaining methods each get an IPackageService from ServiceFactory and call Initialize with the
 * context before any operation. They then either copy the returned items into KDServiceEntity
 * objects or reduce the returned ResultInfo to its success flag. The only state shared between
 * calls is the config file on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web.Hosting;
using System.Xml;
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.MC.Contracts;
using Kingdee.BOS.ServiceFacade.KDServiceEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using HostInfo = Kingdee.BOS.MC.ServiceFacade.KDServiceEntity.HostInfo;
using SiteInfor = Kingdee.BOS.MC.ServiceFacade.KDServiceEntity.SiteInfor;
using VirtualDirectoryInfo = Kingdee.BOS.MC.ServiceFacade.KDServiceEntity.VirtualDirectoryInfo;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// 站点管理服务
    /// </summary>
    public class SiteManagementService : KDBaseService
    {
        #region Host

        public SiteManagementService(KDServiceContext context) : base(context)
        {
        }

        /// <summary>
        /// 注册业务节点
        /// </summary>
        /// <param name="host">主机名称</param>
        /// <param name="siteName">中间件节点</param>
        public bool RegisterBizSite(string host, string ip, string siteName, string vdName)
        {
            var xmlDoc = new XmlDocument();
            // With XmlResolver cleared, Load resolves no external DTDs or entities. The file is
            // read fresh on each call, so changes made by other processes are seen.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(config);

            // GetElementsByTagName matches WebServer elements at any depth under the root, not
            // only its direct children.
            var serverNodes = xmlDoc.DocumentElement.GetElementsByTagName("WebServer");

            var existed = false;
            foreach (XmlNode serverNode in serverNodes)
            {
                // Host names match case-insensitively under the current culture, so "SRV01" and
                // "srv01" are the same host; the first match ends the scan.
                if (serverNode.Attributes["HostName"].Value.Equals(host,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    existed = true;
                    break;
                }
            }
            // Only a new host causes a write. A repeat registration leaves the file untouched and
            // still returns true.
            if (!existed)
            {
                // Builds an element of the form <WebServer HostName="host" Type="All"/> and
                // appends it as the last child of the root.
                XmlElement server = xmlDoc.CreateElement("WebServer");
                var node = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "HostName", "");
                node.Value = host;
                server.Attributes.Append(node);
                node = (XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "Type", "");
                node.Value = "All";
                server.Attributes.Append(node);
                xmlDoc.DocumentElement.AppendChild(server);
                SaveConfig(xmlDoc);
            }
            return true;
        }

        /// <summary>
        /// 释放业务节点
        /// </summary>
        /// <param name="host">主机名称</param>
        /// <param name="siteName">中间件节点</param>
        public bool UnRegisterBizSite(string host, string ip, string siteName, string vdName)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(config);

            var serverNodes = xmlDoc.DocumentElement.GetElementsByTagName("WebServer");
            // Stays null when no host matches; in that case nothing is removed or saved, and the
            // method still returns true.
            XmlNode serverNode = null;
            foreach (XmlNode node in serverNodes)
            {
                if (node.Attributes["HostName"].Value.Equals(host,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    serverNode = node;
                    break;
                }
            }
            if (serverNode != null)
            {
                // RemoveChild needs the matched WebServer to be a direct child of the
                // KDEnvironment root element; otherwise it throws.
                xmlDoc.SelectSingleNode("KDEnvironment").RemoveChild(serverNode);
                SaveConfig(xmlDoc);
            }
            return true;
        }

        /// <summary>
        /// 保存环境配置文件，先去掉只读属性
        /// </summary>
        private static void SaveConfig(XmlDocument xmlDoc)
        {
            // Setting FileAttributes.Normal replaces every attribute, so flags such as Hidden or
            // Archive are dropped along with ReadOnly before Save overwrites the whole file.
            if ((File.GetAttributes(config) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(config, FileAttributes.Normal);
            }
            xmlDoc.Save(config);
        }

        private static string GetInstallPath()
        {
            // Reads the Path value under HKLM\SOFTWARE\Kingdee\K3Cloud. A missing, empty or
            // whitespace-only value comes back as an empty string, never null.
            var path=RegistryHelper.Read(Microsoft.Win32.RegistryHive.LocalMachine,
                "SOFTWARE\\Kingdee\\K3Cloud", "Path");
            if (String.IsNullOrWhiteSpace(path))
            {
                return "";
            }
            return path;
        }

        /// <summary>
        /// The path is computed on every access and is not cached.
        /// </summary>
        private static string config
        {
            get
            {
                // Outside ASP.NET hosting, the path is built from the calling assembly's folder.
                // For example, an assembly in C:\site\bin gives
                // C:\site\App_Data\KDEnvironment.xml, one level above bin.
                if (!System.Web.Hosting.HostingEnvironment.IsHosted)
                {
                    Assembly assembly = Assembly.GetCallingAssembly();
                    // CodeBase is a file URI; Uri.LocalPath turns it into a plain path before the
                    // directory name is taken.
                    System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath));
                    return string.Format(@"{0}\App_Data\KDEnvironment.xml", dir.Parent.FullName);
                }
                // When hosted, the application base directory is the site root, so App_Data lies
                // directly beneath it.
                return string.Format(@"{0}\App_Data\KDEnvironment.xml", AppDomain.CurrentDomain.BaseDirectory);
            }
        }

        /// <summary>
        /// 获取主机列表
        /// </summary>
        public ResultInfo<List<HostInfo>> GetHosts(Context mmtx)
        {
            var managementService = ServiceFactory.GetService<IPackageService>(mmtx);
            // Initialize runs with the same context before any query is made on the service.
            managementService.Initialize(mmtx);
            // Only each host's Name is copied into the returned HostInfo list, and the result
            // message is left empty.
            var hosts = managementService.GetHosts(mmtx).Select(item => new HostInfo()
            {
                Name = item.Name
            });

            return new ResultInfo<List<HostInfo>>("", hosts.ToList(), true);
        }

        /// <summary>
        /// 获取站点列表
        /// </summary>
        /// <param name="hostName">主机名称</param>
        public ResultInfo<List<SiteInfor>> GetWebSites(Context mmtx, string hostName)
        {
            var managementService = ServiceFactory.GetService<IPackageService>(mmtx);
            managementService.Initialize(mmtx);

            // The site query goes through a second ServiceFactory.GetService call, made after
            // Initialize has run.
            var sites = ServiceFactory.GetService<IPackageService>(mmtx).GetWebSites(mmtx, hostName);


            // Name, PhysicalPath and Type are copied for each site; ToList runs the projection
            // before the result is built.
            IEnumerable<SiteInfor> webSites = sites.Select(item => new SiteInfor()
            {
                Name = item.Name,
                PhysicalPath = item.PhysicalPath,
                Type = item.Type
            });

            return new ResultInfo<List<SiteInfor>>("", webSites.ToList(), true);
        }

        /// <summary>
        /// 获取虚拟目录列表
        /// </summary>
        /// <param name="hostName">主机名称</param>
        /// <param name="siteName">站点名称</param>
        public ResultInfo<List<VirtualDirectoryInfo>> GetVDList(Context mmtx, string hostName, string siteName)
        {
            var managementService = ServiceFactory.GetService<IPackageService>(mmtx);
            managementService.Initialize(mmtx);

            var vds = ServiceFactory.GetService<IPackageService>(mmtx).GetVDList(mmtx, hostName, siteName);

            // Each virtual directory also carries DisplayName, unlike sites; the copied fields are
            // otherwise the same.
            IEnumerable<VirtualDirectoryInfo> virtualDirectories = vds.Select(item => new VirtualDirectoryInfo()
            {
                Name = item.Name,
                PhysicalPath = item.PhysicalPath,
                DisplayName = item.DisplayName,
                Type = item.Type
            });

            return new ResultInfo<List<VirtualDirectoryInfo>>("", virtualDirectories.ToList(), true);
        }

        #endregion Host



        #region Site

        /// <summary>
        /// 创建站点
        /// </summary>
        /// <param name="hostName">主机名称</param>
        /// <param name="siteName">网站名称</param>
        /// <param name="port">端口</param>
        /// <param name="physicalPath">物理根目录</param>
        /// <param name="appPoolIdentityType">应用池类型</param>
        /// <param name="publishChannel">发布通道</param>
        /// <param name="defaultPage">默认首页</param>
        /// <param name="uName">用户名</param>
        /// <param name="uPwd">密码</param>
        public bool CreateWebSite(Context ctx, string hostName, string siteName, int port, string physicalPath = null,
               int appPoolIdentityType = 2,
               string publishChannel = "", string defaultPage = "", string uName = null, string uPwd = null)
        {
            var service = ServiceFactory.GetService<IPackageService>(ctx);
            service.Initialize(ctx);
            // Every optional argument passes straight through, including a null path or
            // credentials and identity type 2 by default. Only the Successful flag reaches the
            // caller; the result message is dropped.
            var result = service.CreateWebSite(hostName, siteName, port, physicalPath, appPoolIdentityType, publishChannel, defaultPage, uName, uPwd);
            return result.Successful;
        }

        /// <summary>
        /// 移除站点
        /// </summary>
        /// <param name="hostName">主机名称</param>
        /// <param name="siteName">站点名称</param>
        public bool RemoveWebsite(Context ctx, string hostName, string siteName)
        {
            var service = ServiceFactory.GetService<IPackageService>(ctx);
            service.Initialize(ctx);
            // Any failure text in result.Message stays here; callers see only true or false.
            ResultInfo result = service.RemoveWebsite(hostName, siteName);
            return result.Successful;
        }


        #endregion




        #region VirtualDirectory

        /// <summary>
        /// 创建虚拟目录
        /// </summary>
        /// <param name="hostName">主机名称</param>
        /// <param name="siteName">站点名称</param>
        /// <param name="vdName">虚拟目录名称</param>
        /// <param name="physicalPath">物理路径</param>
        /// <param name="appPoolIdentityType">应用程序标识</param>
        /// <param name="publishChannel">发布通道</param>
        /// <param name="defaultPage">默认页面</param>
        /// <param name="uName">用户名</param>
        /// <param name="uPwd">密码</param>
        public bool CreateVirtualDirectory(Context ctx, string hostName, string siteName, string vdName,
            string physicalPath = null,
             int appPoolIdentityType = 2,
             string publishChannel = "", string defaultPage = "", string uName = null, string uPwd = null)
        {
            var service = ServiceFactory.GetService<IPackageService>(ctx);
            service.Initialize(ctx);
            // Uses the same pass-through as CreateWebSite, with vdName added, and the same
            // defaults.
            var result = service.CreateVirtualDirectory(hostName, siteName, vdName, physicalPath, appPoolIdentityType, publishChannel, defaultPage, uName, uPwd);
            return result.Successful;
        }

        /// <summary>
        /// 移除虚拟目录
        /// </summary>
        /// <param name="hostName">主机名称</param>
        /// <param name="siteName">站点名称</param>
        /// <param name="vdName">虚拟目录名称</param>
        public bool RemoveVirtualDirectory(Context ctx, string hostName, string siteName, string vdName)
        {
            var service = ServiceFactory.GetService<IPackageService>(ctx);
            service.Initialize(ctx);
            ResultInfo result = service.RemoveVirtualDirectory(hostName, siteName, vdName);
            return result.Successful;
        }

        /// <summary>
        /// 设置虚拟目录默认首页
        /// </summary>
        /// <param name="hostName">主机名称</param>
        /// <param name="siteName">站点名称</param>
        /// <param name="vdName">虚拟目录名称</param>
        public bool SetDefaultPage(Context ctx, string hostName, string siteName, string vdName, string defaultPage)
        {
            var service = ServiceFactory.GetService<IPackageService>(ctx);
            service.Initialize(ctx);
            // Unlike the create and remove calls, the default-page calls also hand the context to
            // the service method itself.
            ResultInfo result = service.SetDefaultPage(ctx, hostName, siteName, vdName, defaultPage);
            return result.Successful;
        }

        /// <summary>
        /// 设置站点默认首页
        /// </summary>
        /// <param name="hostName">主机名称</param>
        /// <param name="siteName">站点名称</param>
        /// <param name="vdName">虚拟目录名称</param>
        public bool SetSiteDefaultPage(Context ctx, string hostName, string siteName, string vdName, string defaultPage)
        {
            var service = ServiceFactory.GetService<IPackageService>(ctx);
            service.Initialize(ctx);
            // The site-level variant takes the same arguments, including vdName, and differs only
            // in the service method it calls.
            ResultInfo result = service.SetSiteDefaultPage(ctx, hostName, siteName, vdName, defaultPage);
            return result.Successful;
        }
        #endregion


        #region 扩展插件安装
        /// <summary>
        /// 安装扩展插件
        /// </summary>
        /// <param name="vdName">虚拟目录名称</param>
        /// <param name="fored">是否强制安装</param>
        public ResultInfo<bool> ApplyExtPackage(Context ctx, string hostName, string siteName, string vdName, string pkgId, bool fored)
        {
            var service = ServiceFactory.GetService<IPackageService>(ctx);
            service.Initialize(ctx);
            // The install goes through a fresh GetService call after Initialize. The fored flag,
            // which requests a forced install, is passed on unchanged.
            var result = ServiceFactory.GetService<IPackageService>(ctx).ApplyExtPackage(ctx, hostName, siteName, vdName, pkgId, fored);

            // Both the message and the success flag are carried over, and the success flag also
            // serves as the bool value of the result.
            return new ResultInfo<bool>(result.Message, result.Successful, true);
        }
        #endregion

    }
}
