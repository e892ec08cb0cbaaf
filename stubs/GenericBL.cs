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

        /// <summary>A setting "a,b,c" as keys a, b and c.</summary>
        internal static Dictionary<string, string> GetList(string strKey)
        {
            Dictionary<string, string> dc = new Dictionary<string, string>();
            foreach (string strItem in Get(strKey).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                dc[strItem.Trim()] = strItem.Trim();
            }
            return dc;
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
        /// <summary>The SIP frequency ids offered, comma-separated; OFF offers none.</summary>
        public static string EQSIP_FREQUENCY_LIST { get { return Settings.Get("EQSIP_FREQUENCY_LIST"); } }
        /// <summary>ON: a forgotten-password reset asks for the secret question and answer.</summary>
        public static string SECRET_QUEANS_STATUS { get { return Settings.Get("SECRET_QUEANS_STATUS"); } }
        /// <summary>ON: a message written to an order queue is deflated first (NetNetSL.Common.CompressionObject).</summary>
        public static string MSMQ_COMPRESSION_ENABLED { get { return Settings.Get("MSMQ_COMPRESSION_ENABLED"); } }
        public static string DP_ALLOCATION_MSGCODE { get { return Settings.Get("DP_ALLOCATION_MSGCODE"); } }
        public static string DP_DEALLOCATION_MSGCODE { get { return Settings.Get("DP_DEALLOCATION_MSGCODE"); } }
        public static string DP_BOB_REQUEST_METHOD { get { return Settings.Get("DP_BOB_REQUEST_METHOD"); } }
        public static string PGDP_RALLETIX_SIBHOLD { get { return Settings.Get("PGDP_RALLETIX_SIBHOLD"); } }
        public static string EDIS_NEWNETNET_EDIS_URL { get { return Settings.Get("EDIS_NEWNETNET_EDIS_URL"); } }
        public static string ODIN_MANAGER_IP { get { return Settings.Get("ODIN_MANAGER_IP"); } }
        public static string DISALLOW_WITHDRAWAL_FROM_ODIN { get { return Settings.Get("DISALLOW_WITHDRAWAL_FROM_ODIN"); } }
        public static string RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE { get { return Settings.Get("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE"); } }
        public static string RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE { get { return Settings.Get("RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE"); } }
        public static string INTEGRATED_MANAGER_B2 { get { return Settings.Get("INTEGRATED_MANAGER_B2"); } }
        public static int PG_FUNDTRANSFER_LOOPS { get { return Settings.GetInt("PG_FUNDTRANSFER_LOOPS"); } }
        public static int PG_FUNDTRANSFER_RESPONSE_SLEEP_INTERVAL { get { return Settings.GetInt("PG_FUNDTRANSFER_RESPONSE_SLEEP_INTERVAL"); } }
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
        /// <summary>The single-sign-on server, "host:port".</summary>
        public static string SSO_HOST_IP_ADDRESS { get { return Settings.Get("SSO_HOST_IP_ADDRESS"); } }
        public static bool DP_ALLOW_COLLATERAL_BENEFITS { get { return Settings.GetBool("DP_ALLOW_COLLATERAL_BENEFITS"); } }
        public static string DEFAULT_COLLATERAL_PRODUCT { get { return Settings.Get("DEFAULT_COLLATERAL_PRODUCT"); } }
        public static string NewNetNetLink { get { return Settings.Get("NewNetNetLink"); } }
        /// <summary>Manager versions listed in a setting "a,b,c", as keys.</summary>
        public static Dictionary<string, string> MANAGER_VERSION_INTEGRATED_10X_LIST { get { return Settings.GetList("MANAGER_VERSION_INTEGRATED_10X_LIST"); } }
        public static Dictionary<string, string> MANAGER_VERSION_10XPLUS_SSO_LIST { get { return Settings.GetList("MANAGER_VERSION_10XPLUS_SSO_LIST"); } }
    }

    public static class PGConfigManager
    {
        public static string PG_RALLETIX_SIBHOLD { get { return Settings.Get("PG_RALLETIX_SIBHOLD"); } }
        public static string PG_ALLOWEDBANKS { get { return Settings.Get("PG_ALLOWEDBANKS"); } }
        public static string PG_DPReportView { get { return Settings.Get("PG_DPReportView"); } }
        public static string DP_MULTIDP_URL_OPTION { get { return Settings.Get("DP_MULTIDP_URL_OPTION"); } }
        public static string PG_PROXY_IP { get { return Settings.Get("PG_PROXY_IP"); } }
        public static string PG_PROXY_PORT { get { return Settings.Get("PG_PROXY_PORT"); } }
        public static string PG_PROXY_USERNAME { get { return Settings.Get("PG_PROXY_USERNAME"); } }
        public static string PG_PROXY_PWD { get { return Settings.Get("PG_PROXY_PWD"); } }
        public static string PG_DisplayProductsMappingAccToBrokerAcc { get { return Settings.Get("PG_DisplayProductsMappingAccToBrokerAcc"); } }
        public static string PG_SEPERATOR_AMOUNT { get { return Settings.Get("PG_SEPERATOR_AMOUNT"); } }
        public static string PG_DynamicBankSelectionKeyForFundWithdrawal { get { return Settings.Get("PG_DynamicBankSelectionKeyForFundWithdrawal"); } }
        public static string PG_FVLOOPS_COUNTER { get { return Settings.Get("PG_FVLOOPS_COUNTER"); } }
        public static string FUNDS_WITHDRAWAL_CANCELLATION_EXPIRYTIME { get { return Settings.Get("FUNDS_WITHDRAWAL_CANCELLATION_EXPIRYTIME"); } }
        public static string PRODUCTWISE_FUND_WITHDRAWAL_CUTOFF { get { return Settings.Get("PRODUCTWISE_FUND_WITHDRAWAL_CUTOFF"); } }
        public static string PG_ALLOW_NON_SYSTEM_PRODUCT { get { return Settings.Get("PG_ALLOW_NON_SYSTEM_PRODUCT"); } }
        public static string PG_EXCHANGES_ALLOWED { get { return Settings.Get("PG_EXCHANGES_ALLOWED"); } }
        public static string PG_FUNDTRANSFER_PRODUCT_DEFAULT_SEQUENCE_CONFIGURATION { get { return Settings.Get("PG_FUNDTRANSFER_PRODUCT_DEFAULT_SEQUENCE_CONFIGURATION"); } }
        public static string PG_MSG_CODE { get { return Settings.Get("PG_MSG_CODE"); } }
        public static string PG_TransactionCharge_Display { get { return Settings.Get("PG_TransactionCharge_Display"); } }
        public static string PG_HOLD_EXPIRY_DAYS { get { return Settings.Get("PG_HOLD_EXPIRY_DAYS"); } }
        public static string ATOM_MINIMUM_AMOUNT { get { return Settings.Get("ATOM_MINIMUM_AMOUNT"); } }
        public static string PG_TransactionCharge { get { return Settings.Get("PG_TransactionCharge"); } }
        public static string PG_TransactionCharge_Included { get { return Settings.Get("PG_TransactionCharge_Included"); } }
        public static string PG_BOB_DISPLAY_RELEASABLE_AMOUNT { get { return Settings.Get("PG_BOB_DISPLAY_RELEASABLE_AMOUNT"); } }
        public static string PG_SIB_CHECKBALANCE { get { return Settings.Get("PG_SIB_CHECKBALANCE"); } }
        public static string PG_CHECK_BALANCE_LINK_TEXT { get { return Settings.Get("PG_CHECK_BALANCE_LINK_TEXT"); } }
        public static string PG_LEDGER_BALANCE_TEXT { get { return Settings.Get("PG_LEDGER_BALANCE_TEXT"); } }
        public static string PG_AVAILABLE_BALANCE_TEXT { get { return Settings.Get("PG_AVAILABLE_BALANCE_TEXT"); } }
        public static string PG_RELEASABLE_AMOUNT_TEXT { get { return Settings.Get("PG_RELEASABLE_AMOUNT_TEXT"); } }
        public static string PG_BLOCKED_AMOUNT_TEXT { get { return Settings.Get("PG_BLOCKED_AMOUNT_TEXT"); } }
        public static string SIB_BLKREASON_CODE { get { return Settings.Get("SIB_BLKREASON_CODE"); } }
        public static string SIB_SERVER_NAME { get { return Settings.Get("SIB_SERVER_NAME"); } }
        public static string PG_ING_OTAC_EXPIRY_TIME { get { return Settings.Get("PG_ING_OTAC_EXPIRY_TIME"); } }
        public static string OTAC_FAILUREATTEMPTS { get { return Settings.Get("OTAC_FAILUREATTEMPTS"); } }
        public static string PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN { get { return Settings.Get("PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN"); } }
        public static int PG_BOB_REQUEST_DBPOLL_COUNT { get { return Settings.GetInt("PG_BOB_REQUEST_DBPOLL_COUNT"); } }
        public static int PG_BOB_REQUEST_SLEEP_INTERVAL { get { return Settings.GetInt("PG_BOB_REQUEST_SLEEP_INTERVAL"); } }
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
        /// <summary>A line "time,page,function,message" in the web application's Logs/ErrorLog/GenericBLLog&lt;date&gt;.csv.</summary>
        public static void WriteLog(string strPageName, string strFunctionName, string strMessage)
        {
            Append("GenericBLLog", strPageName + "," + strFunctionName + "," + (strMessage ?? string.Empty).Replace(',', '#'));
        }

        /// <summary>Appends the time and the line to the day's file of that name in Logs/ErrorLog; a failed write is ignored.</summary>
        internal static void Append(string strFileName, string strLine)
        {
            try
            {
                string strFolder = HostingEnvironment.MapPath("~/Logs/ErrorLog");
                System.IO.Directory.CreateDirectory(strFolder);
                System.IO.File.AppendAllText(System.IO.Path.Combine(strFolder, strFileName + DateTime.Now.ToString("yyyyMMdd") + ".csv"),
                    DateTime.Now + "," + strLine + Environment.NewLine);
            }
            catch (Exception)
            {
            }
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
                    DPHoldStatus = Convert.ToString(dr["sDPAutoHold"]) == "ON",
                    ManagerVersion = Convert.ToString(dr["sManagerVersion"])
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

        /// <summary>The chart feed's intraday and historic databases (the ODIN feed database).</summary>
        public string ChartIntraConString { get { return GenericConfigManager.ODINFEED_CONN_STRING; } }
        public string ChartHistConString { get { return GenericConfigManager.ODINFEED_CONN_STRING; } }
        /// <summary>The manager version of the template's trading manager.</summary>
        public string ManagerVersion { get; set; }
    }

    public static class GenericMethods
    {
        /// <summary>"a,b" as "'a','b'", for an IN (...) filter.</summary>
        public static string FormatStringinInQueryFormat(string strValues)
        {
            return string.Join(",", Array.ConvertAll(strValues.Split(','), x => "'" + x.Trim().Replace("'", "''") + "'"));
        }

        /// <summary>A batch id for the requests of one call: the user id and the time to the millisecond.</summary>
        public static string GenerateBatchId(string strUserId)
        {
            return strUserId + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>The disclaimers of an id (sDisclaimerId, sContent, sLanguage), from the disclaimers table.</summary>
        public static DataTable GetDisclaimerDetails(string strDisclaimerId)
        {
            return FT.TradingBL.Db.FirstTable(DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_GetDisclaimerDetails", strDisclaimerId));
        }

        /// <summary>The name of a payment-gateway product (tbl_PGProducts); the code itself when there is none.</summary>
        public static string GetProductName(string strProductCode, string strReserved)
        {
            object objName = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteScalar("stp_PGGetProductName", strProductCode);
            return objName == null ? strProductCode : Convert.ToString(objName);
        }

        /// <summary>The template of an id, from the templates table; null when there is none.</summary>
        public static SITemplate GetSITemplateObject(string strTemplateId)
        {
            object objTemplate;
            return SITemplate.GetTemplate().TryGetValue(strTemplateId ?? string.Empty, out objTemplate) ? (SITemplate)objTemplate : null;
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
        public object ResponseObject { get; set; }
    }
}

namespace FT.GenericBL.Template
{
    /// <summary>Column-template kinds; 4 is the one DataFetcher.NetPositionAndStockView.cs opens for net positions.</summary>
    public enum TemplateType
    {
        OPEN_POSITIONS = 4
    }
}

namespace FT.GenericBL
{
    /// <summary>Mutual-fund settings.</summary>
    public static class MFConfigManager
    {
        public static bool IS_ONLY_RTA_DIRECT_TRANSFER_MODE { get { return Settings.GetBool("IS_ONLY_RTA_DIRECT_TRANSFER_MODE"); } }
    }

    /// <summary>The library's log: lines in the web application's Logs/ErrorLog/GenericBLLog&lt;date&gt;.csv.</summary>
    public static class ErrorLogInfo
    {
        internal static void Write(string strLog, string strLine)
        {
            try
            {
                string strFolder = HostingEnvironment.MapPath("~/Logs/ErrorLog");
                System.IO.Directory.CreateDirectory(strFolder);
                System.IO.File.AppendAllText(System.IO.Path.Combine(strFolder, strLog + "Log" + DateTime.Now.ToString("yyyyMMdd") + ".csv"),
                    DateTime.Now + "," + strLine + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        public static void WriteInfoLog(string strMessage)
        {
            Write("GenericBL", strMessage);
        }

        public static void WriteWCFErrorLog(string strPageName, string strFunctionName, Exception ex)
        {
            Write("GenericBL", strPageName + "," + strFunctionName + "," + ex.ToString().Replace(',', '#'));
        }
    }
}
