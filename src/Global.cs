using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WEBBL
{
    /// <summary>
    /// The application's start (web/Global.asax): reads the application's configuration (stp_WAGetAppConfig) into
    /// the cache entry AppConfig, where ApplyLicensingOnMenus reads the licence statuses.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            Dictionary<string, string> dictAppConfig = new Dictionary<string, string>();
            DataSet dsAppConfig = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAGetAppConfig");
            foreach (DataRow dr in dsAppConfig.Tables[0].Rows)
            {
                dictAppConfig[Convert.ToString(dr["sKey"])] = Convert.ToString(dr["sValue"]);
            }
            HttpRuntime.Cache.Insert("AppConfig", dictAppConfig);
        }
    }
}
