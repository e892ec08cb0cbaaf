using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using System.Web.Security;
using System.Globalization;

using Microsoft.Practices.EnterpriseLibrary.Data;

using FT.GenericBL;
using FT.UtilityBL;
using FT.DataContracts.Trading;
using FT.Constant;
using FT.TradingBL;
using TradingBL = FT.TradingBL;
using System.Drawing.Printing;
using System.Data.SqlClient;
using FT.EbuzzBL;
using FT.BL;

using System.Runtime.Serialization.Json;
using NetNetSL;
using System.Xml;
using DataTable = System.Data.DataTable;
using System.Globalization;

using Newtonsoft.Json;
using System.Web.UI;
using System.Data.Common;
using System.Net.WebSockets;
using System.Xml.Linq;
using static FT.GenericBL.Enums;
using NetNetSL.eCommunique;
using NetNetSL.eCommunique.Strategy;
using eBuzzBL;
using System.Web.Services;
namespace WEBBL
{
    /// <summary>
    /// Every member is static and the only field is dbWebAdmin, so no per-request state lives on
    /// the class. Each handler builds its own locals, and the helpers take everything they need as
    /// parameters.
    /// </summary>
    public class EQSIPDataFetcher
    {
        # region EQSIP
        /// <summary>
        /// Created once, when the type is first used, and shared by every stored-procedure call in
        /// the class except IsValidScrip and GetNonBusinessDays, which open their own Database
        /// objects. Because it is a static field initializer, a failure here surfaces as a
        /// TypeInitializationException on the first call to any member.
        /// </summary>
        public static Database dbWebAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

        /// <summary>
        /// Returns its argument unchanged. GetScripSymbols still passes its request through it
        /// before splitting, so that parsing step depends only on what this method returns.
        /// </summary>
        private static string DecryptData(string strRequest)
        {
            return strRequest;
        }

        /// <summary>
        /// Returns the SIP settings DataSet, with two switches and one list from configuration
        /// applied: investment and withdrawal defaults can be forced to "0", and the frequency rows
        /// can be cleared or narrowed to an allowed list. The data is read only after the template
        /// is resolved and the session check for the requesting product has passed. Otherwise the
        /// response carries the SE1 message.
        /// </summary>
        public static WebGenericResponse GetSettingDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            DataSet dsData = new DataSet();
            int nStatus = 0;
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            bool bResult = false;
            string strOtherProdUserId = string.Empty;
            string strOtherProdGroupId = string.Empty;

            try
            {
                // Every field is looked up by the numeric value of its RequestParams member,
                // passed either as a string or as an int, and trimmed. Fields missing from the
                // request are handled by CommonMethods.FindValue, not here.
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                strTemplateId_Req = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.TEMPLATE_ID).Trim();
                string strSessionId = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.SESSION_ID).Trim();

