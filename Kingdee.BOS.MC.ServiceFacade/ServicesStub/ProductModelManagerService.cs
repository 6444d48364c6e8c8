/*
 * Exposes product-model and license operations as a service by forwarding each call to the static
 * ProductModelManagerHelper with the same context and arguments. Most methods take the helper's
 * BusinessEntity.ResultInfo and rebuild it as the facade's own ResultInfo type, copying Message,
 * Successful and, for the generic forms, Result. The methods from IsPublicCloud onward return the
 * helper's value unchanged instead. The class keeps no state of its own, so the calls shown here
 * need no particular order. LoanByUser sets the current language before delegating, and
 * SyncProductModel and GetKickedOffUsers answer a null context without calling the helper.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.ServiceFacade;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.ServiceFacade.KDServiceEntity;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.MC.ServiceHelper;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Util;


namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// Service stub built on KDBaseService where every public method is a thin pass-through, so any
    /// change to what an operation actually does has to be made in the helper, not here.
    /// </summary>
    public class ProductModelManagerService : KDBaseService
    {
        /// <summary>
        /// Only hands the service context to the base class; no fields are set.
        /// </summary>
        public ProductModelManagerService(KDServiceContext context)
            : base(context)
        {
        }

        /// <summary>
        /// strTenantId and isReLoadLicByKDCloud default to null and false and reach the helper
        /// unchanged, so callers that omit them get whatever the helper does for those values.
        /// </summary>
        public ResultInfo<KDProduct> GetProductModel(Context ctx, string strTenantId = null,
        bool isReLoadLicByKDCloud = false)
        {
            BusinessEntity.ResultInfo<KDProduct> result = ProductModelManagerHelper.GetProductModel(ctx,
            strTenantId, isReLoadLicByKDCloud);
            // Rewraps the helper result field by field into the facade ResultInfo; the same copy
            // of Message, Result and Successful repeats in the generic methods below, so a new
            // result field would have to be copied in each of them.
            return new ResultInfo<KDProduct>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo<string> GetRequestId(Context ctx)
        {
            BusinessEntity.ResultInfo<string> result = ProductModelManagerHelper.GetRequestId(ctx);
            return new ResultInfo<string>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo<bool> IsGenuine(Context ctx)
        {
            BusinessEntity.ResultInfo<bool> result = ProductModelManagerHelper.IsGenuine(ctx);
            return new ResultInfo<bool>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo<bool> HasBeenCMCloudValidated(Context ctx)
        {
            BusinessEntity.ResultInfo<bool> result = ProductModelManagerHelper.HasBeenCMCloudValidated(ctx);
            return new ResultInfo<bool>(result.Message, result.Result, result.Successful);
        }

        /// <summary>
        /// Non-generic result: only Message and Successful come back to the caller, with no
        /// payload.
        /// </summary>
        public ResultInfo LoanByMobileDevice(Context ctx, string appId, MobileDevice device)
        {
            BusinessEntity.ResultInfo result = ProductModelManagerHelper.LoanByMobileDevice(ctx,
            appId, device);
            return new ResultInfo(result.Message, result.Successful);
        }

        public ResultInfo<string> GetProductCustomName(Context ctx)
        {           
            BusinessEntity.ResultInfo<string> result = ProductModelManagerHelper.GetProductCustomName(ctx);
            return new ResultInfo<string>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo ValidateMCloudVInfo(Context ctx, JSONObject mCloudVInfo)
        {
            BusinessEntity.ResultInfo result = ProductModelManagerHelper.ValidateMCloudVInfo(ctx,
            mCloudVInfo);
            return new ResultInfo(result.Message, result.Successful);
        }

        public ResultInfo ValidateMCloudAInfo(Context ctx, string mCloudAInfo)
        {
            BusinessEntity.ResultInfo result = ProductModelManagerHelper.ValidateMCloudAInfo(ctx, mCloudAInfo);
            return new ResultInfo(result.Message, result.Successful);
        }

        public ResultInfo<string> GetActitityCode(Context ctx)
        {
            BusinessEntity.ResultInfo<string> result = ProductModelManagerHelper.GetActitityCode(ctx);
            return new ResultInfo<string>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo<string> GetCloudValidatePara(Context ctx)
        {
            BusinessEntity.ResultInfo<string> result = ProductModelManagerHelper.GetCloudValidatePara(ctx);
            return new ResultInfo<string>(result.Message, result.Result, result.Successful);
        }

        /// <summary>
        /// force defaults to false and is passed to the helper as is.
        /// </summary>
        public ResultInfo<bool> NeedContinueSend(Context ctx, bool force = false)
        {
            BusinessEntity.ResultInfo<bool> result = ProductModelManagerHelper.NeedContinueSend(ctx,
            force);
            return new ResultInfo<bool>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo LoanByUser(Context appContext, LoggedOnUserInfo userInfo, string pkgId,
        string domainId)
        {
            // Sets the current language from appContext before the helper runs, so
            // language-dependent work inside the helper follows this context; no other method in
            // this class does this first.
            CultureInfoUtils.SetCurrentLanguage(appContext);
            BusinessEntity.ResultInfo result = ProductModelManagerHelper.LoanByUser(appContext,
            userInfo, pkgId, domainId);
            return new ResultInfo(result.Message, result.Successful);
        }

        public ResultInfo ReturnByUser(Context ctx, LoggedOnUserInfo userInfo, string pkgId,
        string domainId)
        {
            BusinessEntity.ResultInfo result = ProductModelManagerHelper.ReturnByUser(ctx,
            userInfo, pkgId, domainId);
            return new ResultInfo(result.Message, result.Successful);
        }

        public ResultInfo KickOffUser(Context ctx, string userToken, bool bForced)
        {
            BusinessEntity.ResultInfo result = ProductModelManagerHelper.KickOffUser(ctx,
            userToken, bForced);
            return new ResultInfo(result.Message, result.Successful);
        }

        /// <summary>
        /// dataStatus is a two-level map from string keys to lists of logged-on users, handed to
        /// the helper untouched along with the site host.
        /// </summary>
        public ResultInfo SyncProductModel(Context ctx, string strBusinessSiteHost,
        Dictionary<string, Dictionary<string, List<LoggedOnUserInfo>>> dataStatus)
        {
            // A null context is reported as success with an empty message and the helper is
            // skipped, so a sync call without a context never shows up as a failure.
            if (ctx == null)
            {
                return new ResultInfo("", true);
            }
            BusinessEntity.ResultInfo result = ProductModelManagerHelper.
            SyncProductModel(ctx, strBusinessSiteHost, dataStatus);
            return new ResultInfo(result.Message, result.Successful);
        }

        /// <summary>
        /// Unlike SyncProductModel, a null context here does not produce an explicit success flag,
        /// only a default result.
        /// </summary>
        public ResultInfo<List<LoggedOnUserInfo>> GetKickedOffUsers(Context ctx,
        string strBusinessSiteHost)
        {
            if (ctx == null)
            {
                // With a null context the caller gets a result built by the parameterless
                // constructor, so its Message, Result and Successful are whatever that constructor
                // sets; the helper is not called.
                return new ResultInfo<List<LoggedOnUserInfo>>();
            }
            BusinessEntity.ResultInfo<List<LoggedOnUserInfo>> result = ProductModelManagerHelper.
            GetKickedOffUsers(ctx, strBusinessSiteHost);
            return new ResultInfo<List<LoggedOnUserInfo>>(result.Message, result.Result,
            result.Successful);
        }

        public ResultInfo<bool> CheckMobileDevicesInfo(Context ctx)
        {
            BusinessEntity.ResultInfo<bool> result = ProductModelManagerHelper.CheckMobileDevicesInfo(ctx);
            return new ResultInfo<bool>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo<BusinessEntity.KDSimpleProduct> GetSimpleProductInfo(Context ctx)
        {
            // The helper's second argument is fixed to null, so this entry point cannot pass
            // anything else for it.
            BusinessEntity.ResultInfo<BusinessEntity.KDSimpleProduct> result = ProductModelManagerHelper.
            GetSimpleProductInfo(ctx, null);
            // KDSimpleProduct is the BusinessEntity type, carried over into the facade result as
            // the payload.
            return new ResultInfo<BusinessEntity.KDSimpleProduct>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo<bool> ValidateProductFail(Context ctx)
        {
            BusinessEntity.ResultInfo<bool> result = ProductModelManagerHelper.ValidateProductFail(ctx);
            return new ResultInfo<bool>(result.Message, result.Result, result.Successful);
        }

        public ResultInfo<KDProduct> GetCurrentISVKDProduct(Context ctx)
        {
            BusinessEntity.ResultInfo<KDProduct> result = ProductModelManagerHelper.GetCurrentISVKDProduct(ctx);
            return new ResultInfo<KDProduct>(result.Message, result.Result, result.Successful);
        }

        /// <summary>
        /// From here to the end of the class the helper's return value is passed straight back,
        /// either a plain value or the BusinessEntity result type, without being rebuilt into the
        /// facade ResultInfo.
        /// </summary>
        public bool IsPublicCloud(Context ctx)
        {
            return ProductModelManagerHelper.IsPublicCloud(ctx);
        }

        /// <summary>
        /// Returns the helper's list directly for the given tenant, with no message or success flag
        /// around it.
        /// </summary>
        public List<LoggedOnUserInfo> GetLoggedOnUsers(Context ctx, string tenantId)
        {
            return ProductModelManagerHelper.GetLoggedOnUsers(ctx, tenantId);
        }

        /// <summary>
        /// The tenant, data center and user id array are forwarded together; the helper's result
        /// object is returned as is.
        /// </summary>
        public BusinessEntity.ResultInfo RemoveRegUser(Context ctx, string tenantId, string dataCenterID, long[] userIds)
        {
            return ProductModelManagerHelper.RemoveRegUser(ctx, tenantId, dataCenterID, userIds);
        }

        /// <summary>
        /// The helper's result, including its list of logged-on users, is returned without copying.
        /// </summary>
        public BusinessEntity.ResultInfo<List<LoggedOnUserInfo>> AddLogging(Context ctx, string tenantId, LoggedOnUserInfo userInfo)
        {
            return ProductModelManagerHelper.AddLogging(ctx, tenantId, userInfo);
        }

        public List<LoggedOnUserInfo> GetLoggings(Context ctx, string tenantId)
        {
            return ProductModelManagerHelper.GetLoggings(ctx, tenantId);
        }

        /// <summary>
        /// The helper's third argument is fixed to an empty string, so callers supply only the
        /// context and the user list.
        /// </summary>
        public BusinessEntity.ResultInfo RegisterUser(Context ctx, List<LoggedOnUserInfo> userGroups)
        {
            return ProductModelManagerHelper.RegisterUser(ctx, userGroups, "");
        }

        public BusinessEntity.ResultInfo AntiDisableRegUser(Context ctx, string tenantId, string dataCenterID, long[] userIds)
        {
            return ProductModelManagerHelper.AntiDisableRegUser(ctx, tenantId, dataCenterID, userIds);
        }

        /// <summary>
        /// softwareCode selects the license reference data; the helper's JSONArray result is
        /// returned unchanged.
        /// </summary>
        public BusinessEntity.ResultInfo<JSONArray> LoadLicRefInfo(Context ctx, string softwareCode)
        {
            return ProductModelManagerHelper.LoadLicRefInfo(ctx, softwareCode);
        }

        public BusinessEntity.ResultInfo ResetRegisterUser(Context ctx, string dataCenterId, List<LoggedOnUserInfo> userGroups, string tenantId = "")
        {
            return ProductModelManagerHelper.ResetRegisterUser(ctx, dataCenterId, userGroups, "");
        }

        /// <summary>
        /// The boolean answer comes wrapped in the helper's own result type, so callers read it
        /// from Result and check Successful.
        /// </summary>
        public BusinessEntity.ResultInfo<bool> IsLoggedIn(Context ctx, string tenantId, LoggedOnUserInfo userInfo)
        {
            return ProductModelManagerHelper.IsLoggedIn(ctx, tenantId, userInfo);
        }
    }
}
