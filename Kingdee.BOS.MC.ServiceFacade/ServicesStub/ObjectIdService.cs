/*
 * Hands out a batch of new object ids in one call, one ObjectId.New14BitId value per array slot.
 */
using Kingdee.BOS.ServiceFacade.KDServiceFx;

namespace Kingdee.BOS.MC.ServiceFacade.ServicesStub
{
    public class ObjectIdService : KDBaseService
    {
        public ObjectIdService(KDServiceContext context)
            : base(context)
        { }

        /// <summary>
        /// 生成新ID
        /// </summary>
        public string[] GenerateNewId(int count)
        {
            // A count of 0 gives an empty array; a negative count throws.
            string[] ids = new string[count];
            for (int i = 0; i < count; i++)
            {
                ids[i] = ObjectId.New14BitId();
            }
            return ids;
        }
    }
}
