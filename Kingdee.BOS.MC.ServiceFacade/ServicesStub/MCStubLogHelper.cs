/*
 * Serializes the install log argument with KDObjectConverter and passes that string to
 * PackageMgtServiceHelper.LogReportInstall, returning its answer unchanged.
 */
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.Util;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// 安装日志上报：序列化后经管理中心的安装日志服务记录
    /// </summary>
    public static class MCStubLogHelper
    {
        public static string ReportInstall(InstallLogArg log)
        {
            return PackageMgtServiceHelper.LogReportInstall(KDObjectConverter.SerializeObject(log));
        }
    }
}
