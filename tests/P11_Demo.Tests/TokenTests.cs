using Xunit;

namespace P11_Demo.Tests
{
    /// <summary>
    /// The token jobs through the main window's buttons, with the driver stand-in beside the tests.
    /// The token keeps its state for the whole run, so each test makes the keys it needs.
    /// </summary>
    public class TokenTests : UITest
    {
        // The stand-in token's initial user PIN.
        const string Pin = "12345678";

        static Form1 ShowWithPin(string pin)
        {
            // An ini with no settings, so RSA_bitSize falls back to 1024, which the generate test
            // expects.
            var form = TestUI.Show("[config]\n");
            TestUI.Find(form, "txtPin").Text = pin;
            return form;
        }

        [Fact]
        public void TokenInfoIsLogged()
        {
            // Token info needs no login, so an empty PIN is enough.
            using (var form = ShowWithPin(""))
            {
                string log = TestUI.Click(form, "btnTokenInfo");
                Assert.Contains("Метка: P11_Demo stand-in token, производитель: stubs/eps2003csp11.c", log);
                Assert.Contains("модель: software token, серийный номер: 0000000001", log);
            }
        }

        [Fact]
        public void CreatedKeysAreListedWithTheirLabel()
        {
            using (var form = ShowWithPin(Pin))
            {
                // Deleting first leaves exactly the new pair for the listing, count 2.
                TestUI.Click(form, "btnDeleteKeys");
                Assert.Contains("Создана пара ключей RSA 1024 бит", TestUI.Click(form, "btnGenerateKeys"));
                string log = TestUI.Click(form, "btnObjects");
                Assert.Contains("Объектов на токене: 2", log);
                Assert.Contains("открытый ключ, метка «P11_Demo»", log);
                Assert.Contains("закрытый ключ, метка «P11_Demo»", log);
            }
        }

        [Fact]
        public void SignatureIsValidOnlyForTheSignedData()
        {
            using (var form = ShowWithPin(Pin))
            {
                TestUI.Click(form, "btnGenerateKeys");
                // Under the tests' C locale these bytes are not UTF-8: sign and verify must pass the same.
                TestUI.Find(form, "txtData").Text = "данные";
                Assert.Contains("Подпись: ", TestUI.Click(form, "btnSign"));
                Assert.Contains("Подпись действительна", TestUI.Click(form, "btnVerify"));
                // One added character changes the bytes verified, so the kept signature no longer
                // matches.
                TestUI.Find(form, "txtData").Text = "данные!";
                Assert.Contains("Подпись недействительна", TestUI.Click(form, "btnVerify"));
            }
        }

        [Fact]
        public void WrongPinIsRefusedAndNothingSigned()
        {
            using (var form = ShowWithPin("0000"))
            {
                string log = TestUI.Click(form, "btnSign");
                // 0xA0 is PKCS#11's code for an incorrect PIN; the failed login ends the job
                // before any signing.
                Assert.Contains("C_Login: ошибка 0xA0", log);
                Assert.DoesNotContain("Подпись", log);
            }
        }

        [Fact]
        public void ChangedPinReplacesTheOldOne()
        {
            using (var form = ShowWithPin(Pin))
            {
                TestUI.Find(form, "txtNewPin").Text = "87654321";
                Assert.Contains("PIN изменён", TestUI.Click(form, "btnChangePin"));
                // The old PIN still in the box now fails to log in.
                Assert.Contains("C_Login: ошибка 0xA0", TestUI.Click(form, "btnObjects"));
                TestUI.Find(form, "txtPin").Text = "87654321";
                TestUI.Find(form, "txtNewPin").Text = Pin;
                Assert.Contains("Объектов на токене", TestUI.Click(form, "btnObjects"));
                // Changes the PIN back to Pin, so later tests can still log in.
                Assert.Contains("PIN изменён", TestUI.Click(form, "btnChangePin"));
            }
        }

        [Fact]
        public void DeletedKeysAreGone()
        {
            using (var form = ShowWithPin(Pin))
            {
                TestUI.Click(form, "btnGenerateKeys");
                Assert.Contains("Удалено ключей: ", TestUI.Click(form, "btnDeleteKeys"));
                // Zero shows the token is empty once all public and private keys are deleted.
                Assert.Contains("Объектов на токене: 0", TestUI.Click(form, "btnObjects"));
            }
        }
    }
}
