using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace P11_Demo.Tests
{
    /// <summary>
    /// The pfx check through the main window, with the cspOJSC.exe stand-in beside the tests, and
    /// the runner's error paths that it rests on. test.pfx holds "CN=P11_Demo test", password "secret".
    /// </summary>
    public class PfxTests : UITest
    {
        static string CheckPfx(string password)
        {
            string pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test.pfx");
            using (var form = TestUI.Show("[config]\npfxFile=" + pfx + "\n"))
            {
                TestUI.Find(form, "txtPfxPassword").Text = password;
                return TestUI.Click(form, "btnCheckPfx");
            }
        }

        [Fact]
        public void PfxCheckLogsTheCertificate()
        {
            string log = CheckPfx("secret");
            Assert.Contains("\"subject\": \"CN=P11_Demo test\"", log);
            Assert.Contains("\"hasPrivateKey\": true", log);
        }

        [Fact]
        public void WrongPfxPasswordLogsTheToolsError()
        {
            Assert.Contains("\"error\":", CheckPfx("wrong"));
        }

        [Fact]
        public async Task RunnerErrorsCarryTheOutputOrTheTimeout()
        {
            var runner = new ConsoleAppRunner();
            var invalid = await Assert.ThrowsAsync<Exception>(() => runner.RunAsync<JObject>("/bin/echo", "not json"));
            Assert.Contains("not json", invalid.Message);
            await Assert.ThrowsAsync<TimeoutException>(() => runner.RunAsync<JObject>("/bin/sleep", "10", 200));
        }
    }
}
