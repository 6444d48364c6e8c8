/*
 * Wraps the package install steps (pre-install, begin, report progress and complete) as typed
 * calls. Each method serializes its argument object to a string with KDObjectConverter and passes
 * it to the matching PackageMgtServiceHelper logging call under a management context. It then
 * deserializes the returned string into that step's result type. A blank or whitespace response is
 * logged at info level and becomes null, and an exception in serializing, calling or deserializing
 * is logged as an error and also becomes null, so callers check for null rather than catch. The
 * class keeps no state, and the order of the steps is left to the caller.
 */
using System;
using Kingdee.BOS.DataEntity;
using Kingdee.BOS.DataEntity.Profile;
using Kingdee.BOS.DataEntity.Serialization;
using Kingdee.BOS.DataManipulation;
using Kingdee.BOS.DataTransformation.EntityConvert;
using Kingdee.BOS.JSON;
using Kingdee.BOS.JSON.Linq;
using Kingdee.BOS.JSON.Schema;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Ultils;
using Kingdee.BOS.ServiceHelper.ManagementCenter;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Models;
using Kingdee.BOS.BusinessEntity.ReportManagement;
using Kingdee.BOS.BusinessEntity.Search;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.Log;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.Install.Core;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// 部署器的代理帮助类
    /// </summary>
    public class DeployerProxyHelper
    {
        /// <summary>
        /// Pre-install step: sends the serialized PreInstallArg to LogPreInstallPkg and parses the
        /// reply into a PreInstallRet.
        /// </summary>
        public static PreInstallRet PreInstall(Context mgCtx, PreInstallArg preArg)
        {
            try
            {
                string preParam = KDObjectConverter.SerializeObject(preArg);
                string strRet = PackageMgtServiceHelper.LogPreInstallPkg(mgCtx, preParam);
                // IsNullOrWhiteSpace covers null, "" and replies such as "   ". None of these can
                // be deserialized into a result, so they return null after an info log instead of
                // reaching the deserializer.
                if (string.IsNullOrWhiteSpace(strRet))
                {
                    Logger.Info("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper " + "get an empty result, preInstall fail");
                    return null;
                }

                return KDObjectConverter.DeserializeObject<PreInstallRet>(strRet);
            }
            catch (Exception ex)
            {
                Logger.Error("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper.PreInstall", ex);
            }

            // Reached only after the catch block, so a failure at any step inside the try ends
            // here as null.
            return null;
        }

        /// <summary>
        /// Begin-install step. It has the same shape as PreInstall but calls LogBeginInstallPkg and
        /// returns a BeginInstallRet.
        /// </summary>
        public static BeginInstallRet BeginInstall(Context mgCtx, BeginInstallArg beginArg)
        {
            try
            {
                string beginParam = KDObjectConverter.SerializeObject(beginArg);
                string strRet = PackageMgtServiceHelper.LogBeginInstallPkg(mgCtx, beginParam);
                if (string.IsNullOrWhiteSpace(strRet))
                {
                    Logger.Info("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper " + "get an empty result, beginInstall fail");
                    return null;
                }

                return KDObjectConverter.DeserializeObject<BeginInstallRet>(strRet);
            }
            catch (Exception ex)
            {
                Logger.Error("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper.beginInstall", ex);
            }
            
            return null;
        }


        /// <summary>
        /// Reports install progress with a management context supplied by the caller. The overload
        /// below fetches that context itself.
        /// </summary>
        public static ReportInstallRet ReportInstall(Context mgCtx, ReportInstallerArg arg)
        {
            try
            {
                string param = KDObjectConverter.SerializeObject(arg);
                string strRet = PackageMgtServiceHelper.LogReportInstall(mgCtx, param);
                if (string.IsNullOrWhiteSpace(strRet))
                {
                    Logger.Info("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper " + "get an empty result, reportInstall fail");
                    return null;
                }

                return KDObjectConverter.DeserializeObject<ReportInstallRet>(strRet);
            }
            catch (Exception ex)
            {
                Logger.Error("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper.ReportInstall", ex);
            }

            return null;
        }

        public static ReportInstallRet ReportInstall(ReportInstallerArg arg)
        {
            try
            {
                // The context is fetched inside the try, so a failure to obtain it is logged and
                // returns null like any other failure in this method.
                Context mgCtx = DataCenterService.GetManagementDataCenterContext("");
                string param = KDObjectConverter.SerializeObject(arg);
                string strRet = PackageMgtServiceHelper.LogReportInstall(mgCtx, param);
                if (string.IsNullOrWhiteSpace(strRet))
                {
                    Logger.Info("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper " + "get an empty result, reportInstall fail");
                    return null;
                }

                return KDObjectConverter.DeserializeObject<ReportInstallRet>(strRet);
            }
            catch (Exception ex)
            {
                Logger.Error("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper.ReportInstall", ex);
            }

            return null;
        }

        /// <summary>
        /// Final step: sends the completion argument to LogCompleteInstallPkg and returns the
        /// parsed CompleteInstallRet, or null on an empty reply or an exception.
        /// </summary>
        public static CompleteInstallRet CompleteInstall(Context mgCtx, CompleteInstallArg arg)
        {
            try
            {
                string param = KDObjectConverter.SerializeObject(arg);
                string strRet = PackageMgtServiceHelper.LogCompleteInstallPkg(mgCtx, param);
                if (string.IsNullOrWhiteSpace(strRet))
                {
                    Logger.Info("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper " + "get an empty result, completeInstall fail");
                    return null;
                }

                return KDObjectConverter.DeserializeObject<CompleteInstallRet>(strRet);
            }
            catch (Exception ex)
            {
                Logger.Error("", "Kingdee.BOS.MC.ServiceFacade.ServicesStub-DeployerProxyHelper.CompleteInstall", ex);
            }

            return null;
        }
    }
}
