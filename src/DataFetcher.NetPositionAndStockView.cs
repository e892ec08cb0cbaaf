/*
 * Serves web requests for a trading account's net positions and stock holdings, returning tables
 * that a caller renders through column templates. Every public method decrypts a pipe-delimited
 * "key=value" request, resolves a site template from field 5015, and validates or refreshes the
 * session before doing any work. A report queue request must then come back "Y" before the
 * position or holding data is loaded from the report layer. The results are packed into a DataSet,
 * or into a delimited string for the holdings update, inside a WebGenericResponse. Any exception
 * in a method is logged and becomes a message-coded failure response.
 */
namespace WEBBL
{
    using NetNetSL;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    using FT.GenericBL;
    using FT.Constant;
    using FT.TradingBL;

    /// <summary>
    /// Generic contracts for communication with web sites.
    /// </summary>
    public partial class DataFetcher
    {
        /// <summary>
        /// Returns the net position report plus the column metadata a client needs to lay it out.
        /// Field 465 picks the mode: "5" loads MW trades and "6" loads my trades, and any other
        /// value uses the user's saved template columns. On success ResponseObject holds a DataSet
        /// with dtData, dtAllColumns, dtAssignedColumns and the catalog rows that match dtData's
        /// columns, in that order.
        /// </summary>
        public static WebGenericResponse GetNetPosition(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProductBracketOrder, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // The three tables are declared outside the try blocks because the response DataSet is
            // assembled after the inner try/catch ends.
            DataTable dtdata = null, dtTemplate = null, dtAssignedColumns = null;
            WebGenericResponse web = new WebGenericResponse();
            try
            {
                // The decrypted request is split on '|' into segments and each segment on '=' into
                // key and value, so "67=ABC|396=X" gives {"67":"ABC","396":"X"}. A repeated key or
                // a segment with no '=' throws here, and the outer catch turns that into the
                // NNSL148 response.
                Dictionary<string, string> decdictFormData = DecryptData(strRequest)
                   .Split('|')
                   .Select(x => (x.Split('=')))
                   .ToDictionary(y => y[0], y => y[1]);

                if (decdictFormData.Count > 0)
                {
                    string strTradeAccountNumber = GenericMethods.FindDictionaryVal(decdictFormData, "67");
                    string strSubtradeAcNo = GenericMethods.FindDictionaryVal(decdictFormData, "396");

                    string strLoginId = GenericMethods.FindDictionaryVal(decdictFormData, "397");

                    string strExchangeOrder = GenericMethods.FindDictionaryVal(decdictFormData, "5004");

                    string POrderBy = GenericMethods.FindDictionaryVal(decdictFormData, "5023");
                    string POrderWay = GenericMethods.FindDictionaryVal(decdictFormData, "368");
                    string Exchange = GenericMethods.FindDictionaryVal(decdictFormData, "1");
                    string Symbol = GenericMethods.FindDictionaryVal(decdictFormData, "7");
                    bool IsMWTransaction = false;
                    string AppManagerVersion = GenericMethods.FindDictionaryVal(decdictFormData, "5016");

                    // Both flags read the same field, so at most one of them can be true; any
                    // value other than "5" or "6" leaves both false and selects the saved-template
                    // path.
                    bool LoadMWTrades = (GenericMethods.FindDictionaryVal(decdictFormData, "465") == "5");
                    bool LoadMyTrades = (GenericMethods.FindDictionaryVal(decdictFormData, "465") == "6");

                    string TemplateId = GenericMethods.FindDictionaryVal(decdictFormData, "5015");

                    // PositionType is later passed through Convert.ToInt32, so this field must
                    // hold an integer or the call throws and the request fails with NNSL148.
                    string PositionType = GenericMethods.FindDictionaryVal(decdictFormData, "-1");

                    // This assignment writes to a static member, so its value is shared by every
                    // request running through DataFetcher and holds whichever version was written
                    // last.
                    ManagerVersion = AppManagerVersion;

                    // When no site template matches TemplateId, none of the branches below run and
                    // the response is returned without any status, code or message set here.
                    FT.GenericBL.SITemplate oSITemplate = GenericMethods.GetSITemplateObject(TemplateId);

                    if (oSITemplate != null)
                    {
                        int ResponseCode;
                        // A failed session check skips the report entirely and hands the session's
                        // ResponseCode back to the caller in the else branch.
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out ResponseCode))
                        {
                            try
                            {
                                // The position data and column tables are built only when the
                                // report queue request returns "Y"; any other result leaves all
                                // three tables unset.
                                if (FT.TradingBL.Reports.GenerateRMSQSRequest(oSITemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, strLoginId, strExchangeOrder, 2, oSITemplate.RMSMsmqpath, AppManagerVersion, "") == "Y")
                                {
                                    FT.TradingBL.Template oTemplate = null;
                                    string AssignedColumns = string.Empty;

                                    if (!LoadMyTrades) //my trades template columns meta data updation not required
                                    {
                                        oTemplate = new FT.TradingBL.Template(oSITemplate.OCProfileDBConString, strLoginId, 4, true, false);
                                        AssignedColumns = oTemplate.AssignedColumns;
                                    }
                                    else
                                        AssignedColumns = "900900|31|999|8|991|998";

                                    // The template table is built from AssignedColumns as chosen
                                    // above. In MW-trades mode it therefore still comes from the
                                    // saved template, even though the dtAssignedColumns row below
                                    // gets a fixed list.
                                    dtTemplate = GetNetPositionTemplateTable(AssignedColumns);

                                    // A one-column, one-row table carries the pipe-separated
                                    // column ids the client should show, for example
                                    // "1111|900900|368|999|998|8|991" in MW-trades mode.
                                    dtAssignedColumns = new DataTable();
                                    dtAssignedColumns.Columns.Add("AssignedColumns", typeof(string));
                                    DataRow newrow = dtAssignedColumns.NewRow();

                                    // The MW-trades and my-trades lists are fixed strings. Only
                                    // the default path reads oTemplate, which is non-null there
                                    // because LoadMyTrades is false.
                                    if (LoadMWTrades)
                                    {
                                        if (dtAssignedColumns != null)
                                            newrow[0] = "1111|900900|368|999|998|8|991";
                                    }
                                    else if (LoadMyTrades)
                                    {
                                        if (dtAssignedColumns != null)
                                            newrow[0] = "900900|31|999|8|991|998";
                                    }
                                    else
                                        newrow[0] = oTemplate.AssignedColumns;

                                    dtAssignedColumns.Rows.Add(newrow);
                                    dtAssignedColumns.TableName = "dtAssignedColumns";

                                    // Sorting comes from fields 5023 and 368, and filtering from
                                    // exchange field 1 and symbol field 7. IsMWTransaction is
                                    // always false in this method.
                                    dtdata = FT.TradingBL.Reports.GetNetPosition(oSITemplate.OMConString, POrderBy, POrderWay, strTradeAccountNumber, strSubtradeAcNo, IsMWTransaction, Exchange, Symbol, dtTemplate, LoadMWTrades, LoadMyTrades, ReqProductBracketOrder, Convert.ToInt32(PositionType), "", "", "");
                                    dtdata.TableName = "dtData";

                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors from the queue request, template load or report call are
                                // logged here and not rethrown, so control continues to the
                                // column-matching step below.
                                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetNetPosition", ex);
                            }
                            // Copy gives this response its own catalog table. Renaming it and
                            // adding it to the DataSet then leaves the table returned by
                            // GetNetNetColumns untouched, and a DataTable can belong to only one
                            // DataSet.
                            DataTable dtAllColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            dtAllColumns.TableName = "dtAllColumns";

                            // Report columns are named by their column ids, for example "1", "7"
                            // or "31", and these names are matched against the catalog's sColumnId
                            // values.
                            string[] columns = dtdata.Columns.Cast<DataColumn>()
                            .Select(s => s.ColumnName)
                            .ToArray();

                            // Keeps only the catalog rows whose sColumnId is one of dtData's
                            // column names. If dtData has columns "1" and "7", just those two
                            // catalog rows remain. CopyToDataTable throws when nothing matches,
                            // which ends in the NNSL148 response.
                            DataTable dtHoldAllColumns = dtAllColumns.AsEnumerable()
                             .Where(r =>
                          columns.Any(id => id == r.Field<string>("sColumnId"))
                                 ).CopyToDataTable();


                            // The tables are added in a fixed order: data, full catalog, assigned
                            // columns, then matched catalog rows.
                            DataSet dstmg = new DataSet();
                            dstmg.Tables.Add(dtdata);
                            dstmg.Tables.Add(dtAllColumns);
                            dstmg.Tables.Add(dtAssignedColumns);
                            dstmg.Tables.Add(dtHoldAllColumns);

                            web.ResponseObject = dstmg;
                            web.ResponseStatus = true;
                        }
                        else
                        {
                            // ResponseCode comes from the session check's out parameter, so the
                            // caller can tell why the session was rejected.
                            web.ResponseStatus = false;
                            web.ResponseCode = ResponseCode;
                        }
                    }


                }
                else
                {
                    // This branch and the catch both report NNSL148; only the catch also writes to
                    // the error log.
                    web.ResponseStatus = false;
                    web.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL148");

                }
            }
            catch (Exception e)
            {
                // Every exception not caught by the inner block ends here, including parse
                // failures in the request, and the partly built response is replaced by the
                // failure status and message.
                web.ResponseStatus = false;
                web.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL148");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetNetPosition", e);
            }

