/*
 * Provides the base class for service tests, which seeds a new platform state with three data
 * centers and one management user, then installs it as the static current state the services read.
 * Because that state is static, test parallelization is turned off.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>A fresh platform state for each test: the management data center and two others.</summary>
    public abstract class ServiceTests
    {
        /// <summary>
        /// xUnit creates a new test class instance for each test, so every test gets its own state
        /// and context.
        /// </summary>
        protected readonly PlatformState State = new PlatformState();
        protected readonly KDServiceContext KD = new KDServiceContext();

        protected ServiceTests()
        {
            State.DataCenters.Add(new SqlServerDataCenterInfo { Id = "999", Number = "MC", Name = "管理中心", Version = "8.1.0", Created = true });
            State.DataCenters.Add(new SqlServerDataCenterInfo { Id = "100001", Number = "002", Name = "演示", Version = "8.1.0", SiteId = "s1", HostNumber = "H1", Created = true });
            State.DataCenters.Add(new SqlServerDataCenterInfo { Id = "100002", Number = "001", Name = "正式", Version = "8.0.0", SiteId = "s1", Created = true });
            State.Users.Add(new UserRow { DataCenterId = "999", UserId = 1, UserName = "Administrator", Password = "888888" });
            // Installing this as the static current state is why parallel runs are disabled:
            // concurrent tests would overwrite each other's state.
            PlatformState.Current = State;
        }

        protected Context Mgmt
        {
            // Each access builds a new context bound to data center 999, the management center
            // seeded above.
            get { return new Context { DBId = "999" }; }
        }

        protected static List<string> L(params string[] items)
        {
            return new List<string>(items);
        }
    }
}
