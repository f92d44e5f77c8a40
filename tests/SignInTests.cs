using System;
using System.Threading.Tasks;
using DraroTia;
using Xunit;

// The sign-ins share HomeByMeUtils' one listener on its fixed port: one class, so one xunit
// collection, keeps them from running at once. Run under stubs/with-browser.sh.
public class SignInTests
{
    private const string server = "http://127.0.0.1:59699";

    // Signs in through the stand-in sign-in service and returns the token that was kept.
    private static string signIn(string clientId, bool stopWhileWaiting = false)
    {
        Stubs.SignInService service = new Stubs.SignInService(server + "/");
        service.start();
        try
        {
            Task login = Task.Run(() => HomeByMeUtils.HomeByMeLoginBrowser(server, clientId));
            // A stop before the listener starts does nothing, so stop again until the sign-in ends.
            for (int i = 0; stopWhileWaiting && i < 100 && !login.Wait(100); i++)
            {
                HomeByMeUtils.stopHBMListener();
            }
            Assert.True(login.Wait(TimeSpan.FromSeconds(30)), "the sign-in did not end");
            return HomeByMeUtils.getHBMAccessToken();
        }
        finally
        {
            service.stop();
        }
    }

    [Fact]
    public void signInEndsWithValidToken()
    {
        string token = signIn("test-client");
        Assert.Equal(3, token.Split('.').Length);
        Assert.False(HomeByMeUtils.isByMePlatformTokenExpired(token));
    }

    [Fact]
    public void signInRefusedByServiceLeavesNoToken()
    {
        Assert.Equal("", signIn(""));
    }

    [Fact]
    public void stopHBMListenerEndsWaitingSignIn()
    {
        string browser = Environment.GetEnvironmentVariable("BROWSER");
        // A browser that never comes back.
        Environment.SetEnvironmentVariable("BROWSER", "true");
        try
        {
            Assert.Equal("", signIn("test-client", true));
        }
        finally
        {
            Environment.SetEnvironmentVariable("BROWSER", browser);
        }
    }
}
