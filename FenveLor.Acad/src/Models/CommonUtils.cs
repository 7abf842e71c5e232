/*
 * Wraps the plug-in's version check and its calls through IFCExact. GetVerType decides the version
 * flavour by reading a LICTYPE.txt file inside the enclosing .bundle folder. IsPointInBoundary
 * builds and caches a string from SteelMemberCode, which Pingal, ReportError and SetIFCExact pass
 * to a new IFCExact instance. SetIFCExact must be awaited before ExactPoint and GetIFCCode are
 * read, because those only return what the last run stored in m_bExactPoint and retCode.
 */
using Autodesk.AutoCAD.ApplicationServices;
using FenveLor.HelperClasses;
using FenveLor.Views;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace FenveLor.Models
{
    class CommonUtils
    {
        private bool _bAdeskAppVersion = false;
        private string _IsPointInBoundary = "";
        private string retCode = "";
        private bool m_bExactPoint { get; set; }
        public bool ExactPoint() 
        {
            return m_bExactPoint;
        }
        public bool IsAdesk()
        {
            return _bAdeskAppVersion;
        }
        /// <summary>
        /// The value is computed only while the cache is empty. A failure returns the still-empty
        /// cache, so the next call tries again rather than keeping a failed result.
        /// </summary>
        private string IsPointInBoundary()
        {
            if (_IsPointInBoundary.Length == 0)
            {
                try
                {
                    string tt = SteelMemberCode.Concrete() + SteelMemberCode.Steel() + SteelMemberCode.Roof().Trim();
                    _IsPointInBoundary = SteelMemberCode.Ceiling(tt).Trim();
                }
                catch
                {
                    return _IsPointInBoundary;
                }
            }
            return _IsPointInBoundary;
        }
        internal string GetIFCCode()
        {
            return retCode;
        }
        /// <summary>
        /// Rebuilds the assembly folder path one segment at a time. At each segment whose
        /// upper-cased name contains ".BUNDLE" it looks for LICTYPE.txt in that folder. It returns
        /// true only when the first line's text after the first '=' is exactly "1", so "TYPE=1"
        /// gives true and "TYPE=2" gives false. Any exception yields false.
        /// </summary>
        private bool GetVerType()
        {
            try
            {
                var tt = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName.Split(new string[] { "\\" }, StringSplitOptions.None);
                string ss = "";
                foreach (var t in tt)
                {
                    if (t.ToUpper().Contains(".BUNDLE"))
                    {
                        ss =  Path.Combine(ss, t + "\\") + "LICTYPE.txt";
                        if (File.Exists(ss))
                        {
                            var ff = File.ReadAllLines(ss);
                            if (ff.Length > 0)
                            {
                                var sss = ff[0].Split(new char[] { '=' });
                                if (sss.Length > 0 )
                                {
                                    if (sss[1].Equals("1"))
                                    {
                                        return true;
                                    }
                                }
                            }                            
                        }
                    }
                    ss = Path.Combine(ss, t + "\\");
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        internal async Task SetIFCExact(string sProd, bool bAdeskAppVersion, string _UserId)
        {
            // Both the stored flag and the value passed on to ExactPointAsync come from
            // GetVerType, not from the caller's argument.
            _bAdeskAppVersion = bAdeskAppVersion = GetVerType();
            if (!_bAdeskAppVersion)
            {
                if (_IsPointInBoundary.Length == 0)
                {
                    _IsPointInBoundary = IsPointInBoundary();
                }
            }
            else
            {
                // In the Autodesk flavour a blank user id stops here with a message, before the
                // reset below, so ExactPoint and GetIFCCode keep whatever an earlier call left.
                if (_UserId.Trim().Length == 0)
                {
                    GeneralUtils.DisplayMessage("Please Login with Autodesk 360 account first then try again.");
                    return;
                }
            }
            // Results are cleared before the await, so an unsuccessful run leaves ExactPoint false
            // and GetIFCCode empty.
            retCode = "";
            m_bExactPoint = false;
            var mw = new IFCExact();
            await mw.ExactPointAsync(sProd, _IsPointInBoundary, bAdeskAppVersion, _UserId);
            if (mw.ExactPoint())
            {
                retCode = mw.GetIFCCode();
                m_bExactPoint = true;
            }
        }
        internal string Pingal(bool _AdskCustomer, string CurrentVersion, int numCmd, string AcadVer, string sProd)
        {
            try
            {
                // This local shadows the field, but IsPointInBoundary fills and returns the cached
                // field value anyway. Any exception makes the method return "".
                string _IsPointInBoundary = IsPointInBoundary();
                var mw = new IFCExact();
                return mw.Pingal(_IsPointInBoundary, _AdskCustomer, CurrentVersion, numCmd, AcadVer, sProd);
            }
            catch
            {
                return "";
            }
        }
        internal void SetLanguage()
        {
            var wLang = new LanguageView();
            wLang.ShowDialog();
        }
        internal CommonUtils() { }
        internal string csMessage = "";
        internal string Translate(string s)
        {
            try
            {
                // The flag is set before every call, and an exception from translation returns ""
                // rather than the original text.
                LINKo7PLANTGV.bTranslate = true;
                return LINKo7PLANTGV.Translate(s);
            }
            catch
            {
                return "";
            }            
        }
        internal void ReportError(string sprod, string smsg)
        {
            try
            {
                // Exceptions while reporting are swallowed, so this method never throws into its
                // caller.
                string _IsPointInBoundary = IsPointInBoundary();
                var mw = new IFCExact();
                mw.ReportError(sprod, smsg, _IsPointInBoundary);
            }
            catch { }

        }
    }
}
