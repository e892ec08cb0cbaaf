/*
 * Builds the product-balance and fund-move list data sent back to the client. Each request string
 * is split on '|' and the WCF session is checked before any product or periodicity list is read
 * through stored procedures. Every product row gets its balance from GetBalanceAmount, and every
 * periodicity row gets its balance from GetPeriodAmount. Both subtract a configured reserve, which
 * is the larger of a percentage part and an absolute part, and never go below zero. Several
 * methods repeat the same allowed-products filter, which hides product ids 7, 8, both or neither
 * depending on keys "2" and "3". ConvertAmountFormat and the inline code in GetProductBalanceTable
 * format amounts with the same separator rules.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml.Linq;
using FT.Constant;
using SLDataContracts;
using Newtonsoft.Json;
using FT.TradingBL;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WEBBL
{
    /// <summary>
    /// PG data fetch related methods
    /// </summary>    
    public partial class PGDataFetcher
    {
        /// <summary>
        /// Used to get balance table amounts for PG
        /// </summary>
        /// <param name="strRequest">Pipe(|) separated request Eg: nUserId|sGroupId|sManagerVersion|sTemplateName|bCash|bEquity|nCallFlag
        /// </param>        
        /// <param name="strOCToken">WCF generated Session encrypted</param>
        /// <param name="EncOCToken">is OC token encrypted from client</param>
        /// <param name="ReqProduct">which product request is from</param>
        /// <param name="strOCTransactionId">Async transaction unique id</param>
        /// <returns>Product balance rows pipe delimited</returns>
        public static NetNetSL.WebGenericResponse GetProductBalanceTable(string strRequest, string strOCToken,
            bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // The response starts with default values. Every exit path below sets ResponseStatus,
            // and only the success path fills ResponseObject.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();             
            
            try
            {
                
                // Fields are positional: user id, group id, manager version, template name, cash
                // flag, equity flag, call flag, e.g. "101|G1|5|TPL|true|false|1". With fewer than
                // seven fields, IndexOutOfRangeException is thrown and the catch turns it into
                // ResponseStatus false.
                string[] request = strRequest.Split(Convert.ToChar("|"));

                string sUserId = request[0];
                string sGroupId = request[1];
                string sManagerVersion = request[2];
                string strTemplateName = request[3];
                // Convert.ToBoolean accepts only "True" or "False" in any letter case. A value
                // such as "1" throws FormatException and fails the whole request.
                bool bCashSegment = Convert.ToBoolean(request[4]);
                bool bEqSegment = Convert.ToBoolean(request[5]);
                // Only the value 1 selects the configured-products procedure below; any other
                // value selects the withdraw configuration. Values outside the Int16 range throw.
                int intCallFlag = Convert.ToInt16(request[6]);

                DataSet dsBalOut = new DataSet(); // final ds after formatting the data
                DataSet dsBalPG = null;
                Dictionary<string, string> ProductsAllowed;

                // The setting is upper-cased, so "indian" or "Global" still match the comparisons
                // below. Any other value keeps the plain "0.00" format.
                string ThousandSeparator = FT.GenericBL.PGConfigManager.PG_SEPERATOR_AMOUNT.ToUpper();
                string AmountFormat = "0.00";

                System.Globalization.NumberFormatInfo info = new System.Globalization.NumberFormatInfo();

                // Groups of 3 and then repeating groups of 2 give Indian digit grouping, but info
                // is passed only when the setting is INDIAN. With "#0,0.00", 1234567.5 becomes
                // "12,34,567.50". GLOBAL uses the current culture's grouping, e.g. "1,234,567.50"
                // under en-US. Any other setting gives "1234567.50".
                info.NumberGroupSizes = new int[] { 3, 2 };

                if (ThousandSeparator == "INDIAN" || ThousandSeparator == "GLOBAL")
                {
                    AmountFormat = "#0,0.00";
                }

                // The keys of this dictionary drive the product-id exclusion filter built further
                // down. A null or empty dictionary leaves every configured product in the output.
                ProductsAllowed = DataFetcher.GetAllowedProducts(sUserId, sGroupId, bCashSegment, bEqSegment);

                Database PGDatabase;
                PGDatabase = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true);

                SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateName);
                int intCode;

                // The session is checked before any product or balance procedure runs. On failure
                // only ResponseStatus and the returned code are set.
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken,
                        ReqProduct, strOCTransactionId, out intCode))
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = intCode;
                    return response;
                }

                // for PG screen 
                if (intCallFlag == 1)
                {
                    if (bCashSegment)
                    {
                        // The cash-segment flag is passed to the procedure as 1 or 0.
                        dsBalPG = PGDatabase.ExecuteDataSet("stp_PGAllConfiguredProducts", 1); //bool value
                    }
                    else
                    {
                        dsBalPG = PGDatabase.ExecuteDataSet("stp_PGAllConfiguredProducts", 0); //bool value
                    }                   
                }
                else if (bCashSegment)
                {
                    // Any call flag other than 1 reads the withdraw configuration, again passing
                    // the cash flag as 1 or 0.
                    dsBalPG = PGDatabase.ExecuteDataSet("stp_GetFundWithdrawConfig", 1);
                }
                else
                {
                    dsBalPG = PGDatabase.ExecuteDataSet("stp_GetFundWithdrawConfig", 0);
                }

                // This stays null unless the allowed-products filter runs. The output step then
                // falls back to dt.
                DataTable dtFilteredProducts = null;
                // stores all products configured + amounts as the below table
                DataTable dt = new DataTable();
                // Column order matters, because the output loop reads columns 0 to 4 by index in
                // exactly this order.
                dt.Columns.Add("ProductName");
                dt.Columns.Add("nAmount");
                dt.Columns.Add("ProductId");
                dt.Columns.Add("ProductAmount");
                dt.Columns.Add("CutOffTime");


                // Only table 0 of the procedure result is read. It must have sProductName and
                // sProductId columns.
                if (dsBalPG != null)
                {

                    DataView dvMFIPO = dsBalPG.Tables[0].DefaultView;
                    // The view keeps rows whose product id is neither 7 nor 8. If any such row
                    // exists, the procedure below runs once before the balances are computed.
                    dvMFIPO.RowFilter = "sProductId not in (7, 8)";
                    DataTable dtMFIPO = dvMFIPO.ToTable();

                    if (dtMFIPO != null && dtMFIPO.Rows.Count > 0)
                    {
                        // get pg flags for mf/ipo while initial load
                        DatabaseFactory.CreateDatabase(objTemplate.OMConString, true).ExecuteDataSet("stp_RMSBasedFundsViewForAll", sUserId, sGroupId);
                    }

                    // Amount is overwritten on each iteration, so no value carries over from one
                    // product to the next.
                    double Amount = 0;
                    for (int i = 0; i < dsBalPG.Tables[0].Rows.Count; i++)
                    {
                        DataRow row = dt.NewRow();
                        row["ProductName"] = Convert.ToString(dsBalPG.Tables[0].Rows[i]["sProductName"]);
                        row["ProductId"] = Convert.ToString(dsBalPG.Tables[0].Rows[i]["sProductId"]);

                        // GetBalanceAmount returns "amount|periodicity", and only the amount part
                        // before '|' is kept. Each product runs its own database calls, so the
                        // cost grows with the number of configured products.
                        Amount = Convert.ToDouble(GetBalanceAmount(Convert.ToInt32(dsBalPG.Tables[0].Rows[i]["sProductId"]), sUserId, sGroupId,
                                    sManagerVersion, objTemplate).Split('|')[0]);

                        // Both amount columns get the same formatted text. The second INDIAN check
                        // decides whether the 3-then-2 grouping info is applied.
                        if (ThousandSeparator == "INDIAN")
                        {
                            row["nAmount"] = Amount.ToString(AmountFormat, info);
                            row["ProductAmount"] = Amount.ToString(AmountFormat, info);
                        }
                        else
                        {
                            row["nAmount"] = Amount.ToString(AmountFormat);
                            row["ProductAmount"] = Amount.ToString(AmountFormat);
                        }

                        // If the procedure result has no dtCutOffTime column, CutOffTime stays
                        // DBNull and appears as an empty last field in the output.
                        if (dsBalPG.Tables[0].Columns.Contains("dtCutOffTime"))
                        {
                            row["CutOffTime"] = Convert.ToString(dsBalPG.Tables[0].Rows[i]["dtCutOffTime"]);
                        }

                        dt.Rows.Add(row);
                    }
                }

                // The allowed product keys decide which of product ids 7 and 8 are hidden from the
                // list.
                if (ProductsAllowed != null && ProductsAllowed.Count > 0)
                {
                    System.Text.StringBuilder objBulder = new System.Text.StringBuilder();
                    System.Collections.IEnumerator ProdEnumrator = ProductsAllowed.Keys.GetEnumerator();
                    bool bMFIPO = false;
                    bool bEQ = false;

                    while (ProdEnumrator.MoveNext())
                    {
                        // Key "2" sets bEQ only while IS_ONLY_RTA_DIRECT_TRANSFER_MODE is false.
                        // In that mode key "2" sets neither flag, because it does not equal "3"
                        // either.
                        if (ProdEnumrator.Current.ToString() == "2" && !FT.GenericBL.MFConfigManager.IS_ONLY_RTA_DIRECT_TRANSFER_MODE)
                        {
                            bEQ = true;

                        }
                        else if (ProdEnumrator.Current.ToString() == "3")
                        {
                            bMFIPO = true;
                        }

                        // The loop stops early once both flags are set, because further keys
                        // cannot change the result.
                        if (bMFIPO && bEQ) { break; }
                    }

                    // Mapping: with neither flag set, ids 7 and 8 are excluded; without bEQ, id 8
                    // is excluded; without bMFIPO, id 7 is excluded. With both set, only -1 is
                    // excluded, so every row is kept.
                    if (!bEQ && !bMFIPO)
                    {
                        objBulder.Append("7,8,");
                    }
                    else if (!bEQ)
                    {
                        objBulder.Append("8,");
                    }
                    else if (!bMFIPO)
                    {
                        objBulder.Append("7,");
                    }
                    else
                    {
                        objBulder.Append("-1,");
                    }

                    // The trailing comma is dropped and the list is wrapped, e.g. "7," becomes
                    // "ProductId  not in (7)" and "7,8," becomes "ProductId  not in (7,8)".
                    objBulder.Remove(objBulder.Length - 1, 1);
                    objBulder.Append(")");
                    objBulder.Insert(0, "ProductId  not in (");

                    DataRow[] dr = dt.Select(objBulder.ToString());

                    System.Collections.IEnumerator enumerator = dr.GetEnumerator();

                    if (dtFilteredProducts == null)
                    {
                        dtFilteredProducts = new DataTable();
                    }
                    // Clone copies only the schema, so the filtered table keeps the same five
                    // columns. Matching rows are then copied in by value through ItemArray.
                    dtFilteredProducts = dt.Clone();
                    while (enumerator.MoveNext())
                    {
                        DataRow dtRow = (DataRow)enumerator.Current;
                        dtFilteredProducts.Rows.Add(dtRow.ItemArray);
                    }
                }

                if (dt != null)
                {
                    // The filtered table is used when the allowed-products filter ran, and dt
                    // otherwise. Copy gives an independent table, because a DataTable can belong
                    // to only one DataSet.
                    DataTable dtTemp = (dtFilteredProducts ?? dt).Copy();
                    dtTemp.TableName = "ProductBalanceTable";
                    dsBalOut.Tables.Add(dtTemp);

                    System.Text.StringBuilder objBulder = new System.Text.StringBuilder();
                    for (int i = 0; i < dsBalOut.Tables[0].Rows.Count; i++)
                    {

                        // Rows are joined with "$" and fields with "|". E.g. two rows give
                        // "A|10.00|1|10.00|15:30$B|0.00|2|0.00|", where the second row has no
                        // cut-off time. No rows gives an empty string.
                        if (objBulder.Length != 0)
                        {
                            objBulder.Append("$");
                        }
                        // Index 0 is the product name and index 1 is the formatted nAmount.
                        objBulder.Append(dsBalOut.Tables[0].Rows[i][0].ToString());
                        objBulder.Append("|");
                        objBulder.Append(dsBalOut.Tables[0].Rows[i][1].ToString());
                        objBulder.Append("|");
                        objBulder.Append(dsBalOut.Tables[0].Rows[i][2].ToString());     // productid					
                        objBulder.Append("|");
                        objBulder.Append(dsBalOut.Tables[0].Rows[i][3].ToString());   // balanmce             
                        objBulder.Append("|");
                        objBulder.Append(dsBalOut.Tables[0].Rows[i][4].ToString());   // cut off time   
                    }

                    // ToString(0, Length) returns the builder's whole content.
                    string sResult = objBulder.ToString(0, objBulder.Length);

                    response.ResponseStatus = true;
                    // The configured key follows a "^". The payload is therefore the rows before
                    // "^" and the key after it.
                    response.ResponseObject = sResult + "^" + FT.GenericBL.PGConfigManager.PG_DynamicBankSelectionKeyForFundWithdrawal;
                }
                else
                {
                    response.ResponseStatus = false;
                    ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** CreateProductBalanceTable ** no balance entries created");
                }

            }
            catch (Exception e)
            {
                // On any exception ResponseObject stays unset and ResponseCode keeps its default.
                // The cause is recorded only in the log.
                response.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetProductBalanceTable", e);
            }

            return response;
        }


        /// <summary>
        /// Fetches Product specific balance amounts
        /// </summary>
        /// <param name="intProductId">product id</param>
        /// <param name="sUserId">customer id</param>
        /// <param name="sGroupId">customer group id</param>
        /// <param name="sManagerVersion">Mngr version</param>
        /// <param name="objTemplate">Sitemplate</param>
        /// <returns>return balance amount with periodicity pipe delimited</returns>
        public static string GetBalanceAmount(int intProductId, string sUserId, string sGroupId, string sManagerVersion, SITemplate objTemplate)
        {
            // These values stay 0 when no funds row matches or a call fails. After the reserve
            // step such a result is returned as "0|0".
            double dblAmount = 0;
            long intPeriodicity = 0;
            string sPeriodicityId = string.Empty;

            try
            {
                // This reads the periodicity ids mapped to this product for the given manager
                // version.
                DataSet dsGetPeriodicities = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true)
                    .ExecuteDataSet("stp_GetMappedPeriodicity", intProductId, sManagerVersion);
                DataSet dsUnitFunds;

                if (dsGetPeriodicities != null)
                {
                    for (int i = 0; i < dsGetPeriodicities.Tables[0].Rows.Count; i++)
                    {
                        // E.g. mapped ids 1 and 3 build "1,3,".
                        sPeriodicityId = sPeriodicityId + dsGetPeriodicities.Tables[0].Rows[i]["nPGPeriodicityId"] + ",";
                    }
                }

                dsUnitFunds = null;
                // The trailing comma is removed, giving "1,3". With no mapped rows the value is
                // "0", so the filter below looks for periodicity 0.
                sPeriodicityId = (!string.IsNullOrEmpty(sPeriodicityId)) && sPeriodicityId.Length > 0 ? sPeriodicityId.Remove(sPeriodicityId.Length - 1) : "0";

                // Products other than 7 and 8 read the client funds view from the template's OM
                // connection. Ids 7 and 8 read a product-specific balance from the PG connection.
                if (intProductId != 7 && intProductId != 8)
                {
                    dsUnitFunds = DatabaseFactory.CreateDatabase(objTemplate.OMConString, true)
                        .ExecuteDataSet("stp_RMSBasedFundsViewForAll", sUserId, sGroupId);
                }
                else
                {
                    dsUnitFunds = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING, true)
                        .ExecuteDataSet("stp_PGGetAvailableProductBalanceForMFIPO", sUserId, sGroupId, intProductId);

                    // For ids 7 and 8, the mapped periodicities are replaced, so the filter
                    // matches rows whose nPeriodicity equals the product id itself.
                    sPeriodicityId = intProductId.ToString();
                }

                if (dsUnitFunds != null && dsUnitFunds.Tables[0].Rows.Count > 0)
                {
                    //For rowfilter
                    DataRow[] dr = dsUnitFunds.Tables[0].Select("nPeriodicity in (" + sPeriodicityId + ")");

                    if (dr.Length > 0)
                    {
                        // The first matched row seeds the minimum search below.
                        dblAmount = Convert.ToDouble(dr[0][1]);
                        intPeriodicity = Convert.ToInt64(dr[0][0]);
                    }

                    // pick the lowest amount among the mapped periodicities
                    for (int i = 0; i < dr.Length; i++)
                    {
                        // E.g. amounts 500, 200 and 300 give 200 with that row's periodicity.
                        // Because the comparison is strict, a tie keeps the earlier row.
                        if (dblAmount > Convert.ToDouble(dr[i][1]))
                        {
                            dblAmount = Convert.ToDouble(dr[i][1]);
                            intPeriodicity = Convert.ToInt64(dr[i][0]);
                        }
                    }
                }
                else
                {
                    // A null result or an empty table gives 0, and an info line is logged.
                    dblAmount = 0;
                    ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** GetBalanceAmount ** balance amount=" + dblAmount + "");
                }

                dsUnitFunds.Dispose();
            }
            catch (Exception e)
            {
                // Any failure, including procedure errors or non-numeric amounts, gives 0. The
                // reserve step below still runs.
                dblAmount = 0;
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetBalanceAmount", e);
            }

            // The reserve is deducted only for ids other than 7 and 8. It sits outside the
            // try/catch, so it also applies to a zero result, which then stays 0.
            if (intProductId != 7 && intProductId != 8)
            {
                // TradingReserveBlockBalance returns the result as "0.00"-formatted text, so the
                // amount is rounded here. E.g. 4500.456 with a 10% reserve and an absolute reserve
                // of 100 gives 4050.4104 and then 4050.41.
                dblAmount = Convert.ToDouble(TradingReserveBlockBalance(dblAmount).ResponseObject);
            }

            // E.g. "4050.41|3". Callers split on '|' and use index 0.
            return dblAmount + "|" + intPeriodicity;
        }

        /// <summary>
        /// Used to get available balance for a selected periodicity 
        /// </summary>
        /// <param name="strPeriod">periodicity value</param>
        /// <param name="sUserId">client id</param>
        /// <param name="sGroupId">client grp id</param>
        /// <param name="sManagerVersion">client mgr version</param>
        /// <param name="objTemplate">Template details of client</param>
        /// <returns>balance amount for selected periodicity</returns>
        public static double GetPeriodAmount(string strPeriod, string sUserId, string sGroupId,
            string sManagerVersion, SITemplate objTemplate)
        {
            // The result stays 0 when no row matches, no table comes back, or an exception occurs.
            double dblAmount = 0;

            try
            {
                DataSet dsUnitFunds = new DataSet();

                // The selected periodicity is passed as text, and the other two arguments after it
                // are fixed at 0.
                dsUnitFunds = DatabaseFactory.CreateDatabase(objTemplate.OMConString, true)
                    .ExecuteDataSet("stp_GenerateClientFundsView", sUserId, sGroupId, 0, strPeriod, 0);


                if (dsUnitFunds != null && dsUnitFunds.Tables.Count > 0)
                {
                    if (dsUnitFunds.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow row in dsUnitFunds.Tables[0].Rows)
                        {
                            // Only the first row whose trimmed sDescription equals this exact text
                            // is used. The comparison is case-sensitive, and with no match the
                            // amount stays 0.
                            if (Convert.ToString(row["sDescription"]).Trim() == "For Transfer to MF/IPO/Withdrawal")
                            {
                                dblAmount = Convert.ToDouble(row["nTrading"]);
                                // Unlike GetBalanceAmount, this path uses the unrounded reserve
                                // variant, so the result may have more than two decimals before
                                // formatting.
                                dblAmount = GetTradingReserveBalaceAmount(dblAmount);
                                break;
                            }
                        }
                    }
                    else
                        dblAmount = 0;
                }
                else
                {
                    dblAmount = 0;
                    ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** GetPeriodAmount ** balance amount=" + dblAmount + "");
                }

                dsUnitFunds.Dispose();
            }
            catch (Exception e)
            {
                dblAmount = 0;
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetPeriodAmount", e);
            }

            return dblAmount;
        }

        /// <summary>
        /// The larger of the percentage reserve and the absolute reserve is subtracted from the
        /// balance, and the result is floored at 0 without rounding. There is no try/catch, so bad
        /// settings throw to the caller. GetPeriodAmount catches such errors and returns 0.
        /// </summary>
        public static double GetTradingReserveBalaceAmount(double dblTradingBalanceAmt)
        {
            // An empty setting leaves that reserve component at 0.
            string strTradingReserveBlockfromPer = FT.GenericBL.ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE.ToString().Trim();
            string strTradingReserveBlockfromAbs = FT.GenericBL.ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE.ToString().Trim();
            int TradingReserveBlockAbs = 0;
            double TradingReserveBlockPer = 0;
            double TradingBalanceAmt = Convert.ToDouble(dblTradingBalanceAmt.ToString().Trim());

            if (strTradingReserveBlockfromPer.Length > 0)
            {
                // E.g. a setting of "10" and a balance of 5000 give 500.
                TradingReserveBlockPer = Convert.ToDouble(strTradingReserveBlockfromPer) * TradingBalanceAmt / 100;
            }
            if (strTradingReserveBlockfromAbs.Length > 0)
            {
                // The absolute part is parsed as Int32, so a decimal setting such as "100.5"
                // throws FormatException.
                TradingReserveBlockAbs = Convert.ToInt32(strTradingReserveBlockfromAbs);
            }

            // The larger reserve wins. With 10% and 100: a balance of 5000 gives 500 > 100,
            // leaving 4500; a balance of 200 gives 20 < 100, leaving 100. On a tie the absolute
            // value is used, which is the same amount.
            if (TradingReserveBlockPer > TradingReserveBlockAbs)
            {
                TradingBalanceAmt -= TradingReserveBlockPer;
            }
            else
            {
                TradingBalanceAmt -= TradingReserveBlockAbs;
            }

            // A balance below the reserve clamps to 0, e.g. 50 with an absolute reserve of 100.
            if (TradingBalanceAmt < 0)
            {
                TradingBalanceAmt = 0;
            }

            return TradingBalanceAmt;
        }

        /// <summary>
        /// This applies the same reserve rule as GetTradingReserveBalaceAmount but returns the
        /// result as "0.00" text in ResponseObject. Errors are logged instead of thrown, and
        /// ResponseStatus is never set here.
        /// </summary>
        public static GenericResponse TradingReserveBlockBalance(double TradingAvaliableFund)
        {
            GenericResponse Response = new GenericResponse();
            try
            {
                string strTradingReserveBlockfromPer = FT.GenericBL.ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_PERCENTAGE.ToString().Trim();
                string strTradingReserveBlockfromAbs = FT.GenericBL.ConfigManager.RESERVE_BLOCK_FROM_ALLOCATION_FUND_SETTINGS_ABSOLUTE.ToString().Trim();
                int TradingReserveBlockAbs = 0;
                double TradingReserveBlockPer = 0;
                double TradingBalance = TradingAvaliableFund;

                if (strTradingReserveBlockfromPer.Length > 0)
                {
                    TradingReserveBlockPer = Convert.ToDouble(strTradingReserveBlockfromPer) * TradingBalance / 100;
                }
                if (strTradingReserveBlockfromAbs.Length > 0)
                {
                    TradingReserveBlockAbs = Convert.ToInt32(strTradingReserveBlockfromAbs);
                }

                if (TradingReserveBlockPer > TradingReserveBlockAbs)
                {
                    TradingBalance -= TradingReserveBlockPer;
                }
                else
                {
                    TradingBalance -= TradingReserveBlockAbs;
                }

                if (TradingBalance < 0)
                {
                    TradingBalance = 0;
                }

                // The result is rounded to two decimals, e.g. 4050.4104 becomes "4050.41".
                Response.ResponseObject = TradingBalance.ToString("0.00");
            }
            catch (Exception e)
            {
                // ResponseObject is not assigned on this path.
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "TradingReserveBlockBalance", e);
            }

            return Response;

        }

        /// <summary>
        /// Builds the allocation "move from" product list: active products from
        /// stp_GetFromProductMaster, filtered by the allowed products on nFromProductId, with a
        /// "Select" row first and a Balance column added. It returns null when ProductsAllowed is
        /// empty or an exception occurs before filtering.
        /// </summary>
        private static DataTable getAllocateFundsProdWiseMoveFromList(Dictionary<string, string> ProductsAllowed, string sUserId, string sGroupId, string sManagerVersion, SITemplate objSITemplate)
        {
            DataTable dtFilteredProducts = null;

            try
            {
                DataTable dt = new DataTable();

                string status = "A";
                // Status "A" is passed, and only table 0 of the result is used.
                dt = DatabaseFactory.CreateDatabase(objSITemplate.PGConnString, true).ExecuteDataSet("stp_GetFromProductMaster", status).Tables[0];

                // A null dictionary throws here, and the catch then returns null.
                if (ProductsAllowed.Count > 0)
                {
                    System.Text.StringBuilder objBulder = new System.Text.StringBuilder();
                    System.Collections.IEnumerator ProdEnumrator = ProductsAllowed.Keys.GetEnumerator();
                    bool bMFIPO = false;
                    bool bEQ = false;

                    while (ProdEnumrator.MoveNext())
                    {
                        if (ProdEnumrator.Current.ToString() == "2" && !FT.GenericBL.MFConfigManager.IS_ONLY_RTA_DIRECT_TRANSFER_MODE)
                        {
                            bEQ = true;

                        }
                        else if (ProdEnumrator.Current.ToString() == "3")
                        {
                            bMFIPO = true;
                        }

                        if (bMFIPO && bEQ) { break; }
                    }

                    if (!bEQ && !bMFIPO)
                    {
                        objBulder.Append("7,8,");
                    }
                    else if (!bEQ)
                    {
                        objBulder.Append("8,");
                    }
                    else if (!bMFIPO)
                    {
                        objBulder.Append("7,");
                    }
                    else
                    {
                        objBulder.Append("-1,");
                    }

                    objBulder.Remove(objBulder.Length - 1, 1);
                    objBulder.Append(")");
                    // This uses the same id-exclusion rule as GetProductBalanceTable, applied to
                    // nFromProductId.
                    objBulder.Insert(0, "nFromProductId  not in (");

                    DataRow[] dr = dt.Select(objBulder.ToString());

                    System.Collections.IEnumerator enumerator = dr.GetEnumerator();

                    if (dtFilteredProducts == null)
                    {
                        dtFilteredProducts = new DataTable();
                    }
                    dtFilteredProducts = dt.Clone();
                    while (enumerator.MoveNext())
                    {
                        DataRow dtRow = (DataRow)enumerator.Current;
                        dtFilteredProducts.Rows.Add(dtRow.ItemArray);
                    }

                    if (dtFilteredProducts != null)
                    {
                        DataRow Row = dtFilteredProducts.NewRow();
                        // The placeholder fills only the first two columns, with "0" and "Select",
                        // so the table needs at least two columns.
                        Row.ItemArray = new string[] { "0", "Select" };
                        dtFilteredProducts.Rows.InsertAt(Row, 0);
                    }
                    else
                    {
                        ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** getAllocateFundsProdWiseMoveFromList ** no allocate funds move to items found");
                    }

                    if (dtFilteredProducts != null)
                    {
                        // Balance is added after the placeholder is inserted, so the loop gives
                        // row 0 the value "00.00" explicitly.
                        dtFilteredProducts.Columns.Add("Balance");
                        for (int i = 0; i < dtFilteredProducts.Rows.Count; i++)
                        {
                            if (i == 0)
                            {
                                dtFilteredProducts.Rows[0]["Balance"] = "00.00";
                            }
                            else
                            {
                                // Every other row gets its amount from GetBalanceAmount, formatted
                                // by ConvertAmountFormat. If one row throws, the table is still
                                // returned, with the balances of the remaining rows left empty.
                                dtFilteredProducts.Rows[i]["Balance"] =
                                    ConvertAmountFormat(Convert.ToDouble(GetBalanceAmount
                                    (Convert.ToInt32(dtFilteredProducts.Rows[i]["nFromProductId"]),
                                    sUserId, sGroupId, sManagerVersion, objSITemplate).Split('|')[0]));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "getAllocateFundsProdWiseMoveFromList", ex);
            }
            return dtFilteredProducts;
        }

        /// <summary>
        /// Returns one DataSet with three named tables: product-wise move-from, periodicity-wise
        /// move-from, and withdrawal-from.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetFundAllocationWithdrawalComboItems(string strRequest, string strOCToken,
            bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            try
            {

                DataSet dsResult = new DataSet();
                // Field order is user id, group id, cash flag, equity flag, template name, manager
                // version. This differs from GetProductBalanceTable, where the manager version
                // comes third.
                string[] request = strRequest.Split(Convert.ToChar("|"));
                string sUserId = request[0];
                string sGroupId = request[1];
                bool bCashSegment = Convert.ToBoolean(request[2]);
                bool bEqSegment = Convert.ToBoolean(request[3]);
                string strTemplateName = request[4];
                string sManagerVersion = request[5];

                Dictionary<string, string> ProductsAllowed = DataFetcher.GetAllowedProducts(sUserId, sGroupId, bCashSegment, bEqSegment);

                SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateName);

                int intCode;

                // The session is checked before any list is built. On failure only the status and
                // code are returned.
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken,
                        ReqProduct, strOCTransactionId, out intCode))
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = intCode;
                    return response;
                }


                // If the helper returns null, setting TableName throws and the request ends in the
                // catch with the error text.
                DataTable dtMoveFrom = getAllocateFundsProdWiseMoveFromList(ProductsAllowed, sUserId, sGroupId, sManagerVersion, objTemplate);
                dtMoveFrom.TableName = "AllocateFundProductWiseFromList";
                dsResult.Tables.Add(dtMoveFrom);

                // An empty selection excludes no periodicity other than the combined one.
                DataTable tableAllocatePeriodicityMoveFrom = GetPeriodicities("", sUserId, sGroupId, sManagerVersion, objTemplate);
                tableAllocatePeriodicityMoveFrom.TableName = "AllocateFundPeriodicityWiseFromList";
                dsResult.Tables.Add(tableAllocatePeriodicityMoveFrom);

                
                // A null result here also fails the whole request through the catch, even when the
                // first two tables were built.
                DataTable dtWithdraw = getWithdrawFundsFromList(ProductsAllowed, sUserId, sGroupId, sManagerVersion, objTemplate);
                dtWithdraw.TableName = "WithdrawalFromProductWiseList";
                dsResult.Tables.Add(dtWithdraw);

                // On success ResponseObject holds the DataSet itself, not a delimited string.
                response.ResponseString = "success";
                response.ResponseObject = dsResult;
                response.ResponseStatus = true;
            }
            catch (Exception e)
            {
                response.ResponseString = "Error occured while fetching list items";
                response.ResponseStatus = false;
                FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetFundAllocationWithdrawalComboItems", e);
            }

            return response;
        }

        /// <summary>
        /// Returns one "to" list, chosen by the move flag in the request, for the value picked in
        /// the "from" list.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetFundAllocationWithdrawalToComboItems(string strRequest, string strOCToken,
            bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            try
            {

                DataSet dsResult = new DataSet();
                // The eight fields are user id, group id, cash flag, equity flag, template name,
                // manager version, move flag, selected value.
                string[] request = strRequest.Split(Convert.ToChar("|"));
                string sUserId = request[0];
                string sGroupId = request[1];
                bool bCashSegment = Convert.ToBoolean(request[2]);
                bool bEqSegment = Convert.ToBoolean(request[3]);
                string strTemplateName = request[4];
                string sManagerVersion = request[5];
                bool bMoveDropDownSelect = Convert.ToBoolean(request[6]);
                string sDropDowSelected = request[7];

               Dictionary<string, string> ProductsAllowed = DataFetcher.GetAllowedProducts(sUserId, sGroupId, bCashSegment, bEqSegment);
               SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateName);
               int intCode;

                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, objTemplate, EncOCToken,
                        ReqProduct, strOCTransactionId, out intCode))
                {
                    response.ResponseStatus = false;
                    response.ResponseCode = intCode;
                    return response;
                }


                // When true, this lists target products for the selected source product id. When
                // false, it lists periodicities except the selected one.
                if (bMoveDropDownSelect)
                {
                    // The helper parses sDropDowSelected as Int32. If that fails, it logs the
                    // error and returns an empty table rather than null.
                    DataTable tableWithdrawMoveTo = getWithdrawFundsProdToList(ProductsAllowed, sUserId, sGroupId, sManagerVersion, objTemplate, sDropDowSelected);
                    tableWithdrawMoveTo.TableName = "AllocateFundProductWiseToList";
                    dsResult.Tables.Add(tableWithdrawMoveTo);
                    
                }
                else
                {                   
                    DataTable tableAllocateMoveTo = GetPeriodicities(sDropDowSelected, sUserId, sGroupId, sManagerVersion, objTemplate);
                    tableAllocateMoveTo.TableName = "AllocateFundPeriodicityWiseToList";
                    dsResult.Tables.Add(tableAllocateMoveTo);
                    
                }

                response.ResponseString = "success";
                response.ResponseObject = dsResult;
                response.ResponseStatus = true;
            }
            catch (Exception e)
            {
                response.ResponseString = "Error occured while fetching list items";
                response.ResponseStatus = false;
                FT.GenericBL.ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetFundAllocationWithdrawalToComboItems", e);
            }

            return response;
        }

        /// <summary>
        /// To get list items for Fund withdrawal To combo box - based on user and group id
        /// </summary>
        /// <param name="ProductsAllowed">Dictionary containing all the products that user allowed to view</param>
        /// <param name="sUserId">user id</param>
        /// <param name="sGroupId">group id</param>
        /// <param name="sManagerVersion">user's manager version </param>
        /// <param name="objSITemplate">si template object</param>
        /// <param name="sDropDowSelected">Dropdown product/allocate funds selected</param>
        /// <returns>Filtered dataset for given periodicities</returns>
        public static DataTable getWithdrawFundsProdToList(Dictionary<string, string> ProductsAllowed,
            string sUserId, string sGroupId, string sManagerVersion, SITemplate objSITemplate, string sDropDowSelected)
        {
            // This starts as an empty table, so callers get an empty table rather than null when
            // the procedure returns nothing, ProductsAllowed is empty, or an exception occurs
            // before filtering.
            DataTable dtFilteredProducts = new DataTable();
            try
            {

                DataTable dtMoveTo = new DataTable();
                // The selected source product id is trimmed and parsed before being passed with
                // status "A".
                DataSet dsFundWithdrawMoveTo = DatabaseFactory.CreateDatabase(objSITemplate.PGConnString, true).ExecuteDataSet("stp_GetMoveToProductMaster", Convert.ToInt32(sDropDowSelected.Trim()), "A");
                if (dsFundWithdrawMoveTo != null && dsFundWithdrawMoveTo.Tables.Count > 0)
                {
                    dtMoveTo = dsFundWithdrawMoveTo.Tables[0];
                    if (ProductsAllowed.Count > 0)
                    {
                        System.Text.StringBuilder objBulder = new System.Text.StringBuilder();
                        System.Collections.IEnumerator ProdEnumrator = ProductsAllowed.Keys.GetEnumerator();
                        bool bMFIPO = false;
                        bool bEQ = false;
                        while (ProdEnumrator.MoveNext())
                        {
                            if (ProdEnumrator.Current.ToString() == "2" && !FT.GenericBL.MFConfigManager.IS_ONLY_RTA_DIRECT_TRANSFER_MODE)
                            {
                                bEQ = true;

                            }
                            else if (ProdEnumrator.Current.ToString() == "3")
                            {
                                bMFIPO = true;
                            }

                            if (bMFIPO && bEQ) { break; }
                        }

                        if (!bEQ && !bMFIPO)
                        {
                            objBulder.Append("7,8,");
                        }
                        else if (!bEQ)
                        {
                            objBulder.Append("8,");
                        }
                        else if (!bMFIPO)
                        {
                            objBulder.Append("7,");
                        }
                        else
                        {
                            objBulder.Append("-1,");
                        }
                        objBulder.Remove(objBulder.Length - 1, 1);
                        objBulder.Append(")");
                        // The id-exclusion rule is applied to nToProductId here.
                        objBulder.Insert(0, "nToProductId  not in (");
                        DataRow[] dr = dtMoveTo.Select(objBulder.ToString());

                        System.Collections.IEnumerator enumerator = dr.GetEnumerator();

                        if (dtFilteredProducts == null)
                        {
                            dtFilteredProducts = new DataTable();
                        }
                        dtFilteredProducts = dtMoveTo.Clone();
                        while (enumerator.MoveNext())
                        {
                            DataRow dtRow = (DataRow)enumerator.Current;
                            dtFilteredProducts.Rows.Add(dtRow.ItemArray);
                        }

                        if (dtFilteredProducts != null)
                        {
                            DataRow Row = dtFilteredProducts.NewRow();
                            // The placeholder fills the first two columns with "0" and "Select".
                            Row.ItemArray = new string[] { "0", "Select" };
                            dtFilteredProducts.Rows.InsertAt(Row, 0);

                            // dtMoveTo is disposed only after its rows have been copied into the
                            // filtered table.
                            dtMoveTo.Dispose();
                        }
                        else
                        {
                            ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** getWithdrawFundsProdToList ** error in executing STP");
                        }

                        if (dtFilteredProducts != null)
                        {
                            // Balance is added after the placeholder, and row 0 is set to "00.00"
                            // in the loop.
                            dtFilteredProducts.Columns.Add("Balance");
                            for (int i = 0; i < dtFilteredProducts.Rows.Count; i++)
                            {
                                if (i == 0)
                                {
                                    dtFilteredProducts.Rows[0]["Balance"] = "00.00";
                                }
                                else
                                {
                                    // Each target product's balance comes from GetBalanceAmount
                                    // and is formatted by ConvertAmountFormat.
                                    dtFilteredProducts.Rows[i]["Balance"] =
                                        ConvertAmountFormat(Convert.ToDouble(GetBalanceAmount
                                        (Convert.ToInt32(dtFilteredProducts.Rows[i]["nToProductId"]),
                                        sUserId, sGroupId, sManagerVersion, objSITemplate).Split('|')[0]));
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "getWithdrawFundsProdToList", e);
            }

            return dtFilteredProducts;
        }

        /// <summary>
        /// To get list items for Fund withdrawal From combo box - based on user and group id
        /// </summary>
        /// <param name="ProductsAllowed">Dictionary containing all the products that user allowed to view</param>
        /// <param name="sUserId">user id</param>
        /// <param name="sGroupId">group id</param>
        /// <param name="sManagerVersion"> user's manager version </param>
        /// <param name="objSITemplate">si template object</param>
        /// <returns>Filtered dataset for given periodicities</returns>
        public static DataTable getWithdrawFundsFromList(Dictionary<string, string> ProductsAllowed, 
            string sUserId, string sGroupId, string sManagerVersion, SITemplate objSITemplate)
        {
            // The method returns null when the procedure gives no table, ProductsAllowed is empty,
            // or an exception occurs before filtering.
            DataTable dtFilteredProducts = null;
            try
            {
                DataTable dt = new DataTable();

                // Status "A" is passed, and only table 0 of the result is used.
                DataSet dsFundWithdrawFrom = DatabaseFactory.CreateDatabase(objSITemplate.PGConnString, true).ExecuteDataSet("stp_PGGetWithdrawProductMaster", "A");
                if (dsFundWithdrawFrom != null && dsFundWithdrawFrom.Tables.Count > 0)
                {
                    dt = dsFundWithdrawFrom.Tables[0];
                    if (ProductsAllowed.Count > 0)
                    {
                        System.Text.StringBuilder objBulder = new System.Text.StringBuilder();
                        System.Collections.IEnumerator ProdEnumrator = ProductsAllowed.Keys.GetEnumerator();
                        bool bMFIPO = false;
                        bool bEQ = false;
                        while (ProdEnumrator.MoveNext())
                        {
                            if (ProdEnumrator.Current.ToString() == "2" && !FT.GenericBL.MFConfigManager.IS_ONLY_RTA_DIRECT_TRANSFER_MODE)
                            {
                                bEQ = true;

                            }
                            else if (ProdEnumrator.Current.ToString() == "3")
                            {
                                bMFIPO = true;
                            }

                            if (bMFIPO && bEQ) { break; }
                        }

                        if (!bEQ && !bMFIPO)
                        {
                            objBulder.Append("7,8,");
                        }
                        else if (!bEQ)
                        {
                            objBulder.Append("8,");
                        }
                        else if (!bMFIPO)
                        {
                            objBulder.Append("7,");
                        }
                        else
                        {
                            objBulder.Append("-1,");
                        }

                        objBulder.Remove(objBulder.Length - 1, 1);
                        objBulder.Append(")");
                        // The id-exclusion rule is applied to nFromProductId here.
                        objBulder.Insert(0, "nFromProductId  not in (");

                        DataRow[] dr = dt.Select(objBulder.ToString());

                        System.Collections.IEnumerator enumerator = dr.GetEnumerator();

                        if (dtFilteredProducts == null)
                        {
                            dtFilteredProducts = new DataTable();
                        }
                        dtFilteredProducts = dt.Clone();
                        while (enumerator.MoveNext())
                        {
                            DataRow dtRow = (DataRow)enumerator.Current;
                            dtFilteredProducts.Rows.Add(dtRow.ItemArray);
                        }

                        if (dtFilteredProducts != null)
                        {
                            // Balance is added before the placeholder here, so the four-value
                            // ItemArray reaches it. The source table must have at least three
                            // columns, otherwise the assignment throws.
                            dtFilteredProducts.Columns.Add("Balance");
                            DataRow Row = dtFilteredProducts.NewRow();
                            // The null third value is stored as DBNull.
                            Row.ItemArray = new string[] { "0", "Select", null, "00.00" };
                            dtFilteredProducts.Rows.InsertAt(Row, 0);

                            for (int i = 0; i < dtFilteredProducts.Rows.Count; i++)
                            {
                                if (i == 0)
                                {
                                    dtFilteredProducts.Rows[0]["Balance"] = "00.00";
                                }
                                else
                                {
                                    // Each product's balance comes from GetBalanceAmount and is
                                    // formatted by ConvertAmountFormat.
                                    dtFilteredProducts.Rows[i]["Balance"] =
                                        ConvertAmountFormat(Convert.ToDouble(GetBalanceAmount
                                        (Convert.ToInt32(dtFilteredProducts.Rows[i]["nFromProductId"]),
                                        sUserId, sGroupId, sManagerVersion, objSITemplate).Split('|')[0]));
                                }
                            }

                            // dt is disposed only after its rows have been copied.
                            dt.Dispose();
                        }
                        else
                        {
                            ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** getWithdrawFundsFromList ** error in executing STP");
                        }
                    }
                }

            }
            catch (Exception e)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "getWithdrawFundsFromList", e);
            }
            return dtFilteredProducts;
        }

        /// <summary>
        /// Builds the periodicity list with balances. It skips the all-exchange combined
        /// periodicity and the selected one, and puts a "Select" row first.
        /// </summary>
        public static DataTable GetPeriodicities(string strSelectedPeriodicity, string sUserId, string sGroupId, string sManagerVersion, SITemplate objTemplate)
        {
            // When no periodicities are found, the returned table has no columns. Callers still
            // rename it and add it to their DataSet.
            DataTable dtPeriodicity = new DataTable();

            try
            {
                DataTable dt_Periodicites;
                // The combined periodicity id comes from the PG connection and is compared as
                // trimmed text.
                string StrPeriodicity = Convert.ToString(FT.TradingBL.CommonMethods.GetAllExchangeCombinedPeriodicity(objTemplate.PGConnString, sUserId, sGroupId));
                dt_Periodicites = FT.TradingBL.Reports.GetPeriodicites(objTemplate.OMConString, sUserId, sGroupId);
                if (dt_Periodicites != null && dt_Periodicites.Rows.Count > 0)
                {


                    dtPeriodicity.Columns.Add(new DataColumn("PeriodicityName", typeof(string)));
                    dtPeriodicity.Columns.Add(new DataColumn("nPeriodicity", typeof(string)));
                    dtPeriodicity.Columns.Add(new DataColumn("Balance", typeof(string)));
                    string STBName;
                    string nTB;
                    bool bIsvalid = true;
                    for (int i = 0; i < dt_Periodicites.Rows.Count; i++)// For all the periodicity 
                    {
                        STBName = Convert.ToString(dt_Periodicites.Rows[i]["PeriodicityName"]).Trim();
                        nTB = Convert.ToString(dt_Periodicites.Rows[i]["nPeriodicity"]).Trim();
                        // A row whose id equals the combined periodicity is never listed.
                        if (!nTB.Trim().Equals(StrPeriodicity))
                        {
                            bIsvalid = true;

                            // E.g. a selection of "2" drops the row "2". An empty selection drops
                            // no row unless that row's id is empty.
                            if (nTB.Trim().Equals(strSelectedPeriodicity.Trim()))
                            {
                                bIsvalid = false;
                            }
                            if (bIsvalid)
                            {
                                DataRow Row = dtPeriodicity.NewRow();
                                Row["PeriodicityName"] = STBName;
                                Row["nPeriodicity"] = nTB;
                                // Each listed periodicity runs its own GetPeriodAmount query, and
                                // the amount is formatted by ConvertAmountFormat.
                                Row["Balance"] = (ConvertAmountFormat(GetPeriodAmount(Convert.ToString(Row["nPeriodicity"]), sUserId, sGroupId, sManagerVersion, objTemplate)));
                                dtPeriodicity.Rows.Add(Row);
                            }
                        }
                    }
                    //Inserting the line into the DataTable Created
                    DataRow row1 = dtPeriodicity.NewRow();
                    // The placeholder values follow column order: name, id, balance.
                    row1.ItemArray = new string[] { "Select", "0", "00.00" };
                    dtPeriodicity.Rows.InsertAt(row1, 0);
                }
                else
                {
                    ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** GetPeriodicities ** no periodicites found");
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetPeriodicities", ex);
            }
            return dtPeriodicity;
        }

        /// <summary>
        /// Uses the same separator rules as GetProductBalanceTable. E.g. 1234567.5 gives
        /// "12,34,567.50" under INDIAN and "1234567.50" when the setting is neither INDIAN nor
        /// GLOBAL.
        /// </summary>
        public static string ConvertAmountFormat(double dAmount)
        {
            string AmountFormat;

            string ThousandSeparator = FT.GenericBL.PGConfigManager.PG_SEPERATOR_AMOUNT.ToUpper();
            string FormatAmount = "0.00";

            System.Globalization.NumberFormatInfo info = new System.Globalization.NumberFormatInfo();

            // Groups of 3 and then 2 apply only when info is passed, which happens only for
            // INDIAN.
            info.NumberGroupSizes = new int[] { 3, 2 };

            if (ThousandSeparator == "INDIAN" || ThousandSeparator == "GLOBAL")
            {
                FormatAmount = "#0,0.00";
            }
            if (ThousandSeparator == "INDIAN")
                AmountFormat = dAmount.ToString(FormatAmount, info);
            else
                AmountFormat = dAmount.ToString(FormatAmount);

            return AmountFormat;
          
        }
    }
}
