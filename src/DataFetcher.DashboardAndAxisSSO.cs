/*
 * Serves data requests through static methods. Each one splits a pipe-delimited request (most as
 * "key=value" pairs, some after DecryptData) and resolves the caller's SITemplate or a configured
 * connection string. It then runs stored procedures or report helpers and packs the result into a
 * WebGenericResponse or a plain string. The trade-book and auto-hold methods need
 * CheckAndUpdateWCFSession to succeed before any data is read; otherwise they return its login
 * code. The SSO pair works in sequence: one stores a random six-digit code against a dealer code,
 * and the other later accepts that dealer and code only if a stored procedure finds a match. The
 * security-info method shares the dSettlementType cache across calls, keyed by "segment|scrip",
 * and exceptions inside each method body are caught so callers see a false status or empty result
 * instead of an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FT.GenericBL;
using FT.TradingBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Threading;
using System.Web.Hosting;
using FT.Constant;
using NetNetSL;
using System.Collections.Concurrent;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Returns one page of the good-till-date order book as "headers#rows#total", with fields
        /// separated by "|&amp;|" and rows by "$". strRequest holds pipe-separated fields in order:
        /// data group, dealer code, zero-based page, page size, date, user code and type.
        /// </summary>
        public static WebGenericResponse GetGTDOrderDetails(string strRequest, string strOCToken, string strOCTransactionId, bool EncOCToken = false, bool isDetailsReq = false)
        {
            WebGenericResponse response = new WebGenericResponse();
            DataSet dsGTDBook = new DataSet();

            try
            {
                string[] strsplit = strRequest.Split('|');
                string strDataGroup = strsplit[0].ToString();
                string strDealerCode = strsplit[1].ToString();
                // The incoming page index is zero-based while the report takes a one-based page,
                // so "0" becomes page 1.
                int nPageNo = Convert.ToInt32(strsplit[2]) + 1;
                int nPageSize = Convert.ToInt32(strsplit[3]);
                // Any date text Convert.ToDateTime accepts is normalized to "yyyy-MM-dd" for the
                // report query; unparsable text throws and ends in the generic error response.
                DateTime dTemp = Convert.ToDateTime(strsplit[4].ToString().Trim());
                string strDate = dTemp.ToString("yyyy-MM-dd").Trim();
                string user_code = strsplit[5].ToString();
                string type = strsplit[6].ToString();

                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(user_code);

                // With no template for the user code, the response is returned as constructed,
                // with no status or object set.
                if (objSITemplate != null)
                {
                    Database Database = DatabaseFactory.CreateDatabase(objSITemplate.OMConString, true);

                    dsGTDBook = Reports.GetGTDOrderDetailBook(objSITemplate.OMConString, strDealerCode, strDate, nPageNo, nPageSize);

                    StringBuilder strBuilder = new StringBuilder();
                    StringBuilder strDataBuilder = new StringBuilder();
                    bool isHeader = true;

                    // The inner loop stops before the last column, so that column is never
                    // emitted. For columns A, B, C, D the header becomes "A|&|B|&|C|&|", and two
                    // rows become "a1|&|b1|&|c1$a2|&|b2|&|c2" because the column at Count - 2 gets
                    // no trailing separator.
                    for (int iRowCount = 0; iRowCount < dsGTDBook.Tables[0].Rows.Count; iRowCount++)
                    {
                        // "$" is written before every row except the first, so the data has no
                        // leading or trailing row separator.
                        if (strDataBuilder.Length > 0)
                        { strDataBuilder.Append("$"); }

                        for (int iColCount = 0; iColCount < dsGTDBook.Tables[0].Columns.Count - 1; iColCount++)
                        {
                            // Column names are gathered only while the first row is read, so the
                            // header list appears once; with no rows it stays empty.
                            if (isHeader && iRowCount == 0)
                            {
                                strBuilder.Append(dsGTDBook.Tables[0].Columns[iColCount].ColumnName.ToString()).Append("|&|").ToString();

                                if (iRowCount > 0) { isHeader = false; }
                            }

                            // Positions 23 and 28 are reparsed as dates. Position 23 is written
                            // with time as "dd-MM-yyyy hh:mm:ss tt" (12-hour with AM/PM), and
                            // position 28 as a date only. An empty or non-date value there throws
                            // and fails the whole call.
                            if (iColCount == 23)
                            {
                                DateTime dat = Convert.ToDateTime(dsGTDBook.Tables[0].Rows[iRowCount][iColCount].ToString().Trim());
                                strDataBuilder.Append(dat.ToString("dd-MM-yyyy hh:mm:ss tt").Trim()).Append("|&|");
                            }
                            else if (iColCount == 28)
                            {
                                DateTime dat = Convert.ToDateTime(dsGTDBook.Tables[0].Rows[iRowCount][iColCount].ToString().Trim());
                                strDataBuilder.Append(dat.ToString("dd-MM-yyyy").Trim()).Append("|&|");
                            }
                            else if (iColCount == dsGTDBook.Tables[0].Columns.Count - 2)
                            { strDataBuilder.Append(dsGTDBook.Tables[0].Rows[iRowCount][iColCount].ToString()); }
                            else
                            { strDataBuilder.Append(dsGTDBook.Tables[0].Rows[iRowCount][iColCount].ToString()).Append("|&|"); }
                        }
                    }

                    string strData = strDataBuilder.ToString(0, strDataBuilder.Length);
                    string strColumns = strBuilder.ToString(0, strBuilder.Length);
                    // The total is read from column 31 of the first row only; an empty page
                    // reports "0".
                    string totalRecords = (dsGTDBook.Tables[0].Rows.Count == 0) ? "0" : dsGTDBook.Tables[0].Rows[0][31].ToString();

                    // For one row and a total of 57 the output is "A|&|B|&|C|&|#a1|&|b1|&|c1#57".
                    string strOutput = strColumns + "#" + strData + "#" + totalRecords;


                    response.ResponseStatus = true;
                    response.ResponseObject = strOutput;

                }
            }
            catch (Exception ex)
            {
                // Any parse or query failure, including a request with fewer than seven fields,
                // reaches here. The caller gets only "Error Occurred." while the details go to the
                // log.
                response.ResponseStatus = false;
                response.ResponseObject = "Error Occurred.";
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetGTDOrderDetails", ex);
            }
            return response;

        }
        /// <summary>
        /// Returns the first cell of the first table from stp_GetUserDefaultWorkspace. With no rows
        /// or on any failure, the error is logged and an empty string is returned, so an empty
        /// result and a failure look the same to callers.
        /// </summary>
        public static string GetUserDashboard(string strUserCode)
        {
            string sWorkspace = "";
            try
            {
                DataSet dsCsvSetup = new DataSet();

                Database database = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
                dsCsvSetup = database.ExecuteDataSet("stp_GetUserDefaultWorkspace", strUserCode);

                sWorkspace = dsCsvSetup.Tables[0].Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetUserDashboard", ex);
            }
            return sWorkspace;
        }
        /// <summary>
        /// Issues an SSO code for a dealer. The decrypted request is "key=value" pairs joined by
        /// "|"; key 67 gives the dealer code, and key MID gives a value that is echoed back. On
        /// success ResponseString is "dealer|code|MID".
        /// </summary>
        public static WebGenericResponse InsertAxisSSOLoginDetails(string strRequest)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                // A pair without "=" or a repeated key throws here. The outer catch swallows it
                // without logging, leaving a response with no status set.
                Dictionary<string, string> dTxtArray = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string encSource = GenericMethods.FindDictionaryVal(dTxtArray, "4");
                string encDealerCode = GenericMethods.FindDictionaryVal(dTxtArray, "67");
                string encTimeStamp = GenericMethods.FindDictionaryVal(dTxtArray, "396");
                string encUserCode = GenericMethods.FindDictionaryVal(dTxtArray, "5015");
                string encMAC = GenericMethods.FindDictionaryVal(dTxtArray, "MID");

                // Without a dealer code nothing is stored and the default response is returned.
                if (encDealerCode != "")
                {
                    try
                    {
                        // Four random bytes are read below as an unsigned 32-bit value, for
                        // example 1,000,000.
                        byte[] rndBytes = new byte[4];
                        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                        {
                            rng.GetBytes(rndBytes);
                        }
                        // The modulo keeps the offset within 0..888887, so the code lies in
                        // 111111..999998 and always has six digits. For 1,000,000: 1,000,000 %
                        // 888,888 = 111,112, and adding 111,111 gives 222,223.
                        long sso = 111111 + (BitConverter.ToUInt32(rndBytes, 0) % (999999 - 111111));
                        // ssoId is only 6 digit 
                        Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.AUTH_SER_CONN_STRING, true);

                        // The dealer code is stored upper-cased, while the response below echoes
                        // it as received.
                        database.ExecuteNonQuery("stp_InsertAxisSSOLoginDetails", encDealerCode.ToUpper(), Convert.ToString(sso));

                        objResponse.ResponseStatus = true;
                        objResponse.ResponseString = encDealerCode + "|" + sso + "|" + encMAC;
                    }
                    catch (Exception ex)
                    {
                        // A storage failure is logged and returns false with no code, so the
                        // caller never receives a code that was not saved.
                        objResponse.ResponseStatus = false;
                        ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "InsertAxisSSOLoginDetails", ex);
                    }
                }                
            }
            catch (Exception)
            {

            }
            return objResponse;
        }
        /// <summary>
        /// Validates a dealer code and SSO code of the kind the insert method issues. The request
        /// is "name=value|name=value" with the dealer first and the code second. On a match the
        /// response is "dealer|code".
        /// </summary>
        public static WebGenericResponse RetrieveAxisDetails(string strRequest)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string encDealerCode = "", encMac = "";
                // An empty request returns the default response without touching the database. A
                // request with fewer than two fields throws, is logged and returns false.
                if (strRequest != "")
                {
                    string[] arrRequest = strRequest.Split(Convert.ToChar("|"));
                    // Only the text after the first "=" is kept. A field with no "=" is kept
                    // whole, because IndexOf returns -1 and the substring then starts at 0.
                    encDealerCode = arrRequest[0].ToString().Substring(arrRequest[0].ToString().IndexOf("=") + 1);
                    encMac = arrRequest[1].ToString().Substring(arrRequest[1].ToString().IndexOf("=") + 1);
                    if (encDealerCode != "" && encMac != "")
                    {
                        byte[] data = null;
                        try
                        {
                            // If the code decodes as Base64, its ASCII text replaces it. Otherwise
                            // the FormatException is swallowed and the raw value is used. Six
                            // plain digits are not valid Base64, because the length is not a
                            // multiple of four, so they pass through unchanged.
                            data = Convert.FromBase64String(encMac);
                        }
                        catch { }
                        if (data != null)
                        {
                            encMac = ASCIIEncoding.ASCII.GetString(data);
                        }
                        string sDealerCode = encDealerCode;
                        Database Database = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.AUTH_SER_CONN_STRING, true);
                        DataSet dsSlCplst = Database.ExecuteDataSet("stp_ValidateAxisSSOLoginDetails", sDealerCode, encMac);

                        // Any returned row counts as a match; the row contents are not inspected.
                        if (dsSlCplst.Tables[0].Rows.Count > 0)
                        {
                            objResponse.ResponseStatus = true;
                            objResponse.ResponseString = sDealerCode + "|" + encMac;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "RetrieveAxisDetails", ex);
            }
            return objResponse;
        }
        /// <summary>
        /// Returns three flags for a scrip as "ban|GSM|settlement", for example "False|True|False";
        /// strRequest is "segment|scripCode|userCode". For capital segments ResponseDictionary
        /// carries the GSM lookup result. For derivatives that have a settlement type, it is
        /// replaced by a dictionary holding only "sPhySet".
        /// </summary>
        public static WebGenericResponse GetGSMBANSecurityInfo(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string[] strsplit = strRequest.Split('|');
                int iSeg = Convert.ToInt32(strsplit[0]);
                int iScripCode = Convert.ToInt32(strsplit[1]);
                string user_code = strsplit[2];

                bool bIsBanScriplst = false;
                bool bIsGSM = false;
                bool bIsBTSLB = false;

                string strGSMKey = "";
                string strePhySett = string.Empty;
                string strPhyVal = string.Empty;
                strGSMKey = iSeg + "|" + iScripCode;
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(user_code);

                // The ban check runs only when BANNED_SCRIP_POPUP is "ON"; any nonzero status from
                // GetBannedScripStatus marks the scrip as banned.
                if (ConfigManager.BANNED_SCRIP_POPUP == "ON")
                {
                    if (FT.TradingBL.Scrip.GetBannedScripStatus(objSITemplate.OMConString, iSeg, iScripCode) == 0)
                    { bIsBanScriplst = false; }
                    else
                    { bIsBanScriplst = true; }
                }
                else
                    bIsBanScriplst = false;

                if (iSeg == (int)Constants.Segment.NSECapital || iSeg == (int)Constants.Segment.BSECapital)
                {
                    objResponse.ResponseDictionary = Scrip.GetGSMInfo(user_code, iSeg, iScripCode);
                    // GSM is true only when the lookup returns sData "1" and the issue rate is not
                    // the segment's exempt value: "100" on NSE capital or "0" on BSE capital. For
                    // example, NSE capital with nIssueRate "50" gives true, while "100" gives
                    // false.
                    if ((objResponse.ResponseDictionary["sData"] == "1") == true)
                    {
                        string nIssueRate = objResponse.ResponseDictionary["nIssueRate"];

                        if ((iSeg == (int)Constants.Segment.NSECapital && nIssueRate == "100"))
                        { bIsGSM = false; }
                        else if (iSeg == (int)Constants.Segment.BSECapital && nIssueRate == "0")
                        { bIsGSM = false; }
                        else
                        { bIsGSM = true; }
                    }
                    else
                    { bIsGSM = false; }

                }
                if (iSeg == (int)Constants.Segment.NSEDerivative || iSeg == (int)Constants.Segment.BSEDerivative || iSeg == (int)Constants.Segment.MCXDerivative)
                {
                    // Settlement types are cached in dSettlementType under "segment|scrip". Only
                    // non-empty results are stored, so a scrip without a settlement type is
                    // queried again on every call.
                    if (!dSettlementType.ContainsKey(strGSMKey.ToString().Trim()))
                    {
                        strePhySett = (string)DatabaseFactory.CreateDatabase(objSITemplate.OMConString, true).ExecuteScalar("stp_GetSettlementType", iSeg, iScripCode);

                        if (strePhySett != "")
                        {
                            dSettlementType.Add(strGSMKey.ToString().Trim(), strePhySett.ToString().Trim());
                        }
                    }
                    else
                    {
                        dSettlementType.TryGetValue(strGSMKey.ToString().Trim(), out strePhySett);
                    }
                    strPhyVal = strePhySett.ToString();
                    // A non-empty settlement type sets the third flag, and its value is returned
                    // under "sPhySet".
                    if (strPhyVal != "")
                    {
                        bIsBTSLB = true;
                        objResponse.ResponseDictionary = new Dictionary<string, string>();
                        objResponse.ResponseDictionary.Add("sPhySet", strPhyVal);
                    }
                }
                objResponse.ResponseObject = bIsBanScriplst.ToString() + "|" + bIsGSM.ToString() + "|" + bIsBTSLB.ToString();
                objResponse.ResponseStatus = true;

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetGSMBANSecurityInfo", ex);
            }
            return objResponse;


        }
        /// <summary>
        /// Returns the trade book as a DataSet with readable column names. The decrypted request
        /// carries client (397), segment (1), data group (7), scrip (28), dealer (31), back office
        /// (72), instrument type (5016), filter (465) and user (5015); branch, chart status and
        /// group are sent as "0". A dead session yields false with the login code in ResponseCode.
        /// </summary>
        public static WebGenericResponse GetTradeBookNew(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProductBracketOrder, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                Dictionary<string, string> dTxtArray = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (dTxtArray.Count > 0)
                {
                    string strClientCode = GenericMethods.FindDictionaryVal(dTxtArray, "397");
                    string strSegment = GenericMethods.FindDictionaryVal(dTxtArray, "1");
                    string strDatagroup = GenericMethods.FindDictionaryVal(dTxtArray, "7");
                    string strScripName = GenericMethods.FindDictionaryVal(dTxtArray, "28");
                    string strDealerCode = GenericMethods.FindDictionaryVal(dTxtArray, "31");
                    string strBranch = "0";
                    string strChartStatus = "0";
                    string strGroup = "0";
                    string strBackOffice = GenericMethods.FindDictionaryVal(dTxtArray, "72");
                    string strInstType = GenericMethods.FindDictionaryVal(dTxtArray, "5016");

                    // Filter 465 means "1" for trades only, "5" for open only and "6" for executed
                    // only; any other value leaves all three false.
                    bool bTradesOnly = GenericMethods.FindDictionaryVal(dTxtArray, "465") == "1";
                    bool bOpenOnly = GenericMethods.FindDictionaryVal(dTxtArray, "465") == "5";
                    bool bExecutedOnly = GenericMethods.FindDictionaryVal(dTxtArray, "465") == "6";
                    bool isMap = false;

                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(dTxtArray, "5015"));// get the sertemplate to check whether user exists or not

                    // Open-only requests also set the trades-only flag, so the report receives
                    // bTradesOnly true for both "1" and "5".
                    if (bOpenOnly)
                    {
                        bTradesOnly = bOpenOnly;
                    }
                    // For an unknown user, no status is set and the default response is returned.
                    if (objSITemplate != null)
                    {
                        int iLoginReturn;
                        #region Check For WCF Session And Update Session

                        bool bSessionAlive = FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out iLoginReturn);

                        #endregion Check For WCF Session And Update Session

                        if (bSessionAlive)
                        {
                            DataSet dsTradeBook = Reports.GetTradeBook(objSITemplate.OCProfileDBConString,
                                                                        objSITemplate.OCTransactionDBConString,
                                                                        strClientCode,
                                                                        Convert.ToInt32(strSegment),
                                                                        Convert.ToInt32(strDatagroup),
                                                                        strScripName,
                                                                        strDealerCode,
                                                                        isMap,
                                                                        strInstType,
                                                                        strBranch,
                                                                        strChartStatus,
                                                                        Convert.ToInt32(strBackOffice),
                                                                        strGroup,
                                                                        true,
                                                                        bTradesOnly, bExecutedOnly);

                            DataTable dtColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            // The report table is copied out of dsTradeBook and named "dtData"
                            // before GetFormatedRecoreds formats it for "TB".
                            DataTable dtData = dsTradeBook.Tables[0].Copy();
                            dtData.TableName = "dtData";

                            DataTable dtRRef = new DataTable();
                            dtRRef = CommonMethods.GetFormatedRecoreds(dtData, "TB");
                            // Maps each sColumnId to its display name. A repeated id makes Add
                            // throw, and the call then fails with NNSL145.
                            Hashtable htCol = new Hashtable();
                            for (int i = 0; i < dtColumns.Rows.Count; i++)
                            {
                                htCol.Add(dtColumns.Rows[i]["sColumnId"], dtColumns.Rows[i]["sColumnName"]);
                            }
                            for (int i = 0; i < dtRRef.Columns.Count; i++)
                            {
                                // Only all-digit column names are treated as ids. A matching id is
                                // replaced by its display name with spaces, dots and slashes
                                // removed, so "Avg. Price/Qty" becomes "AvgPriceQty". Ids missing
                                // from the catalogue keep their numeric names.
                                if (dtRRef.Columns[i].ColumnName.All(Char.IsDigit))
                                {
                                    if (htCol.ContainsKey(dtRRef.Columns[i].ColumnName))
                                    {
                                        dtRRef.Columns[i].ColumnName = htCol[dtRRef.Columns[i].ColumnName].ToString().Replace(" ", string.Empty).Replace(".", "").Replace("/", "");
                                    }

                                }
                            }
                            DataSet dsOut = new DataSet();
                            dsOut.Tables.Add(dtRRef);
                            objResponse.ResponseObject = dsOut;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iLoginReturn;
                        }

                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL145");
                }
            }

            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL145");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTradeBook", ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Polls for the outcome of an auto-hold request and returns the shortfall amount. The keys
        /// are data group 28, back-office id 10, user 5015, component 396 and timestamp 67. It
        /// needs a known user, a live session, and at least one of data group or back-office id.
        /// </summary>
        public static WebGenericResponse FetchAutoHoldParams(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                Dictionary<string, string> dTxtArray = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (dTxtArray.Count > 0)
                {
                    string dataGrp = GenericMethods.FindDictionaryVal(dTxtArray, Convert.ToString(28));
                    string BO_Id = GenericMethods.FindDictionaryVal(dTxtArray, Convert.ToString(10));
                    string user_code = GenericMethods.FindDictionaryVal(dTxtArray, Convert.ToString(5015));
                    string Component = GenericMethods.FindDictionaryVal(dTxtArray, Convert.ToString(396));
                    string reqTimestamp = GenericMethods.FindDictionaryVal(dTxtArray, Convert.ToString(67));
                    SITemplate objSITemplate = GenericMethods.GetSITemplateObject(user_code);
                    if (objSITemplate != null)
                    {
                        int iLoginReturn;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct,
                                                                                                                          strOCTransactionId,
                                                                                                                           out iLoginReturn))
                        {
                            if (dataGrp.Length > 0 || BO_Id.Length > 0)
                            {
                                Database oDataService = DatabaseFactory.CreateDatabase(GenericConfigManager.OCPROFILEDB_CONN_STRING, true);
                                DataSet dsAutoHoldData = new DataSet();
                                DataTable dt = new DataTable();
                                // The query runs at most HTML5_AUTOHOLD_DBPOLL_COUNT times and
                                // sleeps HTML5_AUTOHOLD_SLEEP_INTERVAL only after a pending "0"
                                // reply. The request thread can therefore block for about count
                                // times interval.
                                int pollingCount = ConfigManager.HTML5_AUTOHOLD_DBPOLL_COUNT;
                                string orignalErrorStr = string.Empty;
                                string break_string = string.Empty;
                                int iCount;
                                for (iCount = 1; iCount <= pollingCount; iCount++)
                                {
                                    dsAutoHoldData = oDataService.ExecuteDataSet("stp_GetAutoHoldErrorString", dataGrp, BO_Id, reqTimestamp, Component);
                                    // With no rows, the loop retries at once without sleeping.
                                    if (dsAutoHoldData.Tables[0].Rows.Count > 0)
                                    {
                                        // MsgCode "1" means done. The number after "ShortFall=" up
                                        // to the next space becomes the response object, so "...
                                        // ShortFall=2500.50 for ..." gives 2500.5, and the full
                                        // text goes to ResponseString. Without "ShortFall=",
                                        // indexing [1] throws and the catch returns NNSL146.
                                        if (dsAutoHoldData.Tables[0].Rows[0]["MsgCode"].ToString() == "1")
                                        {
                                            DataTable dtAutoHold = dsAutoHoldData.Tables[0].Copy();
                                            objResponse.ResponseStatus = true;
                                            orignalErrorStr = dsAutoHoldData.Tables[0].Rows[0]["ErrorString"].ToString();
                                            break_string = "ShortFall=";
                                            string returnVal = orignalErrorStr.Split(new string[] { break_string }, StringSplitOptions.None)[1].Split(new string[] { " " }, StringSplitOptions.None)[0];
                                            objResponse.ResponseObject = Convert.ToDouble(returnVal);
                                            objResponse.ResponseString = orignalErrorStr;
                                            break;
                                        }
                                        else if (dsAutoHoldData.Tables[0].Rows[0]["MsgCode"].ToString() == "-1")
                                        {
                                            // MsgCode "-1" stops polling with a false status and
                                            // no message.
                                            objResponse.ResponseStatus = false;
                                            break;
                                        }
                                        else if (dsAutoHoldData.Tables[0].Rows[0]["MsgCode"].ToString() == "0")
                                        {
                                            Thread.Sleep(ConfigManager.HTML5_AUTOHOLD_SLEEP_INTERVAL);
                                            continue;
                                        }
                                        else
                                        {
                                            #region changes for displaying custom messages
                                            // Any other code stops polling and passes the stored
                                            // error string to the caller as its message.
                                            objResponse.ResponseStatus = false;
                                            objResponse.ResponseString = dsAutoHoldData.Tables[0].Rows[0]["ErrorString"].ToString();
                                            break;
                                            #endregion
                                        }
                                    }

                                }
                                // iCount passes the limit only when every pass ended without a
                                // break. With a limit of 3 and three pending replies, it ends at 4
                                // and reports "No records Found". A limit of 0 skips polling and
                                // reports the same.
                                if (iCount > pollingCount)
                                {
                                    objResponse.ResponseStatus = false;
                                    objResponse.ResponseString = "No records Found";
                                }
                            }
                            else
                            {
                                objResponse.ResponseStatus = false;
                                objResponse.ResponseString = "Please provide one of the parameters";
                            }
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iLoginReturn;
                        }
                    }
                    else
                    {
                        objResponse.ResponseStatus = false;
                        objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL177");
                    }
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                }

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "FetchAutoHoldParams", ex);

            }
            return objResponse;
        }

        /// <summary>
        /// Returns "ON" only when the SIBHOLD switch in PGConfigManager is not "OFF" and the user's
        /// banks, filtered to PG_ALLOWEDBANKS, reduce to exactly one distinct bank whose id is
        /// "SIBHOLD"; otherwise it returns "OFF".
        /// </summary>
        public static string IsSIBMenu(string UserId, string GroupId)
        {
            string bIsSIB = "";
            try
            {
                #region control for SIB
                Database AdmindataSAService = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
                DataSet dsCplst = AdmindataSAService.ExecuteDataSet("stp_WAGetUser", UserId, GroupId);

                // The user's banks come from the fifth result table (index 4) of stp_WAGetUser.
                DataTable dtBankCplst = dsCplst.Tables[4].DefaultView.ToTable();
                DataTable dtBank = new DataTable();
                dtBank.Columns.Add("sBankId", typeof(System.String));
                dtBank.Columns.Add("sBankName", typeof(System.String));
                DataRow drBank = null;

                DataView dv = new DataView();
                dv.Table = dtBankCplst;
                // The allowed-bank list is formatted for an IN filter, and the remaining rows are
                // sorted by sBankId.
                dv.RowFilter = "sBankId in (" + GenericMethods.FormatStringinInQueryFormat(PGConfigManager.PG_ALLOWEDBANKS) + ")";
                dv.Sort = "sBankId asc";
                dtBankCplst = dv.ToTable();

                foreach (DataRow dr in dtBankCplst.Rows)
                {
                    drBank = dtBank.NewRow();
                    drBank["sBankId"] = dr["sBankId"];
                    drBank["sBankName"] = dr["sBankName"];
                    dtBank.Rows.Add(drBank);
                }
                // ToTable(true) keeps distinct id/name pairs, so duplicate rows for one bank count
                // once.
                dtBank = dtBank.DefaultView.ToTable(true);

                string IsSIBMENU = "ON";
                // The switch and count tests run before Rows[0] is read. With zero banks, Rows[0]
                // throws, the error is logged, and the method returns "" rather than "OFF".
                if (PGConfigManager.PG_RALLETIX_SIBHOLD == "OFF")
                {
                    IsSIBMENU = "OFF";
                }
                else if (dtBank.Rows.Count > 1)
                {
                    IsSIBMENU = "OFF";
                }
                else if (dtBank.Rows[0]["sBankId"].ToString() != "SIBHOLD")
                {
                    IsSIBMENU = "OFF";
                }
                bIsSIB = IsSIBMENU;
                #endregion
            }
            catch (Exception ex)
            {

                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "IsSIBMenu", ex);

            }
            return bIsSIB;
        }
        /// <summary>
        /// Returns interop configuration for the user in key 5015 of a plain, non-decrypted
        /// "key=value|..." request.
        /// </summary>
        public static WebGenericResponse GetInteropConfiguration(string strRequestData)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                Dictionary<string, string> dTxtArray = strRequestData.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string SBOCode = GenericMethods.FindDictionaryVal(dTxtArray, Convert.ToString(5015));
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                // The result is copied before being added to the new DataSet, because a DataTable
                // can belong to only one DataSet and Add throws if it already has one.
                dt = FT.TradingBL.InteropConfiguration.getInteropDetails(SBOCode).Copy();
                ds.Tables.Add(dt);
                // An empty table yields false with no message; a failure yields false with
                // NNSL148.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    objResponse.ResponseObject = ds;
                    objResponse.ResponseStatus = true;

                }
                else
                {
                    objResponse.ResponseStatus = false;
                }

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL148");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetInteropConfiguration", ex);
            }
            return objResponse;
        }
    }
}
