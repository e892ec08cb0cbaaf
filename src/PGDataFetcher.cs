/*
 * Serves payment-gateway requests: ledger and funds-transfer reports, bank-to-product mappings,
 * disclaimers, product lists and withdrawal requests. The ledger, funds, product and withdrawal
 * methods split a pipe-delimited request string. Each one validates the session through
 * CheckAndUpdateWCFSession before it touches the gateway database. Data is read through Enterprise
 * Library stored procedures. Results return in a WebGenericResponse as one of three forms: a flat
 * string with '$' between rows and '|' between fields, a DataSet, or a dictionary. Exceptions
 * raised inside the try blocks are logged with ErrorLogInfo and become a failure response.
 * GetAllBankMappedToProduct reads UpdateBankAndProductMapping's tables by position, and
 * GetPGProducts can hand off to FillPGProductList.
 */
#region Using Directives
using System;
using System.Data;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Collections.Concurrent;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Constants = FT.Constant.Constants;
using System.Linq;
using FT.GenericBL;
#endregion


namespace WEBBL
{
    public partial class PGDataFetcher
    {
        // Generic method For caching
        public static void AddCacheObject(string strCacheName, object objCacheItem)
        {

            // Cache.Add with no absolute or sliding expiry keeps the item until it is removed or
            // evicted; High priority only makes eviction under memory pressure less likely. Add
            // does not replace an entry already stored under the same key, so a caller that needs
            // a fresh value must call RemoveCacheObject first. HttpContext.Current must be set, so
            // this only works on a thread serving an ASP.NET request.
            HttpContext.Current.Cache.Add(strCacheName, objCacheItem, null,
                                          System.Web.Caching.Cache.NoAbsoluteExpiration,
                                          System.Web.Caching.Cache.NoSlidingExpiration,
                                          System.Web.Caching.CacheItemPriority.High, null);

        }
        /// <summary>
        /// Drops a named item from the application cache of the current request; a key that is not
        /// present is simply skipped.
        /// </summary>
        public static void RemoveCacheObject(string strCacheName)
        {
            if (HttpContext.Current.Cache[strCacheName] != null)
            {
                HttpContext.Current.Cache.Remove(strCacheName);
            }

        }


