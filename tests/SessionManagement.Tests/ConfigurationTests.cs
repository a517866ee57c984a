/*
 * Loads the component afresh through IsolatedComponent with a changed creation strategy or
 * interceptor class, then checks what its factory hands out. The fresh load has its own copies of
 * the component's and the tests' types, so values cross into it as dynamic objects, as plain ints
 * or through reflection, not through this assembly's enums and classes. The database file is the
 * one SessionTest empties and fills, so the fresh component sees rows the base class adds.
 */
using System;
using System.Reflection;
using TrackIt.Core.Credential;
using TrackIt.Core.SessionManagement;
using TrackIt.Framework.ErrorHandling;
using Xunit;

namespace SessionManagement.Tests
{
    /// <summary>
    /// The component as its settings file configures it, each case loaded afresh.
    /// </summary>
    public class ConfigurationTests : SessionTest
    {
        /// <summary>
        /// Under AlwaysCreate each GetInstance call builds a new implementation, so what one
        /// implementation keeps in memory is not seen by the other.
        /// </summary>
        [Fact]
        public void AlwaysCreate_GivesEachServiceItsOwnImplementation()
        {
            IsolatedComponent component = new IsolatedComponent("AlwaysCreate", "");
            dynamic first = component.GetInstance();
            dynamic second = component.GetInstance();

            // The login type goes in as an int because the fresh component has its own LoginType
            // enum, and Login converts the number to that type.
            dynamic session = first.OpenSession(component.Login((int) LoginType.Administrator, "admin", "secret"));

            // Validity is read from the shared database row, so the second service accepts a
            // session it never opened.
            Assert.True(second.IsValidSession(session.Identifier));
            Assert.Equal("admin", first.GetClientSessionInfo(session.ClientCredentials).PrincipalName);
            // Session information stays with the implementation that opened the session, so asking
            // the second one fails.
            Exception notShared = Assert.ThrowsAny<Exception>(() => second.GetClientSessionInfo(session.ClientCredentials));
            // Both codes are compared as ints because the exception's ErrorCode belongs to the
            // fresh component's types.
            Assert.Equal((int) SessionManagementErrorCode.SessionInformationNotFound, (int) ((dynamic) notShared).ErrorCode);

            // The later service's own implementation is marked AlwaysCreate too, so disposing the
            // service disposes it.
            object interceptor = Field(second, "_interceptor");
            // Walks the private chain from the service's interceptor through its SecureDelegator
            // to the implementation field.
            object implementation = Field(interceptor.GetType().GetProperty("SecureDelegator").GetValue(interceptor), "impl");
            Assert.Equal("AlwaysCreate", implementation.GetType().GetProperty("CreationStrategyType").GetValue(implementation).ToString());
        }

        [Fact]
        public void InterceptorClass_IsPutBetweenTheServiceAndTheImplementation()
        {
            IsolatedComponent component = new IsolatedComponent("Singleton",
                                                                "SessionManagement.Tests.RecordingInterceptor, SessionManagement.Tests");
            dynamic service = component.GetInstance();
            AddSession("tom", TomId, null);

            Assert.True(service.IsTechnicianLoggedIn(TomId));
            // Calls is read from the fresh load's copy of the test type, whose static field is
            // separate from this context's copy. A count of 1 means the single call passed through
            // the interceptor.
            Assert.Equal(1, component.TestType("SessionManagement.Tests.RecordingInterceptor").GetField("Calls").GetValue(null));
        }

        [Fact]
        public void InterceptorClass_ThatCannotBeFound_IsReportedOnEveryCall()
        {
            IsolatedComponent component = new IsolatedComponent("Singleton", "No.Such.Interceptor");

            // The second pass checks that the failure is raised again on a later call, not only on
            // the first.
            for (int call = 0; call < 2; call++)
            {
                Exception misconfigured = Assert.ThrowsAny<Exception>(() => component.GetInstance());
                // The fresh type's code is cast through int so it can be compared with this
                // context's ErrorCode.
                Assert.Equal(ErrorCode.ComponentInitializationError, (ErrorCode) (int) ((dynamic) misconfigured).ErrorCode);
            }
        }

        /// <summary>
        /// Reads a private instance field by name. A wrong name makes GetField return null, so the
        /// GetValue call then fails.
        /// </summary>
        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }

    /// <summary>
    /// An interceptor the tests configure: it counts the calls it passes on.
    /// </summary>
    public class RecordingInterceptor : SessionManagementInterceptor
    {
        /// <summary>
        /// Static, so every interceptor in one load context adds to the same count. Each fresh load
        /// starts its own copy at zero.
        /// </summary>
        public static int Calls;

        public override bool IsTechnicianLoggedIn(int technicianId)
        {
            Calls++;
            // Passes the call on to the base class, so the caller still gets the real answer.
            return base.IsTechnicianLoggedIn(technicianId);
        }
    }
}
