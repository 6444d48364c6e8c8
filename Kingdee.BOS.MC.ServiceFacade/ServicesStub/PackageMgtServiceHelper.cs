/*
 * Static pass-throughs that record the stages of a package install: pre-install, begin, report and
 * complete. Each call resolves an IPackageService for the given context through ServiceFactory and
 * returns that service's string reply unchanged.
 */
using Kingdee.BOS.MC.Contracts;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    public class PackageMgtServiceHelper
    {
        public static string LogPreInstallPkg(Context mgCtx, string argObj)
        {
            // A service is resolved on every call; nothing is cached between these helpers.
            IPackageService service = ServiceFactory.GetPackageService(mgCtx);
            return service.LogPreInstallPkg(mgCtx, argObj);
        }

        public static string LogBeginInstallPkg(Context mgCtx, string argObj)
        {
            IPackageService service = ServiceFactory.GetPackageService(mgCtx);
            return service.LogBeginInstallPkg(mgCtx, argObj);
        }

        public static string LogReportInstall(Context mgCtx, string argObj)
        {
            IPackageService service = ServiceFactory.GetPackageService(mgCtx);
            return service.LogReportInstall(mgCtx, argObj);
        }

        public static string LogReportInstall(string argObj)
        {
            // This overload builds the management data-center context itself from an empty-string
            // argument, so the caller passes only the argument text.
            Context mgCtx = Kingdee.BOS.ServiceHelper.DataCenterService.GetManagementDataCenterContext("");
            IPackageService service = ServiceFactory.GetPackageService(mgCtx);
            return service.LogReportInstall(mgCtx, argObj);
        }

        public static string LogCompleteInstallPkg(Context mgCtx, string argObj)
        {
            IPackageService service = ServiceFactory.GetPackageService(mgCtx);
            return service.LogCompleteInstallPkg(mgCtx, argObj);
        }
    }
}
