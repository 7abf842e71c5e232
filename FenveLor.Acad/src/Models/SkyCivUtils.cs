using Newtonsoft.Json;

namespace FenveLor.Models
{
    /// <summary>
    /// Holds the user name, key and session passed to the constructor.
    /// </summary>
    public class SkyCivUtils
    {

        string _username = "";
        string _key = "";
        string _session_id = "";
        string customRequest = "";

        /// <summary>
        /// Constructor of the SkyCiv Utility functions 
        /// </summary>
        /// <param name="username">SkyCiv account username</param>
        /// <param name="key">SkyCiv rest API key</param>
        /// <param name="session_id">SkyCiv session that all models will be created</param>
        public SkyCivUtils(string username, string key, string session_id)
        {
            _username = username;
            _key = key;
            _session_id = session_id;
        }

        /// <summary>
        /// Method to create custom request requrired for every web calls
        /// </summary>
        public void CreateCustomRequest()
        {
            // customRequest stays empty until this is called, because the constructor does not
            // build it.
            customRequest = SetCustomRequest();
        }

        private string fs()
        {
            return "\"";
        }

        private string bs()
        {
            return "\"";
        }

        private string SetCustomRequest()
        {
            return "\" auth: { \"" + _username;
        }       
    }
}
