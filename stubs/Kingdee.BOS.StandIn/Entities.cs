// Stand-in for the platform's entity types that the facade services take and hand back: result
// wrappers, data centers, ISVs, parameters, CRM info, product-model and health-center entities.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Kingdee.BOS.BusinessEntity
{
    public class ResultInfo
    {
        public string Message { get; set; }
        public bool Successful { get; set; }
    }

    public class ResultInfo<T> : ResultInfo
    {
        public ResultInfo() { }

        public ResultInfo(string message, T result, bool successful)
        {
            Message = message;
            Result = result;
            Successful = successful;
        }

        public T Result { get; set; }
    }

    public class ConflictInfo
    {
        public List<string> NeedImportedPackages { get; set; } = new List<string>();
    }

    public class KDSimpleProduct
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class ISV
    {
        public string Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
    }

    public class LanguageInfo
    {
        public LanguageInfo(int lcid, string name)
        {
            LCID = lcid;
            Name = name;
        }

        public int LCID { get; set; }
        public string Name { get; set; }
    }

    public class DCListParam
    {
        public string SiteId { get; set; }
        public string TenantId { get; set; }
    }

    public class CRMServiceCustInfo
    {
        public string ProductCode { get; set; }
        public string CustName { get; set; }
        public string Contact { get; set; }
        public string Phone { get; set; }
    }

    public class ValidateInstallParam
    {
        public string HostName { get; set; }
        public string Version { get; set; }
    }

    public class ValidateInstallResult
    {
        public bool Successful { get; set; }
        public string Message { get; set; }
    }

    public class MCInfo
    {
        public string Number { get; set; }
        public string Version { get; set; }
        public bool IsPublicCloud { get; set; }
        public int DataCenterCount { get; set; }
    }

    public class DCVersionInfo
    {
        public string DataCenterId { get; set; }
        public string Version { get; set; }
    }
}

namespace Kingdee.BOS.ServiceFacade.KDServiceEntity
{
    public class ResultInfo
    {
        public ResultInfo() { }

        public ResultInfo(string message, bool successful)
        {
            Message = message;
            Successful = successful;
        }

        public string Message { get; set; }
        public bool Successful { get; set; }
    }

    public class ResultInfo<T> : ResultInfo
    {
        public ResultInfo() { }

        public ResultInfo(string message, T result, bool successful) : base(message, successful)
        {
            Result = result;
        }

        public T Result { get; set; }
    }
}

namespace Kingdee.BOS.MC.ServiceFacade.KDServiceEntity
{
    public class MetaVersionCacheParam
    {
        public string CacheAraeKey { get; set; }
        public List<string> Formids { get; set; } = new List<string>();
        public int ModelTypeId { get; set; }
        public string Version { get; set; }
    }

    public class HostInfo
    {
        public string Name { get; set; }
    }

    public class SiteInfor
    {
        public string HostName { get; set; }
        public string Name { get; set; }
        public string PhysicalPath { get; set; }
        public string Type { get; set; }
        public int Port { get; set; }
        public string DefaultPage { get; set; }
    }

    public class VirtualDirectoryInfo
    {
        public string HostName { get; set; }
        public string SiteName { get; set; }
        public string Name { get; set; }
        public string PhysicalPath { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public string DefaultPage { get; set; }
    }
}

namespace Kingdee.BOS.DataCenterInfo
{
    public enum DatabaseType { MS_SQL_Server = 2, Oracle = 3, PostgreSQL = 6 }

    public abstract class AbstarctDataCenterInfo
    {
        public string Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string HostNumber { get; set; }
        public string TenantId { get; set; }
        public string SiteId { get; set; }
        public bool IsThird { get; set; }
        public Context.DataBaseCategory Category { get; set; }
        public DatabaseType DatabaseType { get; set; }
        public bool Created { get; set; }
        public Dictionary<string, object> SafeSetting { get; set; }
    }

    public class SqlServerDataCenterInfo : AbstarctDataCenterInfo
    {
        public string DbServerInstance { get; set; }
        public string DatabaseName { get; set; }
        public string DBAUser { get; set; }
        public string DBAPassword { get; set; }
    }

    public class DataCenter
    {
        public string Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
    }
}

namespace Kingdee.BOS.Orm.DataEntity
{
    public class DynamicObject : Dictionary<string, object>
    {
        public DynamicObject() { }

        public DynamicObject(IDictionary<string, object> values) : base(values) { }
    }

    public class DynamicObjectCollection : List<DynamicObject> { }
}

namespace Kingdee.BOS.Authentication
{
    public class LoginResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string UserName { get; set; }
        public long UserId { get; set; }
        public Context Context { get; set; }
    }
}

namespace Kingdee.BOS.MC.DataEntity
{
    public class FileUploadProgress
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public long TotalSize { get; set; }
        public long UploadedSize { get; set; }
    }

    public class ReportResult
    {
        public string FileId { get; set; }
        public int Percent { get; set; }
        public bool Completed { get; set; }
        public bool Successful { get; set; }
        public string Message { get; set; }
    }
}

namespace Kingdee.BOS.ProductModel
{
    public class KDProduct
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class MobileDevice
    {
        public string DeviceId { get; set; }
        public string Name { get; set; }
    }

    public class LoggedOnUserInfo
    {
        public string TenantId { get; set; }
        public string DataCenterId { get; set; }
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string UserToken { get; set; }
        public string SiteHost { get; set; }
    }
}

namespace Kingdee.BOS.Core.SysConfig.Entiy
{
    public class Schedule
    {
        public string Id { get; set; }
        public string HostId { get; set; }
        public string Name { get; set; }
        public bool IsRunOut { get; set; }
    }
}

namespace Kingdee.BOS.BusinessEntity.CloudHealthCenter
{
    public class CollectedData
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Data { get; set; }
    }

    public class AppHostNode
    {
        public string ID { get; set; }
        public string ParentId { get; set; }
        public int HostType { get; set; }
        public string HostName { get; set; }
        public string DBServerType { get; set; }
        public string IP4 { get; set; }
        public bool IsMaster { get; set; }
        public string Name { get; set; }

        [JsonIgnore]
        public AppHostNode Parent { get; set; }
    }

    public class MonitoringSchemeInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Category { get; set; }
        public string TagId { get; set; }
    }

    public class ParameterInfo
    {
        public string Group { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public int Category { get; set; }
        public string TagId { get; set; }
    }

    public class UploadPluginInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string HostId { get; set; }
    }

    public class WarnMessage
    {
        public int Id { get; set; }
        public string HostId { get; set; }
        public int ReadStatus { get; set; }
        public int WarnType { get; set; }
        public int WarnLevel { get; set; }
        public DateTime Time { get; set; }
        public string Content { get; set; }
    }
}
