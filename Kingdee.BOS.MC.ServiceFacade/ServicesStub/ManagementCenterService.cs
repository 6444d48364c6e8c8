/*
 * Keeps process-wide state for the management center in static fields that every instance of this
 * service shares, and otherwise forwards calls to helper services. One piece of state is a
 * two-level map of metadata versions: cache area, then model-type cache key, then version string.
 * UpdateFormTypeVersion2MCAppCache writes it, GetFormTypeVersionFromMCAppCache and
 * AsyncMetaCacheFromMC read it, and ClearMCFormTypeVersionCache empties one area. The other is
 * three lock-guarded dictionaries that CanGetScheduleByDataCenterId and CancelSign use to give one
 * background job tag at a time the right to schedule work for a data center. Most remaining
 * methods resolve the management data center context with an empty argument and return the
 * helper's result as is.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.Cache;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ElementMetadata;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.Install.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.MC.Contracts;
using Kingdee.BOS.MC.ServiceFacade.KDServiceEntity;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using FacadeEntity = Kingdee.BOS.ServiceFacade.KDServiceEntity;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
	public class ManagementCenterService : KDBaseService
	{
		/// <summary>
		/// Outer key is the cache area key and inner key is the string from
		/// DomainModel.GetModelTypeCacheKey; both levels compare keys with ordinal,
		/// case-insensitive rules. Because the field is static, all service instances in the
		/// process see the same versions.
		/// </summary>
		private static ConcurrentDictionary<string, ConcurrentDictionary<string, string>> _dicCacheFormTypeVersion = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Time of each background job tag's most recent call to CanGetScheduleByDataCenterId,
		/// keyed by tag rather than by data center. A tag that calls for any one data center
		/// therefore refreshes its standing for every data center it owns.
		/// </summary>
		private static Dictionary<string, DateTime> backgroundJobSignIn = new Dictionary<string, DateTime>();

		/// <summary>
		/// Most recent interval, in minutes, that each tag passed in; a tag counts as stale after
		/// 1.5 times this interval.
		/// </summary>
		private static Dictionary<string, int> scheduleIntervalCache = new Dictionary<string, int>();

		/// <summary>
		/// Maps a data center id to the tag that currently owns scheduling for it; one tag may own
		/// several data centers.
		/// </summary>
		private static Dictionary<string, string> dcIdCache = new Dictionary<string, string>();

		/// <summary>
		/// Guards the three scheduling dictionaries above, so that each check-then-update sequence
		/// in CanGetScheduleByDataCenterId and CancelSign runs as one step.
		/// </summary>
		private static object lockObject = new object();

		public ManagementCenterService(KDServiceContext context)
			: base(context)
		{
		}

		/// <summary>
		/// 【当租户变更时】 调用管理中心更新租户元数据的版本号
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		public bool UpdateFormTypeVersion2MCAppCache(MetaVersionCacheParam param)
		{
			ConcurrentDictionary<string, string> vers;
			// The area is looked up once before the loop. If it is missing, vers stays null and
			// the area is only created when the first non-empty form id arrives, so a call with no
			// usable ids adds no area.
			_dicCacheFormTypeVersion.TryGetValue(param.CacheAraeKey, out vers);
			foreach (string formId in param.Formids)
			{
				// Null or empty form ids are skipped without error.
				if (formId != null && formId.Length > 0)
				{
					string cacheKey = DomainModel.GetModelTypeCacheKey(formId, param.ModelTypeId);
					// GetOrAdd registers a new area's inner dictionary and hands every concurrent
					// caller that same instance. Areas are emptied, never removed, so it stays.
					if (vers == null)
					{
						vers = _dicCacheFormTypeVersion.GetOrAdd(param.CacheAraeKey, k => new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase));
					}
					// Any earlier version for the key is overwritten, so the last writer wins; the
					// method returns true whatever happened.
					vers.AddOrUpdate(cacheKey, param.Version, (k, v) => param.Version);
				}
			}
			return true;
		}

		/// <summary>
		/// 【租户应用服务器】 通过租户应用服务缓存区,获取元数据的版本号
		/// </summary>
		/// <returns></returns>
		public string GetFormTypeVersionFromMCAppCache(string areaCacheKey, string formId, int modelTypeId = 0)
		{
			// A miss on either the area or the key yields an empty string, not null.
			string version = string.Empty;
			ConcurrentDictionary<string, string> vers;
			_dicCacheFormTypeVersion.TryGetValue(areaCacheKey, out vers);
			// To hit, formId and modelTypeId must produce the same key that
			// UpdateFormTypeVersion2MCAppCache built from param.ModelTypeId; the default
			// modelTypeId is 0.
			string modelTypeCacheKey = DomainModel.GetModelTypeCacheKey(formId, modelTypeId);
			if (vers == null)
			{
				return version;
			}
			string ver;
			if (vers.TryGetValue(modelTypeCacheKey, out ver))
			{
				version = ver;
			}
			return version;
		}

		/// <summary>
		/// 【服务器】 从MC异步获取所有租户的元数据版本信息
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, string> AsyncMetaCacheFromMC(string areaKey, Dictionary<string, string> dct)
		{
			// When nothing is cached, a new empty dictionary comes back. Otherwise the caller's
			// dct is changed in place and returned: a different cached version replaces the
			// caller's value, an equal one removes the key, and an uncached key is left alone.
			// Example: dct {A:"1", B:"2", C:"3"} against cache {A:"1", B:"5"} returns {B:"5",
			// C:"3"}.
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			if (_dicCacheFormTypeVersion.Count == 0)
			{
				return dictionary;
			}
			ConcurrentDictionary<string, string> vers;
			_dicCacheFormTypeVersion.TryGetValue(areaKey, out vers);
			if (vers == null || vers.Count == 0)
			{
				return dictionary;
			}
			// The keys are copied to a list first because the loop removes entries from dct, which
			// would break enumeration over dct.Keys directly.
			List<string> keys = dct.Keys.ToList();
			for (int i = 0; i < keys.Count; i++)
			{
				string key = keys[i];
				string ver;
				if (vers.TryGetValue(key, out ver))
				{
					if (ver != dct[key])
					{
						dct[key] = ver;
					}
					else
					{
						dct.Remove(key);
					}
				}
			}
			return dct;
		}

		/// <summary>
		/// 清理管理中心内存里的元数据版本号缓存
		/// </summary>
		/// <param name="areaKey"></param>
		/// <returns></returns>
		public bool ClearMCFormTypeVersionCache(string areaKey)
		{
			// An unknown area key does nothing. After clearing, GetFormTypeVersionFromMCAppCache
			// returns empty strings for the area and AsyncMetaCacheFromMC returns an empty
			// dictionary for it.
			if (_dicCacheFormTypeVersion.ContainsKey(areaKey))
			{
				_dicCacheFormTypeVersion[areaKey].Clear();
			}
			return true;
		}

		/// <summary>
		/// 【多租户环境下，当多个元数据发生变化时】 调用管理中心清空redis中租户元数据的版本号缓存，并通知所有租户应用清理本地元数据
		/// </summary>
		/// <param name="region">区域</param>
		/// <param name="area">应用中心</param>
		/// <returns></returns>
		public bool ClearRegionAreaCache(string region, string area)
		{
			// Passes area first and region second, the reverse of this method's own parameter
			// order.
			CacheUtil.ClearCache(area, region);
			return true;
		}

		/// <summary>
		/// 当更新了权限策略、权限关系、权限组织时，调用管理服务，更新权限缓存版本号
		/// </summary>
		/// <param name="mgmt"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public int UpdatePermissionVersion(Context mgmt, string key)
		{
			// Permission version calls are pure pass-throughs to
			// PermissionVersionCacheServiceHelper, using the caller's context and key.
			return PermissionVersionCacheServiceHelper.UpdatePermissionVersion(mgmt, key);
		}

		/// <summary>
		/// [业务中心] 获取权限缓存权限，用于对比权限缓存的版本号，用于判断是否加载最新的权限
		/// </summary>
		/// <param name="mgmt"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public int GetPermissionVersion(Context mgmt, string key)
		{
			return PermissionVersionCacheServiceHelper.GetPermissionVersion(mgmt, key);
		}

		/// <summary>
		/// 【服务器】 从MC异步获取所有租户的权限版本信息
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, int> AsyncCacheFromMC(Context mgmt, Dictionary<string, int> dict)
		{
			return PermissionVersionCacheServiceHelper.AsyncCacheFromMC(mgmt, dict);
		}

		/// <summary>
		/// 【多租户环境下，当应用服务器启动时】 调用管理中心获取所有租户的权限信息版本缓存
		/// </summary>
		/// <param name="mgmt"></param>
		/// <returns></returns>
		public ConcurrentDictionary<string, int> GetPermissionCacheVersionsFromMC(Context mgmt)
		{
			return PermissionVersionCacheServiceHelper.GetPermissionCacheVersionsFromMC(mgmt);
		}

		/// <summary>
		/// 获取管理中心的数据中心信息
		/// </summary>
		/// <returns></returns>
		public AbstarctDataCenterInfo GetManagementDataCenterInfo()
		{
			return ManagementCenterServiceHelper.GetManagementDataCenterInfo();
		}

		public AbstarctDataCenterInfo GetBusinessDataCenterInfo(Context mgmt, string dcId)
		{
			return DataCenterService.GetBusinessDataCenterInfo(dcId);
		}

		public Context GetDataCenterContextByID(string dataCenterID)
		{
			return DataCenterService.GetDataCenterContextByID(dataCenterID);
		}

		public List<AbstarctDataCenterInfo> GetBusinessDataCenterInfoByIds(Context mgmt, List<string> lstDataCenterId)
		{
			List<AbstarctDataCenterInfo> list = new List<AbstarctDataCenterInfo>();
			// One lookup per id, with results in input order and any duplicate ids looked up
			// again.
			foreach (string dataCenterId in lstDataCenterId)
			{
				list.Add(DataCenterService.GetBusinessDataCenterInfo(dataCenterId));
			}
			return list;
		}

		public List<LanguageInfo> GetDataCenterLoginLanguages(string dbId, DatabaseType dbType, string clientLCName)
		{
			Context dataCenterContextById = DataCenterService.GetDataCenterContextByID(dbId);
			if (dataCenterContextById == null)
			{
				// An unresolvable data center id becomes a NullReferenceException with a localized
				// message rather than a null return.
				throw new NullReferenceException(string.Format(ResManager.LoadKDString("数据中心标识为{0}，获取的上下文为空！", "002099030027822", SubSystemType.App), dbId));
			}
			// The CultureInfo constructor throws if clientLCName is not a culture name that .NET
			// recognizes.
			dataCenterContextById.UserLocale = new CultureInfo(clientLCName);
			List<LanguageInfo> list = new List<LanguageInfo>();
			DataTable langList = DataCenterService.GetLangList(dataCenterContextById);
			if (langList == null)
			{
				// A null table gives an empty list, not an exception.
				return list;
			}
			foreach (DataRow row in langList.Rows)
			{
				object numberValue = row["fmsnumber"];
				object nameValue = row["FName"];
				// Rows with an empty number or name are logged and skipped, not added to the list.
				// int.Parse throws if the number column is not an integer.
				if (numberValue == null || numberValue == DBNull.Value)
				{
					Logger.Info("GetDataCenterLoginLanguages", "dr[\"fmsnumber\"]==null");
				}
				else if (nameValue == null || nameValue == DBNull.Value)
				{
					Logger.Info("GetDataCenterLoginLanguages", "dr[\"FName\"]==null");
				}
				else
				{
					list.Add(new LanguageInfo(int.Parse(numberValue.ToString()), nameValue.ToString()));
				}
			}
			return list;
		}

		public List<AbstarctDataCenterInfo> GetAllBusinessDataCenterInfo(Context ctx, string siteId)
		{
			return DataCenterService.GetAllBusinessDataCenterInfo(ctx);
		}

		/// <summary>
		/// 获取当前登录用户注册码（租户字母吗）
		/// </summary>
		/// <param name="ctx"></param>
		/// <returns></returns>
		public string GetUserRegistrationCode(Context ctx, bool needGenuine = false, string strTenantId = null)
		{
			string userRegistrationCode = ManagementCenterServiceHelper.GetUserRegistrationCode(ctx, needGenuine, strTenantId);
			return userRegistrationCode;
		}

		public string GetSoftwareUniqueCode()
		{
			// The management data center context is resolved with an empty argument here and in
			// the other parameterless entry points below.
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			ResultInfo<string> keyCodeResult = MachineKeyServiceHelper.GetKeyCode(mgmt);
			// Only the key code string is returned; the helper's Message and Successful flags are
			// not passed back.
			return keyCodeResult.Result;
		}

		public string GetTenantId()
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return MachineKeyServiceHelper.GetTenantId(mgmt);
		}

		public FacadeEntity.ResultInfo<string> ValidateKeyCode()
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			ResultInfo<string> validateResult = MachineKeyServiceHelper.ValidateKeyCode(mgmt);
			// Copies the message, result and success flag into the facade's own ResultInfo type.
			return new FacadeEntity.ResultInfo<string>(validateResult.Message, validateResult.Result, validateResult.Successful);
		}

		public FacadeEntity.ResultInfo<string> ValidateMCKeyCode()
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			ResultInfo<string> mckeycodeResult = MachineKeyServiceHelper.ValidateMCKeyCode(mgmt);
			return new FacadeEntity.ResultInfo<string>(mckeycodeResult.Message, mckeycodeResult.Result, mckeycodeResult.Successful);
		}

		public FacadeEntity.ResultInfo<string> RegistBusinessAppServer(string computer, string ip, string url)
		{
			return new FacadeEntity.ResultInfo<string>
			{
				Successful = true
			};
		}

		private KDSite LoadKDSite(Context mgmt, string computer, string ip, string url)
		{
			// A null context gives a null site. Otherwise the site always carries the computer, ip
			// and url passed in, with VDName and SiteName set only on a match.
			if (mgmt == null)
			{
				return null;
			}
			KDSite site = new KDSite();
			site.Computer = computer;
			site.Ip = ip;
			site.Url = url;
			try
			{
				IPackageService service = ServiceFactory.GetService<IPackageService>(mgmt);
				service.Initialize(mgmt);
				List<DeployItem> allDeploySites = service.GetAllDeploySites("");
				// Deploy items are filtered by host name, ignoring case under the current culture,
				// and the first item whose display name matches the url's virtual directory wins.
				foreach (DeployItem item in from t in allDeploySites
					where t.HostName.Equals(site.Computer, StringComparison.CurrentCultureIgnoreCase)
					select t)
				{
					string vdName = new Uri(url).PathAndQuery.TrimStart('/').Split('/')[0];
					if (CompareVDName(vdName, item.DisplayName))
					{
						site.VDName = item.DisplayName;
						site.SiteName = item.SiteName;
						break;
					}
				}
			}
			catch (Exception exception)
			{
				// Any failure, including a url that Uri cannot parse, is logged. The site built so
				// far is still returned.
				Logger.Error("", $"Fail to read site name and VD name,compoute:{computer},ip:{ip},url:{url}", exception);
			}
			return site;
		}

		private bool CompareVDName(string source, string target)
		{
			// A blank name becomes "/", and "/" and "root" are then both mapped to "". As a
			// result, "", whitespace, "/" and "root" all compare equal to each other.
			if (string.IsNullOrWhiteSpace(source))
			{
				source = "/";
			}
			if (string.IsNullOrWhiteSpace(target))
			{
				target = "/";
			}
			Dictionary<string, string> rootNames = new Dictionary<string, string>();
			rootNames.Add("/", "");
			rootNames.Add("root", "");
			if (rootNames.Keys.Contains(source))
			{
				source = rootNames[source];
			}
			if (rootNames.Keys.Contains(target))
			{
				target = rootNames[target];
			}
			// The final comparison ignores case under the current culture.
			return source.Equals(target, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// 获取系统参数表的参数值,目前该方法只供auth组件B++配置中心校验查询密码时调用
		/// </summary>
		/// <returns></returns>
		public bool GetMCSysParameterValue(string key)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			// The stored parameter value is read as a bool.
			return ManagementCenterServiceHelper.GetMCSysParameterValue<bool>(mgmt, key);
		}

		/// <summary>
		/// 获取数据中心列表
		/// </summary>
		/// <param name="curDBCategory">当前用户登录的账套所属的数据库类别</param>
		/// <param name="siteId">站点Id</param>
		/// <returns></returns>
		public List<DataCenter> GetDataCenterList(Context.DataBaseCategory curDBCategory, string siteId, string TenantId = null)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			if (mgmt == null)
			{
				// An unavailable management context gives an empty list instead of an exception.
				return new List<DataCenter>();
			}
			return ManagementCenterServiceHelper.GetDataCenterList(mgmt, curDBCategory, siteId, TenantId);
		}

		public List<DataCenter> GetDataCenterListForSite(DCListParam param)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			if (mgmt == null)
			{
				return new List<DataCenter>();
			}
			IMCDataCenterService service = ServiceFactory.GetService<IMCDataCenterService>(mgmt);
			try
			{
				return service.GetDataCenterListForSite(mgmt, param);
			}
			finally
			{
				// The service is closed in finally, so it is released even when the call throws.
				ServiceFactory.CloseService(service);
			}
		}

		public List<DeployItem> GetAllDeploySites(string dcId)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			// Looks up deploy sites for the given dcId through the management context;
			// GetDeploySites below does the same with a caller-supplied context.
			return ServiceFactory.GetService<IPackageService>(mgmt).GetDeploySites(mgmt, dcId);
		}

		public List<DeployItem> GetDeploySites(Context ctx, string dcId)
		{
			return ServiceFactory.GetService<IPackageService>(ctx).GetDeploySites(ctx, dcId);
		}

		public List<ISV> GetISVList(Context ctx)
		{
			return ManagementCenterServiceHelper.GetISVList(ctx);
		}

		public bool SaveISV(Context ctx, ISV isv)
		{
			return ManagementCenterServiceHelper.SaveISV(ctx, isv);
		}

		public ISV GetCurrentISV(Context ctx)
		{
			return ManagementCenterServiceHelper.GetCurrentISV(ctx);
		}

		public bool SetCurrentISV(Context ctx, ISV isv)
		{
			return ManagementCenterServiceHelper.SetCurrentISV(ctx, isv);
		}

		/// <summary>
		/// 返回多语言辅助资料是否被使用
		/// </summary>
		/// <param name="dcId"></param>
		/// <param name="localedId"></param>
		/// <returns></returns>
		public bool MLIsUsed(string dcId, int localedId)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return ManagementCenterServiceHelper.MLIsUsed(mgmt, dcId, localedId);
		}

		/// <summary>
		/// 是否是公有云部署
		/// </summary>
		/// <param name="ctx"></param>
		/// <returns></returns>
		public bool IsDeployAsPublicCloud(Context ctx)
		{
			return ProductModelManagerHelper.IsPublicCloud(ctx);
		}

		/// <summary>
		/// 创建租户
		/// </summary>
		/// <param name="strJSON"></param>
		/// <returns></returns>
		public string CreateTenant(string strJSON)
		{
			return ManagementCenterServiceHelper.CreateTenant(strJSON);
		}

		/// <summary>
		/// 更新租户
		/// </summary>
		/// <param name="strJSON"></param>
		/// <returns></returns>
		public string UpdateTenant(string strJSON)
		{
			return ManagementCenterServiceHelper.UpdateTenant(strJSON);
		}

		/// <summary>
		/// 删除租户
		/// </summary>
		/// <param name="strJSON"></param>
		/// <returns></returns>
		public string DeleteTenant(string strJSON)
		{
			return ManagementCenterServiceHelper.DeleteTenant(strJSON);
		}

		/// <summary>
		/// 获取数据中心数据结构版本标识
		/// </summary>
		/// <param name="ctx"></param>
		/// <returns></returns>
		public string GetDataCenterVersion(Context ctx)
		{
			return ManagementCenterServiceHelper.GetDataCenterVersion(ctx);
		}

		/// <summary>
		/// 根据数据中心Id判断后台任务是否被允许调度，作业后台任务并发控制
		/// </summary>
		/// <param name="dcId"></param>
		/// <param name="backgroundJobTag"></param>
		/// <param name="scheduleInterval"></param>
		/// <returns></returns>
		public bool CanGetScheduleByDataCenterId(string dcId, string backgroundJobTag, int scheduleInterval = 10)
		{
			lock (lockObject)
			{
				// The tag's interval and heartbeat are recorded before any decision. A tag that
				// gets false still refreshes its own standing, which protects any data centers it
				// already owns.
				scheduleIntervalCache[backgroundJobTag] = scheduleInterval;
				backgroundJobSignIn[backgroundJobTag] = DateTime.Now;
				// The first tag to ask for a data center becomes its owner.
				if (dcIdCache.Count == 0 || !dcIdCache.ContainsKey(dcId))
				{
					dcIdCache[dcId] = backgroundJobTag;
					return true;
				}
				string owner = dcIdCache[dcId];
				// The owner compared with == is case-sensitive, so a tag differing only in case
				// counts as another tag.
				if (owner == backgroundJobTag)
				{
					return true;
				}
				// Relies on every tag stored in dcIdCache having entries in backgroundJobSignIn
				// and scheduleIntervalCache. Both are set above before a tag can own anything, and
				// a heartbeat is removed only once its tag owns nothing.
				TimeSpan sinceLastCall = DateTime.Now - backgroundJobSignIn[owner];
				// Another tag may take over once the owner has been silent for 1.5 times its own
				// interval. Example: an owner interval of 10 gives 900 seconds, so a caller gets
				// true if the owner last called 16 minutes ago and false at 14 minutes.
				if (sinceLastCall.TotalSeconds >= scheduleIntervalCache[owner] * 60 * 1.5)
				{
					dcIdCache[dcId] = backgroundJobTag;
					// The displaced owner's heartbeat is dropped if it owns no other data center;
					// its interval entry stays in scheduleIntervalCache.
					if (!dcIdCache.Values.Contains(owner))
					{
						backgroundJobSignIn.Remove(owner);
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 重置Lic
		/// </summary>
		/// <param name="tenantId"></param>
		/// <returns></returns>
		public string ResetLic(string tenantId)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return ProductModelManagerHelper.ResetLic(mgmt, tenantId);
		}

		/// <summary>
		/// 保存客户在服务器注册的产品信息
		/// </summary>
		/// <param name="custInfo">服务企业信息</param>
		public void SaveCRMCustInfo(CRMServiceCustInfo custInfo)
		{
			ManagementCenterServiceHelper.SaveCRMCustInfo(custInfo);
		}

		/// <summary>
		/// 获取客户在服务器注册的产品信息
		/// </summary>
		/// <param name="productCode">产品代码</param>
		/// <returns></returns>
		public CRMServiceCustInfo GetCRMCustInfo(string productCode)
		{
			return ManagementCenterServiceHelper.GetCRMCustInfo(productCode);
		}

		/// <summary>
		/// 获取数据中心的安全设置
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="dataCenterId"></param>
		/// <returns></returns>
		public DynamicObject GetDCSafeSetting(Context ctx, string dataCenterId)
		{
			return ManagementCenterServiceHelper.GetDCSafeSetting(ctx, dataCenterId);
		}

		/// <summary>
		/// [通过域名获取数据中心TenantId]
		/// </summary>
		/// <param name="host"></param>
		/// <returns></returns>
		public string GetTenantIdByHost(string host)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return ManagementCenterServiceHelper.GetTenantIdByHost(mgmt, host);
		}

		public string GetCPEnabledAcctId(DCListParam param)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			// Public cloud takes the site's data center with the lowest Number, or null if there
			// is none. Otherwise the id comes from the "CPDataCenterID" user parameter.
			if (DataCenterService.IsDeployAsPublicCloud(mgmt))
			{
				DataCenter dataCenter = GetDataCenterListForSite(param).OrderBy(t => t.Number).FirstOrDefault();
				if (dataCenter != null)
				{
					return dataCenter.Id;
				}
				return null;
			}
			return GetCPEnabledAcctIdForUnTenant(mgmt);
		}

		private string GetCPEnabledAcctIdForUnTenant(Context mgmt)
		{
			string webServerHostName = PathServiceHelper.GetWebServerHostName();
			// Reads the parameter stored under the web server host name with user id -1.
			string dataCenterId = UserParamterServiceHelper.Load(mgmt, webServerHostName, -1L, "CPDataCenterID");
			if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(dataCenterId))
			{
				SiteManagementService siteManagementService = new SiteManagementService(KDContext);
				FacadeEntity.ResultInfo<List<HostInfo>> hosts = siteManagementService.GetHosts(mgmt);
				// If that is blank, only the first host returned by SiteManagementService is tried
				// as a second key. The result may still be blank.
				webServerHostName = (hosts != null && hosts.Result.Count > 0) ? hosts.Result[0].Name : "";
				if (!webServerHostName.Equals(""))
				{
					dataCenterId = UserParamterServiceHelper.Load(mgmt, webServerHostName, -1L, "CPDataCenterID");
				}
			}
			return dataCenterId;
		}

		public string GetSRMEnabledAcctId(DCListParam param)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			if (DataCenterService.IsDeployAsPublicCloud(mgmt))
			{
				// Same selection as GetCPEnabledAcctId, but for the "SRMDataCenterID" parameter.
				DataCenter dataCenter = GetDataCenterListForSite(param).OrderBy(t => t.Number).FirstOrDefault();
				if (dataCenter != null)
				{
					return dataCenter.Id;
				}
				return null;
			}
			return GetSRMEnabledAcctIdForUnTenant(mgmt);
		}

		private string GetSRMEnabledAcctIdForUnTenant(Context mgmt)
		{
			string webServerHostName = PathServiceHelper.GetWebServerHostName();
			string dataCenterId = UserParamterServiceHelper.Load(mgmt, webServerHostName, -1L, "SRMDataCenterID");
			if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(dataCenterId))
			{
				SiteManagementService siteManagementService = new SiteManagementService(KDContext);
				FacadeEntity.ResultInfo<List<HostInfo>> hosts = siteManagementService.GetHosts(mgmt);
				webServerHostName = (hosts != null && hosts.Result.Count > 0) ? hosts.Result[0].Name : "";
				if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(webServerHostName))
				{
					dataCenterId = UserParamterServiceHelper.Load(mgmt, webServerHostName, -1L, "SRMDataCenterID");
				}
			}
			if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(dataCenterId))
			{
				// A third fallback that reads the same key from the "SVM_SystemParameter" object
				// when both host-based lookups come back blank.
				dataCenterId = UserParamterServiceHelper.Load(mgmt, "SVM_SystemParameter", -1L, "SRMDataCenterID");
			}
			return dataCenterId;
		}

		/// <summary>
		/// 保存管理中心，用户参数
		/// </summary>
		/// <param name="sKey"></param>
		/// <param name="parameterObjId"></param>
		/// <param name="userId"></param>
		/// <param name="xml"></param>
		/// <returns></returns>
		public bool SaveMCUserParamter(string parameterObjId, long userId = -1L, string xml = "", string sKey = "", bool bFormatXml = true)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return UserParamterServiceHelper.Save(mgmt, parameterObjId, userId, xml, sKey, bFormatXml);
		}

		/// <summary>
		/// 获取管理中心的用户参数
		/// </summary>
		/// <param name="sKey"></param>
		/// <param name="parameterObjId"></param>
		/// <param name="userId"></param>
		/// <returns></returns>
		public string LoadMCUserParamter(string parameterObjId, long userId = -1L, string sKey = "")
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return UserParamterServiceHelper.Load(mgmt, parameterObjId, userId, sKey);
		}

		public ValidateInstallResult ValidateInstallerByParam(ValidateInstallParam param)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return ManagementCenterServiceHelper.ValidateInstallerByParam(mgmt, param);
		}

		public MCInfo GetMCInfo(string clientToken)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return ManagementCenterServiceHelper.GetMCInfo(mgmt, clientToken);
		}

		public DCVersionInfo GetDataCenterVersionInfo(string dcId)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			return ManagementCenterServiceHelper.GetDataCenterVersionInfo(mgmt, dcId);
		}

		/// <summary>
		/// 保存MDC启动的数据中心Id
		/// </summary>
		/// <param name="dbid"></param>
		/// <returns></returns>
		public bool SaveMDCStart(string dbid)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext("");
			if (DataCenterService.IsDeployAsPublicCloud(mgmt))
			{
				// Public cloud keeps a comma list of ids, possibly wrapped in a Root element. The
				// wrapper is stripped, the list is split, and dbid is appended and saved only if
				// absent. Example: "<Root>a,b</Root>" plus "c" saves "a,b,c"; plus "a" saves
				// nothing and returns false.
				string storedIds = UserParamterServiceHelper.Load(mgmt, "AccId", -1L, "UserParameter") ?? string.Empty;
				storedIds = storedIds.Replace("<Root>", "").Replace("</Root>", "").Replace("<Root/>", "")
					.Replace("<Root />", "")
					.Trim();
				List<string> ids = storedIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
				if (!ids.Contains(dbid))
				{
					ids.Add(dbid);
					return UserParamterServiceHelper.Save(mgmt, "AccId", -1L, string.Join(",", ids), "UserParameter", true);
				}
			}
			else
			{
				// Outside public cloud the stored value is replaced by this single id.
				return UserParamterServiceHelper.Save(mgmt, "AccId", -1L, dbid, "UserParameter", true);
			}
			return false;
		}

		public AbstarctDataCenterInfo GetThirdBusinessDataCenterFromMC(string dataCenterId)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
			return K3CloudDataExtendServiceHelper.GetThirdBusinessDataCenterFromMC(mgmt, dataCenterId);
		}

		public List<AbstarctDataCenterInfo> GetAllThirdBusinessDataCentersFromMC()
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
			return K3CloudDataExtendServiceHelper.GetAllThirdBusinessDataCentersFromMC(mgmt);
		}

		public string GetHostNumberByDataCenterId(string dcId)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
			return ManagementCenterServiceHelper.GetHostNumberByDataCenterId(mgmt, dcId);
		}

		/// <summary>
		/// 获取对象存储账户信息
		/// </summary>
		/// <returns></returns>
		public DynamicObjectCollection GetCloudStroageAccountInfo()
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
			return ManagementCenterServiceHelper.GetCloudStroageAccountInfo(mgmt);
		}

		public ResultInfo<int> ServiceDeadlineValidate(bool isOnline = true)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
			return ManagementCenterServiceHelper.ServiceDeadlineValidate(mgmt, isOnline);
		}

		public AbstarctDataCenterInfo GetDataCenterInfoForDBConnect(string dbId)
		{
			Context mgmt = DataCenterService.GetManagementDataCenterContext(string.Empty);
			return DataCenterService.GetDataCenterInfoForDBConnect(mgmt, dbId);
		}

		public void CancelSign(string dcId, string backgroundJobTag)
		{
			lock (lockObject)
			{
				// Only the current owner can release a data center, and here the tag comparison
				// ignores case.
				if (dcIdCache.ContainsKey(dcId) && backgroundJobTag.EqualsIgnoreCase(dcIdCache[dcId]))
				{
					dcIdCache.Remove(dcId);
				}
				// The tag's heartbeat is dropped only if it owns no other data center.
				if (backgroundJobSignIn.ContainsKey(backgroundJobTag) && !dcIdCache.Values.Contains(backgroundJobTag))
				{
					backgroundJobSignIn.Remove(backgroundJobTag);
				}
			}
		}
	}
}
