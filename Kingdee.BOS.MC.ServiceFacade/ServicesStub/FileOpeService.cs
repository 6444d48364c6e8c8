/*
 * Receives upload progress as a JSON string and deserializes it to FileUploadProgress. It writes
 * the raw string to the info log and reports the progress through CloudOpeServiceHelper under the
 * management data center context. The ReportResult is returned serialized back to a string.
 */
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.MC.DataEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// 文件操作的服务实现类
    /// </summary>
    public class FileOpeService : KDBaseService
    {
        public FileOpeService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 上报进度
        /// </summary>
        /// <param name="prg"></param>
        /// <returns></returns>
        public string ReportUploadProgress(string prg)
        {
            // Deserialization runs first, so input that cannot be parsed throws before anything is
            // logged or reported.
            FileUploadProgress p = KDObjectConverter.DeserializeObject<FileUploadProgress>(prg);
            Context ctx = DataCenterService.GetManagementDataCenterContext("");
            Logger.Info("", prg);
            ReportResult rst = CloudOpeServiceHelper.ReportUploadProgress(ctx, p);
            return KDObjectConverter.SerializeObject(rst);
        }
    }

}
