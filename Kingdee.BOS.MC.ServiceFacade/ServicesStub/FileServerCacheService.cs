/*
 * Exposes reading and updating a per-key file server configuration version as a service. The
 * caller's context and key are passed straight to FileServerCacheServiceHelper, and its integer is
 * returned unchanged.
 */
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.MC.ServiceHelper;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// 针对文件服务器相关接口的实现。
    /// </summary>
    public class FileServerCacheService : KDBaseService
    {
        public FileServerCacheService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 获取对应key对应的文件服务器配置项
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetFileServerConfigVersion(Context ctx,string key) {
            // The key is not validated here, so empty or unknown keys are handled entirely by the
            // helper.
            return FileServerCacheServiceHelper.GetFileServerConfigVersion(ctx,key);
        }

        /// <summary>
        /// 更新对应key对应的文件服务器配置项
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public int UpdateFileServerConfigVersion(Context ctx, string key)
        {
            // The integer returned after the update comes from the helper as-is, and no exception
            // handling is done at this level.
            return FileServerCacheServiceHelper.UpdateFileServerConfigVersion(ctx, key);
        }
    }
}
