using System.Configuration;

namespace WEBBL.Properties
{
    /// <summary>WEBBL's application settings: the SOAP proxies' endpoints, read from web.config's appSettings.</summary>
    internal sealed class Settings
    {
        private static readonly Settings defaultInstance = new Settings();

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        public string WEBBL_SecondLevelAuth_Service
        {
            get { return ConfigurationManager.AppSettings["SecondLevelAuth.Service"]; }
        }
    }
}
