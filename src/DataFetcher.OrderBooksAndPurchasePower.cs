/*
 * Each public static method here decrypts a request string of key=value pairs separated by '|',
 * reads fields by numeric tag, calls a trading, payment-gateway or database layer, and wraps the
 * outcome in a NetNetSL.WebGenericResponse. Most methods first resolve an SITemplate from the
 * request's template id and validate the caller's session with CheckAndUpdateWCFSession; only
 * after that check passes do they query the connection strings carried on that template. Reports,
 * order books, holdings and purchase power come back as DataSets, often reshaped into display
 * columns, while scrip lookups, balances and server time come back as text in ResponseString.
 * Exceptions raised inside the try blocks are logged and turned into ResponseStatus false, and a
 * failed session check usually sets ResponseCode to the error code it reported.
 */
namespace WEBBL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using FT.PGBL;
    using FT.Constant;
    using FT.TradingBL;
    using FT.GenericBL;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    public partial class DataFetcher
    {
        #region Common

        /// <summary>
        /// Decrypts the request, reads the payment-gateway id, the gateway transaction id and the
        /// OC transaction id, and asks PGCommonMethods.CancelWithdrawalRequest to cancel. Only the
        /// resulting status is copied back; no message text is passed on to the caller.
        /// </summary>
        public static NetNetSL.WebGenericResponse CancelWithdrawalRequest(string strRequest)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                String decryptRequest = DecryptData(strRequest);
                string strOCTransactionId = string.Empty;
                // Parses the decrypted text into a dictionary: "A=1|B=2" gives {A:1, B:2}. A pair
                // with extra '=' keeps only the text up to the second '=' ("A=1=2" gives A:1). A
                // pair with no '=' throws IndexOutOfRangeException, and a repeated key throws
                // ArgumentException, so a malformed request fails the whole call.
                Dictionary<string, string> FieldsCollection = decryptRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (FieldsCollection.Count > 0)
                {
                    // Keys are looked up by the integer value of the FIXKeyTags member turned into
                    // a string, so the request must use the numeric tag and not the enum name as
                    // its key.
                    string strPGId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.PGID).ToString());
                    string strPGTransactionID = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.PGTransactionID).ToString());
                    string strOCTransactionID = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.OCTransactionID).ToString());

                    // The gateway transaction id is passed before the gateway id here, which is
                    // the reverse of the order in which they were read; keep this order if the
                    // call is edited.
                    GenericResponse objPGResponse = PGCommonMethods.CancelWithdrawalRequest(strPGTransactionID, strPGId, strOCTransactionID);
                    objGenericResponse.ResponseStatus = objPGResponse.ResponseStatus;

                }
            }
            catch (Exception ex)
            {
                // The failure is logged with a fixed message and without the exception object, so
                // the log does not record which step threw.
                objGenericResponse.ResponseStatus = false;
                ErrorLog.WriteLog("DataFetcher.cs", "CancelWithdrawalRequest", "error in Cancel Withdrawal Request");
            }
            return objGenericResponse;
        }
        /// <summary>
        /// Overload that takes bank, product, price and the hold/release flags as arguments and
        /// reads only the account and segment from the request. It forwards everything to
        /// PGCommonMethods.ValidateHoldReleaseTran and copies back both the status and the message.
        /// strInterface defaults to an empty string when the caller leaves it out.
        /// </summary>
        public static NetNetSL.WebGenericResponse ValidateHoldReleaseTran(string strRequest, string strBankId, string strProductId, double dPrice, bool blIsHold, bool blIsRelease, string strInterface = "")
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                String decryptRequest = DecryptData(strRequest);
                // Same parsing as the other methods: a pair without '=' or a duplicate key throws,
                // and because this is inside the try block the caller gets the fixed failure text
                // below.
                Dictionary<string, string> FieldsCollection = decryptRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (FieldsCollection.Count > 0)
                {
                    string strAccountCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.AccountID).ToString());
                    string strSegmentId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Segments).ToString());

                    // The price and flags are used as given; this overload does not check them, so
                    // values such as both flags false reach the payment layer unchanged.
                    GenericResponse objPGResponse = PGCommonMethods.ValidateHoldReleaseTran(strAccountCode, strSegmentId, strBankId, strProductId, dPrice, blIsHold, blIsRelease, strInterface);
                    objGenericResponse.ResponseStatus = objPGResponse.ResponseStatus;
                    objGenericResponse.ResponseString = objPGResponse.ResponseString;
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                // The caller sees only this fixed text; the exception details go to the WCF error
                // log alone.
                objGenericResponse.ResponseString = "Transaction failed! \nPlease contact Administrator";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "ValidateReleaseTransaction", ex);
            }

            return objGenericResponse;
        }
        /// <summary>
        /// Overload that reads every value from the request itself, converts the price and the
        /// hold/release code, and then delegates to the overload above.
        /// </summary>
        public static NetNetSL.WebGenericResponse ValidateHoldReleaseTran(string strRequest)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                String decryptRequest = DecryptData(strRequest);

                Dictionary<string, string> FieldsCollection = decryptRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (FieldsCollection.Count > 0)
                {
                    string strAccountCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.AccountID).ToString());
                    string strSegmentId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Segments).ToString());
                    string strBankId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.BankID).ToString());
                    string strProductId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.ProductID).ToString());
                    string strPrice = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Price).ToString());
                    string strHoldorRelease = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.HoldOrRelease).ToString());
                    string strInterface = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Interface).ToString());

                    double dPrice = strPrice != string.Empty ? Convert.ToDouble(strPrice) : 0;
                    // The code is compared case-sensitively: "H" sets hold, "R" sets release, and
                    // any other value, including an empty or missing field, leaves both flags
                    // false.
                    bool blIsHold = (strHoldorRelease == "H");
                    bool blIsRelease = (strHoldorRelease == "R");

                    // The original encrypted request is passed on, so the delegate decrypts and
                    // parses it a second time to read the account and segment. Its returned
                    // response replaces the one created at the top of this method.
                    objGenericResponse = ValidateHoldReleaseTran(strRequest, strBankId, strProductId, dPrice, blIsHold, blIsRelease, strInterface);
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.ResponseString = "Transaction failed! \nPlease contact Administrator";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "ValidateReleaseTransaction", ex);
            }

            return objGenericResponse;
        }
        #endregion
        #region Reports
        /// <summary>
        /// Builds a display version of the exchange master for a validated session. The result is a
        /// DataSet whose first table holds the reshaped exchange rows and whose second table holds
        /// the shared status columns.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetExchangeMasterReportData(String strRequest, string strOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            // Decryption and parsing happen before the try block, so a malformed or undecryptable
            // request throws out of this method to the caller instead of being logged and reported
            // as a failed response.
            Dictionary<string, string> FieldsCollection = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

            try
            {
                if (FieldsCollection.Count > 0)
                {
                    string strAccountCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.AccountID).ToString());
                    string strSegmentId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Segments).ToString());
                    string strAMSegIds = GenericMethods.FindDictionaryVal(FieldsCollection, "AMSegIds");
                    string strSITemplateId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SITemplateForLogon).ToString());

                    FT.GenericBL.SITemplate objSITempplate = GenericMethods.GetSITemplateObject(strSITemplateId); ;

                    // When the template cannot be resolved or the session check fails, this method
                    // sets no field of the response and returns it exactly as it was constructed.
                    if (objSITempplate != null)
                    {
                        int intErrorCode;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITempplate, false, ReqProduct, strOCTransactionId, out intErrorCode))
                        {
                            DataTable dtblExchangeMaster = new DataTable();
                            DataSet dsExchangeMaster = new DataSet();

                            // The source rows come from the template's OM connection string and
                            // are read by column names such as cExchange and nBrokeragePercent.
                            DataTable dtblSharedExchangeMaster = FT.TradingBL.Reports.GetExchangeMaster(objSITempplate.OMConString);
                            DataRow drtblRow = null;

                            // Columns added by name alone are string columns, so every value below
                            // is stored as text, and the numeric values are formatted before they
                            // are stored.
                            dtblExchangeMaster.Columns.Add("Exchange");
                            dtblExchangeMaster.Columns.Add("Exchange Desc");
                            dtblExchangeMaster.Columns.Add("Exchange Currency");
                            dtblExchangeMaster.Columns.Add("%Brokerage");
                            dtblExchangeMaster.Columns.Add("Flat Value");
                            dtblExchangeMaster.Columns.Add("Min. Flat Value");


                            foreach (DataRow drRow in dtblSharedExchangeMaster.Rows)
                            {
                                drtblRow = dtblExchangeMaster.NewRow();

                                drtblRow["Exchange"] = drRow["cExchange"];
                                drtblRow["Exchange Desc"] = drRow["cExchDesc"];
                                // Every row gets the same currency text whatever the source row
                                // holds.
                                drtblRow["Exchange Currency"] = "AED";
                                // Each stored amount is divided by 10000 and shown with four
                                // decimals, so 2500 becomes "0.2500" and 125 becomes "0.0125". A
                                // DBNull in any of these columns makes Convert.ToDecimal throw,
                                // and the whole report then fails through the catch block.
                                drtblRow["%Brokerage"] = (Convert.ToDecimal(drRow["nBrokeragePercent"]) / 10000).ToString("F4");
                                drtblRow["Flat Value"] = (Convert.ToDecimal(drRow["nFlatValue"]) / 10000).ToString("F4");
                                drtblRow["Min. Flat Value"] = (Convert.ToDecimal(drRow["nMinFlatValue"]) / 10000).ToString("F4");

                                dtblExchangeMaster.Rows.Add(drtblRow);
                            }

                            // A copy is added because a DataTable can belong to only one DataSet
                            // at a time.
                            dsExchangeMaster.Tables.Add(dtblExchangeMaster.Copy());

                            // The shared status-column table is copied so that the returned
                            // DataSet owns its own instance and the shared one is never attached
                            // to a response.
                            DataTable dtblStatus = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            dsExchangeMaster.Tables.Add(dtblStatus);

                            objGenericResponse.ResponseObject = dsExchangeMaster;
                            objGenericResponse.ResponseStatus = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetExchangeMasterReportData", ex);
            }
            return objGenericResponse;
        }
        #endregion

        #region OrderBook

        /// <summary>
        /// Returns the multi-leg order book for the client code in the request. The result is a
        /// DataSet of three tables: the order rows, the status columns, and a one-row table holding
        /// the assigned-columns value.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetMultiLegOrderBook(string strRequest, string strOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                String decryptRequest = DecryptData(strRequest);
                Dictionary<string, string> FieldsCollection = decryptRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (FieldsCollection.Count > 0)
                {
                    string strClientCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.OCClientCode).ToString());
                    string strSITemplateId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SITemplateForLogon).ToString());

                    FT.GenericBL.SITemplate ObjSITemplate = GenericMethods.GetSITemplateObject(strSITemplateId);

                    if (ObjSITemplate != null)
                    {
                        DataSet dsOrderBook = null;
                        int intErrorCode;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, ObjSITemplate, false, ReqProduct, strOCTransactionId, out intErrorCode))
                        {
                            // The call reads from both the profile and the transaction connection
                            // strings of the template and returns at least three tables. Only
                            // tables 0 and 2 are used below.
                            dsOrderBook = FT.TradingBL.Reports.GetMultiLegOrderBook(ObjSITemplate.OCProfileDBConString, ObjSITemplate.OCTransactionDBConString, strClientCode, true);

                            DataTable dt = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();

                            // Table 0 is copied so it can be added to the new DataSet while the
                            // source DataSet still owns the original.
                            DataTable dtbl = dsOrderBook.Tables[0].Copy();

                            string strAssignedColValues = string.Empty;

                            // The assigned-columns value is the first cell of table 2's first row,
                            // or an empty string when that table has no rows.
                            if (dsOrderBook.Tables[2].Rows.Count > 0)
                            {
                                strAssignedColValues = dsOrderBook.Tables[2].Rows[0][0].ToString();
                            }

                            // Clone copies the schema but not the rows, and the single new row
                            // means the third result table always has exactly one row, even when
                            // the source table was empty. Table 2 must contain a column named
                            // AssignedColumns or this step throws.
                            DataTable dtblAssignedCol = dsOrderBook.Tables[2].Clone();
                            DataRow drAssigendCol = dtblAssignedCol.NewRow();
                            drAssigendCol["AssignedColumns"] = strAssignedColValues;
                            dtblAssignedCol.Rows.Add(drAssigendCol);

                            // The order of the tables matters: orders, then status columns, then
                            // assigned columns.
                            DataSet objDs = new DataSet();
                            objDs.Tables.Add(dtbl);
                            objDs.Tables.Add(dt);
                            objDs.Tables.Add(dtblAssignedCol);

                            objGenericResponse.ResponseObject = objDs;
                            objGenericResponse.ResponseStatus = true;
                        }
                        else
                        {
                            // A rejected session is reported as status false together with the
                            // error code returned by the session check.
                            objGenericResponse.ResponseStatus = false;
                            objGenericResponse.ResponseCode = intErrorCode;
                        }
                    }
                }
                else
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetOrderBook", ex);
            }
            return objGenericResponse;
        }
        #endregion

        #region Client OrderBook

        /// <summary>
        /// Reads the client code and template id by numeric tag directly from the decrypted string
        /// through CommonMethods.FindValue, without building a dictionary, and returns the current
        /// date-time from the profile database as text.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetCurrentManagerDateTime(string strRequest, string strOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strResult = DecryptData(strRequest);
                String strClientCode = CommonMethods.FindValue(strResult, 397);
                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strResult, 5015));
                if (objSITemplate != null)
                {
                    int intErrorCode;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        DataSet dsServerTime;
                        // The value is the first cell of the first table. Convert.ToString turns a
                        // DBNull into an empty string, while an empty result set throws and goes
                        // to the catch block.
                        dsServerTime = FT.TradingBL.CommonMethods.GetCurrentOCDateTime(objSITemplate.OCProfileDBConString, strClientCode);
                        objWebGenericResponse.ResponseString = Convert.ToString(dsServerTime.Tables[0].Rows[0][0]);
                    }
                    else
                    {
                        objWebGenericResponse.ResponseStatus = false;
                        objWebGenericResponse.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is added to Messages and is
                // returned to the caller.
                objWebGenericResponse.Messages.Add(ex.ToString());
                objWebGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetManagerCurrentDateTime", ex);
            }

            return objWebGenericResponse;
        }

        #endregion

        #region PurchasePower
        /// <summary>
        /// Returns the raw purchase-power DataSet for the account in the request. The session token
        /// comes from the request's SessionToken tag and not from a separate parameter.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPurchasePowerForUser(String strRequest, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();

            // Parsing runs before the try block, so a malformed request throws to the caller
            // rather than producing a failed response.
            Dictionary<string, string> FieldsCollection = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                string strAccountCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.AccountID).ToString());
                string strSiTemplateId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SITemplateForLogon).ToString());
                string strToken = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SessionToken).ToString());

                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);

                if (objSITemplate != null)//sitemplete sholud not me null
                {
                    int intErrorCode;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        // A Database object is built from the template's OM connection string for
                        // this call.
                        Database db = DatabaseFactory.CreateDatabase(objSITemplate.OMConString, true);
                        // With Enterprise Library's ExecuteDataSet, the extra arguments are passed
                        // as the stored procedure's parameter values in order, so here the account
                        // code fills the procedure's first parameter.
                        DataSet objResultSetPP = db.ExecuteDataSet("stp_PurchasePowerEquity", strAccountCode);
                        objGenericResponse.ResponseObject = objResultSetPP;
                        objGenericResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.ResponseCode = intErrorCode;
                    }
                }
            }

            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                // The full exception text is returned in ResponseString as well as being logged.
                objGenericResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPurchasePowerForUser", ex);
            }
            return objGenericResponse;
        }
        /// <summary>
        /// Runs the same purchase-power procedure as GetPurchasePowerForUser but returns only the
        /// balance as text in ResponseString.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPurchasePowerForOE(String strRequest, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();

            Dictionary<string, string> FieldsCollection = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                string strAccountCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.AccountID).ToString());
                string strSiTemplateId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SITemplateForLogon).ToString());
                string strToken = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SessionToken).ToString());

                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);

                if (objSITemplate != null)//sitemplete sholud not me null
                {
                    int intErrorCode;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        Database db = DatabaseFactory.CreateDatabase(objSITemplate.OMConString, true);
                        DataSet objResultSetPP = db.ExecuteDataSet("stp_PurchasePowerEquity", strAccountCode);
                        // Reads the Balance column of the first row of the first table. An empty
                        // result throws, and the catch block then returns status false with the
                        // exception text.
                        string strOEBalance = objResultSetPP.Tables[0].Rows[0]["Balance"].ToString();// OE balance is account code based, not client code based.

                        objGenericResponse.ResponseString = strOEBalance;
                        objGenericResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPurchasePowerForUser", ex);
            }
            return objGenericResponse;
        }
        /// <summary>
        /// Fetches holdings for the account, segment and market segment in the request, with an
        /// optional exchange filter, and rebuilds them into a single display table. The table has
        /// derived value columns: buy value, current value and gain/loss.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetUserHoldingsByToken(String strRequest, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            Dictionary<string, string> FieldsCollection = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                string strAccountCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.AccountID).ToString());
                string strSegmentId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Segments).ToString());
                string strMarketSegmentid = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.MarketSegmentID).ToString());
                string strXchange = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Exchange).ToString());
                string strSiTemplateId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SITemplateForLogon).ToString());
                string strToken = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SessionToken).ToString());
                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSiTemplateId);
                if (objSITemplate != null)
                {
                    int intErrorCode;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        Database db = DatabaseFactory.CreateDatabase(objSITemplate.OMConString, true);
                        DataSet objResultSetHoldings = null;
                        // A missing or empty exchange field selects the three-argument call, and
                        // any other value is passed as a fourth procedure parameter.
                        if (string.IsNullOrEmpty(strXchange))
                        {
                            objResultSetHoldings = db.ExecuteDataSet("stp_ViewHoldings", strSegmentId, strAccountCode, strMarketSegmentid);
                        }
                        else
                        {
                            objResultSetHoldings = db.ExecuteDataSet("stp_ViewHoldings", strSegmentId, strAccountCode, strMarketSegmentid, strXchange);
                        }
                        // All display columns are string columns, so prices are stored as
                        // formatted text and quantities as the text of their raw values.
                        DataTable dtHoldingTable = new DataTable();
                        dtHoldingTable.Columns.Add(new DataColumn("MarketSegmentID"));
                        dtHoldingTable.Columns.Add(new DataColumn("TokenNo"));
                        dtHoldingTable.Columns.Add(new DataColumn("Exchange"));
                        dtHoldingTable.Columns.Add(new DataColumn("Symbol"));
                        dtHoldingTable.Columns.Add(new DataColumn("Holding Value"));
                        dtHoldingTable.Columns.Add(new DataColumn("Holding Qty."));
                        dtHoldingTable.Columns.Add(new DataColumn("Hold Avg. Price"));
                        dtHoldingTable.Columns.Add(new DataColumn("Order Buy Qty."));
                        dtHoldingTable.Columns.Add(new DataColumn("Ord. Sell Qty."));
                        dtHoldingTable.Columns.Add(new DataColumn("Traded Buy Qty."));
                        dtHoldingTable.Columns.Add(new DataColumn("Avg. Buy Price"));
                        dtHoldingTable.Columns.Add(new DataColumn("Traded Sell Qty."));
                        dtHoldingTable.Columns.Add(new DataColumn("Avg. Sell Price"));
                        dtHoldingTable.Columns.Add(new DataColumn("Net Qty."));
                        dtHoldingTable.Columns.Add(new DataColumn("Blocked"));
                        dtHoldingTable.Columns.Add(new DataColumn("Free balance"));
                        dtHoldingTable.Columns.Add(new DataColumn("LTP"));
                        dtHoldingTable.Columns.Add(new DataColumn("Buy Value"));
                        dtHoldingTable.Columns.Add(new DataColumn("Curr. Value"));
                        dtHoldingTable.Columns.Add(new DataColumn("Gain/Loss"));

                        String strformat = "F2";

                        foreach (DataRow dr in objResultSetHoldings.Tables[0].Rows)
                        {
                            // The format is reset for every row so that a DFM row does not carry
                            // three decimals into the next row.
                            strformat = "F2";
                            DataRow dataRow = dtHoldingTable.NewRow();
                            dataRow["MarketSegmentID"] = dr["nMarketSegmentId"];
                            dataRow["TokenNo"] = dr["nToken"];
                            // Field<int> needs nMarketSegmentId to be a non-null int; any other
                            // value throws and fails the whole request.
                            dataRow["Exchange"] = FT.TradingBL.CommonMethods.GetExchangeNameFromMappedSegmentId(dr.Field<int>("nMarketSegmentId"));
                            // Prices on DFM rows get three decimals and all other rows get two: an
                            // average price of 2.5 shows as "2.500" on DFM and "2.50" elsewhere.
                            if ((string)dataRow["Exchange"] == "DFM")
                            {
                                strformat = "F3";
                            }
                            dataRow["Symbol"] = dr["sSymbol"];
                            // Holding Value always uses two decimals, even on DFM rows.
                            dataRow["Holding Value"] = Convert.ToDouble(dr["nHoldingValue"]).ToString("F2");
                            dataRow["Holding Qty."] = dr["nPreviousHolding"];
                            dataRow["Hold Avg. Price"] = Convert.ToDouble(dr["nAvgPrice"]).ToString(strformat);
                            dataRow["Order Buy Qty."] = dr["nOrderBuyQty"];
                            dataRow["Ord. Sell Qty."] = dr["nOrderSellQty"];
                            dataRow["Traded Buy Qty."] = dr["nBuyQuantity"];
                            dataRow["Avg. Buy Price"] = Convert.ToDouble(dr["nAvgBuyPrice"]).ToString(strformat);
                            dataRow["Traded Sell Qty."] = dr["nSellQuantity"];
                            dataRow["Avg. Sell Price"] = Convert.ToDouble(dr["nAvgSellPrice"]).ToString(strformat);
                            dataRow["Net Qty."] = dr["nNetQuantity"];
                            dataRow["Blocked"] = dr["nBlocked"];
                            dataRow["Free balance"] = dr["nFreeBalance"];
                            dataRow["LTP"] = Convert.ToDouble(dr["nLTP"]).ToString(strformat);
                            double BuyRate;
                            double CurrRate;
                            double HoldingValue;
                            // Buy Value is the free balance times LTP, for example 40 × 2.5 =
                            // "100.00". If either value does not parse as a double in the current
                            // culture, the cell stays null.
                            if (Double.TryParse(Convert.ToString(dr["nFreeBalance"]), out BuyRate) && Double.TryParse(Convert.ToString(dr["nLTP"]), out CurrRate))
                            {
                                dataRow["Buy Value"] = (BuyRate * CurrRate).ToString("F2");
                            }
                            // Current value is the previous holding times LTP, and gain/loss is
                            // that product minus the holding value. With a holding of 100, an LTP
                            // of 2.5 and a holding value of 200, this gives "250.00" and "50.00",
                            // or "50.000" on DFM. BuyRate is reused here to hold the previous
                            // holding.
                            if (Double.TryParse(Convert.ToString(dr["nPreviousHolding"]), out BuyRate) && Double.TryParse(Convert.ToString(dr["nLTP"]), out CurrRate))
                            {
                                dataRow["Curr. Value"] = (BuyRate * CurrRate).ToString("F2");
                                if (Double.TryParse(Convert.ToString(dr["nHoldingValue"]), out HoldingValue))
                                {
                                    dataRow["Gain/Loss"] = ((BuyRate * CurrRate) - (HoldingValue)).ToString(strformat);
                                }
                            }
                            dtHoldingTable.Rows.Add(dataRow);
                        }
                        // The procedure's tables are removed and replaced by the display table, so
                        // the returned DataSet holds only that one table and no status-column
                        // table.
                        objResultSetHoldings.Tables.Clear();
                        objResultSetHoldings.Tables.Add(dtHoldingTable);
                        objGenericResponse.ResponseObject = objResultSetHoldings;
                        objGenericResponse.ResponseStatus = true;
                    }
                    else
                    {
                        // A rejected session returns status false and the error code from the
                        // session check.
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetUserHoldingsByToken", ex);
            }
            return objGenericResponse;
        }

        #endregion

        #region TradeTicker
        /// <summary>
        /// Takes the template id directly instead of an encrypted request and, once the session is
        /// valid, returns the trade ticker rows followed by the status columns.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetTradeTickerDetails(string strTemplateId, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            try
            {
                FT.GenericBL.SITemplate objSITempplate = GenericMethods.GetSITemplateObject(strTemplateId);
                int intErrorCode;
                if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITempplate, false, ReqProduct, strOCTransactionId, out intErrorCode))
                {
                    DataTable dtbl = null;
                    dtbl = FT.TradingBL.Reports.GetTradeTickerDetails();
                    // The table name is set before the copy, so the copy added to the DataSet
                    // keeps the same name.
                    dtbl.TableName = "dtTradeTicekrDetails";
                    DataTable dt = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                    DataSet ds = new DataSet();
                    ds.Tables.Add(dtbl.Copy());
                    ds.Tables.Add(dt);
                    objGenericResponse.ResponseObject = ds;
                    objGenericResponse.ResponseStatus = true;
                }
                else
                {
                    // On a rejected session only the status is set; unlike most methods here, no
                    // ResponseCode is returned.
                    objGenericResponse.ResponseStatus = false;
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTradeTickerDetails", ex);
            }
            return objGenericResponse;
        }
        #endregion

        /// <summary>
        /// Returns the scrip symbols for a market segment, client, prefix and series as text.
        /// EncOCToken is passed on to the session check to tell it how to treat the token.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripSymbols(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            string strResponse = string.Empty;

            try
            {
                String decryptRequest = DecryptData(strRequest);
                // Parsing is inside the try block here, so a malformed request is logged and
                // turned into a failed response instead of being thrown to the caller.
                Dictionary<string, string> FieldsCollection = decryptRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strSITemplateId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SITemplateForLogon).ToString());
                string strMarketSegmentId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.MarketSegmentID).ToString());
                string strClientCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.ClientCode).ToString());
                string strPrefix = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Prefix).ToString());
                string strSeries = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Series).ToString());

                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplateId);

                if (objSITemplate != null)
                {
                    int intErrorCode;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        // Scrip.GetScripSymbols receives the template id string rather than the
                        // resolved template, with an empty string as its third argument.
                        strResponse = Scrip.GetScripSymbols(strSITemplateId, strMarketSegmentId, string.Empty, strClientCode, strPrefix, strSeries);
                    }
                    else
                    {
                        // A rejected session returns status false and the error code from the
                        // session check.
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripSymbols", ex);
            }

            objGenericResponse.ResponseString = strResponse;
            return objGenericResponse;
        }
        /// <summary>
        /// Same flow as GetScripSymbols, but it returns the series text for a market segment,
        /// client and prefix, with no series filter.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripSeries(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            string strResponse = string.Empty;

            try
            {
                String decryptRequest = DecryptData(strRequest);
                Dictionary<string, string> FieldsCollection = decryptRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strSITemplateId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SITemplateForLogon).ToString());
                string strMarketSegmentId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.MarketSegmentID).ToString());
                string strClientCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.ClientCode).ToString());
                string strPrefix = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Prefix).ToString());

                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplateId);
                if (objSITemplate != null)
                {
                    int intErrorCode;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        // The template id is passed as a string with an empty third argument, in
                        // the same way as in the symbol lookup.
                        strResponse = Scrip.GetScripSeries(strSITemplateId, strMarketSegmentId, string.Empty, strClientCode, strPrefix);
                    }
                    else
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripSeries", ex);
            }

            objGenericResponse.ResponseString = strResponse;
            return objGenericResponse;
        }
        /// <summary>
        /// Same flow as the other scrip lookups, adding the expiration date from the request as a
        /// filter and returning the equity scrip details as text.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripDetailsForEquities(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objGenericResponse = new NetNetSL.WebGenericResponse();
            string strResponse = string.Empty;

            try
            {
                String decryptRequest = DecryptData(strRequest);

                Dictionary<string, string> FieldsCollection = decryptRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string strSITemplateId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.SITemplateForLogon).ToString());
                string strMarketSegmentId = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.MarketSegmentID).ToString());
                string strClientCode = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.ClientCode).ToString());
                string strPrefix = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.Prefix).ToString());
                // The expiration date is passed on as the raw request text, without any parsing or
                // validation here.
                string strExpiry = GenericMethods.FindDictionaryVal(FieldsCollection, ((int)Constants.FIXKeyTags.ExpirationDate).ToString());

                FT.GenericBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplateId);

                if (objSITemplate != null)
                {
                    int intErrorCode;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        strResponse = Scrip.GetScripDetailsForEquities(strSITemplateId, strMarketSegmentId, string.Empty, strClientCode, strPrefix, strExpiry);
                    }
                    else
                    {
                        objGenericResponse.ResponseStatus = false;
                        objGenericResponse.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripDetailsForEquities", ex);
            }
            objGenericResponse.ResponseString = strResponse;
            return objGenericResponse;
        }

    }
}
