/*
 * A Windows Forms front end that drives a PKCS#11 token through ClsPkcs11 and checks a pfx file
 * through an external console program, writing every outcome to the log box. Each token button
 * hands a lambda to TokenJob, which initializes the library, opens a session on the first slot
 * holding a token, logs in with the PIN box when asked, runs the lambda and then undoes those
 * steps in reverse order. Helpers that build attribute templates take native memory through
 * Buffer, so what they return is valid only inside the running job. The signature field carries
 * state from a sign click to a later verify click.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace P11_Demo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Public so tests can read what Form1_Load loaded; it supplies the RSA size and the pfx
        /// file, password and program path used below.
        /// </summary>
        public Config AppConfig = new Config();

        // Label of the key pairs that «Создать ключи» makes.
        const string KeyLabel = "P11_Demo";
        /// <summary>
        /// Indexed by the CKA_CLASS value in PKCS#11's order: 0 data, 1 certificate, 2 public key,
        /// 3 private key.
        /// </summary>
        static readonly string[] ClassNames = { "данные", "сертификат", "открытый ключ", "закрытый ключ" };

        // The last signature made by «Подписать», for «Проверить подпись».
        byte[] signature;
        // Native buffers of the running token job, freed when it ends.
        readonly List<IntPtr> buffers = new List<IntPtr>();

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Read from the executable's folder only; AppConfig.loaded tells whether the file was
            // found.
            AppConfig.load(Application.StartupPath + @"\cspOJSC.ini");
            Log(AppConfig.loaded ? "Настройки загружены из cspOJSC.ini" : "Файл настроек cspOJSC.ini не найден");
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            new settings(this).ShowDialog();
        }

        private void btnTokenInfo_Click(object sender, EventArgs e)
        {
            // Runs without login, so an empty or wrong PIN does not matter here.
            TokenJob(false, (slot, session) =>
            {
                var info = new ClsPkcs11.CK_TOKEN_INFO();
                Check("C_GetTokenInfo", ClsPkcs11.C_GetTokenInfo(slot, ref info));
                // The token info fields are fixed-width and blank-padded, hence each Trim.
                Log("Метка: " + info.token_label.Trim() + ", производитель: " + info.manufacturerID.Trim() +
                    ", модель: " + info.model.Trim() + ", серийный номер: " + info.serialNumber.Trim());
            });
        }

        private void btnGenerateKeys_Click(object sender, EventArgs e)
        {
            TokenJob(true, (slot, session) =>
            {
                var mechanism = new ClsPkcs11.CK_MECHANISM { mechanism = ClsPkcs11.CKM_RSA_PKCS_KEY_PAIR_GEN };
                // The modulus size goes as the 4 bytes of BitConverter, e.g. 1024 gives 00 04 00
                // 00 on a little-endian machine; both keys get the KeyLabel label so the listing
                // shows it.
                ClsPkcs11.CK_ATTRIBUTE[] publicTemplate = { Label(), Attribute(ClsPkcs11.CKA_MODULUS_BITS, BitConverter.GetBytes(AppConfig.RSA_bitSize)) };
                ClsPkcs11.CK_ATTRIBUTE[] privateTemplate = { Label() };
                uint publicKey = 0, privateKey = 0;
                Check("C_GenerateKeyPair", ClsPkcs11.C_GenerateKeyPair(session, ref mechanism, publicTemplate, (uint)publicTemplate.Length,
                    privateTemplate, (uint)privateTemplate.Length, ref publicKey, ref privateKey));
                Log("Создана пара ключей RSA " + AppConfig.RSA_bitSize + " бит: открытый ключ " + publicKey + ", закрытый ключ " + privateKey);
            });
        }

        private void btnObjects_Click(object sender, EventArgs e)
        {
            TokenJob(true, (slot, session) =>
            {
                // No template, so every object the session can see is found, whatever its label.
                List<uint> objects = FindObjects(session);
                Log("Объектов на токене: " + objects.Count);
                foreach (uint handle in objects)
                {
                    // The first 4 bytes of CKA_CLASS are read as the class number, which picks a
                    // name from ClassNames or is shown as a number when out of range.
                    int objectClass = BitConverter.ToInt32(GetAttribute(session, handle, ClsPkcs11.CKA_CLASS), 0);
                    string label = Encoding.UTF8.GetString(GetAttribute(session, handle, ClsPkcs11.CKA_LABEL));
                    Log("  " + handle + ": " + (objectClass < ClassNames.Length ? ClassNames[objectClass] : objectClass.ToString()) + ", метка «" + label + "»");
                }
            });
        }

        private void btnSign_Click(object sender, EventArgs e)
        {
            TokenJob(true, (slot, session) =>
            {
                uint? key = FindKey(session, ClsPkcs11.CKO_PRIVATE_KEY);
                if (key == null) return;
                var mechanism = new ClsPkcs11.CK_MECHANISM { mechanism = ClsPkcs11.CKM_SHA256_RSA_PKCS };
                // This mechanism hashes with SHA-256 itself, so the raw text bytes go in, not a
                // digest.
                Check("C_SignInit", ClsPkcs11.C_SignInit(session, ref mechanism, key.Value));
                // Encoding.Default here and in btnVerify_Click, so both pass the same bytes for
                // the same text.
                byte[] data = Encoding.Default.GetBytes(txtData.Text);
                uint length = 0;
                // The first call, with a null buffer, only asks for the length, e.g. 128 bytes for
                // a 1024-bit key; the second fills the buffer and Resize trims it to the length
                // reported.
                Check("C_Sign", ClsPkcs11.C_Sign(session, data, (uint)data.Length, null, ref length));
                var value = new byte[length];
                Check("C_Sign", ClsPkcs11.C_Sign(session, data, (uint)data.Length, value, ref length));
                Array.Resize(ref value, (int)length);
                // Set only after both calls succeed, so a failed sign keeps the previous
                // signature.
                signature = value;
                Log("Подпись: " + Convert.ToBase64String(signature));
            });
        }

        private void btnVerify_Click(object sender, EventArgs e)
        {
            if (signature == null)
            {
                Log("Сначала подпишите данные");
                return;
            }
            // No login: FindKey then sees only objects a public session may see.
            TokenJob(false, (slot, session) =>
            {
                uint? key = FindKey(session, ClsPkcs11.CKO_PUBLIC_KEY);
                if (key == null) return;
                var mechanism = new ClsPkcs11.CK_MECHANISM { mechanism = ClsPkcs11.CKM_SHA256_RSA_PKCS };
                Check("C_VerifyInit", ClsPkcs11.C_VerifyInit(session, ref mechanism, key.Value));
                byte[] data = Encoding.Default.GetBytes(txtData.Text);
                int rv = ClsPkcs11.C_Verify(session, data, (uint)data.Length, signature, (uint)signature.Length);
                // An invalid signature is an answer, not an error; any other non-OK code throws
                // and ends the job.
                if (rv != ClsPkcs11.CKR_SIGNATURE_INVALID) Check("C_Verify", rv);
                Log(rv == ClsPkcs11.CKR_OK ? "Подпись действительна" : "Подпись недействительна");
            });
        }

        private void btnChangePin_Click(object sender, EventArgs e)
        {
            // No login: C_SetPIN takes the old PIN itself, so the PIN box must hold the current
            // one.
            TokenJob(false, (slot, session) =>
            {
                // NUL-terminated, so that an empty PIN still has a first byte to pass.
                byte[] oldPin = Encoding.Default.GetBytes(txtPin.Text + "\0");
                byte[] newPin = Encoding.Default.GetBytes(txtNewPin.Text + "\0");
                // ref oldPin[0] passes a pointer to the first byte and the length leaves out the
                // terminator, so "1234" is 5 bytes passed as length 4.
                Check("C_SetPIN", ClsPkcs11.C_SetPIN(session, ref oldPin[0], (uint)oldPin.Length - 1, ref newPin[0], (uint)newPin.Length - 1));
                Log("PIN изменён");
            });
        }

        private void btnDeleteKeys_Click(object sender, EventArgs e)
        {
            TokenJob(true, (slot, session) =>
            {
                // Public and private keys are found by class alone, whatever their label, so one
                // pair counts as 2.
                List<uint> keys = FindObjects(session, Attribute(ClsPkcs11.CKA_CLASS, BitConverter.GetBytes(ClsPkcs11.CKO_PUBLIC_KEY)));
                keys.AddRange(FindObjects(session, Attribute(ClsPkcs11.CKA_CLASS, BitConverter.GetBytes(ClsPkcs11.CKO_PRIVATE_KEY))));
                foreach (uint handle in keys)
                {
                    // A failed destroy throws, leaving the rest undeleted and the count unlogged.
                    Check("C_DestroyObject", ClsPkcs11.C_DestroyObject(session, handle));
                }
                Log("Удалено ключей: " + keys.Count);
            });
        }

        private async void btnCheckPfx_Click(object sender, EventArgs e)
        {
            // Copied into the config even when no pfx file is set.
            AppConfig.pfxPassword = txtPfxPassword.Text;
            if (string.IsNullOrEmpty(AppConfig.pfxFile))
            {
                Log("Выберите файл сертификата pfx в «Настройки»");
                return;
            }
            try
            {
                // File and password are each put in double quotes so spaces stay inside one
                // argument; the runner throws with the output on non-JSON output, or a
                // TimeoutException.
                JObject result = await new ConsoleAppRunner().RunAsync<JObject>(AppConfig.sdkPath,
                    "\"" + AppConfig.pfxFile + "\" \"" + AppConfig.pfxPassword + "\"");
                Log(result?.ToString());
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Opens a R/W session on the first slot, logs the user in with the PIN box when login is
        /// true, runs the job and closes everything again whatever happened. A failed call is
        /// logged with its name and code.
        /// </summary>
        private void TokenJob(bool login, Action<int, uint> job)
        {
            // These flags record how far setup got, so finally undoes only the steps that
            // succeeded.
            bool initialized = false, loggedIn = false;
            uint session = 0;
            try
            {
                Check("C_Initialize", ClsPkcs11.C_Initialize(IntPtr.Zero));
                initialized = true;
                int count = 0;
                // The first call, with a null pointer, only counts slots holding a token; the
                // second fills a buffer of count ints, and only the first slot is used.
                Check("C_GetSlotList", ClsPkcs11.C_GetSlotList(true, IntPtr.Zero, ref count));
                if (count == 0)
                {
                    Log("Токен не найден");
                    // Returning inside try still runs finally, which finalizes the library.
                    return;
                }
                IntPtr slots = Buffer(count * sizeof(int));
                Check("C_GetSlotList", ClsPkcs11.C_GetSlotList(true, slots, ref count));
                int slot = Marshal.ReadInt32(slots);
                Check("C_OpenSession", ClsPkcs11.C_OpenSession(slot, ClsPkcs11.CKF_RW_SESSION | ClsPkcs11.CKF_SERIAL_SESSION, IntPtr.Zero, IntPtr.Zero, ref session));
                if (login)
                {
                    int rv = ClsPkcs11.C_Login(session, ClsPkcs11.CKU_USER, txtPin.Text, (uint)Encoding.Default.GetByteCount(txtPin.Text));
                    // Already logged in counts as success; any other non-OK code, e.g. 0xA0 for a
                    // wrong PIN, throws before the job runs.
                    if (rv != ClsPkcs11.CKR_USER_ALREADY_LOGGED_IN) Check("C_Login", rv);
                    loggedIn = true;
                }
                job(slot, session);
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
            finally
            {
                // Return codes here are ignored, so teardown never replaces the error already
                // logged.
                if (loggedIn) ClsPkcs11.C_Logout(session);
                if (session != 0) ClsPkcs11.C_CloseSession(session);
                if (initialized) ClsPkcs11.C_Finalize(IntPtr.Zero);
                // Frees every buffer taken through Buffer during this job, so templates built
                // inside a job must not outlive it.
                buffers.ForEach(Marshal.FreeHGlobal);
                buffers.Clear();
            }
        }

        private static void Check(string function, int rv)
        {
            // The code is shown in hex, e.g. 160 becomes "C_Login: ошибка 0xA0".
            if (rv != ClsPkcs11.CKR_OK) throw new Exception(function + ": ошибка 0x" + rv.ToString("X"));
        }

        private IntPtr Buffer(int size)
        {
            // Tracked so TokenJob's finally frees it.
            IntPtr buffer = Marshal.AllocHGlobal(size);
            buffers.Add(buffer);
            return buffer;
        }

        private ClsPkcs11.CK_ATTRIBUTE Attribute(int type, byte[] value)
        {
            var attribute = new ClsPkcs11.CK_ATTRIBUTE { attrtype = (uint)type, pValue = Buffer(value.Length), ulValueLen = (uint)value.Length };
            Marshal.Copy(value, 0, attribute.pValue, value.Length);
            return attribute;
        }

        private ClsPkcs11.CK_ATTRIBUTE Label()
        {
            // UTF-8 here matches the UTF-8 decoding in btnObjects_Click.
            return Attribute(ClsPkcs11.CKA_LABEL, Encoding.UTF8.GetBytes(KeyLabel));
        }

        /// <summary>
        /// Reads one attribute by two calls: the first gives its length, the second its value.
        /// </summary>
        private byte[] GetAttribute(uint session, uint handle, int type)
        {
            // pValue starts as zero, so the first call only fills ulValueLen.
            ClsPkcs11.CK_ATTRIBUTE[] template = { new ClsPkcs11.CK_ATTRIBUTE { attrtype = (uint)type } };
            Check("C_GetAttributeValue", ClsPkcs11.C_GetAttributeValue(session, handle, template, 1));
            var value = new byte[template[0].ulValueLen];
            template[0].pValue = Buffer(value.Length);
            Check("C_GetAttributeValue", ClsPkcs11.C_GetAttributeValue(session, handle, template, 1));
            Marshal.Copy(template[0].pValue, value, 0, value.Length);
            return value;
        }

        private List<uint> FindObjects(uint session, params ClsPkcs11.CK_ATTRIBUTE[] template)
        {
            var found = new List<uint>();
            uint handle = 0, count = 0;
            // An empty template matches every object; C_FindObjectsFinal must end this search
            // before another can start on the session.
            Check("C_FindObjectsInit", ClsPkcs11.C_FindObjectsInit(session, template, (uint)template.Length));
            do
            {
                // One handle per call; count becomes 0 when none are left, which ends the loop.
                Check("C_FindObjects", ClsPkcs11.C_FindObjects(session, ref handle, 1, ref count));
                if (count == 1) found.Add(handle);
            } while (count == 1);
            Check("C_FindObjectsFinal", ClsPkcs11.C_FindObjectsFinal(session));
            return found;
        }

        /// <summary>
        /// The first key of the given class, or null, said in the log, when the token has none.
        /// </summary>
        private uint? FindKey(uint session, int keyClass)
        {
            // Matches on class only, so with several pairs the first one returned is used.
            List<uint> keys = FindObjects(session, Attribute(ClsPkcs11.CKA_CLASS, BitConverter.GetBytes(keyClass)));
            if (keys.Count > 0) return keys[0];
            Log("Ключ не найден: сначала «Создать ключи»");
            return null;
        }

        private void Log(string text)
        {
            // Appends without clearing, so tests find what a click added by the growth in length.
            txtLog.AppendText(text + Environment.NewLine);
        }
    }
}
