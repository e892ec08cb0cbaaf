/*
 * Serves the fund-movement and collateral screens. Each public static method decrypts a
 * pipe-delimited key=value request, resolves a template object from its OCID, and passes
 * NetNetSession.CheckAndUpdateWCFSession before it reads or sends any data. The report methods
 * then run a stored procedure or report helper and reshape the rows into a display table with
 * fixed headers. They return a DataSet holding that table plus a copy of the table from
 * CommonMethods.GetNetNetColumns. The margin and credit-for-sale methods first queue a request on
 * the RMS message path and read the report back only when that call returns "Y". The collateral
 * methods instead read a block setting, or build and send a collateral-quantity modification
 * message.
 */
using FT.Constant;
using FT.TradingBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using NetNetSL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using FT.GenericBL;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Builds the funds-transfer report for one dealing account. It reads paging, period and
        /// filter values, runs stp_GetFundsTransferReport on the template's PG database, and maps
        /// the first result table into eight display columns. Success gives ResponseStatus true and
        /// the two-table DataSet. A failed session check gives ResponseCode set to the session
        /// error code. An unknown OCID leaves the response as it was constructed.
        /// </summary>
        public static WebGenericResponse GetFundsReportData(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse wcfGenRes = new WebGenericResponse();
            string decryptedData = DecryptData(strRequest);
            // Splits the request on '|' into pairs and each pair on '='; for example "A=1|B=2"
            // gives A→1 and B→2. This runs before the try block, so a pair without '=' or a
            // repeated key raises an exception to the caller rather than being logged here. Only
            // the piece after the first '=' and before any second '=' is kept as the value.
            Dictionary<string, string> requestData = decryptedData.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                if (requestData.Count > 0)
                {
                    string strDealingAccId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TRADER_ID.ToString());
                    string strGroupID = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.UCC.ToString());
                    string strCompanyId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.CompanyId.ToString());
                    string strOCID = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.OCID.ToString());
                    string strPageNo = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.PageNo.ToString());
                    string strPeriodFrom = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.FROM_DT.ToString());
                    string strPeriodTo = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TO_DT.ToString());
                    string strPageIndex = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.PageIndex.ToString());
                    string strReportType = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.ReportType.ToString());
                    string strNoOfRows = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.NoOfRows.ToString());                    
                    string strIsMobileApp = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.IsMobileApp.ToString());
                    // The template supplies the PG connection string used below. A null template
                    // skips all work and returns the response untouched.
                    SITemplate OCTemp = GenericMethods.GetSITemplateObject(strOCID);

                    if (OCTemp != null)
                    {
                        DataSet dsFundsReport = null;
                        int iErrCode = 0;
                        // The session must validate before any database call. When it fails,
                        // iErrCode carries the reason out through ResponseCode.
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, OCTemp, EncOCToken, ReqProduct, strOCTransactionId, out iErrCode))
                        {
                            Database objPGConnStrig = DatabaseFactory.CreateDatabase(OCTemp.PGConnString, true);
                            // An empty IsMobileApp value means a web caller. Text that
                            // Convert.ToBoolean cannot read throws, and the catch block turns that
                            // into a failed response.
                            bool mobileApp = strIsMobileApp != string.Empty ? Convert.ToBoolean(strIsMobileApp) : false;

                            // If either bound is missing, both are replaced, even a bound that was
                            // supplied. Web callers get today's date as yyyyMMdd text: month 3 and
                            // day 5 become the year followed by "0305". Mobile callers get "0" for
                            // both bounds.
                            if (string.IsNullOrEmpty(strPeriodFrom) || string.IsNullOrEmpty(strPeriodTo))
                            {
                                strPeriodFrom = mobileApp == false ? DateTime.Now.Date.Year.ToString() + DateTime.Now.Date.Month.ToString("00") + DateTime.Now.Day.ToString("00") : "0";
                                strPeriodTo = mobileApp == false ? DateTime.Now.Date.Year.ToString() + DateTime.Now.Date.Month.ToString("00") + DateTime.Now.Day.ToString("00") : "0";
                            }
                            
                            // Rows per page default to 10 when NoOfRows is empty. An empty
                            // PageIndex is sent as 0 in the call below.
                            int pageSizeNo = strNoOfRows != string.Empty ? Convert.ToInt32(strNoOfRows) : 10;
                            // Enterprise Library matches these arguments to the procedure's
                            // parameters by position, so their order must stay aligned with the
                            // procedure.
                            dsFundsReport = objPGConnStrig.ExecuteDataSet("stp_GetFundsTransferReport",
                                                        strDealingAccId, strPeriodFrom, strPeriodTo, string.IsNullOrEmpty(strPageIndex) ? 0 : Convert.ToInt32(strPageIndex), strGroupID,
                                                        strReportType, strCompanyId, strPageNo, pageSizeNo);

                            // Only Tables[0] is read. A result table with no rows still succeeds
                            // and yields an empty display table.
                            if (dsFundsReport != null && dsFundsReport.Tables.Count > 0)
                            {
                                DataSet dsDataToReturn = new DataSet();
                                // The header texts double as the column keys in the loop below.
                                // Renaming a column means changing its assignment in the same way.
                                DataTable dtData = new DataTable();
                                dtData.TableName = "dtFundsReport";
                                dtData.Columns.Add("Product");
                                dtData.Columns.Add("Amount");
                                dtData.Columns.Add("Trans Ref. No");
                                dtData.Columns.Add("Bank");
                                dtData.Columns.Add("Trans Type");
                                dtData.Columns.Add("Status");
                                dtData.Columns.Add("Trans DateTime");
                                dtData.Columns.Add("Hold Exp Date");
                                DataTable dtReport = dsFundsReport.Tables[0];
                                DataRow dr = null;
                                double dblAmount = 0;
                                foreach (DataRow drReport in dtReport.Rows)
                                {
                                    dr = dtData.NewRow();

                                    dr["Product"] = drReport["sProductName"];
                                    dr["Bank"] = drReport["sBankId"];
                                    dr["Trans Type"] = drReport["sDescription"];
                                    // Empty or DBNull amounts become 0. The value is formatted
                                    // with two decimals but not scaled, so 1500 becomes "1500.00";
                                    // the allocation report, by contrast, divides by 100.
                                    dblAmount = (Convert.ToString(drReport["nAmount"]) != string.Empty ? Convert.ToDouble(drReport["nAmount"]) : 0);
                                    dr["Amount"] = dblAmount.ToString("0.00");
                                    dr["Trans Ref. No"] = drReport["nTxnRefNo"];
                                    // Shows "Success" only when the response code text is exactly
                                    // "0". Any other value, including an empty or DBNull one,
                                    // shows "Failure".
                                    dr["Status"] = (Convert.ToString(drReport["nResponseCode"]) == "0" ? "Success" : "Failure");
                                    dr["Trans DateTime"] = drReport["sDateTime"];
                                    // The expiry is compared as text. A row matching the literal
                                    // in the test shows a dash, and any other text is passed
                                    // through unchanged.
                                    if (Convert.ToString(drReport["sHoldExpiryDate"]) == "31/12/2099")
                                    {
                                        dr["Hold Exp Date"] = "-";
                                    }
                                    else
                                    {
                                        dr["Hold Exp Date"] = drReport["sHoldExpiryDate"];
                                    }

                                    dtData.Rows.Add(dr);
                                }
                                // A DataTable can belong to only one DataSet at a time. Adding a
                                // copy avoids an ArgumentException if the returned table is
                                // already owned elsewhere.
                                DataTable tableNet = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                                // Renaming before the copy sets the name callers see. "dtData"
                                // replaces the earlier "dtFundsReport", matching the other
                                // reports.
                                dtData.TableName = "dtData";
                                dsDataToReturn.Tables.Add(dtData.Copy());
                                dsDataToReturn.Tables.Add(tableNet);

                                wcfGenRes.ResponseObject = dsDataToReturn;
                                wcfGenRes.ResponseStatus = true;
                            }
                            else
                            {
                                // A missing result set marks failure without any ResponseCode, so
                                // callers cannot tell it apart from an empty template lookup by
                                // code alone.
                                wcfGenRes.ResponseStatus = false;
                            }
                        }
                        else
                        {
                            wcfGenRes.ResponseStatus = false;
                            wcfGenRes.ResponseCode = iErrCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                wcfGenRes.ResponseStatus = false;
                // ResponseObject stays unset after an exception; only the status and the log
                // record the error.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetFundsReportData", ex);
            }
            return wcfGenRes;
        }


        /// <summary>
        /// Builds the fund-allocation report: product-to-product fund moves for one dealing
        /// account, read from stp_PGGetFundTransferReport. Amounts come back in stored units and
        /// are shown divided by 100. A "W" initiator adds a leading Cancel column. Success, session
        /// failure and an unknown template are reported as in GetFundsReportData.
        /// </summary>
        public static WebGenericResponse GetFundAllocationReportData(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse wcfGenRes = new WebGenericResponse();
            string decryptedData = DecryptData(strRequest);
            Dictionary<string, string> requestData = decryptedData.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                if (requestData.Count > 0)
                {
                    string strDealingAccId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TRADER_ID.ToString());
                    string strGroupID = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.UCC.ToString());
                                     
                    string strPageNo = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.PageNo.ToString());
                    // An empty PageNo becomes 0. Non-numeric text throws, and the catch block
                    // records the failure.
                    int iPageNo = strPageNo != string.Empty ? Convert.ToInt32(strPageNo) : 0;

                    string strPeriodFrom = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.FROM_DT.ToString());
                    string strPeriodTo = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TO_DT.ToString());

                    string strPageSize = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.PageSize.ToString());
                    // PageSize and ListSize each default to 0. They are passed alongside pageSize,
                    // which is derived separately from NoOfRows below.
                    int iPageSize = string.IsNullOrEmpty(strPageSize) ? 0 : Convert.ToInt32(strPageSize);

                    string strListSize = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.ListSize.ToString());
                    int iListSize = string.IsNullOrEmpty(strListSize) ? 0 : Convert.ToInt32(strListSize);

                    string strProductCode = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.ProductCode.ToString());

                    string strTransactionType = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TransactionType.ToString());

                    string strOCID = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.OCID.ToString());

                    string strNoOfRows = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.NoOfRows.ToString());

                    string strInitiatedBy = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.InitiatedBy.ToString());

                    SITemplate OCTemp = GenericMethods.GetSITemplateObject(strOCID);

                    if (OCTemp != null)
                    {
                        DataSet dsFundAllocationReport = null;
                        int iErrCode = 0;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, OCTemp, EncOCToken, ReqProduct, strOCTransactionId, out iErrCode))
                        {
                            // NoOfRows defaults to 10, the same default the funds report uses.
                            int pageSize = strNoOfRows != string.Empty ? Convert.ToInt32(strNoOfRows) : 10;

                            Database objPGConnStrig = DatabaseFactory.CreateDatabase(OCTemp.PGConnString, true);

                            // The arguments are positional for the procedure. The dates are passed
                            // as received, with no default when they are missing, unlike the funds
                            // report.
                            dsFundAllocationReport = objPGConnStrig.ExecuteDataSet("stp_PGGetFundTransferReport", strDealingAccId, strProductCode, strPeriodFrom, strPeriodTo, strGroupID, strInitiatedBy, strTransactionType, iPageSize, iListSize, iPageNo, pageSize);
                            if (dsFundAllocationReport != null && dsFundAllocationReport.Tables.Count > 0)
                            {
                                DataSet dsDataToReturn = new DataSet();
                                DataTable dtData = new DataTable();
                                // A "W" initiator adds Cancel as the first column. The same test
                                // guards the write inside the loop, because assigning to a column
                                // the table lacks throws.
                                if (strInitiatedBy == "W")
                                {
                                    dtData.Columns.Add("Cancel");
                                }
                                dtData.Columns.Add("Transaction Type");
                                dtData.Columns.Add("Moved From Product");
                                dtData.Columns.Add("Moved To Product");
                                dtData.Columns.Add("Amount");
                                dtData.Columns.Add("Transaction Ref. No");
                                dtData.Columns.Add("Transaction DateTime");
                                DataTable dtReport = dsFundAllocationReport.Tables[0];
                                DataRow dr = null;
                                double dblAmount = 0;
                                foreach (DataRow drReport in dtReport.Rows)
                                {
                                    dr = dtData.NewRow();
                                    if (strInitiatedBy == "W")
                                    {
                                        dr["Cancel"] = drReport["sTxnRefNo"];
                                    }
                                    dr["Transaction Type"] = drReport["sTransactionType"];
                                    dr["Moved From Product"] = drReport["sFromProduct"];
                                    dr["Moved To Product"] = drReport["sToProduct"];
                                    // Stored amounts are divided by 100 before two-decimal
                                    // formatting, so 12345 becomes "123.45". Empty or DBNull
                                    // amounts give "0.00".
                                    dblAmount = (Convert.ToString(drReport["nAmount"]) != string.Empty ? Convert.ToDouble(drReport["nAmount"]) / 100 : 0);
                                    dr["Amount"] = dblAmount.ToString("0.00");
                                    dr["Transaction Ref. No"] = drReport["sTxnRefNo"];
                                    // An empty modified date stays empty. Any other value is
                                    // passed through CommonMethods.ConvertDate with the shown
                                    // pattern.
                                    dr["Transaction DateTime"] = (Convert.ToString(drReport["dtModifiedDate"]) != string.Empty ? CommonMethods.ConvertDate(Convert.ToString(drReport["dtModifiedDate"]), "MM/dd/yyyy HH:mm:ss") : string.Empty);
                                    
                                    dtData.Rows.Add(dr);
                                }
                                DataTable tableNet = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                                dtData.TableName = "dtData";
                                dsDataToReturn.Tables.Add(dtData.Copy());
                                dsDataToReturn.Tables.Add(tableNet);

                                wcfGenRes.ResponseObject = dsDataToReturn;
                                wcfGenRes.ResponseStatus = true;
                            }
                            else
                            {
                                wcfGenRes.ResponseStatus = false;
                            }
                        }
                        else
                        {
                            wcfGenRes.ResponseStatus = false;
                            wcfGenRes.ResponseCode = iErrCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                wcfGenRes.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetFundAllocationReportData", ex);
            }
            return wcfGenRes;
        }

        /// <summary>
        /// Lists fund-withdrawal requests for one dealing account through
        /// clsPGFundAllocation.GetFundWithdrawalRequests, with date, status and paging filters. It
        /// has no EncOCToken parameter and always passes false to the session check.
        /// </summary>
        public static WebGenericResponse GetFundWithdrawalReportData(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse wcfGenRes = new WebGenericResponse();
            string decryptedData = DecryptData(strRequest);
            Dictionary<string, string> requestData = decryptedData.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                if (requestData.Count > 0)
                {
                    string strDealingAccId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TRADER_ID.ToString());
                    string strGroupId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.UCC.ToString());
                    string strPageNo = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.PageNo.ToString());
                    // Dates are parsed with Convert.ToDateTime under the current culture. A
                    // missing date becomes DateTime.MinValue and is then sent as 0.
                    DateTime strFromDt = string.IsNullOrEmpty(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.FROM_DT.ToString())) ? DateTime.MinValue : Convert.ToDateTime(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.FROM_DT.ToString())); 
                    // Packs the date into a yyyymmdd number as (year*100 + month)*100 + day. Month
                    // 7 and day 9 give year*10000 + 709.
                    long lngFromDt = (strFromDt == DateTime.MinValue ? 0 : (strFromDt.Year * 100 + strFromDt.Month) * 100 + strFromDt.Day);
                    DateTime strToDt = string.IsNullOrEmpty(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TO_DT.ToString())) ? DateTime.MinValue : Convert.ToDateTime(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TO_DT.ToString()));
                    long lngToDt = (strToDt == DateTime.MinValue ? 0 : (strToDt.Year * 100 + strToDt.Month) * 100 + strToDt.Day);
                    string strStatus = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.FundWithdrawalStatus.ToString());
                    string strRecordPerPage = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.NoOfRows.ToString());
                    // With no NoOfRows value, the record count per page is 0 here, unlike the
                    // default of 10 in the other reports.
                    int iRecordPerPage = string.IsNullOrEmpty(strRecordPerPage) ? 0 : Convert.ToInt32(strRecordPerPage);
                    int iPageNo = strPageNo != string.Empty ? Convert.ToInt32(strPageNo) : 0;
                    SITemplate OCTemp = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.OCID.ToString()));
                    int iErrCode;
                    // The template and the session are checked in one condition. Either failure
                    // leaves the response as constructed, with no status or ResponseCode set here.
                    if (OCTemp != null && NetNetSession.CheckAndUpdateWCFSession(strOCToken, OCTemp, false, ReqProduct, strOCTransactionId, out iErrCode))
                    {
                        DataTable tableFundWithdrawal = new DataTable();
                        DataSet dsDataToReturn = new DataSet();
                        // The withdrawal query takes the packed numeric dates and the page values;
                        // the rows it returns are copied below.
                        DataTable tableRequests = new FT.PGBL.PGRMS.clsPGFundAllocation().GetFundWithdrawalRequests(OCTemp.PGConnString, strDealingAccId, strGroupId, lngFromDt, lngToDt, strStatus, iPageNo, iRecordPerPage);
                        DataRow dr = null;
                        tableFundWithdrawal.Columns.Add("Cancel");
                        tableFundWithdrawal.Columns.Add("Product Name");
                        tableFundWithdrawal.Columns.Add("Amount");
                        tableFundWithdrawal.Columns.Add("Transaction Ref No");
                        tableFundWithdrawal.Columns.Add("Status");
                        tableFundWithdrawal.Columns.Add("Transaction DateTime");
                        foreach (DataRow drReport in tableRequests.Rows)
                        {
                            dr = tableFundWithdrawal.NewRow();
                            // Joins the transaction reference and the product code with '#', so
                            // references R1 and P2 give "R1#P2". A handler of this column can
                            // split it back into both keys.
                            dr["Cancel"] = drReport["sTxnRefNo"] + "#" + drReport["ProductCode"];
                            dr["Product Name"] = drReport["Product"];
                            // The amount is copied as returned, without the scaling or formatting
                            // used in the other reports.
                            dr["Amount"] = drReport["nAmount"];
                            dr["Transaction Ref No"] = drReport["sTxnRefNo"];
                            dr["Status"] = drReport["Status"];
                            dr["Transaction DateTime"] = drReport["TransactionDate"];
                            tableFundWithdrawal.Rows.Add(dr);
                        }
                        // This table has no name, so the DataSet assigns it a default name rather
                        // than "dtData".
                        dsDataToReturn.Tables.Add(tableFundWithdrawal.Copy());
                        DataTable tableNet = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                        dsDataToReturn.Tables.Add(tableNet);

                        wcfGenRes.ResponseObject = dsDataToReturn;
                        wcfGenRes.ResponseStatus = true;
                    }
                }
            }
            catch (Exception ex)
            {
                wcfGenRes.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetFundWithdrawalReportData", ex);
            }
            return wcfGenRes;
        }
        #region Margin Report
        /// <summary>
        /// Produces the collateral-benefit margin report. It queues a margin-report request on the
        /// RMS message path, then reads the result with Reports.GetCollateralBenefitReport. When
        /// the OCType is not 1, it first resolves a market segment for the requested periodicity
        /// and waits before reading.
        /// </summary>
        public static WebGenericResponse GetCollateralBenefitData(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse wcfGenRes = new WebGenericResponse();
            string decryptedData = DecryptData(strRequest);
            Dictionary<string, string> requestData = decryptedData.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                if (requestData.Count > 0)
                {
                    string strDealingAccId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TRADER_ID.ToString());
                    string strGroupID = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.UCC.ToString());
                    string strUserId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.USER_ID.ToString());
                    string strTemplateId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TEMPLATE_ID.ToString());
                    string strCompanyId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.CompanyId.ToString());
                    // Periodicity is required. Empty or non-numeric text makes Convert.ToInt64
                    // throw, and the catch block records the failure.
                    long lngPeriodicity = Convert.ToInt64(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.Periodicity.ToString()));
                    SITemplate OCTemp = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.OCID.ToString()));
                    
                    if (OCTemp != null)
                    {
                        DataTable dtMarginReport = null;
                        int iErrCode = 0;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, OCTemp, EncOCToken, ReqProduct, strOCTransactionId, out iErrCode))
                        {
                            // The batch indicator is fixed and passed unchanged into the RMS
                            // request along with the MARGIN_RPT message code.
                            int iBatchIndicator = 2;
                            int iSegment = 0;
                            // The segment is looked up only when OCType is not 1. Otherwise it
                            // stays 0.
                            if (OCTemp.OCType != 1)
                            {
                                DataTable dtSegment = new DataTable();
                                dtSegment = Reports.GetSegmentForMarginReport(OCTemp.OMConString, strDealingAccId, strGroupID);
                                DataView viewSegment = dtSegment.DefaultView;
                                // Keeps only the segment rows whose nPeriodicity equals the
                                // requested value. The first match supplies the segment id, and no
                                // match leaves it at 0.
                                viewSegment.RowFilter = "nPeriodicity = " + lngPeriodicity;
                                DataTable segmentForPreiodicity = viewSegment.ToTable();
                                if (segmentForPreiodicity != null && segmentForPreiodicity.Rows.Count > 0)
                                {
                                    iSegment = Convert.ToInt32(segmentForPreiodicity.Rows[0]["nMarketSegmentId"]);
                                }
                            }

                            // Queues the margin request on the template's RMS message path. The
                            // report is read only when this call returns "Y".
                            string strReqSuccess = Reports.GenerateRMSQSReqForMarginReport(OCTemp.OMConString, strDealingAccId,
                                                    strGroupID, strUserId, strTemplateId, OCTemp.RMSMsmqpath, strCompanyId, iBatchIndicator,
                                                    (int)Constants.enumMsgCode.MARGIN_RPT, iSegment, OCTemp.OCType);

                            // Any result other than "Y" leaves the response as constructed, with
                            // no status or ResponseCode set by this method.
                            if (strReqSuccess == "Y")
                            {
                                if (OCTemp.OCType != 1)
                                {
                                    System.Threading.Thread.Sleep(1000);//Required to get data from RMS and sleep time could be varaible
                                }
                                // If the helper returns null, setting TableName throws, and the
                                // catch block marks the response failed.
                                dtMarginReport = Reports.GetCollateralBenefitReport(OCTemp.OMConString, strDealingAccId, strGroupID, lngPeriodicity);
                                DataTable tableNet = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                                DataSet dsDataToReturn = new DataSet();
                                dtMarginReport.TableName = "dtData";
                                dsDataToReturn.Tables.Add(dtMarginReport.Copy());
                                dsDataToReturn.Tables.Add(tableNet);
                                wcfGenRes.ResponseObject = dsDataToReturn;
                                wcfGenRes.ResponseStatus = true;
                            }
                        }
                        else
                        {
                            wcfGenRes.ResponseStatus = false;
                            wcfGenRes.ResponseCode = iErrCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                wcfGenRes.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetCollateralBenefitData", ex);
            }
            return wcfGenRes;
        }
        #endregion

        #region Manage Collateral
        /// <summary>
        /// Returns the collateral block setting read through CollateralQtyModification, as text in
        /// ResponseString, after the session check.
        /// </summary>
        public static WebGenericResponse GetCollateralBlockLogic(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse wcfGenRes = new WebGenericResponse();
            try
            {
                
                string decryptedData = DecryptData(strRequest);
                // Reads OCID straight from the decrypted string with CommonMethods.FindValue
                // rather than a parsed dictionary. Decryption runs inside the try block, so its
                // failures are logged.
                SITemplate OCTemp = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(decryptedData, Constants.ReqVariables.OCID));
                if (OCTemp != null)
                {
                    int iErrCode = 0;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, OCTemp, EncOCToken, ReqProduct, strOCTransactionId, out iErrCode))
                    {
                        CollateralQtyModification objSession = new CollateralQtyModification();
                        // On success only ResponseString is written. ResponseStatus is not set
                        // here.
                        wcfGenRes.ResponseString = Convert.ToString(objSession.GetCollateralBlockLogic(OCTemp.OMConString));
                    }
                    else
                    {
                        wcfGenRes.ResponseStatus = false;
                        wcfGenRes.ResponseCode = iErrCode;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the report methods, the full exception text is also returned to the
                // caller in Messages.
                wcfGenRes.Messages.Add(ex.ToString());
                wcfGenRes.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetCollateralBlockLogic", ex);
            }
            return wcfGenRes;
        }
        /// <summary>
        /// Sends a collateral-quantity change for one ISIN. The new quantities and change flags for
        /// DP, pool and four segments come from the request. The beneficiary account is looked up
        /// from DP details and the PG dealer id from the web-admin database. The message is posted
        /// to the template's PG message path, and ResponseStatus becomes true once sending returns
        /// without an exception.
        /// </summary>
        public static WebGenericResponse ModifyCollateralQty(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse wcfGenRes = new WebGenericResponse();
            try
            {
                string decryptedData = DecryptData(strRequest);
                SITemplate OCTemp = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(decryptedData, Constants.ReqVariables.OCID));
                if (OCTemp != null)
                {
                    int iErrCode = 0;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, OCTemp, EncOCToken, ReqProduct, strOCTransactionId, out iErrCode))
                    {
                        string strDealerCode = CommonMethods.FindValue(decryptedData, Constants.ReqVariables.TRADER_ID);
                        string strGroupId = CommonMethods.FindValue(decryptedData, Constants.ReqVariables.UCC);
                        string strISIN = CommonMethods.FindValue(decryptedData, "ISIN");
                        string strUserId = CommonMethods.FindValue(decryptedData, Constants.ReqVariables.USER_ID);
                        string strCompanyId = CommonMethods.FindValue(decryptedData, Constants.ReqVariables.CompanyId);
                        string strOAMPCode = CommonMethods.FindValue(decryptedData, Constants.ReqVariables.OAMPTerminalID);
                        // Each numeric field is converted with Convert.ToInt32. Text that is not
                        // an integer throws, and the catch block reports the failure in Messages.
                        int iMsgCode = Convert.ToInt32(CommonMethods.FindValue(decryptedData, "COLL_QTY_MODIFICATION_MSGCODE"));
                        int iLength = Convert.ToInt32(CommonMethods.FindValue(decryptedData, "MANAGECOLL_PACKETLENGTH"));
                        int iDPNewCollQty = Convert.ToInt32(CommonMethods.FindValue(decryptedData, "MANAGECOLL_DPNewCollQty"));
                        int iPOOLNewCollQty = Convert.ToInt32(CommonMethods.FindValue(decryptedData, "MANAGECOLL_POOLNewCollQty"));
                        int iNSENewCollQty = Convert.ToInt32(CommonMethods.FindValue(decryptedData, "MANAGECOLL_NSENewCollQty"));
                        int iBSENewCollQty = Convert.ToInt32(CommonMethods.FindValue(decryptedData, "MANAGECOLL_BSENewCollQty"));
                        int iMCXSXNewCollQty = Convert.ToInt32(CommonMethods.FindValue(decryptedData, "MANAGECOLL_MSENewCollQty"));
                        int iDSENewCollQty = Convert.ToInt32(CommonMethods.FindValue(decryptedData, "MANAGECOLL_DSENewCollQty"));
                        string strIsNSECollChange = CommonMethods.FindValue(decryptedData, "MANAGECOLL_IsNSECollChange");
                        string strIsBSECollChange = CommonMethods.FindValue(decryptedData, "MANAGECOLL_IsBSECollChange");
                        string strIsMCXSXCollChange = CommonMethods.FindValue(decryptedData, "MANAGECOLL_IsMSECollChange");
                        string strIsDSECollChange = CommonMethods.FindValue(decryptedData, "MANAGECOLL_IsDSECollChange");
                        string strIsDPCollChange = CommonMethods.FindValue(decryptedData, "MANAGECOLL_IsDPCollChange");
                        string strIsPOOLCollChange = CommonMethods.FindValue(decryptedData, "MANAGECOLL_IsPOOLCollChange");

                        // ErrorCode is set to 1 here and the separate ErrorCode1 to 0 below. Both
                        // are copied into the outgoing message object.
                        CollateralQtyModification wcfCollQtyModification = new CollateralQtyModification()
                        {
                            ManagerId = strOAMPCode,
                            AlphaChar = "",
                            MsgCode = iMsgCode,
                            ErrorCode = 1
                        };
                        // Takes the beneficiary account from the first DP-details row. A lookup
                        // with no rows throws, and the request fails before anything is sent.
                        string strBenificiaryId = Convert.ToString(wcfCollQtyModification.GetODINDPDetails(strDealerCode, strGroupId, OCTemp.OMConString).Rows[0]["nBeneficiaryAccountNumber"]);
                        // Looks up the PG dealer id in the web-admin database by the OAMP code and
                        // stores it in TimeStamp1.
                        string strPGDealerID = wcfCollQtyModification.GetPGDealerID(GenericConfigManager.WEBADMIN_CONN_STRING, strOAMPCode);
                        wcfCollQtyModification.TimeStamp1 = strPGDealerID;
                        // The message length is 1146 plus the packet length from the request, so a
                        // packet length of 54 gives 1200.
                        wcfCollQtyModification.MsgLength = 1146 + iLength;
                        wcfCollQtyModification.InitiatorCode = "9";
                        wcfCollQtyModification.InitiatorId = strDealerCode;
                        wcfCollQtyModification.DealerCode = strUserId;
                        wcfCollQtyModification.DealerId = strDealerCode;
                        wcfCollQtyModification.GroupId = strGroupId;
                        wcfCollQtyModification.ISIN = strISIN;
                        wcfCollQtyModification.BenificiaryId = strBenificiaryId;
                        wcfCollQtyModification.ErrorCode1 = 0;
                        wcfCollQtyModification.ErrorString = "";
                        // Each change flag must be boolean text such as "true" or "False". Any
                        // other text throws before the message is sent.
                        wcfCollQtyModification.IsDPCollChange = Convert.ToBoolean(strIsDPCollChange);
                        wcfCollQtyModification.IsPOOLCollChange = Convert.ToBoolean(strIsPOOLCollChange);
                        wcfCollQtyModification.IsNSECollChange = Convert.ToBoolean(strIsNSECollChange);
                        wcfCollQtyModification.IsBSECollChange = Convert.ToBoolean(strIsBSECollChange);
                        wcfCollQtyModification.IsMCXSXCollChange = Convert.ToBoolean(strIsMCXSXCollChange);
                        wcfCollQtyModification.IsDSECollChange = Convert.ToBoolean(strIsDSECollChange);
                        wcfCollQtyModification.DPNewCollQty = iDPNewCollQty;
                        wcfCollQtyModification.POOLNewCollQty = iPOOLNewCollQty;
                        wcfCollQtyModification.NSENewCollQty = iNSENewCollQty;
                        wcfCollQtyModification.BSENewCollQty = iBSENewCollQty;
                        wcfCollQtyModification.MCXSXNewCollQty = iMCXSXNewCollQty;
                        wcfCollQtyModification.DSENewCollQty = iDSENewCollQty;
                        // Every field above must be set before this call, which posts the built
                        // message to the PG message path under the company id.
                        wcfCollQtyModification.SendDataToOMS(OCTemp.PGMsmqpath, strCompanyId);
                        wcfGenRes.ResponseStatus = true;
                    }
                    else
                    {
                        wcfGenRes.ResponseStatus = false;
                        wcfGenRes.ResponseCode = iErrCode;
                    }
                }
            }
            catch (Exception ex)
            {
                wcfGenRes.Messages.Add(ex.ToString());
                wcfGenRes.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "ModifyCollateralQty", ex);
            }
            return wcfGenRes;
        }
        #endregion

        #region Credit For Sale With RMS
        /// <summary>
        /// Produces the credit-for-sale margin report by the same steps as
        /// GetCollateralBenefitData: segment lookup by periodicity, the RMS request, then a wait
        /// when the OCType is not 1. Only the final read uses
        /// Reports.GetCreditForSaleBenefitReport.
        /// </summary>
        public static WebGenericResponse GetCreditForSaleData(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse wcfGenRes = new WebGenericResponse();
            string decryptedData = DecryptData(strRequest);
            Dictionary<string, string> requestData = decryptedData.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            try
            {
                if (requestData.Count > 0)
                {
                    string strDealingAccId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TRADER_ID.ToString());
                    string strGroupID = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.UCC.ToString());
                    string strUserId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.USER_ID.ToString());
                    string strTemplateId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.TEMPLATE_ID.ToString());
                    string strCompanyId = GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.CompanyId.ToString());
                    // Periodicity is required here too. It filters the segment rows and is passed
                    // to the report read.
                    long lngPeriodicity = Convert.ToInt64(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.Periodicity.ToString()));
                    SITemplate OCTemp = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(requestData, Constants.ReqVariables.OCID.ToString()));
                    
                    if (OCTemp != null)
                    {
                        DataTable dtMarginReport = null;
                        int iErrCode = 0;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, OCTemp, EncOCToken, ReqProduct, strOCTransactionId, out iErrCode))
                        {
                            int iBatchIndicator = 2;
                            int iSegment = 0;
                            // As in the collateral report, a segment is resolved only when OCType
                            // is not 1. The first row matching the periodicity wins, and no match
                            // keeps 0.
                            if (OCTemp.OCType != 1)
                            {
                                DataTable dtSegment = new DataTable();
                                dtSegment = Reports.GetSegmentForMarginReport(OCTemp.OMConString, strDealingAccId, strGroupID);
                                DataView viewSegment = dtSegment.DefaultView;
                                viewSegment.RowFilter = "nPeriodicity = " + lngPeriodicity;
                                DataTable segmentForPreiodicity = viewSegment.ToTable();
                                if (segmentForPreiodicity != null && segmentForPreiodicity.Rows.Count > 0)
                                {
                                    iSegment = Convert.ToInt32(segmentForPreiodicity.Rows[0]["nMarketSegmentId"]);
                                }
                            }

                            // Sends the same MARGIN_RPT request used by the collateral report.
                            // Both reports depend on that single RMS request type.
                            string strReqSuccess = Reports.GenerateRMSQSReqForMarginReport(OCTemp.OMConString, strDealingAccId,
                                                    strGroupID, strUserId, strTemplateId, OCTemp.RMSMsmqpath, strCompanyId, iBatchIndicator,
                                                    (int)Constants.enumMsgCode.MARGIN_RPT, iSegment, OCTemp.OCType);

                            // Without a "Y" result no report is read, and the response keeps its
                            // constructed state.
                            if (strReqSuccess == "Y")
                            {
                                if (OCTemp.OCType != 1)
                                {
                                    System.Threading.Thread.Sleep(1000);//Required to get data from RMS and sleep time could be varaible
                                }
                                // A null result makes the TableName assignment throw, which the
                                // catch block turns into a failed response.
                                dtMarginReport = Reports.GetCreditForSaleBenefitReport(OCTemp.OMConString, strDealingAccId, strGroupID, lngPeriodicity);
                                DataTable tableNet = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                                DataSet dsDataToReturn = new DataSet();
                                // Naming the table "dtData" keeps this report's shape consistent
                                // with the other reports returned to callers.
                                dtMarginReport.TableName = "dtData";
                                dsDataToReturn.Tables.Add(dtMarginReport.Copy());
                                dsDataToReturn.Tables.Add(tableNet);
                                wcfGenRes.ResponseObject = dsDataToReturn;
                                wcfGenRes.ResponseStatus = true;
                            }
                        }
                        else
                        {
                            wcfGenRes.ResponseStatus = false;
                            wcfGenRes.ResponseCode = iErrCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                wcfGenRes.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetCreditForSaleData", ex);
            }
            return wcfGenRes;
        }
        #endregion
    }
}
