using System.Collections;
using System.Configuration.Install;
using Belvefen.Drawing.Setup.CustomActions;
using Xunit;

public class SetupTests
{
    [Fact]
    public void MadeUpKeycodeIsRefused()
    {
        var installer = new AddInInstaller { Context = new InstallContext(null, new[] { "/Keycode=AAAAAAAAAAAA" }) };
        var e = Assert.Throws<InstallException>(() => installer.Install(new Hashtable()));
        Assert.Equal("Invalid keycode.", e.Message);
    }
}