            return web;

        }

        /// <summary>
        /// Returns the stock holdings view. With no ISIN it returns one page of rows plus column
        /// metadata and sell-off stock. With an ISIN it returns that ISIN's rows split into one
        /// table per exchange. Paging uses fields 100 (page number) and 110 (page size), and field
        /// 465 picks a fixed column list for the values "5" and "6".
        /// </summary>
        public static WebGenericResponse GetStockView(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            DataTable dtdata = null, dtTemplate = null, dtAssignedColumns = null;
            WebGenericResponse web = new WebGenericResponse();
            try
            {
                // Parsed the same way as in GetNetPosition: a repeated key or a segment without
                // '=' throws, and this method reports NNSL147.
                Dictionary<string, string> decdictFormData = DecryptData(strRequest)
                   .Split('|')
                   .Select(x => (x.Split('=')))
                   .ToDictionary(y => y[0], y => y[1]);

                if (decdictFormData.Count > 0)
                {
                    string strTradeAccountNumber = GenericMethods.FindDictionaryVal(decdictFormData, "67");
                    string strSubtradeAcNo = GenericMethods.FindDictionaryVal(decdictFormData, "396");
                    string strLoginId = GenericMethods.FindDictionaryVal(decdictFormData, "397");
                    string strExchangeOrder = GenericMethods.FindDictionaryVal(decdictFormData, "5004");
                    string ExchangeCode = GenericMethods.FindDictionaryVal(decdictFormData, "31");
                    string AppManagerVersion = GenericMethods.FindDictionaryVal(decdictFormData, "5016");
                    string ExchangeAllowed = GenericMethods.FindDictionaryVal(decdictFormData, "EA");
                    int ScripOrderNo = 0;
                    string strISIN = GenericMethods.FindDictionaryVal(decdictFormData, "ISIN");
                    // Both flags come from field 465, "5" and "6", so at most one is set. Both are
                    // passed on to Reports.GetStockView.
                    bool CheckSuspProactive = GenericMethods.FindDictionaryVal(decdictFormData, "465") == "5";
                    bool CheckSuspAutoproactive = GenericMethods.FindDictionaryVal(decdictFormData, "465") == "6";
                    string TemplateId = GenericMethods.FindDictionaryVal(decdictFormData, "5015");
                    // RecordCount is used as a 1-based page number and RecordSize as the page
                    // length; both are later parsed with Convert.ToInt32.
                    string RecordCount = GenericMethods.FindDictionaryVal(decdictFormData, "100");
                    string RecordSize = GenericMethods.FindDictionaryVal(decdictFormData, "110");
                    int RecordCountTotal = 0;
                    FT.GenericBL.SITemplate oSITemplate = GenericMethods.GetSITemplateObject(TemplateId);
                    if (oSITemplate != null)
                    {
                        int ResponseCode;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out ResponseCode))
                        {
                            // Loading, paging and filtering happen only when the queue request
                            // returns "Y". The table building after this block still reads dtdata
                            // and dtAssignedColumns.
                            if (FT.TradingBL.Reports.GenerateRMSQSRequest(oSITemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, strLoginId, strExchangeOrder, 4, oSITemplate.RMSMsmqpath, AppManagerVersion, "") == "Y")
                            {

                                FT.TradingBL.Template oTemplate = null;
                                string AssignedColumns = string.Empty;

                                // The template is loaded for every mode except "6". The else list
                                // is the same fixed list that both "5" and "6" put in the
                                // assigned-columns row below.
                                if (!CheckSuspAutoproactive)
                                {
                                    oTemplate = new FT.TradingBL.Template(oSITemplate.OCProfileDBConString, strLoginId, 5, true, false);
                                    AssignedColumns = oTemplate.AssignedColumns;
                                }
                                else
                                    AssignedColumns = "1111|5015|5016|5017|8|5018";
                                // As in GetNetPosition, the template table is built from the saved
                                // template in mode "5" but the assigned-columns row gets the fixed
                                // list.
                                dtTemplate = GetStockViewTemplateTable(AssignedColumns);
                                dtAssignedColumns = new DataTable();
                                dtAssignedColumns.Columns.Add("AssignedColumns", typeof(string));
                                DataRow newrow = dtAssignedColumns.NewRow();

                                if (CheckSuspProactive)
                                    newrow[0] = "1111|5015|5016|5017|8|5018";
                                else if (CheckSuspAutoproactive)
                                    newrow[0] = "1111|5015|5016|5017|8|5018";
                                else
                                    newrow[0] = oTemplate.AssignedColumns;

                                dtAssignedColumns.Rows.Add(newrow);

                                // Exchange code and ISIN are trimmed and upper-cased, so "
                                // ine001a01036 " is sent as "INE001A01036". ScripOrderNo is always
                                // 0 here.
                                dtdata = FT.TradingBL.Reports.GetStockView(oSITemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, ScripOrderNo, ExchangeCode.Trim().ToUpper(), strISIN.Trim().ToUpper(), dtTemplate, AppManagerVersion, ExchangeAllowed, oSITemplate.OFConString, 1, CheckSuspProactive, CheckSuspAutoproactive);

                                // RecordCountTotal is the row count before paging, not the page
                                // size.
                                RecordCountTotal = dtdata.Rows.Count;

                                // TotalRecords is read from the last row's ScripOrderNo. It equals
                                // the number of holdings only when rows come back numbered 1..n in
                                // order. If the column is missing or there are no rows,
                                // TotalRecords is left as it was.
                                if (dtdata.Columns.Contains("ScripOrderNo") && RecordCountTotal > 0)
                                {
                                    int totalSize = Convert.ToInt32(dtdata.Rows[RecordCountTotal - 1]["ScripOrderNo"].ToString());
                                    web.TotalRecords = totalSize;
                                }

                                // With page 2 and size 50, PageNumber becomes (2-1)*50 = 50 and
                                // PageMax 100, so the filter keeps ScripOrderNo 51 to 100.
                                int PageNumber = Convert.ToInt32(RecordCount);
                                int RecordLimit = Convert.ToInt32(RecordSize);
                                // A page size of 0 means one page holding everything: the limit
                                // becomes TotalRecords, the last ScripOrderNo.
                                if (RecordLimit == 0)
                                    RecordLimit = web.TotalRecords;
                                // A page number of 0 keeps an offset of 0, so it returns the same
                                // rows as page 1.
                                if (PageNumber != 0)
                                    PageNumber = (PageNumber - 1) * RecordLimit;
                                // The filter below is exclusive at PageNumber and inclusive at
                                // PageMax, which matches ScripOrderNo values counted from 1.
                                int PageMax = PageNumber + RecordLimit;



                                DataView custview = dtdata.DefaultView;
                                // This filter compares ScripOrderNo as numbers. Setting
                                // RowFilter on a table without it throws and ends in NNSL147.
                                string Filter = "[ScripOrderNo] >(" + PageNumber + ") AND [ScripOrderNo]<=(" + PageMax + ")";
                                custview.RowFilter = Filter;
                                // ToTable copies only the rows that pass the filter, so dtdata now
                                // holds just the requested page.
                                dtdata = custview.ToTable();
                            }


                            // An ISIN in the request switches the response from the paged list to
                            // per-exchange tables for that single ISIN.
                            if (strISIN == string.Empty)
                            {
                                // The catalog is copied before use, so the table returned by
                                // GetNetNetColumns is never changed by this request.
                                DataTable dtholdingsAllColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();

                                string[] columns = dtdata.Columns.Cast<DataColumn>()
                                .Select(s => s.ColumnName)
                                .ToArray();


                                // Keeps the catalog rows whose sColumnId matches a column of the
                                // paged data. CopyToDataTable throws if none match, giving
                                // NNSL147.
                                DataTable dt = dtholdingsAllColumns.AsEnumerable()
         .Where(r =>
          columns.Any(id => id == r.Field<string>("sColumnId"))
         ).CopyToDataTable();

                                dt.TableName = "dtAllColumns";

                                // Sell-off stock is fetched only on the non-ISIN path and is
                                // returned as its own table.
                                DataTable dtSellOff = FT.TradingBL.Reports.GetSellOffStock(oSITemplate.OMConString, AppManagerVersion);

                                // The tables are added in this order: data page, matched catalog
                                // rows, assigned columns, sell-off stock. The full catalog is not
                                // sent from this method.
                                DataSet dsStockView = new DataSet();
                                dtdata.TableName = "dtData";
                                dtAssignedColumns.TableName = "dtAssignedColumns";
                                dtSellOff.TableName = "dtSellOff";

                                dsStockView.Tables.Add(dtdata);
                                dsStockView.Tables.Add(dt);
                                dsStockView.Tables.Add(dtAssignedColumns);
                                dsStockView.Tables.Add(dtSellOff);

                                web.ResponseObject = dsStockView;
                                web.ResponseStatus = true;
                            }
                            else
                            {
                                // Column "1" holds the exchange and "5002" the ISIN. Single quotes
                                // in the ISIN are doubled so the value stays one string literal in
                                // the filter.
                                DataView aneview = dtdata.DefaultView; string NSE = "[1] in ('NSE') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                aneview.RowFilter = NSE;
                                DataTable NSEdata = aneview.ToTable();

                                // All five views are the same DefaultView object, and each
                                // RowFilter replaces the previous one. Each ToTable must therefore
                                // run right after its own filter to capture that exchange's rows.
                                DataView bneview = dtdata.DefaultView; string BSE = "[1] in ('BSE') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                bneview.RowFilter = BSE;
                                DataTable BSEdata = bneview.ToTable();

                                DataView cneview = dtdata.DefaultView; string MCXSX = "[1] in ('MCXSX') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                cneview.RowFilter = MCXSX;
                                DataTable MCXSXdata = cneview.ToTable();

                                DataView dneview = dtdata.DefaultView; string DSE = "[1] in ('DSE') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                dneview.RowFilter = DSE;
                                DataTable DSEdata = dneview.ToTable();

                                DataView eneview = dtdata.DefaultView; string COMBINED = "[1] in ('COMBINED') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                eneview.RowFilter = COMBINED;
                                DataTable COMBINEDdata = eneview.ToTable();

                                // The per-exchange tables are added in a fixed order, NSE, BSE,
                                // MCXSX, DSE, COMBINED, and an exchange with no matching rows
                                // still gets an empty table.
                                DataSet dsStockview = new DataSet();
                                dsStockview.Tables.Add(NSEdata);
                                dsStockview.Tables.Add(BSEdata);
                                dsStockview.Tables.Add(MCXSXdata);
                                dsStockview.Tables.Add(DSEdata);
                                dsStockview.Tables.Add(COMBINEDdata);

                                web.ResponseObject = dsStockview;
                                web.ResponseStatus = true;

                            }

                        }
                        else
                        {
                            // Session failures return the session's code without a message string.
                            web.ResponseStatus = false;
                            web.ResponseCode = ResponseCode;
                        }
                    }


                }
                else
                {
                    web.ResponseStatus = false;
                    web.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL147");
                }
            }
            catch (Exception e)
            {
                // Any failure, including a bad page number or size, a missing column or an empty
                // match, ends here with NNSL147 and a log entry.
                web.ResponseStatus = false;
                web.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL147");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetStockView", e);

            }

            return web;
        }

        /// <summary>
        /// Returns the stock holdings view without paging or separate column metadata. Numeric
        /// column ids in the result are renamed to readable names taken from the column catalog. An
        /// ISIN in the request gives per-exchange tables as in GetStockView.
        /// </summary>
        public static WebGenericResponse GetStockViewNew(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            DataTable dtdata = null, dtTemplate = null;
            WebGenericResponse web = new WebGenericResponse();
            try
            {
                Dictionary<string, string> decdictFormData = DecryptData(strRequest)
                   .Split('|')
                   .Select(x => (x.Split('=')))
                   .ToDictionary(y => y[0], y => y[1]);

                if (decdictFormData.Count > 0)
                {
                    string strTradeAccountNumber = GenericMethods.FindDictionaryVal(decdictFormData, "67");
                    string strSubtradeAcNo = GenericMethods.FindDictionaryVal(decdictFormData, "396");
                    string strLoginId = GenericMethods.FindDictionaryVal(decdictFormData, "397");
                    string strExchangeOrder = GenericMethods.FindDictionaryVal(decdictFormData, "5004");
                    string ExchangeCode = GenericMethods.FindDictionaryVal(decdictFormData, "31");
                    string AppManagerVersion = GenericMethods.FindDictionaryVal(decdictFormData, "5016");
                    string ExchangeAllowed = GenericMethods.FindDictionaryVal(decdictFormData, "EA");
                    int ScripOrderNo = 0;
                    string strISIN = GenericMethods.FindDictionaryVal(decdictFormData, "ISIN");
                    bool CheckSuspProactive = GenericMethods.FindDictionaryVal(decdictFormData, "465") == "5";
                    bool CheckSuspAutoproactive = GenericMethods.FindDictionaryVal(decdictFormData, "465") == "6";
                    string TemplateId = GenericMethods.FindDictionaryVal(decdictFormData, "5015");
                    FT.GenericBL.SITemplate oSITemplate = GenericMethods.GetSITemplateObject(TemplateId);

                    if (oSITemplate != null)
                    {
                        int ResponseCode;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out ResponseCode))
                        {
                            if (FT.TradingBL.Reports.GenerateRMSQSRequest(oSITemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, strLoginId, strExchangeOrder, 4, oSITemplate.RMSMsmqpath, AppManagerVersion, "") == "Y")
                            {

                                FT.TradingBL.Template oTemplate = null;
                                string AssignedColumns = string.Empty;

                                if (!CheckSuspAutoproactive)
                                {
                                    oTemplate = new FT.TradingBL.Template(oSITemplate.OCProfileDBConString, strLoginId, 5, true, false);
                                    AssignedColumns = oTemplate.AssignedColumns;
                                }
                                else
                                    AssignedColumns = "1111|5015|5016|5017|8|5018";

                                // Unlike GetStockView, no assigned-columns table is built; the
                                // template only shapes the report columns.
                                dtTemplate = GetStockViewTemplateTable(AssignedColumns);

                                // The full holding list is returned unpaged, so fields 100 and 110
                                // are not read in this method.
                                dtdata = FT.TradingBL.Reports.GetStockView(oSITemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, ScripOrderNo, ExchangeCode.Trim().ToUpper(), strISIN.Trim().ToUpper(), dtTemplate, AppManagerVersion, ExchangeAllowed, oSITemplate.OFConString, 1, CheckSuspProactive, CheckSuspAutoproactive);
                            }
                            if (strISIN == string.Empty)
                            {
                                // Copied so the lookup below never touches the table returned by
                                // GetNetNetColumns.
                                DataTable dtholdingsAllColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                                // dt is the same table as dtdata, not a copy, so renaming dt's
                                // columns also renames dtdata's, and the TableName set on dtdata
                                // applies to dt.
                                DataTable dt = dtdata;

                                //add columnName and columnMapping

                                Hashtable map = new Hashtable();
                                // Builds a map from column id to display name. Hashtable.Add
                                // throws on a repeated sColumnId, which would end the request with
                                // NNSL147.
                                for (int i = 0; i < dtholdingsAllColumns.Rows.Count; i++)
                                {
                                    map.Add(dtholdingsAllColumns.Rows[i]["sColumnId"], dtholdingsAllColumns.Rows[i]["sColumnName"]);
                                }


                                for (int i = 0; i < dt.Columns.Count; i++)
                                {
                                    // Only all-digit column names are taken as catalog ids. Named
                                    // columns such as "ScripOrderNo" keep their names.
                                    if (dt.Columns[i].ColumnName.All(char.IsDigit))
                                    {
                                        if (map.ContainsKey(dt.Columns[i].ColumnName))
                                        {
                                            // The display name has spaces and . / + % ( ) removed,
                                            // so "Buy Avg. (Rs)" becomes "BuyAvgRs". If two ids
                                            // reduce to the same name, or to a name already in the
                                            // table, the rename throws.
                                            dt.Columns[i].ColumnName = map[dt.Columns[i].ColumnName].ToString().Replace(" ", string.Empty).Replace(".", "").Replace("/", "").Replace("+", "").Replace("%", "").Replace("(", "").Replace(")", "");
                                        }
                                    }
                                }

                                // Sell-off stock is returned beside the renamed data, in that
                                // order, as the DataSet's two tables.
                                DataTable dtSellOff = FT.TradingBL.Reports.GetSellOffStock(oSITemplate.OMConString, AppManagerVersion);

                                DataSet dsStockView = new DataSet();
                                dtdata.TableName = "dtData";
                                dtSellOff.TableName = "dtSellOff";

                                dsStockView.Tables.Add(dt);
                                dsStockView.Tables.Add(dtSellOff);


                                web.ResponseObject = dsStockView;
                                web.ResponseStatus = true;
                            }
                            else
                            {
                                // Uses the same per-exchange filtering as GetStockView. The ISIN
                                // is escaped by doubling quotes, and each shared DefaultView is
                                // copied with ToTable before the next filter replaces it.
                                DataView aneview = dtdata.DefaultView; string NSE = "[1] in ('NSE') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                aneview.RowFilter = NSE;
                                DataTable NSEdata = aneview.ToTable();

                                DataView bneview = dtdata.DefaultView; string BSE = "[1] in ('BSE') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                bneview.RowFilter = BSE;
                                DataTable BSEdata = bneview.ToTable();

                                DataView cneview = dtdata.DefaultView; string MCXSX = "[1] in ('MCXSX') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                cneview.RowFilter = MCXSX;
                                DataTable MCXSXdata = cneview.ToTable();

                                DataView dneview = dtdata.DefaultView; string DSE = "[1] in ('DSE') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                dneview.RowFilter = DSE;
                                DataTable DSEdata = dneview.ToTable();

                                DataView eneview = dtdata.DefaultView; string COMBINED = "[1] in ('COMBINED') and [5002] in ('" + strISIN.Replace("'", "''") + "')";
                                eneview.RowFilter = COMBINED;
                                DataTable COMBINEDdata = eneview.ToTable();

                                DataSet dsStockview = new DataSet();
                                dsStockview.Tables.Add(NSEdata);
                                dsStockview.Tables.Add(BSEdata);
                                dsStockview.Tables.Add(MCXSXdata);
                                dsStockview.Tables.Add(DSEdata);
                                dsStockview.Tables.Add(COMBINEDdata);

                                web.ResponseObject = dsStockview;
                                web.ResponseStatus = true;

                            }

                        }
                        else
                        {
                            web.ResponseStatus = false;
                            web.ResponseCode = ResponseCode;
                        }
                    }


                }
                else
                {
                    // The empty-request branch and the catch both report NNSL147. The logged
                    // method name in the catch is GetStockView.
                    web.ResponseStatus = false;
                    web.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL147");
                }
            }
            catch (Exception e)
            {
                web.ResponseStatus = false;
                web.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL147");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetStockView", e);

            }

            return web;
        }

        /// <summary>
        /// Returns the account's holdings as a flat string in ResponseString rather than a DataSet.
        /// Each holding becomes "nISINCode=X|nBODQTY=Q|nBUYVAL=V", and holdings are joined with
        /// '#'. No branch here sets ResponseStatus to true.
        /// </summary>
        public static WebGenericResponse GetMWStockViewUpdate(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            DataTable dtdata = null, dtTemplate = null;
            WebGenericResponse web = new WebGenericResponse();
            string strResult = string.Empty;
            try
            {
                Dictionary<string, string> decdictFormData = DecryptData(strRequest)
                   .Split('|')
                   .Select(x => (x.Split('=')))
                   .ToDictionary(y => y[0], y => y[1]);

                // Built up inside the holdings loop and copied into strResult only when the loop
                // completes.
                StringBuilder strResponse = new StringBuilder();

                if (decdictFormData.Count > 0)
                {
                    string strTradeAccountNumber = GenericMethods.FindDictionaryVal(decdictFormData, "67");
                    string strSubtradeAcNo = GenericMethods.FindDictionaryVal(decdictFormData, "396");
                    string strLoginId = GenericMethods.FindDictionaryVal(decdictFormData, "397");
                    string strExchangeOrder = GenericMethods.FindDictionaryVal(decdictFormData, "5004");
                    string ExchangeCode = GenericMethods.FindDictionaryVal(decdictFormData, "31");
                    string AppManagerVersion = GenericMethods.FindDictionaryVal(decdictFormData, "5016");
                    string ExchangeAllowed = GenericMethods.FindDictionaryVal(decdictFormData, "EA");
                    int ScripOrderNo = 0;
                    string strISIN = GenericMethods.FindDictionaryVal(decdictFormData, "ISIN");

                    bool CheckSuspProactive = GenericMethods.FindDictionaryVal(decdictFormData, "465") == "5";
                    bool CheckSuspAutoproactive = GenericMethods.FindDictionaryVal(decdictFormData, "465") == "6";

                    string TemplateId = GenericMethods.FindDictionaryVal(decdictFormData, "5015");

                    FT.GenericBL.SITemplate oSITemplate = GenericMethods.GetSITemplateObject(TemplateId);
                    // counter indexes the three arrays and marks the last row, so that no '#'
                    // follows the final record.
                    int counter = 0;
                    if (oSITemplate != null)
                    {
                        int ResponseCode;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, oSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out ResponseCode))
                        {
                            if (FT.TradingBL.Reports.GenerateRMSQSRequest(oSITemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, strLoginId, strExchangeOrder, 4, oSITemplate.RMSMsmqpath, AppManagerVersion, "") == "Y")
                            {
                                // dtTemplate is still null when it is passed here, and
                                // ScripOrderNo is 0. The exchange code and ISIN are trimmed and
                                // upper-cased as in the stock view methods.
                                dtdata = FT.TradingBL.Reports.GetMyHolding(1, oSITemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, ScripOrderNo, ExchangeCode.Trim().ToUpper(), strISIN.Trim().ToUpper(), dtTemplate, AppManagerVersion, ExchangeAllowed, oSITemplate.OFConString, 1, CheckSuspProactive, CheckSuspAutoproactive, "", "", "");

                                System.Data.DataRowCollection drc = dtdata.Rows;
                                // The arrays are sized to the row count, so counter stays within
                                // range during the single pass over the rows.
                                string[] ISINVal = new string[dtdata.Rows.Count];
                                string[] bodQty = new string[dtdata.Rows.Count];
                                string[] trdVal = new string[dtdata.Rows.Count];
                                foreach (DataRow dr in drc)
                                {
                                    ISINVal[counter] = dr["sISINCode"].ToString().Trim();
                                    bodQty[counter] = Convert.ToString(Convert.ToDouble(dr["sDPAvailable"].ToString()) + Convert.ToDouble(dr["sRecvAvailable"].ToString()) + Convert.ToDouble(dr["sPOOLAvailable"].ToString()));
                                    // The buy value is quantity times average buy price: 15 *
                                    // 100.5 gives "1507.5". Both parse and format use the current
                                    // culture.
                                    trdVal[counter] = Convert.ToString(Convert.ToDouble(bodQty[counter]) * Convert.ToDouble(dr["nBuyAvgPrice"].ToString()));
                                    // The field names are fixed strings. ISIN, quantity and value
                                    // are written with '|' between fields and '=' between name and
                                    // value.
                                    strResponse.Append("nISINCode").Append("=").Append(ISINVal[counter]).Append("|");
                                    strResponse.Append("nBODQTY").Append("=").Append(bodQty[counter]).Append("|");
                                    strResponse.Append("nBUYVAL").Append("=").Append(trdVal[counter]);
                                    // With three holdings the output is "rec1#rec2#rec3". No
                                    // holdings give an empty string.
                                    if (counter != dtdata.Rows.Count - 1)
                                        strResponse.Append("#");
                                    counter++;
                                }

                                // strResult is set only on this path; every other path leaves it
                                // empty.
                                strResult = strResponse.ToString();
                            }
                        }
                        else
                        {
                            // The session's ResponseCode is returned here, but ResponseString is
                            // still overwritten at the end of the method.
                            web.ResponseStatus = false;
                            web.ResponseCode = ResponseCode;
                        }
                    }


                }
                else
                {
                    web.ResponseStatus = false;
                    web.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL147");
                }
            }
            catch (Exception e)
            {
                // The status and message are set here and the error is logged under
                // GetMWStockViewUpdate.
                web.ResponseStatus = false;
                web.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL147");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMWStockViewUpdate", e);
            }

            // Runs on every path, so it replaces any NNSL147 message set above. Where the holdings
            // loop did not finish, ResponseString ends up empty.
            web.ResponseString = strResult;
            return web;
        }
    }
}