        // Ledger Statement for Payment Gateway
        public static NetNetSL.WebGenericResponse GetLedgerReport(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResponse = new NetNetSL.WebGenericResponse();
            FT.GenericBL.GenericResponse objGenericResponse = new FT.GenericBL.GenericResponse();
            int nResponseCode;
            DataSet dsLedgerDetails;
            string UserId, sFromDate, sToDate, bankId, searchtype = null, searchtext;
            double sBalance;
            int sClientBalance;
            // Whitelist of ledger columns kept in the output; every other column of the returned
            // table is dropped. The kept columns are then written by position, so the result set's
            // own column order decides the field order of each row.
            string[] strArr = new string[] { "sClientId", "sTxnRefNo", "sTransactionDesc", "nDebitAmount", "nCreditAmount", "nBalanceAmount", "dtTransactionDate" };
            // Collects ordinals of the columns to drop; SortedList keeps them ascending, so the
            // removal loop can walk them from highest to lowest.
            SortedList sortedListToRemove = new SortedList();
            try
            {

                // Expected layout is
                // UserId|FromDate|ToDate|BankId|Balance|SearchText|SearchType|ClientBalance|SITemplate;
                // fewer than nine fields throws IndexOutOfRangeException, which the catch turns
                // into 'Failed to get records'.
                string[] arrTempReq = strRequest.Split(Convert.ToChar("|"));
                UserId = arrTempReq[0];
                sFromDate = arrTempReq[1];
                sToDate = arrTempReq[2];
                bankId = arrTempReq[3];
                sBalance = Convert.ToDouble(arrTempReq[4]);
                // Colons in the search text and search type are replaced with slashes before the
                // query, e.g. 'a:b' becomes 'a/b'.
                searchtext = arrTempReq[5].Replace(":", "/");
                searchtype = arrTempReq[6].Replace(":", "/");
                // Convert.ToInt16 accepts only -32768 to 32767, and a non-numeric value throws;
                // either failure ends in the catch block.
                sClientBalance = Convert.ToInt16(arrTempReq[7]);

                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(arrTempReq[8]);
                // The session must validate before any data is read; on rejection the method
                // returns at once with only a false status and the response code set, without a
                // ResponseString.
                if (!FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseCode = nResponseCode;
                    return objResponse;
                }


                // The query is delegated to User.GetLedgerReport on the gateway connection; a true
                // ResponseStatus means ResponseObject holds a DataSet whose first table is the
                // ledger.
                objGenericResponse = FT.UserBL.User.GetLedgerReport(UserId, sFromDate, sToDate, bankId, sBalance, searchtext, searchtype, sClientBalance,
                                          FT.GenericBL.GenericConfigManager.PG_CONN_STRING);

                // A false status from the ledger query is reported as 'No records found'. A true
                // status with zero rows still succeeds below and yields an empty ResponseObject
                // string.
                if (objGenericResponse.ResponseStatus)
                {
                    dsLedgerDetails = (DataSet)objGenericResponse.ResponseObject;
                    for (int i = 0; i < dsLedgerDetails.Tables[0].Columns.Count; i++)
                    {

                        // IndexOf on the column's own name yields i, so both the key and the value
                        // in the sorted list are the ordinal of a column not in strArr.
                        if (!strArr.Contains(dsLedgerDetails.Tables[0].Columns[i].ColumnName))
                        {
                            sortedListToRemove.Add(dsLedgerDetails.Tables[0].Columns.IndexOf(dsLedgerDetails.Tables[0].Columns[i].ColumnName), dsLedgerDetails.Tables[0].Columns.IndexOf(dsLedgerDetails.Tables[0].Columns[i].ColumnName));
                        }
                    }
                    // Removing extra columns from table
                    for (int i = sortedListToRemove.Count - 1; i >= 0; i--)
                    {
                        // Removing from the highest ordinal down keeps the lower stored ordinals
                        // valid. For example, with unwanted columns at 0, 2 and 3, deleting 3,
                        // then 2, then 0 hits the right columns. Ascending order would shift 2 and
                        // 3 once 0 was gone.
                        dsLedgerDetails.Tables[0].Columns.RemoveAt(Convert.ToInt16(sortedListToRemove.GetByIndex(i)));
                    }
                    // based on the order they are present 
                    StringBuilder sb = new StringBuilder();
                    // Each row becomes seven '|'-separated fields with '$' only between rows; the
                    // date is the last field and has no '|' after it.
                    for (int i = 0; i < dsLedgerDetails.Tables[0].Rows.Count; i++)
                    {
                        if (sb.Length != 0)
                            sb.Append("$");
                        sb.Append(dsLedgerDetails.Tables[0].Rows[i][0].ToString()).Append("|");
                        sb.Append(dsLedgerDetails.Tables[0].Rows[i][1].ToString()).Append("|");
                        sb.Append(dsLedgerDetails.Tables[0].Rows[i][2].ToString()).Append("|");
                        sb.Append(dsLedgerDetails.Tables[0].Rows[i][3].ToString()).Append("|");
                        sb.Append(dsLedgerDetails.Tables[0].Rows[i][4].ToString()).Append("|");
                        sb.Append(dsLedgerDetails.Tables[0].Rows[i][5].ToString()).Append("|");
                        // Column 6 is parsed from its string form with the current culture, even
                        // for the first row whose date is not written; an empty or unparseable
                        // value throws into the catch.
                        DateTime dtTemp = Convert.ToDateTime(dsLedgerDetails.Tables[0].Rows[i][6].ToString());
                        // The first row carries an empty date field and reads like
                        // 'C1|R1|desc|0|0|500|'. Later rows end with the date in 12-hour
                        // dd-MM-yyyy hh:mm:ss tt form.
                        if (i == 0)
                        {
                            sb.Append("");
                        }
                        else
                        {
                            sb.Append(dtTemp.ToString("dd-MM-yyyy hh:mm:ss tt").Trim());  // The local IN time IN the ledger
                        }
                    }
                    // ToString(0, Length) returns the whole builder; a table with no rows gives an
                    // empty string.
                    string ret = sb.ToString(0, sb.Length);
                    objResponse.ResponseString = "success";
                    objResponse.ResponseObject = ret;
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = "No records found";
                }

            }

            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = "Failed to get records";
                // Any exception from parsing, the session check, the query or the formatting ends
                // here with a generic failure text and a log entry.
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetLedgerReport", ex);
            }
            finally
            {
            }
            return objResponse;
        }




        /// <summary>
        /// It is used to get Payment gateway report for with drawal
        /// </summary>
        /// <param name="strRequest">UserId|FromDate|ToDate|TransactionId|MobileNo|Status|EmailId|SITemplate
        ///        FromDate and ToDate as MM:dd:yyyy, "0" when not given</param>
        /// <returns>NetNetSL.WebGenericResponse</returns>



        public static NetNetSL.WebGenericResponse GetFundsReport(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Seperate the mandetory and non mandatory fields  

            NetNetSL.WebGenericResponse objResponse = new NetNetSL.WebGenericResponse();
            FT.GenericBL.GenericResponse objGenericResponse = new FT.GenericBL.GenericResponse();
            DataSet dsFundsReport;
            string uid, mobileno, emailid;
            string[] strArrTime;
            string[] strArrTime1;
            string fromdate;
            string todate;

            // The nine columns kept for the funds report. After unwanted columns are dropped they
            // are forced into this exact order, so the positions 0 to 8 used while building the
            // string depend on this list and on the SetOrdinal calls.
            string[] strArr = new string[] { "sProductName", "nAmount", "nTxnRefNo", "sBankId", "sDescription", "nResponseCode", "sDateTime", "sHoldExpiryDate", "sBankRefNo" };
            SortedList sortedListToRemove = new SortedList();
            try
            {

                // Status is index 5 and EmailId index 6, while the stored procedure receives
                // mobile number, then status, then email; fewer than eight fields throws into the
                // catch.
                string[] arrTempReq = strRequest.Split(Convert.ToChar("|"));
                uid = arrTempReq[0];
                // A value containing ':' is read as MM:dd:yyyy and rebuilt as
                // parts[2]+parts[0]+parts[1], giving yyyyMMdd. Any other value is sent as the
                // literal '0'. A value with a colon but fewer than three parts throws.
                if (arrTempReq[1].Contains(":"))
                {
                    strArrTime1 = arrTempReq[1].ToString().Split(':');
                    fromdate = strArrTime1[2] + strArrTime1[0] + strArrTime1[1];
                }
                else
                {
                    fromdate = "0";
                }

                // The to date uses the same MM:dd:yyyy to yyyyMMdd rebuild, with the same '0'
                // fallback.
                if (arrTempReq[2].Contains(":"))
                {
                    strArrTime = arrTempReq[2].ToString().Split(':');
                    todate = strArrTime[2] + strArrTime[0] + strArrTime[1];
                }
                else
                {
                    todate = "0";
                }

                // A non-numeric transaction id throws FormatException and ends as 'Failed to get
                // records'.
                Int64 nTransactionID = Convert.ToInt64(arrTempReq[3]);
                mobileno = arrTempReq[4];
                emailid = arrTempReq[6];
                string Status = arrTempReq[5];

                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(arrTempReq[7]);
                // As in the ledger report, a rejected session returns only a false status and the
                // response code, before any database access.
                if (!FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out int nResponseCode))
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseCode = nResponseCode;
                    return objResponse;
                }

