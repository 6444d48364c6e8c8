/*
 * Exposes package management operations as service calls. It logs install progress, imports
 * packages and starts (enables) them in the management center or a business data center, validates
 * and applies packages per site, creates and deletes business data centers, and answers package
 * and site queries. Most methods first resolve a context, usually the management context from
 * DataCenterService.GetManagementDataCenterContext(string.Empty), then call
 * PackageServiceHelper.Initialize, and only then delegate to PackageServiceHelper or an
 * IPackageService. Install messages reach the caller through AddedMsg handlers that call
 * UpdateExecuteProgress, and the milestone-tagged entries are written through
 * MCStubLogHelper.ReportInstall. Several obsolete methods wrap the older dictionary-based Import
 * and Start calls.
 */
using Kingdee.BOS.MC.Contracts;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.Package.ProductModel;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.Resource;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// 程序包管理服务实现
    /// </summary>
    public class PackageMgtService : KDBaseService
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="context"></param>
        public PackageMgtService(KDServiceContext context) : base(context)
        { }

        /// <summary>
        /// 达梦开启安装时记录安装日志
        /// </summary>
        /// <param name="argObj"></param>
        /// <returns></returns>
        public string LogBeginInstallPkgEx(string argObj)
        {
            // Failures are logged and turned into an empty string instead of being thrown, so the
            // caller sees an empty result rather than an exception.
            try
            {
                // The management context is resolved on each call, and the constructor's context
                // is not used.
                var ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
                // Initialize is called before every helper call on the context; the other methods
                // here keep the same order.
                PackageServiceHelper.Initialize(ctx);
                return PackageMgtServiceHelper.LogBeginInstallPkg(ctx, argObj);
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error(string.Empty, "Kingdee.BOS.MC.ServiceFacade.ServicesStub.PackageMgtService.LogBeginInstallPkgEx Fail", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 安装过程中记录安装日志
        /// </summary>
        /// <param name="argObj"></param>
        /// <returns></returns>
        public static string LogInstall(string argObj)
        {
            // This method is static, so it can be called without a service instance;
            // LogReportInstallEx below forwards to it.
            try
            {
                var ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
                PackageServiceHelper.Initialize(ctx);
                return PackageMgtServiceHelper.LogReportInstall(ctx, argObj);
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error(string.Empty, "Kingdee.BOS.MC.ServiceFacade.ServicesStub.PackageMgtService.LogInstall Fail", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 达梦安装过程中记录安装日志
        /// </summary>
        /// <param name="argObj"></param>
        /// <returns></returns>
        public string LogReportInstallEx(string argObj)
        {
            // Forwards to the static LogInstall, so failures are handled the same way and come
            // back as an empty string.
            return LogInstall(argObj);
        }

        /// <summary>
        /// 达梦安装结束时记录安装日志
        /// </summary>
        /// <param name="argObj"></param>
        /// <returns></returns>
        public string LogCompleteInstallPkgEx(string argObj)
        {
            // Same shape as LogBeginInstallPkgEx but records the completion of the install; errors
            // are swallowed into an empty string.
            try
            {
                var ctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
                PackageServiceHelper.Initialize(ctx);
                return PackageMgtServiceHelper.LogCompleteInstallPkg(ctx, argObj);
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error(string.Empty, "Kingdee.BOS.MC.ServiceFacade.ServicesStub.PackageMgtService.LogCompleteInstallPkgEx Fail", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 按组件安装，先创建数据源，再安装程序包
        /// </summary>
        /// <param name="mgmt"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        public Kingdee.BOS.Install.Core.InstallationResult InstallMCPkg(Context mgmt, InstallationArg arg)
        {
            // Writes a Begin log entry, optionally imports the package, starts the imported
            // packages, writes an End log entry and returns arg.Result. An exception is logged
            // twice and then rethrown.
            try
            {
                // A blank data center name falls back to "999". The value is taken from the
                // caller's context before mgmt is replaced below, and it is used as DCItem in
                // every log entry written from the try block.
                var dcName = string.IsNullOrWhiteSpace(mgmt.DataCenterName) ? "999" : mgmt.DataCenterName;
                var log = new InstallLogArg()
                {
                    InstallID = arg.BatchNum,
                    Message = "Begin Install MC DataModel...",
                    LogType = "INFO",
                    Level = 7,
                    Title = "Begin",
                    Milestone = "InstallDMToMC",
                    DCItem = dcName
                };
                // Begin entry at INFO level 7; the matching End entry uses the same milestone
                // "InstallDMToMC".
                MCStubLogHelper.ReportInstall(log);

                // The mgmt parameter is overwritten with the management context, so every later
                // call uses that context whatever the caller passed.
                mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
                PackageServiceHelper.Initialize(mgmt);
                // Unlike most methods here, this path also initializes the kernel runtime before
                // the package service is fetched.
                PackageServiceHelper.InitializeMCKernalRunTime(mgmt);
                var iMCService = ServiceFactory.GetService<IPackageService>(mgmt);
                // A Result is created when absent so the message handler below always has
                // somewhere to collect messages.
                arg.Result = arg.Result ?? new InstallationResult();

                // Each message raised on the result sets progress to 50 and is appended to
                // ResultMsgs.
                AddedMsgEventHandler AddMsg = (s, e) =>
                {
                    this.UpdateExecuteProgress(50, e.Msg.Text);
                    arg.Result.ResultMsgs.Add(e.Msg);
                };
                arg.Result.AddedMsg += AddMsg;
                // Import runs only when PkgUri is non-blank; short-circuit evaluation skips
                // ImportPkg otherwise. A failed import marks the result Fail and the start step is
                // skipped, while a blank PkgUri goes straight to starting.
                if (!string.IsNullOrWhiteSpace(arg.ImportArg.PkgUri) && iMCService.ImportPkg(mgmt, arg.ImportArg).Result != OpeResult.Success)
                {
                    arg.Result.Result = OpeResult.Fail;
                }
                else
                {
                    // With no StartArg supplied, a default one targets data center "999", has no
                    // deploy sites, requires a signature and copies the batch number and
                    // IgnoreWarning from arg.
                    if (arg.StartArg == null)
                    {
                        arg.StartArg = new StartArg() { BatchNum = arg.BatchNum, IgnoreWarning = arg.IgnoreWarning, NeedSignature = true, InstallItem = new InstallItem() { DataCenterIds = new List<string> { "999" }, DeployItems = new List<SiteInfo>() } };
                        // Each id in NeedImportPkgs becomes one StartPkgInfo, e.g. ["A","B"] gives
                        // two entries with PkgId "A" and "B".
                        arg.StartArg.PkgIds = arg.ImportArg.NeedImportPkgs.Select(item => new StartPkgInfo() { PkgId = item }).ToList();
                    }

                    // Start messages set progress to 60. Errors are logged as ERROR level 10,
                    // non-error messages in group "LogToFile" as INFO level 4, and all other
                    // messages only update progress.
                    AddedMsgEventHandler AddStartMsg = (s, e) =>
                    {
                        this.UpdateExecuteProgress(60, e.Msg.Text);
                        if (e.Msg.Type == MsgType.Error)
                        {
                            var logerror = new InstallLogArg()
                            {
                                InstallID = arg.BatchNum,
                                Message = e.Msg.ToString(),
                                LogType = "ERROR",
                                Level = 10,
                                Title = "Do",
                                Milestone = "InstallDMToMC",
                                DCItem = dcName
                            };
                            MCStubLogHelper.ReportInstall(logerror);

                        }
                        else if (e.Msg.Group != null && e.Msg.Group.Equals("LogToFile") && e.Msg.Type != MsgType.Error)
                        {
                            var loginfo = new InstallLogArg()
                            {
                                InstallID = arg.BatchNum,
                                Message = e.Msg.ToString(),
                                LogType = "INFO",
                                Level = 4,
                                Title = "Do",
                                Milestone = "InstallDMToMC",
                                DCItem = dcName
                            };
                            MCStubLogHelper.ReportInstall(loginfo);
                        }
                    };
                    arg.StartArg.AddedMsg += AddStartMsg;
                    // The invoker name is set just before StartPkg runs, so the start call sees
                    // it.
                    arg.StartArg.Invoker = "MCProxy";
                    var result = iMCService.StartPkg(mgmt, arg.StartArg);
                    // The start outcome replaces the result flag, and its messages are appended
                    // after any collected by the handler.
                    arg.Result.Result = result.Result;
                    arg.Result.ResultMsgs.AddRange(result.ResultMsgs);
                }

                // The End entry is written on both branches, including after a failed import.
                var alog = new InstallLogArg()
                {
                    InstallID = arg.BatchNum,
                    Message = "Finish Install MC DataModel",
                    LogType = "INFO",
                    Level = 7,
                    Title = "End",
                    Milestone = "InstallDMToMC",
                    DCItem = dcName
                };
                MCStubLogHelper.ReportInstall(alog);
                return arg.Result;
            }
            catch (Exception ex)
            {
                // The data center name is recomputed from mgmt, which is already the management
                // context if the failure happened after it was replaced.
                var dcName = string.IsNullOrWhiteSpace(mgmt.DataCenterName) ? "999" : mgmt.DataCenterName;
                var log = new InstallLogArg()
                {
                    InstallID = arg.BatchNum,
                    Message = string.Format("Fail InstallMCPkg:{0}", ex.Message),
                    LogType = "ERROR",
                    Level = 10,
                    Title = "Do",
                    Milestone = "InstallDMToMC",
                    DCItem = dcName
                };
                // The failure goes both to the install log and to the system logger before the
                // exception is rethrown.
                MCStubLogHelper.ReportInstall(log);
                Kingdee.BOS.Log.Logger.Error(string.Empty, string.Format("Fail InstallMCPkg:{0}", ex.Message), ex);
                throw ex;
            }
        }

        /// <summary>
        /// 安装程序包，先创建数据源，再安装程序包.导入程序包，启用程序包
        /// </summary>
        /// <returns>是否安装成功</returns>
        [Obsolete("请使用InstallMCPkg")]
        public bool InstallMCPackage(Context mgctx, string[] pkgNames, Stream[] streams)
        {
            //获取管理中心数据中心上下文
            var mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
            //构造参数
            //同名覆盖，如果重复
            var dict = new Dictionary<string, Stream>();
            // Names and streams are paired by index, so streams needs at least as many entries as
            // pkgNames. Dictionary.Add throws ArgumentException on a repeated name.
            for (int i = 0; i < pkgNames.Length; i++)
            {
                dict.Add(pkgNames[i], streams[i]);
            }
            PackageServiceHelper.Initialize(mgmt);
            // Same initialization sequence as InstallMCPkg: helper first, then the kernel runtime.
            PackageServiceHelper.InitializeMCKernalRunTime(mgmt);

            //安装的业务包与管理包是一样的
            var iMCService = ServiceFactory.GetService<IPackageService>(mgmt);

            // The start step runs only after a successful import, and only the packages reported
            // as needing import are started.
            var rs = iMCService.Import(mgmt, dict);
            if (rs.Successful)
            {
                rs = iMCService.Start(mgmt, rs.Result.NeedImportedPackages, 1);

                return rs.Successful;
            }
            // A failed import returns false without attempting the start.
            return false;

        }

        /// <summary>
        /// 按站点，校验应用小版本号是否符合
        /// </summary>
        /// <param name="mgmt"></param>
        /// <param name="dcId"></param>
        /// <param name="manifests"></param>
        /// <returns></returns>
        public Kingdee.BOS.Install.Core.StartResult ValidateToInstallPkg(Context mgmt, string dcId, List<Manifest> manifests)
        {
            try
            {
                // The helper is initialized with the passed context, but validation runs against
                // the business data center context resolved from dcId.
                PackageServiceHelper.Initialize(mgmt);
                //必须是业务数据中心上下文
                Context bizctx = DataCenterService.GetDataCenterContextByID(dcId);
                return PackageServiceHelper.ValidateToInstallPkg(bizctx, manifests);
            }
            catch (Exception ex)
            {
                // Exceptions are rethrown unchanged after being caught.
                throw ex;
            }
        }

        /// <summary>
        /// 按站点安装
        /// </summary>
        /// <param name="mgmt"></param>
        /// <param name="batchNum"></param>
        /// <param name="runSameVer"></param>
        /// <param name="pkgIds"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public Kingdee.BOS.Install.Core.StartResult ApplyPkgsInSite(Context mgmt, string batchNum, bool runSameVer, List<string> pkgIds, InstallItem item)
        {
            // Pure pass-through after initialization; the batch number, same-version flag, ids and
            // install item go to the helper as given.
            PackageServiceHelper.Initialize(mgmt);
            return PackageServiceHelper.ApplyPkgsInSite(mgmt, batchNum, runSameVer, pkgIds, item);
        }

        /// <summary>
        /// 判断文件URL是否可达
        /// </summary>
        /// <param name="pkgFile"></param>
        /// <returns></returns>
        public bool UriCanAccess(string pkgFile)
        {
            // The Uri constructor throws UriFormatException for strings it cannot parse as an
            // absolute URI, so the caller sees an exception rather than false.
            var uri = new Uri(pkgFile);
            var scheme = uri.Scheme.ToLower();
            // Only the "file" scheme is checked, with File.Exists on pkgFile as passed; every
            // other scheme, such as http, returns false.
            switch (scheme)
            {
                case "file":
                    return File.Exists(pkgFile);
                default:
                    break;
            }
            return false;
        }
        /// <summary>
        /// 保存组合包成功信息
        /// </summary>
        /// <param name="batchNum">批次号</param>
        /// <param name="mStr">主程序包清单</param>
        /// <param name="pStr">组合包清单</param>
        /// <returns></returns>
        public bool SaveSuperComboPack(Context mgmt, string batchNum, string mStr, string pStr)
        {
            // Both manifests arrive as XML text and are deserialized before the call. No
            // Initialize call is made on this path.
            Manifest manifest = Serializer.DeserializeFromXml<Manifest>(mStr);
            CompositePackage package = Serializer.DeserializeFromXml<CompositePackage>(pStr);
            IPackageService iMCService = ServiceFactory.GetPackageService(mgmt);
            return iMCService.SaveSuperComboPack(mgmt, batchNum, manifest, package);
        }

        /// <summary>
        /// 更新升级程序包后数据中心的平台版本号
        /// </summary>
        /// <param name="mgmt">管理中心上下文</param>
        /// <param name="batchNum">批次号</param>
        /// <param name="dcId">数据中心Id</param>
        /// <param name="mStr">主程序包清单 当为业务中心的超级组合包升级的时候，这个参数就不能为空</param>
        /// <returns></returns>
        public bool UpdateSuperInfoInDC(Context mgmt, string batchNum, string dcId, string mStr)
        {
            //重新加载当前进程的数据中心上下文
            Context ctx = DataCenterService.GetDataCenterContextByID(dcId);
            // When the data center context resolves, its product information is synchronized
            // first. A null context skips the sync, but the super info update still runs.
            if (ctx!=null)
            {
                Kingdee.BOS.Log.Logger.Debug("BAS", "refresh db id" + dcId + " datacenter version when upgrading in patch package.");
                DataCenterService.SynchronousProductInfoFromBC(ctx);
            }

            //主程序包清单
            Manifest manifest = Serializer.DeserializeFromXml<Manifest>(mStr);
            IPackageService iMCService = ServiceFactory.GetPackageService(mgmt);
            return iMCService.UpdateSuperInfoInDC(mgmt, batchNum, dcId, manifest);
        }

        /// <summary>
        /// 获取业务站点可以被查询到
        /// </summary>
        /// <returns></returns>
        public List<SiteInfo> GetBizSites(string dcId = null)
        {
            // A null dcId, the default, is passed through to the helper unchanged.
            Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
            PackageServiceHelper.Initialize(mgmt);
            return PackageServiceHelper.GetBizSites(mgmt, dcId);
        }

        /// <summary>
        /// 根据程序包文件导入程序包
        /// </summary>
        /// <param name="pkgFile">程序包文件</param>
        /// <returns>是否导入成功</returns>
        [Obsolete("请使用方法ImportPkg")]
        public bool ImportPackageByPkgFile(string pkgFile)
        {
            // A missing file returns false. Otherwise the whole file is loaded into memory and
            // imported under its file name only, without the directory.
            if (File.Exists(pkgFile))
            {
                var arr = new string[] { Path.GetFileName(pkgFile) };
                return ImportPackages(arr, new Stream[] { ReadStream(pkgFile) });
            }
            return false;
        }
        //上传资源包或者远程资源包
        public Kingdee.BOS.Install.Core.ImportResult ImportPkg(Context mgmt, Kingdee.BOS.Install.Core.ImportArg arg)
        {
            // The passed mgmt is replaced by the management context before initialization.
            mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
            PackageServiceHelper.Initialize(mgmt);
            arg.Result = arg.Result ?? new Kingdee.BOS.Install.Core.ImportResult();
            // The handler reads Progress from the sender cast to ImportResult, so the event has to
            // be raised with an ImportResult sender.
            arg.Result.AddedMsg += (s, e) =>
            {
                this.UpdateExecuteProgress((s as Kingdee.BOS.Install.Core.ImportResult).Progress, e.Msg.Text);
            };
            var importResult = PackageServiceHelper.ImportPkg(mgmt, arg);
            // Completed is set only after the helper returns; an exception leaves it unset and
            // propagates.
            importResult.Completed = true;
            return importResult;
        }
        //启用程序包
        public Kingdee.BOS.Install.Core.StartResult StartPkg(Context mgmt, Kingdee.BOS.Install.Core.StartArg arg)
        {
            PackageServiceHelper.Initialize(mgmt);
            // Exactly one data center id is accepted. More than one, or none, throws a localized
            // exception, and the message for none points to ApplyPkgsInSite for site-only
            // enabling.
            if (arg.InstallItem.DataCenterIds.Count > 1)
            {
                throw new Exception(ResManager.LoadKDString("一次只能在一个数据中心启用包", "002510030026319", SubSystemType.BOS));
            }
            if (arg.InstallItem.DataCenterIds.Count == 0)
            {
                throw new Exception(ResManager.LoadKDString("仅需要在业务站点启用包，请使用方法：ApplyPkgsInSite",   "002510030026320",SubSystemType .BOS));
            }
            // The start runs in the business data center's own context. Initialize above used the
            // passed mgmt context.
            var ctx = DataCenterService.GetDataCenterContextByID(arg.InstallItem.DataCenterIds[0]);
            var dcName = string.IsNullOrWhiteSpace(ctx.DataCenterName) ? "999" : ctx.DataCenterName;
            arg.Result = arg.Result ?? new Kingdee.BOS.Install.Core.StartResult();
            // Progress comes from the sender's Progress. Errors are logged as ERROR level 10 and
            // "LogToFile" messages as INFO level 3, both under milestone "InstallDMToBizDC".
            arg.Result.AddedMsg += (s, e) =>
            {
                this.UpdateExecuteProgress((s as Kingdee.BOS.Install.Core.StartResult).Progress, e.Msg.Text);
                if (e.Msg.Type == MsgType.Error)
                {
                    var log = new InstallLogArg()
                    {
                        InstallID = arg.BatchNum,
                        Message = e.Msg.ToString(),
                        LogType = "ERROR",
                        Level = 10,
                        Title = "Do",
                        Milestone = "InstallDMToBizDC",
                        DCItem = dcName
                    };
                    MCStubLogHelper.ReportInstall(log);

                }
                else if (e.Msg.Group != null && e.Msg.Group.Equals("LogToFile") && e.Msg.Type != MsgType.Error)
                {
                    var log = new InstallLogArg()
                    {
                        InstallID = arg.BatchNum,
                        Message = e.Msg.ToString(),
                        LogType = "INFO",
                        Level = 3,
                        Title = "Do",
                        Milestone = "InstallDMToBizDC",
                        DCItem = dcName
                    };
                    MCStubLogHelper.ReportInstall(log);
                }
            };
            var result = PackageServiceHelper.StartPkg(ctx, arg);
            // Completed is set after the helper returns, as in ImportPkg.
            result.Completed = true;
            return result;
        }

        public List<StartPkgInfo> GetImportedPacakges(Context mgmt)
        {
            // Lists imported packages through the helper after initializing it with the given
            // context.
            PackageServiceHelper.Initialize(mgmt);
            return PackageServiceHelper.GetImportedPacakges(mgmt);
        }

        /// <summary>
        /// Detaches every handler currently subscribed to the named event on c, using reflection.
        /// </summary>
        private void RemoveEvent<T>(T c, string name)
        {
            // The handler list comes from a field with the event's name; a null list means nothing
            // is removed.
            Delegate[] invocationList = GetObjectEventList(c, name);

            if (null != invocationList)
            {
                foreach (Delegate oDelegate in invocationList)
                {
                    // The event is looked up on the declared type T, while the field was looked up
                    // on c's runtime type.
                    typeof(T).GetEvent(name).
                        RemoveEventHandler(c, oDelegate);
                }
            }
        }

        /// <summary>
        /// Finds a field named after the event on the object's runtime type, whether public or not,
        /// static or instance.
        /// </summary>
        private Delegate[] GetObjectEventList(object p_Object, string p_EventName)
        {
            FieldInfo _Field = p_Object.GetType().GetField(p_EventName,
                BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // No such field gives null, which callers treat as no handlers.
            if (_Field == null)
            {
                return null;
            }
            object _FieldValue = _Field.GetValue(p_Object);

            // A field holding null, as an event with no subscribers does, fails the pattern match
            // and also gives null.
            if (_FieldValue is Delegate _ObjectDelegate)
            {
                return _ObjectDelegate.GetInvocationList();
            }

            return null;
        }

        /// <summary>
        /// 根据程序包文件的路径，名称导入
        /// </summary>
        /// <param name="pkgNames"></param>
        /// <param name="streams"></param>
        /// <returns></returns>
        [Obsolete("请使用方法ImportPkg")]
        public bool ImportPackages(string[] pkgNames, Stream[] streams)
        {
            // Progress is reported at 1, 5, 30 and 99 around context lookup, dictionary build,
            // initialization and import.
            try
            {
                //进度
                this.UpdateExecuteProgress(1, ResManager.LoadKDString("正在获取管理中心信息", "002510030015499", SubSystemType.BOS));
                //获取管理中心数据中心上下文
                Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
                //构造参数
                //同名覆盖，如果重复
                Dictionary<string, Stream> dict = new Dictionary<string, Stream>();
                // Pairs names and streams by index; a repeated name makes Dictionary.Add throw,
                // and the outer catch logs that.
                for (int i = 0; i < pkgNames.Length; i++)
                {
                    dict.Add(pkgNames[i], streams[i]);
                }
                this.UpdateExecuteProgress(5, ResManager.LoadKDString("完成数据整理",   "002510030015502" , SubSystemType.BOS));
                PackageServiceHelper.Initialize(mgmt);
                this.UpdateExecuteProgress(30, ResManager.LoadKDString("完成初始化", "002510030015505", SubSystemType.BOS));
                BusinessEntity.ResultInfo<BusinessEntity.ConflictInfo> rs = PackageServiceHelper.Import(mgmt, dict);
                this.UpdateExecuteProgress(99, ResManager.LoadKDString("完成导入", "002510030015508", SubSystemType.BOS));
                // A failed import becomes a KDException carrying rs.Message. The catch below logs
                // it with the package names and rethrows it.
                if (rs.Successful)
                {
                    return true;
                }
                throw new KDException(string.Empty, rs.Message);
            }
            catch (Exception ex)
            {
                // Names are joined with commas, e.g. ["a.pkg","b.pkg"] gives "Faild to
                // ImportPackagesa.pkg,b.pkg".
                Kingdee.BOS.Log.Logger.Error(string.Empty, string.Format("Faild to ImportPackages{0}", string.Join(",", pkgNames)), ex);
                throw ex;
            }
        }

        /// <summary>
        /// 导入程序包
        /// </summary>
        /// <param name="pkgName"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        [Obsolete("请使用方法ImportPkg")]
        public bool ImportPackage(string pkgName, Stream stream)
        {
            try
            {
                //获取管理中心数据中心上下文
                Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
                //构造参数
                //同名覆盖，如果重复
                Dictionary<string, Stream> dict = new Dictionary<string, Stream>();
                // Single-package form of ImportPackages, without progress updates; an unsuccessful
                // import throws KDException.
                dict.Add(pkgName, stream);

                PackageServiceHelper.Initialize(mgmt);
                BusinessEntity.ResultInfo<BusinessEntity.ConflictInfo> rs = PackageServiceHelper.Import(mgmt, dict);

                if (rs.Successful)
                {
                    return true;
                }
                throw new KDException(string.Empty, rs.Message);
            }
            catch (Exception ex)
            {
                Kingdee.BOS.Log.Logger.Error(string.Empty, string.Format("Faild to ImportPackages{0}", pkgName), ex);
                throw ex;
            }
        }

        /// <summary>
        /// 应用程序包（启用程序包）
        /// </summary>
        /// <param name="packageId">程序包ID</param>
        /// <returns></returns>
        [Obsolete("请使用方法StartPkg")]
        public bool ApplyPackage(string datacenterId, string packageId)
        {
            // Wraps the single id in a one-element array, so the behaviour matches ApplyPackages.
            return ApplyPackages(datacenterId, new string[] { packageId });
        }

        /// <summary>
        /// 启用程序包
        /// </summary>
        /// <param name="packageIds">程序包ID集合</param>
        /// <returns></returns>
        [Obsolete("请使用方法StartPkg")]
        public bool ApplyPackages(string datacenterId, string[] packageIds)
        {
            this.UpdateExecuteProgress(1,  ResManager.LoadKDString("正在获取业务数据中心信息",  "002510030015511", SubSystemType.BOS));
            //根据数据中心ID获取数据中心上下文
            Context bizCtx = DataCenterService.GetDataCenterContextByID(datacenterId);
            // The helper is initialized with the business data center context here, not the
            // management context.
            PackageServiceHelper.Initialize(bizCtx);
            this.UpdateExecuteProgress(5, ResManager.LoadKDString("完成初始化", "002510030015505", SubSystemType.BOS));
            // Success returns true; failure throws KDException with the helper's message instead
            // of returning false.
            BusinessEntity.ResultInfo<BusinessEntity.ConflictInfo> rs = PackageServiceHelper.Start(bizCtx, packageIds.ToList());
            if (rs.Successful)
            {
                return true;
            }
            throw new KDException(string.Empty, rs.Message);
        }

                /// <summary>
        /// 创建业务数据中心
        /// </summary>
        /// <param name="dc"></param>
        /// <returns></returns>
        public bool CreateBusinessDC(DataCenterInfo.SqlServerDataCenterInfo dc)
        {
            Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);

            // The data center is registered first, and the creation then uses the info returned by
            // registration.
            DataCenterInfo.SqlServerDataCenterInfo newDC = DataCenterService.RegistBusinessDataCenter(dc, false) as DataCenterInfo.SqlServerDataCenterInfo;
            return DataCenterService.CreateDataCenter(newDC);

        }
        /// <summary>
        /// 删除业务数据中心
        /// </summary>
        /// <param name="datacenterId"></param>
        /// <returns></returns>
        public bool DeleteBusinessDC(int datacenterId)
        {
            List<DataCenterInfo.AbstarctDataCenterInfo> deleteDCInfo = new List<DataCenterInfo.AbstarctDataCenterInfo>();
            Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // The numeric id is converted to a string for the lookup, and the single result is
            // deleted through the management context.
            var dc = DataCenterService.GetBusinessDataCenterInfo(datacenterId.ToString());
            //用数据中心自己的DBA账号删除，不限数据库类型
            deleteDCInfo.Add(dc);
            DataCenterService.DeleteDataCenter(mgmt, deleteDCInfo.ToArray());
            // Returns true whenever DeleteDataCenter does not throw.
            return true;
        }
        /// <summary>
        /// 卸载程序包
        /// </summary>
        /// <param name="datacenterId">数据中心ID</param>
        /// <param name="packagesIds">程序包ID集合</param>
        /// <returns></returns>
        public bool RemovePackage(int datacenterId, string[] packagesIds)
        {
            Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
            PackageServiceHelper.Initialize(mgmt);
            // Removal runs in the management context for the given package ids; true is returned
            // unless an exception escapes.
            PackageServiceHelper.Remove(mgmt, packagesIds.ToList());
            return true;
        }
        public Kingdee.BOS.ServiceFacade.KDServiceEntity.ResultInfo<string> ApplyInstallItem(string pkgId, InstallItem item)
        {
            try
            {
                // Only the management context is resolved and initialized; success comes back as a
                // ResultInfo with empty strings and true.
                Context mgctx = DataCenterService.GetManagementDataCenterContext(string.Empty);
                PackageServiceHelper.Initialize(mgctx);

                return new Kingdee.BOS.ServiceFacade.KDServiceEntity.ResultInfo<string>("", "", true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as a failed ResultInfo carrying the exception
                // message instead of being thrown.
                Kingdee.BOS.Log.Logger.Error(string.Empty, string.Format("Failt to apply install item{0}", ex.Message), ex);
                return new Kingdee.BOS.ServiceFacade.KDServiceEntity.ResultInfo<string>(ex.Message, "", false);
            }
        }
        /// <summary>
        /// 根据数据中心名称查找数据中心
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public Context GetDataCenterContextByNum(string number)
        {
            // Pass-through lookup by data center number.
            return DataCenterService.GetDataCenterContextByNum(number);
        }
        /// <summary>
        /// 获取数据中心安装的程序包
        /// </summary>
        /// <param name="dcId">数据中心Id</param>
        /// <returns>已安装的程序包集合</returns>
        public List<InstalledPackage> GetInstalledPackages(string dcId)
        {
            // The package service is resolved from the data center's own context, and dcId is
            // passed to the query again.
            Context ctx = DataCenterService.GetDataCenterContextByID(dcId);
            var service = ServiceFactory.GetService<IPackageService>(ctx);
            return service.GetInstalledPacakges(ctx, dcId);
        }
        /// <summary>
        /// 获取资源站或者管理中心包集合
        /// </summary>
        /// <param name="siteType">资源包，还是定义包，也可能安装时输入的资源包</param>
        /// <returns></returns>
        public List<StartPkgInfo> GetSitePkgSets(SiteInfoType siteType)
        {
            //不依赖于任何数据中心进行管理中心账套初始化
            Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
            // No Initialize call precedes this query.
            return PackageServiceHelper.GetSitePkgSets(mgmt, siteType);
        }

        private Stream ReadStream(string filePath)
        {
            // The file is copied into a MemoryStream, so the file handle is closed before the
            // caller reads the stream.
            MemoryStream ms = new MemoryStream();
            FileStream fs = File.OpenRead(filePath);
            // The buffer is sized to the whole file, e.g. 2048 bytes for a 2048-byte file, and
            // filled by a single Read call.
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();
            ms.Write(buffer, 0, buffer.Length);
            // The position is reset to 0 so the importer reads from the first byte rather than
            // from the end of the written data.
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }
    }
}
