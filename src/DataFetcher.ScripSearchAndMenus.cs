/*
 * Static request handlers on DataFetcher for scrip lookups, spread symbols, index profiles,
 * exchange reference data and the menu list. Nearly every handler follows one path: decrypt the
 * request with DecryptData, read fields from the decrypted text by numeric tag or by position,
 * resolve a GBL.SITemplate from the version id, validate the session with
 * TBL.NetNetSession.CheckAndUpdateWCFSession, and only then call Scrip, Profile, Template or a
 * stored procedure. Results go back in a NetNetSL.WebGenericResponse as a delimited string, a
 * dictionary or a DataSet. Each handler catches its own exceptions, and most log them through
 * ErrorLogInfo.WriteWCFErrorLog and report a GBL.MsgManager message code.
 */
namespace WEBBL
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Web;

    using FT.Constant;
    using GBL = FT.GenericBL;
    using TBL = FT.TradingBL;

    #endregion Using Directives

    public partial class DataFetcher
    {
        #region GetScripExpiryDateNOptionType

        /// <summary>
        /// GetScripExpiryDateNOptionType
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripExpiryDateNOptionType(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Looks up a scrip's expiry date and option type. strRetValue starts empty and changes
            // only when the session check passes, so a missing template or a failed session both
            // yield an empty ResponseString.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                // DecryptData must succeed before anything else runs; if it throws, control goes
                // straight to the catch and no session is touched.
                string strDecryptResult = DecryptData(strRequest);
                // Parses the decrypted text as key=value pairs separated by '|'. Each pair keeps
                // only the text between the first and second '=', so 'a=b=c' gives key 'a' and
                // value 'b'. A segment without '=' (an empty request included) makes y[1] throw,
                // and a repeated key makes ToDictionary throw; both end in the catch below.
                Dictionary<string, string> objReqDicAPI = strDecryptResult.Split(new string[] { "|" }, StringSplitOptions.None).Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                // Keys are the enum members' integer values written as strings, so the request
                // must carry these fields under those numbers, not under the member names.
                string strOCVersionID = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)VendorAdaptor.VendorColumn.pVersionId).ToString());
                string strScripCode = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.sScripCode).ToString());
                string strInstrument = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Instrument).ToString());
                string strExchange = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Exchange).ToString());

                // The version id selects the SITemplate. When none is found, the handler falls
                // through with no status or code set and returns an empty string.
                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCVersionID);

                if (objSITemplate != null)
                {
                    int intSessionErroCode = 0;

                    // The Scrip call is reached only when this check passes. On failure, its out
                    // parameter is passed back as ResponseCode.
                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        strRetValue = Scrip.GetScripExpDateAndOptionType(strOCVersionID, strScripCode, "", strInstrument, strExchange);
                    }
                    else
                    {
                        // ResponseStatus becomes false here, but ResponseString is still set to
                        // the empty strRetValue after the try block.
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch sets a failure status, stores the NNSL140 message text and logs the
                // exception under this method's name.
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripExpiryDateNOptionType", ex);
            }

            // This runs on every path, so the returned string is the Scrip result on success and
            // empty otherwise; it replaces any NNSL140 text the catch stored.
            response.ResponseString = strRetValue;

            return response;
        }

        #endregion GetScripExpiryDateNOptionType

        #region GetScripStrikePrice

        /// <summary>
        /// GetScripStrikePrice
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripStrikePrice(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Same flow as the expiry lookup, with the eToken field also read from the request and
            // forwarded to Scrip.GetScripStrikePrice.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                string strDecryptResult = DecryptData(strRequest);
                Dictionary<string, string> objReqDicAPI = strDecryptResult.Split(new string[] { "|" }, StringSplitOptions.None).Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strOCVersionID = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)VendorAdaptor.VendorColumn.pVersionId).ToString());
                string strScripCode = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.sScripCode).ToString());
                string strInstrument = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Instrument).ToString());
                string strExchange = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Exchange).ToString());
                // The eToken value is passed on as read; nothing here checks its format.
                string streToken = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.eToken).ToString());

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCVersionID);

                if (objSITemplate != null)
                {
                    int intSessionErroCode = 0;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // Argument order is version id, scrip code, an empty string, instrument,
                        // exchange, then eToken.
                        strRetValue = Scrip.GetScripStrikePrice(strOCVersionID, strScripCode, "", strInstrument, strExchange, streToken);
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripStrikePrice", ex);
            }

            // As in the other scrip lookups, ResponseString ends as strRetValue whatever the catch
            // stored.
            response.ResponseString = strRetValue;

            return response;
        }

        #endregion GetScripStrikePrice

        #region GetScripForFutures

        /// <summary>
        /// GetScripForFutures
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripForFutures(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Fetches futures details for a scrip, reading the same five tagged fields as the
            // strike price lookup.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                string strDecryptResult = DecryptData(strRequest);
                Dictionary<string, string> objReqDicAPI = strDecryptResult.Split(new string[] { "|" }, StringSplitOptions.None).Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strOCVersionID = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)VendorAdaptor.VendorColumn.pVersionId).ToString());
                string strScripCode = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.sScripCode).ToString());
                string strInstrument = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Instrument).ToString());
                string strExchange = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Exchange).ToString());
                string streToken = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.eToken).ToString());

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCVersionID);

                if (objSITemplate != null)
                {
                    // No initializer is needed because an out argument is definitely assigned by
                    // the call.
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // The result string is whatever Scrip.GetScripDetailsforFutures returns
                        // and is not parsed here.
                        strRetValue = Scrip.GetScripDetailsforFutures(strOCVersionID, strScripCode, "", strInstrument, strExchange, streToken);
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripForFutures", ex);
            }

            response.ResponseString = strRetValue;

            return response;
        }
        #endregion GetScripForFutures

        #region GetScripforOptions

        /// <summary>
        /// GetScripforOptions
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripforOptions(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Fetches option details; this is the only scrip lookup here that also reads a
            // call-option flag and a strike price.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                string strDecryptResult = DecryptData(strRequest);
                Dictionary<string, string> objReqDicAPI = strDecryptResult.Split(new string[] { "|" }, StringSplitOptions.None).Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strOCVersionID = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)VendorAdaptor.VendorColumn.pVersionId).ToString());
                string strScripCode = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.sScripCode).ToString());
                string strInstrument = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Instrument).ToString());
                string strExchange = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Exchange).ToString());
                string streToken = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.eToken).ToString());
                // CallOption and StrikePrice stay raw strings; nothing here parses them or checks
                // their range, so any format problem surfaces only inside Scrip.
                string strCallOption = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.CallOption).ToString());
                string strStrikePrice = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.StrikePrice).ToString());

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCVersionID);

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // Eight arguments in this order: version id, scrip code, empty string,
                        // instrument, exchange, eToken, call option, strike price.
                        strRetValue = Scrip.GetScripDetailsforOptions(strOCVersionID, strScripCode, "", strInstrument, strExchange, streToken, strCallOption, strStrikePrice);
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripforOptions", ex);
            }

            response.ResponseString = strRetValue;

            return response;
        }
        #endregion GetScripforOptions

        #region GetScripforSPOT

        /// <summary>
        /// GetScripforSPOT
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripforSPOT(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Spot details need only the version id, scrip code, instrument and exchange; no
            // eToken is read.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                string strDecryptResult = DecryptData(strRequest);
                Dictionary<string, string> objReqDicAPI = strDecryptResult.Split(new string[] { "|" }, StringSplitOptions.None).Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strOCVersionID = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)VendorAdaptor.VendorColumn.pVersionId).ToString());
                string strScripCode = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.sScripCode).ToString());
                string strInstrument = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Instrument).ToString());
                string strExchange = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Exchange).ToString());

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCVersionID);

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, EncOCToken, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // The empty third argument matches the other Scrip detail calls in this
                        // file.
                        strRetValue = Scrip.GetScripDetailsforSPOT(strOCVersionID, strScripCode, "", strInstrument, strExchange);
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripforOptions", ex);
            }

            response.ResponseString = strRetValue;

            return response;
        }
        #endregion GetScripforSPOT

        #region GetScripContractCode

        /// <summary>
        /// GetScripContractCode
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripContractCode(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Fetches a contract code. There is no strRetValue buffer here: the Scrip result is
            // written straight into ResponseString, so the catch's message reaches the caller.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();

            try
            {
                string strDecryptResult = DecryptData(strRequest);
                Dictionary<string, string> objReqDicAPI = strDecryptResult.Split(new string[] { "|" }, StringSplitOptions.None).Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string strOCVersionID = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)VendorAdaptor.VendorColumn.pVersionId).ToString());
                // Reads the same tagged fields as the futures lookup, in a different order.
                string strEToken = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.eToken).ToString());
                string strExchange = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Exchange).ToString());
                string strInstrument = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.Instrument).ToString());
                string strScripCode = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)Scrip.ScripParams.sScripCode).ToString());

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCVersionID);

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    // The token is passed as unencrypted (false) because this method has no
                    // EncOCToken parameter.
                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // Argument order here is scrip code, exchange, instrument, eToken, while
                        // the other Scrip calls in this file pass the instrument before the
                        // exchange.
                        response.ResponseString = Scrip.GetScripContractCode(strOCVersionID, strScripCode, strExchange, strInstrument, strEToken);
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                // The message text is followed by the full exception text from ex.ToString().
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140") + ex.ToString();
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripContractCode", ex);
            }

            return response;
        }
        #endregion GetScripContractCode

        #region GetSpreadSymbols

        /// <summary>
        /// GetSpreadSymbols
        /// </summary>
        public static NetNetSL.WebGenericResponse GetSpreadSymbols(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Lists spread symbols for an instrument using a positional request instead of tagged
            // pairs.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                string strDecryptResult = DecryptData(strRequest);
                // Splitting on the '|' character keeps empty fields, so 'v||x' still puts an empty
                // instrument at index 1. With fewer than two fields, the index reads below throw
                // ArgumentOutOfRangeException into the catch.
                List<string> lstDecrypt = strDecryptResult.Split("|".ToCharArray()).ToList();

                // Field 0 is the version id and field 1 the instrument; neither is trimmed, unlike
                // in GetScripFromSpreadSymbol.
                string strOCVersionID = lstDecrypt[0];
                string strInstrument = lstDecrypt[1];

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCVersionID);

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        strRetValue = Scrip.GetSpreadSymbols(strOCVersionID, strInstrument);
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetSpreadSymbols", ex);
            }

            response.ResponseString = strRetValue;
            return response;
        }
        #endregion GetSpreadSymbols

        #region GetScripFromSpreadSymbol

        /// <summary>
        /// GetScripFromSpreadSymbol
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripFromSpreadSymbol(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Resolves the scrip behind a spread symbol from four positional fields.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                string strDecryptResult = DecryptData(strRequest);
                List<string> lstDecrypt = strDecryptResult.Split("|".ToCharArray()).ToList();

                // Fields are version id, spread symbol, exchange and instrument, each trimmed of
                // surrounding spaces. Fields past index 3 are ignored; fewer than four throw into
                // the catch.
                string strVersionId = lstDecrypt[0].Trim(); ;
                string strSpreadSymbol = lstDecrypt[1].Trim();
                string strExchange = lstDecrypt[2].Trim();
                string strInstrument = lstDecrypt[3].Trim();

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strVersionId);

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // The trimmed values are passed in the same order they were read.
                        strRetValue = Scrip.GetScripFromSpreadSymbol(strVersionId, strSpreadSymbol, strExchange, strInstrument);
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripFromSpreadSymbol", ex);
            }

            response.ResponseString = strRetValue;
            return response;
        }
        #endregion GetScripFromSpreadSymbol

        #region GetScripDecimalLocator

        /// <summary>
        /// GetScripDecimalLocator
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripDecimalLocator(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Fetches a scrip's decimal locator without splitting the request into separate fields
            // here.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                string strDecryptResult = DecryptData(strRequest);

                // Only the version id is extracted, using CommonMethods.FindValue on the raw
                // decrypted string.
                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strDecryptResult, (int)VendorAdaptor.VendorColumn.pVersionId));

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // Scrip.GetScripDecimalLocator receives the template's OMConString and the
                        // whole decrypted request rather than individual fields.
                        strRetValue = Scrip.GetScripDecimalLocator(objSITemplate.OMConString, strDecryptResult);
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripDecimalLocator", ex);
            }

            response.ResponseString = strRetValue;

            return response;
        }
        #endregion GetScripDecimalLocator


        /// <summary>
        /// Returns index tick information for one scrip code by running a stored procedure directly
        /// instead of calling a Scrip method.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetIndexTickInforForSL(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            string strRetValue = string.Empty;

            try
            {
                string strGatewayRequest = DecryptData(strRequest);

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strGatewayRequest, (int)VendorAdaptor.VendorColumn.pVersionId));
                // The scrip code is read from tag 7 of the decrypted request.
                string strScripCode = CommonMethods.FindValue(strGatewayRequest, 7); ;

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // Runs stp_GetIndexTickInforForSL on a database built from the ODINFEED
                        // connection string, with the scrip code as its only parameter.
                        // ExecuteScalar yields the first column of the first row, and
                        // Convert.ToString turns a null or DBNull result into an empty string.
                        strRetValue = Convert.ToString(Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.ODINFEED_CONN_STRING, true).ExecuteScalar("stp_GetIndexTickInforForSL", strScripCode));
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this catch stores no message text, so the empty
                // strRetValue below becomes the ResponseString.
                response.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetIndexTickInforForSL", ex);
            }
            response.ResponseString = strRetValue;
            return response;
        }

        /// <summary>
        /// Returns the names of the predefined index profiles as one '|'-joined string.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPredefinedIndexProfiles(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            try
            {
                string strGatewayRequest = DecryptData(strRequest);
                StringBuilder values = new StringBuilder();

                string strProdId = CommonMethods.FindValue(strGatewayRequest, (int)TBL.Profile.ProfileParams.pProductId);
                string UserID = CommonMethods.FindValue(strGatewayRequest, GBL.Constants.USERID);
                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strGatewayRequest, (int)VendorAdaptor.VendorColumn.pVersionId));

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // The list is read through the template's OMConString; only the first
                        // table and its pPortfolioName column are used.
                        DataSet dsIndexProfiles = FT.TradingBL.Profile.GetPredefinedIndexProfileList(objSITemplate.OMConString);
                        foreach (DataRow dr in dsIndexProfiles.Tables[0].Rows)
                        {
                            values.Append(Convert.ToString(dr["pPortfolioName"]));
                            values.Append("|");
                        }
                        if (values.Length > 0)
                        {
                            // Drops the trailing '|': names A and B build 'A|B|' and end as 'A|B'.
                            // With no rows, the builder stays empty and nothing is removed.
                            values.Remove(values.Length - 1, 1);
                        }
                        // Status is set to true explicitly, so an empty list of names still
                        // reports success.
                        response.ResponseStatus = true;
                        response.ResponseString = values.ToString();
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
                else
                {
                    // A missing template is reported here with NNSL142, while the scrip handlers
                    // return without a message.
                    response.ResponseStatus = false;
                    response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL142");
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL142");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPredefinedIndexProfiles", ex);
            }
            return response;
        }

        /// <summary>
        /// Builds one page of an index profile: a header of template settings followed by the
        /// page's scrip rows.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPredefinedIndexProfileDetails(string strRequest, string strOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            try
            {
                string strGatewayRequest = DecryptData(strRequest);
                string strProdId = CommonMethods.FindValue(strGatewayRequest, (int)TBL.Profile.ProfileParams.pProductId);
                string UserID = CommonMethods.FindValue(strGatewayRequest, GBL.Constants.USERID);
                // The index code comes from tag 84, and the template is chosen by the version id
                // on the next lines.
                string IndexCode = CommonMethods.FindValue(strGatewayRequest, 84);
                string strNSEProdVersion = CommonMethods.FindValue(strGatewayRequest, ((int)VendorAdaptor.VendorColumn.pVersionId));
                // Page number and page size come from tags 5032 and 5033. Convert.ToInt32 throws
                // on non-numeric text, and the catch reports that as NNSL142.
                int intPageNo = Convert.ToInt32(CommonMethods.FindValue(strGatewayRequest, "5032"));
                int intRecordPerPage = Convert.ToInt32(CommonMethods.FindValue(strGatewayRequest, "5033"));
                int TotalRecords;
                StringBuilder values = new StringBuilder();
                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strNSEProdVersion);

                if (objSITemplate != null)
                {
                    int intSessionErroCode;

                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // Returns the requested page for IndexCode and sets TotalRecords through
                        // the out parameter, which later decides whether page rows are appended.
                        DataSet dsPortfolio = FT.TradingBL.Profile.GetPredefinedIndexProfileDetails(IndexCode, intPageNo, intRecordPerPage, objSITemplate.OMConString, out TotalRecords);
                        // Template details are fetched by product id and index code with the
                        // literal 3. Every later read uses row 0 of the first table, so an empty
                        // result throws IndexOutOfRangeException into the catch.
                        DataSet dsTemplateDetails = FT.TradingBL.Template.GetTemplateDetailsForSL(strProdId, IndexCode, 3);
                        // The header is a run of key=value pairs keyed by the integer values of
                        // ReturnType members, each ended by '|'. Field values are concatenated as
                        // objects, so a DBNull field becomes an empty value.
                        values.Append((int)(TBL.Profile.ReturnType.TotalRecords) + "=" + TotalRecords + "|");
                        values.Append((int)(TBL.Profile.ReturnType.TemplateName) + "=" + dsTemplateDetails.Tables[0].Rows[0]["sTemplateName"] + "|");
                        values.Append((int)(TBL.Profile.ReturnType.ColumnPreference) + "=" + dsTemplateDetails.Tables[0].Rows[0]["sColumnPreference"] + "|");
                        values.Append((int)(TBL.Profile.ReturnType.IsDefault) + "=" + dsTemplateDetails.Tables[0].Rows[0]["cIsDefault"] + "|");
                        values.Append((int)(TBL.Profile.ReturnType.SortByColumn) + "=" + dsTemplateDetails.Tables[0].Rows[0]["sSortByColumn"] + "|");
                        values.Append((int)(TBL.Profile.ReturnType.ColumFreezeTill) + "=" + dsTemplateDetails.Tables[0].Rows[0]["sColumnFreezeTill"] + "|");
                        // Fallback default column list, used only when the template's
                        // sDefaultColumnPreference is DBNull.
                        string columnDefaultPreference1 = "1003$40$Remove$TrendIndicator$1001$2$3$5$6$8$9$73$74$75$77$78$76$79$88$99$80$81$82$380$393";

                        if (dsTemplateDetails.Tables[0].Rows[0]["sDefaultColumnPreference"] != DBNull.Value)
                        {
                            columnDefaultPreference1 = Convert.ToString(dsTemplateDetails.Tables[0].Rows[0]["sDefaultColumnPreference"]);
                        }

                        // This last header pair has no closing '|'; what follows it depends on
                        // TotalRecords.
                        values.Append((int)(TBL.Profile.ReturnType.DefaultColumPreference) + "=" + columnDefaultPreference1);
                        // With records, each row's ScripDetail text is appended directly, and no
                        // separator is added here. With zero records, a single '|' ends the
                        // string.
                        if (TotalRecords > 0)
                        {
                            foreach (DataRow dr in dsPortfolio.Tables[0].Rows)
                            {
                                values.Append(Convert.ToString(dr["ScripDetail"]));
                            }
                        }
                        else
                        {
                            values.Append("|");
                        }
                        response.ResponseString = values.ToString();
                    }
                    else
                    {
                        response.ResponseStatus = false;
                        response.ResponseCode = intSessionErroCode;
                    }
                }
                else
                {
                    response.ResponseStatus = false;
                    response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL142");
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL142");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPredefinedIndexProfileDetails", ex);
            }
            return response;
        }

        /// <summary>
        /// Returns fixed reference data; there is no decryption, template lookup or session check,
        /// and failures are swallowed without logging.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetExchangeData()
        {
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();
            try
            {
                Dictionary<string, string> dictExchangeData = new Dictionary<string, string>();
                dictExchangeData.Add("Exchange", "NSE|BSE|MCX|NCDEX");
                // Groups are separated by '|' and items by '$'. Where a group starts with 'key:',
                // the text before the colon names the group: 'NCDEX:FUTCOM$SPOT' lists two NCDEX
                // instruments.
                dictExchangeData.Add("Instrument", "NSE:EQUITIES$FUTIDX$FUTSTK$OPTIDX$OPTSTK|BSE:EQUITIES$FUTIDX$FUTSTK$OPTIDX$OPTSTK|MCX:FUTCOM$AUCBI$AUCSO$AUCTBI$AUCTSI|NCDEX:FUTCOM$SPOT");
                // Product, Validity and OrderType groups are keyed by numbers rather than exchange
                // names; '2:INTRADAY$CARRYFORWARD' gives group 2 two entries.
                dictExchangeData.Add("Product", "1:MARGIN$DELIVERY$MTF$PTST$MARGINPLUS|2:INTRADAY$CARRYFORWARD|3:MARGIN$DELIVERY$MTF$PTST$MARGINPLUS|4:INTRADAY$CARRYFORWARD|5:INTRADAY$CARRYFORWARD|7:INTRADAY$CARRYFORWARD");
                dictExchangeData.Add("Validity", "1:DAY$IOC|2:DAY$IOC|3:EOSSES$EOTODY$EOSTLM$IOC|4:DAY$GTD$GTC$IOC|5:DAY$IOC$GTD$GTC$EOS|7:DAY$IOC$GTD$GTC$EOS");
                dictExchangeData.Add("OrderType", "1:RL$SL$CA|2:RL$SL|3:RL$SL|4:RL$SL|5:RL$SL|7:RL$SL");
                // Dictionary.Add throws on a repeated key, so each of the five keys must appear
                // once.
                response.ResponseDictionary = dictExchangeData;
            }
            catch (Exception)
            {

            }
            return response;
        }

        /// <summary>
        /// GetNetNetMenus
        /// </summary>
        public static NetNetSL.WebGenericResponse GetNetNetMenus(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Builds the menu DataSet for a user, adds or removes rows by user type and DP status,
            // and localises the display names.
            NetNetSL.WebGenericResponse response = new NetNetSL.WebGenericResponse();

            try
            {
                string strDecryptResult = DecryptData(strRequest);
                Dictionary<string, string> objReqDicAPI = strDecryptResult.Split(new string[] { "|" }, StringSplitOptions.None).Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                string strOCVersionID = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)VendorAdaptor.VendorColumn.pVersionId).ToString());
                // strLocation is read from the USERID tag and is passed both to the DP mapping
                // check and to the menu procedure.
                string strLocation = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)FT.GenericBL.Constants.USERID).ToString());
                string strBranch = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)FT.GenericBL.Constants.BRANCH).ToString());
                string strUserType = GenericMethods.FindDictionaryVal(objReqDicAPI, "5031");
                string strScripCode = GenericMethods.FindDictionaryVal(objReqDicAPI, "397");
                // This method takes no token parameter; the session token is read from tag 4 of
                // the request itself.
                string strOCToken = GenericMethods.FindDictionaryVal(objReqDicAPI, "4");
                string strCultureInfo = GenericMethods.FindDictionaryVal(objReqDicAPI, ((int)VendorAdaptor.VendorColumn.sLocalLanguage).ToString());

                // These two flags are read with CommonMethods.FindValue on the raw string, not
                // from objReqDicAPI, and are normalised below before reaching the procedure.
                string strIsSIPSTPAllowed = CommonMethods.FindValue(strDecryptResult, 5002);

                string strIsHouseTerminal = CommonMethods.FindValue(strDecryptResult, 5001);

                bool IsDPHold = false;

                // A missing, empty or literal 'undefined' house-terminal flag becomes '0'.
                if (strIsHouseTerminal == "undefined" || string.IsNullOrEmpty(strIsHouseTerminal))
                {
                    strIsHouseTerminal = "0";
                }


                // Only the literal 'undefined' is mapped to an empty string; a null or empty
                // SIP/STP flag is left as it is.
                if (strIsSIPSTPAllowed == "undefined")
                {
                    strIsSIPSTPAllowed = "";
                }

                GBL.SITemplate objSITemplate = GenericMethods.GetSITemplateObject(strOCVersionID);

                if (objSITemplate != null)
                {
                    // DP mapping is checked only when the template enables DPHoldStatus. Otherwise
                    // IsDPHold stays false, and product 10 menus are removed further down.
                    IsDPHold = objSITemplate.DPHoldStatus ? checkUserHasDPMapping(strLocation, strBranch, strOCVersionID) : false;

                    int intSessionErroCode;

                    // There is no else branch here: a failed session check returns the response as
                    // constructed, with no status, code or message set by this method.
                    if (TBL.NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSITemplate, false, ReqProduct, strOCTransactionId, out intSessionErroCode))
                    {
                        // stp_WAGetNetNetMenu receives seven arguments in this fixed order.
                        // Tables[0] holds the menu rows, and Tables[1] is later copied across as
                        // the second table.
                        DataSet dsNetNetMenus = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(GBL.GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_WAGetNetNetMenu", strLocation, strBranch, strUserType, strIsHouseTerminal, strIsSIPSTPAllowed, strScripCode, strOCVersionID);

                        DataSet dsNNMenuCopy = new DataSet();

                        // dtMenus is the same instance as Tables[0] of the result, so rows added
                        // below also appear in dsNetNetMenus.
                        DataTable dtMenus = dsNetNetMenus.Tables[0];

                        // For user type 'M', when either equity SIP setting is 'ON', one extra
                        // menu row is appended after the procedure's rows.
                        if (strUserType == "M")
                        {
                            if (GBL.ConfigManager.EQSIP_EQUITY_INVESTMENT == "ON" || GBL.ConfigManager.EQSIP_EQUITY_WITHDRAWAL == "ON")
                            {
                                DataRow drNewRow;

                                // Columns are set by position, so the procedure's table must have
                                // at least 21 columns whose types accept these values. A shorter
                                // table or a mismatched type throws on assignment and ends in the
                                // catch with NNSL137.
                                drNewRow = dtMenus.NewRow();
                                drNewRow[0] = 10000;
                                drNewRow[1] = "Systematic Detailed Order Book";
                                drNewRow[2] = "Systematic Detailed Order Book";
                                drNewRow[3] = -1;
                                drNewRow[4] = -1;
                                drNewRow[5] = -1;
                                drNewRow[6] = 'N';
                                drNewRow[7] = 'N';
                                drNewRow[8] = 'N';
                                drNewRow[9] = "C2";
                                drNewRow[10] = 250;
                                drNewRow[11] = 350;
                                drNewRow[12] = string.Empty;
                                drNewRow[13] = string.Empty;
                                drNewRow[14] = 1;
                                drNewRow[15] = 0;
                                drNewRow[16] = 1;
                                drNewRow[17] = 0;
                                drNewRow[18] = string.Empty;
                                drNewRow[19] = @"SIP/views/Mobile/SystematicDetailedOrderBook.html";
                                drNewRow[20] = 0;
                                dtMenus.Rows.Add(drNewRow);
                            }
                        }

                        // Both helpers take the table by ref and run before the copy, so the copy
                        // reflects whatever they change or replace.
                        ApplyLicensingOnMenus(ref dtMenus, strUserType);
                        GetVendorandPTNType(ref dtMenus, strLocation, strBranch, GBL.GenericConfigManager.WEBADMIN_CONN_STRING);

                        // Copies are added because a DataTable that already belongs to
                        // dsNetNetMenus cannot join a second DataSet; adding it directly would
                        // throw ArgumentException.
                        dsNNMenuCopy.Tables.Add(dtMenus.Copy());
                        dsNNMenuCopy.Tables.Add(dsNetNetMenus.Tables[1].Copy());

                        // Fixes the first table's name to 'Table', whatever name the copied table
                        // carried.
                        dsNNMenuCopy.Tables[0].TableName = "Table";

                        // Display names are localised from a culture-specific dictionary, and
                        // names without an entry keep their text. If 'Systematic Detailed Order
                        // Book' has an entry, only rows whose sDisplayName matches it exactly are
                        // changed.
                        Dictionary<string, string> dictSLDict = GetSLDictionaryFromCache(strCultureInfo);
                        foreach (DataRow dr in dsNNMenuCopy.Tables[0].Rows)
                        {
                            if (dictSLDict.ContainsKey(dr["sDisplayName"].ToString()))
                                dr["sDisplayName"] = dictSLDict[dr["sDisplayName"].ToString()];
                        }

                        if (dsNNMenuCopy != null)
                        {
                            if (!IsDPHold)
                            {
                                // Menus with nProductId 10 are removed when IsDPHold is false.
                                // Select returns a separate array, so removing rows from the Rows
                                // collection inside the loop does not disturb the iteration.
                                DataRow[] dtrResult = dsNNMenuCopy.Tables[0].Select("nProductId=10");

                                for (int i = 0; i < dtrResult.Length; i++)
                                {
                                    dsNNMenuCopy.Tables[0].Rows.Remove(dtrResult[i]);
                                }
                            }

                            // The two-table DataSet is returned as ResponseObject with a success
                            // status.
                            response.ResponseObject = dsNNMenuCopy;
                            response.ResponseStatus = true;
                        }
                        else
                        {
                            response.ResponseStatus = false;
                            response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL137");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a throw from the helpers or the localisation step, is
                // reported with NNSL137 and logged under this method's name.
                response.ResponseStatus = false;
                response.ResponseString = GBL.MsgManager.GetMsgCodeValue("NNSL137");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetNetNetMenus", ex);
            }

            return response;
        }
    }
}