                Database pgDatabase = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true);

                // Parameter values are matched to stp_GetFundsTransferReport by position, so this
                // argument order must follow the procedure's parameter order.
                dsFundsReport = pgDatabase.ExecuteDataSet("stp_GetFundsTransferReport", uid, fromdate, todate, nTransactionID, mobileno, Status, emailid);

                // Zero rows gives 'No records found'; unlike the ledger report, an empty result is
                // not reported as success.
                if (dsFundsReport.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsFundsReport.Tables[0].Columns.Count; i++)
                    {

                        if (!strArr.Contains(dsFundsReport.Tables[0].Columns[i].ColumnName))
                        {
                            sortedListToRemove.Add(dsFundsReport.Tables[0].Columns.IndexOf(dsFundsReport.Tables[0].Columns[i].ColumnName), dsFundsReport.Tables[0].Columns.IndexOf(dsFundsReport.Tables[0].Columns[i].ColumnName));
                        }
                    }
                    // Removing extra columns from table
                    for (int i = sortedListToRemove.Count - 1; i >= 0; i--)
                    {
                        // The same high-to-low removal as the ledger report keeps the stored
                        // ordinals valid while columns are deleted.
                        dsFundsReport.Tables[0].Columns.RemoveAt(Convert.ToInt16(sortedListToRemove.GetByIndex(i)));
                    }

                    // Each named column must exist. For a missing one the indexer returns null and
                    // SetOrdinal throws NullReferenceException, which is reported as 'Failed to
                    // get records'.
                    dsFundsReport.Tables[0].Columns["sProductName"].SetOrdinal(0);
                    dsFundsReport.Tables[0].Columns["nAmount"].SetOrdinal(1);
                    dsFundsReport.Tables[0].Columns["nTxnRefNo"].SetOrdinal(2);
                    dsFundsReport.Tables[0].Columns["sBankId"].SetOrdinal(3);
                    dsFundsReport.Tables[0].Columns["sDescription"].SetOrdinal(4);
                    dsFundsReport.Tables[0].Columns["nResponseCode"].SetOrdinal(5);
                    dsFundsReport.Tables[0].Columns["sDateTime"].SetOrdinal(6);
                    dsFundsReport.Tables[0].Columns["sHoldExpiryDate"].SetOrdinal(7);
                    dsFundsReport.Tables[0].Columns["sBankRefNo"].SetOrdinal(8);


                    // A schema-only clone lets nResponseCode become a string column, which
                    // DataColumn allows only while the table holds no rows. ImportRow then
                    // converts each code as it copies, so the comparison with '0' below works on
                    // text.
                    DataSet cloneDS = new DataSet();
                    cloneDS.Tables.Add(dsFundsReport.Tables[0].Clone());
                    cloneDS.Tables[0].Columns["nResponseCode"].DataType = typeof(string);

                    for (int i = 0; i < dsFundsReport.Tables[0].Rows.Count; i++)
                    {
                        cloneDS.Tables[0].ImportRow(dsFundsReport.Tables[0].Rows[i]);
                    }

                    #region Else
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0; i < cloneDS.Tables[0].Rows.Count; i++)
                    {
                        if (sb.Length != 0)
                            sb.Append("$");

                        sb.Append(cloneDS.Tables[0].Rows[i][0].ToString()).Append("|");
                        sb.Append(cloneDS.Tables[0].Rows[i][1].ToString()).Append("|");
                        sb.Append(cloneDS.Tables[0].Rows[i][2].ToString()).Append("|");
                        sb.Append(cloneDS.Tables[0].Rows[i][3].ToString()).Append("|");
                        sb.Append(cloneDS.Tables[0].Rows[i][4].ToString()).Append("|");


                        // Column 5 is the response code. Exactly '0' prints Success; anything
                        // else, including an empty value, prints Failure.
                        if (cloneDS.Tables[0].Rows[i][5].ToString() == "0")
                            sb.Append("Success").Append("|");
                        else
                            sb.Append("Failure").Append("|");
                        // The date is trimmed and parsed with the current culture, then rewritten
                        // in 12-hour dd-MM-yyyy hh:mm:ss tt form; an empty or unparseable value
                        // throws.
                        DateTime dtTemp = Convert.ToDateTime(cloneDS.Tables[0].Rows[i][6].ToString().Trim());

                        sb.Append(dtTemp.ToString("dd-MM-yyyy hh:mm:ss tt").Trim());

                        // Show hold expiry date only for INGHOLD page
                        if (Status == "INGHOLD")
                        {
                            // The hold expiry field appears only when Status is exactly 'INGHOLD'.
                            // Rows then have nine fields instead of eight, so a consumer must know
                            // which status it asked for to split rows correctly.
                            sb.Append("|");
                            sb.Append(cloneDS.Tables[0].Rows[i][7].ToString().Trim());
                        }
                        sb.Append("|");

                        // The bank reference is always the last field, with no '|' after it.
                        sb.Append(cloneDS.Tables[0].Rows[i][8].ToString().Trim());
                    }
                    #endregion

                    string ret = sb.ToString(0, sb.Length);
                    objResponse.ResponseString = "success";
                    objResponse.ResponseObject = ret;
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = "No records found";
                }

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetFundsReport", ex);
            }
            finally
            {
            }
            return objResponse;
        }

        /// <summary>
        /// Returns four tables in a fixed order. First come the banks mapped to products, limited
        /// to allowed banks unless BankingOption is '3'. Then come the product/bank pairs that
        /// survive that limit, a copy of the procedure's third table, and a one-row Key/Value flag
        /// saying whether any master bank id starts with 'UPI'. The default empty BankingOption
        /// applies the filter. On an exception the error is logged, and an empty DataSet comes back
        /// if the failure happens before the result is assembled.
        /// </summary>
        public static DataSet UpdateBankAndProductMapping(string BankingOption = "")
        {
            Database dbApp = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true);
            DataSet ds = new DataSet();
            DataSet dsReturn = new DataSet();
            Boolean Product_UPI_MappingExists = false;
            DataTable dtProduct_UPI_Mapping = new DataTable();

            try
            {
                // The procedure must return at least three tables. Table 0 needs sBankId,
                // sProductId and sMasterBankId, table 1 needs sProductId and sMasterBankId, and
                // table 2 is passed through unchanged.
                ds = dbApp.ExecuteDataSet("stp_PGGetBankListMappedToProduct");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Any() is turned into its string form and compared with 'False', so the flag
                    // becomes true as soon as one sMasterBankId begins with 'UPI'.
                    if (Convert.ToString(ds.Tables[0].AsEnumerable().Where(x => Convert.ToString(x.Field<string>("sMasterBankId")).StartsWith("UPI")).Any()).Equals("False"))
                    {
                        Product_UPI_MappingExists = false;
                    }
                    else
                    {
                        Product_UPI_MappingExists = true;
                    }


                    // The flag table only gets columns and a row when table 0 has rows; otherwise
                    // an empty table with no columns takes fourth place in the result.
                    dtProduct_UPI_Mapping.Columns.Add("Key");
                    dtProduct_UPI_Mapping.Columns.Add("Value");
                    dtProduct_UPI_Mapping.Rows.Add("Product_UPI_MappingExists", Product_UPI_MappingExists.ToString());
                }

                DataView dv = new DataView();
                DataTable dtNew = new DataTable();
                if (BankingOption != "3")
                {
                    DataView dvCheck = ds.Tables[0].DefaultView;
                    // Keeps only banks listed in PG_ALLOWEDBANKS, formatted into an IN list;
                    // ToTable then produces a standalone table from the filtered view.
                    dvCheck.RowFilter = "sBankId in (" + GenericMethods.FormatStringinInQueryFormat(PGConfigManager.PG_ALLOWEDBANKS) + ")";
                    dtNew = dvCheck.ToTable();
                }
                else
                {
                    dtNew = ds.Tables[0].DefaultView.ToTable(); // check which option it comes from. i.e., web/ios, so that it returns all banks for android, as for 3 it is checking with pg_allowedbanks and returning so bank_product don't appear for payments, but we need it for cheque with payments case
                }
                DataTable dtTemp = ds.Tables[1];

                // dtRes starts as a full copy of the pair table and loses each pair whose product
                // and master bank have no row in dtNew. For example, if bank B is filtered out,
                // the pair (P1, B) is removed, so only pairs for kept banks remain.
                DataTable dtRes = dtTemp.Copy();
                foreach (DataRow dr in dtTemp.Rows)
                {
                    // Matching uses both sProductId and sMasterBankId, with each value quoted as a
                    // string inside the filter expression.
                    DataRow[] drs = dtNew.Select("sProductId" + " = '" + dr["sProductId"] + "' and sMasterBankId" + " = '" + dr["sMasterBankId"] + "'");
                    if (drs == null || drs.Length == 0)
                    {
                        // Rows are removed from the copy while the loop enumerates the original,
                        // because removing rows from the collection being walked by foreach would
                        // throw; only the first matching row is removed.
                        DataRow[] drRow = dtRes.Select("sProductId" + " = '" + dr["sProductId"] + "' and sMasterBankId" + " = '" + dr["sMasterBankId"] + "'");
                        if (drRow != null)
                            dtRes.Rows.Remove(drRow[0]);
                    }
                }
                // A DataTable can belong to only one DataSet, so table 2, still owned by ds, is
                // added as a copy, while dtNew and dtRes are already standalone. Callers index
                // this result by position, so the order matters.
                dsReturn = new DataSet();
                dsReturn.Tables.Add(dtNew);
                dsReturn.Tables.Add(dtRes);
                dsReturn.Tables.Add(ds.Tables[2].Copy());
                dsReturn.Tables.Add(dtProduct_UPI_Mapping);
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "UpdateBankProductmapping", ex);
            }
            return dsReturn;
        }



        // For request payment set bank , product, payment option dropdown 
        public static NetNetSL.WebGenericResponse GetAllBankMappedToProduct()
        {

            // product to bank Mapping 

            NetNetSL.WebGenericResponse objResponse = new NetNetSL.WebGenericResponse();
            try
            {
                Database dbApp = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true);
                // Called with the default BankingOption, so the allowed-bank filter applies. The
                // dictionary is built from table 2, the third table passed through from the
                // procedure.
                DataSet dsAllBanks = UpdateBankAndProductMapping();
                // An empty DataSet, which UpdateBankAndProductMapping returns after an early
                // failure, is reported as 'No records found'.
                if (dsAllBanks != null && dsAllBanks.Tables.Count > 0)
                {
                    // Entries map column 1 of each row to column 0, after a leading 'Select all'
                    // entry with an empty value. A repeated column-1 value, or one equal to
                    // 'Select all', throws ArgumentException and yields 'Failed to get records'.
                    Dictionary<string, string> resDict = new Dictionary<string, string>();
                    resDict.Add("Select all", "");
                    for (int i = 0; i < dsAllBanks.Tables[2].Rows.Count; i++)
                        resDict.Add(dsAllBanks.Tables[2].Rows[i][1].ToString(), dsAllBanks.Tables[2].Rows[i][0].ToString());

                    objResponse.ResponseString = "success";
                    objResponse.ResponseDictionary = resDict;
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = "No records found";
                }
            }

            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetAllBankMappedToProduct", ex);
            }
            finally
            {
            }
            return objResponse;
        }

        // disclaimer for withdrawal and deposit strRequest Transaction Type DEPOSIT; WITHDRAWAL
        public static NetNetSL.WebGenericResponse GetDisclaimerDetails(string strRequest, string strOCToken, bool EncOCToken, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResponse = new NetNetSL.WebGenericResponse();
            try
            {
                // The request string is passed unparsed to GenericMethods.GetDisclaimerDetails,
                // and no session check runs here, unlike in the report methods.
                DataTable dtDisclaimerDetails = FT.GenericBL.GenericMethods.GetDisclaimerDetails(strRequest);
                if (dtDisclaimerDetails != null && dtDisclaimerDetails.Rows.Count > 0)
                {
                    DataSet result = new DataSet("Result");
                    // Copy() yields a table that belongs to no DataSet, which Tables.Add requires;
                    // the wrapping set is named 'Result'.
                    result.Tables.Add(dtDisclaimerDetails.Copy());
                    objResponse.ResponseString = "success";
                    objResponse.ResponseObject = result;
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = "No records found";
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetDisclaimerDetails", ex);
            }
            finally
            {
            }
            return objResponse;
        }

        // for disclaimer notification
        public static NetNetSL.WebGenericResponse GetDisclaimerNotification(string strRequest, string strOCToken, bool EncOCToken, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResponse = new NetNetSL.WebGenericResponse();
            try
            {

                Database dbApp = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true);

                // ExecuteScalar returns the first column of the first row. With no rows the result
                // is null and ToString throws, ending as a failure. A database NULL becomes an
                // empty string and still counts as success.
                object result = dbApp.ExecuteScalar("stp_GetDisclaimer");

                objResponse.ResponseString = "success";
                objResponse.ResponseObject = result.ToString();
                objResponse.ResponseStatus = true;

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetDisclaimerDetails", ex);
            }
            finally
            {
            }
            return objResponse;
        }



        /// <summary>
        /// It is Used to PGProducts
        /// </summary>

        public static NetNetSL.WebGenericResponse GetPGProducts(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {

            NetNetSL.WebGenericResponse objResponse = new NetNetSL.WebGenericResponse();
            DataSet dsTrade = new DataSet();

            // Expected layout is
            // UserId|GroupId|GroupCode|ManagerVersion|OdinUser|LoggedViaOdin|SITemplate. This
            // parsing runs before the try, so a short request, or a flag Convert.ToBoolean cannot
            // read as 'True' or 'False' in any case, throws to the caller instead of returning a
            // failure response.
            string[] arrTempReq = strRequest.Split(Convert.ToChar("|"));
            string strUserId = arrTempReq[0];
            string strGroupId = arrTempReq[1];
            string sGroupCode = arrTempReq[2];
            string strManagerVesrion = arrTempReq[3];
            string strSITemplate;
            bool bOdinUser = Convert.ToBoolean(arrTempReq[4]);
            bool bLoggedViaOdin = Convert.ToBoolean(arrTempReq[5]);
            strSITemplate = arrTempReq[6];
            try
            {
                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSITemplate);
                if (!FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out int nResponseCode))
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseCode = nResponseCode;
                    return objResponse;
                }

                Database dbApp = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true);

                // When PG_DisplayProductsMappingAccToBrokerAcc is exactly 'OFF', the raw
                // stp_GetProducts result is returned. Any other value, including other casing,
                // routes through FillPGProductList with the user's group and Odin flags.
                if (PGConfigManager.PG_DisplayProductsMappingAccToBrokerAcc == "OFF")
                {
                    DataSet dsProductListDefault = new DataSet();
                    dsProductListDefault = dbApp.ExecuteDataSet("stp_GetProducts", strManagerVesrion);

                    dsTrade = dsProductListDefault;
                }
                else
                    dsTrade = FillPGProductList(strUserId, strGroupId, sGroupCode, strManagerVesrion, bOdinUser, bLoggedViaOdin, strSITemplate);

                objResponse.ResponseString = "success";
                // ResponseObject is a DataSet in both branches. When FillPGProductList fails, that
                // DataSet has no tables, yet the status here is still true.
                objResponse.ResponseObject = dsTrade;
                objResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = "Failed to get records";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetPGProducts", ex);
            }
            finally
            {

            }
            return objResponse;
        }


        /// <summary>
        /// Builds the product dropdown for a user. It loads products and a market-segment map,
        /// derives a comma list of allowed segments from the user's segments and products, and
        /// filters the products by it. From the premium view it keeps only products listed in the
        /// segment map, then sorts and puts a 'Select Product' row first. Behaviour splits on
        /// whether the user is an Odin user or logged via Odin. On an exception, or when the
        /// procedure returns nothing, a DataSet with no tables is returned.
        /// </summary>
        public static DataSet FillPGProductList(string sUserId, string sGroupId, string sGroupCode, string strManagerVersion, bool bOdinUser, bool bLoggedViaOdin, string strSITemplate)
        {
            /* To fill the product list */
            DataSet dsTemp = new DataSet();
            try
            {
                string strAllowNonSysProd = PGConfigManager.PG_ALLOW_NON_SYSTEM_PRODUCT;
                string strProductFilter = string.Empty;
                DataSet dsProductList = new DataSet();
                // Table 0 carries sProductId, sProductName, nSequenceId, nOMMktSegId and, for the
                // Odin path, bSystemProduct; table 1, when present, pairs sProductId with
                // nMarketSegmentId.
                dsProductList = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true).ExecuteDataSet("stp_PGGetProducts", strManagerVersion);
                if (dsProductList != null && dsProductList.Tables.Count > 0)
                {
                    DataTable dtProduct = dsProductList.Tables[0];

                    DataView dvProducts = dtProduct.DefaultView;
                    string sAllowedMktSeg = string.Empty;

                    // Users who are neither Odin users nor logged via Odin get a rebuilt table
                    // with no bSystemProduct column. The later bSystemProduct filters only run for
                    // Odin users, so they never touch this table.
                    if (!bOdinUser && !bLoggedViaOdin)
                    {
                        // Case when not an Odin user and not logged via Odin
                        DataTable dt = new DataTable();
                        dt.Columns.Add("sProductId", System.Type.GetType("System.String"));
                        dt.Columns.Add("sProductName", System.Type.GetType("System.String"));
                        dt.Columns.Add("nActive", System.Type.GetType("System.Int32"));
                        dt.Columns.Add("nOMMktSegId", System.Type.GetType("System.String"));
                        dt.Columns.Add("nSequenceId", System.Type.GetType("System.Int32"));

                        if (PGConfigManager.PG_EXCHANGES_ALLOWED == "OFF")
                        {
                            DataView dvCheck = dtProduct.DefaultView;
                            // With PG_EXCHANGES_ALLOWED set to 'OFF', only products '7' and '8'
                            // are kept for these users.
                            dvCheck.RowFilter = "sProductId in ('7', '8')";
                            dtProduct = dvCheck.ToTable();
                        }

                        for (int i = 0; i < dtProduct.Rows.Count; i++)
                        {
                            DataRow dr = dt.NewRow();
                            dr[0] = dtProduct.Rows[i]["sProductId"].ToString().Trim();
                            dr[1] = dtProduct.Rows[i]["sProductName"].ToString().Trim();
                            // Every rebuilt row is marked active. nOMMktSegId stays null for ids
                            // other than 7 and 8, and a null never matches the IN filter below, so
                            // only those two products can survive for these users.
                            dr[2] = 1;
                            dr[4] = dtProduct.Rows[i]["nSequenceId"];

                            //Added if condition to map Nse with 99901 and Bse with 99902  for Access management in AdminNetNet
                            if (Convert.ToString(dr[0]) == "7")
                            {
                                dr[3] = 99901; // 99901 is for nse
                            }

                            else if (Convert.ToString(dr[0]) == "8")
                            {
                                dr[3] = 99902; // 99902 is for bse
                            }
                            dt.Rows.Add(dr);

                        }

                        dvProducts = dt.DefaultView;
                    }
                    // to get user's group and it's market segment from odin

                    Dictionary<string, string> dicMarketSegment = DataFetcher.GetMarketSegmentAllowed(sUserId, sGroupCode, strSITemplate);

                    // Market segments come from the user's group code and SI template, and allowed
                    // products from the user id, group and Odin flags; either result may be null
                    // or empty.
                    Dictionary<string, string> dicProduct = DataFetcher.GetAllowedProducts(sUserId, sGroupId, bOdinUser, bLoggedViaOdin);

                    // Keys are joined with a trailing comma, and '0' stands in when there are no
                    // segments, so the list is never empty past this point. Products '2' and '3'
                    // add 99902 and 99901, the values given to ids 8 and 7. For example, segments
                    // {1, 3} with product '3' allowed give '1,3,99901,'.
                    if (dicMarketSegment != null && dicMarketSegment.Keys.Count > 0)
                    {
                        foreach (string key in dicMarketSegment.Keys)
                        {

                            sAllowedMktSeg = sAllowedMktSeg + key + ",";

                        }
                    }
                    else
                    {
                        //If user is not logged in atleast 0 is considered as marketsegment. 
                        //For Logged in user market segment satisfies the criteria and gets filtered

                        //Logged-out(default) user case:
                        sAllowedMktSeg = sAllowedMktSeg + "0" + ",";
                    }
                    if (dicProduct != null && dicProduct.Keys.Count > 0)
                    {
                        if (dicProduct.ContainsKey("2"))
                            sAllowedMktSeg = sAllowedMktSeg + "99902" + ",";

                        if (dicProduct.ContainsKey("3"))
                            sAllowedMktSeg = sAllowedMktSeg + "99901" + ",";
                    }

                    DataView dvMktSeg = null;
                    if (dsProductList != null && dsProductList.Tables.Count > 1)
                    {
                        // The segment map is copied so that filtering it leaves the loaded
                        // DataSet's own table untouched.
                        dvMktSeg = dsProductList.Tables[1].Copy().DefaultView;

                    }

                    // The trimmed list always has content, so this block runs whenever dvProducts
                    // has rows.
                    if (sAllowedMktSeg.Trim() != string.Empty && dvProducts.Count > 0)
                    {
                        // To remove unwanted last comma
                        if (sAllowedMktSeg.EndsWith(","))
                            sAllowedMktSeg = sAllowedMktSeg.Remove(sAllowedMktSeg.LastIndexOf(","), 1);

                        // Considering all the  products in the list are from Odin 
                        if (!bOdinUser && !bLoggedViaOdin)
                        {
                            // Segment keys are placed unquoted into the filter expression, so each
                            // must be a literal the DataView parser can compare with nOMMktSegId.
                            dvProducts.RowFilter = "nOMMktSegId IN (" + sAllowedMktSeg + ") ";
                        }
                        else
                        {

                            // For Odin users, non-system products pass regardless of segment; they
                            // are narrowed later through the segment map.
                            dvProducts.RowFilter = "nOMMktSegId IN (" + sAllowedMktSeg + ") or bSystemProduct='False'";
                        }
                        // The segment map keeps only rows whose nMarketSegmentId is in the allowed
                        // list.
                        if (dvMktSeg != null && dvMktSeg.Count > 0)

                            dvMktSeg.RowFilter = "nMarketSegmentId IN (" + sAllowedMktSeg + ")";

                    }
                    // These are two independent copies of the filtered products. For Odin users
                    // dvODIN keeps system products and dvPremium non-system ones; for other users
                    // both hold the same rows.
                    DataView dvODIN = dvProducts.ToTable().Copy().DefaultView;
                    DataView dvPremium = dvProducts.ToTable().Copy().DefaultView;

                    if (sAllowedMktSeg.Trim() != string.Empty && dvProducts.Count > 0)
                    {
                        if (bOdinUser || bLoggedViaOdin)
                        {

                            dvODIN.RowFilter = "bSystemProduct='True'";
                            dvPremium.RowFilter = "bSystemProduct='False'";

                        }
                    }

                    string deniedPremiumProd = "";
                    if (dvMktSeg != null && dvMktSeg.Count > 0)
                    {
                        // A premium product's id is added to deniedPremiumProd when that
                        // sProductId appears in the filtered segment map, compared as strings.
                        // These ids are the ones the premium filter below keeps.
                        for (int i = 0; i < dvPremium.Count; i++)
                        {
                            bool found = false;
                            for (int j = 0; j < dvMktSeg.Count; j++)
                            {
                                if (dvPremium[i]["sProductId"].ToString() == dvMktSeg[j]["sProductId"].ToString())
                                {
                                    found = true;
                                    break;
                                }

                            }

                            if (found)
                            {
                                deniedPremiumProd = deniedPremiumProd + dvPremium[i]["sProductId"].ToString() + ",";
                            }

                        }
                    }

                    // The trailing comma is trimmed. With no match, or no segment map, the filter
                    // falls back to sProductId IN (0), which keeps only a product with id 0.
                    deniedPremiumProd = deniedPremiumProd.Trim().Trim(',').Trim();

                    if (!string.IsNullOrEmpty(deniedPremiumProd))
                    {
                        dvPremium.RowFilter = "sProductId IN (" + deniedPremiumProd + ")";
                    }
                    else
                    {
                        dvPremium.RowFilter = "sProductId IN (0)";
                    }

                    DataTable tblODIN = dvODIN.ToTable().Copy();
                    DataTable tblPremium = dvPremium.ToTable().Copy();
                    // Merge adds the kept premium rows to the system-product rows so that both
                    // sets feed one view.
                    tblODIN.Merge(tblPremium);

                    dvProducts = tblODIN.Copy().DefaultView;

                    // Products are sorted by nSequenceId when the default-sequence switch is 'ON',
                    // and by product name otherwise.
                    if (PGConfigManager.PG_FUNDTRANSFER_PRODUCT_DEFAULT_SEQUENCE_CONFIGURATION == "ON")
                    {
                        dvProducts.Sort = "nSequenceId asc";
                    }
                    else
                    {
                        dvProducts.Sort = "sProductName asc";
                    }

                    // With PG_ALLOW_NON_SYSTEM_PRODUCT set to 'OFF', Odin users lose the
                    // non-system rows merged above; changing RowFilter keeps the sort already
                    // chosen.
                    if (strAllowNonSysProd == "OFF")
                    {
                        //Case if flag is "OFF" i.e products not allowed are allowed, for checking this share the system products:
                        if (bOdinUser || bLoggedViaOdin)
                        {
                            dvProducts.RowFilter = "bSystemProduct='True'";
                        }
                    }

                    // ToTable writes rows in the view's sorted and filtered order, so inserting
                    // the placeholder at index 0 puts it first. ItemArray fills only the first two
                    // columns with '0' and 'Select Product', and the remaining columns keep their
                    // defaults.
                    DataTable dtProduct1 = dvProducts.ToTable();
                    DataRow dr1 = dtProduct1.NewRow();
                    dr1.ItemArray = new string[] { "0", "Select Product" };

                    dtProduct1.Rows.InsertAt(dr1, 0);

                    dsTemp.Tables.Add(dtProduct1);
                }
            }

            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "FillPGProductList", ex);
            }
            finally
            {

            }
            return dsTemp;
        }

        /// <summary>
        /// This method use to store the transfer request in the database.
        /// </summary>
        /// <param name="strRequest">UserId|Amount|ProductId|AccNo|BankId|Status|SITemplate|ClientId (optional)|TransRefId (optional)</param>
        /// <returns>NetNetSL.WebGenericResponse</returns>



        public static NetNetSL.WebGenericResponse SubmitToClientAccountRequest(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strUserId, strAmount, strAccNo, strProductId, strStatus, strBankId, strAccCode, strIRef1 = "";
                // The optional ClientId (index 7) and TransRefId (index 8) become empty strings
                // when the request stops short; fewer than seven fields throws into the catch.
                string[] strTemp = strRequest.Split(Convert.ToChar("|"));
                strUserId = strTemp[0];
                strAmount = strTemp[1].Trim();
                strAccNo = strTemp[3].Trim();
                strProductId = strTemp[2].Trim();
                strBankId = strTemp[4].Trim();
                strStatus = strTemp[5];
                string strSItemplate = strTemp[6];
                string strClientId = string.Empty;
                string strTransRefId = string.Empty;
                if (strTemp.Length > 7)
                {
                    strClientId = strTemp[7];
                }
                if (strTemp.Length > 8)
                {
                    strTransRefId = strTemp[8];
                }

                SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strSItemplate);
                if (!FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out int nResponseCode))
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseCode = nResponseCode;
                    return objResponse;
                }

                Database dbApp = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true);
                // The account must have at least one periodicity mapped for the chosen product.
                // With none, the request is refused before an id is allocated or anything is
                // inserted.
                DataSet dsPeriodicity = dbApp.ExecuteDataSet("stp_GetMappedPGPeriodicity", strAccNo, "1", strProductId);
                if (dsPeriodicity.Tables[0].Rows.Count == 0)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = "Please add atleast one periodicity for the selected Product";
                    return objResponse;
                }

                // The transfer request id comes from stp_GetUniqueTransferRequestID; a null scalar
                // throws on ToString and ends as 'Failed to update request'.
                strAccCode = dbApp.ExecuteScalar("stp_GetUniqueTransferRequestID").ToString();
                DateTime dRequestTime = DateTime.UtcNow;
                // The request time is UTC. In a custom format, '/' is replaced by the current
                // culture's date separator, so the stored text follows the server culture.
                // Arguments bind to the procedure by position, and strIRef1 is always empty here.
                int result = dbApp.ExecuteNonQuery("stp_InsertTransferToClientRequest", strAccCode, strBankId, strUserId, strIRef1, strStatus,
                    dRequestTime.ToString("MM/dd/yyyy HH:mm:ss"), strAccNo, strAmount.Trim(), strClientId, strTransRefId);
                // ExecuteNonQuery returns the affected-row count. Zero is treated as a failed
                // insert, which is logged, and no notification is sent.
                if (result == 0)
                {
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = "Failed to insert client request in database";
                    ErrorLog.WriteLog("PGDatafetcher.cs", "SubmitToClientAccountRequest", objResponse.ResponseString);
                }
                else
                {
                    objResponse.ResponseStatus = true;
                    objResponse.ResponseString = "Your request has been updated successfully! Please note your Transfer Request ID. Your Transfer Request ID is " + strAccCode;
                    // The withdrawal notification is only sent after a non-zero insert result. It
                    // carries status 'Initiated', the new request id and the request time in
                    // dd/MM/yyyy form.
                    eBuzzBL.Message.SendFundWithdraw(strUserId, strAmount.Trim(), strAccNo, strBankId, dRequestTime.ToString("dd/MM/yyyy HH:mm:ss"), "Initiated", strAccCode);
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = "Failed to update request";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitToClientAccountRequest", ex);
            }
            finally
            {
            }
            return objResponse;
        }

    }
}
