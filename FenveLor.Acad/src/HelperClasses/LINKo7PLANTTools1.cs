/*
 * Holds shared state for an AutoCAD plug-in, along with a few helpers: a symmetric string cipher,
 * a cache for translating UI text, and saved settings for each drawing. Translate looks a phrase
 * up in a cache file under the roaming application-data folder. On a miss, and when the registry
 * language isn't English, it asks a web translation service, adds the pair and rewrites the file
 * through SaveLanguage. LINKo7PLANTGV is a set of static fields read and written by code across
 * the plug-in. LINKo7PLANTCurrentGlobalVars.Update must run for a document before anything reads
 * _savedState, because it picks or creates the LINKo7PLANTGlobalVars for that document's name.
 */
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Encrypt and Decrypt form a pair: text encrypted with one useHashing value decrypts only with
    /// the same value, because the flag changes the key bytes.
    /// </summary>
    internal static class DateEncryption
    {
        /// <summary>
        /// Encrypts the UTF-8 bytes of toEncrypt with Triple DES (ECB mode, PKCS7 padding) and
        /// returns the result as Base64. With useHashing the key is the 16-byte MD5 digest of the
        /// key string; without it the key is the raw UTF-8 bytes, which TripleDES accepts only at
        /// 16 or 24 bytes, otherwise setting Key throws. A null input throws from GetBytes, and
        /// nothing here catches it.
        /// </summary>
        internal static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

            var appSettings = new System.Configuration.AppSettingsReader();
            var key = "ENCRYPTION_KEY_PLACEHOLDER";

            if (useHashing)
            {
                var hashmd5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                // Clear releases the hash provider's resources once the key bytes have been taken.
                hashmd5.Clear();
            }
            else
                keyArray = System.Text.Encoding.UTF8.GetBytes(key);

            var tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider()
            {
                Key = keyArray,
                Mode = System.Security.Cryptography.CipherMode.ECB,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7
            };

            var cTransform = tdes.CreateEncryptor();
            // TransformFinalBlock pads and encrypts the whole input in one call; PKCS7 always adds
            // 1 to 8 bytes, so 5 input bytes give 8 output bytes, 8 give 16, and an empty string
            // gives 8, which is 12 Base64 characters.
            var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            // Base64 turns the binary ciphertext into text, which is what Decrypt expects back.
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);


        }

        /// <summary>
        /// Reverses Encrypt: it Base64-decodes cipherString, derives the key the same way from
        /// useHashing, decrypts, removes the PKCS7 padding and reads the bytes as UTF-8. Input that
        /// is not valid Base64 throws FormatException. Ciphertext made with a different key or flag
        /// usually fails the padding check with a CryptographicException. Neither is caught here,
        /// so both reach the caller.
        /// </summary>
        internal static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            var appSettings = new System.Configuration.AppSettingsReader();
            var key = "ENCRYPTION_KEY_PLACEHOLDER";

            if (useHashing)
            {
                var hashmd5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));

                hashmd5.Clear();
            }
            else
                keyArray = System.Text.Encoding.UTF8.GetBytes(key);

            var tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider()
            {
                Key = keyArray,
                Mode = System.Security.Cryptography.CipherMode.ECB,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7
            };

            var cTransform = tdes.CreateDecryptor();
            var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            // Decoding as UTF-8 matches the encoding Encrypt used, so the original string comes
            // back unchanged.
            return System.Text.Encoding.UTF8.GetString(resultArray);
        }
    }

    /// <summary>
    /// Static fields here act as state shared by the plug-in's commands; the translation helpers
    /// read and write LanguageItems and _sky, and ExactPointAsync caches its result in
    /// m_bExactPoint.
    /// </summary>
    internal static class LINKo7PLANTGV
    {
        /// <summary>
        /// Parses s as JSON into an untyped object and writes it back indented, so only whitespace
        /// changes. Invalid JSON throws from DeserializeObject; both callers run it inside their
        /// own try blocks.
        /// </summary>
        private static string PrettyPrint(string s)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.DeserializeObject(s), Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Writes the whole LanguageItems cache to the CyleNor folder under roaming application
        /// data, using the name in _LanguageFileUpdate and overwriting the file. Line one is
        /// _translation.Symbol. Each later line is English and Local joined by "]!![", the format
        /// Translate splits back apart. Any failure, such as a locked file, is swallowed, and the
        /// file on disk stays as it was.
        /// </summary>
        internal static void SaveLanguage()
        {
            try
            {
                string folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "CyleNor");
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }

                // _LanguageFileUpdate begins with a backslash, so plain concatenation gives a file
                // inside the folder, ending in \CyleNor\LanguageUpdate.txt.
                string fileName = folder + _LanguageFileUpdate;
                // One extra slot holds the header line, so 3 cached items make a 4-line file.
                string[] lines = new string[LanguageItems.Count + 1];
                // The header contains no separator, so when Translate reads the file it splits
                // into one part and is skipped, though it still counts toward serial.
                lines[0] = _translation.Symbol;
                for (int i = 0; i < LanguageItems.Count; i++)
                {
                    FenveLor.Models.LanguageItem item = LanguageItems[i];
                    // Text that itself contains "]!![" or a line break splits into a different
                    // number of parts on reading, and Translate drops that line.
                    lines[i + 1] = item.English + "]!![" + item.Local;
                }

                System.IO.File.WriteAllLines(fileName, lines);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fetches the list of languages from the Microsoft Translator v3 languages route and
        /// returns it as Translation models sorted by name. It blocks on .Result, so the calling
        /// thread waits for the network round trip. Any failure, including no network or a response
        /// without a "translation" object, returns null rather than an empty list, so callers must
        /// test for null.
        /// </summary>
        internal static System.Collections.Generic.List<FenveLor.Models.Translation> GetLanguages()
        {
            try
            {
                var languages = new System.Collections.Generic.List<FenveLor.Models.Translation>();
                string endpoint = "https://api.cognitive.microsofttranslator.com";
                string route = "/languages?api-version=3.0";

                using (var client = new System.Net.Http.HttpClient())
                {
                    using (var request = new System.Net.Http.HttpRequestMessage())
                    {
                        request.Method = System.Net.Http.HttpMethod.Get;
                        request.RequestUri = new Uri(endpoint + route);

                        var response = client.SendAsync(request).Result;
                        string result = response.Content.ReadAsStringAsync().Result;
                        // The response is indented by PrettyPrint and then parsed again as a
                        // JObject; the indenting doesn't change any parsed value.
                        var json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(PrettyPrint(result));

                        // Each property key of the "translation" object becomes Symbol, and its
                        // value object supplies the two names read below.
                        foreach (var language in (JObject)json["translation"])
                        {
                            JToken value = language.Value;
                            var translation = new FenveLor.Models.Translation();
                            translation.Symbol = language.Key;
                            // A missing name falls back to "English", so no entry reaches the
                            // OrderBy with a null name.
                            translation.nativeName = value.Value<string>("nativeName") ?? "English";
                            translation.name = value.Value<string>("name") ?? "English";
                            // dir is set to an empty string whatever the response contains.
                            translation.dir = "";
                            languages.Add(translation);
                        }
                    }
                }

                // OrderBy uses the default culture-sensitive string comparison on name.
                return languages.OrderBy(x => x.name).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns m_bExactPoint at once if it is already true. Otherwise each call reads the user
        /// id from the ONLINEUSERID system variable, awaits CommonUtils.SetIFCExact for the product
        /// tag, then stores ExactPoint and IsAdesk. An exception before those assignments leaves
        /// both flags unchanged, so a false result means the next call tries again.
        /// </summary>
        internal static async System.Threading.Tasks.Task<bool> ExactPointAsync()
        {
            if (!m_bExactPoint)
            {
                try
                {
                    // The as cast gives null instead of throwing when the system variable doesn't
                    // hold a string.
                    _UserId = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ONLINEUSERID") as string;
                    var utils = new FenveLor.Models.CommonUtils();
                    // The bAdeskAppVersion value from the previous attempt is passed in here, then
                    // replaced by IsAdesk's answer.
                    await utils.SetIFCExact(",PLANTo3", bAdeskAppVersion, _UserId);
                    m_bExactPoint = utils.ExactPoint();
                    bAdeskAppVersion = utils.IsAdesk();
                }
                catch
                {
                }
            }
            return m_bExactPoint;
        }

        /// <summary>
        /// Translates sPhrase into the language code in _sky with one POST to the Microsoft
        /// Translator v3 translate route. It returns the text of the first entry found under
        /// "translations" in the response array, or sPhrase unchanged when there is none. If the
        /// request or the outer parsing throws, it falls back to TranslateText1, whose own
        /// exceptions are not caught here.
        /// </summary>
        internal static string TranslateText(string sPhrase)
        {
            try
            {
                // _sky must already hold the target code; Translate sets it from the registry just
                // before calling.
                string to = _sky;
                string endpoint = "https://api.cognitive.microsofttranslator.com";
                string route = "/translate?api-version=3.0&to=" + to;
                string subscriptionKey = "YOUR_TRANSLATOR_SUBSCRIPTION_KEY";
                // The body is a one-element array, so for "Open" it is [{"Text":"Open"}].
                string requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(new object[] { new { Text = sPhrase } });

                using (var client = new System.Net.Http.HttpClient())
                {
                    using (var request = new System.Net.Http.HttpRequestMessage())
                    {
                        request.Method = System.Net.Http.HttpMethod.Post;
                        request.RequestUri = new Uri(endpoint + route);
                        request.Content = new System.Net.Http.StringContent(requestBody, System.Text.Encoding.UTF8, "application/json");
                        request.Headers.Add("Ocp-Apim-Subscription-Key", subscriptionKey);

                        string result = client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
                        PrettyPrint(result);

                        // If the response is not a JSON array, JArray.Parse throws, and the outer
                        // catch sends the phrase to TranslateText1.
                        foreach (JObject item in JArray.Parse(result).Children<JObject>())
                        {
                            foreach (JProperty property in item.Properties())
                            {
                                // An error while reading one property is swallowed, so the loop
                                // moves on to the next property.
                                try
                                {
                                    if (property.Name.Equals("translations"))
                                    {
                                        foreach (JToken translation in property.Value)
                                        {
                                            // The first translation found is returned; the request
                                            // names a single target language.
                                            return (string)translation["text"];
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                return sPhrase;
            }
            catch
            {
                return TranslateText1(sPhrase);
            }
        }

        /// <summary>
        /// Fallback translator: it sends the URL-encoded word from "en" to _sky as a GET to a
        /// public translate endpoint and cuts the answer out of the raw response text without
        /// parsing JSON. Errors from the download are not caught here and propagate to the caller.
        /// Only a failed cut returns the word unchanged.
        /// </summary>
        internal static string TranslateText1(string word)
        {
            string toLanguage = _sky;
            string fromLanguage = "en";
            string url = "https://translate.googleapis.com/translate_a/single?client=gtx&sl=" + fromLanguage + "&tl=" + toLanguage + "&dt=t&q=" + System.Web.HttpUtility.UrlEncode(word);
            var webClient = new System.Net.WebClient() { Encoding = System.Text.Encoding.UTF8 };
            // DownloadString blocks until the whole response arrives, decoded as UTF-8 because of
            // the Encoding set above.
            string result = webClient.DownloadString(url);

            try
            {
                // This takes the characters from index 4 up to the first double quote at or after
                // index 4. For a response starting [[["Hallo","Hello", the quote sits at index 9,
                // so Substring(4, 5) gives Hallo. With no such quote, IndexOf returns -1, the
                // negative length throws, and the catch returns word.
                result = result.Substring(4, result.IndexOf("\"", 4, StringComparison.Ordinal) - 4);
                return result;
            }
            catch
            {
                return word;
            }
        }

        /// <summary>
        /// Main entry for UI text. When bTranslate is false it returns s untouched. Otherwise it
        /// reloads LanguageItems from the update file and returns the cached Local text on a
        /// case-insensitive English match. On a miss it translates through the web helpers, or
        /// keeps s when the language is "en". It then adds the new pair and rewrites the file. Any
        /// exception returns s, so the caller always gets a string back.
        /// </summary>
        internal static string Translate(string s)
        {
            try
            {
                if (!bTranslate)
                {
                    return s;
                }

                // The cache is cleared and rebuilt from disk on every call, so the file is what
                // counts and each lookup reads the whole file.
                LanguageItems.Clear();
                string folder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "CyleNor");
                if (System.IO.Directory.Exists(folder))
                {
                    string fileName = folder + _LanguageFileUpdate;
                    if (System.IO.File.Exists(fileName))
                    {
                        string[] lines = System.IO.File.ReadAllLines(fileName);
                        // serial counts every line read, including the header and skipped lines,
                        // so the pair on the second line of the file gets Serial 1.
                        int serial = 0;
                        foreach (string line in lines)
                        {
                            string[] parts = line.Split(new string[] { "]!![" }, StringSplitOptions.None);
                            // Lines that don't split into exactly two parts, such as the header
                            // holding the language symbol, are skipped.
                            if (parts.Length == 2)
                            {
                                var item = new FenveLor.Models.LanguageItem();
                                item.Serial = serial;
                                item.English = parts[0];
                                item.Local = parts[1];
                                LanguageItems.Add(item);
                            }
                            serial++;
                        }
                    }
                }

                bool found = false;
                if (LanguageItems.Count > 0)
                {
                    foreach (FenveLor.Models.LanguageItem item in LanguageItems)
                    {
                        // Matching ignores case under the current culture, so "open" finds an
                        // entry saved as "Open"; if entries repeat, the first one wins.
                        if (item.English.Equals(s, StringComparison.CurrentCultureIgnoreCase))
                        {
                            found = true;
                            return item.Local;
                        }
                    }
                }

                if (!found)
                {
                    string languageKey = "";
                    // The target code comes from the registry value Key under Language; when the
                    // read reports failure, _sky becomes "en".
                    if (GeneralUtils.ReadFromRegistry("Language", "Key", ref languageKey))
                    {
                        _sky = languageKey;
                    }
                    else
                    {
                        _sky = "en";
                    }

                    string translated = s;
                    // With "en" as target no web call is made, and the new entry maps s to itself.
                    if (!_sky.Equals("en"))
                    {
                        translated = TranslateText(s);
                    }

                    var newItem = new FenveLor.Models.LanguageItem();
                    newItem.English = s;
                    newItem.Local = translated;
                    // When the file's only non-pair line is the header and n pairs were loaded,
                    // this gives n + 1, the same Serial the entry gets when the file is read back.
                    newItem.Serial = LanguageItems.Count + 1;
                    LanguageItems.Add(newItem);
                    // Saving at once lets the next call's reload find this entry instead of
                    // translating again.
                    SaveLanguage();
                    return translated;
                }

                return s;
            }
            catch
            {
                return s;
            }
        }

        /// <summary>
        /// Reads the registry value named s under PropertiesTypes and returns false only when it
        /// reads exactly "0". A value that can't be read, any other text, or an exception all
        /// return true.
        /// </summary>
        internal static bool SetNextFlagProp(string s)
        {
            try
            {
                string value = "";
                if (GeneralUtils.ReadFromRegistry("PropertiesTypes", s, ref value))
                {
                    if (value.Equals("0"))
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Loads a manifest resource of the executing assembly by its full resource name and
        /// decodes it with BitmapFrame.Create. For an unknown name GetManifestResourceStream
        /// returns null, Create throws, and the method returns null, as it also does for data that
        /// can't be decoded.
        /// </summary>
        internal static BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                return BitmapFrame.Create(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
            }
            catch
            {
                return null;
            }
        }

		/// <summary>
		/// Passed to CommonUtils.SetIFCExact and replaced with IsAdesk's result by ExactPointAsync.
		/// </summary>
		internal static bool bAdeskAppVersion = false;

        internal static bool isquazi = false;

        internal static string LicMessage = "";
        internal static System.Collections.Generic.List<Topic> Topics = new System.Collections.Generic.List<Topic>();
        internal static RibbonLabel textbox = new RibbonLabel();
        internal static System.Collections.Generic.List<string> _ProjectFiles1 = new System.Collections.Generic.List<string>();
        internal static System.Collections.Generic.List<string> _ProjectFilesPath1 = new System.Collections.Generic.List<string>();
        internal static System.Collections.Generic.List<string> _ProjectFiles = new System.Collections.Generic.List<string>();
        internal static System.Collections.Generic.List<string> _ProjectFilesPath = new System.Collections.Generic.List<string>();
        internal static System.Collections.Generic.List<FenveLor.Models.ImportFilesModel> Files = new System.Collections.Generic.List<FenveLor.Models.ImportFilesModel>();
        internal static Autodesk.AutoCAD.DatabaseServices.DBObjectCollection _markers = null;
        internal static bool bCalledFromModify = false;
        internal static bool bAutoPipingStarted = false;
        internal static bool bAutoStructureStarted = false;
        /// <summary>
        /// Target language code used by TranslateText and TranslateText1; Translate sets it from
        /// the registry before each web call.
        /// </summary>
        internal static string _sky = "";
        internal static string _LanguageFile = "\\Language.txt";
        /// <summary>
        /// Appended straight to the CyleNor folder path by SaveLanguage and Translate, so it keeps
        /// its leading backslash.
        /// </summary>
        internal static string _LanguageFileUpdate = "\\LanguageUpdate.txt";  
        /// <summary>
        /// Its Symbol is written as the header line of the language file by SaveLanguage.
        /// </summary>
        internal static FenveLor.Models.Translation _translation = new FenveLor.Models.Translation();
        internal static System.Collections.Generic.List<FenveLor.Models.Translation> _languages = new System.Collections.Generic.List<FenveLor.Models.Translation>();
        /// <summary>
        /// In-memory English/Local pairs; Translate rebuilds the list from the update file on each
        /// call, and SaveLanguage writes it out in order.
        /// </summary>
        internal static System.Collections.Generic.List<FenveLor.Models.LanguageItem> LanguageItems = new System.Collections.Generic.List<FenveLor.Models.LanguageItem>();
        /// <summary>
        /// While this is false, Translate returns its input without touching the cache file or the
        /// network.
        /// </summary>
        internal static bool bTranslate = false;
        internal static bool Plnt3DefLayerToggle = true;

        internal static System.Collections.Generic.List<FenveLor.Models.ExportFileData> FileExportDataCol = new System.Collections.Generic.List<FenveLor.Models.ExportFileData>();
        internal static System.Collections.Generic.List<string> PropKeys = new System.Collections.Generic.List<string>();
        internal static int TotalNumber = 5;
        internal static string partType = "";
        internal static string longdesc = "";
        internal static string CurrentSize = "";
        internal static string spec = "";
        internal static bool bIncludePrimitive = false;
        internal static string IFCFolderLocation { get; set; } = "";
        internal static bool m_bPlanto3Loaded = false;
        internal static string m_bAutoWeld_Prefix = "";
        internal static string m_bAutoWeld_Number = "1";
        internal static string m_bAutoTag_Prefix = "";
        internal static string m_bAutoTag_Number = "";
        internal static string ConfigFileName { get; set; } = "";
        internal static bool m_bShowColor = true;
        internal static bool m_bCombineFiles = false;
        internal static string License_File_Location = "";
        internal static string WorkingFolder_Location = "";
        internal static bool m_bExportMesh = true;
        internal static double UnitMultiplier = 1.0;
        internal static string LogFileLocation = "";
        internal static System.Collections.Generic.List<string> LogFileLines = new System.Collections.Generic.List<string>();
        internal static bool bIncludeColor = false;
        internal static System.Collections.Generic.List<Autodesk.AutoCAD.Geometry.Point3d> pts1 = new System.Collections.Generic.List<Autodesk.AutoCAD.Geometry.Point3d>();
        internal static System.Collections.Generic.List<Autodesk.AutoCAD.Geometry.Point3d> pts2 = new System.Collections.Generic.List<Autodesk.AutoCAD.Geometry.Point3d>();

        internal static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection replaceOldIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        internal static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection _replacenewIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        internal static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection _supportIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        internal static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection _equipmentIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        internal static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection _PipeRoutingIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        internal static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection _structIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        internal static bool DonotaskAgain = false;
        internal static string CurrentVersion = "2025-06-09";

        internal static bool _bIncludeAcadEntities = false;

        internal static bool IncludeConnector = false;
        internal static bool SentFromBOM = false;

        internal static bool _bIncludeXrefs = false;
        internal static bool LevelViewDocChanges = false;
        internal static bool ModifyViewDocChanges = false;
        internal static bool PipingViewDocChanges = false;

        internal static Autodesk.AutoCAD.Geometry.Point3d m_Centroid = Autodesk.AutoCAD.Geometry.Point3d.Origin;

        /// <summary>
        /// SetUnitMultiplier sets this to _MinAreaConst scaled for the chosen unit; scaling always
        /// starts from the constant, so repeated calls don't compound.
        /// </summary>
        internal static double _MinArea = 5.0;
        internal static double _Distance = 1.0;
        internal static double _MinAreaConst = 5.0;
        internal static bool _bTesselateOnly = false;
        internal static bool bUseBooleanOperator = false;
        internal static bool PidDrawing = false;

        internal static bool GridViewDocChanges = false;
        internal static bool bMoveToOrigin = false;
        internal static Autodesk.AutoCAD.Geometry.Vector3d TransVec = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;

        internal static System.Collections.Generic.List<DatabaseIds> _databaseIds = new System.Collections.Generic.List<DatabaseIds>();
        internal static bool MixedMode = false;
        internal static System.Collections.Generic.List<Topic> PropertyList = new System.Collections.Generic.List<Topic>();
        internal static System.Collections.Generic.List<Topic> EntityList = new System.Collections.Generic.List<Topic>();
        internal static string PropFilePath = "\\CyleNor\\Planto3\\ComponentProperties.txt";
        internal static bool LINKo7RibbonIsLoaded = false;
        internal static string _ProductName = ",PLANTo3";
        internal static string TempMessage = "TEMPORARILY AVAILABLE";
        internal static bool AcadPlant = false;
        internal static string AcadVer = "";

        internal static bool bLineWasMoved = false;
        internal static string EntryDate = "";
        /// <summary>
        /// Both times are taken when the class is first initialized, not when a command starts.
        /// </summary>
        internal static System.DateTime StartTime = System.DateTime.Now;
        internal static System.DateTime EndTime = System.DateTime.Now;

        internal static string Email = "";
        internal static string Password = "";
        internal static string _AreaId = "XXX";
        internal static bool _AdskCustomer = false;

        internal static string Key = "";
        internal static string IV = "";
        internal static string sLicenseStatus = "NOT VERIFIED";
        internal static bool bNetworkLicense = false;
        internal static string key = "LICENSE_KEY_PLACEHOLDER";
        internal static string m_InsertFittingCmd = "";
        internal static string pingMessage = "XXXX";
        internal static int Timeout = 30000;
        internal static bool CalledFromSignInForm = false;

        internal static string _IsPointInBoundary = "";

        internal static string sLastMessage = "";
        /// <summary>
        /// Cache for ExactPointAsync: once it is true, the check is skipped on later calls.
        /// </summary>
        internal static bool m_bExactPoint = false;
        internal static int bRevmo8CommandIssued = 0;
        internal static System.Collections.Generic.HashSet<string> uniquePropNames = new System.Collections.Generic.HashSet<string>();
        internal static System.Collections.Generic.List<SortedEntities> _SortedEntities = new System.Collections.Generic.List<SortedEntities>();
        internal static bool insertStarted = false;
        internal static bool replaceStarted = false;
        internal static Autodesk.AutoCAD.DatabaseServices.ObjectId currentId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
        /// <summary>
        /// Filled from the ONLINEUSERID system variable by ExactPointAsync.
        /// </summary>
        internal static string _UserId = "";
        internal static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection allids = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        internal static string AppType = "";
        internal static string ActiveDouble = "";
        internal static System.Collections.Generic.List<string> DocumentsActivated = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Set by LINKo7PLANTCurrentGlobalVars.Update to the document most recently passed in.
        /// </summary>
        internal static Autodesk.AutoCAD.ApplicationServices.Document Doc = null;
        internal static RibbonLabel _LINKo7PLANTConnectionLabel = null;
        internal static RibbonButton _StartButton = null;
        internal static string SharedModelFile = "\\SharedModelFile.l7sf";
        internal static string SharedModelFileXML = "\\SharedModelFile.xml";

        internal static TVNode tvn = null;
        internal static System.Collections.Generic.List<string> _DWGNames = new System.Collections.Generic.List<string>();
        internal static System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Database> _DWGDBs = new System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Database>();



    }

    /// <summary>
    /// File names only, with no folder part.
    /// </summary>
    public static class LINKo7PLANTSessionGlobalVars
    {
        public static string RevitFamiliesFileName = "RevitFamilies.xml";
        public static string AutocadModelFileName = "AutoCADModel.xml";
    }

    /// <summary>
    /// Keeps one LINKo7PLANTGlobalVars per document name and points _savedState at the one for the
    /// drawing last passed to Update. Until the first Update, both SavedStates and _savedState are
    /// null.
    /// </summary>
    internal static class LINKo7PLANTCurrentGlobalVars
    {
        public static System.Collections.Generic.Dictionary<string, LINKo7PLANTGlobalVars> SavedStates;
        public static LINKo7PLANTGlobalVars _savedState = null;
        public static LINKo7PLANTGlobalVars _savedStateBackup = new LINKo7PLANTGlobalVars();

        /// <summary>
        /// Selects or creates the state for doc.Name, makes it current and stores doc in
        /// LINKo7PLANTGV.Doc. It then sets that state's SharedFolder to SharedLINKo7PLANT under
        /// roaming application data, creating the folder if needed. States are keyed by name, so
        /// two documents with the same name share one state, and a drawing whose name changes gets
        /// a new one. A null doc throws at doc.Name.
        /// </summary>
        public static void Update(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            if (SavedStates == null)
            {
                SavedStates = new System.Collections.Generic.Dictionary<string, LINKo7PLANTGlobalVars>();
                _savedState = new LINKo7PLANTGlobalVars();
                SavedStates.Add(doc.Name, _savedState);
                LINKo7PLANTGV.Doc = doc;
            }
            else
            {
                if (SavedStates.ContainsKey(doc.Name))
                {
                    _savedState = SavedStates[doc.Name];
                    LINKo7PLANTGV.Doc = doc;
                }
                else
                {
                    _savedState = new LINKo7PLANTGlobalVars();
                    SavedStates.Add(doc.Name, _savedState);
                    LINKo7PLANTGV.Doc = doc;
                }
            }

            // The trailing backslash lets a file name be appended directly.
            string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\SharedLINKo7PLANT\\";
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            // SharedFolder is reassigned on every call, so any other value put there lasts only
            // until the next Update.
            _savedState.SharedFolder = dir;
        }
    }

    /// <summary>
    /// Settings and working data for one drawing; instances live in
    /// LINKo7PLANTCurrentGlobalVars.SavedStates under the document name.
    /// </summary>
    internal class LINKo7PLANTGlobalVars
    {
        internal string SharedFolder = "";
        internal string ActiveSharedFolder = "";
        internal bool _bUnitsSet;
        internal InsertionOption _InsertionOption = InsertionOption.Column;
        internal double ColumnZOffset;
        internal Autodesk.AutoCAD.ApplicationServices.Document Doc;
        internal LinkoMaterialData RevitMaterials = new LinkoMaterialData();
        internal bool SelectBeam;
        internal bool SelectWall;

        internal string ProtocolID = "";
        internal bool ColumnSingleLocation;

        internal int iNumObjects;
        internal int iCounter;
        internal bool IsConnected;
        internal ElementDataFile _ElementDataFile = new ElementDataFile();
        internal ConnectionMode connectionMode;
        internal System.Collections.Generic.List<LINKo7Level> _Levels = new System.Collections.Generic.List<LINKo7Level>();
        internal TVNode tvn;
        internal bool IsFoundationSlab;
        internal SymbolData symbolData;
        internal LINKo7Level DefaultFootingLevel;
        internal bool Repeat;
        internal bool StartLiveConnection;
        internal double ColHeight;
        internal bool ContBeam;
        internal double WallHeight;
        internal bool ContWall;
        internal double xoffset;
        internal double zoffset;
        internal double footingOffset;
        internal string RevitFileName = "";
        internal double ColumnFootingElev;

        internal Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection LastObjIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        internal Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection _lastModifiedIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        /// <summary>
        /// Returns the factor set by SetUnitMultiplier. The starting value of -1, or any other
        /// non-positive value, is replaced by 1.0 on read, so the factor is 1 until a unit is set.
        /// </summary>
        public double UnitMultiplier()
        {
            if (_dUnitrMultiplier <= 0.0)
            {
                _dUnitrMultiplier = 1.0;
            }
            return _dUnitrMultiplier;
        }
        internal string sUnitsLabel = "";
        /// <summary>
        /// Returns the last index accepted by SetUnitMultiplier, which is 1 until one is set.
        /// </summary>
        public int MultiplierIndex()
        {
            return _iMultiplierIndex;
        }

        internal double Extrudeheight = 10.0;
        internal double RevolveAngle = 360.0;
        internal string CustomFamilyFilePath = "";
        internal string CustomFamilyName = "";

        internal int _iMultiplierIndex = 1;
        /// <summary>
        /// -1 marks "not yet set"; UnitMultiplier turns any non-positive value into 1.0.
        /// </summary>
        internal double _dUnitrMultiplier = -1.0;
         
        /// <summary>
        /// Defaults to Inch; SetUnitsLabel casts it to int and passes it to SetUnitMultiplier as
        /// the index.
        /// </summary>
        internal REVUnits _REVUnits = REVUnits.Inch;

        /// <summary>
        /// Picks a multiplier by index and rescales the shared LINKo7PLANTGV._MinArea from
        /// _MinAreaConst, dividing it by 1000000, 100, 1, 92903 or 645.16 for indexes 0 to 4. With
        /// _MinAreaConst at 5.0, index 1 gives a factor of 0.0328084 and _MinArea 0.05. A negative
        /// index changes nothing. An index above 4 is stored but leaves the factor and _MinArea as
        /// they were.
        /// </summary>
        public void SetUnitMultiplier(int index)
        {
            if (index < 0)
            {
                return;
            }

            _iMultiplierIndex = index;
            if (index == 0)
            {
                _dUnitrMultiplier = 3.28084;
                LINKo7PLANTGV._MinArea = LINKo7PLANTGV._MinAreaConst / 1000000.0;
            }
            else if (index == 1)
            {
                _dUnitrMultiplier = 0.0328084;
                LINKo7PLANTGV._MinArea = LINKo7PLANTGV._MinAreaConst / 100.0;
            }
            else if (index == 2)
            {
                _dUnitrMultiplier = 0.00328084;
                LINKo7PLANTGV._MinArea = LINKo7PLANTGV._MinAreaConst;
            }
            else if (index == 3)
            {
                _dUnitrMultiplier = 1.0;
                // The integer 92903 still divides as a double because _MinAreaConst is a double:
                // 5.0 / 92903 is about 0.0000538.
                LINKo7PLANTGV._MinArea = LINKo7PLANTGV._MinAreaConst /92903;
            }
            else if (index == 4)
            {
                _dUnitrMultiplier = 0.083333;
                LINKo7PLANTGV._MinArea = LINKo7PLANTGV._MinAreaConst / 645.16;
            }
        }

        /// <summary>
        /// Reads _REVUnits from LINKo7PLANTCurrentGlobalVars._savedState, not from this instance,
        /// calls SetUnitMultiplier on this object with the enum's integer value, and picks a
        /// bracketed suffix such as " [mm]". If Update has not run, _savedState is null and this
        /// throws. A unit outside the five listed leaves the label empty.
        /// </summary>
        public void SetUnitsLabel()
        {
            sUnitsLabel = "";
            SetUnitMultiplier((int) LINKo7PLANTCurrentGlobalVars._savedState._REVUnits);

            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
            {
                sUnitsLabel = " [m]";
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
            {
                sUnitsLabel = " [cm]";
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
            {
                sUnitsLabel = " [mm]";
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
            {
                sUnitsLabel = " [in]";
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                sUnitsLabel = " [ft]";
            }
        }

    }

    /// <summary>
    /// Serializable holder for a root path, a list of family file paths and a list of lists of
    /// shape names; the constructor creates both lists empty, so neither is null after
    /// construction.
    /// </summary>
    [Serializable]
    public class RevitSteelData
    {
        public string Root { get; set; }
        public System.Collections.Generic.List<string> FullFamilyFilePaths { get; set; }
        public System.Collections.Generic.List<System.Collections.Generic.List<string>> SteelShapNames { get; set; }

        public RevitSteelData()
        {
            FullFamilyFilePaths = new System.Collections.Generic.List<string>();
            SteelShapNames = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
        }
    }

    /// <summary>
    /// No values are given, so XBrace is 0 and the rest count up to KBrace at 5.
    /// </summary>
    public enum BraceType
    {
        XBrace,
        VDiagonalBrace,
        AltDiagonalBrace,
        VBrace,
        InvVBrace,
        KBrace
    }
    /// <summary>
    /// The values 0 to 3 are set explicitly; Both is 3, numerically End plus Start.
    /// </summary>
    public enum BubbleType
    {
        None = 0,
        End = 1,
        Start = 2,
        Both = 3
    }

}
