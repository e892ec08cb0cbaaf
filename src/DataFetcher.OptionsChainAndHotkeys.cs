/*
 * Static request handlers for derivative and options chains, options-chain preferences, hotkey
 * templates, option scrips and a funds summary. Each one decrypts a request of key=value pairs
 * separated by '|' and resolves an SITemplate from its template id; all but GetOptionsScrip then
 * check the session with NetNetSession.CheckAndUpdateWCFSession before touching a database. The
 * two chain handlers flatten result rows into text: fields are joined by '$', rows by '#', and the
 * user's column-template settings come first, all returned in ResponseString. The other handlers
 * return a DataSet in ResponseObject, or only a status. A failed session check returns
 * ResponseStatus false with the session error code in ResponseCode, and no state is shared between
 * the methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT.GenericBL;
using FT.Constant;
using FT.TradingBL;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Returns the derivative chain for one underlying as one text payload. Request fields are
        /// looked up by enum members whose names differ from what is read: the symbol comes from
        /// sScripId, the series from sScripName, and the two expiry values from iUserType and
        /// sCoBrCode. On success ResponseString holds the template header followed by the records.
        /// An unknown template id and any exception both set ResponseStatus false with the NNSL142
        /// message.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetDerivativeChain(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();

            try
            {
                // DecryptData yields the plain pair text, and FindValue looks each field up by the
                // GetHashCode value of an EXCHANGEREQUESTKEYS member.
                string request = DecryptData(strRequest);

                StringBuilder response = new StringBuilder();
                // Holds the value sent under sClientCode; it is passed to the Template constructor
                // below as the user whose column layout is loaded.
                string strPassword = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sClientCode.GetHashCode());
                string strITemplateId = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode());
                string strMarketSegmentId = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sMarketSegmentId.GetHashCode());
                string sIName = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sScripId.GetHashCode());
                string sSeries = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sScripName.GetHashCode());
                // Both expiry values are converted to Int16 for stp_GetDerivativeChain, so text
                // that is not numeric or lies outside -32768..32767 throws and ends in the catch
                // block with NNSL142.
                string strExpiryDate1 = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.iUserType.GetHashCode());
                string strExpiryDate2 = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sCoBrCode.GetHashCode());

                // The template supplies the connection strings used below; a null result means the
                // id did not resolve and the else branch answers with NNSL142.
                SITemplate template = GenericMethods.GetSITemplateObject(strITemplateId);
                if (template != null)
                {
                    int intErrorCode;
                    // The session must validate before any database work; on failure only
                    // ResponseStatus and ResponseCode are set, and ResponseString is left unset.
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, template, EncOCToken, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        // Chain data comes from the template's OMConString database, whereas the
                        // preference and hotkey methods use
                        // GenericConfigManager.WEBADMIN_CONN_STRING.
                        Database oConn = DatabaseFactory.CreateDatabase(template.OMConString);
                        // Finds the underlying equity segment for the requested derivative
                        // segment. Both ids pass through GetMappedMarketSegmentId before reaching
                        // the procedure, but the unmapped equity id is what gets echoed at the end
                        // of the response under sForSegmentId.
                        int intEquityMarketSegmentId = FT.TradingBL.CommonMethods.FindUnderlyingSegmentID(Convert.ToInt32(strMarketSegmentId));
                        DataSet dsDeritiveChain = oConn.ExecuteDataSet("stp_GetDerivativeChain", FT.TradingBL.CommonMethods.GetMappedMarketSegmentId(Convert.ToInt32(strMarketSegmentId)), FT.TradingBL.CommonMethods.GetMappedMarketSegmentId(intEquityMarketSegmentId), sIName, sSeries, Convert.ToInt16(strExpiryDate1), Convert.ToInt16(strExpiryDate2));
                        // Loads the user's column template of type 8 from the profile database;
                        // GetOptionsChainScrips uses the same constructor with type 6.
                        Template templateUC = new Template(template.OCProfileDBConString, strPassword, 8, true, false);
                        // With a null DataSet or one with no tables nothing is appended, so
                        // ResponseString ends up as an empty string rather than an error message.
                        if (dsDeritiveChain != null && dsDeritiveChain.Tables.Count > 0)
                        {
                            int intRowCount = dsDeritiveChain.Tables[0].Rows.Count;

                            // The payload is a run of key=value pairs separated by '|', with the
                            // template header first, then sNotAssignedKeys, sRecords and
                            // sForSegmentId, so no value written here may itself contain '|'.
                            response.Append(Constants.SORTKEYS.sTemplateName + "=" + templateUC.TemplateName + "|");

                            // AssignedColumns is '|'-separated, and '|' already separates the
                            // pairs of this response, so each separator becomes '$'; for example
                            // '2|3|5' is sent as '2$3$5'.
                            string strKeyPairs = templateUC.AssignedColumns.Replace("|", "$");
                            response.Append(Constants.TEMPLATEKEYS.sAssignedKeys + "=" + strKeyPairs + "|");
                            response.Append(Constants.TEMPLATEKEYS.iDefault + "=" + templateUC.IsDefault + "|");
                            response.Append(Constants.TEMPLATEKEYS.sSortOn + "=" + templateUC.SortColumnId + "|");
                            // The value sent under the sFontSize key is the template's
                            // ColumnFreezeId.
                            response.Append(Constants.TEMPLATEKEYS.sFontSize + "=" + templateUC.ColumnFreezeId + "|");

                            // Fixed list of column keys sent as not assigned, in '$' form; it does
                            // not depend on the user or the template loaded above.
                            string strNotAssignedKeys = "1001|2|3|5|6|8|9|73|74|75|77|78|76|79|88|99|80|81|82|393|716|465|466|467|468|469".Replace("|", "$");

                            response.Append(Constants.TEMPLATEKEYS.sNotAssignedKeys + "=" + strNotAssignedKeys + "|");

                            // Stays empty when the procedure returns zero rows, so the response
                            // still carries an sRecords key, just with an empty value.
                            string orderbookdetails = string.Empty;
                            if (intRowCount > 0)
                            {
                                List<string> nodes;
                                // Each row becomes one record of 20 fields in fixed order joined
                                // by '$'; fields carry no names, only positions, so adding,
                                // removing or reordering a column shifts every later field. A
                                // DBNull column becomes an empty field, because Field<object>
                                // returns null and Convert.ToString(null) returns an empty string,
                                // which keeps positions intact. Values are trimmed but not
                                // escaped, so they must not contain '$', '#' or '|'. A column
                                // missing from the result set throws and ends in the catch.
                                nodes = dsDeritiveChain.Tables[0].AsEnumerable()
                                                 .Select<System.Data.DataRow, String>(row =>
                                Convert.ToString(row.Field<object>("nToken")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("nMarketSegmentId")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("sSymbol")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("sSeries")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("sInstrumentName")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("ExpiryDate")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nStrikePrice")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("sOptionType")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nRegularLot")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nPriceTick")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nPriceBdAttribute")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("sISINCode")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nSPOS")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("sGlobalNormalFlag")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nAssetToken")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nPriceNum")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nPriceDen")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nAVMBuyMargin")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nAVMSellMargin")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nPrevClose")).Trim()
                                                  ).ToList();

                                // Records are joined with '#'; two rows, for example, give
                                // 'f1$...$f20#f1$...$f20'.
                                orderbookdetails = String.Join("#", nodes.ToArray().Select(p => p.ToString()).ToArray());
                            }

                            response.Append(Constants.StandardExchangeKeys.sRecords + "=" + orderbookdetails + "|");
                            // This last pair has no trailing '|'.
                            response.Append(Constants.StandardExchangeKeys.sForSegmentId + "=" + intEquityMarketSegmentId.ToString());
                        }
                        // This path assigns only ResponseString and leaves ResponseStatus as
                        // WebGenericResponse initialises it.
                        respText.ResponseString = response.ToString();
                    }
                    else
                    {
                        respText.ResponseStatus = false;
                        respText.ResponseCode = intErrorCode;
                    }
                }
                else
                {
                    // An unresolved template id gets the same NNSL142 message as an exception, so
                    // the caller cannot tell the two apart from the text.
                    respText.ResponseStatus = false;
                    respText.ResponseString = MsgManager.GetMsgCodeValue("NNSL142");
                }
            }
            catch (Exception ex)
            {
                respText.ResponseStatus = false;
                respText.ResponseString = MsgManager.GetMsgCodeValue("NNSL142");
                // Entries from this method are logged under the name GetProfileScrips, as are
                // those from GetOptionsChainScrips.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetProfileScrips", ex);

            }
            return respText;
        }


        #region "Options Chin methods"

        /// <summary>
        /// Stores a client's options-chain settings, keyed by client code, in the WEBADMIN
        /// database. The values read from the sGreeks keys are the price, volatility, historical
        /// days, interest rate, dividend yield, valuation model id, the calculate-accordingly flag
        /// and the transpose flag. Nothing is read back: success is ResponseStatus true with no
        /// payload.
        /// </summary>
        public static NetNetSL.WebGenericResponse SaveUserOptionsChainPreferences(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();
            try
            {

                string request = DecryptData(strRequest);
                // Parses 'k1=v1|k2=v2' into a dictionary. A segment without '=', including the
                // empty one left by a trailing '|', makes y[1] throw, and a repeated key throws in
                // ToDictionary. Text after a second '=' in a segment is dropped. The two
                // exceptions land in the catch with their text returned.
                Dictionary<string, string> reqDic = request.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string clientcode = GenericMethods.FindDictionaryVal(reqDic, Constants.EXCHANGEREQUESTKEYS.sClientCode.GetHashCode().ToString());
                // Numeric fields go through Convert, which parses with the current culture; text
                // that does not parse throws FormatException.
                double AsPrice = Convert.ToDouble(GenericMethods.FindDictionaryVal(reqDic, Constants.WATCHKEYS.sGreeksAsPrice.GetHashCode().ToString()));
                double Volatility = Convert.ToDouble(GenericMethods.FindDictionaryVal(reqDic, Constants.WATCHKEYS.sGreeksVolatility.GetHashCode().ToString()));
                int HistDays = Convert.ToInt32(GenericMethods.FindDictionaryVal(reqDic, Constants.WATCHKEYS.sGreeksHistoricalDays.GetHashCode().ToString()));
                double Rate = Convert.ToDouble(GenericMethods.FindDictionaryVal(reqDic, Constants.WATCHKEYS.sGreeksInterestRate.GetHashCode().ToString()));
                double Dyield = Convert.ToDouble(GenericMethods.FindDictionaryVal(reqDic, Constants.WATCHKEYS.sGreeksDividendYield.GetHashCode().ToString()));
                int ValudationType = Convert.ToInt32(GenericMethods.FindDictionaryVal(reqDic, Constants.WATCHKEYS.sGreeksValuationModelId.GetHashCode().ToString()));
                int GrkCalcForBid = Convert.ToInt32(GenericMethods.FindDictionaryVal(reqDic, Constants.WATCHKEYS.iGreeksCalAccordingly.GetHashCode().ToString()));
                // Convert.ToBoolean accepts only 'True' or 'False' in any letter case, so a value
                // such as '1' throws.
                bool IsTranspose = Convert.ToBoolean(GenericMethods.FindDictionaryVal(reqDic, Constants.WATCHKEYS.iGreeksTransposeColTable.GetHashCode().ToString()));

                SITemplate template = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(reqDic, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode().ToString()));

                // When the template id does not resolve, no branch runs and the response goes back
                // exactly as constructed, without the NNSL142 message the chain methods use.
                if (template != null)
                {
                    int intErrorCode;

                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, template, EncOCToken, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                        // The procedure receives the transpose flag as the integer 1 or 0 rather
                        // than as a bool.
                        database.ExecuteNonQuery("stp_NetNetSLSaveUserODChainPreferences", clientcode, AsPrice, Volatility, HistDays, Rate, Dyield, ValudationType, GrkCalcForBid, IsTranspose == true ? 1 : 0);
                        respText.ResponseStatus = true;
                    }
                    else
                    {
                        respText.ResponseStatus = false;
                        respText.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                respText.ResponseStatus = false;
                // The full exception text, stack trace included, is placed in ResponseString.
                respText.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveUserOptionsChainPreferencess", ex);
            }

            return respText;
        }

        /// <summary>
        /// Reads a client's saved options-chain preferences and returns the procedure's DataSet
        /// unchanged in ResponseObject.
        /// </summary>
        public static NetNetSL.WebGenericResponse RestoreUserOptionsChainPreferences(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();
            // This parse runs before the try block, so a malformed request, such as a segment
            // without '=' or a repeated key, throws out of this method to the caller instead of
            // producing a failed response.
            Dictionary<string, string> reqDic = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

            try
            {
                string clientcode = GenericMethods.FindDictionaryVal(reqDic, Constants.EXCHANGEREQUESTKEYS.sClientCode.GetHashCode().ToString());

                SITemplate template = GenericMethods.GetSITemplateObject(GenericMethods.FindDictionaryVal(reqDic, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode().ToString()));

                if (template != null)
                {
                    int intErrorCode;

                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, template, EncOCToken, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                        DataSet ds = database.ExecuteDataSet("stp_NetNetSLRestoreUserODChainPreferences", clientcode);
                        respText.ResponseObject = ds;
                        respText.ResponseStatus = true;
                    }
                    else
                    {
                        respText.ResponseStatus = false;
                        respText.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception ex)
            {
                respText.ResponseStatus = false;
                respText.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "RestoreUserOptionsChainPreferences", ex);
            }

            return respText;
        }


        /// <summary>
        /// Builds the options chain for one underlying and expiry as text, in GetDerivativeChain's
        /// layout but with 15 fields per record. It sends an sDefaultColumnPreference pair instead
        /// of the not-assigned list, plus a final sFromOrderbook pair carrying a futures token. The
        /// session token here comes from the request's sToken field, not from a parameter.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetOptionsChainScrips(string strRequest, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();
            try
            {
                string request = DecryptData(strRequest);

                StringBuilder response = new StringBuilder();
                string strClientCode = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sClientCode.GetHashCode().ToString());
                string strITemplateId = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode().ToString());
                string strOCToken = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sToken.GetHashCode().ToString());
                string strMarketSegmentId = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sMarketSegmentId.GetHashCode().ToString());

                // Runs before the session check; a segment id that is not numeric throws here, and
                // the caller gets NNSL142.
                int intEquityMarketSegmentId = FT.TradingBL.CommonMethods.FindUnderlyingSegmentID(Convert.ToInt32(strMarketSegmentId));

                string strUnderlyingScripId = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.iOpChToken.GetHashCode().ToString());
                // The number of strikes and the low strike are parsed as doubles and passed
                // straight to stp_GetOptionsChain; the low strike is read from the literal key
                // "602".
                double dblNoOfStrikes = Convert.ToDouble(CommonMethods.FindValue(request, Constants.TEMPLATEKEYS.iNoOfCol.GetHashCode().ToString()));
                double dblLowStrike = Convert.ToDouble(CommonMethods.FindValue(request, "602"));

                // The expiry is read from the sScripId key and the option type from the iExchange
                // key.
                string strExpiry = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sScripId.GetHashCode().ToString().ToUpper());
                string sOptionType = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.iExchange.GetHashCode().ToString());


                SITemplate template = GenericMethods.GetSITemplateObject(strITemplateId);
                if (template != null)
                {
                    int intErrorCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, template, EncOCToken, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        Database database = DatabaseFactory.CreateDatabase(template.OMConString);

                        // The segment id reaches the procedure as the raw request string, whereas
                        // GetDerivativeChain maps it first. Chain rows are then read from table 0
                        // and the futures token from table 1.
                        DataSet dsOptionsChain = database.ExecuteDataSet("stp_GetOptionsChain", strMarketSegmentId, strExpiry, sOptionType,
                            strUnderlyingScripId, dblNoOfStrikes, dblLowStrike);

                        // Used only for its sDefaultColumnPreference value; its table 0 must have
                        // at least one row, or Rows[0] throws and the caller gets NNSL142.
                        DataSet dsTemplatesUsered = Template.GetTemplateDetailsForSL(strClientCode, "", 6);
                        // Loads the client's column template of type 6, whose settings form the
                        // header pairs below.
                        Template templateWatch = new Template(template.OCProfileDBConString, strClientCode, 6, true, false);


                        if (dsOptionsChain != null && dsOptionsChain.Tables.Count > 0)
                        {
                            int intRowCount = dsOptionsChain.Tables[0].Rows.Count;

                            response.Append(Constants.SORTKEYS.sTemplateName + "=" + templateWatch.TemplateName + "|");

                            string strKeyPairs = templateWatch.AssignedColumns.Replace("|", "$");
                            response.Append(Constants.TEMPLATEKEYS.sAssignedKeys + "=" + strKeyPairs + "|");
                            response.Append(Constants.TEMPLATEKEYS.iDefault + "=" + templateWatch.IsDefault + "|");
                            response.Append(Constants.TEMPLATEKEYS.sSortOn + "=" + templateWatch.SortColumnId + "|");
                            response.Append(Constants.TEMPLATEKEYS.sFontSize + "=" + templateWatch.ColumnFreezeId + "|");

                            // Fallback column preference used when the stored value is null or
                            // DBNull; it is already '$'-separated.
                            string DefaultPref = "2$3$5$6$8$9$88$601$602$603$604$605$606$607$608$609".Replace("|", "$");

                            // A stored non-null value replaces the fallback as it is, with no '|'
                            // to '$' conversion, so it must not contain '|' or it would split the
                            // response pairs.
                            object defaultColumnPreference = dsTemplatesUsered.Tables[0].Rows[0]["sDefaultColumnPreference"];
                            if (defaultColumnPreference != null && defaultColumnPreference != DBNull.Value)
                                DefaultPref = Convert.ToString(defaultColumnPreference);

                            response.Append(Constants.Exchangeoptionschainwatchkeys.sDefaultColumnPreference + "=" + DefaultPref + "|");

                            string orderbookdetails = string.Empty;
                            if (intRowCount > 0)
                            {
                                List<string> nodes;
                                // Same positional '$' encoding as GetDerivativeChain, stopping
                                // after nAssetToken, which gives 15 fields per record.
                                nodes = dsOptionsChain.Tables[0].AsEnumerable()
                                                 .Select<System.Data.DataRow, String>(row =>
                                Convert.ToString(row.Field<object>("nToken")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("nMarketSegmentId")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("sSymbol")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("sSeries")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("sInstrumentName")).Trim() + "$"
                                                  + Convert.ToString(row.Field<object>("ExpiryDate")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nStrikePrice")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("sOptionType")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nRegularLot")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nPriceTick")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nPriceBdAttribute")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("sISINCode")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nSPOS")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("sGlobalNormalFlag")).Trim() + "$"
                                                   + Convert.ToString(row.Field<object>("nAssetToken")).Trim()
                                                  ).ToList();

                                orderbookdetails = String.Join("#", nodes.ToArray().Select(p => p.ToString()).ToArray());
                            }


                            response.Append(Constants.StandardExchangeKeys.sRecords + "=" + orderbookdetails + "|");
                            // Unlike in GetDerivativeChain, this pair ends with '|' because one
                            // more pair follows.
                            response.Append(Constants.StandardExchangeKeys.sForSegmentId + "=" + intEquityMarketSegmentId.ToString() + "|");
                            string strFuturesToken = "";
                            // Only FutureToken from the first row of table 1 is used, and with no
                            // rows the sFromOrderbook value is empty. Tables[1] throws if the
                            // procedure returns only one table.
                            if (dsOptionsChain.Tables[1].Rows.Count > 0)
                            {
                                strFuturesToken = Convert.ToString(dsOptionsChain.Tables[1].Rows[0]["FutureToken"]);
                            }
                            response.Append(Constants.StandardExchangeKeys.sFromOrderbook + "=" + strFuturesToken);
                        }
                        respText.ResponseString = response.ToString();
                    }
                    else
                    {


                        respText.ResponseStatus = false;
                        respText.ResponseCode = intErrorCode;
                    }
                }
                else
                {
                    respText.ResponseStatus = false;
                    respText.ResponseString = MsgManager.GetMsgCodeValue("NNSL142");
                }

            }
            catch (Exception ex)
            {
                respText.ResponseStatus = false;
                respText.ResponseString = MsgManager.GetMsgCodeValue("NNSL142");
                // Logged under the GetProfileScrips name, as in GetDerivativeChain.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetProfileScrips", ex);

            }
            return respText;
        }
        #endregion
        #region "Hotkey"

        /// <summary>
        /// Runs stp_HotkeyTemplate with a one-character mode, the user id, a template name and menu
        /// keys, and returns its DataSet in ResponseObject. The session token is read from the
        /// request's sToken field and is validated with the encryption flag fixed to false.
        /// </summary>
        public static NetNetSL.WebGenericResponse HotkeyTemplate(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();
            try
            {
                Dictionary<string, string> dic = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string userid = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sClientCode.GetHashCode().ToString());
                string OCToken = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sToken.GetHashCode().ToString());
                string strITemplateId = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode().ToString());
                // These three fields use literal text keys rather than enum values.
                string strMode = GenericMethods.FindDictionaryVal(dic, "mode");
                string strTempName = GenericMethods.FindDictionaryVal(dic, "TemplateName");
                string strMenuKeys = GenericMethods.FindDictionaryVal(dic, "MenuKeys");

                SITemplate template = GenericMethods.GetSITemplateObject(strITemplateId);
                if (template != null)
                {
                    int errCode;

                    if (NetNetSession.CheckAndUpdateWCFSession(OCToken, template, false, ReqProduct, strOCTransactionId, out errCode))
                    {
                        Database oConn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                        // GenericResponse only carries the DataSet across to ResponseObject;
                        // nothing else of it is used.
                        GenericResponse response = new GenericResponse();

                        // Convert.ToChar needs a string of exactly one character. An empty or
                        // longer mode throws FormatException and a null one ArgumentNullException;
                        // either ends in the catch with the exception text returned.
                        response.ResponseDataset = oConn.ExecuteDataSet("stp_HotkeyTemplate", Convert.ToChar(strMode), userid, strTempName, strMenuKeys);
                        respText.ResponseStatus = true;
                        respText.ResponseObject = response.ResponseDataset;
                    }
                    else
                    {
                        respText.ResponseStatus = false;
                        respText.ResponseCode = errCode;
                    }

                }
            }
            catch (Exception ex)
            {
                respText.ResponseStatus = false;
                respText.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "HotkeyTemplate", ex);
            }

            return respText;
        }

        /// <summary>
        /// Read-only counterpart of the hotkey methods: returns stp_GetHotkeyTemplate's DataSet for
        /// the user id. The session token and its encryption flag come from the parameters.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetHotkeyTemplate(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();
            try
            {
                Dictionary<string, string> dic = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string userid = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sClientCode.GetHashCode().ToString());
                string strITemplateId = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode().ToString());

                SITemplate template = GenericMethods.GetSITemplateObject(strITemplateId);
                if (template != null)
                {
                    int errCode;

                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, template, EncOCToken, ReqProduct, strOCTransactionId, out errCode))
                    {
                        Database oConn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                        GenericResponse response = new GenericResponse();

                        response.ResponseDataset = oConn.ExecuteDataSet("stp_GetHotkeyTemplate", userid);
                        respText.ResponseStatus = true;
                        respText.ResponseObject = response.ResponseDataset;
                    }
                    else
                    {
                        respText.ResponseStatus = false;
                        respText.ResponseCode = errCode;
                    }

                }
            }
            catch (Exception ex)
            {
                respText.ResponseStatus = false;
                respText.ResponseString = ex.ToString();
                // All three hotkey methods log under the label HotkeyTemplate.
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "HotkeyTemplate", ex);
            }

            return respText;
        }

        /// <summary>
        /// Reads the same mode, template name and menu keys as HotkeyTemplate, but calls
        /// stp_AddUpdateGetHotkeyTemplate. Like GetHotkeyTemplate, it takes the session token and
        /// its encryption flag from the parameters. The one-character rule for mode applies here as
        /// well.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetSetHotkeyTemplate(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();
            try
            {
                Dictionary<string, string> dic = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string userid = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sClientCode.GetHashCode().ToString());
                string strITemplateId = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode().ToString());
                string strMode = GenericMethods.FindDictionaryVal(dic, "mode");
                string strTempName = GenericMethods.FindDictionaryVal(dic, "TemplateName");
                string strMenuKeys = GenericMethods.FindDictionaryVal(dic, "MenuKeys");

                SITemplate template = GenericMethods.GetSITemplateObject(strITemplateId);
                if (template != null)
                {
                    int errCode;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, template, EncOCToken, ReqProduct, strOCTransactionId, out errCode))
                    {
                        Database oConn = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING);
                        GenericResponse response = new GenericResponse();
                        response.ResponseDataset = oConn.ExecuteDataSet("stp_AddUpdateGetHotkeyTemplate", Convert.ToChar(strMode), userid, strTempName, strMenuKeys);
                        respText.ResponseStatus = true;
                        respText.ResponseObject = response.ResponseDataset;
                    }
                    else
                    {
                        respText.ResponseStatus = false;
                        respText.ResponseCode = errCode;
                    }

                }
            }
            catch (Exception ex)
            {
                respText.ResponseStatus = false;
                respText.ResponseString = ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "HotkeyTemplate", ex);
            }

            return respText;
        }
        #endregion

        /// <summary>
        /// Runs stp_GetOptionsScrip with the symbol, segment id and series, and returns its
        /// DataSet. It makes no session check and sets neither ResponseStatus nor ResponseCode.
        /// Exceptions are discarded by the empty catch, so a failure and an unknown template both
        /// return the response as constructed, with no object.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetOptionsScrip(string strRequest)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();
            try
            {
                string request = DecryptData(strRequest);
                string strITemplateId = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode().ToString());
                string symbol = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sScripId.GetHashCode().ToString());
                string sSegmentId = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.sMarketSegmentId.GetHashCode().ToString());
                // The series is read from the iOpChToken key.
                string sSeries = CommonMethods.FindValue(request, Constants.EXCHANGEREQUESTKEYS.iOpChToken.GetHashCode().ToString());

                SITemplate template = GenericMethods.GetSITemplateObject(strITemplateId);

                if (template != null)
                {
                    Database database = DatabaseFactory.CreateDatabase(template.OMConString);
                    DataSet ds = database.ExecuteDataSet("stp_GetOptionsScrip", symbol, sSegmentId, sSeries);
                    respText.ResponseObject = ds;
                }

            }
            catch
            {
            }
            return respText;
        }




        /// <summary>
        /// Sends a margin report request, waits, then gathers margin rows, filtered client limits
        /// and periodicity mappings into one DataSet. ResponseObject is filled only when
        /// GenerateRMSQSReqForMarginReport returns Constants.MESSAGEY. Any other result, like any
        /// exception (the catch is empty), returns the response with no object and no status.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetFundsSummaryForAllPeriodicities(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse respText = new NetNetSL.WebGenericResponse();
            try
            {
                Dictionary<string, string> dic = DecryptData(strRequest).Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strUserId = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sUserid.GetHashCode().ToString());
                string sUserCategory = GenericMethods.FindDictionaryVal(dic, Constants.MOBILETRADINGKEYS.sMobileUserCategory.GetHashCode().ToString());
                string strITemplateId = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sITemplateId.GetHashCode().ToString());
                string OCToken = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sToken.GetHashCode().ToString());
                string sAccCode = GenericMethods.FindDictionaryVal(dic, Constants.EXCHANGEREQUESTKEYS.sClientCode.GetHashCode().ToString());
                string sBrokerCode = GenericMethods.FindDictionaryVal(dic, Constants.WATCHKEYS.sBrokerCode.GetHashCode().ToString());
                // The market segments are read from the literal key "5016" and passed on unparsed.
                string strMarketSegs = GenericMethods.FindDictionaryVal(dic, "5016");

                // Fixed arguments for the report request, passed along with the literals 7 and 0.
                int intServervice = 2;
                int intMGMTServervice = 32767;

                SITemplate template = GenericMethods.GetSITemplateObject(strITemplateId);
                if (template != null)
                {
                    int intErrorCode;

                    if (NetNetSession.CheckAndUpdateWCFSession(OCToken, template, false, ReqProduct, strOCTransactionId, out intErrorCode))
                    {
                        // The request goes to the template's RMSMsmqpath; the margin tables are
                        // read only after that call returns MESSAGEY.
                        if (Reports.GenerateRMSQSReqForMarginReport(template.OMConString, strUserId, sUserCategory, sAccCode, sBrokerCode, template.RMSMsmqpath, strMarketSegs, intServervice, 7, intMGMTServervice, 0) == Constants.MESSAGEY)
                        {
                            // Blocks the calling thread for 1.5 seconds between sending the
                            // request and reading the margin tables, so each call on this path
                            // takes at least that long.
                            Thread.Sleep(1500);
                            Database orderManagementSystemDb = DatabaseFactory.CreateDatabase(template.OMConString);
                            Database pgConfigDb = DatabaseFactory.CreateDatabase(template.PGConnString);
                            DataSet rsMargin = orderManagementSystemDb.ExecuteDataSet("stp_RMS_MarginQueryAllPeriodicities", strUserId, sUserCategory);
                            DataSet ClientLimits = orderManagementSystemDb.ExecuteDataSet("stp_GetRMSQSClientLimits", sAccCode, 0);
                            // Copy detaches the mappings table from the DataSet that
                            // ExecuteDataSet built, since a DataTable that already belongs to one
                            // DataSet cannot be added to another. Tables[0] throws if the
                            // procedure returns no result set.
                            DataTable periodicityMappings = pgConfigDb.ExecuteDataSet("stp_GetPeriodicityMarketMappings").Tables[0].Copy();

                            DataView dv = ClientLimits.Tables[0].DefaultView;
                            // Keeps only limit rows whose Periodicity is 'Settlement' or 'Expiry'.
                            // ToTable then builds a new standalone table from the filtered view,
                            // which is why it can be added to rsMargin.
                            dv.RowFilter = "Periodicity IN ('Settlement','Expiry')";

                            rsMargin.Tables.Add(dv.ToTable("TableClientLimits"));
                            // ExecuteDataSet names its tables 'Table', 'Table1' and so on, so
                            // rsMargin already holds a 'Table'. The copied mappings table would
                            // carry that same name, and adding it unrenamed would clash.
                            periodicityMappings.TableName = "TablePeriodicityMappings";
                            rsMargin.Tables.Add(periodicityMappings);

                            // Result layout: the margin procedure's own tables first, then
                            // TableClientLimits, then TablePeriodicityMappings, so the two added
                            // tables can be found by name.
                            respText.ResponseObject = rsMargin;
                        }
                    }
                    else
                    {
                        respText.ResponseStatus = false;
                        respText.ResponseCode = intErrorCode;
                    }
                }
            }
            catch (Exception)
            {
            }
            return respText;
        }
    }
}
