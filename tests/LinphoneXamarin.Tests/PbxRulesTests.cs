// Rules of the PBX stand-in and the engine stand-in that the app's login, call and chat jobs rest on.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Linphone;
using Xunit;

namespace LinphoneXamarin.Tests
{
    public class PbxRulesTests
    {
        static Core register(PbxProcess pbx, string user, string password)
        {
            var f = Factory.Instance;
            var core = f.CreateCore(null, null, IntPtr.Zero);
            core.AddAuthInfo(f.CreateAuthInfo(user, null, password, null, null, "127.0.0.1"));
            var proxy = core.CreateProxyConfig();
            proxy.IdentityAddress = f.CreateAddress("sip:" + user + "@127.0.0.1");
            proxy.ServerAddr = "sip:127.0.0.1:" + pbx.Port + ";transport=tcp";
            proxy.RegisterEnabled = true;
            core.AddProxyConfig(proxy);
            until(core, () => proxy.State == RegistrationState.Ok || proxy.State == RegistrationState.Failed);
            return core;
        }

        static void until(Core core, Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < 10000) { core.Iterate(); Thread.Sleep(10); }
            Assert.True(done());
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using var pbx = new PbxProcess();
            var proxy = register(pbx, "1001", "wrong").DefaultProxyConfig;
            Assert.Equal(RegistrationState.Failed, proxy.State);
            Assert.Equal(Reason.Forbidden, proxy.Error);
            Assert.Equal(RegistrationState.Ok, register(pbx, "1001", "alice1001").DefaultProxyConfig.State);
        }

        [Fact]
        public void CallToBusyNumberEndsWithBusy()
        {
            using var pbx = new PbxProcess();
            var core = register(pbx, "1001", "alice1001");
            var call = core.InviteAddressWithParams(core.InterpretUrl("2001"), core.CreateCallParams(null));
            until(core, () => call.State == CallState.Released);
            Assert.Equal(Reason.Busy, call.Reason);
        }

        [Fact]
        public void MessageToAwayUserArrivesAtItsNextRegistration()
        {
            using var pbx = new PbxProcess();
            Assert.Equal("ok", pbx.Send("message 1001 1002 see you"));
            pbx.WaitFor("MESSAGE from 1001 to 1002 stored");
            var bob = register(pbx, "1002", "bob1002");
            until(bob, () => bob.ChatRooms.Any());
            Assert.Equal("see you", bob.ChatRooms.Single().LastMessageInHistory.Utf8Text);
        }
    }
}
