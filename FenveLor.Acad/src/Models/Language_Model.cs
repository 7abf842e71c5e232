/*
 * Holds translation data. LanguageItem is a bindable row with a serial, an English text and a
 * local text, and it raises a change event only when a value really changes. Translation describes
 * a language, and its Symbol defaults to "en" unless the registry holds another key.
 */
using FenveLor.HelperClasses;
  

namespace FenveLor.Models
{
    public class LanguageItem : ViewModelBase
    {
        /// <summary>
        /// The backing values are private auto-properties. The public setters compare against them
        /// first, so assigning the same value raises no event.
        /// </summary>
        int _Serial { get; set; }
        public int Serial
        {
            get { return _Serial; }
            set
            {
                if (_Serial != value)
                {
                    _Serial = value;
                    RaisePropertyChanged(() => Serial);
                }
            }
        }

        public string English
        {
            get { return _English; }
            set
            {
                if (_English != value)
                {
                    _English = value;
                    RaisePropertyChanged(() => English);
                }
            }
        }
        public string Local
        {
            get { return _Local; }
            set
            {
                if (_Local != value)
                {
                    _Local = value;
                    RaisePropertyChanged(() => Local);
                }
            }
        }
        string _English { get; set; } = "";
        string _Local { get; set; } = "";
    }

    public class Translation
    {
        public string name { get; set; }
        public string nativeName { get; set; }
        public string dir { get; set; }
        public string Symbol { get; set; } = "en";

        /// <summary>
        /// Reads Symbol from the "Language" registry entry under "Key". If the read returns false
        /// or throws, the exception is swallowed and Symbol stays "en".
        /// </summary>
        public Translation() 
        {
            try
            {
                string sym = "";
                if (GeneralUtils.ReadFromRegistry("Language", "Key", ref sym))
                {
                    Symbol = sym;
                }
            }
            catch { }          
        }
    }
}
