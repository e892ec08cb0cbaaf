// Stand-in for the maker's FT.GenericBL library: settings read from web.config, message texts
// read from App_Data/Messages.xml, the service-instruction template cache read from MariaDB.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web.Hosting;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.GenericBL
{
    internal static class Settings
    {
        internal static string Get(string strKey)
        {
            return ConfigurationManager.AppSettings[strKey] ?? string.Empty;
        }

        internal static int GetInt(string strKey)
        {
            return Convert.ToInt32(Get(strKey));
        }

        internal static bool GetBool(string strKey)
        {
            return Get(strKey).Equals("true", StringComparison.OrdinalIgnoreCase) || Get(strKey) == "ON";
        }
    }

    public static class ConfigManager
    {
        public static string NOTICE_PAGE_STATUS { get { return Settings.Get("NOTICE_PAGE_STATUS"); } }
        public static string NOTICE_PAGE { get { return Settings.Get("NOTICE_PAGE"); } }
        public static string CONST_SECONDLEVEL_AUTH_STATUS { get { return Settings.Get("CONST_SECONDLEVEL_AUTH_STATUS"); } }
        public static string CONST_NEWS_ALLOWED { get { return Settings.Get("CONST_NEWS_ALLOWED"); } }
        public static string RECOMMENDATIONS_ALLOWED { get { return Settings.Get("RECOMMENDATIONS_ALLOWED"); } }
        public static string MAIN_PAGE_TITLE_HTML5 { get { return Settings.Get("MAIN_PAGE_TITLE_HTML5"); } }
        public static string CHART_COMPRESS_LEVEL { get { return Settings.Get("CHART_COMPRESS_LEVEL"); } }
        public static int TEMPLATEMASTER_CACHETIME { get { return Settings.GetInt("TEMPLATEMASTER_CACHETIME"); } }
        public static string BANNED_SCRIP_POPUP { get { return Settings.Get("BANNED_SCRIP_POPUP"); } }
        public static int HTML5_AUTOHOLD_DBPOLL_COUNT { get { return Settings.GetInt("HTML5_AUTOHOLD_DBPOLL_COUNT"); } }
        public static int HTML5_AUTOHOLD_SLEEP_INTERVAL { get { return Settings.GetInt("HTML5_AUTOHOLD_SLEEP_INTERVAL"); } }
        public static string VAS_TWOWAYAUTH_URL { get { return Settings.Get("VAS_TWOWAYAUTH_URL"); } }
        public static string DEFAULT_PROFILE_VALUE { get { return Settings.Get("DEFAULT_PROFILE_VALUE"); } }
        public static string RSA_PRIVATE_KEY { get { return Settings.Get("RSA_PRIVATE_KEY"); } }
        public static string VAS_USER_REGISTER_URL { get { return Settings.Get("VAS_USER_REGISTER_URL"); } }
        public static string VAS_GETBASKET_URL { get { return Settings.Get("VAS_GETBASKET_URL"); } }
        public static string DP_ALLOWEDBANKS { get { return Settings.Get("DP_ALLOWEDBANKS"); } }
        public static string EQSIP_EQUITY_INVESTMENT { get { return Settings.Get("EQSIP_EQUITY_INVESTMENT"); } }
        public static string EQSIP_EQUITY_WITHDRAWAL { get { return Settings.Get("EQSIP_EQUITY_WITHDRAWAL"); } }
        public static string NO_OF_DYNAMIC_SSOLINKS { get { return Settings.Get("NO_OF_DYNAMIC_SSOLINKS"); } }
        public static string XPLAZA_ACTIVE_STATUS { get { return Settings.Get("XPLAZA_ACTIVE_STATUS"); } }
        /// <summary>1 selects the old alert engine (MSMQ messages, alerts numbered here); any other value the new ("Nesper") one.</summary>
        public static int ALERT_ENGINE { get { return Settings.GetInt("ALERT_ENGINE"); } }
        public static string ALERT_MSMQ_PATH { get { return Settings.Get("ALERT_MSMQ_PATH"); } }
        public static string NESPER_ALERT_MSMQ_PATH { get { return Settings.Get("NESPER_ALERT_MSMQ_PATH"); } }
        public static string WEBADMIN_CONN_STRING { get { return Settings.Get("WEBADMIN_CONN_STRING"); } }
        public static string MARGINREPORT_DEFAULT_TEMPLATE_FLAG { get { return Settings.Get("MARGINREPORT_DEFAULT_TEMPLATE_FLAG"); } }
        public static string ODIN_MANAGER_IP { get { return Settings.Get("ODIN_MANAGER_IP"); } }
    }

    public static class GenericConfigManager
    {
        public static string WEBADMIN_CONN_STRING { get { return Settings.Get("WEBADMIN_CONN_STRING"); } }
        public static string AUTH_SER_CONN_STRING { get { return Settings.Get("AUTH_SER_CONN_STRING"); } }
        public static string OCPROFILEDB_CONN_STRING { get { return Settings.Get("OCPROFILEDB_CONN_STRING"); } }
        public static bool IS_AXIS_SSO_ENABLED { get { return Settings.GetBool("IS_AXIS_SSO_ENABLED"); } }
        public static bool IS_THIRD_PARTY_SSOKEY { get { return Settings.GetBool("IS_THIRD_PARTY_SSOKEY"); } }
        public static string DynamicProductTypes { get { return Settings.Get("DynamicProductTypes"); } }
        public static bool MF_ACTIVE_STATUS { get { return Settings.GetBool("MF_ACTIVE_STATUS"); } }
        public static bool IPO_ACTIVE_STATUS { get { return Settings.GetBool("IPO_ACTIVE_STATUS"); } }
        public static bool PG_ACTIVE_STATUS { get { return Settings.GetBool("PG_ACTIVE_STATUS"); } }
        public static bool DPGATEWAY_ACTIVE_STATUS { get { return Settings.GetBool("DPGATEWAY_ACTIVE_STATUS"); } }
        public static bool MARKETANALYTICS_ACTIVE_STATUS { get { return Settings.GetBool("MARKETANALYTICS_ACTIVE_STATUS"); } }
        public static bool IS_SSO_ENABLED { get { return Settings.GetBool("IS_SSO_ENABLED"); } }
        public static string EXCEPTION_STACKTRACE_STATUS { get { return Settings.Get("EXCEPTION_STACKTRACE_STATUS"); } }
        public static string DISPLAY_MAPPED_DP_BANK { get { return Settings.Get("DISPLAY_MAPPED_DP_BANK"); } }
        public static string SINGLEINTERFACE_ACTIVE_STATUS { get { return Settings.Get("SINGLEINTERFACE_ACTIVE_STATUS"); } }
        public static string DPGATEWAY_CONN_STRING { get { return Settings.Get("DPGATEWAY_CONN_STRING"); } }
        public static string ODIN_CONN_STRING { get { return Settings.Get("ODIN_CONN_STRING"); } }
        public static string PG_CONN_STRING { get { return Settings.Get("PG_CONN_STRING"); } }
        public static string ODINFEED_CONN_STRING { get { return Settings.Get("ODINFEED_CONN_STRING"); } }
    }

    public static class PGConfigManager
    {
        public static string PG_RALLETIX_SIBHOLD { get { return Settings.Get("PG_RALLETIX_SIBHOLD"); } }
        public static string PG_ALLOWEDBANKS { get { return Settings.Get("PG_ALLOWEDBANKS"); } }
        public static string PG_DPReportView { get { return Settings.Get("PG_DPReportView"); } }
        public static string PG_DisplayProductsMappingAccToBrokerAcc { get { return Settings.Get("PG_DisplayProductsMappingAccToBrokerAcc"); } }
    }

    /// <summary>Message texts by code, from App_Data/Messages.xml of the web application.</summary>
    public static class MsgManager
    {
        private static Dictionary<string, string> dcMessages;

        public static string GetMsgCodeValue(string strMsgCode)
        {
            if (dcMessages == null)
            {
                Dictionary<string, string> dcLoaded = new Dictionary<string, string>();
                XmlDocument doc = new XmlDocument();
                doc.Load(HostingEnvironment.MapPath("~/App_Data/Messages.xml"));
                foreach (XmlElement msg in doc.GetElementsByTagName("Msg"))
                {
                    dcLoaded[msg.GetAttribute("code")] = msg.InnerText;
                }
                dcMessages = dcLoaded;
            }
            string strText;
            return dcMessages.TryGetValue(strMsgCode, out strText) ? strText : strMsgCode;
        }
    }

    public static class ErrorLog
    {
        public static void WriteLog(string strPageName, string strFunctionName, string strMessage)
        {
            System.Diagnostics.Trace.WriteLine(strPageName + "," + strFunctionName + "," + strMessage);
        }

        /// <summary>Logs the exception; its stack trace too when strStackTraceStatus is ON.</summary>
        public static void WriteLog(string strPageName, string strFunctionName, string strStackTraceStatus, Exception ex)
        {
            WriteLog(strPageName, strFunctionName, strStackTraceStatus == "ON" ? ex.ToString() : ex.Message);
        }
    }

    /// <summary>A service-instruction template: where the template's users trade and keep their data.</summary>
    public class SITemplate
    {
        public string TemplateId { get; set; }
        public string OMIP { get; set; }
        public string OMConString { get; set; }
        public string OCProfileDBConString { get; set; }
        public string OCTransactionDBConString { get; set; }
        public string OCMsmqpath { get; set; }
        public string RMSMsmqpath { get; set; }
        public string OFConString { get; set; }

        /// <summary>Every template by id, from the templates table.</summary>
        public static Dictionary<string, object> GetTemplate()
        {
            Dictionary<string, object> dcTemplates = new Dictionary<string, object>();
            DataSet ds = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_GetSITemplates");
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                SITemplate objTemplate = new SITemplate
                {
                    TemplateId = Convert.ToString(dr["sTemplateId"]),
                    OMIP = Convert.ToString(dr["sOMIP"]),
                    OMConString = Settings.Get("OM_CONN_STRING"),
                    OCProfileDBConString = GenericConfigManager.OCPROFILEDB_CONN_STRING,
                    OCTransactionDBConString = Settings.Get("OCTRANSACTIONDB_CONN_STRING"),
                    OCMsmqpath = Convert.ToString(dr["sOCMsmqPath"]),
                    RMSMsmqpath = Convert.ToString(dr["sRMSMsmqPath"]),
                    OFConString = Settings.Get("OF_CONN_STRING"),
                    PGConnString = GenericConfigManager.PG_CONN_STRING,
                    PGMsmqpath = Convert.ToString(dr["sPGMsmqPath"]),
                    OCType = Convert.ToInt32(dr["nOCType"]),
                    DPHoldStatus = Convert.ToString(dr["sDPAutoHold"]) == "ON"
                };
                dcTemplates[objTemplate.TemplateId] = objTemplate;
            }
            return dcTemplates;
        }

        /// <summary>The payment-gateway database of the template's users.</summary>
        public string PGConnString { get; set; }

        /// <summary>The queue of the order management server that takes collateral changes.</summary>
        public string PGMsmqpath { get; set; }

        /// <summary>The kind of OC server; 1 answers risk requests at once, the others need a moment.</summary>
        public int OCType { get; set; }

        /// <summary>Whether the template holds DP stock for sales (the template's sDPAutoHold is ON).</summary>
        public bool DPHoldStatus { get; set; }
    }

    public static class GenericMethods
    {
        /// <summary>"a,b" as "'a','b'", for an IN (...) filter.</summary>
        public static string FormatStringinInQueryFormat(string strValues)
        {
            return string.Join(",", Array.ConvertAll(strValues.Split(','), x => "'" + x.Trim().Replace("'", "''") + "'"));
        }

        /// <summary>The disclaimers of an id (sDisclaimerId, sContent, sLanguage), from the disclaimers table.</summary>
        public static DataTable GetDisclaimerDetails(string strDisclaimerId)
        {
            DataSet ds = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_GetDisclaimerDetails", strDisclaimerId);
            DataTable dt = ds.Tables[0];
            ds.Tables.Remove(dt);
            return dt;
        }
    }

    public enum enMasters
    {
        Dictionary
    }

    /// <summary>The masters that the web administration keeps, read whole for a cache.</summary>
    public static class AdminMaster
    {
        /// <summary>The Dictionary master: the client's texts (sCulture, sKeyV, sValue).</summary>
        public static DataSet CreateMasterCache(enMasters master)
        {
            return DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAGet" + master);
        }
    }

    public enum SecondLevelAuthenticationStatus
    {
        OFF,
        ON
    }

    public enum enUserType
    {
        Client = 1,
        Employee = 2
    }

    /// <summary>Menu ids of the back-office links that the menus table holds (BackOfficeDynamicMenuN is 500 + N).</summary>
    public enum enMenu
    {
        BackOfficeDynamicMenu4 = 504,
        BackOfficeDynamicMenu5,
        BackOfficeDynamicMenu6,
        BackOfficeDynamicMenu7,
        BackOfficeDynamicMenu8,
        BackOfficeDynamicMenu9,
        BackOfficeDynamicMenu10,
        BackOfficeDynamicMenu11,
        BackOfficeDynamicMenu12,
        BackOfficeDynamicMenu13,
        BackOfficeDynamicMenu14,
        BackOfficeDynamicMenu15,
        BackOfficeDynamicMenu16,
        BackOfficeDynamicMenu17,
        BackOfficeDynamicMenu18,
        BackOfficeDynamicMenu19,
        BackOfficeDynamicMenu20
    }

    /// <summary>The answer of a library call: status, text and the rows it read.</summary>
    public class GenericResponse
    {
        public bool ResponseStatus { get; set; }
        public string ResponseString { get; set; }
        public System.Data.DataSet ResponseDataset { get; set; }
    }
}

namespace FT.GenericBL.Template
{
    /// <summary>Column-template kinds; 4 is the one DataFetcher.6.cs opens for net positions.</summary>
    public enum TemplateType
    {
        OPEN_POSITIONS = 4
    }
}
