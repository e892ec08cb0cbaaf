/*
 * Serves account data requests. Most public handlers decrypt a pipe-separated key=value request,
 * look up an SITemplate from the product-list value and confirm the caller's session with
 * CheckAndUpdateWCFSession; only then do they call report or scrip lookups and place the results
 * in a WebGenericResponse. Holdings come back as one delimited string of template settings
 * followed by per-scrip details. Sell-off stocks and broker or exchange messages come back as
 * DataSets, and security and contract lookups as dictionaries. A failed session check puts its
 * error code in ResponseCode, and exceptions are logged and turned into a message-code text. The
 * private helpers build DataTable column layouts for the net position and stock views.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FT.Constant;
using FT.TradingBL;
using NetNetSL;

namespace WEBBL
{
    public partial class DataFetcher
    {
        #region Holding
        /// <summary>
        /// Builds the holdings response for one profile. After the session check it places an RMS
        /// position request. Only when that returns "Y" does it read the holdings table, fetch a
        /// market-watch scrip detail string for each row, collect those strings in a one-table
        /// DataSet, read the saved template settings for the login and profile, and write
        /// everything into ResponseString. Any exception, including a malformed request or a
        /// missing template row, is logged and answered with the NNSL147 message.
        /// </summary>
        public static WebGenericResponse GetMyHoldingScript(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objRS = new WebGenericResponse();

            string[] scriptDetail;

            System.Text.StringBuilder sbrHolding = new System.Text.StringBuilder();

            try
            {
                // Each '|'-separated segment is split on '=' and only its first two parts are
                // kept, so "5=a=b" maps key "5" to "a". A segment without '=' raises
                // IndexOutOfRangeException, and a repeated key makes ToDictionary raise
                // ArgumentException; both end in the catch below.
                Dictionary<string, string> d = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                if (d.Count > 0)
                {
                    string strProfileId = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.ProfileId).ToString());
                    string strProfileName = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.ProfileName).ToString());
                    // The template id is read from a named key rather than a numeric RequestParams
                    // key. A non-numeric value throws FormatException before any database call.
                    int nTemplateId = Convert.ToInt32(GenericMethods.FindDictionaryVal(d, "ColProfileId"));
                    string strTradeAccountNumber = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.TradeAccountNumber).ToString());
                    string strSubtradeAcNo = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.SubtradeAcNo).ToString());
                    string strLoginId = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.LoginId).ToString());
                    string strExchangeOrder = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.ExchangeOrder).ToString());
                    string strSymbol = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.Symbol).ToString());
                    string strCompanyUserNo = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.CompanyUserNo).ToString());
                    // The named keys "EA" and "ISIN" are read the same way as the numbered keys
                    // and passed straight to GetMyHolding.
                    string strUserSegExch = GenericMethods.FindDictionaryVal(d, "EA");
                    int nSourceOfRequest = 0;
                    string strISIN = GenericMethods.FindDictionaryVal(d, "ISIN");
                    // Both flags come from the one AdvanceView key: "5" turns on the FNO view and
                    // "6" hides holding remarks. A single request can therefore set at most one of
                    // them.
                    bool blnAddFNOView = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.AdvanceView).ToString()) == "5";
                    bool IsHideHoldingRemark = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.AdvanceView).ToString()) == "6";
                    string strProductList = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.ProductList).ToString());
                    FT.GenericBL.SITemplate objTemplate = GenericMethods.GetSITemplateObject(strProductList);

                    // Every per-scrip lookup below uses this fixed view name.
                    string strScripView = "EQUITIES";
                    // Shared index into the four parallel arrays and scriptDetail. It advances
                    // once per holding row, so element i always describes row i.
                    int count = 0;
                    if (objTemplate != null)
                    {
                        // dtTemplateHolding gets one row per holding and becomes the only table of
                        // ds; the reply loop later reads it back as ds.Tables[0].
                        DataSet ds = new DataSet();
                        DataTable dtTemplateHolding = new DataTable();
                        DataRow dr = null;
                        dtTemplateHolding.Columns.Add(new DataColumn("ProfileId", typeof(System.String)));
                        dtTemplateHolding.Columns.Add(new DataColumn("ProfileName", typeof(System.String)));
                        dtTemplateHolding.Columns.Add(new DataColumn("DefaultProfile", typeof(System.String)));
                        dtTemplateHolding.Columns.Add(new DataColumn("ScriptDetail", typeof(System.String)));
                        // Stays null and is handed to GetMyHolding as is.
                        DataTable dtHoldingFNOInclusive = null;

                        int cErr;
                        // When this check fails, ResponseStatus is false, ResponseCode carries the
                        // cErr value and no holdings are read.
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out cErr))
                        {
                            // When the RMS request does not return "Y", nothing else is done and
                            // the response goes back with no ResponseString set.
                            if (FT.TradingBL.Reports.GenerateRMSQSRequest(objTemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, strLoginId, strExchangeOrder, (int)Constants.RMSReqType.RMSPosition, objTemplate.RMSMsmqpath, strCompanyUserNo, "") == "Y")
                            {
                                // The symbol and ISIN filters are trimmed and upper-cased before
                                // the query.
                                DataTable dtHolding = FT.TradingBL.Reports.GetMyHolding(0, objTemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo, nSourceOfRequest, strSymbol.Trim().ToUpper(), strISIN.Trim().ToUpper(), dtHoldingFNOInclusive, strCompanyUserNo, strUserSegExch, objTemplate.OFConString, 1, blnAddFNOView, IsHideHoldingRemark, ReqProduct.ToString(), "", "");

                                DataRowCollection drc = dtHolding.Rows;
                                int count1 = dtHolding.Rows.Count;

                                // The arrays are sized to the row count, so they cannot overflow
                                // while count walks the rows once.
                                string[] arrMktSegId = new string[count1];
                                string[] arrSeries = new string[count1];
                                string[] arrSymbol = new string[count1];
                                string[] arrExche = new string[count1];

                                scriptDetail = new string[count1];

                                foreach (DataRow dr1 in drc)
                                {
                                    arrSeries[count] = dr1["sSeries"].ToString().Trim();
                                    arrSymbol[count] = dr1["sSymbol"].ToString().Trim();
                                    arrExche[count] = dr1["sExchange"].ToString().Trim();
                                    // Only NSE, BSE and MSE get a segment id. Any other exchange
                                    // leaves arrMktSegId[count] null, and the scrip lookup
                                    // receives that null.
                                    if (dr1["sExchange"].ToString().Trim() == "NSE")
                                    {
                                        arrMktSegId[count] = (int)Constants.MarketSegmentId.NSECM + "";
                                    }
                                    else if (dr1["sExchange"].ToString().Trim() == "BSE")
                                    {
                                        arrMktSegId[count] = (int)Constants.MarketSegmentId.BSECM + "";
                                    }
                                    else if (dr1["sExchange"].ToString().Trim() == "MSE")
                                    {
                                        arrMktSegId[count] = (int)Constants.MarketSegmentId.MSECM + "";
                                    }

                                    // The session is checked again for every row, and cErr is
                                    // overwritten each time. If a check fails, scriptDetail[count]
                                    // is left unset for that holding, so it contributes no detail
                                    // text to the reply.
                                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out cErr))
                                    {
                                        scriptDetail[count] = Scrip.GetMWScripDetailsForStock(strProductList, arrMktSegId[count], string.Empty, strScripView, arrSymbol[count], arrSeries[count]);
                                    }

                                    // Each holding row copies the request's profile id and name,
                                    // marks DefaultProfile as "0" and carries the scrip detail
                                    // string from above.
                                    dr = dtTemplateHolding.NewRow();
                                    dr["ProfileId"] = strProfileId;
                                    dr["ProfileName"] = strProfileName;
                                    dr["DefaultProfile"] = "0";
                                    dr["ScriptDetail"] = scriptDetail[count];
                                    dtTemplateHolding.Rows.Add(dr);
                                    count++;
                                }

                                ds.Tables.Add(dtTemplateHolding);

                                // Rows[0] of the first table is read without a count check. If the
                                // login and profile have no saved template, the resulting
                                // IndexOutOfRangeException leads to the NNSL147 reply.
                                DataSet dsTemplateDetailsForSL = FT.TradingBL.Template.GetTemplateDetailsForSL(strLoginId, strProfileName, nTemplateId);
                                if (ds != null && ds.Tables.Count > 0)
                                {
                                    // Equals the number of holding rows, because ds has only the
                                    // one table filled in the loop.
                                    int nCountOfScrips = ds.Tables[0].Rows.Count;

                                    // Header fields follow the request's own key=value| format
                                    // with numeric RequestParams keys. ExchangeMetrics carries the
                                    // scrip count, so with 3 holdings the reply holds
                                    // "<ExchangeMetrics id>=3|".
                                    sbrHolding.Append((int)Constants.RequestParams.ProfileId + "=" + strProfileId + "|");
                                    sbrHolding.Append((int)Constants.RequestParams.ProfileName + "=" + strProfileName + "|");
                                    sbrHolding.Append((int)Constants.RequestParams.ExchangeMetrics + "=" + nCountOfScrips + "|");
                                    sbrHolding.Append((int)Constants.RequestParams.TemplateName + "=" + Convert.ToString(dsTemplateDetailsForSL.Tables[0].Rows[0]["sTemplateName"]) + "|");
                                    sbrHolding.Append((int)Constants.RequestParams.ColumnPreference + "=" + Convert.ToString(dsTemplateDetailsForSL.Tables[0].Rows[0]["sColumnPreference"]) + "|");
                                    sbrHolding.Append((int)Constants.RequestParams.IsDefault + "=" + Convert.ToString(dsTemplateDetailsForSL.Tables[0].Rows[0]["cIsDefault"]) + "|");
                                    sbrHolding.Append((int)Constants.RequestParams.SortByColumn + "=" + Convert.ToString(dsTemplateDetailsForSL.Tables[0].Rows[0]["sSortByColumn"]) + "|");
                                    sbrHolding.Append((int)Constants.RequestParams.ColumnFreezeTill + "=" + Convert.ToString(dsTemplateDetailsForSL.Tables[0].Rows[0]["sColumnFreezeTill"]) + "|");

                                    // Fixed '$'-separated default, kept only when the stored
                                    // sDefaultColumnPreference is DBNull. Any stored value, even
                                    // an empty one, replaces it.
                                    string sTradeMetricPreferences = "1003$40$Remove$TrendIndicator$1001$2$3$5$6$8$9$73$74$75$77$78$76$79$88$99$80$81$82$380$393$3701$3801$3901";
                                    if (dsTemplateDetailsForSL.Tables[0].Rows[0]["sDefaultColumnPreference"] != DBNull.Value)
                                    {
                                        sTradeMetricPreferences = Convert.ToString(dsTemplateDetailsForSL.Tables[0].Rows[0]["sDefaultColumnPreference"]);
                                    }
                                    // This field gets no trailing '|'. The next field adds its own
                                    // leading '|', so the two still come out separated.
                                    sbrHolding.Append((int)Constants.RequestParams.DefaultFeatureOrder + "=" + sTradeMetricPreferences);

                                    // The same fixed list is always sent for AlphabeticOrder,
                                    // whatever the template holds.
                                    string sNotationMetricPreferences = "1003$40$Remove$TrendIndicator$1001$2$3$5$6$8$9$73$74$75$77$78$76$79$88$99$80$81$82$380$393$3701$3801$3901";
                                    sbrHolding.Append("|" + (int)Constants.RequestParams.AlphabeticOrder + "=" + sNotationMetricPreferences);

                                    // Detail strings are appended back to back with no separator
                                    // added here, so their own format must supply the delimiters.
                                    // With no holdings, a single "|" closes the header instead.
                                    if (nCountOfScrips > 0)
                                    {
                                        foreach (DataRow dr1 in ds.Tables[0].Rows)
                                        {
                                            sbrHolding.Append(Convert.ToString(dr1["ScriptDetail"]));
                                        }
                                    }
                                    else
                                        sbrHolding.Append("|");
                                }

                                // Reached only on the path where the RMS request returned "Y".
                                objRS.ResponseString = sbrHolding.ToString();
                            }
                        }
                        else
                        {
                            objRS.ResponseStatus = false;
                            objRS.ResponseCode = cErr;
                        }
                    }
                }
                else
                {
                    objRS.ResponseStatus = false;
                    objRS.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL147");
                }
            }
            catch (Exception ex)
            {
                // Any exception in parsing, lookups or string building is logged under this method
                // name and reported as NNSL147.
                objRS.ResponseStatus = false;
                objRS.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL147");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMyHoldingScript", ex);
            }
            return objRS;
        }

        /// <summary>
        /// Returns the sell-off stock rows for the company user number together with the stock-list
        /// column definitions. Only the product list and company user number are read from the
        /// request. When no template is found for the product list, the response goes back as
        /// constructed. A failed session check sets ResponseCode, and exceptions are logged and
        /// answered with NNSL164.
        /// </summary>
        public static WebGenericResponse GetSellOfStocksList(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objRS = new WebGenericResponse();

            try
            {
                Dictionary<string, string> d = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                if (d.Count > 0)
                {
                    string strCompanyUserNo = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.CompanyUserNo).ToString());
                    string strProductList = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.ProductList).ToString());
                    FT.GenericBL.SITemplate objTemplate = GenericMethods.GetSITemplateObject(strProductList);

                    if (objTemplate != null)
                    {
                        int cErr;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out cErr))
                        {
                            DataTable dtSosData = FT.TradingBL.Reports.GetSellOffStock(objTemplate.OMConString, strCompanyUserNo);
                            DataTable dtStockListTable = FT.TradingBL.Reports.GetStockListColumns();

                            DataSet dsFinal = new DataSet();
                            // Table order is fixed: index 0 holds the sell-off rows and index 1
                            // the column definitions.
                            dsFinal.Tables.Add(dtSosData);
                            dsFinal.Tables.Add(dtStockListTable);

                            objRS.ResponseObject = dsFinal;
                            objRS.ResponseStatus = true;
                        }
                        else
                        {
                            objRS.ResponseStatus = false;
                            objRS.ResponseCode = cErr;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objRS.ResponseStatus = false;
                objRS.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL164");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetSellOfStocksList", ex);
            }

            return objRS;
        }
        #endregion

        #region NetPosition & Stocks
        /// <summary>
        /// List&lt;string&gt;.IndexOf uses default string equality, so the match is exact and
        /// case-sensitive: "12" does not match " 12". The catch rethrows unchanged, so a null list
        /// still reaches the caller as NullReferenceException.
        /// </summary>
        private static bool FindColumn(System.Collections.Generic.List<string> lstColList, string strColId)
        {
            try
            {
                if (lstColList.IndexOf(strColId) == -1)
                    return false;
                else
                    return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Splits a comma-separated exchange list into a lookup whose every value is "ON". Empty
        /// entries are skipped, so "NSE,,BSE," yields two keys. Entries are not trimmed, so "NSE,
        /// BSE" gives keys "NSE" and " BSE", and a name listed twice makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        private static Dictionary<string, string> CreateAllowedExchDict(string allowedExch)
        {
            Dictionary<string, string> AllowedExchNetPos = new Dictionary<string, string>();

            foreach (string str1 in allowedExch.Split(','))
            {
                if (str1 != string.Empty)
                    AllowedExchNetPos.Add(str1, "ON");
            }
            return AllowedExchNetPos;
        }

        /// <summary>
        /// Turns a '|'-separated list of column ids into an empty DataTable for the net position
        /// view. Seventeen ids the view always needs (symbol, account, exchange, contract and
        /// trader fields) are appended when absent, in the fixed order checked below. Thirteen
        /// named columns such as Token and PriceTick are then added after them. On any error, for
        /// example a repeated id causing DuplicateNameException, the error is logged and the table
        /// built so far is returned.
        /// </summary>
        private static DataTable GetNetPositionTemplateTable(string strAssignedCol)
        {
            DataTable dtColumnDetails = new DataTable();
            try
            {
                // Presence checks use this list built from the original input, not the growing
                // string, so each required id is judged against what the caller supplied.
                System.Collections.Generic.List<string> lstAssignedColumnList = new System.Collections.Generic.List<string>();

                string[] columns = null;
                columns = strAssignedCol.Split("|".ToCharArray());

                for (int i = 0; i < columns.Length; i++)
                {
                    lstAssignedColumnList.Add(columns[i]);
                }

                // For example, input "X|Y" with none of the required ids present ends as
                // "X|Y|<Symbol>|<CompanyUserNo>|...|<TradeAccountNumber>". That gives 19 id
                // columns before the named extras.
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.Symbol).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.Symbol).ToString();
                }

                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.CompanyUserNo).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.CompanyUserNo).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.SourceOfTrade).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.SourceOfTrade).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.UserName).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.UserName).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.SubtradeAccount).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.SubtradeAccount).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.Exchange).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.Exchange).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.Series).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.Series).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.TargetCompID).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.TargetCompID).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.SenderSubID).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.SenderSubID).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.SenderLocID).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.SenderLocID).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.TraderMnemonic).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.TraderMnemonic).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.MarketSegmentId).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.MarketSegmentId).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.Instrument).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.Instrument).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.StrikePrice).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.StrikePrice).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.OptionType).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.OptionType).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.ExpiryDate).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.ExpiryDate).ToString();
                }
                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.TradeAccountNumber).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.TradeAccountNumber).ToString();
                }

                // Re-split so the appended ids also become columns; column order follows their
                // order in the string.
                columns = strAssignedCol.Split("|".ToCharArray());

                for (int i = 0; i < columns.Length; i++)
                {
                    dtColumnDetails.Columns.Add(columns[i]);
                }
                // These columns are named by text, not by id, and always come after every id
                // column.
                dtColumnDetails.Columns.Add("Token", typeof(String));
                dtColumnDetails.Columns.Add("SegmentId", typeof(String));
                dtColumnDetails.Columns.Add("Regular Lot", typeof(String));
                dtColumnDetails.Columns.Add("nPriceNum", typeof(String));
                dtColumnDetails.Columns.Add("nPriceDen", typeof(String));
                dtColumnDetails.Columns.Add("nGenNum", typeof(String));
                dtColumnDetails.Columns.Add("nGenDen", typeof(String));
                dtColumnDetails.Columns.Add("nDecimalLocator", typeof(String));
                dtColumnDetails.Columns.Add("PriceTick", typeof(String));
                dtColumnDetails.Columns.Add("nRefRate", typeof(String));
                dtColumnDetails.Columns.Add("nAllowedNetQty", typeof(String));
                dtColumnDetails.Columns.Add("nPreferredSegment", typeof(String));
                dtColumnDetails.Columns.Add("nPreferredToken", typeof(String));
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller receives whatever columns were added before
                // the failure.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetNetPositionTemplateTable", ex);
            }
            return dtColumnDetails;
        }

        /// <summary>
        /// Builds the stock view layout the same way as the net position layout. Required ids are
        /// appended when missing from the caller's '|'-separated list, and seven named columns for
        /// sell-off quantities, DP pool and the preferred MTM segment and token are added last. The
        /// required set mixes enum ids (MarketSegmentId, Product, TradeAccountNumber, Symbol,
        /// TransactionType, Position) with literal ids written as strings. Errors are logged and
        /// the partly built table is returned.
        /// </summary>
        private static DataTable GetStockViewTemplateTable(string strAssignedCol)
        {
            DataTable dtColumnDetails = new DataTable();
            try
            {
                System.Collections.Generic.List<string> lstAssignedColumnList = new System.Collections.Generic.List<string>();

                string[] columns = null;
                columns = strAssignedCol.Split("|".ToCharArray());

                for (int i = 0; i < columns.Length; i++)
                {
                    lstAssignedColumnList.Add(columns[i]);
                }

                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.MarketSegmentId).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.MarketSegmentId).ToString();
                }

                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.Product).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.Product).ToString();
                }

                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.TradeAccountNumber).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.TradeAccountNumber).ToString();
                }

                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.Symbol).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.Symbol).ToString();
                }

                // This literal id is appended after Symbol and before TransactionType, and that
                // place in the order fixes its column position.
                if (!FindColumn(lstAssignedColumnList, "5002"))
                {
                    strAssignedCol = strAssignedCol + "|5002";
                }

                if (!FindColumn(lstAssignedColumnList, ((int)Constants.VisibleStocksColumns.TransactionType).ToString()))
                {
                    strAssignedCol = strAssignedCol + "|" + ((int)Constants.VisibleStocksColumns.TransactionType).ToString();
                }

                // These 44 literal ids are checked and, when missing, appended in array order.
                // Numbers absent from the array are simply not forced into this view.
                string[] arrStockColumns = new string[]
                {
                    "5003", "5004", "5005", "5006", "5007", "5008", "5009", "5010", "5011", "5012", "5013", "5014",
                    "5015", "5016", "5017", "5018", "5019", "5020", "5021", "5022", "5023", "5024", "5025", "5026",
                    "5030", "5031", "5032", "5033", "5034", "5035", "5036", "5037", "5038", "5039",
                    "5041", "5042", "5043", "5044", "5045", "5046",
                    "5082", "5083", "5084", "5085"
                };

                foreach (string strColId in arrStockColumns)
                {
                    if (!FindColumn(lstAssignedColumnList, strColId))
                    {
                        strAssignedCol = strAssignedCol + "|" + strColId;
                    }
                }

                // Position and then "5001" are checked last, so when absent they become the final
                // id columns, after the array's ids.
                if (!FindColumn(lstAssignedColumnList, Convert.ToString((int)Constants.VisibleStocksColumns.Position)))
                {
                    strAssignedCol = strAssignedCol + "|" + (int)Constants.VisibleStocksColumns.Position;
                }

                if (!FindColumn(lstAssignedColumnList, "5001"))
                {
                    strAssignedCol = strAssignedCol + "|" + "5001";
                }

                columns = strAssignedCol.Split("|".ToCharArray());

                for (int i = 0; i < columns.Length; i++)
                {
                    dtColumnDetails.Columns.Add(columns[i]);
                }
                // Named columns always follow all id columns. An assigned id equal to one of these
                // names would trigger DuplicateNameException and the catch below.
                dtColumnDetails.Columns.Add("nSellOfToday", typeof(String));
                dtColumnDetails.Columns.Add("nSellOfReceivables", typeof(String));
                dtColumnDetails.Columns.Add("nSellOfDemat", typeof(String));
                dtColumnDetails.Columns.Add("nSellOfPOOL", typeof(String));
                dtColumnDetails.Columns.Add("DPPOOLFree", typeof(String));
                dtColumnDetails.Columns.Add("nPreferredMTMMarketSegmentId", typeof(String));
                dtColumnDetails.Columns.Add("nPreferredMTMToken", typeof(String));
            }
            catch (Exception ex)
            {
                // Logged only; the partly filled table is still returned.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetStockViewTemplateTable", ex);
            }
            return dtColumnDetails;
        }
        #endregion Net Position & Stocks

        #region Test to check Remoting

        /// <summary>
        /// Calls GetTradeBook with fixed literal arguments, including both connection strings and
        /// the account, and returns the resulting DataSet in ResponseObject. Unlike the request
        /// handlers, it reads no request, checks no session and has no catch, so any exception
        /// reaches the caller.
        /// </summary>
        public static WebGenericResponse GetTradeBookTest()
        {
            WebGenericResponse objRS = new WebGenericResponse();
            DataSet tradeBook = FT.TradingBL.Reports.GetTradeBook(@"Server=203.0.113.10;DataBase=OCPartNew;Uid=<user>;Pwd=<password>",
    "Server=203.0.113.10;DataBase=OCPartNew;Uid=<user>;Pwd=<password>",
     "DEMOACC", 0, 0, "", "", false, "9.1.0.5+", "0", "0", 0, "0", false, false, false);
            objRS.ResponseObject = tradeBook;
            return objRS;
        }
        #endregion Test to check Remoting

        #region Product Information

        /// <summary>
        /// Reads the product list, market segment id and token with the dictionary indexer, so a
        /// missing key throws KeyNotFoundException and a non-numeric value throws FormatException;
        /// both are logged and answered with NNSL152. With a template and a valid session, the
        /// scrip lookup's dictionary becomes ResponseDictionary. A missing template leaves the
        /// response as constructed, and a failed session sets ResponseCode from cErr.
        /// </summary>
        public static WebGenericResponse GetSecurityInfo(string strRequest, string strOCToken, bool EncOCToken,  Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objRS = new WebGenericResponse();

            try
            {
                Dictionary<string, string> d = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strProductList = d[((int)Constants.RequestParams.ProductList).ToString()];
                int nMktSegmentId = Convert.ToInt32(d[((int)Constants.RequestParams.MarketSegmentId).ToString()]);
                int nToken = Convert.ToInt32(d[((int)Constants.RequestParams.Token).ToString()]);

                FT.GenericBL.SITemplate objTemplate = GenericMethods.GetSITemplateObject(strProductList);

                if (objTemplate != null)
                {
                    int cErr;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out cErr))
                    {
                        objRS.ResponseDictionary = Scrip.GetSecurityInfo(strProductList, nMktSegmentId, nToken);
                    }
                    else
                    {
                        objRS.ResponseStatus = false;
                        objRS.ResponseCode = cErr;
                    }
                }
            }
            catch (Exception ex)
            {
                objRS.ResponseStatus = false;
                objRS.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL152");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetSecurityInfo", ex);
            }
            return objRS;
        }

        /// <summary>
        /// Collects a contract description from the request into a Scrip object. Once the session
        /// check passes, it returns Scrip.GetContractInfo's dictionary in ResponseDictionary.
        /// Errors from parsing or lookup are logged and answered with NNSL153.
        /// </summary>
        public static WebGenericResponse GetContractInfo(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objRS = new WebGenericResponse();

            try
            {
                Dictionary<string, string> d = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                // All nine request keys must be present because each is read with the indexer; the
                // first missing one throws KeyNotFoundException before the template lookup. Only
                // the market segment id and token are converted to numbers. Expiry, strike, option
                // type and decimal locator are passed on as raw strings.
                Scrip objContractData = new Scrip();
                string strProductList = d[((int)Constants.RequestParams.ProductList).ToString()];
                objContractData.MarketSegmentId = Convert.ToInt32(d[((int)Constants.RequestParams.MarketSegmentId).ToString()]);
                objContractData.TokenNo = Convert.ToInt32(d[((int)Constants.RequestParams.Token).ToString()]);
                objContractData.Symbol = d[((int)Constants.RequestParams.Symbol).ToString()];
                objContractData.ExpiryDate = d[((int)Constants.RequestParams.ExpiryDate).ToString()];
                objContractData.InstrumentName = d[((int)Constants.RequestParams.InstrumentName).ToString()];
                objContractData.StrikePrice = d[((int)Constants.RequestParams.StrikePrice).ToString()];
                objContractData.OptionType = d[((int)Constants.RequestParams.OptionType).ToString()];
                objContractData.DecimalLocator = d[((int)Constants.RequestParams.DecimalLocator).ToString()];

                FT.GenericBL.SITemplate objTemplate = GenericMethods.GetSITemplateObject(strProductList);

                if (objTemplate != null)
                {
                    int cErr;
                    if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out cErr))
                    {
                        objRS.ResponseDictionary = Scrip.GetContractInfo(strProductList, objContractData);
                    }
                    else
                    {
                        objRS.ResponseStatus = false;
                        objRS.ResponseCode = cErr;
                    }
                }
            }
            catch (Exception ex)
            {
                objRS.ResponseStatus = false;
                objRS.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL153");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetContractInfo", ex);
            }
            return objRS;
        }

        #region News

        /// <summary>
        /// Returns broker messages for a trade account and sub-account as a two-table DataSet.
        /// "dtBrokerMessages" holds the message rows and "dtAllColumns" the column catalogue from
        /// GetNetNetColumns. A missing template leaves the response as constructed, a failed
        /// session sets ResponseCode, and exceptions are logged and answered with NNSL154.
        /// </summary>
        public static WebGenericResponse GetBrokerMessages(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objRS = new WebGenericResponse();

            try
            {
                Dictionary<string, string> d = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                if (d.Count > 0)
                {
                    string strTradeAccountNumber = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.TradeAccountNumber).ToString());
                    string strSubtradeAcNo = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.SubtradeAcNo).ToString());
                    string strProductList = GenericMethods.FindDictionaryVal(d, ((int)Constants.RequestParams.ProductList).ToString());
                    FT.GenericBL.SITemplate objTemplate = GenericMethods.GetSITemplateObject(strProductList);

                    if (objTemplate != null)
                    {
                        DataTable dtData = null;

                        int cErr;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out cErr))
                        {
                            dtData = FT.TradingBL.Reports.GetBrokerMessages(objTemplate.OMConString, strTradeAccountNumber, strSubtradeAcNo);
                            // Named before copying so the copy placed in the DataSet carries this
                            // name.
                            dtData.TableName = "dtBrokerMessages";

                            // Copy gives a table that can be renamed and attached to this DataSet
                            // while the table returned by GetNetNetColumns stays as it was.
                            DataTable dtAllColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            dtAllColumns.TableName = "dtAllColumns";

                            DataTable dt = dtData.Copy();
                            dt.TableName = "dtData";

                            DataSet dsData = new DataSet();
                            // A copy is added rather than dtData itself, so the DataSet owns its
                            // own table. The order is messages first, column catalogue second.
                            dsData.Tables.Add(dtData.Copy());
                            dsData.Tables.Add(dtAllColumns);

                            objRS.ResponseObject = dsData;
                            objRS.ResponseStatus = true;
                        }
                        else
                        {
                            objRS.ResponseStatus = false;
                            objRS.ResponseCode = cErr;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objRS.ResponseStatus = false;
                objRS.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL154");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetBrokerMessages", ex);
            }
            return objRS;
        }

        /// <summary>
        /// Returns exchange messages for a market segment as a DataSet with "dtExchangeMessages"
        /// and "dtAllColumns". They are read through the template's OCProfileDBConString rather
        /// than the OM connection used by the other reports here. Both numeric request values go
        /// through Convert.ToInt32, so a non-numeric value ends in the catch. Unlike the sibling
        /// handlers, a missing template also yields ResponseStatus false with the NNSL155 message.
        /// </summary>
        public static WebGenericResponse GetExchangeMessages(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objRS = new WebGenericResponse();

            try
            {
                Dictionary<string, string> data = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (data.Count > 0)
                {
                    int nMarketSegmentId = Convert.ToInt32(GenericMethods.FindDictionaryVal(data, ((int)Constants.RequestParams.MarketSegmentId).ToString()));
                    int nLoginUserSegExch = Convert.ToInt32(GenericMethods.FindDictionaryVal(data, ((int)Constants.RequestParams.LoginUserSegExch).ToString()));
                    string strProductList = GenericMethods.FindDictionaryVal(data, ((int)Constants.RequestParams.ProductList).ToString());
                    FT.GenericBL.SITemplate objTemplate = GenericMethods.GetSITemplateObject(strProductList);

                    if (objTemplate != null)
                    {
                        DataTable dtData = null;

                        int cErr;
                        if (FT.TradingBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken, ReqProduct, strOCTransactionId, out cErr))
                        {
                            // The last argument is passed as a fixed 0.
                            dtData = FT.TradingBL.Reports.GetExchangeMessages(objTemplate.OCProfileDBConString, nMarketSegmentId, nLoginUserSegExch, 0);
                            dtData.TableName = "dtExchangeMessages";

                            DataTable dtAllColumns = FT.TradingBL.CommonMethods.GetNetNetColumns().Copy();
                            dtAllColumns.TableName = "dtAllColumns";

                            DataSet dsData = new DataSet();
                            dsData.Tables.Add(dtData.Copy());
                            dsData.Tables.Add(dtAllColumns);

                            objRS.ResponseObject = dsData;
                            objRS.ResponseStatus = true;
                        }
                        else
                        {
                            objRS.ResponseStatus = false;
                            objRS.ResponseCode = cErr;
                        }
                    }
                    else
                    {
                        objRS.ResponseStatus = false;
                        objRS.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL155");
                    }
                }
            }
            catch (Exception ex)
            {
                objRS.ResponseStatus = false;
                objRS.ResponseString = FT.GenericBL.MsgManager.GetMsgCodeValue("NNSL155");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetExchangeMessages", ex);
            }
            return objRS;
        }

        #endregion
        #endregion Product Information
    }
}
