using System.Drawing;
using System.Windows.Forms;
using SysMonClientApp;
using SysMonStubs;
using System.ServiceProcess;
using Xunit;

namespace SysMonClientApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void loadShowsTheMainServiceStateAndNotConnectedAfterTheFailedConnection()
        {
            TestSupport.install();
            FormClientApp form = TestSupport.start();
            try
            {
                NotifyIcon icon = TestSupport.get<NotifyIcon>(form, "notifyIconClient");
                Assert.Same(TestSupport.get<Icon>(form, "iconOn"), icon.Icon);
                Assert.True(TestSupport.pumpUntil(() => icon.Text == "SmartSystems Console\nNot Connected"));
                Assert.Equal("Switch to Manual Startup", TestSupport.get<ToolStripMenuItem>(form, "toggleStartupToolStripMenuItem").Text);
            }
            finally
            {
                TestSupport.close(form);
            }
        }

        [Fact]
        public void loadShowsDisconnectedWhenTheMainServiceIsStopped()
        {
            TestSupport.install();
            new ServiceController(InstallerStandIn.DEPENDENT_SERVICE).Stop();
            new ServiceController(InstallerStandIn.MAIN_SERVICE).Stop();
            FormClientApp form = TestSupport.start();
            try
            {
                Assert.Same(TestSupport.get<Icon>(form, "iconDisconnected"),
                    TestSupport.get<NotifyIcon>(form, "notifyIconClient").Icon);
            }
            finally
            {
                TestSupport.close(form);
            }
        }
    }
}
