/*
 * Serves the web layer with DP mapping checks, licence-based menu filtering, second-level
 * authentication calls, captcha text and localized HTML fragments. The DP check and the two menu
 * filters read configuration values and stored-procedure results. They then narrow DataTables
 * through DataView row filters, built as chained "nMenuId not in(...) and " clauses whose trailing
 * "and " is cut before use. The authentication methods split a '|'-separated request of key=value
 * pairs, keyed by enKeyColums numbers, call a SecondLevelAuth service proxy pointed at
 * strSecondLevelAuthURL, and wrap its answer in a WebGenericResponse. Captcha text comes from a
 * cryptographic random generator and is later checked against a decrypted copy plus a
 * stored-procedure use check. LoadHTML fetches one page node, from cache or from the configured
 * client URL, and replaces its marked text with entries from the cached culture dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Configuration;
using FT.GenericBL;
using System.Xml.Linq;
using FT.TradingBL;
using FT.UserBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using NetNetSL;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Returns true only when at least one mapping row survives the filtering below and at
        /// least one active, allowed bank is left to load. Any exception is logged and the method
        /// returns false, because isMapped is set only at the end.
        /// </summary>
        public static bool checkUserHasDPMapping(string sUserId, string sGroupId, string sSITemplateId)
        {
            // All four tables start empty, so later Clone and Rows calls still work when a
            // procedure returns no tables.
            DataTable dtGetMapping = new DataTable();
            DataTable dtActiveDPBanks = new DataTable();
            DataTable dtDisplayDPBanks = new DataTable();
            DataTable dtConvertedTable = new DataTable();
            bool isMapped = false;
            try
            {


                // The SI template supplies the OM connection string used to read this user's DP
                // mappings.
                FT.GenericBL.SITemplate objSiTemplate = GenericMethods.GetSITemplateObject(sSITemplateId);

                // Mapping rows for the user and group, read for the sDPId,
                // nBeneficiaryAccountNumber and sDPBankId columns below.
                DataSet dsGetMapping = DatabaseFactory.CreateDatabase(objSiTemplate.OMConString, true).ExecuteDataSet("stp_GetODINDPGatewayDetails", "", sUserId, sGroupId);
                if (!(dsGetMapping == null || dsGetMapping.Tables.Count == 0))
                {
                    dtGetMapping = dsGetMapping.Tables[0];
                }

                // Same schema as the mapping table but no rows; on the display path it receives
                // only those mappings whose DP appears in the DP list.
                DataTable dtNewTable = dtGetMapping.Clone();
                // active DP & Banks
                DataSet dsActiveDPBankDetails = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true).ExecuteDataSet("stp_GetActiveDPDetails");
                if (!(dsActiveDPBankDetails == null || dsActiveDPBankDetails.Tables.Count == 0))
                {
                    dtActiveDPBanks = dsActiveDPBankDetails.Tables[0];
                }

                if (dtActiveDPBanks != null)
                {
                    // With a non-blank DP_ALLOWEDBANKS, only active banks whose sDPBankId is in
                    // that list remain. With a blank setting every active bank is removed, so the
                    // final check fails and the method returns false.
                    if (ConfigManager.DP_ALLOWEDBANKS.Trim().Length > 0)
                    {
                        DataView dv = dtActiveDPBanks.DefaultView;
                        // FormatStringinInQueryFormat turns the configured list into the body of
                        // the IN clause, and ToTable copies only the matching rows.
                        dv.RowFilter = "sDPBankId in (" + FT.GenericBL.GenericMethods.FormatStringinInQueryFormat(ConfigManager.DP_ALLOWEDBANKS) + ")"; // show only the allowed keys
                        dtActiveDPBanks = dv.ToTable();
                    }
                    else
                    {
                        dtActiveDPBanks.Rows.Clear();
                    }


                }


                // Banks that will count as loadable, with the active-bank schema but no rows yet.
                DataTable dtBanksToLoad = dtActiveDPBanks.Clone();
                // With DISPLAY_MAPPED_DP_BANK set to "ON", mappings are re-keyed to the bank named
                // in the DP list, and only banks with at least one such mapping are kept.
                if (GenericConfigManager.DISPLAY_MAPPED_DP_BANK == "ON")
                {
                                       // nPTNType becomes 1 only when XPLAZA_ACTIVE_STATUS is
                                       // "ON", and is passed on to stp_WAGetDPList.
                                       int nPTNType = 0;
                    if (ConfigManager.XPLAZA_ACTIVE_STATUS == "ON")
                        nPTNType = 1;
                    dtDisplayDPBanks = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAGetDPList", "", "", "", (int)enUserType.Employee, "", "", nPTNType, "", "-1").Tables[0];

                    foreach (DataRow dr in dtGetMapping.Rows)
                    {
                        // The match compares the list's "DP Id" with the mapping's sDPId after
                        // upper-casing and trimming. The first match's "DP Bank Id" is written
                        // into the mapping row, which changes dtGetMapping as well, and then the
                        // row is copied. Mappings with no match are dropped.
                        string mappedBank = dtDisplayDPBanks.AsEnumerable().Where(dp => dp.Field<string>("DP Id") == Convert.ToString(dr["sDPId"]).ToUpper().Trim())
                                   .Select(dp => dp.Field<string>("DP Bank Id"))
                                   .FirstOrDefault();
                        if (mappedBank != null)
                        {
                            dr["sDPBankId"] = mappedBank;
                            dtNewTable.ImportRow(dr);
                        }
                    }
                    //checking condition for active banks that are already having DP mapped
                    foreach (DataRow drBank in dtActiveDPBanks.Rows)
                    {
                        // An active bank is kept when any imported mapping carries the same
                        // sDPBankId. Only the bank side is upper-cased and trimmed before the
                        // comparison.
                        var bank = dtNewTable.AsEnumerable().Where(dp => dp.Field<string>("sDPBankId") == Convert.ToString(drBank["sDPBankId"]).ToUpper().Trim())
                               .Select(dp => dp.Field<string>("sDPBankId"))
                               .FirstOrDefault();
                        if (bank != null)
                            dtBanksToLoad.ImportRow(drBank);
                    }
                }
                else
                {
                    // Otherwise every mapping and every allowed active bank is used as it is.
                    dtNewTable = dtGetMapping;
                    dtBanksToLoad = dtActiveDPBanks;
                }

                // Builds one converted row per mapping. BeneficiaryId joins the DP id and account
                // number with '#', so DP "D1" with account "55" gives "D1#55"; ClientBeneficiaryId
                // holds the account alone.
                if (dtNewTable != null && dtNewTable.Rows.Count > 0)
                {
                    DataRow newRow = null;
                    DataColumn dcBeneficiaryId = new DataColumn("BeneficiaryId", typeof(String));
                    DataColumn dcClientBeneficiaryId = new DataColumn("ClientBeneficiaryId", typeof(String));
                    DataColumn dcDPBankId = new DataColumn("sDPBankId", typeof(String));
                    dtConvertedTable.Columns.Add(dcBeneficiaryId);
                    dtConvertedTable.Columns.Add(dcClientBeneficiaryId);
                    dtConvertedTable.Columns.Add(dcDPBankId);
                    foreach (DataRow dp in dtNewTable.Rows)
                    {
                        newRow = dtConvertedTable.NewRow();
                        newRow[0] = Convert.ToString(dp["sDPId"]) + "#" + Convert.ToString(dp["nBeneficiaryAccountNumber"]);
                        newRow[1] = dp["nBeneficiaryAccountNumber"];
                        newRow[2] = dp["sDPBankId"].ToString();
                        dtConvertedTable.Rows.Add(newRow);
                    }
                }
                // Both a loadable bank and a converted mapping are required; either table being
                // empty gives false.
                if (dtBanksToLoad.Rows.Count > 0 && dtConvertedTable.Rows.Count > 0)
                {
                    isMapped = true;
                }
                else
                {
                    isMapped = false;
                }
            }

            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("Datafetcher.cs", "checkUserHasDPMapping", ex);

            }

            return isMapped;
        }

        /// <summary>
        /// Hides licence- or configuration-disabled menus by building one row filter and replacing
        /// the caller's table through ref with the filtered copy. It expects the "AppConfig" cache
        /// entry to be present and to hold every key read here; otherwise the indexer throws.
        /// </summary>
        private static void ApplyLicensingOnMenus(ref DataTable dtMenus, string strDeviceType)
        {
            Dictionary<string, string> dictAppConfig = HttpRuntime.Cache["AppConfig"] as Dictionary<string, string>;

            DataView dv = dtMenus.DefaultView;
            string strRowFilter = string.Empty;
            //Orderentry
            if (dictAppConfig["BULK_ORDERENTRY_STATUS"] == "OFF")
                strRowFilter = "nMenuId not in(241) and ";

            //Mailbox
            if (dictAppConfig["MAILBOX_STATUS"] == "OFF") // if license key is off
                strRowFilter += "nMenuId not in(239) and ";
            //Licensing-Back Office
            if (dictAppConfig["LICENSING_BACKOFFICE_STATUS"] == "OFF") // if license key is off
                strRowFilter += "nMenuId not in(246) and nMenuId not in(247) and ";

            //MFI
            if (GenericConfigManager.MF_ACTIVE_STATUS == false)
                strRowFilter += "nMenuId not in(243) and ";

            //IPO
            if (GenericConfigManager.IPO_ACTIVE_STATUS == false)
                strRowFilter += "nMenuId not in(242) and ";

            //PG
            if (GenericConfigManager.PG_ACTIVE_STATUS == false)
            {
                strRowFilter += "nMenuId not in(244) and ";
                strRowFilter += "nMenuId not in(21) and ";
            }

            //DP
            if (GenericConfigManager.DPGATEWAY_ACTIVE_STATUS == false)
            {
                strRowFilter += "nMenuId not in(245) and ";
                strRowFilter += "nMenuId not in(22) and ";
            }

            //Market Analytics
            if (GenericConfigManager.MARKETANALYTICS_ACTIVE_STATUS == false)
                strRowFilter += "nMenuId not in(382) and ";
            if (!(ConfigManager.MAIN_PAGE_TITLE_HTML5.Contains("12.0.5.0")))
            {
                strRowFilter += "nMenuId not in(406,407,408,409) and ";
            }
            if (GenericConfigManager.IS_THIRD_PARTY_SSOKEY == true)
            {
                strRowFilter += "nMenuId not in(225) and ";
            }
            // The EQSIP menus are hidden when both EQSIP switches are "OFF" or the title string is
            // absent. Otherwise they are hidden only when the first two transaction-type rows both
            // have nDefault "0"; with fewer than two rows they stay visible.
            if ((ConfigManager.EQSIP_EQUITY_INVESTMENT == "OFF" && ConfigManager.EQSIP_EQUITY_WITHDRAWAL == "OFF") || !(ConfigManager.MAIN_PAGE_TITLE_HTML5.Contains("12.0.5.0")))
            {
                strRowFilter += "nMenuId not in(14,401,402) and ";
            }
            else
            {
                // May return null after logging a failure, which the null check below treats as
                // "keep the menus".
                DataSet dsTransactionTypes = GetTransactionTypeDetails();
                if (dsTransactionTypes != null && dsTransactionTypes.Tables.Count > 0 && dsTransactionTypes.Tables[0].Rows.Count > 0
                    && Convert.ToString(dsTransactionTypes.Tables[0].Rows[0]["nDefault"]) == "0" && dsTransactionTypes.Tables[0].Rows.Count > 1
                    && Convert.ToString(dsTransactionTypes.Tables[0].Rows[1]["nDefault"]) == "0")
                {
                    strRowFilter += "nMenuId not in(14,401,402) and ";
                }
            }

            // Slots 4 to 20 map to the dynamic back-office menu ids; nEndKey takes the last key
            // added, which is 20.
            Dictionary<int, int> dicBoMenuList = new Dictionary<int, int>();
            dicBoMenuList = GetAllBackOfficeMenuId();
            int nStartKey = 4;
             int nEndKey = dicBoMenuList.Keys.Last();
            // A non-zero NO_OF_DYNAMIC_SSOLINKS moves the start slot. For example, 7 hides slots 7
            // to 20, which is 14 menus, while 0 keeps the start at 4 and hides slots 4 to 20.
            // Values 1 to 3 look up slots the dictionary lacks, and the lookup throws.
            if (Convert.ToInt32(ConfigManager.NO_OF_DYNAMIC_SSOLINKS) != 0)
            {
                nStartKey = Convert.ToInt32(ConfigManager.NO_OF_DYNAMIC_SSOLINKS);
            }

            List<int> lstMenuIds = new List<int>();
            // When the start equals the end slot, no slot is hidden, so slot 20 stays visible. A
            // start above 20 also adds nothing, because the loop does not run.
            if (nStartKey != nEndKey)
            {
                    for (int i = nStartKey; i <= nEndKey; i++)
                    {
                        lstMenuIds.Add(dicBoMenuList[i]);
                    }
            }

            if (lstMenuIds.Count > 0)
            {
                strRowFilter += "nMenuId not in(" + String.Join(",", lstMenuIds) + ") and ";
            }

            // Removes the last four characters, "and ", so the filter parses. An empty filter
            // leaves every row visible.
            if (strRowFilter.EndsWith("and "))
                strRowFilter = strRowFilter.Substring(0, strRowFilter.Length - 4);

            dv.RowFilter = strRowFilter;


            // The caller's reference now points to a new table that holds only the visible rows.
            dtMenus = dv.ToTable();
        }
        /// <summary>
        /// Runs stp_WAEQSIPGetTransactionType; a failure is logged and null is returned, so callers
        /// must check for null.
        /// </summary>
        private static DataSet GetTransactionTypeDetails()
        {
            DataSet ds = null;
            try
            {
                ds = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAEQSIPGetTransactionType");
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("DataFetcher.cs", "GetTransactionTypeDeatils", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return ds;
        }
        /// <summary>
        /// Keys are the contiguous slot numbers 4 to 20, added in order. ApplyLicensingOnMenus
        /// depends on that order for Keys.Last and on every key in its range being present.
        /// </summary>
        public static Dictionary<int, int> GetAllBackOfficeMenuId()
        {
            Dictionary<int, int> dicBoMenuList = new Dictionary<int, int>();
            try
            {
                dicBoMenuList.Add(4, (int)enMenu.BackOfficeDynamicMenu4);
                dicBoMenuList.Add(5, (int)enMenu.BackOfficeDynamicMenu5);
                dicBoMenuList.Add(6, (int)enMenu.BackOfficeDynamicMenu6);
                dicBoMenuList.Add(7, (int)enMenu.BackOfficeDynamicMenu7);
                dicBoMenuList.Add(8, (int)enMenu.BackOfficeDynamicMenu8);
                dicBoMenuList.Add(9, (int)enMenu.BackOfficeDynamicMenu9);
                dicBoMenuList.Add(10, (int)enMenu.BackOfficeDynamicMenu10);
                dicBoMenuList.Add(11, (int)enMenu.BackOfficeDynamicMenu11);
                dicBoMenuList.Add(12, (int)enMenu.BackOfficeDynamicMenu12);
                dicBoMenuList.Add(13, (int)enMenu.BackOfficeDynamicMenu13);
                dicBoMenuList.Add(14, (int)enMenu.BackOfficeDynamicMenu14);
                dicBoMenuList.Add(15, (int)enMenu.BackOfficeDynamicMenu15);
                dicBoMenuList.Add(16, (int)enMenu.BackOfficeDynamicMenu16);
                dicBoMenuList.Add(17, (int)enMenu.BackOfficeDynamicMenu17);
                dicBoMenuList.Add(18, (int)enMenu.BackOfficeDynamicMenu18);
                dicBoMenuList.Add(19, (int)enMenu.BackOfficeDynamicMenu19);
                dicBoMenuList.Add(20, (int)enMenu.BackOfficeDynamicMenu20);
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("DataFetcher.cs", "GetAllBackOfficeMenuId", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
            return dicBoMenuList;
        }
        /// <summary>
        /// Keeps menu 294 only when second-level authentication is ON, the user's first vendor row
        /// has nVendorId "3", and the first PTN row has nPTNTypeId "1"; in every other case it is
        /// filtered out. An exception is logged and leaves the caller's table reference unchanged.
        /// </summary>
        public static void GetVendorandPTNType(ref DataTable dtMenus, string strUserId, string strGroupID, string strWebAdminConn)
        {
            DataSet dsVendorDetails = new DataSet();
            DataSet dsPTNDetails = new DataSet();
            DataView dv = dtMenus.DefaultView;
            string strRowFilter = string.Empty;

            string strVendorId = "";
            string strPTNId = "";
            try
            {
                if (ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS == SecondLevelAuthenticationStatus.ON.ToString())
                {
                    Database db = DatabaseFactory.CreateDatabase(strWebAdminConn, true);
                    // The user and group ids are trimmed before lookup; only the first returned
                    // row is read.
                    dsVendorDetails = db.ExecuteDataSet("stp_WAGetSecondLevelAuthDetails", strUserId.Trim(), strGroupID.Trim());

                    if (dsVendorDetails.Tables.Count > 0 && dsVendorDetails.Tables[0].Rows.Count > 0)
                    {
                        strVendorId = Convert.ToString(dsVendorDetails.Tables[0].Rows[0]["nVendorId"]);
                    }

                    // stp_GetUserPTNType is called with no parameters, and only its first row's
                    // nPTNTypeId is used.
                    dsPTNDetails = db.ExecuteDataSet("stp_GetUserPTNType");
                    if (dsPTNDetails != null && dsPTNDetails.Tables.Count > 0 && dsPTNDetails.Tables[0].Rows.Count > 0)
                    {
                        strPTNId = Convert.ToString(dsPTNDetails.Tables[0].Rows[0]["nPTNTypeId"]);
                    }
                    // A vendor other than "3" hides the menu straight away; vendor "3" still needs
                    // PTN type "1".
                    if (strVendorId != "3")
                    {
                        strRowFilter += "nMenuId not in(294) and ";
                    }
                    else if (strPTNId != "1")
                    {
                        strRowFilter += "nMenuId not in(294) and ";
                    }
                }
                else
                {
                    strRowFilter += "nMenuId not in(294) and ";
                }

                // Cuts the trailing "and " exactly as in ApplyLicensingOnMenus.
                if (strRowFilter.EndsWith("and "))
                    strRowFilter = strRowFilter.Substring(0, strRowFilter.Length - 4);
                dv.RowFilter = strRowFilter;

                dtMenus = dv.ToTable();
            }
            catch (Exception Ex)
            {
                ErrorLog.WriteLog("DataFetcher.cs", "GetVendorandPTNType", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, Ex);
            }
        }

        /// <summary>
        /// Decrypts the request, then splits it into pairs on '|' and each pair on '='. Only the
        /// text before a second '=' is kept as the value. A pair without '=' or a repeated key
        /// throws, and nothing here catches it.
        /// </summary>
        public static void LogError(string strRequest)
        {
            string strDecryptRequest = DecryptData(strRequest);

            Dictionary<string, string> dictRequest = strDecryptRequest.Split(new char[] { '|' })
                                   .Select(x => x.Split(new char[] { '=' }))
                                   .ToDictionary(x => x[0], y => y[1]);

            string strMsg = GenericMethods.FindDictionaryVal(dictRequest, "MESSAGE");
            string strFunctionName = GenericMethods.FindDictionaryVal(dictRequest, "FUNCTIONNAME");
            // FILENAME is looked up in the whole decrypted string through CommonMethods.FindValue,
            // while the other fields come from the parsed dictionary.
            string strFileName = CommonMethods.FindValue(strDecryptRequest, "FILENAME");
            string strInfoFlag = GenericMethods.FindDictionaryVal(dictRequest, "INFOFLAG");

            // A missing or empty INFOFLAG defaults to "E" before the message is logged.
            if (string.IsNullOrEmpty(strInfoFlag))
            {
                strInfoFlag = "E";
            }

            ErrorLogInfo.LogError(strMsg, strFunctionName, strFileName, strInfoFlag);
        }

        /// <summary>
        /// Sends the requested status for the user to the auth service and returns the service's
        /// result together with the user's 2FA vendor id. Each call creates a new service proxy
        /// pointed at strSecondLevelAuthURL.
        /// </summary>
        public static WebGenericResponse SetSecondLevelAuthenticationStatus(string strRequest)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            SecondLevelAuth.Service oSLSrvc = new SecondLevelAuth.Service();
            oSLSrvc.Url = strSecondLevelAuthURL;
            try
            {
                string strReturn = string.Empty;
                string strVendorId = string.Empty;
                // Keys are the numeric strings of enKeyColums values, so SzUserId is looked up by
                // its integer value in text form.
                Dictionary<string, string> dRequest = strRequest.Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' })).ToDictionary(x => x[0], y => y[1]);
                if (dRequest.Count > 0)
                {
                    string strUserId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzUserId).ToString());
                    string strGroupId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzGroupID).ToString());
                    // A missing or non-numeric status makes Convert.ToInt32 throw, which is caught
                    // below and returns a false status.
                    int nStatus = Convert.ToInt32(GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.nStatus).ToString()));
                    strReturn = oSLSrvc.CheckTokenAndAuthStatus(strUserId, strGroupId, nStatus);
                    strVendorId = User.Get2FAVendorId(strUserId, strGroupId);
                }

                // The vendor id goes back unencrypted in ResponseObject, while the service result
                // is encrypted below.
                oWebResp.ResponseObject = strVendorId;
                // Prefixes the service result with a "MMddyyyy HHmmss" timestamp and '|' and
                // encrypts the whole string through Encryption2FA with the argument 512.
                oWebResp.ResponseString = FT.TradingBL.CommonMethods.Encryption2FA(DateTime.Now.ToString("MMddyyyy HHmmss") + "|" + strReturn, 512);
                oWebResp.ResponseStatus = true;
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseStatus = false;
                oWebResp.ResponseString = string.Empty;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SetSecondLevelAuthenticationStatus", Ex);
            }
            return oWebResp;
        }

        /// <summary>
        /// Checks the user's credentials with the auth service, adding SSO application and instance
        /// ids when SSO applies, and returns a timestamped, encrypted result string.
        /// </summary>
        public static WebGenericResponse AuthenticateUser(string strRequest)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            SecondLevelAuth.Service oSLSrvc = new SecondLevelAuth.Service();
            oSLSrvc.Url = strSecondLevelAuthURL;
            try
            {
                Dictionary<string, string> dRequest = strRequest.Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' })).ToDictionary(x => x[0], y => y[1]);

                string strUserId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzUserId).ToString());
                string strGroupId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzGroupID).ToString());
                string strPassword = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzPassword).ToString());
                bool blIsHashRequired = Convert.ToBoolean(GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.IsHashRequired).ToString()));
                // Both flags must parse as booleans; text other than "True" or "False" throws and
                // ends in the catch block.
                bool blIsPanRequired = Convert.ToBoolean(GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.sIsPanAuth).ToString()));

                bool blIsSSO = false;

                string strAppId = string.Empty;
                string strInstanceId = string.Empty;

                // The app and instance ids stay empty unless SSO is enabled globally and for this
                // user. UserInfo is built only when ssoUser reports IsLoginThroughOdin; otherwise
                // GetInstanceId receives null.
                if (GenericConfigManager.IS_SSO_ENABLED)
                {
                    SSOUser ssoUser = new SSOUser(strUserId, strGroupId, null);
                    blIsSSO = ssoUser.SSOEnabled;
                    if (blIsSSO)
                    {
                        UserInfo userInfo = null;
                        strAppId = ssoUser.APPId;
                        if (ssoUser.IsLoginThroughOdin)
                        {
                            userInfo = new UserInfo(strUserId, strGroupId, GenericConfigManager.SINGLEINTERFACE_ACTIVE_STATUS, null);

                        }
                        strInstanceId = ssoUser.GetInstanceId(strUserId, strGroupId, userInfo);
                    }

                }
                // The password arrives with "::" standing for '/' and "**" for '='. A raw '='
                // would break the key=value split above, so the real characters are restored
                // before Decryption.
                strPassword = strPassword.Replace("::", "/");
                strPassword = strPassword.Replace("**", "=");
                strPassword = FT.TradingBL.CommonMethods.Decryption(strPassword, 512);

                // The result is a "yyyy-MM-dd HH:mm:ss" timestamp, '|' and the service answer, and
                // the three steps must run in this order so the timestamp is encrypted with the
                // answer.
                oWebResp.ResponseString = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "|";
                oWebResp.ResponseString += oSLSrvc.AuthenticateWithSSOParams(strUserId, strGroupId, strPassword, blIsHashRequired, blIsSSO, strAppId, strInstanceId);
                oWebResp.ResponseString = FT.TradingBL.CommonMethods.Encryption2FA(oWebResp.ResponseString, 512);

            }
            catch (Exception Ex)
            {
                oWebResp.ResponseStatus = false;
                oWebResp.ResponseString = string.Empty;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "AuthenticateUser", Ex);
            }
            return oWebResp;
        }
        /// <summary>
        /// Asks the service for the token and auth status, always passing status 1, and returns the
        /// answer unencrypted.
        /// </summary>
        public static WebGenericResponse GetAuthenticationStatus(string strRequest)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            SecondLevelAuth.Service oSLSrvc = new SecondLevelAuth.Service();
            oSLSrvc.Url = strSecondLevelAuthURL;
            try
            {
                Dictionary<string, string> dRequest = strRequest.Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' })).ToDictionary(x => x[0], y => y[1]);

                string strUserId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzUserId).ToString());
                string strGroupId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzGroupID).ToString());

                oWebResp.ResponseString = oSLSrvc.CheckTokenAndAuthStatus(strUserId, strGroupId, 1);
                oWebResp.ResponseStatus = true;
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseStatus = false;
                oWebResp.ResponseString = string.Empty;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAuthenticationStatus", Ex);
            }
            return oWebResp;
        }

        /// <summary>
        /// Passes the user, group, password and OTP to the service's Synchronize call and returns
        /// its answer as is. ResponseStatus is set before the call, but the catch block resets it
        /// to false on failure.
        /// </summary>
        public static WebGenericResponse SynchronizeToken(string strRequest)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            SecondLevelAuth.Service oSLSrvc = new SecondLevelAuth.Service();
            oSLSrvc.Url = strSecondLevelAuthURL;
            try
            {
                Dictionary<string, string> dRequest = strRequest.Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' })).ToDictionary(x => x[0], y => y[1]);

                string strUserId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzUserId).ToString());
                string strGroupId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzGroupID).ToString());
                string strPassword = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzPassword).ToString());
                string strOtp = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.Otp).ToString());

                oWebResp.ResponseStatus = true;
                oWebResp.ResponseString = oSLSrvc.Synchronize(strUserId, strGroupId, strPassword, strOtp);
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseStatus = false;
                oWebResp.ResponseString = string.Empty;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SynchronizeToken", Ex);
            }
            return oWebResp;
        }

        /// <summary>
        /// Requests a cipher for the given purpose; a non-numeric nPurpose throws in
        /// Convert.ToInt32 and is reported as a false status.
        /// </summary>
        public static WebGenericResponse GenerateCipher(string strRequest)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            SecondLevelAuth.Service oSLSrvc = new SecondLevelAuth.Service();
            oSLSrvc.Url = strSecondLevelAuthURL;
            try
            {
                Dictionary<string, string> dRequest = strRequest.Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' })).ToDictionary(x => x[0], y => y[1]);

                string strUserId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzUserId).ToString());
                string strGroupId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzGroupID).ToString());
                int nPurpose = Convert.ToInt32(GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.nPurpose).ToString()));
                oWebResp.ResponseString = oSLSrvc.GenerateValidCipher(strUserId, strGroupId, nPurpose);
                oWebResp.ResponseStatus = true;
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseString = string.Empty;
                oWebResp.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GenerateCipher", Ex);
            }
            return oWebResp;
        }

        /// <summary>
        /// Regenerates the user's cipher. The password is read under the literal key "5035" instead
        /// of through enKeyColums.
        /// </summary>
        public static WebGenericResponse GenerateNewCipher(string strRequest)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            SecondLevelAuth.Service oSLSrvc = new SecondLevelAuth.Service();
            oSLSrvc.Url = strSecondLevelAuthURL;
            try
            {
                Dictionary<string, string> dRequest = strRequest.Split(new char[] { '|' }).Select(x => x.Split(new char[] { '=' })).ToDictionary(x => x[0], y => y[1]);

                string strUserId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzUserId).ToString());
                string strGroupId = GenericMethods.FindDictionaryVal(dRequest, ((int)enKeyColums.SzGroupID).ToString());
                string strPassword = GenericMethods.FindDictionaryVal(dRequest, "5035");
                oWebResp.ResponseString = oSLSrvc.ReGenerateCipher(strUserId, strGroupId, strPassword);
                oWebResp.ResponseStatus = true;
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseString = string.Empty;
                oWebResp.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GenerateNewCipher", Ex);
            }
            return oWebResp;
        }
        /// <summary>
        /// Reads the service's regeneration cooling period; it needs no request fields.
        /// </summary>
        public static WebGenericResponse GetCipherCoolingPeriod()
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            SecondLevelAuth.Service oSLSrvc = new SecondLevelAuth.Service();
            oSLSrvc.Url = strSecondLevelAuthURL;
            try
            {
                oWebResp.ResponseString = oSLSrvc.GetRegenerateCoolingPeriod();
                oWebResp.ResponseStatus = true;
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseString = string.Empty;
                oWebResp.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetCipherCoolingPeriod", Ex);
            }
            return oWebResp;

        }

        /// <summary>
        /// Builds a six-entry captcha from a comma-separated list of allowed characters. The index
        /// range is the number of characters without commas, so for "A,B,C" len is 3 and each pick
        /// is entry 0, 1 or 2.
        /// </summary>
        public static WebGenericResponse GetCaptcha(string strAllowedChars)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            RandomNumberGenerator random = RandomNumberGenerator.Create();
            try
            {
                string combination = "";
                int len = strAllowedChars.Replace(",", "").Length;
                string[] saAllowedCharacters;
                saAllowedCharacters = strAllowedChars.Split(',');

                for (int i = 0; i < 6; i++)
                {
                    // Each of the six positions is drawn separately, so repeats are possible, as
                    // in "AACBAB".
                    combination += saAllowedCharacters[GetSecureRandomIndex(random, len)].ToString();
                }
                oWebResp.ResponseString = combination;
                return oWebResp;
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetCaptcha", Ex);
            }
            return oWebResp;
        }

        /// <summary>
        /// Maps four random bytes, read as an unsigned 32-bit value, into 0 to nMax-1 by remainder.
        /// For example, a value of 10 with nMax 3 gives 1. nMax 0 returns 0 without drawing, and a
        /// negative nMax throws.
        /// </summary>
        private static int GetSecureRandomIndex(RandomNumberGenerator rng, int nMax)
        {
            if (nMax < 0)
                throw new ArgumentOutOfRangeException("nMax");
            if (nMax == 0)
                return 0;
            byte[] baRandom = new byte[4];
            rng.GetBytes(baRandom);
            return (int)(BitConverter.ToUInt32(baRandom, 0) % (uint)nMax);
        }

        /// <summary>
        /// Expects "encrypted captcha|entered text". '#' is turned back into '/' in both parts
        /// before the first part is decrypted. The captcha passes only when the decrypted text
        /// equals the entry exactly, case included, and stp_UseCaptcha returns 1 for the encrypted
        /// token.
        /// </summary>
        public static WebGenericResponse ValidateCaptcha(string strRequest)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            try
            {
                strRequest = strRequest.Replace('#', '/');
                string strCaptcha = FT.TradingBL.CommonMethods.Decrypting(strRequest.Split("|".ToCharArray())[0]);
                string strCaptchaEnt = strRequest.Split("|".ToCharArray())[1];

                // The && short-circuit means stp_UseCaptcha runs only after the text matches, so a
                // wrong entry never reaches the database.
                if (strCaptcha.Equals(strCaptchaEnt) && Convert.ToInt32(DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true)
                    .ExecuteScalar("stp_UseCaptcha", strRequest.Split("|".ToCharArray())[0])) == 1)
                {
                    oWebResp.ResponseStatus = true;
                }
                else
                {
                    oWebResp.ResponseStatus = false;
                    // The failure text comes from message code "11005". A request without '|'
                    // throws instead and leaves ResponseString empty.
                    oWebResp.ResponseString = MsgManager.GetMsgCodeValue("11005");
                }
                return oWebResp;
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetCaptcha", Ex);
            }
            return oWebResp;
        }

        /// <summary>
        /// Expects "url|node id|culture", with "::" in the url standing for '/'. These splits run
        /// before the try block, so a request with fewer than three parts throws to the caller
        /// instead of being logged.
        /// </summary>
        public static WebGenericResponse LoadHTML(string strRequest)
        {
            WebGenericResponse oWebResp = new WebGenericResponse();
            string strUrl = strRequest.Split("|".ToCharArray())[0].Replace("::", "/");
            string strNodeId = strRequest.Split("|".ToCharArray())[1];
            string Culture = strRequest.Split("|".ToCharArray())[2];
            try
            {
                HtmlAgilityPack.HtmlNode node;

                // The culture dictionary is loaded before the page, and its keys are matched
                // against each element's "cp" attribute.
                Dictionary<string, string> dicCustomPropertyDictionary = GetSLDictionaryFromCache(Culture);

                // With NetNetHTMLCache "ON", the node comes from the page cache; otherwise the
                // page is loaded live from an address checked by GetClientPageUrl.
                if (WebConfigurationManager.AppSettings["NetNetHTMLCache"] == "ON")
                {
                    node = GetHTMLPageFromCache(strUrl, strNodeId, Culture);
                }
                else
                {

                    var getHtmlDoc = new HtmlAgilityPack.HtmlWeb();
                    var document = getHtmlDoc.Load(GetClientPageUrl(strUrl));
                    node = document.GetElementbyId(strNodeId);
                }
                if (node != null)
                {
                    // Only descendants with these tag names are scanned. Each one whose "cp" value
                    // is a dictionary key gets localized text.
                    string[] strSControls = { "span", "button", "a", "div", "td", "caption", "p", "b", "label", "li", "th", "input", "h3", "h1", "menuitem" };

                    for (int i = 0; i < strSControls.Length; i++)
                    {
                        foreach (var child in node.Descendants(strSControls[i]))
                        {
                            if (child.Attributes.Contains("cp") && dicCustomPropertyDictionary.ContainsKey(child.Attributes["cp"].Value))
                            {
                                // Text and password inputs take the text as a placeholder, button
                                // inputs as their value, and other input types are left unchanged.
                                if (child.OriginalName == "input")
                                {
                                    if (child.Attributes["type"] != null)
                                    {
                                        if (child.Attributes["type"].Value == "text" || child.Attributes["type"].Value == "password")
                                        {
                                            child.SetAttributeValue("placeholder", dicCustomPropertyDictionary[child.Attributes["cp"].Value]);
                                        }
                                        else if (child.Attributes["type"].Value == "button")
                                        {
                                            child.SetAttributeValue("value", dicCustomPropertyDictionary[child.Attributes["cp"].Value]);
                                        }
                                    }
                                }
                                else if (child.OriginalName == "menuitem")
                                {
                                    // A menuitem changes only when it already has a label
                                    // attribute.
                                    if (child.Attributes["label"] != null)
                                    {
                                        child.Attributes["label"].Value = dicCustomPropertyDictionary[child.Attributes["cp"].Value];
                                    }
                                }
                                else
                                {
                                    // Every other listed tag has its whole inner HTML replaced by
                                    // the dictionary text, including any child elements.
                                    child.InnerHtml = dicCustomPropertyDictionary[child.Attributes["cp"].Value];
                                }

                            }
                        }
                    }
                    // Returns the node's own outer HTML with the replacements applied, not the
                    // whole page.
                    oWebResp.ResponseString = node.OuterHtml;
                }
                else
                {
                    // A missing node yields a message naming the configured client URL, with a
                    // false status.
                    oWebResp.ResponseString = "Kindly check the client URL- " + WebConfigurationManager.AppSettings["NetNetClientURL"];
                    oWebResp.ResponseStatus = false;
                }
                return oWebResp;
            }
            catch (Exception Ex)
            {
                oWebResp.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "LoadHTML", Ex);
            }
            return oWebResp;
        }

        /// <summary>
        /// Joins the configured client URL and the relative path by plain concatenation. The result
        /// is accepted only when scheme, host and port match the base and its path stays under the
        /// base's directory, up to the last '/'. For a base path of "/app/", the path "../x"
        /// resolves to "/x" and is rejected with ArgumentException.
        /// </summary>
        private static string GetClientPageUrl(string strPath)
        {
            string strBase = WebConfigurationManager.AppSettings["NetNetClientURL"];
            Uri uriBase = new Uri(strBase);
            Uri uriPage = new Uri(strBase + strPath);
            string strBasePath = uriBase.AbsolutePath.Substring(0, uriBase.AbsolutePath.LastIndexOf('/') + 1);
            if (Uri.Compare(uriBase, uriPage, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0
                || !uriPage.AbsolutePath.StartsWith(strBasePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Page is not located under the client URL.", "strPath");
            }
            return uriPage.AbsoluteUri;
        }

        /// <summary>
        /// Fills the "Dictionary" cache entry from the master table on first use, then returns the
        /// key-to-text pairs for one culture. It needs HttpContext.Current to be set.
        /// </summary>
        public static Dictionary<string, string> GetSLDictionaryFromCache(string strCulture)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (HttpContext.Current.Cache["Dictionary"] == null)//for performance issue
            {
                DataSet ds = AdminMaster.CreateMasterCache(enMasters.Dictionary);
                AddCacheObject("Dictionary", ds.Tables[0]);
            }

            DataView dv = new DataView((DataTable)HttpContext.Current.Cache["Dictionary"]);
            // Single quotes are doubled so the culture stays inside the filter's string literal; a
            // null culture matches rows whose sCulture is empty.
            dv.RowFilter = "sCulture = '" + (strCulture ?? string.Empty).Replace("'", "''") + "'";

            foreach (DataRow dr in dv.ToTable().Rows)
            {
                // When a key appears more than once for the culture, the first row's value is kept
                // and later ones are skipped.
                if (!dict.ContainsKey(dr["sKeyV"].ToString()))
                {
                    dict.Add(dr["sKeyV"].ToString(), dr["sValue"].ToString());
                }
            }
            return dict;
        }
    }

}