                // Only the eDiet, eApps and OtherProducts products carry a separate user id for
                // the other product. The group id read alongside it goes into a local that this
                // method never uses.
                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    string strOtherProdGroupID = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                // NET requests must name their template. For the other products an empty template
                // id is filled from the database by the other-product user id, which is still
                // empty for ePlatform at this point.
                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                // This is a second chance for non-NET products: if the first id gave no template,
                // for example because ePlatform looked one up with an empty user id, the lookup is
                // repeated with the request's own USER_ID.
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                // The session check depends on the product. NET checks the token through
                // CheckAndUpdateWCFSession, which also fills nStatus. ePlatform, eDiet and eApps
                // need a template and then CheckDietUserSession. OtherProducts goes straight to
                // CheckDietUserSession even with no template. Any other product leaves bResult
                // false, so it falls through to the SE1 failure.
                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        bResult = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                }
                // Both the session result and ResponseStatus must be true. The null-template
                // branches above set ResponseStatus to false, so a missing template fails here
                // even when no session check ran.
                if (bResult == true && webResponse.ResponseStatus)
                {

                    // The code expects table 0 to have at least two rows, with row 0 tied to
                    // EQSIP_EQUITY_INVESTMENT and row 1 to EQSIP_EQUITY_WITHDRAWAL. It also
                    // expects table 1 to hold frequency rows with an nFrequencyId column. Fewer
                    // rows or tables throw, and the error goes to the catch below.
                    dsData = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPGetSettingDetails");
                    
                    if(FT.GenericBL.ConfigManager.EQSIP_EQUITY_INVESTMENT == "OFF")
                    {
                        dsData.Tables[0].Rows[0]["nDefault"] = "0";
                    }
                    if (FT.GenericBL.ConfigManager.EQSIP_EQUITY_WITHDRAWAL == "OFF")
                    {
                        dsData.Tables[0].Rows[1]["nDefault"] = "0";
                    }

                    // "OFF" empties the frequency table. Any other value is read as a
                    // comma-separated list of allowed nFrequencyId values. The list entries are
                    // compared as exact strings, so "1,3" keeps rows with id 1 or 3, but a space
                    // after a comma would stop that entry from matching.
                    if(FT.GenericBL.ConfigManager.EQSIP_FREQUENCY_LIST == "OFF")
                    {
                        dsData.Tables[1].Rows.Clear();
                    }
                    else
                    {
                        string[] strAllowedFrequency = FT.GenericBL.ConfigManager.EQSIP_FREQUENCY_LIST.Split(',');
                        for (int i = 0; i < dsData.Tables[1].Rows.Count; i++)
                        {
                            if (!strAllowedFrequency.Contains(Convert.ToString(dsData.Tables[1].Rows[i]["nFrequencyId"])))
                            {
                                // Delete only marks a row that has not been changed as Deleted;
                                // the row stays in the Rows collection. The index i therefore
                                // keeps pointing at the next unseen row, and each row is read
                                // before it can be marked.
                                dsData.Tables[1].Rows[i].Delete();
                            }
                        }
                    }
                    // Removing the rows marked as Deleted here is what actually drops them from
                    // the table. It also turns the earlier Clear into a committed state, so
                    // GetProcessHTMLDataSet sees only the allowed rows.
                    dsData.Tables[1].AcceptChanges();

                    // The converted response replaces webResponse as a whole, so the status and
                    // strings come from GetProcessHTMLDataSet, not from the defaults set above.
                    webResponse = CommonMethods.GetProcessHTMLDataSet(dsData);
                }
                else
                {
                    // nStatus is non-zero only if the NET session check set it. Every other
                    // failure reports code 0 with the SE1 message.
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from lookups, the stored procedure or the table edits end here. They
                // are logged and the response is marked failed with no message string set.
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetSettingDetails", ex);
            }

            return webResponse;
        }
        /// <summary>
        /// Returns the detail rows for one frequency type through stp_WAEQSIPGetFrequencyDetails.
        /// It uses the same template resolution and product-specific session gate as
        /// GetSettingDetails.
        /// </summary>
        public static WebGenericResponse GetFrequencyDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            DataSet dsData = new DataSet();
            int nStatus = 0;
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            bool bResult = false;
            string strOtherProdUserId = string.Empty;
            string strOtherProdGroupId = string.Empty;

            try
            {
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                strTemplateId_Req = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.TEMPLATE_ID).Trim();
                string strSessionId = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.SESSION_ID).Trim();
                // This value is converted with Convert.ToInt32 before the query. An empty or
                // non-numeric frequency id therefore throws, and the request ends in the catch as
                // a failed, logged response.
                string strFrequencyTypeID = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_FREQUENCY_ID)).Trim();

                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    string strOtherProdGroupID = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        bResult = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                }
                if (bResult == true && webResponse.ResponseStatus)
                {

                    // The DataSet is passed to GetProcessHTMLDataSet without any filtering, unlike
                    // the settings call.
                    DataSet dsResponse = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPGetFrequencyDetails",Convert.ToInt32(strFrequencyTypeID));

                    webResponse = CommonMethods.GetProcessHTMLDataSet(dsResponse);
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetFrequencyDetails", ex);
            }

            return webResponse;
        }
        /// <summary>
        /// Creates or updates one SIP order. It authenticates the caller, validates the raw fields,
        /// normalises the frequency fields to "0" where the chosen frequency does not use them, and
        /// scales value, LTP and cap price by 100. It then gets the next installment date from the
        /// database, writes everything through stp_WAEQSIPInsertAndUpdateOrderDetails, and sends a
        /// submission notification. Validation errors are returned as the response string, and
        /// conversion or database failures end as NNSL222.
        /// </summary>
        public static WebGenericResponse SaveEQSIPOrderDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            int nStatus = 0;
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            bool blnIsAuthenticated = false;
            string strOtherProdUserId = string.Empty;
            string strOtherProdGroupId = string.Empty;
            string decryptRequest = string.Empty;
            string strErrInResponse = string.Empty;
            try
            {
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                string strTokenNo = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_SCRIP_TOKEN)).Trim();
                string strSymbol = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_SYMBOL)).Trim();
                string strMappedMktSegmentId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.MARKET_SEGMENT_ID)).Trim();
                string strSeries = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.SERIES)).Trim();
                string strTransactionType = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_TRANSACTION_TYPE)).Trim();
                string strLTP = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_LTP)).Trim();
                string strInvestedBy = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_INVESTED_BY)).Trim();
                string strQuantityOrValue = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_QUANTITY)).Trim();
                string strCapPrice = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_CAP_PRICE)).Trim();
                string strFrequencyType = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_FREQUENCY_ID)).Trim();
                string strFrequencyDays = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_FREQUENCY_DAYS)).Trim();
                string strFrequencyWeek = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_FREQUENCY_WEEKS)).Trim();
                string strFreqStartDT = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_FREQUENCY_START_DATE)).Trim();
                string strNoOfInstallment = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_INSTALLMENTS)).Trim();
                string strStatus = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_STATUS_TYPE)).Trim();
                string strBasketName = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_BASKET_NAME)).Trim();
                string strFreqDayName = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_FREQUENCY_DAY)).Trim();
                string strFreqWeekType = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_FREQUENCY_WEEK)).Trim();
                string strSpecificDt = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_SPECIFIC_DATE)).Trim();
                string strMonthlyFreqOpt = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_FREQUENCY_MONTH)).Trim();
                string strSIPId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_SIP_ID)).Trim();
                string strIPAddress = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.IP)).Trim();
                string strTransactionTypeName = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_TRANSACTION_TYPE_NAME)).Trim();
                string strDeviceType = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.TRANSACTION_TYPE)).Trim();
                strTemplateId_Req = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.TEMPLATE_ID).Trim();
                
                // This method keeps the other-product group id as well as the user id, because
                // both are written to the order for eDiet, eApps and OtherProducts requests.
                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    strOtherProdGroupId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        blnIsAuthenticated = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        blnIsAuthenticated = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    blnIsAuthenticated = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                }

                if (blnIsAuthenticated == true && webResponse.ResponseStatus)
                {
                    // The market segment arrives as a code string. GetMarketSegmentId maps
                    // "NSEEQ", "BSEEQ" and "MSEEQ" to 1, 8 and 512, and any other string to 0.
                    // That number is used for both validation and storage.
                    int nmktSegId = GetMarketSegmentId(strMappedMktSegmentId);
                    // Validation sees the values exactly as typed, before any scaling by 100, so
                    // the cap-price-versus-value check compares like units. An empty string back
                    // means every check passed. Anything else is the message shown to the user.
                    strErrInResponse = ValidateOrderEntry(strTokenNo, nmktSegId, strSeries, strSymbol, 
                        strLTP, strInvestedBy, strQuantityOrValue, strCapPrice, strFrequencyType, strFrequencyDays, 
                        strFrequencyWeek, strFreqStartDT, strNoOfInstallment, strStatus, strBasketName, strFreqDayName, strFreqWeekType, strSpecificDt, strMonthlyFreqOpt,
                        Convert.ToInt32(strTransactionType), objTemplate, strSIPId);
                    if (strErrInResponse == string.Empty)
                    {
                        string strTemp = string.Empty;
                        // Orders invested by value are stored in hundredths. For example, a value
                        // of 2500 becomes 250000. The validator caps value at 9999999, so the
                        // product stays below 1,000,000,000 and fits in an Int32.
                        if (strInvestedBy == Convert.ToString((int)Constants.EQSIPInvestedBy.Value))
                            strQuantityOrValue = Convert.ToString(Convert.ToInt32(strQuantityOrValue) * 100);

                        // The week field survives only for Monthly orders using monthly option
                        // "1". Empty or "undefined" input becomes "0", so the Convert.ToInt16 in
                        // the insert call never receives an empty string.
                        if (strFrequencyWeek == "undefined" || strFrequencyWeek == "")
                            strFrequencyWeek = "0";
                        else if (strFrequencyType != Convert.ToString((int)Constants.EQSIPFrequency.Monthly))
                            strFrequencyWeek = "0";
                        else if (strFrequencyType == Convert.ToString((int)Constants.EQSIPFrequency.Monthly) && strMonthlyFreqOpt != "1")
                            strFrequencyWeek = "0";

                        // The day field survives for Weekly orders, and for Monthly orders using
                        // option "1". Every other frequency, and any missing value, stores "0".
                        if (strFrequencyDays == "undefined" || strFrequencyDays == "")
                            strFrequencyDays = "0";
                        else if (strFrequencyType != Convert.ToString((int)Constants.EQSIPFrequency.Monthly) && strFrequencyType != Convert.ToString((int)Constants.EQSIPFrequency.Weekly))
                            strFrequencyDays = "0";
                        else if (strFrequencyType == Convert.ToString((int)Constants.EQSIPFrequency.Monthly) && strMonthlyFreqOpt != "1")
                            strFrequencyDays = "0";

                        // The specific-date field survives for Fortnightly orders, and for Monthly
                        // orders using option "2". Monthly option "1" zeroes it here, though it
                        // may be refilled from the week field just below.
                        if (strSpecificDt == "undefined" || strSpecificDt == "")
                            strSpecificDt = "0";
                        else if (strFrequencyType != Convert.ToString((int)Constants.EQSIPFrequency.Monthly) && strFrequencyType != Convert.ToString((int)Constants.EQSIPFrequency.Fortnightly))
                            strSpecificDt = "0";
                        else if (strFrequencyType == Convert.ToString((int)Constants.EQSIPFrequency.Monthly) && strMonthlyFreqOpt != "2")
                            strSpecificDt = "0";

                        // The monthly option itself is kept only when the frequency is Monthly.
                        // These replacements to "0" are also what allow the Convert.ToInt32 calls
                        // in the installment-date query to succeed.
                        if (strMonthlyFreqOpt == "undefined" || strMonthlyFreqOpt == "")
                            strMonthlyFreqOpt = "0";
                        else if (strFrequencyType != Convert.ToString((int)Constants.EQSIPFrequency.Monthly))
                            strMonthlyFreqOpt = "0";

                        // A cap price of "undefined" becomes empty. Further on, an empty cap is
                        // sent as 0, and any other cap is multiplied by 100.
                        if (strCapPrice == "undefined")
                            strCapPrice = "";

                        string spretVal = "";
                        // For status "2" on a Monthly option "1" order, the week number is copied
                        // into the specific-date field. This happens before the installment-date
                        // query, so the query receives it in that slot.
                        if (strStatus == Convert.ToString(2) && strFrequencyType == Convert.ToString((int)Constants.EQSIPFrequency.Monthly) && strMonthlyFreqOpt == "1")
                            strSpecificDt = strFrequencyWeek;

                        // The stored procedure turns the start date and normalised frequency
                        // fields into the next installment date as a string. An empty string means
                        // it produced none, and the branch below then stores null instead.
                        spretVal = (string)dbWebAdmin.ExecuteScalar("stp_WAEQSIPInstallmentDate", strFreqStartDT,
                                  strFrequencyType, Convert.ToInt32(strFrequencyDays), Convert.ToInt32(strSpecificDt), Convert.ToInt32(strMonthlyFreqOpt));


                        if (webResponse.ResponseStatus)
                        {
                            // The two insert calls are identical except for the installment-date
                            // argument: null when the query returned an empty string, and the
                            // returned value otherwise.
                            if (spretVal == "")
                            {
                                // Product users (NET and ePlatform) are stored under the request's
                                // user and group ids, and the others under their other-product
                                // ids. LTP and cap are multiplied by 100 as doubles. The two
                                // trailing labels are ReqProduct's name for non-NET products. For
                                // NET they are one of three fixed labels chosen by strDeviceType:
                                // "D", "T", or anything else.
                                dbWebAdmin.ExecuteNonQuery("stp_WAEQSIPInsertAndUpdateOrderDetails",
                                  (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strUserId_Req : strOtherProdUserId,
                                  (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strGroupId : strOtherProdGroupId,
                                  strBasketName, Convert.ToInt16(strTransactionType), Convert.ToInt32(strTokenNo), strSymbol, strSeries,
                                  nmktSegId, Convert.ToDouble(strLTP) * 100,
                                  Convert.ToInt32(strInvestedBy), Convert.ToInt32(strQuantityOrValue),
                                  strCapPrice != "" ? Convert.ToDouble(strCapPrice) * 100 : 0, 0,
                                  Convert.ToInt16(strFrequencyType), Convert.ToInt16(strFrequencyDays), Convert.ToInt16(strFrequencyWeek), strFreqStartDT,
                                  Convert.ToInt32(strNoOfInstallment), Convert.ToInt16(strStatus), null, Convert.ToInt32(strSpecificDt),
                                  Convert.ToInt32(strMonthlyFreqOpt), strUserId_Req, strSIPId, strIPAddress, ReqProduct != Constants.RequestProduct.NET ? ReqProduct.ToString() : 
                                  strDeviceType == "D" ? ("NET.NET HT") : strDeviceType == "T" ? ("NET.NET HT TAB"):("NET.NET HT MOBILE"), ReqProduct != Constants.RequestProduct.NET ? ReqProduct.ToString() : strDeviceType == "D" ? ("NET.NET HT") : strDeviceType == "T" ? ("NET.NET HT TAB") : ("NET.NET HT MOBILE"));
                            }
                            else
                            {
                                dbWebAdmin.ExecuteNonQuery("stp_WAEQSIPInsertAndUpdateOrderDetails",
                                  (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strUserId_Req : strOtherProdUserId,
                                  (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strGroupId : strOtherProdGroupId,
                                  strBasketName, Convert.ToInt16(strTransactionType), Convert.ToInt32(strTokenNo), strSymbol, strSeries,
                                  nmktSegId, Convert.ToDouble(strLTP) * 100,
                                  Convert.ToInt32(strInvestedBy), Convert.ToInt32(strQuantityOrValue),
                                  strCapPrice != "" ? Convert.ToDouble(strCapPrice) * 100 : 0, 0,
                                  Convert.ToInt16(strFrequencyType), Convert.ToInt16(strFrequencyDays), Convert.ToInt16(strFrequencyWeek), strFreqStartDT,
                                  Convert.ToInt32(strNoOfInstallment), Convert.ToInt16(strStatus), spretVal, Convert.ToInt32(strSpecificDt),
                                  Convert.ToInt32(strMonthlyFreqOpt), strUserId_Req, strSIPId, strIPAddress, ReqProduct != Constants.RequestProduct.NET ? ReqProduct.ToString() :
                                  strDeviceType == "D" ? ("NET.NET HT") : strDeviceType == "T" ? ("NET.NET HT TAB") : ("NET.NET HT MOBILE"), ReqProduct != Constants.RequestProduct.NET ? ReqProduct.ToString() : strDeviceType == "D" ? ("NET.NET HT") : strDeviceType == "T" ? ("NET.NET HT TAB") : ("NET.NET HT MOBILE"));
                            }
                            // The success message is set before the notification is sent.
                            // SendEbuzzNotification catches its own exceptions, so a notification
                            // failure never changes this response.
                            webResponse.ResponseStatus = true;
                            webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL221");

                            // The notification uses type "1" (submission) and the literal "0" as
                            // its SIP id. It passes the already-scaled quantity or value, which
                            // SendEbuzzNotification divides by 100 again for value orders. The
                            // frequency text maps "1" to "Daily", "2" to "Weekly", "3" to
                            // "Forthnightly", and anything else to "Monthly".
                            SendEbuzzNotification(
                                (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strUserId_Req : strOtherProdUserId,
                                (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strGroupId : strOtherProdGroupId,
                                strTransactionTypeName, strInvestedBy, strSymbol, strQuantityOrValue, "1", "0",
                                strMappedMktSegmentId , strSeries, strCapPrice, (strFrequencyType == "1"? "Daily" : strFrequencyType == "2" ? "Weekly" : strFrequencyType == "3" ? "Forthnightly" : "Monthly"), 
                                strFreqStartDT, Convert.ToInt32(strNoOfInstallment), (ReqProduct != Constants.RequestProduct.NET ? ReqProduct.ToString() : strDeviceType == "D" ? ("NET.NET HT") : strDeviceType == "T" ? ("NET.NET HT TAB") : ("NET.NET HT MOBILE")),
                                (ReqProduct != Constants.RequestProduct.NET ? ReqProduct.ToString() : strDeviceType == "D" ? ("NET.NET HT") : strDeviceType == "T" ? ("NET.NET HT TAB") : ("NET.NET HT MOBILE")));
                        }
                    }
                    else
                    {
                        // The first validation message is returned as it stands, and nothing is
                        // written to the database.
                        webResponse.ResponseStatus = false;
                        webResponse.ResponseString = strErrInResponse;
                    }
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                // This also covers input that passed validation but fails a later conversion, such
                // as a non-numeric token, series-related database errors, or an invalid start date
                // passed to the date query.
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL222");
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "SaveEQSIPOrderDetails", ex);
            }
            return webResponse;
        }

        // Function to get number of weeks in a month
        private static int GetWeekNumber(int nyr, int nmonth)
        {
            // No of days in a month 
            int days = DateTime.DaysInMonth(nyr, nmonth);
            // The value returned is the number of Monday-to-Sunday rows the month spans in a
            // calendar grid. For example, a 31-day month starting on Saturday fills Saturday and
            // Sunday, then four full weeks up to day 30, then day 31, which makes 6 rows.
            DateTime start = new DateTime(nyr, nmonth, 1);
            switch (days)
            {
                // when no of days is 28 and
                // starts on Monday
                case 28:
                    if (start.DayOfWeek == DayOfWeek.Monday)
                        return 4;
                    else
                        return 5;

                // when no of days is 29
                case 29:
                    // A 29-day month always spans 5 rows. Starting on Monday it is four full weeks
                    // plus one day, and starting on Sunday it is one day plus four full weeks.
                    return 5;

                // when no of days is 30 and
                // stars on Sunday
                case 30:
                    if (start.DayOfWeek == DayOfWeek.Sunday)
                        return 6;
                    else
                        return 5;

                // when no of days is 31 and
                // starts on Sat and Sun
                case 31:
                    if (start.DayOfWeek == DayOfWeek.Sunday || start.DayOfWeek == DayOfWeek.Saturday)
                        return 6;
                    else
                        return 5;
            }
            // DateTime.DaysInMonth only returns 28 to 31, and the switch handles each of those, so
            // this return is just a fallback.
            return 5;
        }
        /// <summary>
        /// Returns the date nDiff - 1 days after the next occurrence of weekday d1 that comes
        /// strictly after dt, where d1 uses DayOfWeek numbering with Sunday = 0. Example: dt is a
        /// Wednesday (3) and d1 is Monday (1), so d = 2. With nDiff = 1 it adds 7 - 2 + 0 = 5 days,
        /// landing on the next Monday.
        /// </summary>
        private static DateTime GetInstallmentdt(int nDiff, int d1, DateTime dt)
        {
            int d;
            // d can be zero or negative. If dt already falls on d1, d = 0 and 7 days are added. If
            // dt is Monday and d1 is Wednesday, d = -2 and 9 days are added, giving the Wednesday
            // of the following week, not this week's.
            d = (int)dt.DayOfWeek - d1;
            return dt.AddDays(7 - d + (nDiff - 1));
        }
        /// <summary>
        /// Reads the scheduler details. On a database error it logs and returns the empty DataSet
        /// created above, never null.
        /// </summary>
        private static DataSet GetSchedularTime()
        {
            DataSet ds = new DataSet();
            try
            {
                ds = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPGetSchedularDetails");
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetSchedularTime", ex);
            }
            return ds;
        }

        /// <summary>
        /// Returns the filter lists for the systematic order book. It uses the same template
        /// resolution and session gate as the other readers, and applies no changes to the
        /// stored-procedure result.
        /// </summary>
        public static WebGenericResponse GetSystematicOrderBookFilter(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            string strOtherProdUserId = string.Empty;
            DataSet dsData = new DataSet();
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            int nStatus = 0;
            bool bResult = false;
            try
            {
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                strTemplateId_Req = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.TEMPLATE_ID).Trim();

                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    string strOtherProdGroupId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        bResult = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                }
                if (bResult == true && webResponse.ResponseStatus)
                {
                    dsData = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPGetSystematicOrderBookFilters");

                    webResponse = CommonMethods.GetProcessHTMLDataSet(dsData);
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetSystematicOrderBookFilter", ex);
            }

            return webResponse;
        }

        /// <summary>
        /// Returns the caller's formatted order book for the given asset, status, transaction type
        /// and date range. All reshaping happens in GetOrderBookDetails.
        /// </summary>
        public static WebGenericResponse GetSystematicOrderBook(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            DataSet dsData = null;
            int nStatus = 0;
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            bool bResult = false;
            string strOtherProdUserId = string.Empty;
            string strOtherProdGroupId = string.Empty;

            try
            {
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                strTemplateId_Req = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.TEMPLATE_ID).Trim();
                string strAsset = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_ASSET_TYPE).ToString()).Trim();
                string strStatus = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_STATUS_TYPE).ToString()).Trim();
                string strTransactionType = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_TRANSACTION_TYPE).ToString()).Trim();
                string strFromDT = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_FROM_DT).ToString()).Trim();
                string strToDT = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_TO_DT).ToString()).Trim();
                string strDateType = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_DATE_TYPE).ToString()).Trim();
                // The manager IP is used only for OtherProducts requests, where
                // GetOrderBookDetails keeps just the rows stored with that IP.
                string strManagerIP = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.MANAGER_IP).ToString()).Trim();

                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    strOtherProdGroupId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        bResult = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct),strUserId_Req, strGroupId);
                }
                if (bResult == true && webResponse.ResponseStatus)
                {
                    // The filter fields are passed as strings. GetOrderBookDetails converts asset,
                    // transaction type and status to Int32, so empty values fail inside it, are
                    // logged there, and come back as a null or unformatted DataSet.
                    dsData = GetOrderBookDetails(ReqProduct, strUserId_Req, strGroupId, strOtherProdUserId, strOtherProdGroupId, strAsset, strStatus, 
                        strTransactionType, strFromDT, strToDT, strDateType, objTemplate, strManagerIP);
                    // When null comes back, webResponse is left as constructed, with no rows and
                    // no error message set here.
                    if (dsData != null)
                        webResponse = CommonMethods.GetProcessHTMLDataSet(dsData);
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetSystematicOrderBook", ex);
            }

            return webResponse;
        }

        /// <summary>
        /// Loads the order book rows, then, for non-empty results, adds current market values,
        /// action flags, display statuses and two-decimal money strings to each row. It then
        /// reorders the columns and, for every product except NET, renames them to display headers.
        /// A failure at any step is logged and whatever dsres holds at that moment is returned,
        /// which may be null, raw, or partly reshaped.
        /// </summary>
        private static DataSet GetOrderBookDetails(Constants.RequestProduct ReqProduct, string strUserID, string strGroupID,
            string strUserIdForRetailUser, string strGroupIdForRetailUser, string strAsset, string strStatus,
            string strTransactionType, string strFromDate, string strToDate, string strDateType, SITemplate objTemplate, string strManagerIP = "")
        {
            DataSet dsres = null;
            DataRow[] dr = null;

            try 
            { 
                    // Product users (NET and ePlatform) query by the request's own ids, and the
                    // others by their other-product ids. strStatus goes to the procedure as a
                    // string, while asset and transaction type are converted to Int32 first.
                    dsres = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPGetSystematicOrderBook",
                        (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strUserID : strUserIdForRetailUser,
                        (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strGroupID : strGroupIdForRetailUser,
                        Convert.ToInt32(strAsset), strStatus, Convert.ToInt32(strTransactionType), strFromDate, strToDate, strDateType);

                    // OtherProducts rows are narrowed to those whose sManagerIP equals the
                    // request's manager IP. Field<string> yields null for a database null, so such
                    // rows never match, not even an empty IP.
                    if (Constants.RequestProduct.OtherProducts == ReqProduct)
                    {
                        if (dsres != null && dsres.Tables.Count > 0 && dsres.Tables[0].Rows.Count > 0)
                        {
                            DataTable dtSISQ = dsres.Tables[0];
                            var recordsMatchedWithManagerIP = dtSISQ.AsEnumerable()
                                .Where(r => r != null && r.Field<string>("sManagerIP") == strManagerIP);
                            if (recordsMatchedWithManagerIP.Any())
                            {
                                // The copied table keeps only the matching rows. The sManagerIP
                                // column is then dropped so that callers never see it.
                                dtSISQ = recordsMatchedWithManagerIP.CopyToDataTable();
                                dtSISQ.Columns.Remove("sManagerIP");
                            }
                            else
                            {
                                // With no match the table is replaced by one that has no columns
                                // and no rows. The formatting block below then skips it, and the
                                // caller receives an empty table.
                                dtSISQ = new DataTable();
                            }
                            // "Table" is the default name of the first result table. The filtered
                            // table is appended afterwards, and the later code reads Tables[0], so
                            // this relies on the procedure returning a single table.
                            dsres.Tables.Remove("Table");
                            dsres.Tables.Add(dtSISQ);
                        }
                    }
                    else
                    {
                        // For every product except OtherProducts the manager IP column is removed
                        // without any filtering.
                        dsres.Tables[0].Columns.Remove("sManagerIP");
                    }
                    
                    if (dsres != null && dsres.Tables.Count > 0 && dsres.Tables[0].Rows.Count > 0)
                    {
                        // Builds one market-data request covering every row: a ScripDetails root
                        // with one Sequence element per row, carrying that row's nMarketId as
                        // SegmentId and nToken as Token.
                        XmlDocument xmlDoc = new XmlDocument();
                        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "ScripDetails", string.Empty);
                        for (int i = 0; i < dsres.Tables[0].Rows.Count; i++)
                        {
                            XmlNode xmlChildNode = xmlDoc.CreateElement("Sequence");
                            XmlAttribute xmlAtt = xmlDoc.CreateAttribute("SegmentId");
                            xmlAtt.Value = Convert.ToString(dsres.Tables[0].Rows[i]["nMarketId"]);
                            xmlChildNode.Attributes.Append(xmlAtt);

                            xmlAtt = xmlDoc.CreateAttribute("Token");
                            xmlAtt.Value = Convert.ToString(dsres.Tables[0].Rows[i]["nToken"]);
                            xmlChildNode.Attributes.Append(xmlAtt);
                            node.AppendChild(xmlChildNode);
                            // Appending the same root node on every pass leaves a single root,
                            // because XmlNode.AppendChild moves a node that is already in the tree
                            // instead of adding it twice.
                            xmlDoc.AppendChild(node);
                        }

                        // Prices come from the template's feed connection. When objTemplate is
                        // null, as OtherProducts requests may have, this line throws, and the
                        // catch returns dsres without the added columns.
                        DataSet dsData = TradingBL.MWProcess.GetMWDataSet(xmlDoc.InnerXml, objTemplate.OFConString);
                        // These string and bool columns are filled per row below. The columns
                        // ending in "1" hold display copies of fields that are later either
                        // removed or renamed.
                        dsres.Tables[0].Columns.Add(new DataColumn("nCurrentValue", typeof(string)));
                        dsres.Tables[0].Columns.Add(new DataColumn("nOverall", typeof(string)));
                        dsres.Tables[0].Columns.Add(new DataColumn("bDetail", typeof(bool)));
                        dsres.Tables[0].Columns.Add(new DataColumn("bModify", typeof(bool)));
                        dsres.Tables[0].Columns.Add(new DataColumn("bStop", typeof(bool)));
                        dsres.Tables[0].Columns.Add(new DataColumn("bView", typeof(bool)));
                        dsres.Tables[0].Columns.Add(new DataColumn("nInvestmentValue1", typeof(string)));
                        dsres.Tables[0].Columns.Add(new DataColumn("dtCreatedDate1", typeof(string)));
                        dsres.Tables[0].Columns.Add(new DataColumn("sStatusName1", typeof(string)));
                        dsres.Tables[0].Columns.Add(new DataColumn("sCAARemarks1", typeof(string)));
                        dsres.Tables[0].Columns.Add(new DataColumn("nLTP1", typeof(string)));
                        dsres.Tables[0].Columns.Add(new DataColumn("nCapPrice1", typeof(string)));

                        for (int i = 0; i < dsres.Tables[0].Rows.Count; i++)
                        {
                            // Flags start as detail on, view on, modify off, stop off, and are
                            // then changed by status. Pending turns detail off and modify and stop
                            // on. Cancelled turns detail off. Initial turns modify on and detail
                            // off. Running and Stopped turn stop on. CAA_Stopped with remarks
                            // turns detail off.
                            dsres.Tables[0].Rows[i]["bDetail"] = true;
                            dsres.Tables[0].Rows[i]["bModify"] = false;
                            dsres.Tables[0].Rows[i]["bStop"] = false;
                            dsres.Tables[0].Rows[i]["bView"] = true;

                            if (Convert.ToString(dsres.Tables[0].Rows[i]["sStatusName"]).Trim() == "Pending")
                            {
                                dsres.Tables[0].Rows[i]["bDetail"] = false;
                                dsres.Tables[0].Rows[i]["bModify"] = true;
                                dsres.Tables[0].Rows[i]["bStop"] = true;                                
                            }
                            if (Convert.ToString(dsres.Tables[0].Rows[i]["sStatusName"]).Trim() == "Cancelled")
                            {
                                dsres.Tables[0].Rows[i]["bDetail"] = false;                                
                            }
                            if (Convert.ToString(dsres.Tables[0].Rows[i]["sStatusName"]).Trim() == "Initial")
                            {
                                dsres.Tables[0].Rows[i]["bModify"] = true;
                                dsres.Tables[0].Rows[i]["bDetail"] = false;
                            }
                            if (Convert.ToString(dsres.Tables[0].Rows[i]["sStatusName"]).Trim() == "Running")
                            {                                
                                dsres.Tables[0].Rows[i]["bStop"] = true;
                            }                            
                            if (Convert.ToString(dsres.Tables[0].Rows[i]["sStatusName"]).Trim() == "Stopped")
                            {
                                dsres.Tables[0].Rows[i]["bStop"] = true;
                            }
                            if (Convert.ToString(dsres.Tables[0].Rows[i]["sStatusName"]).Trim() == "CAA_Stopped" && Convert.ToString(dsres.Tables[0].Rows[i]["sCAARemarks"]).Trim() != "")
                            {
                                dsres.Tables[0].Rows[i]["bDetail"] = false;
                            }
                            // The display status replaces CAA_Stopped: it shows as "Stopped" when
                            // there are no remarks and as "Cancelled" when there are. Every other
                            // status is copied unchanged.
                            if (Convert.ToString(dsres.Tables[0].Rows[i]["sStatusName"]).Trim() == "CAA_Stopped" && Convert.ToString(dsres.Tables[0].Rows[i]["sCAARemarks"]).Trim() == "")
                            {
                                dsres.Tables[0].Rows[i]["sStatusName1"] = "Stopped";                                
                            }
                            else if (Convert.ToString(dsres.Tables[0].Rows[i]["sStatusName"]).Trim() == "CAA_Stopped" && Convert.ToString(dsres.Tables[0].Rows[i]["sCAARemarks"]).Trim() != "")
                            {
                                dsres.Tables[0].Rows[i]["sStatusName1"] = "Cancelled";
                            }
                            else
                            {
                                dsres.Tables[0].Rows[i]["sStatusName1"] = dsres.Tables[0].Rows[i]["sStatusName"];
                            }

                            // When a row has no remarks, the remarks display column takes the text
                            // of the row's bDetail flag, "True" or "False".
                            if (Convert.ToString(dsres.Tables[0].Rows[i]["sCAARemarks"]).Trim() != "")
                            {
                                dsres.Tables[0].Rows[i]["sCAARemarks1"] = Convert.ToString(dsres.Tables[0].Rows[i]["sCAARemarks"]);
                            }
                            else
                            {
                                dsres.Tables[0].Rows[i]["sCAARemarks1"] = Convert.ToString(dsres.Tables[0].Rows[i]["bDetail"]); ;
                            }
                            // For non-NET products, the ";<br>" separators in remarks become plain
                            // ";", and the created date is copied into its display column as text.
                            if (Constants.RequestProduct.ePlatform == ReqProduct || Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct
                                || Constants.RequestProduct.OtherProducts == ReqProduct)
                            {
                                dsres.Tables[0].Rows[i]["sCAARemarks1"] = Convert.ToString(dsres.Tables[0].Rows[i]["sCAARemarks1"]).Replace(";<br>", ";");
                                dsres.Tables[0].Rows[i]["dtCreatedDate1"] = Convert.ToString(dsres.Tables[0].Rows[i]["dtCreatedDate"]);
                            }


                            // Stored LTP is in hundredths and is padded to two decimals. For
                            // example, 12340 becomes "123.4" and then "123.40", and 123400 becomes
                            // "123.00". A result with two or more decimals is left as it is.
                            dsres.Tables[0].Rows[i]["nLTP1"] = Convert.ToString(Convert.ToDouble(dsres.Tables[0].Rows[i]["nLTP"]) / 100); // LTP and Value should be divided by 100 as it is sent as *100 in the request
                            if (!Convert.ToString(dsres.Tables[0].Rows[i]["nLTP1"]).Contains('.'))
                            {
                                dsres.Tables[0].Rows[i]["nLTP1"] = (dsres.Tables[0].Rows[i]["nLTP1"] + ".00");
                            }
                            else
                            {
                                if (Convert.ToString(dsres.Tables[0].Rows[i]["nLTP1"]).Substring(Convert.ToString(dsres.Tables[0].Rows[i]["nLTP1"]).IndexOf('.') + 1).Length > 1)
                                    dsres.Tables[0].Rows[i]["nLTP1"] = dsres.Tables[0].Rows[i]["nLTP1"];
                                else if (Convert.ToString(dsres.Tables[0].Rows[i]["nLTP1"]).Substring(Convert.ToString(dsres.Tables[0].Rows[i]["nLTP1"]).IndexOf('.') + 1).Length > 0)
                                    dsres.Tables[0].Rows[i]["nLTP1"] = (dsres.Tables[0].Rows[i]["nLTP1"] + "0");
                            }
                            // The cap price is divided by 100 but, unlike LTP, is not padded to
                            // two decimals.
                            dsres.Tables[0].Rows[i]["nCapPrice1"] = Convert.ToString(Convert.ToDouble(dsres.Tables[0].Rows[i]["nCapPrice"]) / 100);

                            dsres.Tables[0].Rows[i]["nInvestmentValue1"] = (Convert.ToDouble(dsres.Tables[0].Rows[i]["nInvestmentValue"]) / 100);
                            if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                            {
                                // The market rows for this scrip are found by token. dr keeps its
                                // last value whenever the market DataSet is empty, and it stays
                                // null if that happens from the first row.
                                dr = dsData.Tables[0].Select("nToken in (" + dsres.Tables[0].Rows[i]["nToken"] + ")");
                            }
                            if (dr != null && dr.Length > 0)
                            {
                                // Current value is quantity traded times column 5 of the market
                                // row, divided by 100 and rounded to two places. For example, 10 ×
                                // 25050 / 100 = 2505, shown as "2505.00". Overall gain or loss is
                                // current value minus the investment value.
                                dsres.Tables[0].Rows[i]["nCurrentValue"] = Math.Round((Convert.ToDouble(dsres.Tables[0].Rows[i]["nQuantityTraded"]) * Convert.ToDouble(dr[0][5]) / 100), 2);
                                dsres.Tables[0].Rows[i]["nOverall"] = Math.Round(Convert.ToDouble(dsres.Tables[0].Rows[i]["nCurrentValue"]) - Convert.ToDouble(dsres.Tables[0].Rows[i]["nInvestmentValue1"]), 2);
                                if (Convert.ToString(dsres.Tables[0].Rows[i]["sInvestmentType"]) == "Value")
                                {
                                    // For value orders the invested amount is divided with integer
                                    // arithmetic, so any remainder is dropped. For example, 12345
                                    // becomes 123.
                                    dsres.Tables[0].Rows[i]["nInvestedVal"] = (Convert.ToInt32(dsres.Tables[0].Rows[i]["nInvestedVal"]) / 100);
                                }

                                if (!Convert.ToString(dsres.Tables[0].Rows[i]["nInvestmentValue1"]).Contains('.'))
                                {
                                    dsres.Tables[0].Rows[i]["nInvestmentValue1"] = (dsres.Tables[0].Rows[i]["nInvestmentValue1"] + ".00");
                                }
                                else
                                {
                                    if (Convert.ToString(dsres.Tables[0].Rows[i]["nInvestmentValue1"]).Substring(Convert.ToString(dsres.Tables[0].Rows[i]["nInvestmentValue1"]).IndexOf('.') + 1).Length > 1)
                                        dsres.Tables[0].Rows[i]["nInvestmentValue1"] = dsres.Tables[0].Rows[i]["nInvestmentValue1"];
                                    else if (Convert.ToString(dsres.Tables[0].Rows[i]["nInvestmentValue1"]).Substring(Convert.ToString(dsres.Tables[0].Rows[i]["nInvestmentValue1"]).IndexOf('.') + 1).Length > 0)
                                        dsres.Tables[0].Rows[i]["nInvestmentValue1"] = (dsres.Tables[0].Rows[i]["nInvestmentValue1"] + "0");
                                }
                                if (!Convert.ToString(dsres.Tables[0].Rows[i]["nCurrentValue"]).Contains('.'))
                                {
                                    dsres.Tables[0].Rows[i]["nCurrentValue"] = (dsres.Tables[0].Rows[i]["nCurrentValue"] + ".00");
                                }
                                else
                                {
                                    if (Convert.ToString(dsres.Tables[0].Rows[i]["nCurrentValue"]).Substring(Convert.ToString(dsres.Tables[0].Rows[i]["nCurrentValue"]).IndexOf('.') + 1).Length > 1)
                                        dsres.Tables[0].Rows[i]["nCurrentValue"] = dsres.Tables[0].Rows[i]["nCurrentValue"];
                                    else if (Convert.ToString(dsres.Tables[0].Rows[i]["nCurrentValue"]).Substring(Convert.ToString(dsres.Tables[0].Rows[i]["nCurrentValue"]).IndexOf('.') + 1).Length > 0)
                                        dsres.Tables[0].Rows[i]["nCurrentValue"] = (dsres.Tables[0].Rows[i]["nCurrentValue"] + "0");
                                }
                                if (!Convert.ToString(dsres.Tables[0].Rows[i]["nOverall"]).Contains('.'))
                                {
                                    dsres.Tables[0].Rows[i]["nOverall"] = (dsres.Tables[0].Rows[i]["nOverall"] + ".00");
                                }
                                else
                                {
                                    if (Convert.ToString(dsres.Tables[0].Rows[i]["nOverall"]).Substring(Convert.ToString(dsres.Tables[0].Rows[i]["nOverall"]).IndexOf('.') + 1).Length > 1)
                                        dsres.Tables[0].Rows[i]["nOverall"] = dsres.Tables[0].Rows[i]["nOverall"];
                                    else if (Convert.ToString(dsres.Tables[0].Rows[i]["nOverall"]).Substring(Convert.ToString(dsres.Tables[0].Rows[i]["nOverall"]).IndexOf('.') + 1).Length > 0)
                                        dsres.Tables[0].Rows[i]["nOverall"] = (dsres.Tables[0].Rows[i]["nOverall"] + "0");
                                }
                            }
                            else
                            {
                                // Without market data for the token, all three money fields show
                                // "0.00", including the investment value computed above.
                                dsres.Tables[0].Rows[i]["nInvestmentValue1"] = "0.00";
                                dsres.Tables[0].Rows[i]["nCurrentValue"] = "0.00";
                                dsres.Tables[0].Rows[i]["nOverall"] = "0.00";
                            }

                            // When the requested status filter is 5, CAA_Stopped rows with empty
                            // remarks are marked for deletion. Because Delete only marks the row,
                            // the loop index stays valid.
                            if (Convert.ToInt32(strStatus) == 5 && dsres.Tables[0].Rows[i]["sStatusName"].ToString().Trim() == "CAA_Stopped" && Convert.ToString(dsres.Tables[0].Rows[i]["sCAARemarks"]) == "")
                            {
                                dsres.Tables[0].Rows[i].Delete();
                            }
                        }
                        // This commits the deletions above, so the column reordering and renaming
                        // work only on the rows that remain.
                        dsres.Tables[0].AcceptChanges();

                        // Token, market id and traded quantity were only needed to fetch prices
                        // and compute values, so they are dropped before the columns are arranged.
                        dsres.Tables[0].Columns.Remove("nToken");
                        dsres.Tables[0].Columns.Remove("nMarketId");
                        dsres.Tables[0].Columns.Remove("nQuantityTraded");
                        if (Constants.RequestProduct.ePlatform == ReqProduct || Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct
                                || Constants.RequestProduct.OtherProducts == ReqProduct)
                        {
                            // Column order is fixed from position 0 to 26. The first column is the
                            // remarks display column for non-NET products and bDetail for NET.
                            // Each named column must exist, or SetOrdinal throws and the partly
                            // arranged table is returned through the catch.
                            dsres.Tables[0].Columns["sCAARemarks1"].SetOrdinal(0);
                        }
                        else 
                        {
                            dsres.Tables[0].Columns["bDetail"].SetOrdinal(0);
                        }
                        dsres.Tables[0].Columns["sSIPId"].SetOrdinal(1);
                        dsres.Tables[0].Columns["sBasketName"].SetOrdinal(2);
                        dsres.Tables[0].Columns["sSymbol"].SetOrdinal(3);
                        if (Constants.RequestProduct.ePlatform == ReqProduct || Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct
                                || Constants.RequestProduct.OtherProducts == ReqProduct)
                        {
                            dsres.Tables[0].Columns["sStatusName1"].SetOrdinal(4);
                        }
                        else 
                        {
                            dsres.Tables[0].Columns["sStatusName"].SetOrdinal(4);
                        }
                        dsres.Tables[0].Columns["sTransactionType"].SetOrdinal(5);
                        dsres.Tables[0].Columns["sAssetType"].SetOrdinal(6);
                        dsres.Tables[0].Columns["sInvestmentType"].SetOrdinal(7);
                        dsres.Tables[0].Columns["sFrequencyName"].SetOrdinal(8);
                        dsres.Tables[0].Columns["sFrequencyDetails"].SetOrdinal(9);
                        dsres.Tables[0].Columns["nNoOfInstallments"].SetOrdinal(10);
                        if (Constants.RequestProduct.ePlatform == ReqProduct || Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct
                                || Constants.RequestProduct.OtherProducts == ReqProduct)
                        {
                            dsres.Tables[0].Columns["dtCreatedDate1"].SetOrdinal(11);
                        }
                        else
                        {
                            dsres.Tables[0].Columns["dtCreatedDate"].SetOrdinal(11);
                        }                        
                        dsres.Tables[0].Columns["dtFrequencyStartDate"].SetOrdinal(12);
                        dsres.Tables[0].Columns["dtInstallmentDate"].SetOrdinal(13);
                        dsres.Tables[0].Columns["bModify"].SetOrdinal(14);
                        dsres.Tables[0].Columns["bView"].SetOrdinal(15);
                        dsres.Tables[0].Columns["bStop"].SetOrdinal(16);
                        dsres.Tables[0].Columns["sModifiedBy"].SetOrdinal(17);
                        dsres.Tables[0].Columns["nInvestmentValue1"].SetOrdinal(18);
                        dsres.Tables[0].Columns["nCurrentValue"].SetOrdinal(19);
                        dsres.Tables[0].Columns["nOverall"].SetOrdinal(20);
                        dsres.Tables[0].Columns["sCreatedByProduct"].SetOrdinal(21);
                        dsres.Tables[0].Columns["sModifiedByProduct"].SetOrdinal(22);
                        dsres.Tables[0].Columns["nInvestedVal"].SetOrdinal(23);
                        dsres.Tables[0].Columns["sCAARemarks"].SetOrdinal(24);
                        dsres.Tables[0].Columns["nLTP1"].SetOrdinal(25);
                        dsres.Tables[0].Columns["nCapPrice1"].SetOrdinal(26);
                        // For non-NET products the arranged columns get display headers. The three
                        // action flags become "Action", "Action1" and "Action2" for modify, view
                        // and stop. The raw and helper columns are then removed, leaving only the
                        // renamed ones and the untouched rest.
                        if (Constants.RequestProduct.ePlatform == ReqProduct || Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct
                                || Constants.RequestProduct.OtherProducts == ReqProduct)
                        {
                            dsres.Tables[0].Columns["sCAARemarks1"].ColumnName = "Remarks";
                            dsres.Tables[0].Columns["sSIPId"].ColumnName = "SIP Unique ID";
                            dsres.Tables[0].Columns["sBasketName"].ColumnName = "Basket Name";
                            dsres.Tables[0].Columns["sSymbol"].ColumnName = "Scrip/Scheme Name";
                            dsres.Tables[0].Columns["sStatusName1"].ColumnName = "Status";
                            dsres.Tables[0].Columns["sTransactionType"].ColumnName = "Transaction Type";
                            dsres.Tables[0].Columns["sInvestmentType"].ColumnName = "Type";
                            dsres.Tables[0].Columns["sAssetType"].ColumnName = "Asset Class";
                            dsres.Tables[0].Columns["sFrequencyName"].ColumnName = "Frequency Type";
                            dsres.Tables[0].Columns["sFrequencyDetails"].ColumnName = "Frequency Details";
                            dsres.Tables[0].Columns["nNoOfInstallments"].ColumnName = "No of Installments";
                            dsres.Tables[0].Columns["dtCreatedDate1"].ColumnName = "Request Date";
                            dsres.Tables[0].Columns["dtFrequencyStartDate"].ColumnName = "Start Date";
                            dsres.Tables[0].Columns["dtInstallmentDate"].ColumnName = "Next Execution Date";
                            dsres.Tables[0].Columns["bModify"].ColumnName = "Action";
                            dsres.Tables[0].Columns["bView"].ColumnName = "Action1";
                            dsres.Tables[0].Columns["bStop"].ColumnName = "Action2";
                            dsres.Tables[0].Columns["sModifiedBy"].ColumnName = "Last Modified By";
                            dsres.Tables[0].Columns["nInvestmentValue1"].ColumnName = "Investment Value";
                            dsres.Tables[0].Columns["nCurrentValue"].ColumnName = "Current Value";
                            dsres.Tables[0].Columns["nOverall"].ColumnName = "Overall Gain/Loss";
                            dsres.Tables[0].Columns["sCreatedByProduct"].ColumnName = "Initiated From";
                            dsres.Tables[0].Columns["sModifiedByProduct"].ColumnName = "Modified From";
                            dsres.Tables[0].Columns["nInvestedVal"].ColumnName = "QUANTITY";
                            dsres.Tables[0].Columns.Remove("sLoginUserId");
                            dsres.Tables[0].Columns.Remove("nInvestmentValue");
                            dsres.Tables[0].Columns.Remove("sLoginGroupId");
                            dsres.Tables[0].Columns.Remove("dtCreatedDate");
                            dsres.Tables[0].Columns.Remove("sStatusName");
                            dsres.Tables[0].Columns.Remove("sCAARemarks");
                            dsres.Tables[0].Columns.Remove("bDetail");
                            dsres.Tables[0].Columns.Remove("nLTP1");
                            dsres.Tables[0].Columns.Remove("nCapPrice1");
                            dsres.Tables[0].Columns.Remove("nLTP");
                            dsres.Tables[0].Columns.Remove("nCapPrice");
                        }
                        else
                        {
                            // NET keeps the original column names and the nLTP1 and nCapPrice1
                            // display columns, and drops the other helper columns and the raw LTP
                            // and cap.
                            dsres.Tables[0].Columns.Remove("dtCreatedDate1");
                            dsres.Tables[0].Columns.Remove("sStatusName1");
                            dsres.Tables[0].Columns.Remove("sCAARemarks1");
                            dsres.Tables[0].Columns.Remove("nLTP");
                            dsres.Tables[0].Columns.Remove("nCapPrice");
                        }

                    }
                }
            catch(Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetOrderBookDetails", ex);
            }
            // This may be null if the first query failed, or partly reshaped if a later step
            // threw.
            return dsres;
        }

        /// <summary>
        /// Reorders a dash-separated date from month-day-year to day-month-year and pads the month
        /// to two digits. For example, "3-15-yyyy" becomes "15-03-yyyy". The day is taken as
        /// exactly the two characters after the first dash, so the input needs a two-digit day.
        /// </summary>
        public static string ConvertToNormalDate(string strInputDate)
        {
            string strmonth = strInputDate.Substring(0, strInputDate.IndexOf(Convert.ToString('-')));
            string dt = strInputDate.Substring(strInputDate.IndexOf(Convert.ToString('-')) + 1, 2);
            string yr = strInputDate.Substring(strInputDate.LastIndexOf(Convert.ToString('-')) + 1);
            return dt.PadLeft(2, '0').Trim() + Convert.ToString('-') + strmonth.PadLeft(2, '0').Trim() + Convert.ToString('-') + yr.Trim();
        }

        /// <summary>
        /// Changes one SIP's status, then returns the refreshed order book using the order-book
        /// filters sent with the request, not the new status. For new statuses 2 and 3 it also
        /// sends a notification.
        /// </summary>
        public static WebGenericResponse ModifyOrderStatus(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            DataSet dsData = null;
            int nStatus = 0;
            bool bFlag = false;
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            string strOtherProdUserId = string.Empty;
            string strOtherProdGroupId = string.Empty;
            try
            {
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                strTemplateId_Req = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.TEMPLATE_ID).Trim();
                string strSipId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_SIP_ID).ToString()).Trim();                
                string strAsset = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_ASSET_TYPE).ToString()).Trim();
                string strStatus = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_STATUS_TYPE).ToString()).Trim();
                string strTransactionType = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_TRANSACTION_TYPE).ToString()).Trim();
                string strFromDT = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_FROM_DT).ToString()).Trim();
                string strToDT = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_TO_DT).ToString()).Trim();
                string strDateType = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_DATE_TYPE).ToString()).Trim();
                string strInvestedBy = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_INVESTED_BY)).Trim();
                string strQuantityOrValue = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_QUANTITY)).Trim();
                string strSymbol = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_SYMBOL)).Trim();
                string strOrderBookStatus = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_ORDER_BOOK_STATUS)).Trim();
                string strOrderBookTransactionType = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.EQSIP_ORDER_BOOK_TRANSACTION_TYPE)).Trim();
                string strManagerIP = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.MANAGER_IP)).Trim();

                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    strOtherProdGroupId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        bFlag = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        bFlag = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    bFlag = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                }
                if (bFlag == true && webResponse.ResponseStatus)
                {
                    // The status change is written before the book is reloaded, so the returned
                    // book already reflects it.
                    dbWebAdmin.ExecuteNonQuery("stp_WAEQSIPInsertAndUpdateOrderStatus", strSipId,
                      Convert.ToInt32(strStatus), strUserId_Req);

                    // The order-book status and transaction-type filters are separate fields from
                    // the new status and transaction type, so the book comes back with the same
                    // view the user had.
                    dsData = GetOrderBookDetails(ReqProduct, strUserId_Req, strGroupId, strOtherProdUserId, strOtherProdGroupId, strAsset, strOrderBookStatus, 
                        strOrderBookTransactionType, strFromDT, strToDT, strDateType, objTemplate, strManagerIP);
                    if (dsData != null)
                        webResponse = CommonMethods.GetProcessHTMLDataSet(dsData);
                    // New status 2 sends notification type "4", which SendEbuzzNotification labels
                    // as cancelled, and status 3 sends type "5", labelled as stopped. Here the raw
                    // transaction-type value is passed and most detail fields are empty.
                    if ((Convert.ToString(2) == strStatus) || (Convert.ToString(3) == strStatus))
                    {
                        SendEbuzzNotification(
                            (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strUserId_Req : strOtherProdUserId,
                            (Constants.RequestProduct.NET == ReqProduct || Constants.RequestProduct.ePlatform == ReqProduct) ? strGroupId : strOtherProdGroupId,
                            strTransactionType, strInvestedBy, strSymbol, strQuantityOrValue, (Convert.ToString(2) == strStatus) ? "4" : "5",
                            strSipId, "", "", "", "", "", 0,
                            "", "");
                    }
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetSystematicOrderBook", ex);
            }

            return webResponse;
        }

        /// <summary>
        /// Returns one SIP's header (table 0) and its installment executions (table 1), converting
        /// traded price and amount out of hundredths. For non-NET products it also gives both
        /// tables display headers.
        /// </summary>
        public static WebGenericResponse GetSystematicDetailedOrderBook(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            DataSet dsData = null;
            int nStatus = 0;
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            bool bResult = false;
            string strOtherProdUserId = string.Empty;
            string strOtherProdGroupId = string.Empty;

            try
            {
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                strTemplateId_Req = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.TEMPLATE_ID).Trim();
                string strSIPId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_SIP_ID).ToString()).Trim();
                string strOrderDetailsId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_SIP_ORDER_DETAILS_ID).ToString()).Trim();

                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    strOtherProdGroupId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        bResult = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                }
                if (bResult == true && webResponse.ResponseStatus)
                {
                    // The parameters are the SIP id, the order-details id as Int32, and the
                    // requesting user. The code reads Tables[1], so the procedure is expected to
                    // return at least two tables.
                    dsData = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPGetSystematicDetailedOrderBook", strSIPId, Convert.ToInt32(strOrderDetailsId), strUserId_Req);
                    if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[1].Rows.Count > 0)
                    {
                        dsData.Tables[1].Columns.Add(new DataColumn("nTradedPrice1", typeof(string)));
                        dsData.Tables[1].Columns.Add(new DataColumn("nAmount1", typeof(string)));

                        for (int i = 0; i < dsData.Tables[1].Rows.Count; i++)
                        {
                            // Traded price and amount are divided by 100 and padded the same way
                            // as the order book. For example, 9950 becomes "99.5", then "99.50".
                            dsData.Tables[1].Rows[i]["nTradedPrice1"] = (Convert.ToDouble(dsData.Tables[1].Rows[i]["nTradedPrice"]) / 100); // Traded Price is sent as *100 in the NS reply
                            dsData.Tables[1].Rows[i]["nAmount1"] = (Convert.ToDouble(dsData.Tables[1].Rows[i]["nAmount"]) / 100);
                            if (!Convert.ToString(dsData.Tables[1].Rows[i]["nTradedPrice1"]).Contains('.'))
                            {
                                dsData.Tables[1].Rows[i]["nTradedPrice1"] = (dsData.Tables[1].Rows[i]["nTradedPrice1"] + ".00");
                            }
                            else
                            {
                                if (Convert.ToString(dsData.Tables[1].Rows[i]["nTradedPrice1"]).Substring(Convert.ToString(dsData.Tables[1].Rows[i]["nTradedPrice1"]).IndexOf('.') + 1).Length > 1)
                                    dsData.Tables[1].Rows[i]["nTradedPrice1"] = dsData.Tables[1].Rows[i]["nTradedPrice1"];
                                else if (Convert.ToString(dsData.Tables[1].Rows[i]["nTradedPrice1"]).Substring(Convert.ToString(dsData.Tables[1].Rows[i]["nTradedPrice1"]).IndexOf('.') + 1).Length > 0)
                                    dsData.Tables[1].Rows[i]["nTradedPrice1"] = (dsData.Tables[1].Rows[i]["nTradedPrice1"] + "0");
                            }
                            if (!Convert.ToString(dsData.Tables[1].Rows[i]["nAmount1"]).Contains('.'))
                            {
                                dsData.Tables[1].Rows[i]["nAmount1"] = (dsData.Tables[1].Rows[i]["nAmount1"] + ".00");
                            }
                            else
                            {
                                if (Convert.ToString(dsData.Tables[1].Rows[i]["nAmount1"]).Substring(Convert.ToString(dsData.Tables[1].Rows[i]["nAmount1"]).IndexOf('.') + 1).Length > 1)
                                    dsData.Tables[1].Rows[i]["nAmount1"] = dsData.Tables[1].Rows[i]["nAmount1"];
                                else if (Convert.ToString(dsData.Tables[1].Rows[i]["nAmount1"]).Substring(Convert.ToString(dsData.Tables[1].Rows[i]["nAmount1"]).IndexOf('.') + 1).Length > 0)
                                    dsData.Tables[1].Rows[i]["nAmount1"] = (dsData.Tables[1].Rows[i]["nAmount1"] + "0");
                            }
                            if (Constants.RequestProduct.ePlatform == ReqProduct || Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct
                                || Constants.RequestProduct.OtherProducts == ReqProduct)
                            {
                                dsData.Tables[1].Rows[i]["sRemarks"] = Convert.ToString(dsData.Tables[1].Rows[i]["sRemarks"]).Replace(";<br>", ";");
                            }
                        }
                        
                        // The raw hundredths columns are dropped once their display copies are
                        // filled, so callers see only "nTradedPrice1" and "nAmount1".
                        dsData.Tables[1].Columns.Remove("nTradedPrice");
                        dsData.Tables[1].Columns.Remove("nAmount");
                    }

                    // Non-NET products get header names on table 0. On table 1, nOrderPrice is
                    // dropped, nine columns are placed in a fixed order from 0 to 8, and the
                    // columns are renamed.
                    if (Constants.RequestProduct.ePlatform == ReqProduct || Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct
                                || Constants.RequestProduct.OtherProducts == ReqProduct)
                    {
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            dsData.Tables[0].Columns["sSIPId"].ColumnName = "SIP Id";
                            dsData.Tables[0].Columns["sBasketName"].ColumnName = "Basket Name";
                            dsData.Tables[0].Columns["sTransactionType"].ColumnName = "Transaction Type";
                            dsData.Tables[0].Columns["sFrequencyName"].ColumnName = "Frequency Type";
                            dsData.Tables[0].Columns["nNoOfInstallments"].ColumnName = "No Of Installments";
                        }
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[1].Rows.Count > 0)
                        {
                            dsData.Tables[1].Columns.Remove("nOrderPrice");
                            dsData.Tables[1].Columns["nInstallmentNo"].SetOrdinal(0);
                            dsData.Tables[1].Columns["sSymbol"].SetOrdinal(1);
                            dsData.Tables[1].Columns["sExchangeName"].SetOrdinal(2);
                            dsData.Tables[1].Columns["nOrderQty"].SetOrdinal(3);
                            dsData.Tables[1].Columns["nTradedQty"].SetOrdinal(4);
                            dsData.Tables[1].Columns["nTradedPrice1"].SetOrdinal(5);
                            dsData.Tables[1].Columns["nAmount1"].SetOrdinal(6);
                            dsData.Tables[1].Columns["dtTransactionDate"].SetOrdinal(7);
                            dsData.Tables[1].Columns["sRemarks"].SetOrdinal(8);
                            dsData.Tables[1].Columns["nInstallmentNo"].ColumnName = "Installment No";
                            dsData.Tables[1].Columns["sSymbol"].ColumnName = "Scrip /Scheme";
                            dsData.Tables[1].Columns["sExchangeName"].ColumnName = "Exchange";
                            dsData.Tables[1].Columns["nOrderQty"].ColumnName = "Order Qty";
                            dsData.Tables[1].Columns["nTradedQty"].ColumnName = "Traded Qty";
                            dsData.Tables[1].Columns["nTradedPrice1"].ColumnName = "Traded Price";
                            dsData.Tables[1].Columns["nAmount1"].ColumnName = "Amount";
                            dsData.Tables[1].Columns["sRemarks"].ColumnName = "Remarks";
                            dsData.Tables[1].Columns["dtTransactionDate"].ColumnName = "Transaction Date";
                        }
                    }

                    webResponse = CommonMethods.GetProcessHTMLDataSet(dsData);
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetSystematicOrderBook", ex);
            }

            return webResponse;
        }

        /// <summary>
        /// Checks a SIP order's raw fields in a fixed order and returns the first failure message,
        /// or an empty string when the order passes. The numeric checks come first, then the start
        /// date for new SIPs, then the database validation message, and last the scrip check, whose
        /// failure overrides the database message. Any exception produces "Unable to validate order
        /// details".
        /// </summary>
        public static string ValidateOrderEntry(string strTokenNo, int nMktSegId, string strSeries, string strSymbol,
            string strLTP, string strInvestedBy, string strQuantityOrValue, string strCapPrice, string strFrequencyType, string strFrequencyDays,
            string strFrequencyWeek, string strFreqStartDT, string strNoOfInstallment, string strStatus, string strBasketName,
            string strFrequencyDayName, string strFrequencyWeekType, string strFrequencySpecificDt, string strMonthlyFrequencyOpt, int nTransactionType, SITemplate objTemplate, string strSIPID)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            DataSet dsres = new DataSet();
            try
            {
                // Only 1 and 2 are accepted. An empty or non-numeric value throws and becomes the
                // generic failure message.
                if (Convert.ToInt32(strInvestedBy) != 1 && Convert.ToInt32(strInvestedBy) != 2)
                {
                    strResponse = "Kindly check Invested By";
                    return strResponse;
                }

                // Invested by 1 needs a whole-number quantity from 1 to 99999. Int32.TryParse
                // rejects "10.5" as well as text, and both get the decimal message.
                if (Convert.ToInt32(strInvestedBy) == 1)
                {
                    if (strQuantityOrValue != "")
                    {
                        if (!Int32.TryParse(strQuantityOrValue, out _))
                        {
                            return "Quantity should not contain decimal";
                        }
                        else if (Convert.ToInt32(strQuantityOrValue) < 1 || (Convert.ToInt32(strQuantityOrValue) > 99999))
                        {
                            return "Quantity must be between 1 and  99999";
                        }
                    }
                    else
                    {
                        return "Enter Quantity";
                    }
                }
                else if (Convert.ToInt32(strInvestedBy) == 2)
                {
                    // Invested by 2 needs a whole-number value from 0 to 9999999. That upper bound
                    // keeps the later ×100 scaling inside Int32.
                    if (strQuantityOrValue != "")
                    {
                    if (!Int32.TryParse(strQuantityOrValue, out _))
                    {
                        return "Value should not contain decimal";
                    }
                    else if (Convert.ToInt32(strQuantityOrValue) < 0 || (Convert.ToInt32(strQuantityOrValue) > 9999999))
                        {
                            return "Value must be between 0 and 9999999";
                        }
                    }
                    else
                    {
                        return "Enter Value";
                    }
                }
                
                if (strCapPrice != "")
                {
                    if (!Double.TryParse(strCapPrice, out _))
                    {
                        return "Cap Price must be a number";
                    }
                }

                // A cap must be at most 999999.99 with no more than two decimals. For example,
                // "12.345" has three digits after the dot and is rejected.
                if (strCapPrice != "")
                {
                    if (Convert.ToDouble(strCapPrice) > 999999.99)
                    {
                        return "Cap Price should be less than 999999.99";
                    }
                    else if (strCapPrice.IndexOf('.') > 0 && (strCapPrice.Substring(strCapPrice.IndexOf('.') + 1).Length > 2))
                    {
                        return "Cap Price should be up to 2 decimal";
                    }
                }

                // For value orders the cap may not exceed the value. Both are compared unscaled,
                // as typed.
                if (Convert.ToInt32(strInvestedBy) == 2 && strCapPrice != "" && strQuantityOrValue != "")
                {
                    if (Convert.ToDouble(strCapPrice) > Convert.ToDouble(strQuantityOrValue))
                    {
                        return "Cap Price should not be greater than value";
                    }
                }

                // The installment count is required and must parse as Int32. Its size is not
                // limited here.
                if (strNoOfInstallment != "")
                {
                    if (!Int32.TryParse(strNoOfInstallment, out _))
                    {
                        return "Installment must be a number";
                    }
                }
                else
                {
                    return "Enter No. of Installments";
                }

                // Only new orders, where the SIP id is empty, have their start date checked. It is
                // parsed as an en-IN date (day before month) and may not fall before today. An
                // unparseable date throws and gets the generic message.
                if (strFreqStartDT != "" && strSIPID == "")
                {
                    if (DateTime.Parse(strFreqStartDT, new CultureInfo("en-IN")).Date < DateTime.Now.Date)
                    {
                        return "Start date should not be less than today's date";
                    }
                }

                // The first cell of the first returned row becomes the pending result. It is not
                // returned at once, so a failing scrip check below can still replace it.
                dsres = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPValidateOrderEntry", Convert.ToInt32(strTokenNo), nMktSegId, strSeries, strSymbol, nTransactionType, strFreqStartDT);
                if (dsres.Tables.Count > 0)
                {
                    if (dsres.Tables[0].Rows.Count > 0)
                    {
                        strResponse = Convert.ToString(dsres.Tables[0].Rows[0][0]);
                    }
                }
                
                // The scrip is checked against the template's OM connection, with the segment id
                // converted to its number as text.
                string ocCon = objTemplate.OMConString;
                if (!IsValidScrip(Convert.ToString(nMktSegId), strTokenNo, strSymbol, ocCon))
                {
                    return "Invalid Scrip";
                }

            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                strResponse = "Unable to validate order details";
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "ValidateOrderEntry", ex);
            }
            return strResponse;
        }

        /// <summary>
        /// Reports a scrip as valid when segment, code and symbol are all non-empty and
        /// stp_IsValidScrip does not return "0". The symbol is upper-cased for the query. Any empty
        /// argument gives false without touching the database.
        /// </summary>
        public static bool IsValidScrip(string strSegmentId, string strCode, string strSymbol, string strConnectionString)
        {
            string ocDBSql = strConnectionString;
            bool retVal = false;

            if (strSegmentId.Length > 0 && strCode.Length > 0 && strSymbol.Length > 0)
            {
                Database oOMDB = DatabaseFactory.CreateDatabase(ocDBSql, true);
                // Convert.ToString turns a null scalar into an empty string, which is not "0", so
                // only an explicit "0" counts as invalid.
                if (Convert.ToString(oOMDB.ExecuteScalar("stp_IsValidScrip", strSegmentId, strCode, strSymbol.ToUpper())) == "0")
                    retVal = false;
                else
                    retVal = true;
            }

            return retVal;
        }
        /// <summary>
        /// Maps one segment number to another through the fixed table below. For example, "3" gives
        /// "8" and "36" gives "67108864". Any number not in the table, or any input that fails to
        /// parse, gives "1".
        /// </summary>
        public static string ConvertToMappedSegmentId(string sSegId)
        {
            try
            {
                switch (Convert.ToInt32(sSegId))
                {
                    case 1: return (1).ToString();
                    case 2: return (2).ToString();
                    case 36: return (67108864).ToString();
                    case 3: return (8).ToString();
                    case 4: return (4).ToString();
                    case 5: return (16).ToString();
                    case 6: return (32).ToString();
                    case 7: return (64).ToString();
                    case 8: return (128).ToString();
                    case 9: return (256).ToString();
                    case 10: return (257).ToString();
                    case 11: return (1024).ToString();
                    case 12: return (1025).ToString();
                    case 15: return (512).ToString();
                    case 16: return (4096).ToString();
                    case 17: return (8192).ToString();
                    case 18: return (16384).ToString();
                    case 13: return (2048).ToString();
                    case 14: return (2049).ToString();
                    case 38: return (268435456).ToString();
                    case 39: return (268435457).ToString();
                    case 21: return (65536).ToString();
                    case 22: return (65537).ToString();
                    case 25: return (262144).ToString();
                    case 26: return (262145).ToString();
                    case 19: return (32768).ToString();
                    case 20: return (32769).ToString();
                    case 33: return (536870912).ToString();
                    case 37: return (134217728).ToString();
                    case 31: return (524288).ToString();
                    case 32: return (1048576).ToString();
                    case 27: return (2097152).ToString();
                    case 28: return (2097153).ToString();
                    case 34: return (8388608).ToString();
                    default: return (1).ToString();
                }
            }
            catch (Exception ex)
            {
                return (1).ToString();
            }
        }

        /// <summary>
        /// Looks up matching scrip symbols for the given node, segment, scrip type, symbol and
        /// series. Unlike the other handlers, it resolves the template straight from the node id
        /// and always uses the NET session check.
        /// </summary>
        public static WebGenericResponse GetScripSymbols(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
                     
            try
            {
                // The request is read as "key=value" pairs separated by "|". A duplicate key, or a
                // pair with no "=", throws and goes to the catch.
                Dictionary<string, string> dicRqst = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strNNetNodeID = GenericMethods.FindDictionaryVal(dicRqst, Convert.ToString((int)Constants.RequestParams.NNET_NODE_ID)).Trim();
                string strMktSegId = GenericMethods.FindDictionaryVal(dicRqst, Convert.ToString((int)Constants.RequestParams.MARKET_SEGMENT_ID)).Trim();
                string strScript_Type = GenericMethods.FindDictionaryVal(dicRqst, Convert.ToString((int)Constants.RequestParams.SCRIP_TYPE)).Trim();
                string strSymbol = GenericMethods.FindDictionaryVal(dicRqst, Convert.ToString((int)Constants.RequestParams.SYMBOL)).Trim();
                string strSeries = GenericMethods.FindDictionaryVal(dicRqst, Convert.ToString((int)Constants.RequestParams.SERIES)).Trim();
                SITemplate objTemplate = GenericMethods.GetSITemplateObject(strNNetNodeID);
                if (objTemplate != null)
                {
                    int nStatus;
                    // No template means no session check and no lookup, and nothing sets
                    // ResponseStatus false in that case.
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus))
                    {
                        strResponse = Scrip.GetScripSymbolsForEQSIP(strNNetNodeID, string.Empty, strScript_Type, strSymbol, strMktSegId, strSeries);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                        webResponse.ResponseCode = nStatus;
                        webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                    }
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                webResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripSymbols", ex);
            }
            // This runs on every path, so ResponseString always ends as strResponse. That replaces
            // any SE1 or NNSL140 message set above with the lookup result, or with an empty string
            // when no lookup ran.
            webResponse.ResponseString = strResponse;
            return webResponse;
        }

        /// <summary>
        /// Returns one scrip's last traded price, converted for display, as the response string. It
        /// returns "0" when the market data has no row.
        /// </summary>
        public static WebGenericResponse GetLTPDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            DataSet dsData = new DataSet();
            int nStatus = 0;
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            bool bResult = false;
            string strOtherProdUserId = string.Empty;
            string strOtherProdGroupId = string.Empty;
            DataSet dsRes = null;
            try
            {
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                // An unknown segment code maps to 0 and is still sent in the market-data request.
                int nMktSegId = GetMarketSegmentId(CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.MARKET_SEGMENT_ID).Trim());
                // Unlike the other handlers, the template id and token are not trimmed here.
                strTemplateId_Req = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.TEMPLATE_ID));
                string strToken = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_SCRIP_TOKEN));

                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    strOtherProdGroupId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        bResult = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                }
                if (bResult == true && webResponse.ResponseStatus)
                {
                    // The request holds a single Sequence element with the segment and token, in
                    // the same shape that GetOrderBookDetails builds for many rows.
                    XElement strMWStructure = new XElement("ScripDetails",
                        new XElement("Sequence",
                            new XAttribute("SegmentId", nMktSegId),
                            new XAttribute("Token", strToken)
                      ));
                    // objTemplate can be null here only for OtherProducts requests, whose session
                    // check does not need a template. Those requests then read from the configured
                    // feed connection.
                    if (objTemplate != null)
                    {
                        dsRes = TradingBL.MWProcess.GetMWDataSet(strMWStructure.ToString(), objTemplate.OFConString);
                    }
                    else
                    {
                        dsRes = TradingBL.MWProcess.GetMWDataSet(strMWStructure.ToString(), GenericConfigManager.ODINFEED_CONN_STRING);
                    }
                    if (dsRes != null && dsRes.Tables.Count > 0 && dsRes.Tables[0].Rows.Count > 0)
                    {
                        // The raw last traded price is converted with the row's own segment id and
                        // decimal locator, so the decimal placement follows what the feed reports
                        // for that scrip.
                        webResponse.ResponseString = TradingBL.CommonMethods.ConvertToRe(dsRes.Tables[0].Rows[0]["nLastTradedPrice"].ToString(), Convert.ToInt32(dsRes.Tables[0].Rows[0]["nMarketSegmentId"]), dsRes.Tables[0].Rows[0]["nDecimalLocator"].ToString());
                    }
                    else
                    {
                        webResponse.ResponseString = "0";
                    }
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetLTPDetails", ex);
            }

            return webResponse;
        }

        /// <summary>
        /// Returns one SIP request's stored fields for display, converting LTP and cap price, and
        /// value-based amounts, out of hundredths.
        /// </summary>
        public static WebGenericResponse GetSIPRequestDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse webResponse = new WebGenericResponse();
            string strResponse = string.Empty;
            DataSet dsData = new DataSet();
            int nStatus = 0;
            SITemplate objTemplate = null;
            string strTemplateId_Req = string.Empty;
            bool bResult = false;
            string strOtherProdUserId = string.Empty;
            string strOtherProdGroupId = string.Empty;

            try
            {
                string strUserId_Req = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.USER_ID)).Trim();
                string strGroupId = CommonMethods.FindValue(strRequest, Convert.ToString((int)Constants.RequestParams.GROUP_ID)).Trim();
                strTemplateId_Req = CommonMethods.FindValue(strRequest, (int)Constants.RequestParams.TEMPLATE_ID).Trim();
                string strSIPId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_SIP_ID).ToString()).Trim();
                string strOrderDetailsId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.EQSIP_SIP_ORDER_DETAILS_ID).ToString()).Trim();

                if (Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    strOtherProdUserId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_USER_ID).ToString()).Trim();
                    strOtherProdGroupId = CommonMethods.FindValue(strRequest, ((int)Constants.RequestParams.OTHER_PROD_GROUP_ID).ToString()).Trim();
                }

                if (strTemplateId_Req == "" && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strOtherProdUserId);
                }

                objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                if (objTemplate == null && Constants.RequestProduct.NET != ReqProduct)
                {
                    strTemplateId_Req = GetTemplateId(ReqProduct, strUserId_Req);
                    objTemplate = GenericMethods.GetSITemplateObject(strTemplateId_Req);
                }

                if (Constants.RequestProduct.NET == ReqProduct)
                {
                    if (null != objTemplate)
                    {
                        bResult = NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out nStatus);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.ePlatform == ReqProduct) || (Constants.RequestProduct.eDiet == ReqProduct) || (Constants.RequestProduct.eApps == ReqProduct))
                {
                    if (null != objTemplate)
                    {
                        bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                    }
                    else
                    {
                        webResponse.ResponseStatus = false;
                    }
                }
                else if ((Constants.RequestProduct.OtherProducts == ReqProduct))
                {
                    bResult = User.CheckDietUserSession(strOCTransactionId, Convert.ToString(ReqProduct), strUserId_Req, strGroupId);
                }
                if (bResult == true && webResponse.ResponseStatus)
                {
                    // The code reads row 0 of table 0 directly, so an unknown SIP with no row
                    // throws. That is logged and returned as a failed response.
                    dsData = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPGetSIPRequestDetails", strSIPId, strOrderDetailsId, strUserId_Req);
                    dsData.Tables[0].Rows[0]["nLTP"] = Convert.ToString(Convert.ToDouble(dsData.Tables[0].Rows[0]["nLTP"]) / 100); // LTP and Value should be divided by 100 as it is sent as *100 in the request
                    dsData.Tables[0].Rows[0]["nCapPrice"] = Convert.ToString(Convert.ToDouble(dsData.Tables[0].Rows[0]["nCapPrice"]) / 100);
                    // The amount in nInvestedBy is divided by 100 only when nInvestedBy1 is "2".
                    // Quantity-based requests keep their whole number.
                    if (Convert.ToString(dsData.Tables[0].Rows[0]["nInvestedBy1"]) == "2")
                    {
                        dsData.Tables[0].Rows[0]["nInvestedBy"] = Convert.ToString(Convert.ToDouble(dsData.Tables[0].Rows[0]["nInvestedBy"]) / 100);
                    }

                    webResponse = CommonMethods.GetProcessHTMLDataSet(dsData);
                }
                else
                {
                    webResponse.ResponseStatus = false;
                    webResponse.ResponseCode = nStatus;
                    webResponse.ResponseString = MsgManager.GetMsgCodeValue("SE1");
                }
            }
            catch (Exception ex)
            {
                webResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("EQSIPDataFetcher.cs", "GetSystematicOrderBook", ex);
            }

            return webResponse;
        }
        #endregion
        /// <summary>
        /// Maps the three segment codes "NSEEQ", "BSEEQ" and "MSEEQ" to 1, 8 and 512. Any other
        /// string, including empty, gives 0.
        /// </summary>
        public static int GetMarketSegmentId(string strMarketSegmentId)
        {
            int nMarketSegmentId = 0;

            switch (strMarketSegmentId)
            {
                case "NSEEQ": nMarketSegmentId = 1; break;
                case "BSEEQ": nMarketSegmentId = 8; break;
                case "MSEEQ": nMarketSegmentId = 512; break;
            }
            return nMarketSegmentId;
        }
        /// <summary>
        /// Stores an XML record of sent messages through stp_WAEQSIPMessageLog. Failures are
        /// written to the plain error log and never reach the caller.
        /// </summary>
        public static void LogMessage(string strSIPList)
        {
            try
            {
                dbWebAdmin.ExecuteNonQuery("stp_WAEQSIPMessageLog", strSIPList);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIPDataFetcher.cs", "LogMessage", ex.Message);
            }
        }
        /// <summary>
        /// Finds a template id for non-NET products by user id, from the sTemplateId of the first
        /// returned row. It returns an empty string for NET, for no rows, or on any error, and
        /// callers then try another id or fail the template check.
        /// </summary>
        private static string GetTemplateId(Constants.RequestProduct ReqProduct, string strUserID)
        {
            string strTemplateId = string.Empty;
            DataTable dtData = null;
            try
            {
                if (Constants.RequestProduct.ePlatform == ReqProduct || Constants.RequestProduct.eDiet == ReqProduct || Constants.RequestProduct.eApps == ReqProduct || Constants.RequestProduct.OtherProducts == ReqProduct)
                {
                    dtData = dbWebAdmin.ExecuteDataSet("stp_WAEQSIPGetTemplateIdForOtherProducts", strUserID).Tables[0];
                    if (dtData != null && dtData.Rows.Count > 0)
                    {
                        strTemplateId = Convert.ToString(dtData.Rows[0]["sTemplateId"]);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIPDataFetcher.cs", "GetTemplateId", ex.Message);
            }
            return strTemplateId;
        }
        /// <summary>
        /// Builds a 19-field, pipe-separated message describing a SIP event and sends it with the
        /// "MSMQ" and "EQUITYSIP" arguments. Only when that send returns 0 does it record the
        /// message through LogMessage. All exceptions are logged and swallowed, so a notification
        /// problem never changes the caller's response.
        /// </summary>
        private static void SendEbuzzNotification(string strUserID, string strGroupID,
            string strTransactionType, string strInvestedBy, string strScripName, string strQuantityOrValue,
            string strNotificationType, string strSIPId, 
            string strMktSegId, string strSeries, string strCapPrice, string strFrequency, string strStartDate,
            int nTotalInstallments, string strCreatedByProduct, string strModifiedByProduct)
        {
            try
            {
                string strMessageType = string.Empty;

                StringBuilder strEbuzzMsg = new StringBuilder();
                strEbuzzMsg.Append(strNotificationType);           //1
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strUserID);              //2
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strGroupID);             //3
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strTransactionType); //4
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strScripName);       //5
                strEbuzzMsg.Append("|");
                // Field 6 is the invested-by name when the value matches one of the three
                // EQSIPInvestedBy members. Otherwise the raw value is passed through.
                if (strInvestedBy == Convert.ToString((int)Constants.EQSIPInvestedBy.Quantity))
                    strEbuzzMsg.Append("Quantity");
                else if (strInvestedBy == Convert.ToString((int)Constants.EQSIPInvestedBy.Value))
                    strEbuzzMsg.Append("Value");
                else if (strInvestedBy == Convert.ToString((int)Constants.EQSIPInvestedBy.Weightage))
                    strEbuzzMsg.Append("Weightage");
                else
                {
                    strEbuzzMsg.Append(strInvestedBy);  //6
                }
                strEbuzzMsg.Append("|");
                // Value amounts arrive in hundredths and are divided with integer arithmetic. For
                // example, "250000" is sent as 250000 / 100 = 2500.
                if (strInvestedBy == Convert.ToString((int)Constants.EQSIPInvestedBy.Value))
                {
                    strEbuzzMsg.Append(Convert.ToInt32(strQuantityOrValue) / 100);
                }
                else
                {
                    strEbuzzMsg.Append(strQuantityOrValue); //7
                }
                strEbuzzMsg.Append("|");
                // Field 8 is today's date as day, full month name and year, with the month name
                // taken from the current culture.
                strEbuzzMsg.Append(System.DateTime.Now.Day.ToString() + "-" + DateTime.Now.ToString("MMMM") + "-" + System.DateTime.Now.Year.ToString());
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(""); //9
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append("");   //10
                strEbuzzMsg.Append("|");

                strEbuzzMsg.Append(strSIPId);   //11
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strMktSegId); //12
                strEbuzzMsg.Append("|");  
                strEbuzzMsg.Append(strSeries);  //13
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strCapPrice); //14
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strFrequency); //15
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strStartDate); //16
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(Convert.ToString(nTotalInstallments)); //17
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strCreatedByProduct); //18
                strEbuzzMsg.Append("|");
                strEbuzzMsg.Append(strModifiedByProduct); //19
                // Only notification types "1", "4" and "5" get a message-type label. Any other
                // type is logged with an empty label.
                if (strNotificationType == "1")
                {
                    strMessageType = "Systematic Order Request Submission";
                }
                else if (strNotificationType == "4")
                {
                    strMessageType = "Systematic Order Request Cancelled";
                }
                else if (strNotificationType == "5")
                {
                    strMessageType = "Systematic Order Request Stopped";
                }

                if (Message.SendEQAndMFSIPMessage(GenericConfigManager.WEBADMIN_CONN_STRING, strEbuzzMsg.ToString(), "MSMQ", "EQUITYSIP") == 0)
                {
                    LogMessage(new XElement("EQSIPList",
                      new XElement("SIP",
                      new XAttribute("sSIPId", strSIPId),
                      new XAttribute("dtMessageDateTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                      new XAttribute("sEbuzzMsg", Convert.ToString(strEbuzzMsg)),
                      new XAttribute("sMsgType", strMessageType))).ToString());
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIPDataFetcher.cs", "SendEbuzzNotification", ex.Message);
            }
        }

        #region Holiday Checking
        /// <summary>
        /// Moves a date forward past consecutive non-business days read from the database, and
        /// returns the first date that is not listed. If the holiday list cannot be loaded, the
        /// date comes back unchanged.
        /// </summary>
        public static DateTime GetHolidaysStatus(DateTime dtDateToCheck)
        {
            DataTable dtHolidayMaster = null;
            DataRow[] drHolidayFilter = null;
            try
            {
                if (null == dtHolidayMaster)
                {
                    dtHolidayMaster = GetNonBusinessDays();
                }
                String strDayToCheck = dtDateToCheck.DayOfWeek.ToString().ToUpper();
                String strDateToCheck = dtDateToCheck.ToString("MM/dd/yyyy");
                if ((null != dtHolidayMaster) && (dtHolidayMaster.Rows.Count > 0))
                {

                    // The list is re-checked once per holiday row, and each hit moves the date
                    // forward by one day. For example, if the date and the next day are both
                    // listed, the result is two days later. A run longer than the row count cannot
                    // occur, since every day in a run is itself a row.
                    for (int i = 0; i < dtHolidayMaster.Rows.Count; i++)
                    {
                        // The date is matched as an "MM/dd/yyyy" literal in the filter against
                        // dtNonBusinessDate, so the comparison is by calendar day.
                        drHolidayFilter = dtHolidayMaster.Select("dtNonBusinessDate = '" + strDateToCheck + "'");
                        if ((null != drHolidayFilter) && (drHolidayFilter.Length > 0))
                        {
                            dtDateToCheck = dtDateToCheck.AddDays(1);
                            strDateToCheck = dtDateToCheck.ToString("MM/dd/yyyy");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIPDataFetcher", "GetHolidaysStatus", ex.Message);
            }
            return dtDateToCheck;
        }

        /// <summary>
        /// Returns the table it was given unchanged. When given null, it loads the non-business
        /// days from the web admin database and returns the first table, or null if the query
        /// returns no tables or fails.
        /// </summary>
        public static DataTable GetNonBusinessDays(DataTable dtHolidayMaster = null)
        {
            try
            {
                if (null == dtHolidayMaster)
                {
                    DataSet dsHolidayMaster = new DataSet();
                    dsHolidayMaster = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAEQSIPGetNonBusinessDays");
                    if (null != dsHolidayMaster && dsHolidayMaster.Tables.Count > 0 &&
                         dsHolidayMaster.Tables.Count > 0)
                    {
                        dtHolidayMaster = dsHolidayMaster.Tables[0];
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("EQSIPDataFetcher", "GetNonBusinessDays", ex.Message);
            }
            return dtHolidayMaster;


        }
        #endregion Holiday Checking
    }
}
