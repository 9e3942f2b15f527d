using System.Collections;
using System.Configuration.Install;
using Belvefen.Drawing.Setup.CustomActions;
using Xunit;

public class SetupTests
{
    // Set as the setup's host sets it: Mono's InstallContext would keep "/" in "/Keycode=...".
    // An empty keycode falls back to the stored one, and there is none here.
    [Theory]
    [InlineData("")]
    [InlineData("AAAAAAAAAAAA")]
    public void NoValidKeycodeIsRefused(string keycode)
    {
        var installer = new AddInInstaller { Context = new InstallContext() };
        installer.Context.Parameters["Keycode"] = keycode;
        var e = Assert.Throws<InstallException>(() => installer.Install(new Hashtable()));
        Assert.Equal("Invalid keycode.", e.Message);
    }
}
