/*
 * Serves encrypted web requests for margin limits, exchange status flags, payout reports,
 * payment-gateway product and bank lists, and fund payout, allocation and withdrawal submissions,
 * wrapping each result in a WebGenericResponse. Most public methods decrypt the request, split it
 * on '|' and '=' into a tag dictionary, read tagged values, and resolve an SITemplate from the
 * request's token; the template supplies the connection strings for stored procedures and
 * payment-gateway helpers. Several overloads read extra fields and then call a fuller overload
 * with the same encrypted request, which decrypts it again. Results go back as delimited strings
 * in ResponseString or as a DataSet in ResponseObject.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FT.Constant;
using FT.GenericBL;
using FT.PGBL;
using FT.PGBL.PGRMS;
using FT.TradingBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using static FT.Constant.Constants;


namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Looks up the threshold, default margin and maximum exposure for one client, exchange,
        /// scrip and order shape. The text fields for side, product type and instrument type are
        /// mapped to integer codes before the stored procedure runs. The WCF session must pass its
        /// check before the database is touched. On success ResponseString holds three values
        /// joined by '|'. Any exception is caught and the response is returned as it stood at that
        /// point.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetCRPMarginsForScrip(string strRequest, RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse responseObject = new NetNetSL.WebGenericResponse();

            try
            {
                // The decrypted request is a '|' separated list of tag=value pairs, for example
                // "a=1|b=2", which becomes {a:"1", b:"2"}. ToDictionary throws on a repeated tag,
                // and y[1] throws on a segment without '='. A segment such as "k=x=y" keeps only
                // "x". Any of these failures lands in the catch below.
                string requestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = requestData.Split('|')
                    .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strUserId = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_LoggedUserId.ToString());
                string strOCToken = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_OCToken.ToString());
                // The login id is read under the literal key 4 rather than a named constant. It is
                // the value later passed to the session check.
                string strLoginId = GenericMethods.FindDictionaryVal(requestDictionary, 4.ToString());
                // The client code is read with CommonMethods.FindValue on the raw decrypted
                // string, not through the dictionary like the other fields.
                string strClientCode = CommonMethods.FindValue(requestData, Constants.TAG_CLIENTCODE);

                string strExchange = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_Exchange.ToString());
                string strScripId = GenericMethods.FindDictionaryVal(requestDictionary, Constants.TAG_SCRIPID.ToString());
                string strBuySell = GenericMethods.FindDictionaryVal(requestDictionary, Constants.TAG_BS.ToString());
                string ProductType = GenericMethods.FindDictionaryVal(requestDictionary, Constants.TAG_PRODUCTTYPE.ToString());
                string strInstrumentType = GenericMethods.FindDictionaryVal(requestDictionary, Constants.TAG_INSTRUMENTTYPE.ToString());

                int intBS = 0;
                int intPrdType = 0;
                int intMKTType = 0;

                // Only the exact text "BUY" gives 1. Every other value, including "buy" or an
                // empty string, is treated as sell and gives 2.
                intBS = (strBuySell == "BUY") ? 1 : 2;
                // Margin and intraday share code 1. The other recognised product types map to 2,
                // 4, 8 and 64. An unrecognised product type leaves intPrdType at 0, and that 0 is
                // passed to the stored procedure as is.
                if (ProductType == C_S_PRODUCTTYPE_MARGIN_TEXT || ProductType == C_S_PRODUCTTYPE_INTRADAY_TEXT)
                {
                    intPrdType = 1;
                }
                else if (ProductType == C_S_PRODUCTTYPE_DELIVERY_TEXT)
                {
                    intPrdType = 2;
                }
                else if (ProductType == C_S_PRODUCTTYPE_MP_TEXT)
                {
                    intPrdType = 4;
                }
                else if (ProductType == C_S_PRODUCTTYPE_MTF_TEXT)
                {
                    intPrdType = 8;
                }
                else if (ProductType == C_S_PRODUCTTYPE_PTST_TEXT)
                {
                    intPrdType = 64;
                }
                // The match is exact, so "EQUITIES" gives 1. Any other value starting with "FUT"
                // gives 2, for example "FUTIDX". Everything else gives 3, for example "OPTSTK".
                if (strInstrumentType == "EQUITIES")
                {
                    intMKTType = 1;
                }
                else if (strInstrumentType.Length > 2 && strInstrumentType.Substring(0, 3) == "FUT")
                {
                    intMKTType = 2;
                }
                else
                {
                    intMKTType = 3;
                }

                //default margin value set
                string strThreshold = "0";
                // These defaults stand when the procedure returns no row, so the response then
                // reads "0|0|0".
                string strDefaultMargin = "0";
                string strMaxExposure = "0";

                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCToken);
                if (objSITemplate != null)
                {
                    int intServerStatus = 0;
                    // The session check receives the login id and the template. If it fails,
                    // intServerStatus carries a status code that is copied into ResponseCode
                    // below.
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strLoginId, objSITemplate, false, ReqProduct, strOCTransactionId, out intServerStatus))
                    {
                        DataSet dsMarginInfo;
                        // Enterprise Library assigns these arguments to the procedure's parameters
                        // by position. Their order (client, exchange, scrip, side, product,
                        // market) must therefore match the procedure's parameter order.
                        dsMarginInfo = DatabaseFactory.CreateDatabase(objSITemplate.OMConString, true).ExecuteDataSet("stp_GetMarginInfoByMarketSegment", strClientCode, strExchange, strScripId, intBS, intPrdType, intMKTType);
                        // Tables[0] assumes the procedure returns at least one result set. Only
                        // the first row is read, and its values are taken by ordinal 0, 1 and 2.
                        if (dsMarginInfo.Tables[0].Rows.Count > 0)
                        {
                            strThreshold = Convert.ToString(dsMarginInfo.Tables[0].Rows[0][0]);
                            strDefaultMargin = Convert.ToString(dsMarginInfo.Tables[0].Rows[0][1]);
                            strMaxExposure = Convert.ToString(dsMarginInfo.Tables[0].Rows[0][2]);
                        }

                        // For a row of 10, 25 and 500 the response string is "10|25|500".
                        string strResponse = strThreshold + "|" + strDefaultMargin + "|" + strMaxExposure;
                        responseObject.ResponseString = strResponse;
                    }
                    else
                    {
                        // On a failed session ResponseString is not set, and the caller gets the
                        // status flag and code instead.
                        responseObject.ResponseStatus = false;
                        responseObject.ResponseCode = intServerStatus;
                    }
                }
            }
            catch (Exception exp)
            {

            }
            return responseObject;
        }


        /// <summary>
        /// Returns two status values for a client and exchange as "spos|preopen". They come from
        /// separate scalar queries on two databases: the profile database and the OM database. Both
        /// queries run only after the WCF session check passes. A failed session or an exception
        /// yields "|" with no values.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetSPOSStatusForMCXSXEQ(string strRequest, RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse responseObject = new NetNetSL.WebGenericResponse();

            try
            {
                string requestData = DecryptData(strRequest);

                // The same tag=value parsing applies here: a repeated tag or a segment without '='
                // throws into the catch.
                Dictionary<string, string> requestDictionary = requestData.Split('|')
                    .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strOCToken = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_OCToken.ToString());
                string strLoginId = GenericMethods.FindDictionaryVal(requestDictionary, 4.ToString());

                string strClientCode = CommonMethods.FindValue(requestData, Constants.TAG_CLIENTCODE);
                string strExchange = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_Exchange.ToString());

                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCToken);
                if (objSITemplate != null)
                {
                    int intServerStatus = 0;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strLoginId, objSITemplate, false, ReqProduct, strOCTransactionId, out intServerStatus))
                    {
                        // The third argument "1" is passed to the procedure as a fixed literal.
                        // Convert.ToString turns a null or DBNull scalar into an empty string, so
                        // a missing value shows up as an empty field rather than an error.
                        object sposstatus = DatabaseFactory.CreateDatabase(objSITemplate.OCProfileDBConString, true).ExecuteScalar("stp_GetMCXSXSPOSStatus", strClientCode, strExchange, "1");
                        
                        // This query goes to the OM connection, not the profile connection used
                        // for the first value. The two values are therefore read independently and
                        // can come from different stores.
                        object preopenstatus= DatabaseFactory.CreateDatabase(objSITemplate.OMConString, true).ExecuteScalar("stp_GetMCXSXPreOpenStatus", strClientCode, strExchange);                     

                        responseObject.ResponseString = Convert.ToString(sposstatus) + "|" + Convert.ToString(preopenstatus);
                        responseObject.ResponseStatus = true;
                    }
                    else
                    {
                        // Keeps the two-field shape "|" so a caller that splits on '|' still gets
                        // two (empty) parts when the session check fails.
                        responseObject.ResponseString = string.Empty + "|" + string.Empty;
                        responseObject.ResponseStatus = false;
                    }
                }
            }
            catch (Exception exp)
            {
                // On an exception the string is reset to "|", but ResponseStatus is left at
                // whatever the response held before the failure.
                responseObject.ResponseString = string.Empty + "|" + string.Empty;
            }

            return responseObject;
        }



        /// <summary>
        /// Builds a payout report for the logged-in user over a date range, capped at
        /// intRecordsCount rows, and returns it as a DataSet. Table 0 of that DataSet holds the
        /// report and table 1 holds the column definitions. The request is decrypted and parsed
        /// before the try block, so a decryption or parsing failure here propagates to the caller
        /// instead of being logged.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPayoutReportData(string strRequest, string strOCToken, int intRecordsCount, RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();

            string strRequestData = DecryptData(strRequest);

            Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                    .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                if (requestDictionary.Count > 0)
                {
                    string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_LoggedUserId.ToString());
                    string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_LoggedGroupCode.ToString());
                    string strProductId = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_productid.ToString());
                    string strOCToken_WCF = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_OCToken.ToString());
                    string strProduct = GenericMethods.FindDictionaryVal(requestDictionary, Constants.TAG_PRODUCT.ToString());

                    string fromDate = GenericMethods.FindDictionaryVal(requestDictionary, Constants.TAG_FROMDATE.ToString());
                    string toDate = GenericMethods.FindDictionaryVal(requestDictionary, Constants.TAG_TODATE.ToString());
                    string searchBy = GenericMethods.FindDictionaryVal(requestDictionary, 6008.ToString());

                    // The template comes from the token inside the decrypted request. The session
                    // check below, however, receives the strOCToken parameter.
                    SITemplate siTemplate = GenericMethods.GetSITemplateObject(strOCToken_WCF);
                    if (siTemplate != null)
                    {
                        DataSet dsResult = null;

                        int intServerStatus = 0;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, siTemplate, false, ReqProduct, strOCTransactionId, out intServerStatus))
                        {
                            Database db = DatabaseFactory.CreateDatabase(siTemplate.PGConnString, true);
                            // If either date is missing, both are sent as "0", so a single
                            // supplied date is discarded along with the blank one.
                            if (string.IsNullOrEmpty(fromDate) || string.IsNullOrEmpty(toDate))
                            {
                                fromDate = "0";
                                toDate = "0";
                            }
                            // The arguments are assigned by position: user, from date, to date,
                            // product id, group code, product and row limit.
                            dsResult = db.ExecuteDataSet("stp_GetPayoutReport", strLoggedInUserId, fromDate, toDate, strProductId, strLoggedInGroupCode, strProduct, intRecordsCount);

                            if (dsResult != null && dsResult.Tables.Count > 0)
                            {
                                DataSet outDataSetData = new DataSet();
                                DataTable dtPayoutResult = new DataTable();
                                dtPayoutResult.TableName = "dtPayoutReport";
                                dtPayoutResult.Columns.Add("Product");
                                dtPayoutResult.Columns.Add("Amount");
                                dtPayoutResult.Columns.Add("Trans Ref. No");
                                dtPayoutResult.Columns.Add("Remarks");
                                dtPayoutResult.Columns.Add("Trans DateTime");

                                DataTable dt = dsResult.Tables[0];
                                DataRow dr = null;
                                double amount = 0;
                                // Each source row is copied into the fixed five-column layout. An
                                // empty nAmount becomes 0, and the amount is formatted with two
                                // decimals, so 1234.5 becomes "1234.50" and an empty value becomes
                                // "0.00".
                                foreach (DataRow row in dt.Rows)
                                {
                                    dr = dtPayoutResult.NewRow();
                                    dr["Product"] = row["sProduct"];
                                    amount = Convert.ToString(row["nAmount"]) != string.Empty ? Convert.ToDouble(row["nAmount"]) : 0;
                                    dr["Amount"] = (amount).ToString("0.00");
                                    dr["Trans Ref. No"] = row["sTxnRefNo"];
                                    dr["Remarks"] = row["sDescription"];
                                    string datetimeStr = CommonMethods.ConvertToDate(Convert.ToString(row["dtModifiedDate"]));
                                    // The raw dtModifiedDate value is stored as it came from the
                                    // database, not the converted string computed on the line
                                    // above.
                                    dr["Trans DateTime"] = row["dtModifiedDate"];
                                    dtPayoutResult.Rows.Add(dr);
                                }
                                DataTable dtColumns = null;
                                // Copy is needed because a DataTable can belong to only one
                                // DataSet. Adding a table that already sits in another DataSet
                                // throws ArgumentException.
                                dtColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();

                                outDataSetData.Tables.Add(dtPayoutResult.Copy());
                                outDataSetData.Tables.Add(dtColumns);
                                // Callers read the report from ResponseObject, table 0, and the
                                // column metadata from table 1.
                                objNetNetWebResponse.ResponseObject = outDataSetData;
                                objNetNetWebResponse.ResponseStatus = true;
                            }
                            else
                            {
                                // A null result or one with no tables sets the status to false. A
                                // result set with zero rows still succeeds and yields an empty
                                // report table.
                                objNetNetWebResponse.ResponseStatus = false;
                            }
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPayoutReportData", exp); 
            }

            return objNetNetWebResponse;
        }

        /// <summary>
        /// Reads the row limit from the request and delegates to the five-argument overload with
        /// the same encrypted request, which decrypts and parses it a second time. A missing count
        /// defaults to 10 rows. A non-numeric count makes Convert.ToInt32 throw, which the catch
        /// logs.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPayoutReportData(string strRequest, string strOCToken, RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();

            string strRequestData = DecryptData(strRequest);

            Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                    .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                if (requestDictionary.Count > 0)
                {
                    string Recordscount = GenericMethods.FindDictionaryVal(requestDictionary, Constants.TAG_RECORDSCOUNT.ToString());
                    int intRecordsCount = Recordscount == string.Empty ? 10 : Convert.ToInt32(Recordscount);

                    objNetNetWebResponse = GetPayoutReportData(strRequest, strOCToken, intRecordsCount, ReqProduct, strOCTransactionId);
                }
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPayoutReportData", exp);
            }
            return objNetNetWebResponse;
        }

        /// <summary>
        /// Passes the file path to HTMLFileData.ReadEncryptedFile and returns its text in
        /// ResponseString. A failure is logged and sets the status to false.
        /// </summary>
        public static NetNetSL.WebGenericResponse ReadEncryptedFile(string strFilePath)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                objNetNetWebResponse.ResponseString = HTMLFileData.ReadEncryptedFile(strFilePath);
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "ReadEncryptedFile", exp);
            }
            return objNetNetWebResponse;
        }
        /// <summary>
        /// Fetches disclaimer details by id and returns the value in the second column (ordinal 1)
        /// of the first row. When no rows come back, ResponseString is left unset.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPGDiscalimer(string strDisclaimerId)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                DataTable tblDiscalimer = new DataTable();
                tblDiscalimer = FT.GenericBL.GenericMethods.GetDisclaimerDetails(strDisclaimerId);
                if(tblDiscalimer.Rows.Count>=1)
                {
                    objNetNetWebResponse.ResponseString = tblDiscalimer.Rows[0][1].ToString();
                }                
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPGDiscalimer", exp);
            }

            return objNetNetWebResponse;
        }

        /// <summary>
        /// Returns the configured allowed-banks string in ResponseString and the bank details
        /// DataSet from PGCommonMethods in ResponseObject. Callers can use either form.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetAllowedBankDetails()
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                objNetNetWebResponse.ResponseString = PGConfigManager.PG_ALLOWEDBANKS;
                DataSet outDataSetData = PGCommonMethods.GetAllowedBankDetails();
                objNetNetWebResponse.ResponseObject = outDataSetData;
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAllowedBankDetails", exp);
            }
            return objNetNetWebResponse;
        }

        /// <summary>
        /// Wraps the helper's string result directly. There is no try block here, so an exception
        /// from PGCommonMethods reaches the caller.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPGProductBankDetails(string strUserId, string strGroupCode)
        {
            return new NetNetSL.WebGenericResponse
            {
                ResponseString = PGCommonMethods.GetPGProductBankDetails(strUserId, strGroupCode)
            };
        }

        /// <summary>
        /// Extracts the logged-in user and group code from the encrypted request and delegates to
        /// the two-argument overload. Any failure, including a parsing error, returns status false
        /// with an empty string.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPGProductBankDetails(string strRequest)
        {
            NetNetSL.WebGenericResponse resultResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string requestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = requestData.Split('|')
                    .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedUserId.ToString());
                string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedGroupCode.ToString());

                resultResponse = GetPGProductBankDetails(strLoggedInUserId, strLoggedInGroupCode);
            }
            catch (Exception exp)
            {
                resultResponse.ResponseStatus = false;
                resultResponse.ResponseString = string.Empty;
            }
            return resultResponse;
        }       

        /// <summary>
        /// Builds a product list string from PGCommonMethods.GetProducts. Each product is appended
        /// as "id|name$". When the mapping switch in config is "ON", the list is preceded by a
        /// "0|Select Product$" entry. For rows (P1, Equity) and (P2, Commodity) with the switch on,
        /// the result is "0|Select Product$P1|Equity$P2|Commodity$", which ends in a trailing '$'.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetProducts(string strRequest, string strOCToken)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();
            string strResult = string.Empty;

            try
            {
                string strRequestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);                

                if (requestDictionary.Count > 0)
                {
                    string strProductId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_productid.ToString());
                    string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedUserId.ToString());
                    string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedGroupCode.ToString());
                    string strOCToken_WCF = GenericMethods.FindDictionaryVal(requestDictionary, Tag_OCToken.ToString());

                    string activityCode = GenericMethods.FindDictionaryVal(requestDictionary, "SA".ToString());
                    string isFund = GenericMethods.FindDictionaryVal(requestDictionary, 1234.ToString());

                    // The comparison ignores case, so "True" or "TRUE" gives true. Any other
                    // value, including "1" or an empty string, gives false.
                    bool isDisplay = string.Compare(GenericMethods.FindDictionaryVal(requestDictionary, TAG_ISDISPLAY.ToString()),
                                                    "true", true) == 0 ? true : false;

                    bool isTransfer = string.Compare(GenericMethods.FindDictionaryVal(requestDictionary, TAG_ISTRANSFER.ToString()),
                                                    "true", true) == 0 ? true : false;

                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCToken_WCF);
                    // A null template skips the lookup entirely, leaving ResponseStatus unset and
                    // ResponseString empty.
                    if (objSITemplate != null)
                    {
                        DataSet outDataSetData = PGCommonMethods.GetProducts(strProductId, activityCode, isFund, isDisplay, isTransfer);
                        DataTable outDataTable = new DataTable();

                        // Only the first table of the returned DataSet is used. A DataSet with no
                        // tables throws here and is caught below.
                        outDataTable = outDataSetData.Tables[0];
                        if(PGConfigManager.PG_DisplayProductsMappingAccToBrokerAcc == "ON")
                        {
                            strResult =  "0|Select Product$";
                        }
                        // Select() with no filter returns every row, in the table's order.
                        foreach (DataRow dr in outDataTable.Select())
                        {
                            strResult = strResult + dr["sProductId"] + "|";
                            strResult = strResult + dr["sProductName"] + "$";
                        }
                       
                        objNetNetWebResponse.ResponseStatus = true;
                        objNetNetWebResponse.ResponseString = strResult;
                        if (outDataTable != null)
                        {
                            outDataTable.Dispose();
                        }
                        else
                        {
                            objNetNetWebResponse.ResponseStatus = false;
                            ErrorLog.WriteLog("DataFetcher.cs", "GetWithdrawalProducts", "error in executing STP");
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetProducts", exp);
            }

            return objNetNetWebResponse;
        }

        /// <summary>
        /// Passes a payout request for the request's product, user and group to
        /// PGCommonMethods.SubmitPayoutRequest. The exchange, narration and amount arrive as
        /// separate arguments. The helper's status and message are copied into the web response
        /// unchanged.
        /// </summary>
        public static NetNetSL.WebGenericResponse SubmitPayoutRequest(string strRequest, string strOCToken, string strSelectedExchange, string strNarration, string strAmount)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string strRequestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);                

                if (requestDictionary.Count > 0)
                {
                    string product = GenericMethods.FindDictionaryVal(requestDictionary, Tag_productid.ToString());
                    string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedUserId.ToString());
                    string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedGroupCode.ToString());

                    GenericResponse objResponse = PGCommonMethods.SubmitPayoutRequest(strSelectedExchange, product,
                        strLoggedInUserId, strNarration, strAmount, strLoggedInGroupCode);

                    objNetNetWebResponse.ResponseStatus = objResponse.ResponseStatus;
                    objNetNetWebResponse.ResponseString = objResponse.ResponseString;
                }
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SubmitPayoutRequest", exp);
            }

            return objNetNetWebResponse;
        }

        /// <summary>
        /// Reads the exchange, narration (stored under key 6021) and amount from the encrypted
        /// request and calls the five-argument overload. That overload decrypts and parses the same
        /// request again for the product, user and group.
        /// </summary>
        public static NetNetSL.WebGenericResponse SubmitPayoutRequest(string strRequest, string strOCToken)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string strRequestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);                

                if (requestDictionary.Count > 0)
                {
                    string product = GenericMethods.FindDictionaryVal(requestDictionary, Tag_productid.ToString());
                    string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedUserId.ToString());
                    string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedGroupCode.ToString());

                    string strSelectedExchange = GenericMethods.FindDictionaryVal(requestDictionary, Constants.Tag_Exchange.ToString());
                    string strNarration = GenericMethods.FindDictionaryVal(requestDictionary, 6021.ToString());
                    string strAmount = GenericMethods.FindDictionaryVal(requestDictionary, TAG_AMOUNT.ToString());

                    objNetNetWebResponse = SubmitPayoutRequest(strRequest, strOCToken, strSelectedExchange, strNarration, strAmount);
                }
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SubmitPayoutRequest", exp);
            }
            return objNetNetWebResponse;
        }
        /// <summary>
        /// Reads the fund flag, user, group and product from the request, resolves the template,
        /// and lets PGCommonMethods.GetWithdrawalProducts build the list. The raw fund-flag string
        /// and the template are passed through as they are. The catch writes a fixed log message
        /// without the exception details.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetWithdrawalProducts(string strRequest)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string strRequestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);                

                if (requestDictionary.Count > 0)
                {
                    string strProductId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_productid.ToString());
                    string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedUserId.ToString());
                    string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedGroupCode.ToString());
                    string strOCToken_WCF = GenericMethods.FindDictionaryVal(requestDictionary, Tag_OCToken.ToString());

                    string activityCode = GenericMethods.FindDictionaryVal(requestDictionary, "SA".ToString());
                    string isFund = GenericMethods.FindDictionaryVal(requestDictionary, 1234.ToString());
                    string isDisplay = GenericMethods.FindDictionaryVal(requestDictionary, TAG_ISDISPLAY.ToString());
                    string isTransfer = GenericMethods.FindDictionaryVal(requestDictionary, TAG_ISTRANSFER.ToString());

                    // bool.TryParse sets the out value to false for any text that is not "true" or
                    // "false", ignoring case.
                    bool.TryParse(isDisplay, out bool blnIsDisplay);
                    bool.TryParse(isTransfer, out bool blnIsTransfer);

                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCToken_WCF);

                    GenericResponse objResponse = PGCommonMethods.GetWithdrawalProducts(isFund, strLoggedInUserId, strLoggedInGroupCode,
                        strProductId, objSITemplate);

                    objNetNetWebResponse.ResponseStatus = objResponse.ResponseStatus;
                    objNetNetWebResponse.ResponseString = objResponse.ResponseString;
                }
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLog.WriteLog("DataFetcher.cs", "GetWithdrawalProducts", "error in executing STP");
            }

            return objNetNetWebResponse;
        }

        /// <summary>
        /// Follows the same path as GetWithdrawalProducts but calls
        /// PGCommonMethods.GetAllocationProducts. It copies that helper's status and string into
        /// the web response.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetAllocationProducts(string strRequest)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();

            try
            {
                string strRequestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);                

                if (requestDictionary.Count > 0)
                {
                    string strProductId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_productid.ToString());
                    string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedUserId.ToString());
                    string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedGroupCode.ToString());
                    string strOCToken_WCF = GenericMethods.FindDictionaryVal(requestDictionary, Tag_OCToken.ToString());

                    string activityCode = GenericMethods.FindDictionaryVal(requestDictionary, "SA".ToString());
                    string isFund = GenericMethods.FindDictionaryVal(requestDictionary, 1234.ToString());
                    string isDisplay = GenericMethods.FindDictionaryVal(requestDictionary, TAG_ISDISPLAY.ToString());
                    string isTransfer = GenericMethods.FindDictionaryVal(requestDictionary, TAG_ISTRANSFER.ToString());

                    bool.TryParse(isDisplay, out bool blnIsDisplay);
                    bool.TryParse(isTransfer, out bool blnIsTransfer);

                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCToken_WCF);

                    GenericResponse objResponse = PGCommonMethods.GetAllocationProducts(isFund, strLoggedInUserId, strLoggedInGroupCode, strProductId, objSITemplate);

                    objNetNetWebResponse.ResponseStatus = objResponse.ResponseStatus;
                    objNetNetWebResponse.ResponseString = objResponse.ResponseString;
                }
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseStatus = false;
                ErrorLog.WriteLog("DataFetcher.cs", "GetAllocationProducts", "error in executing STP");
            }

            return objNetNetWebResponse;
        }
        /// <summary>
        /// Moves an amount from one exchange to another for the logged-in user. A unique
        /// transaction reference is fetched from the PG database first.
        /// clsPGFundAllocation.FundAllocation then performs the move, and a result of "Y" counts as
        /// success. Every failure path, including exceptions, returns status false with a fixed
        /// error message.
        /// </summary>
        public static NetNetSL.WebGenericResponse SubmitAllocationRequest(string strRequest)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strRequestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);                

                if (requestDictionary.Count > 0)
                {
                    string strProductId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_productid.ToString());
                    string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedUserId.ToString());
                    string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedGroupCode.ToString());
                    string strOCToken_WCF = GenericMethods.FindDictionaryVal(requestDictionary, Tag_OCToken.ToString());

                    string isDisplay = GenericMethods.FindDictionaryVal(requestDictionary, TAG_ISDISPLAY.ToString());

                    string fromExchange = GenericMethods.FindDictionaryVal(requestDictionary, TAG_FROMEXCHANGE.ToString());                  
                    string toExchange = GenericMethods.FindDictionaryVal(requestDictionary, TAG_TOEXCHANGE.ToString());
                    string amount = GenericMethods.FindDictionaryVal(requestDictionary, TAG_AMOUNT.ToString());                   

                    bool.TryParse(isDisplay, out bool blnIsDisplay);                    

                    SITemplate siTemplate = GenericMethods.GetSITemplateObject(strOCToken_WCF);
                    int iDocType = 12;

                    // The reference number is obtained before the allocation so the same value can
                    // go to FundAllocation and back to the user. A null template or a null scalar
                    // throws here and is caught below.
                    object unqiueID = DatabaseFactory.CreateDatabase(siTemplate.PGConnString, true).ExecuteScalar("stp_GetUniqueID", iDocType);                    
                    string txnRefNo = unqiueID.ToString();

                    FT.TradingBL.User objUser = new FT.TradingBL.User(strLoggedInUserId, strLoggedInGroupCode, false, true, "", "");
                    string strResult = new clsPGFundAllocation().FundAllocation(objUser, txnRefNo, siTemplate.OMConString, siTemplate.PGConnString,
                                                GenericConfigManager.WEBADMIN_CONN_STRING, ConfigManager.ODIN_MANAGER_IP, fromExchange, toExchange, Convert.ToDouble(amount));

                    if (strResult.Equals("Y"))
                    {
                        objNetNetWebResponse.ResponseStatus = true;
                        // The doubled backslash puts the two characters backslash and 'n' into the
                        // text. SubmitWithdrawalRequest, by contrast, sends a real newline.
                        objNetNetWebResponse.ResponseString = "Request for Withdraw Funds has been successfully sent.  Click on Refresh to view updated Funds View\\nTransaction Reference No: " + txnRefNo;
                    }
                    else
                    {
                        objNetNetWebResponse.ResponseStatus = false;
                        objNetNetWebResponse.ResponseString = "Error occured while Allocating Funds";
                    }
                }
            }
            catch (Exception exp)
            {
                objNetNetWebResponse.ResponseString = string.Format("Error occurred while Allocating Funds");
                objNetNetWebResponse.ResponseStatus = false;
            }

            return objNetNetWebResponse;
        }        

        /// <summary>
        /// Withdraws an amount from a product for the logged-in user. It fetches a unique
        /// reference, calls FundWithdrawal with the amount negated, and on "Y" marks the withdrawal
        /// status "P" in the PG database and then in the OM database. The bare catch turns any
        /// exception into the same error message as a failed withdrawal.
        /// </summary>
        public static NetNetSL.WebGenericResponse SubmitWithdrawalRequest(string strRequest)
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strRequestData = DecryptData(strRequest);

                Dictionary<string, string> requestDictionary = strRequestData.Split('|')
                .Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);                

                if (requestDictionary.Count > 0)
                {
                    string strProductId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_productid.ToString());
                    string strLoggedInUserId = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedUserId.ToString());
                    string strLoggedInGroupCode = GenericMethods.FindDictionaryVal(requestDictionary, Tag_LoggedGroupCode.ToString());
                    string strOCToken_WCF = GenericMethods.FindDictionaryVal(requestDictionary, Tag_OCToken.ToString());
                    string isDisplay = GenericMethods.FindDictionaryVal(requestDictionary, TAG_ISDISPLAY.ToString());
                    string productType = GenericMethods.FindDictionaryVal(requestDictionary, TAG_PRODUCT.ToString());
                    string amount = GenericMethods.FindDictionaryVal(requestDictionary, TAG_AMOUNT.ToString());
                    bool.TryParse(isDisplay, out bool blnIsDisplay);

                    int iDocType = 12;
                    SITemplate siTemplate = GenericMethods.GetSITemplateObject(strOCToken_WCF);
                    object unqiueID = DatabaseFactory.CreateDatabase(siTemplate.PGConnString, true).ExecuteScalar("stp_GetUniqueID", iDocType);                   
                    string txnRefNo = unqiueID.ToString();
                    // The amount is sent as a negative number, so "500" becomes -500. double.Parse
                    // throws on an empty or malformed value, and the catch turns that into the
                    // generic error.
                    double txnAmount = (double)-1 * double.Parse(amount);

                    FT.TradingBL.User objUser = new FT.TradingBL.User(strLoggedInUserId, strLoggedInGroupCode, false, true, "", "");

                    clsPGFundAllocation objPGFA = new clsPGFundAllocation();

                    // productType fills both product arguments of FundWithdrawal.
                    string strResult = objPGFA.FundWithdrawal(objUser, txnRefNo, siTemplate.OMConString, siTemplate.PGConnString,
                                                    GenericConfigManager.WEBADMIN_CONN_STRING,
                                                    productType, productType, txnAmount);

                    if (strResult.Equals("Y"))
                    {
                        // The OM database is updated only if the PG update reports success, so a
                        // failed PG update leaves the OM status untouched. The response below
                        // still reports success in either case, because it depends only on
                        // FundWithdrawal returning "Y".
                        if (objPGFA.UpdateFundWithdrawalStatus(siTemplate.PGConnString, strLoggedInUserId,
                            txnRefNo, "P", (int)AccountSourceType.M2P))
                        {
                            objPGFA.UpdateFundWithdrawalStatus(siTemplate.OMConString, strLoggedInUserId,
                                txnRefNo, "P", (int)AccountSourceType.M2P);
                        }
                        objNetNetWebResponse.ResponseStatus = true;
                        objNetNetWebResponse.ResponseString = "Request for Withdraw"
                            + " Funds has been successfully sent.  Click on Refresh to view updated Funds View\nTransaction Reference No: " + txnRefNo;
                    }
                    else
                    {
                        objNetNetWebResponse.ResponseStatus = false;
                        objNetNetWebResponse.ResponseString = "Error occured while withdrawing funds,";
                    }
                }

            }
            catch
            {
                objNetNetWebResponse.ResponseStatus = false;
                objNetNetWebResponse.ResponseString = "Error occured while withdrawing funds,";
            }

            return objNetNetWebResponse;
        }
        #region Disclaimer&BankDetailsGetting
        /// <summary>
        /// Chooses between two disclaimer ids by the flag and returns the value in the second
        /// column of the first row. If no row comes back, the empty string is returned.
        /// </summary>
        private static string GetDisclaimer(bool isAllocate)
        {
            string decryptedContentEnglish = string.Empty;
            if (isAllocate)
            {

                DataTable tblDiscalimer;
                tblDiscalimer = FT.GenericBL.GenericMethods.GetDisclaimerDetails("FundAlloca".ToString());

                if (tblDiscalimer.Rows.Count >= 1)
                {
                    decryptedContentEnglish = tblDiscalimer.Rows[0][1].ToString();
                }
            }
            else
            {
                DataTable tblDiscalimer;
                tblDiscalimer = FT.GenericBL.GenericMethods.GetDisclaimerDetails("FundWithdr".ToString());

                if (tblDiscalimer.Rows.Count >= 1)
                {
                    decryptedContentEnglish = tblDiscalimer.Rows[0][1].ToString();
                }

            }
            return decryptedContentEnglish;
        }
        #endregion

        #region UTR Transactions Report

        /// <summary>
        /// Copies the status and string from PGCommonMethods.GetBanksForTransReportPG into a web
        /// response. With no try block here, an exception from that helper reaches the caller.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetBanksForTransReport()
        {
            NetNetSL.WebGenericResponse objNetNetWebResponse = new NetNetSL.WebGenericResponse();            
            GenericResponse objResponse = PGCommonMethods.GetBanksForTransReportPG();
            objNetNetWebResponse.ResponseStatus = objResponse.ResponseStatus;
            objNetNetWebResponse.ResponseString = objResponse.ResponseString;
            return objNetNetWebResponse;
        }        
        #endregion
    }
}
