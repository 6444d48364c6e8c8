/*
 * Management center login: LoginMgtCenter calls the inherited UserService.ValidateUser with fixed
 * first arguments "" and "999", followed by the given user name, password and locale id.
 */
using Kingdee.BOS.ServiceEntity;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.ServiceFacade.ServicesStub.User;
using Kingdee.BOS.ServiceFacade.KDServiceFx;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    /// <summary>
    /// 远程客户端处理用户登录验证的服务实现
    /// </summary>
    public class MCUserService : UserService
    {
        public MCUserService(KDServiceContext context)
            : base(context)
        { 

        }

        /// <summary>
        /// 管理中心登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="lcid"></param>
        /// <returns></returns>
        public LoginResult LoginMgtCenter(string username, string password, int lcid = 2052)
        {
           // lcid defaults to 2052, the Windows locale id for Simplified Chinese, when the caller
           // omits it.
           return base.ValidateUser("", "999", username, password, lcid);            
        }
    }
}
