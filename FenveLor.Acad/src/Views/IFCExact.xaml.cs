/*
 * Runs a license check that can show itself as a sign-in window. ExactPointAsync first pings a
 * fixed public host. It then either asks the online entitlement service about a marketplace user,
 * or looks in the current user's registry for saved credentials and a cached encrypted license
 * marker. If neither settles the check, it shows this window as a modal sign-in dialog. Sign-in
 * encrypts the typed password with AES, sends email, password and product string in a URL to the
 * licensing server, and on a reply containing "800-" saves the credentials, plus the marker for a
 * perpetual license, under the product's registry branch. Results travel through the shared fields
 * m_bExactPoint and retCode, which callers read through ExactPoint and GetIFCCode after the
 * awaited call, while Pingal and ReportError send reports through the blocking GetCode.
 */
using System;
using System.CodeDom.Compiler;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FenveLor.HelperClasses;
using FenveLor.Models;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace FenveLor.Views
{
    public partial class IFCExact
    {
        /// <summary>
        /// Becomes true only when one of the checks succeeds; ExactPointAsync returns it and
        /// callers read it later through ExactPoint.
        /// </summary>
        private bool m_bExactPoint = false;
        /// <summary>
        /// Stored by ExactPointAsync on the non-marketplace path and placed first in the sign-in
        /// URL built by CheckTerrain.
        /// </summary>
        private string _IsPointInBoundary = "";

        /// <summary>
        /// Filled from the registry by InfoSaved or from the text box by SignIn; Pingal and
        /// ReportError also read it.
        /// </summary>
        private string Email = "";
        /// <summary>
        /// Holds the Base64 form of the EncryptString output, as sent to the server and stored in
        /// the registry, not the typed text, which stays in PasswordEnc.
        /// </summary>
        private string Password = "";
        private string EntryDate = "";
        /// <summary>
        /// Its UTF-8 bytes are used directly as the AES key by EncryptString and DecryptString, so
        /// its byte length must be a valid AES key size (16, 24 or 32).
        /// </summary>
        private string key = "PLACEHOLDER_KEY_32_CHARACTERS___";
        /// <summary>
        /// Holds the server reply, an HTTP status name, an "Error-309 ..." text or "PERPETUAL";
        /// Window_Loaded tests it and GetIFCCode hands it out.
        /// </summary>
        internal string retCode = "";
        private bool _infoFound = false;
        private string _ProductName = "";
        private string PasswordEnc = "";
        bool _bAdesk;
        private string _UserId = "";
        private string _ArcId = "";
        /// <summary>
        /// Last failure text from the entitlement check.
        /// </summary>
        private string sadskmessag = "";
        /// <summary>
        /// Set by CheckVELRENIA when saved credentials exist, so Window_Loaded runs the server
        /// check on its own instead of waiting for the sign-in button.
        /// </summary>
        private bool bCIFC = false;
        bool bTranslate = false;
        CommonUtils ep;
        
        internal IFCExact()
        {
            InitializeComponent();
            Icon = GetEmbeddedImage("FenveLor.Image.l7.png");
            string sLang = "";
            GeneralUtils.ReadLangRegistry_Language("Language", "Key", ref sLang);
            // Translate returns its argument unchanged, so every caption shows the literal text.
            Title = Translate("Singin");
            WaitText.Text = Translate("Checking License ... Please Wait...");
            Email1.Text = Translate("Email");
            ConfirmPW.Text = Translate("Password");
            SignInButton.Content = Translate("SignIn");
            Cancel.Content = Translate("Cancel");
            Cancel.Visibility = Visibility.Visible;
        }
        private string Translate(string s)
        {
            return s;
        }
        internal string GetIFCCode()
        {
            return retCode;
        }
        internal bool ExactPoint()
        {
            return m_bExactPoint;
        }
        /// <summary>
        /// Returns null when the name is null, or when BitmapFrame.Create throws, as it does for
        /// the null stream a missing resource gives.
        /// </summary>
        private BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                var a = System.Reflection.Assembly.GetExecutingAssembly();
                if (name != null && a != null)
                    return BitmapFrame.Create(a.GetManifestResourceStream(name));
                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns true only for a non-empty string value; a missing key sets csValue to "", while
        /// a missing or empty value leaves csValue as it was, and both return false.
        /// </summary>
        private bool ReadFromRegistry1(string csKey, ref string csValue)
        {
            try
            {
                var val = (string)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Notepad\\", csKey, "");
                if (val == null)
                {
                    csValue = "";
                    return false;
                }
                if (val.Length == 0)
                {
                    return false;
                }
                csValue = val;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Expects Base64 of a 16-byte IV followed by one 16-byte cipher block, as EncryptString
        /// produces for short text. Input shorter than 32 bytes makes BlockCopy throw, and the
        /// method returns "". Zero padding is not removed here, so callers strip trailing '\0'
        /// themselves. For "PERPETUAL", 9 bytes, the plaintext is one block: 9 characters followed
        /// by 7 NULs.
        /// </summary>
        private string DecryptString(string cipherText, string keyString)
        {
            try
            {
                var fullCipher = Convert.FromBase64String(cipherText);

                var iv = new byte[16];
                var cipher = new byte[16];

                Buffer.BlockCopy(fullCipher, 0, iv, 0, iv.Length);
                Buffer.BlockCopy(fullCipher, iv.Length, cipher, 0, iv.Length);

                var key = Encoding.UTF8.GetBytes(keyString);

                using (var aesAlg = Aes.Create())
                {
                    aesAlg.Padding = PaddingMode.Zeros;
                    using (var decryptor = aesAlg.CreateDecryptor(key, iv))
                    {
                        string result;
                        using (var msDecrypt = new System.IO.MemoryStream(cipher))
                        {
                            using (var csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                using (var srDecrypt = new System.IO.StreamReader(csDecrypt))
                                {
                                    // Read the decrypted bytes from the decrypting stream and return.
                                    result = srDecrypt.ReadToEnd();
                                }
                            }
                        }
                        return result;
                    }
                }
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Throws FormatException on text that is not valid Base64; callers wrap it in their own
        /// try blocks.
        /// </summary>
        private string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Maps the product string to a full registry path that includes the HKEY_CURRENT_USER
        /// root. Any other product gives "", which Registry.GetValue rejects by throwing, so
        /// ReadFromRegistry returns false.
        /// </summary>
        private string GetCorrectBranch(string csSection)
        {
            string sRet = "";
            if (_ProductName.Equals(",IFCout"))
            {
                sRet = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\MDCIFCout\\Settings\\" + csSection;
            }
            else if (_ProductName.Equals(",IFCout-Cloud"))
            {
                sRet = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\MDCIFCout_Cloud\\Settings\\" + csSection;
            }
            else if (_ProductName.Equals(",REVMo8"))
            {
                sRet = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\REVMo8\\Settings\\" + csSection;
            }
            else if (_ProductName.Equals(",LINKo7"))
            {
                sRet = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\LINKo7\\Settings\\" + csSection;
            }
            else if (_ProductName.Equals(",PLANTo3"))
            {
                sRet = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\PLANTo3\\Settings\\" + csSection;
            }
            else if (_ProductName.Equals(",STARo9"))
            {
                sRet = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\STARo9\\Settings\\" + csSection;
            }

            return sRet;
        }
        /// <summary>
        /// Follows the same return rules as ReadFromRegistry1, but reads under the product's
        /// Settings branch, with csSection as the subkey.
        /// </summary>
        private bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                var s=GetCorrectBranch(csSection);
                var val = (string)Registry.GetValue(s, csKey, "");
                if (val == null)
                {
                    csValue = "";
                    return false;
                }
                if (val.Length == 0)
                {
                    return false;
                }
                csValue = val;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Clears the credential fields first, so nothing from an earlier call survives a failed
        /// read. Returns true only when both User and GUIDREV hold non-empty values.
        /// </summary>
        private bool InfoSaved()
        {
            try
            {
                _infoFound = false;
                Email = "";
                string s = "";
                var sTmp = "";
                Password = "";
                EntryDate = "";
                if (ReadFromRegistry1("TextSizeCtrls21", ref sTmp))
                {
                    // EntryDate is read and decrypted on its own, so it does not affect the
                    // result.
                    EntryDate = DecryptString(Base64Decode(sTmp), key).Trim(new[] { '\0' });
                }
                if (ReadFromRegistry("Product", "User", ref s))
                {
                    // Also copies the email into LINKo7PLANTGV.Email, which Pingal reads later
                    // without calling InfoSaved.
                    LINKo7PLANTGV.Email = Email = s;
                    if (ReadFromRegistry("Product", "GUIDREV", ref Password))
                    {
                        _infoFound = true;
                    }
                }
                return _infoFound;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Succeeds without any server call only when saved credentials exist and the cached
        /// IFCFormat value decrypts to exactly "PERPETUAL". It then sets retCode and m_bExactPoint
        /// itself, and returns false on any exception.
        /// </summary>
        private bool IsTerrain()
        {
            try
            {
                if (InfoSaved())
                {
                    string s = "";
                    if (ReadFromRegistry("Product", "IFCFormat", ref s))
                    {
                        // The stored value is Base64 applied twice, as SetTerrain writes it, so
                        // one Base64Decode comes before DecryptString's own Base64 step.
                        if (DecryptString(Base64Decode(s), key).Trim(new[] { '\0' }).Equals("PERPETUAL"))
                        {
                            retCode = "PERPETUAL";
                            m_bExactPoint = true;
                            return true;

                        }

                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Sends one ICMP echo with a 32-byte zero buffer and a 1-second timeout. A DNS failure, a
        /// timeout or a network that blocks ping all count as not connected.
        /// </summary>
        private bool IsConnected()
        {
            try
            {
                var ping = new Ping();

                var host = "google.com";
                var buffer = new byte[32];
                var timeout = 1000;
                var pingOptions = new PingOptions();

                var reply = ping.Send(host, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.Success)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// ShowDialog blocks until the window closes. With saved credentials, it hides the sign-in
        /// grid and shows the wait text, and bCIFC makes Window_Loaded run CheckTerrain on its own.
        /// Otherwise it sets a product-specific title and waits for the user to sign in. The
        /// returned task is already complete, and its value only tells which path ran; the license
        /// result is in m_bExactPoint.
        /// </summary>
        Task<bool> CheckVELRENIA()
        {
            bCIFC = false;
            m_bExactPoint = false;
            if (Email.Trim().Length > 0 && Password.Trim().Length > 0)
            {
                SignInGrid.Visibility = Visibility.Collapsed;
                WaitText.Visibility = Visibility.Visible;
                bCIFC = true;
                ShowDialog();
            }

            else
            {
                if (_ProductName.Equals(",IFCout-Cloud"))
                {
                    Title = "Sign into your IFCout Cloud Account";
                }
                else if (_ProductName.Equals(",IFCout"))
                {
                    Title = "Sign into your IFCout Account";
                }
                else if (_ProductName.Equals(",LINKo7"))
                {
                    Title = "Sign into your LINKo7 Account";
                }
                else if (_ProductName.Equals(",REVMo8"))
                {
                    Title = "Sign into your REVMo8 Account";
                }
                else if (_ProductName.Equals(",PLANTo3"))
                {
                    Title = "Sign into your PLANTo3 Account";
                }
                else if (_ProductName.Equals(",STARo9"))
                {
                    Title = "Sign into your STARo9 Account";
                }
                ShowDialog();
            }



            return Task.FromResult(bCIFC);

        }
        /// <summary>
        /// Clears m_bExactPoint first, so a failed status, a null body or an exception all leave
        /// the license invalid. Only a response that deserializes can set it true.
        /// </summary>
        private async Task GetCodeAsyncAdsk(string s)
        {
            try
            {
                
                m_bExactPoint = false;

                // Sets TLS 1.2 for the whole process, which affects every later request that uses
                // ServicePointManager.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                string smsg = "Your " + _ProductName.Replace(",", "") + " License is not valid. Please update your Autodesk subscription. If you have any issues, contact us <support@vendor.example>";
                using (var client = new HttpClient())
                {
                    using (var r = await client.GetAsync(s))
                    {
                        if (r.IsSuccessStatusCode)
                        {
                            var result = await r.Content.ReadAsStringAsync();
                            if (result != null)
                            {
                                var response = JsonConvert.DeserializeObject<EntitlementResponse>(result);
                                if (response != null)
                                {
                                    m_bExactPoint = response.IsValid;
                                    if (!m_bExactPoint)
                                    {
                                        sadskmessag = smsg;
                                        // Shown in a separate message box, because the sign-in
                                        // window is not open on this path.
                                        GeneralUtils.DisplayMessage(smsg);
                                    }
                                }
                                else
                                {
                                    sadskmessag = smsg + "  " + response.Message;
                                    GeneralUtils.DisplayMessage(smsg + "  " + response.Message);

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported with the prefix "Error: 105" and leave m_bExactPoint
                // false.
                GeneralUtils.DisplayMessage("Error: 105 " + e.Message);
            }
        }
        /// <summary>
        /// Builds the entitlement query from _UserId and _ArcId. _ArcId is set only in
        /// ExactPointAsync for one product string, so for other products it stays empty.
        /// </summary>
        private async Task<bool> CheckAdeskAsync()
        {
            try
            {
                string s = "https://apps.autodesk.com/webservices/checkentitlement?userid=" + _UserId + "&appid=" + _ArcId;
                await GetCodeAsyncAdsk(s);
                return m_bExactPoint;
            }
            catch
            {
                return false;
            }
        }
		/// <summary>
		/// Entry point. It checks connectivity first, then applies product-specific settings, then
		/// takes either the entitlement path or the registry/sign-in path. Both paths end by
		/// returning m_bExactPoint.
		/// </summary>
		internal async Task<bool> ExactPointAsync(string sProduct, string sPointInBoundary, bool bAdesk, string UserId)
		{
            _ProductName = sProduct;
			_bAdesk = bAdesk;
			_UserId = UserId;
            if (!IsConnected())
            {
				GeneralUtils.DisplayMessage(
					"No Internet Connection was detected, cannot verify the License. " + _ProductName +
					" will not run until the internet connection is restored.");
				return false;
            }
            // Must run before CheckAdeskAsync, because _ArcId goes into the entitlement URL.
            if (sProduct.Equals(",PLANTo3"))
            {
                _ArcId = "YOUR_APP_STORE_APP_ID";
                Title = "Sign into your PLANTo3 account";
            }
            if (_bAdesk)
            {
                await CheckAdeskAsync();
                if (m_bExactPoint)
                    return true;
                return false;
            }
            else
            {
                _IsPointInBoundary = sPointInBoundary;
                // A cached perpetual marker ends the check here without showing the window.
                if (IsTerrain())
                    return true;
                if (_bAdesk && !m_bExactPoint)
                    GeneralUtils.DisplayMessage(sadskmessag);
                // Awaiting this returns only after the dialog has closed, so m_bExactPoint already
                // holds the outcome of whatever sign-in happened.
                await CheckVELRENIA();
                return m_bExactPoint;
            }
        }
        /// <summary>
        /// Writes to the label inside this window, unlike GeneralUtils.DisplayMessage, which is
        /// used when the window is not shown.
        /// </summary>
        private void DisplayMessage(string message)
        {
            ErrorMessageLabel.Text = Translate(message);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            SignIn();
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Clears retCode first. On success it holds the body; on a failed status it holds the
        /// status name, such as "NotFound"; on an exception it holds "Error-309 " plus the message,
        /// which CheckTerrain looks for.
        /// </summary>
        private async Task GetCodeAsync(string s)
        {
            try
            {
                retCode = "";

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                using (var client = new HttpClient())
                {
                    using (var r = await client.GetAsync(s))
                    {
                        if (r.IsSuccessStatusCode)
                        {
                            var result = await r.Content.ReadAsStringAsync();
                            if (result != null)
                            {
                                retCode = result;
                            }
                        }
                        else
                        {
                            retCode = r.StatusCode.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                retCode = "Error-309 " + e.Message;
            }
        }
        private string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }
        /// <summary>
        /// Aes.Create supplies a new random IV each call, so the same text gives different output
        /// every time. Zero padding fills the plaintext to a multiple of 16 bytes. The IV is put in
        /// front of the ciphertext and the whole is Base64 encoded; for a 9-byte text that is 16 +
        /// 16 = 32 bytes, or 44 Base64 characters.
        /// </summary>
        private string EncryptString(string text, string keyString)
        {
            var key = Encoding.UTF8.GetBytes(keyString);

            using (var aesAlg = Aes.Create())
            {
                aesAlg.Padding = PaddingMode.Zeros;
                using (var encryptor = aesAlg.CreateEncryptor(key, aesAlg.IV))
                {
                    using (var msEncrypt = new System.IO.MemoryStream())
                    {
                        using (var csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        using (var swEncrypt = new System.IO.StreamWriter(csEncrypt))
                        {
                            // Disposing the writer and CryptoStream at the end of this block
                            // flushes the final block into msEncrypt, so ToArray must come after
                            // it.
                            swEncrypt.Write(text);
                        }

                        var iv = aesAlg.IV;

                        var encrypted = msEncrypt.ToArray();

                        var combinedIvCt = new byte[iv.Length + encrypted.Length];
                        Buffer.BlockCopy(iv, 0, combinedIvCt, 0, iv.Length);
                        Buffer.BlockCopy(encrypted, 0, combinedIvCt, iv.Length, encrypted.Length);

                        return Convert.ToBase64String(combinedIvCt);
                    }
                }
            }
        }
        /// <summary>
        /// Creates or opens the product's Settings subkey under HKEY_CURRENT_USER and stores a
        /// string value. Products not matched here write nothing, and any registry error is
        /// swallowed.
        /// </summary>
        private void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {
                if (_ProductName.Equals(",IFCout"))
                {
                    RegistryKey myNewKey = Registry.CurrentUser;
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
                }
                else if (_ProductName.Equals(",IFCout-Cloud"))
                {
                    RegistryKey myNewKey = Registry.CurrentUser;
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout_Cloud\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout_Cloud\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
                }
                else if (_ProductName.Equals(",REVMo8"))
                {
                    RegistryKey myNewKey = Registry.CurrentUser;
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\REVMo8\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\REVMo8\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
                }
                else if (_ProductName.Equals(",LINKo7"))
                {
                    RegistryKey myNewKey = Registry.CurrentUser;
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\LINKo7\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\LINKo7\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
                }
                else if (_ProductName.Equals(",PLANTo3"))
                {
                    RegistryKey myNewKey = Registry.CurrentUser;
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                    myNewKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
                }
            }
            catch
            {
            }
        }
        private void SetTerrain(string s2)
        {
            try
            {
                // EncryptString already returns Base64, and Base64Encode wraps it again; IsTerrain
                // undoes both layers.
                WriteToRegistry("Product", "IFCFormat", Base64Encode(EncryptString(s2, key)));
            }
            catch
            {
            }
        }
        private async Task CheckTerrain()
        {
            DisplayMessage("");
            m_bExactPoint = false;
            string s = "https://licensing.example/api/IsActiveNetwork/" + _IsPointInBoundary + "," + Email + "," + Password + _ProductName;
            await GetCodeAsync(s);
            // Any reply containing "800-" counts as valid. Substring(4) drops the first four
            // characters, so "800-PERPETUAL" leaves "PERPETUAL".
            if (retCode.Contains("800-"))
            {
                m_bExactPoint = true;
                try
                {
                    var toWrite = retCode.Substring(4, retCode.Length - 4);
                    if (toWrite.Contains("PERPETUAL"))
                    {
                        // Caches the encrypted marker and the credentials, so the next
                        // ExactPointAsync call succeeds through IsTerrain without the server.
                        SetTerrain("PERPETUAL");
                        retCode = "PERPETUAL";
                        WriteToRegistry("Product", "User", Email);
                        WriteToRegistry("Product", "GUIDREV", Password);
                    }
                    else if (toWrite.Contains("FREE"))
                    {
                        try
                        {
                            // For a FREE reply, the credentials are saved and the text is shown
                            // only when the remainder is longer than 25 characters. m_bExactPoint
                            // stays true either way.
                            if (toWrite.Length > 25)
                            {
                                WriteToRegistry("Product", "User", Email);
                                WriteToRegistry("Product", "GUIDREV", Password);
                                DisplayMessage(toWrite);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                    Close();
                }
            }
            else if (retCode.Contains("801-"))
            {
                try
                {
                    var toWrite = retCode.Substring(4, retCode.Length - 4);
                    if (toWrite.Contains("MONTHLY"))
                    {

                    }
                }
                catch
                {
                    Close();
                }
            }
            // A request failure forces the result to false and shows nothing. Any other non-empty
            // retCode, including a success reply or "PERPETUAL", is shown in the window's label.
            if (retCode.ToUpper().Contains("ERROR-309"))
            {
                m_bExactPoint = false;

            }

            else if (retCode.Length > 0)
            {
                DisplayMessage(retCode);

            }
            
        }
        /// <summary>
        /// Async void event handler, so every exception is caught here instead of escaping to the
        /// dispatcher. The checks run in order: connectivity, non-empty email, then a trimmed
        /// password of at least 6 characters. The window closes only when SinginAsync reports
        /// success; otherwise it stays open and shows the message.
        /// </summary>
        private async void SignIn()
        {
            try
            {
                if (!IsConnected())
                {
                    string scom = $"No Internet Connection was detected, cannot verify the License. {_ProductName} will not run until the internet connection is restored.";
                    DisplayMessage(scom);
                    return;
                }
                Email = UserNameBox.Text.Trim();
                if (Email.Length < 1)
                {
                    DisplayMessage("Email cannot be null");
                    return;
                }
                PasswordEnc = confTextBox.Password.Trim();
                if (PasswordEnc.Length < 6)
                {
                    DisplayMessage("Password must be at least 6 characters");
                    return;
                }
                if (await SinginAsync())
                {
                    Close();
                }
            }
            catch
            {
            }
        }
        private bool IsValidEmail()
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(Email);
                return (addr.Address == Email);
            }
            catch
            {
                return false;
            }
        }
        private async Task<bool> SinginAsync()
        {
            try
            {
                if (!IsValidEmail())
                {
                    DisplayMessage("Invalid Email");
                    return false;
                }
                // The IV is random, so Password differs on every sign-in even for the same typed
                // text.
                Password = Base64Encode(EncryptString(PasswordEnc, key));
                await CheckTerrain();
            }
            catch (Exception ex)
            {
                DisplayMessage(ex.Message + " Error Singing in");
                return true;
            }
            return m_bExactPoint;

        }

        protected override void OnSourceInitialized(EventArgs e)
        {
        }

        /// <summary>
        /// Does work only on the automatic path set up by CheckVELRENIA. CheckTerrain replaces
        /// retCode with "PERPETUAL" for a perpetual reply, which no longer contains "800-", so both
        /// tests are needed before closing. On failure the window stays open with orange error
        /// text.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (bCIFC)
            {
                await CheckTerrain();
                if (retCode.Contains("800-") || retCode.Equals("PERPETUAL"))
                {
                     Close();
                }
                else
                {
                    WaitText.Foreground = Brushes.Orange;
                    WaitText.Text = "Error signing in " + retCode + " , or please try again later.";
                }
            }
        }

        /// <summary>
        /// Synchronous request with a 30-second timeout that blocks the calling thread. An HTTP
        /// error status makes GetResponse throw, so that case also returns "Error-309 " plus the
        /// message.
        /// </summary>
        private string GetCode(string s)
        {
            try
            {
                string result = "";
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var request = WebRequest.Create(s);
                request.Method = "GET";
                request.Timeout = 30000;

                using (var response = request.GetResponse())
                {
                    var rs = response.GetResponseStream();
                    using (var sr = new System.IO.StreamReader(rs))
                    {
                        result = sr.ReadToEnd();
                    }

                    rs.Close();
                }

                return result;
            }
            catch (Exception e)
            {
                return "Error-309 " + e.Message;
            }
        }

        /// <summary>
        /// Returns "" when offline or on any exception; otherwise it returns the server's reply
        /// text. The email comes from LINKo7PLANTGV.Email as set by InfoSaved, and empty fields are
        /// replaced by "NA" or "Not Provided" so every URL segment has text.
        /// </summary>
        public string Pingal(string pa, bool _AdskCustomer, string CurrentVersion, int numCmd, string AcadVer, string sprod)
        {
            try
            {
                if (!IsConnected())
                {
                    return "";
                }
                _ProductName = sprod;
                Email = LINKo7PLANTGV.Email;

                string adsk = "Adsk ";
                if (!_AdskCustomer)
                    adsk = "VELRENIA ";

                if (pa.Length == 0)
                    pa = "NA";

                if (Email.Length == 0)
                    Email = "Not Provided";

                TimeSpan t1 = DateTime.Now - DateTime.Now;
                double sec1 = t1.TotalSeconds;

                string s = "https://licensing.example/api/Ping/" + pa + "/" + sprod + "/ " + Email + "/" + adsk + "/" + sec1.ToString() + "!!" + numCmd.ToString() + "-" + AcadVer + "-" + CurrentVersion;
                return GetCode(s);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Sends a report only when online and saved credentials exist. The message is cut to its
        /// first 100 characters, and the reply is ignored.
        /// </summary>
        public void ReportError(string sprod, string smsg, string pa)
        {
            if (!IsConnected())
            {
                return;
            }
            if (InfoSaved())
            {
                try
                {
                    if (smsg.Length > 100)
                    {
                        smsg = smsg.Substring(0, 100);
                    }
                    if (Email.Length == 0)
                        Email = "NA";
                    string s = "https://licensing.example/api/ErrorLog/" + pa + "||" + sprod + "|| " + Email + "||VELRENIA||" + smsg;
                    GetCode(s);
                }
                catch
                {
                }
            }
        }

    }
}
