/*
 * Checks that the main window reads cspOJSC.ini from its startup folder and says in the log
 * whether it did, and that RSA_bitSize falls back to 1024 when missing, not a number, zero or
 * negative.
 */
using Xunit;

namespace P11_Demo.Tests
{
    public class StartTests : UITest
    {
        [Fact]
        public void MainWindowLoadsIniBesideProgramAndSaysSo()
        {
            using (var form = TestUI.Show("[config]\npfxFile=/tmp/a.pfx\nRSA_bitSize=2048\n"))
            {
                Assert.True(form.AppConfig.loaded);
                Assert.Equal("/tmp/a.pfx", form.AppConfig.pfxFile);
                Assert.Equal(2048, form.AppConfig.RSA_bitSize);
                Assert.Contains("загружены", TestUI.Log(form));
            }
            // Null makes TestUI.Show delete the ini, so the not-found path is taken.
            using (var form = TestUI.Show(null))
            {
                Assert.False(form.AppConfig.loaded);
                Assert.Contains("не найден", TestUI.Log(form));
            }
        }

        [Theory]
        [InlineData("", 1024)]
        [InlineData("RSA_bitSize=abc\n", 1024)]
        [InlineData("RSA_bitSize=0\n", 1024)]
        [InlineData("RSA_bitSize=-512\n", 1024)]
        [InlineData("RSA_bitSize=2048\n", 2048)]
        public void RsaBitSizeFallsBackTo1024(string line, int expected)
        {
            // Written straight to the ini path and loaded by a bare Config, with no window.
            System.IO.File.WriteAllText(TestUI.IniFile, "[config]\n" + line);
            var config = new Config();
            config.load(TestUI.IniFile);
            Assert.Equal(expected, config.RSA_bitSize);
        }
    }
}
