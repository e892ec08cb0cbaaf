/*
 * Validates payment gateway hold and release requests, reads and saves per-manager product
 * priority settings, and fronts the bank-list, account-list and hold-transaction lookups for
 * callers that send a dictionary of named fields. Most methods split a pipe-delimited request
 * string by position, run stored procedures through Enterprise Library's DatabaseFactory against
 * the PG connection or the template's OM connection, and report the outcome in a
 * NetNetSL.WebGenericResponse. The dictionary-based methods resolve a User, rebuild the positional
 * pipe string that the lower-level PGDataFetcher methods expect, and then serialize the returned
 * DataSet to JSON in ResponseObject. GetPGAXISHOLDTransaction chains a broker-code lookup, a
 * mapped-bank lookup and TBABOBTransaction, which performs an HTTP GET against a link carrying
 * Base64-encoded bank details. Exceptions raised inside each method's try block are logged through
 * ErrorLogInfo and returned as a failed response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary;
using FT.GenericBL;
using FT.Constant;
using GenericDBManipulation;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT.TradingBL;
using System.Net;
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace WEBBL
{
    public partial class PGDataFetcher
    {

        /// <summary>
        /// Request fields by position: 0 and 1 are the main manager client and group ids, 2 and 3
        /// the user ids, 4 and 5 booleans, 6 the user info passed to GetSITemplateObject, 7 the
        /// client id, 8 the release amount and 9 the product name. The request fails when the
        /// session check fails, when the amount exceeds the available balance, or when it exceeds
        /// today's release amount.
        /// </summary>
        public static NetNetSL.WebGenericResponse ValidateReleaseTransaction(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResult = new NetNetSL.WebGenericResponse();

            // Parsing runs before the try block, so a request with fewer than ten fields, or a
            // non-boolean or non-numeric value at 4, 5 or 8, throws out of the method instead of
            // returning a failed response.
            string[] strArray = strRequest.Split(Convert.ToChar("|"));
            string strResponse = string.Empty;

            DataSet dsResult = new DataSet();

            string strMainManagerClientID = strArray[0];
            string strMainManagerGroupID = strArray[1];

            string strUserClientID = strArray[2];
            string strUserGroupID = strArray[3];

            bool blnIsOCOrder = Convert.ToBoolean(strArray[4]);
            bool blnEncOrderToken = Convert.ToBoolean(strArray[5]);

            string strUserInfo = strArray[6];
            string strClientID = strArray[7];
            double dAmount = Convert.ToDouble(strArray[8]);
            string strProductName = strArray[9];
            try
            {
                FT.GenericBL.SITemplate itemSITemplate = GenericMethods.GetSITemplateObject(strUserInfo);
                int nMessageCode = 0;
                // If the session check fails, ResponseCode carries the message code and the method
                // returns at once, so no hold-validity suffix is appended.
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, itemSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out nMessageCode))
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseCode = nMessageCode;
                    return objResult;
                }

                string strclientid = strClientID;

                // The date is formatted as MM/dd/yyyy so that fixed substrings can pick out month,
                // day and year. For example, month 12, day 5 and year Y give Y*10000 + 1200 + 5, a
                // yyyyMMdd number that is then used as both the from and the to bound.
                string strdate = DateTime.Now.ToString("MM/dd/yyyy");
                // Maps the product name to the code string the stored procedures expect: "MF"
                // becomes "2", "IPO" becomes "3", and anything else becomes "1".
                string strproductno = GetProductCode(strProductName);
                int releasefromMonth = Convert.ToInt32(strdate.Substring(0, 2));
                int releasefromDate = Convert.ToInt32(strdate.Substring(3, 2));
                long releasefromYear = Convert.ToInt32(strdate.Substring(6, 4)) * 100 * 100 + (releasefromMonth * 100) + releasefromDate;
                string strobjectheld = "Exec stp_PGGetTodaysReleaseAmount '" + strMainManagerClientID + "', '" + strMainManagerGroupID + "', ";
                strobjectheld += "'" + strclientid + "', " + releasefromYear + ", " + releasefromYear + ", '" + strproductno + "' ";


                int inObjectHeld = 0;
                // Returns today's released total for this manager, client and product from the PG
                // database. The same day number fills both date parameters, so the range covers
                // today only.
                object objTodaysReleaseAmount = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true).ExecuteScalar("stp_PGGetTodaysReleaseAmount", new object[] { strMainManagerClientID, strMainManagerGroupID, strclientid, releasefromYear, releasefromYear, strproductno });
                if (inObjectHeld != 0)
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Error occured during validation.";
                    return objResult;
                }

                double dAvailableBalance = 0;

                DataTable table = new DataTable();
                string strsp = "Exec stp_PGGetAvailableBalance '" + strproductno.Trim() + "', '" + strMainManagerClientID + "', " + "'S', '" + strMainManagerGroupID + "'";
                // Available balance comes from the OM database named by the user's template, not
                // from the PG connection used for today's release amount.
                DataSet OObjResultDataSet = DatabaseFactory.CreateDatabase(itemSITemplate.OMConString, true).ExecuteDataSet("stp_PGGetAvailableBalance", new object[] { strproductno.Trim(), strMainManagerClientID, "S", strMainManagerGroupID });
                // A null result or a result with no tables sets the flag, so the next check
                // returns the generic validation error.
                if (OObjResultDataSet != null && OObjResultDataSet.Tables.Count > 0)
                    table = OObjResultDataSet.Tables[0];
                else
                    inObjectHeld = 1;

                if (inObjectHeld != 0)
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Error occured during validation.";
                    return objResult;
                }
                // nAmount is stored in hundredths, so it is divided by 100: a stored 150000
                // becomes a balance of 1500. If the first table has no rows, Rows[0] throws and
                // the catch block handles it.
                dAvailableBalance = Convert.ToDouble(table.Rows[0]["nAmount"].ToString()) / 100;

                if (dAmount > dAvailableBalance)
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Amount marked for Release is greater than the amount available in the selected product, Please contact Administrator";
                    return objResult;
                }

                // The scalar is compared as returned, without dividing by 100. Convert.ToInt64
                // turns a null object into 0, which rejects any positive amount, and throws on
                // DBNull, which sends control to the catch block.
                if (dAmount > Convert.ToInt64(objTodaysReleaseAmount))
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Amount marked for Release is greater than the amount transferred today, Please contact Administrator";
                    return objResult;
                }
            }
            catch (Exception ex)
            {
                // After a caught exception, execution still falls through to the hold-validity
                // append below.
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occured during validating hold transaction";
                FT.TradingBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "ValidateReleaseTransaction", ex);
            }

            // Reached after all checks pass or after the catch block. It appends "|True" or
            // "|False" from ValidateHoldTransacton for the main manager ids, so callers have to
            // split ResponseString on the last pipe.
            objResult.ResponseString = objResult.ResponseString + "|" + PGDataFetcher.ValidateHoldTransacton(strMainManagerClientID, strMainManagerGroupID).ToString();
            return objResult;
        }

        /// <summary>
        /// To retrieve the product code based on product name.
        /// </summary>
        public static string GetProductCode(string strProductName)
        {
            string strProductCode = string.Empty;
            // The match is exact and case-sensitive, so "mf" or a null name falls to the default
            // code "1".
            switch (strProductName)
            {
                case "MF":
                    strProductCode = "2";
                    break;
                case "IPO":
                    strProductCode = "3";
                    break;
                default:
                    strProductCode = "1";
                    break;
            }
            return strProductCode;
        }

        /// <summary>
        /// Returns true only when stp_PGGetOTACDetails, called with the configured OTAC expiry time
        /// and failure-attempt limit, returns at least one row whose first IsValidHold value is 1.
        /// An empty table, a DBNull that makes Convert.ToInt32 throw, or any database error all
        /// return false.
        /// </summary>
        public static bool ValidateHoldTransacton(string strClientId, string strGroupId)
        {
            bool blnIsValidHoldTransaction = false;
            DataTable dtOTACDetails = new DataTable("OTACDetails");
            String sp1 = string.Empty;
            String sp = string.Empty;
            try
            {
                sp1 = "Exec stp_PGGetOTACDetails '" + strClientId + "','" + strGroupId + "'," + PGConfigManager.PG_ING_OTAC_EXPIRY_TIME + "," + PGConfigManager.OTAC_FAILUREATTEMPTS;
                dtOTACDetails = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteDataSet("stp_PGGetOTACDetails", new object[] { strClientId, strGroupId, PGConfigManager.PG_ING_OTAC_EXPIRY_TIME, PGConfigManager.OTAC_FAILUREATTEMPTS }).Tables[0];
                if (dtOTACDetails.Rows.Count > 0 && Convert.ToInt32(dtOTACDetails.Rows[0]["IsValidHold"]) == 1)
                {
                    blnIsValidHoldTransaction = true;
                }
            }
            catch (Exception ex)
            {
                blnIsValidHoldTransaction = false;
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "ValidateHoldTransacton", ex);
            }
            return blnIsValidHoldTransaction;
        }

        /// <summary>
        /// The request is "managerClientId|managerGroupId". On success ResponseString lists one
        /// "name$code" entry per row, joined by pipes, for example "Equity$1|MF$2". When there are
        /// no rows, ResponseStatus stays false and ResponseString is not set.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetUsersPrioritySettings(string strRequest, string strOCToken, bool EncOCToken, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResult = new NetNetSL.WebGenericResponse();
            objResult.ResponseStatus = false;
            string strMainManagerClientID, strMainManagerGroupID;
            string strProducts = "";
            try
            {
                strMainManagerClientID = strRequest.Split('|')[0];
                strMainManagerGroupID = strRequest.Split('|')[1];

                // The stored procedure's parameters are the client id, a literal "Y" and the group
                // id, in that order.
                DataSet dsPriority = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteDataSet("stp_GetPGPrioritySettings", new object[] { strMainManagerClientID, "Y", strMainManagerGroupID });
                if (dsPriority != null && dsPriority.Tables.Count > 0 && dsPriority.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsPriority.Tables[0].Rows.Count; i++)
                    {
                        // A separator is written before every row except the first, so the string
                        // has no leading or trailing pipe.
                        if (i != 0)
                            strProducts += "|";
                        strProducts += dsPriority.Tables[0].Rows[i]["sProductName"].ToString() + "$" + dsPriority.Tables[0].Rows[i]["nProductCode"].ToString();
                    }

                    objResult.ResponseStatus = true;
                    objResult.ResponseString = strProducts;
                }

            }
            catch (Exception ex)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occured fetching priority settings";
                FT.TradingBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetUsersPrioritySettings", ex);
            }
            return objResult;
        }

        /// <summary>
        /// The request is "managerClientId|managerGroupId|priorityString". The third field is
        /// passed to stp_InsertPGPrioritySettings unchanged, so it must not contain a pipe of its
        /// own, because anything after another pipe would be dropped.
        /// </summary>
        public static NetNetSL.WebGenericResponse SetUsersPrioritySettings(string strRequest, string strOCToken, bool EncOCToken, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResult = new NetNetSL.WebGenericResponse();
            objResult.ResponseStatus = false;
            try
            {
                string strMainManagerClientID = strRequest.Split('|')[0];
                string strMainManagerGroupID = strRequest.Split('|')[1];
                string strPriorityQueryString = strRequest.Split('|')[2];

                // ExecuteNonQuery returns the affected row count, and only a count of exactly 1 is
                // treated as success. Any other count, including -1 when the procedure suppresses
                // counts, gives "Unable to save priority settings". Convert.ToInt16 throws for
                // counts above 32767.
                int dbAsyncResult = Convert.ToInt16(DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true).ExecuteNonQuery("stp_InsertPGPrioritySettings", new object[] { strMainManagerClientID, strMainManagerGroupID, strPriorityQueryString }));
                if (dbAsyncResult == 1)
                    objResult.ResponseStatus = true;
                else
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Unable to save priority settings";
                }

            }
            catch (Exception ex)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occured while saving priority settings";
                FT.TradingBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetUsersPrioritySettings", ex);
            }
            return objResult;
        }

        /// <summary>
        /// Needs at least eleven pipe fields: 0 to 6 as in ValidateReleaseTransaction, 7 the bank
        /// id, 8 the amount, 9 the product id and 10 a URL-encoded return URL. An optional field 11
        /// is read as a reference number. GetPGAXISHOLDTransaction sends the user unique id in that
        /// twelfth slot.
        /// </summary>
        public static NetNetSL.WebGenericResponse TBABOBTransaction(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResult = new NetNetSL.WebGenericResponse();
            string strResponse = string.Empty;

            DataSet dsResult = new DataSet();
            try
            {
                string[] strArray = strRequest.Split(Convert.ToChar("|"));
                string strMainManagerClientID = strArray[0];
                string strMainManagerGroupID = strArray[1];

                string strUserClientID = strArray[2];
                string strUserGroupID = strArray[3];

                bool blnIsOCOrder = Convert.ToBoolean(strArray[4]);
                bool blnEncOrderToken = Convert.ToBoolean(strArray[5]);

                string strUserInfo = strArray[6];
                string strBankId = strArray[7];
                double dAmount = Convert.ToDouble(strArray[8]);
                string strProductID = strArray[9];
                string strReturnURL = strArray[10];
                // The URL arrives encoded so that any pipes or reserved characters inside it do
                // not break the pipe split above. It is decoded here before it is used as the
                // request target.
                strReturnURL = System.Web.HttpUtility.UrlDecode(strReturnURL);
                string strReferenceNo = string.Empty;
                if (strArray.Length > 11)
                {
                    strReferenceNo = strArray[11];
                }

                FT.GenericBL.SITemplate itemSITemplate = GenericMethods.GetSITemplateObject(strUserInfo);
                int nMessageCode = 0;

                // The REST session check, unlike the WCF check in ValidateReleaseTransaction, also
                // receives the manager ids, the reference number and the encrypted order token
                // flag from field 5.
                if (!NetNetSession.CheckAndUpdatRestSession(strOCToken, itemSITemplate, EncOCToken, ReqProduct, strOCTransactionId, false, "", out nMessageCode, strMainManagerClientID, strMainManagerGroupID, strReferenceNo, blnEncOrderToken))
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseCode = nMessageCode;
                    return objResult;
                }

                // CheckNetNetServiceConnection and CheckBOBTCPConnection each return an array in
                // which element 0 equal to "true" means the check passed. On failure, element 1
                // becomes the response message.
                string[] strArray1 = CheckNetNetServiceConnection(itemSITemplate.OMIP);
                if (strArray1[0] == "true")
                {
                    string[] strArray2 = CheckBOBTCPConnection(strBankId);
                    if (strArray2[0] == "true")
                    {
                        string url = strReturnURL;
                        //Connection to BOB server
                        ServicePointManager.ServerCertificateValidationCallback -= CustomCertificateValidation;
                        ServicePointManager.ServerCertificateValidationCallback += CustomCertificateValidation;
                        HttpWebRequest hReq = (HttpWebRequest)WebRequest.Create(new Uri(url));
                        hReq.Method = "GET";
                        hReq.ContentType = "application/x-www-form-urlencoded";
                        hReq.UserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; CK={CVxk71YSfgiE6+6P6ftT7lWzblrdvMbRqavYf/6OcMIH8wfE6iK7TNkcwFAsxeChX7qRAlQhvPWso3KI6Jthvnvls9scl+OnAEhsgv+tuvs=}; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
                        // GetResponse throws a WebException for non-success HTTP status codes and
                        // for connection failures. That exception lands in the catch block with
                        // the generic "Error occured while making request." message.
                        HttpWebResponse hRes = (HttpWebResponse)hReq.GetResponse();
                        BinaryReader reader = new BinaryReader(hRes.GetResponseStream());
                        byte[] data;
                        string s = "";
                        // The body is read in 4096-byte chunks until ReadBytes returns an empty
                        // array. Each chunk is decoded as ASCII, so any byte above 127 becomes
                        // '?'.
                        while ((data = reader.ReadBytes(4096)).Length > 0)
                        {
                            s = s + ASCIIEncoding.ASCII.GetString(data);
                        }
                        reader.Close();
                        hRes.Close();
                        // An empty body leaves ResponseStatus and ResponseString as they were, so
                        // a success needs a non-empty reply, which is returned trimmed.
                        if (s != "")
                        {
                            objResult.ResponseStatus = true;
                            objResult.ResponseString = s.Trim();
                        }

                    }
                    else
                    {
                        objResult.ResponseStatus = false;
                        objResult.ResponseString = strArray2[1];
                    }

                }
                else
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = strArray1[1];
                }
            }
            catch (Exception ex)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occured while making request.";
                FT.TradingBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "TBABOBTransaction", ex);
            }

            return objResult;
        }

        /// <summary>
        /// Accepts a server certificate only when SslPolicyErrors is None, so any name mismatch,
        /// chain error or missing certificate makes the TLS handshake, and with it the request,
        /// fail.
        /// </summary>
        private static bool CustomCertificateValidation(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors error)
        {
            return error == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
		///  To Get PG ProductDetails
		/// </summary>
		public static NetNetSL.WebGenericResponse GetPGProductDetails(Dictionary<string, string> dctRequest)
        {
            // Needs the GroupId, UserId and SesionID keys; a missing key throws
            // KeyNotFoundException, which the catch block turns into "Failed to get records".
            // Builds the eight-field string
            // userId|groupId|groupCode|managerVersion|true|true|templateId|uniqueId, then
            // serializes only the first table of the DataSet that is returned.
            string strTemplateId, strManagerVersion, strUserIdfrToken, strGroupIdfrToken, strUserQueryString;
            string strGroupId = string.Empty;
            string strUserCode = string.Empty;
            string strDealerId = string.Empty;
            string strDealerGroupId = string.Empty;
            string strRequestUserUniqueId = string.Empty;
            FT.Constant.Constants.RequestProduct ReqProduct = 0;
            NetNetSL.WebGenericResponse objResult = new NetNetSL.WebGenericResponse();
            User objUser = null;
            try
            {
                strGroupId = dctRequest["GroupId"].ToString();
                objUser = new User(dctRequest["UserId"].ToString(), strGroupId, true, true);
                strTemplateId = objUser.UserInfo.TemplateId;
                strManagerVersion = objUser.ManagerVersion;
                strTemplateId = objUser.UserInfo.TemplateId;
                // Without FEProductCode, ReqProduct stays 0 and the unique id stays empty. With
                // it, a RestAPISession request that names both a dealer id and a dealer group id
                // uses the dealer's UserUniqueId, and every other request uses the user's own.
                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    ReqProduct = FT.TradingBL.CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));
                    if (dctRequest.ContainsKey("DealerID"))
                    {
                        strDealerId = Convert.ToString(dctRequest["DealerID"]);
                    }
                    if (dctRequest.ContainsKey("DealerGroupID"))
                    {
                        strDealerGroupId = Convert.ToString(dctRequest["DealerGroupID"]);
                    }

                    if (ReqProduct == FT.Constant.Constants.RequestProduct.RestAPISession && !string.IsNullOrEmpty(strDealerId) && !string.IsNullOrEmpty(strDealerGroupId))
                    {
                        User objDealerUser = new User(strDealerId, strDealerGroupId, false, true, "", "");
                        strRequestUserUniqueId = objDealerUser.UserUniqueId;
                    }
                    else
                    {
                        strRequestUserUniqueId = objUser.UserUniqueId;
                    }
                }
                strUserIdfrToken = objUser.UserId;
                strGroupIdfrToken = objUser.UserCode;
                strUserCode = objUser.GroupCode;
                string strBankId = "";

                bool blnIsOCOrder = false;
                strUserQueryString = strUserIdfrToken + "|" + strGroupId + "|" + strUserCode + "|" + strManagerVersion + "|" + "true|true|" + strTemplateId + "|" + strRequestUserUniqueId;
                string strFromRest = Convert.ToString(dctRequest["SesionID"]);
                // The bank id passed here is always empty. SesionID is read with Convert.ToString,
                // but a missing key still throws because the dictionary indexer runs first.
                objResult = PGDataFetcher.GetToBrokerAccountProductList(strUserQueryString, strFromRest, blnIsOCOrder, ReqProduct, strBankId);
                if (objResult.ResponseStatus)
                {
                    // Json.NET writes a DataTable as an array of objects keyed by column name. If
                    // ResponseObject is not a DataSet, the cast throws and the catch block reports
                    // a failure.
                    string strResult = JsonConvert.SerializeObject(((DataSet)objResult.ResponseObject).Tables[0]);
                    objResult.ResponseObject = strResult;
                }

            }
            catch (Exception ex)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetPGProductDetails Error Message: ", ex);
            }
            // On success the message is cleared, because the data travels as a JSON string in
            // ResponseObject.
            if (objResult.ResponseStatus)
            {
                objResult.ResponseString = string.Empty;
            }

            return objResult;
        }
        /// <summary>
		///  To Get Bank List of PG 
		/// </summary>
		public static NetNetSL.WebGenericResponse GetPGBankListDetails(Dictionary<string, string> dctRequest)
        {
            // Same user and dealer resolution as GetPGProductDetails, but ProductID is also
            // required, and the ten-field string puts the product id at index 7 and an empty bank
            // id at index 8. The whole DataSet is serialized, which Json.NET writes as an object
            // with one array per table name.
            string strTemplateId, strManagerVersion, strUserIdfrToken, strGroupIdfrToken, strUserQueryString;
            string strGroupId = string.Empty;
            string strUserCode = string.Empty;
            string strDealerId = string.Empty;
            string strDealerGroupId = string.Empty;
            string strRequestUserUniqueId = string.Empty;
            FT.Constant.Constants.RequestProduct ReqProduct = 0;
            NetNetSL.WebGenericResponse objResult = new NetNetSL.WebGenericResponse();
            User objUser = null;
            try
            {
                strGroupId = dctRequest["GroupId"].ToString();
                objUser = new User(dctRequest["UserId"].ToString(), strGroupId, true, true);
                strTemplateId = objUser.UserInfo.TemplateId;
                strManagerVersion = objUser.ManagerVersion;
                strTemplateId = objUser.UserInfo.TemplateId;
                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    ReqProduct = FT.TradingBL.CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));
                    if (dctRequest.ContainsKey("DealerID"))
                    {
                        strDealerId = Convert.ToString(dctRequest["DealerID"]);
                    }
                    if (dctRequest.ContainsKey("DealerGroupID"))
                    {
                        strDealerGroupId = Convert.ToString(dctRequest["DealerGroupID"]);
                    }

                    if (ReqProduct == FT.Constant.Constants.RequestProduct.RestAPISession && !string.IsNullOrEmpty(strDealerId) && !string.IsNullOrEmpty(strDealerGroupId))
                    {
                        User objDealerUser = new User(strDealerId, strDealerGroupId, false, true, "", "");
                        strRequestUserUniqueId = objDealerUser.UserUniqueId;
                    }
                    else
                    {
                        strRequestUserUniqueId = objUser.UserUniqueId;
                    }
                }
                strUserIdfrToken = objUser.UserId;
                strGroupIdfrToken = objUser.UserCode;
                strUserCode = objUser.GroupCode;
                string strProductID = dctRequest["ProductID"].ToString();
                string strBankId = "";

                bool blnIsOCOrder = false;
                strUserQueryString = strUserIdfrToken + "|" + strGroupId + "|" + strUserCode + "|" + strManagerVersion + "|" + "true|true|" + strTemplateId + "|" + strProductID + "|" + strBankId + "|" + strRequestUserUniqueId;
                string strFromRest = dctRequest["SesionID"].ToString();
                objResult = PGDataFetcher.GetBankListForSelectedProduct(strUserQueryString, strFromRest, blnIsOCOrder, ReqProduct, strBankId);
                if (objResult.ResponseStatus)
                {
                    string strResult = JsonConvert.SerializeObject(((DataSet)objResult.ResponseObject));
                    objResult.ResponseObject = strResult;
                }

            }
            catch (Exception ex)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetPGBankListDetails Error Message: ", ex);
            }
            if (objResult.ResponseStatus)
            {
                objResult.ResponseString = string.Empty;
            }

            return objResult;
        }
        /// <summary>
		///  To Get BankAccountList
		/// </summary>
		public static NetNetSL.WebGenericResponse GetPGGetBankAccountList(Dictionary<string, string> dctRequest)
        {
            // Builds an eleven-field string ending productId|bankId|DIET|uniqueId. ProductID and
            // BankID are required keys, "DIET" is a fixed payment product, and an empty hold flag
            // is passed to GetBankAccountList.
            string strPaymentProduct = "DIET";
            string strTemplateId, strManagerVersion, strUserIdfrToken, strGroupIdfrToken, strUserQueryString;
            string strGroupId = string.Empty;
            string strUserCode = string.Empty;
            string strDealerId = string.Empty;
            string strDealerGroupId = string.Empty;
            string strRequestUserUniqueId = string.Empty;
            FT.Constant.Constants.RequestProduct ReqProduct = 0;
            NetNetSL.WebGenericResponse objResult = new NetNetSL.WebGenericResponse();
            User objUser = null;
            try
            {
                strGroupId = dctRequest["GroupId"].ToString();
                objUser = new User(dctRequest["UserId"].ToString(), strGroupId, true, true);
                strTemplateId = objUser.UserInfo.TemplateId;
                strPaymentProduct = "DIET";
                strManagerVersion = objUser.ManagerVersion;
                strTemplateId = objUser.UserInfo.TemplateId;
                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    ReqProduct = FT.TradingBL.CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));
                    if (dctRequest.ContainsKey("DealerID"))
                    {
                        strDealerId = Convert.ToString(dctRequest["DealerID"]);
                    }
                    if (dctRequest.ContainsKey("DealerGroupID"))
                    {
                        strDealerGroupId = Convert.ToString(dctRequest["DealerGroupID"]);
                    }

                    if (ReqProduct == FT.Constant.Constants.RequestProduct.RestAPISession && !string.IsNullOrEmpty(strDealerId) && !string.IsNullOrEmpty(strDealerGroupId))
                    {
                        User objDealerUser = new User(strDealerId, strDealerGroupId, false, true, "", "");
                        strRequestUserUniqueId = objDealerUser.UserUniqueId;
                    }
                    else
                    {
                        strRequestUserUniqueId = objUser.UserUniqueId;
                    }
                }
                strUserIdfrToken = objUser.UserId;
                strGroupIdfrToken = objUser.UserCode;
                strUserCode = objUser.GroupCode;
                string strProductID = dctRequest["ProductID"].ToString();
                string strBankId = dctRequest["BankID"].ToString();

                string strIsHOLD = "";
                bool blnIsOCOrder = false;
                strUserQueryString = strUserIdfrToken + "|" + strGroupId + "|" + strUserCode + "|" + strManagerVersion + "|" + "true|true|" + strTemplateId + "|" + strProductID + "|" + strBankId + "|" + strPaymentProduct + "|" + strRequestUserUniqueId;
                string strFromRest = dctRequest["SesionID"].ToString();
                objResult = PGDataFetcher.GetBankAccountList(strUserQueryString, strFromRest, blnIsOCOrder, ReqProduct, strIsHOLD);
                if (objResult.ResponseStatus)
                {
                    string strResult = JsonConvert.SerializeObject(((DataSet)objResult.ResponseObject));
                    objResult.ResponseObject = strResult;
                }


            }
            catch (Exception ex)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetPGGetBankAccountList Error Message: ", ex);
            }
            if (objResult.ResponseStatus)
            {
                objResult.ResponseString = string.Empty;
            }

            return objResult;
        }
        /// <summary>
		///  To initiate a PG hold transaction for the selected bank
		/// </summary>
		public static NetNetSL.WebGenericResponse GetPGAXISHOLDTransaction(Dictionary<string, string> dctRequest)
        {
            string strTemplateId, strManagerVersion, strUserIdfrToken, strGroupIdfrToken, strUserQueryString;
            string strGroupId = string.Empty;
            string strUserCode = string.Empty;
            string strDealerId = string.Empty;
            string strDealerGroupId = string.Empty;
            string strRequestUserUniqueId = string.Empty;
            FT.Constant.Constants.RequestProduct ReqProduct = 0;
            NetNetSL.WebGenericResponse objResult = new NetNetSL.WebGenericResponse();
            User objUser = null;
            try
            {
                strGroupId = dctRequest["GroupId"].ToString();
                objUser = new User(dctRequest["UserId"].ToString(), strGroupId, true, true);
                strTemplateId = objUser.UserInfo.TemplateId;
                strManagerVersion = objUser.ManagerVersion;
                strTemplateId = objUser.UserInfo.TemplateId;
                if (dctRequest.ContainsKey("FEProductCode"))
                {
                    ReqProduct = FT.TradingBL.CommonMethods.GetRequestProduct(Convert.ToString(dctRequest["FEProductCode"]));
                    if (dctRequest.ContainsKey("DealerID"))
                    {
                        strDealerId = Convert.ToString(dctRequest["DealerID"]);
                    }
                    if (dctRequest.ContainsKey("DealerGroupID"))
                    {
                        strDealerGroupId = Convert.ToString(dctRequest["DealerGroupID"]);
                    }

                    if (ReqProduct == FT.Constant.Constants.RequestProduct.RestAPISession && !string.IsNullOrEmpty(strDealerId) && !string.IsNullOrEmpty(strDealerGroupId))
                    {
                        User objDealerUser = new User(strDealerId, strDealerGroupId, false, true, "", "");
                        strRequestUserUniqueId = objDealerUser.UserUniqueId;
                    }
                    else
                    {
                        strRequestUserUniqueId = objUser.UserUniqueId;
                    }
                }
                strUserIdfrToken = objUser.UserId;
                strGroupIdfrToken = objUser.UserCode;
                strUserCode = objUser.GroupCode;
                string strOMIP = objUser.UserInfo.OMIP;
                string strProductID = dctRequest["ProductID"].ToString();
                string strBankId = dctRequest["BankID"].ToString();
                string strProductName = dctRequest["ProductName"].ToString();
                string strAmount = dctRequest["Amount"].ToString();
                string strBankAccountNo = dctRequest["BankAccountNo"].ToString();
                string strAcctCustId = dctRequest["AcctCustId"].ToString();
                string strHoldRelease = dctRequest["HoldRelease"].ToString();

                // These three values are embedded in pipe-delimited strings below, so a pipe
                // inside them would shift every later field. The remaining fields go only into the
                // Base64 query string, so they are not checked here.
                if (strProductID.IndexOf('|') >= 0 || strBankId.IndexOf('|') >= 0 || strAmount.IndexOf('|') >= 0)
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Invalid request parameters.";
                    return objResult;
                }

                string strProduct = "Desktop";
                string strBrokerCode = "";
                string strOCTransactionId = "";

                bool blnIsOCOrder = false;
                string strFromRest = dctRequest["SesionID"].ToString();

                // A failed broker-code lookup does not stop the flow; it only leaves
                // BankBrokerCode empty in the query string.
                NetNetSL.WebGenericResponse objWebGenericResponse = PGDataFetcher.GetBrokerCode(strUserIdfrToken + "|" + strGroupId + "|" + strUserCode + "|" + strManagerVersion + "|" + "true|true|" + strTemplateId + "|" + strBankId + "|" + strRequestUserUniqueId, strFromRest, blnIsOCOrder, ReqProduct, strOCTransactionId);
                if (!objWebGenericResponse.ResponseStatus)
                {
                    strBrokerCode = "";
                }
                else
                {
                    strBrokerCode = objWebGenericResponse.ResponseString;
                }
                string strMappedBankId = "";

                NetNetSL.WebGenericResponse objWebGenericResponse11 = PGDataFetcher.GetMappedBankListForSelectedBank(strUserIdfrToken + "|" + strGroupId + "|" + strUserCode + "|" + strManagerVersion + "|" + "true|true|" + strTemplateId + "|" + strProductID + "|" + strBankId + "|" + strRequestUserUniqueId, strFromRest, blnIsOCOrder, ReqProduct, strOCTransactionId);
                if (objWebGenericResponse11.ResponseStatus && objWebGenericResponse11.ResponseObject != null)
                {
                    // The first row's sBankId packs several values joined by "#^#". After "#^#" is
                    // turned into a pipe and the string is split, index 1 becomes the bank id,
                    // which replaces the requested one, then the mapped bank id, agency id,
                    // block-third-party flag and bank group id. For example
                    // "a#^#b#^#c#^#d#^#e#^#f" gives b, c, d, e and f. Fewer than six parts, or an
                    // empty table, throws into the catch block.
                    string[] strbankArray = ((DataSet)objWebGenericResponse11.ResponseObject).Tables[0].Rows[0]["sBankId"].ToString().Replace("#^#", "|").Split('|');
                    strBankId = strbankArray[1];
                    strMappedBankId = strbankArray[2];
                    string strAgencyID = strbankArray[3];
                    string strBankBlockThirdParty = strbankArray[4];
                    string strBankGroupId = strbankArray[5];
                  
                    // Values are concatenated into the query string without per-value URL
                    // encoding, so an '&' or '=' inside a value changes how it is parsed later.
                    // The whole string is then ASCII-encoded, which turns non-ASCII characters
                    // into '?', and sent as the single Base64 parameter enct.
                    string returnUrl = "ProcessSendData.aspx?";
                    string bankDetails = "BankID=" + strBankId + "&AgencyID=";
                    bankDetails += strAgencyID + "&ProductId=" + strProductID + "&ProductName=";
                    bankDetails += strProductName + "&Amount=" + strAmount + "&BankGroupId=" + strBankGroupId;
                    bankDetails += "&UserID=" + strUserIdfrToken + "&UserGroupID=" + strGroupId;
                    bankDetails += "&Product=" + strProduct + "&ManagerId=" + strOMIP + "&BankAcctNo=";
                    bankDetails += strBankAccountNo + "&BlockThirdParty=" + strBankBlockThirdParty + "&BankBrokerCode=";
                    bankDetails += strBrokerCode + "&AccCustid=" + strAcctCustId + "&MappedBankId=" + strMappedBankId;
                    bankDetails += "&HoldRelease=" + strHoldRelease;

                    byte[] encodedDataasBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(bankDetails);
                    returnUrl += "enct=" + Convert.ToBase64String(encodedDataasBytes);
                    // The configured base link plus "PaymentGateway/ProcessSendData.aspx?enct=..."
                    // becomes the URL that TBABOBTransaction fetches. It is URL-encoded here so
                    // that the Base64 '+', '/' and '=' characters and the '?' survive as one pipe
                    // field, and TBABOBTransaction decodes it.
                    string strNewNetNetLink = GenericConfigManager.NewNetNetLink;
                    strNewNetNetLink += "PaymentGateway/";
                    // The twelve fields line up with TBABOBTransaction's positions: "true|true|"
                    // fills the two boolean slots, the template id fills the user-info slot, and
                    // the trailing user unique id is read there as the reference number.
                    objResult = PGDataFetcher.TBABOBTransaction(strUserIdfrToken + "|" 
                                                                + strGroupId + "|" 
                                                                + strUserCode + "|" 
                                                                + strManagerVersion + "|" 
                                                                + "true|true|" 
                                                                + strTemplateId + "|" 
                                                                + strBankId + "|" 
                                                                + strAmount + "|" 
                                                                + strProductID + "|" 
                                                                + HttpUtility.UrlEncode(strNewNetNetLink + returnUrl) + "|"
                                                                + strRequestUserUniqueId, strFromRest, blnIsOCOrder, ReqProduct, strOCTransactionId);
                }
                else
                {
                    // Copies the lookup's status and message. If the lookup reported success but
                    // returned no ResponseObject, the method returns a successful status with no
                    // bank transaction made.
                    objResult.ResponseStatus = objWebGenericResponse11.ResponseStatus;
                    objResult.ResponseString = objWebGenericResponse11.ResponseString;
                }

            }
            catch (Exception ex)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("DPDatafetcher.cs", "GetPGGetBankAccountList Error Message: ", ex);
            }

            return objResult;
        }

    }
}
