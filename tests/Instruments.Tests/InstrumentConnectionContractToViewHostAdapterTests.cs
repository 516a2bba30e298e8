/*
 * Tests that the host adapter handles an add-in that has vanished. A RealProxy stands in for the
 * IConnect contract: it grants the lifetime token so the adapter can be built, then fails every
 * other call with a RemotingException. The test expects failed calls to return null, the view to
 * stop reporting itself alive, and exactly one notice that requires shutdown.
 */
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments.HostSideAdapter;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    public class InstrumentConnectionContractToViewHostAdapterTests
    {
        /// <summary>A contract whose add-in is gone: past the lifetime token, every call fails as remoting does.</summary>
        private class LostConnectContract : RealProxy
        {
            public LostConnectContract() : base(typeof(IConnect)) { }

            /// <summary>
            /// The lifetime-token call succeeds with a return of 1; every other method returns the
            /// remoting exception to the caller.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == "AcquireLifetimeToken")
                    return new ReturnMessage(1, null, 0, call.LogicalCallContext, call);
                return new ReturnMessage(new RemotingException("Object has been disconnected or does not exist at the server."), call);
            }
        }

        [Fact]
        public void A_lost_addin_is_reported_once_as_fatal_and_no_longer_alive()
        {
            var view = new InstrumentConnectionContractToViewHostAdapter((IConnect)new LostConnectContract().GetTransparentProxy());
            var notices = new List<HostViewNoticeToApp>();
            // Notices reach the test through this callback, which appends them to the list.
            view.InitializeAddInToHostCommunication(notices.Add);

            // Each failed call yields null rather than an exception reaching the test.
            Assert.Null(view.GetConnectionParameters("T-1"));
            Assert.Null(view.GetBitmap());

            Assert.False(view.Alive);
            // Two calls failed but only one notice arrives, and it requires shutdown.
            Assert.True(Assert.Single(notices).ShutdownRequired);
        }
    }
}
