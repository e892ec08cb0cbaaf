/*
 * Routes pipe-delimited "tag=value" request strings to trading back-end helpers and builds the
 * reply in a WebGenericResponse. ProcessCommRequest reads tag 64 as the request type and calls one
 * handler. Most handlers parse the same string into a dictionary and resolve an SITemplate from
 * tag 5015, which supplies connection strings and a queue path. Many of them also check the
 * session in tag 4 through NetNetSession before they read data. The order handlers may fill in
 * missing prices in the parsed dictionary, rebuild the request string from it and write it to the
 * template's queue, then reply with a 64=121 status text. Margin Plus and file upload are separate
 * public entry points that each create their own response object.
 */
using System;
using NetNetSL;
using System.Collections.Generic;
using FT.GenericBL;
using System.Data;
using System.Linq;
using System.Text;
using FT.Constant;
using FT.TradingBL;
namespace WEBBL
{
    /// <summary>
    /// Holds only static methods and no fields, so each call works only on its arguments and on the
    /// response object it is given.
    /// </summary>
    public class CommDataFetcher
    {
        #region "GENERIC METHODS"

        /// <summary>
        /// Returns the request text unchanged.
        /// </summary>
        private static string DecryptData(string strRequest)
        {
            return strRequest;
        }

        #endregion


        #region Process WCF Request
        public static WebGenericResponse ProcessCommRequest(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Every handler below fills this same object, and the return value of each handler is
            // ignored. Anything a handler leaves unset keeps the value from the constructor, and
            // an unknown request type returns the object untouched.
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                // Convert.ToInt32 throws FormatException for a type value that is not an integer.
                // The catch below then reports it with status false and the NNSL169 message.
                int reqType = Convert.ToInt32(CommonMethods.FindValue(strRequest, 64));
                switch (reqType)
                {
                    // Logon, market watch, index info, more index info and smart order routing go
                    // through no session check, either here or in their handlers.
                    case 255: //Logon
                        SendLogonResponse(strRequest, objResponse);
                        break;
                    case 206: //MarketWatch, Expiry based
                        SendMarketWatchRequest(strRequest, objResponse);
                        break;
                    // These three type codes share one handler, and its reply always carries
                    // 64=121 whichever code arrived.
                    case 121: //Order Entry
                    case 421: //Order Entry
                    case 521: //Order Entry
                        SendOrderRequest(strRequest, objResponse, ReqProduct, strOCTransactionId);
                        break;
                    case 110: //Market Status
                        GetMarketStatusResponse(strRequest, objResponse, ReqProduct, strOCTransactionId);
                        break;

                    case 265: //Auction Status

                        GetAuctionStatusResponse(strRequest, objResponse, ReqProduct, strOCTransactionId);
                        break;

                    case 1002: //Index Info
                        GetIndexInfoResponse(strRequest, objResponse);
                        break;

                    case 127:   //Best Five (Market Depth)

                        SendBestFiveRequest(strRequest, objResponse, ReqProduct, strOCTransactionId);
                        break;
                    // Position conversion and multi-leg orders (321) are checked here because
                    // their handlers do no session check of their own. When the check fails,
                    // IsWCFSessionValid has already set the status and the error code, and the
                    // handler is skipped.
                    case 250:  //Position Conversion request
                        if (IsWCFSessionValid(strRequest, objResponse, ReqProduct, strOCTransactionId))
                            SendPosConvRequest(strRequest, objResponse);
                        break;

                    case 262: //Fetch More Index Info

                        GetMoreIndexInfoResponse(strRequest, objResponse);

                        break;
                    case 259://Smart Order Routing
                        SendSmartOrderRequest(strRequest, objResponse);
                        break;
                    case 321:
                        if (IsWCFSessionValid(strRequest, objResponse, ReqProduct, strOCTransactionId))
                            SendMultiLegOrderRequest(strRequest, objResponse);
                        break;
                    // SendInteractiveMessagesRequest has no try/catch, so its parse or data errors
                    // are caught by this method and reported as NNSL169.
                    case 198:
                        SendInteractiveMessagesRequest(strRequest, objResponse, ReqProduct, strOCTransactionId);
                        break;
                    default:
                        break;

                }
            }
            catch (Exception ex)
            {
                // This generic failure text replaces any text a handler had already written before
                // it threw.
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL169");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "ProcessCommRequest", ex);
            }
            return objResponse;
        }


        /// <summary>
        /// Session gate shared by the dispatcher. It resolves the template from tag 5015 and only
        /// when one is found runs CheckAndUpdateWCFSession on the session id in tag 4. On failure
        /// it sets ResponseStatus to false and ResponseCode to the error code, and it leaves
        /// ResponseString alone.
        /// </summary>
        private static bool IsWCFSessionValid(string strRequest, WebGenericResponse objResponse, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Starting at 0 means a missing template reports code 0, while a failed session check
            // reports whatever code the call returned through out.
            int iErrorCode = 0;
            SITemplate objTemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, 5015));
            if (objTemplate != null && NetNetSession.CheckAndUpdateWCFSession(CommonMethods.FindValue(strRequest, 4), objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
            {
                return true;
            }
            objResponse.ResponseStatus = false;
            objResponse.ResponseCode = iErrorCode;
            return false;
        }

        /// <summary>
        /// Smart order routing forwards the whole request to GatewayManager.SubmitSORLogDepth with
        /// the template's OCMsmqpath. The response goes back exactly as received: no status or text
        /// is set here, even on error, which is only logged.
        /// </summary>
        private static WebGenericResponse SendSmartOrderRequest(string strRequest, WebGenericResponse objResponse)
        {
            try
            {

                // Unlike the ToDictionary parsing elsewhere, ToLookup accepts repeated tags, and
                // ElementAt(0) takes the first 5015 value. A segment without '=' makes y[1] throw
                // IndexOutOfRangeException, and a missing 5015 makes ElementAt throw. Both cases
                // end in the catch.
                ILookup<string, string> objLookUp = strRequest.Split('|').Select(x => x.Split('=')).ToLookup(y => y[0], y => y[1]);
                if (objLookUp.Count > 0)
                {

                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(objLookUp["5015"].ElementAt(0));

                    // A null template throws NullReferenceException at this point, and that error
                    // is also only logged.
                    GatewayManager.SubmitSORLogDepth(strRequest, objTemplate.OCMsmqpath);


                }

            }
            catch (Exception ex)
            {

                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "SendSmartOrderRequest", ex);
            }

            return objResponse;

        }



        /// <summary>
        /// Method to send Logon response.
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="objResponse"></param>
        /// <returns></returns>
        public static WebGenericResponse SendLogonResponse(string strRequest, WebGenericResponse objResponse)
        {
            // Builds a fixed reply, "64=102|70=10000", whatever the request contains.
            try
            {
                objResponse.ResponseString = "64=102|";
                objResponse.ResponseString = objResponse.ResponseString + "70=10000";
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL138");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "SendLogonResponse", ex);
            }
            return objResponse;
        }


        /// <summary>
        /// Loads data only when tag 230 is "1" and the template exists. Any other value returns the
        /// response unchanged.
        /// </summary>
        private static WebGenericResponse SendMarketWatchRequest(string strRequest, WebGenericResponse objResponse)
        {
            try
            {
                SITemplate objTemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, 5015));
                if (objTemplate != null)
                {
                    // The request is rewritten by MWProcess.ProcessReuqestString, and it is this
                    // rewritten string, not the raw request, that GetMWDataSetForSL receives.
                    string strMWReq = MWProcess.ProcessReuqestString(strRequest);
                    if (CommonMethods.FindValue(strRequest, 230) == "1")
                    {
                        DataSet _datasetForSL = MWProcess.GetMWDataSetForSL(strMWReq, objTemplate.OFConString);


                        // A null dataset leaves the response unchanged. Status becomes true only
                        // when data came back.
                        if (_datasetForSL != null)
                        {
                            objResponse.ResponseStatus = true;
                            objResponse.ResponseString = GatewayManager.ProcessMktWatchResponse(_datasetForSL, string.Empty);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL166");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "SendMarketWatchRequest", ex);
            }
            return objResponse;
        }
        /// <summary>
        /// Best five (market depth) reads session 4, template 5015, exchange 1 and scrip 7, and
        /// runs the query only after the session check passes. A null template or a null dataset
        /// returns the response untouched.
        /// </summary>
        private static WebGenericResponse SendBestFiveRequest(string strRequest, WebGenericResponse objResponse, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            try
            {
                // ToDictionary throws ArgumentException when a tag repeats and
                // IndexOutOfRangeException when a segment has no '='. A trailing '|' produces an
                // empty segment, so it also throws. Any of these ends in the NNSL168 failure
                // below.
                Dictionary<string, string> objDicRequest = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                if (objDicRequest.Count > 0)
                {
                    string strSessionId = GenericMethods.FindDictionaryVal(objDicRequest, "4");
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    string strExchangeId = GenericMethods.FindDictionaryVal(objDicRequest, "1");
                    string strScripCode = GenericMethods.FindDictionaryVal(objDicRequest, "7");

                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                    if (objTemplate != null)
                    {
                        int iErrorCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strSessionId, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            DataSet resp = FT.TradingBL.CommonMethods.GetBestFiveData(strExchangeId, strScripCode, objTemplate.OFConString);

                            if (resp != null)
                            {
                                objResponse.ResponseStatus = true;
                                objResponse.ResponseString = GatewayManager.ProcessBestFiveResponse(resp);
                            }

                        }
                        else
                        {
                            // A failed session sets only the status and the code, and no text.
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL168");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "SendBestFiveRequest", ex);
            }
            return objResponse;
        }
        /// <summary>
        /// Processes one order in this order: parse, optionally fill spread leg prices, optionally
        /// fill a market price, choose the status text from the action, then check the session and
        /// write to the queue. Both price steps call GatewayManager before the session is checked.
        /// </summary>
        private static WebGenericResponse SendOrderRequest(string strRequest, WebGenericResponse objResponse, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            try
            {
                string strReq = strRequest;
                string strOrderStatus = string.Empty;
                // Each value is the text after the first '=' up to any second '=', so "14=a=b"
                // stores "a".
                Dictionary<string, string> objDicRequest = strReq.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objDicRequest.Count > 0)
                {
                    string strReqType = GenericMethods.FindDictionaryVal(objDicRequest, "59");
                    string strSessionId = GenericMethods.FindDictionaryVal(objDicRequest, "4");
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    string strAction = GenericMethods.FindDictionaryVal(objDicRequest, "22");
                    // When the template is null and either price step runs, that step reads the
                    // template's connection strings and throws NullReferenceException. The catch
                    // turns this into "Order Failed".
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);

                    string strPrice = GenericMethods.FindDictionaryVal(objDicRequest, "14");
                    string strProductType = GenericMethods.FindDictionaryVal(objDicRequest, "471");

                    string strBuyOrSell = GenericMethods.FindDictionaryVal(objDicRequest, "368");
                    string strMktProtectionPerLeg = GenericMethods.FindDictionaryVal(objDicRequest, "460");

                    bool bFetchToken = false;
                    // Product type 471 "3" takes the spread path. Leg identifiers are reloaded
                    // from the database only when action 22 is not "1"; for action "1" the values
                    // already in 472/473 are used. RetrieveSpreadLegPrices edits objDicRequest in
                    // place, so its changes survive into any later rebuild.
                    if (strProductType == "3")
                    {
                        if (strAction != "1")
                        {
                            bFetchToken = true;
                        }
                        strReq = RetrieveSpreadLegPrices(objDicRequest, objTemplate, bFetchToken);
                    }

                    // The market-price path runs when price 14 is zero, or when 368 is "B", action
                    // is "3" and 460 is zero. Because of short-circuiting, 460 is parsed only when
                    // 14 is nonzero, 368 is "B" and action is "3". Example: 14 "0" qualifies by
                    // itself; 14 "101.5" with 368 "B", 22 "3" and 460 "0" also qualifies. A
                    // non-numeric 14 throws FormatException, which gives "Order Failed".
                    if (Convert.ToDouble(strPrice) == 0 || (strBuyOrSell == "B" && strAction == "3" && Convert.ToDouble(strMktProtectionPerLeg) == 0))
                    {
                        // Replaces the string built by the spread step. Both rebuild from the same
                        // dictionary, so the leg prices already written into 472/473 are kept.
                        strReq = HandleMarketOrderforSBS(objDicRequest, objTemplate);
                    }




                    // Maps action 22 to the status text. Any other action leaves the text empty,
                    // so a success reply reads "64=121|5022=".
                    if (strAction == "1")
                    {
                        strOrderStatus = "Order Submitted";
                    }
                    else if (strAction == "2")
                    {
                        strOrderStatus = "Order Submitted for modification";
                    }
                    else if (strAction == "3")
                    {
                        strOrderStatus = "Order Submitted for cancellation";

                    }




                    int iErrorCode;
                    // The three conditions short-circuit: a null template skips the session check,
                    // a failed session skips the queue write, and the queue write must return 0.
                    // Every failure gives the same "Order Failed" text, and iErrorCode is not
                    // copied to ResponseCode, unlike the other session-checked handlers.
                    if (objTemplate != null && NetNetSession.CheckAndUpdateWCFSession(strSessionId, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode) && QueueHandler.WriteRequestToQueue(strReq, objTemplate.OCMsmqpath) == 0)
                    {
                        objResponse.ResponseString = "64=121|5022=" + strOrderStatus;
                        objResponse.ResponseStatus = true;
                    }
                    else
                    {
                        objResponse.ResponseString = "64=121|5022=Order Failed";
                        objResponse.ResponseStatus = false;
                    }
                }

            }
            catch (Exception ex)
            {
                objResponse.ResponseString = "64=121|5022=Order Failed";
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "SendOrderRequest", ex);

            }



            return objResponse;


        }

        #region "Trigger Order"
        /// <summary>
        /// Fills a market price for a single order and returns the serialized dictionary. Tag 11
        /// "1"/"2" becomes BUY/SELL; any other value is passed on unchanged. Example: 72 "4", 14
        /// "0", 15 "101.5" sets 14 to "101.5". With 72 "2" and 14 "0", the gateway market price is
        /// fetched, then adjusted by the protection percentage in 486.
        /// </summary>
        private static string HandleMarketOrderforSBS(Dictionary<string, string> objDicRequest, SITemplate objTemplate)
        {

            string strReq = string.Empty;

            string strBuyOrSell = GenericMethods.FindDictionaryVal(objDicRequest, "11");
            string strScripCode = GenericMethods.FindDictionaryVal(objDicRequest, "7");
            string strInstrument = GenericMethods.FindDictionaryVal(objDicRequest, "31");
            string strOrderType = GenericMethods.FindDictionaryVal(objDicRequest, "72");
            string strPrice = GenericMethods.FindDictionaryVal(objDicRequest, "14");
            string strMarketProtectionPercentage = GenericMethods.FindDictionaryVal(objDicRequest, "486".Trim());

            string strTriggerPrice = GenericMethods.FindDictionaryVal(objDicRequest, "15");
            string strSegID = GenericMethods.FindDictionaryVal(objDicRequest, "1");

            string strProductType = GenericMethods.FindDictionaryVal(objDicRequest, "368");

            string strAction = GenericMethods.FindDictionaryVal(objDicRequest, "22");

            string strMktProtectionPerLeg = GenericMethods.FindDictionaryVal(objDicRequest, "460");


            strMarketProtectionPercentage = strMarketProtectionPercentage == "" ? "0" : strMarketProtectionPercentage;


            if (strBuyOrSell == "1")
            {
                strBuyOrSell = "BUY";
            }
            else if (strBuyOrSell == "2")
            {
                strBuyOrSell = "SELL";
            }

            // The same array instance is passed to the price lookup and then to
            // GetPriceWithMktProtectionPert, so anything the lookup stores in it is visible to the
            // protection step.
            string[] strMktProtectionPert = new string[2];
            // Only a zero price is replaced. Order types other than "2" and "4" keep the 0.
            if (Convert.ToDouble(strPrice) == 0)
            {
                if (strOrderType == "2")
                {
                    strPrice = GatewayManager.GetPriceforMktOrder(strBuyOrSell, strScripCode, strSegID, objTemplate.OFConString, objTemplate.OMConString, strMktProtectionPert, strInstrument);
                }
                else if (strOrderType == "4")
                {
                    strPrice = strTriggerPrice;
                }
            }

            // This test sits outside the zero-price check, so for type "2" the protection step
            // runs even when the client supplied a nonzero price.
            if (strOrderType == "2")
            {
                strPrice = GatewayManager.GetPriceWithMktProtectionPert(strPrice, Convert.ToDouble(strMarketProtectionPercentage), strMktProtectionPert, "", false);
            }
            // The computed price is written back only when tag 14 is present; otherwise it is
            // discarded.
            if (objDicRequest.ContainsKey("14"))
            {
                objDicRequest["14"] = strPrice;
            }

            // A second lookup fills tag 460 under the same 368 "B", action "3", 460-zero condition
            // that SendOrderRequest tests. It passes an empty instrument instead of tag 31.
            if (strProductType == "B")
            {
                if (strAction == "3" && Convert.ToDouble(strMktProtectionPerLeg) == 0)
                {
                    strMktProtectionPerLeg = GatewayManager.GetPriceforMktOrder(strBuyOrSell, strScripCode, strSegID, objTemplate.OFConString, objTemplate.OMConString, strMktProtectionPert, "");
                    strMktProtectionPerLeg = GatewayManager.GetPriceWithMktProtectionPert(strMktProtectionPerLeg, Convert.ToDouble(strMarketProtectionPercentage), strMktProtectionPert, "", false);

                    if (objDicRequest.ContainsKey("460"))
                    {
                        objDicRequest["460"] = strMktProtectionPerLeg;
                    }
                }
            }
            // Rejoins the dictionary as key=value pairs in its enumeration order, separated by
            // '|'. Example: {64:121, 14:101.5} gives "64=121|14=101.5|" before the strip below. An
            // empty dictionary gives "".
            StringBuilder strBuild = new StringBuilder();
            foreach (string strKey in objDicRequest.Keys)
            {
                strBuild.Append(strKey + "=" + objDicRequest[strKey] + "|");
            }
            strReq = strBuild.ToString();
            // LastIndexOf finds the separator just appended, so only that final '|' is removed.
            if (strReq.EndsWith("|"))
            {
                strReq = strReq.Substring(0, strReq.LastIndexOf("|"));
            }

            return strReq;

        }
        #endregion

        #region "SBS"

        /// <summary>
        /// Replaces the values in tags 472/473 with per-leg prices. The incoming values are passed
        /// to GetPriceforMktOrder in the argument position where other calls pass the scrip code.
        /// Both legs are priced with the same direction, taken from tag 11.
        /// </summary>
        private static string RetrieveSpreadLegPrices(Dictionary<string, string> objDicRequest, SITemplate objTemplate, bool bFetchToken =false)
        {

            string strReq = string.Empty;

            string strBuyOrSell = GenericMethods.FindDictionaryVal(objDicRequest, "11");
            string strScripCode = GenericMethods.FindDictionaryVal(objDicRequest, "7");


            string strSegID = GenericMethods.FindDictionaryVal(objDicRequest, "1");


          string strFIIPosName = GenericMethods.FindDictionaryVal(objDicRequest, "472");
            string strNRIPosName = GenericMethods.FindDictionaryVal(objDicRequest, "473");
            if (strBuyOrSell == "1")
            {
                strBuyOrSell = "BUY";
            }
            else if (strBuyOrSell == "2")
            {
                strBuyOrSell = "SELL";
            }

            // When bFetchToken is set, the leg values come from columns nFIILimit and nNRILimit of
            // the first row returned by GetSpreadTokens for scrip 7 and segment 1. A null dataset,
            // no tables or no rows keep the values from the request.
            if (bFetchToken == true)
            {

                DataSet spreadTokenDs = GatewayManager.GetSpreadTokens(strScripCode, strSegID, objTemplate.OMConString);
                //Get Spread Tokens


                if (spreadTokenDs != null)
                {
                    if (spreadTokenDs.Tables.Count > 0)
                    {
                        if (spreadTokenDs.Tables[0].Rows.Count > 0)
                        {
                            strFIIPosName = spreadTokenDs.Tables[0].Rows[0]["nFIILimit"].ToString();
                            strNRIPosName = spreadTokenDs.Tables[0].Rows[0]["nNRILimit"].ToString();
                        }
                    }

                }


            }

                    // Both lookups run regardless of which tags exist. A result is written back
                    // only when its tag is present.
                    string strLegPrice1 = GatewayManager.GetPriceforMktOrder(strBuyOrSell, strFIIPosName, strSegID, objTemplate.OFConString, objTemplate.OMConString);
                    string strLegPrice2 = GatewayManager.GetPriceforMktOrder(strBuyOrSell, strNRIPosName, strSegID, objTemplate.OFConString, objTemplate.OMConString);
                    if (objDicRequest.ContainsKey("472"))
                    {
                        objDicRequest["472"] = strLegPrice1;
                    }
                    if (objDicRequest.ContainsKey("473"))
                    {
                        objDicRequest["473"] = strLegPrice2;
                    }
           
            // Serializes the dictionary the same way as HandleMarketOrderforSBS, dropping only the
            // final '|'.
            StringBuilder strBuild = new StringBuilder();
            foreach (string strKey in objDicRequest.Keys)
            {
                strBuild.Append(strKey + "=" + objDicRequest[strKey] + "|");
            }
            strReq = strBuild.ToString();
            if (strReq.EndsWith("|"))
            {
                strReq = strReq.Substring(0, strReq.LastIndexOf("|"));
            }


            return strReq;


        }

        #endregion
        /// <summary>
        /// Method to fetch Market status
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="objResponse"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse GetMarketStatusResponse(string strRequest, WebGenericResponse objResponse, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Market status: after the session check, puts "64=110|" in front of the text from
            // FT.TradingBL.CommonMethods.GetMarketStatusResponse. A failed session sets the status
            // and code with no text. A null template leaves the response untouched, and exceptions
            // give NNSL167.
            string strMktStatusResponse = string.Empty;
            try
            {
                Dictionary<string, string> objDicRequest = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                if (objDicRequest.Count > 0)
                {
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    string strSessionId = GenericMethods.FindDictionaryVal(objDicRequest, "4");
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                    if (objTemplate != null)
                    {
                        int iErrorCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strSessionId, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            strMktStatusResponse = "64=110|" + FT.TradingBL.CommonMethods.GetMarketStatusResponse(objTemplate.OFConString);
                            objResponse.ResponseString = strMktStatusResponse;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrorCode;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL167");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "GetMarketStatusResponse", ex);
            }
            return objResponse;
        }


        /// <summary>
        /// Fetches interactive order messages by passing the whole request, the session id from tag
        /// 4 and a false recent-orders flag to DataFetcher.GetOrderMessages. The result is
        /// normalized through ProcessResponseForSL. There is no try/catch here, so parse and data
        /// errors propagate to the caller.
        /// </summary>
        public static WebGenericResponse SendInteractiveMessagesRequest(string strRequest, WebGenericResponse objResponse, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            Dictionary<string, string> objDicRequest = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
            string strSessionId = GenericMethods.FindDictionaryVal(objDicRequest, "4");

            bool b_recentOrders = false;
            WebGenericResponse resp = CommonMethods.ProcessResponseForSL(DataFetcher.GetOrderMessages(strRequest, strSessionId, b_recentOrders, ReqProduct, strOCTransactionId));

         

            // Copies four fields into the caller's object instead of returning a new one, because
            // ProcessCommRequest returns its own object and ignores this method's return value.
            objResponse.ByteData = resp.ByteData;
            objResponse.ResponseStatus = resp.ResponseStatus;
            objResponse.ResponseString = resp.ResponseString;
            objResponse.ResponseSLDataSet = resp.ResponseSLDataSet;


            // On success the text is replaced by a flattened form of table "0". Each row becomes
            // "64=198|Message=<Message Details>|TransactionDateTime=<Transaction Date
            // Time>|TransactionTime=<nTransactionTime>". On failure the text from
            // ProcessResponseForSL is kept.
            if (objResponse.ResponseStatus == true)
            {

                objResponse.ResponseString = "";
                for (int i = objResponse.ResponseSLDataSet.Tables["0"].Rows.Count, j = 0; j < i; j++)
                {
                    objResponse.ResponseString = objResponse.ResponseString + "64=198|Message=" + objResponse.ResponseSLDataSet.Tables["0"].Rows[j.ToString()]["Message Details"].ToString() + "|" +
                        "TransactionDateTime=" + objResponse.ResponseSLDataSet.Tables["0"].Rows[j.ToString()]["Transaction Date Time"].ToString() + "|" + "TransactionTime=" + objResponse.ResponseSLDataSet.Tables["0"].Rows[j.ToString()]["nTransactionTime"].ToString();

                    // Puts '$' only between rows. With i = 3 it is appended after rows 0 and 1 but
                    // not after row 2; with zero rows the text stays "".
                    if (j < (i - 1))
                    {
                        objResponse.ResponseString = objResponse.ResponseString + "$";
                    }
                }


              
            }

            return objResponse;
        }


        /// <summary>
        /// Method to fetch Auction status
        /// </summary>
        /// <param name="strRequest"></param>
        /// <param name="objResponse"></param>
        /// <param name="ReqProduct"></param>
        /// <param name="strOCTransactionId"></param>
        /// <returns></returns>
        public static WebGenericResponse GetAuctionStatusResponse(string strRequest, WebGenericResponse objResponse, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Auction status has the same shape as market status. It prefixes "64=265|" to
            // GetAllAuctionStatus and also reports NNSL167 on exception.
            string strMktStatusResponse = string.Empty;
            try
            {
                Dictionary<string, string> objDicRequest = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                if (objDicRequest.Count > 0)
                {
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    string strSessionId = GenericMethods.FindDictionaryVal(objDicRequest, "4");
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                    if (objTemplate != null)
                    {
                        int iErrorCode;
                        if (NetNetSession.CheckAndUpdateWCFSession(strSessionId, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            strMktStatusResponse = "64=265|" + FT.TradingBL.CommonMethods.GetAllAuctionStatus(objTemplate.OFConString);
                            objResponse.ResponseString = strMktStatusResponse;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL167");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "GetAuctionStatusResponse", ex);
            }
            return objResponse;
        }
        /// <summary>
        /// Index info uses only tag 5015 from the request. It asks for a fixed list of four
        /// '$'-joined tokens, and ResponseStatus is not set on success.
        /// </summary>
        public static WebGenericResponse GetIndexInfoResponse(string strRequest, WebGenericResponse objResponse)
        {
            try
            {
                Dictionary<string, string> objDicRequest = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objDicRequest.Count > 0)
                {
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                    if (objTemplate != null)
                    {
                        objResponse.ResponseString = GatewayManager.GetIndexSubscriptionResponse("26000" + "$" + "19000" + "$" + "323" + "$" + "103", objTemplate.OFConString);
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL151");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "GetIndexInfoResponse", ex);
            }
            return objResponse;
        }

        /// <summary>
        /// Builds the token list from the request instead of the fixed list used by
        /// GetIndexInfoResponse, then requests the same index subscription response.
        /// </summary>
        public static WebGenericResponse GetMoreIndexInfoResponse(string strRequest, WebGenericResponse objResponse)
        {
            string strTokenIDs = string.Empty;
            try
            {
                string[] strTestArr, strIndCodeArr;
                strTestArr = strRequest.Split("|".ToCharArray());
                for (int i = 0; i < strTestArr.Length; i++)
                {
                    // Only segments containing '$' are used. Piece [1] always exists then, because
                    // "a$" splits into ["a", ""]. Example: "p$q$r" passes "q" to FindValue with
                    // tag 7 and ignores "r". Each token is appended with a trailing '$'.
                    if (strTestArr[i].IndexOf("$") != -1)
                    {
                        strIndCodeArr = strTestArr[i].Split("$".ToCharArray());
                        strTokenIDs = strTokenIDs + CommonMethods.FindValue(strIndCodeArr[1], 7) + "$";
                    }
                }
                // If no segment contains '$', no lookup is made and the response is left
                // untouched.
                if (strTokenIDs.Length > 0)
                {
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strRequest, 5015));
                    if (objTemplate != null)
                    {
                        objResponse.ResponseString = GatewayManager.GetIndexSubscriptionResponse(strTokenIDs, objTemplate.OFConString);
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL151");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "GetMoreIndexInfoResponse", ex);
            }
            return objResponse;
        }
        /// <summary>
        /// Position conversion forwards the unchanged request to the template's OCMsmqpath queue;
        /// the dispatcher has already checked the session. ResponseString is never set.
        /// </summary>
        private static WebGenericResponse SendPosConvRequest(string strRequest, WebGenericResponse objResponse)
        {
            try
            {
                string strReq = strRequest;
                string strPosConvResponse = string.Empty;

                Dictionary<string, string> objDicRequest = strReq.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objDicRequest.Count > 0)
                {
                    string strReqType = GenericMethods.FindDictionaryVal(objDicRequest, "59");
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);

                    // Status is preset to false before the template check, so a null template or a
                    // queue result other than 0 returns false.
                    objResponse.ResponseStatus = false;
                    if (objTemplate != null)
                    {
                        int iResponseStatus = QueueHandler.WriteRequestToQueue(strReq, objTemplate.OCMsmqpath);
                        if (iResponseStatus == 0)
                        {
                            objResponse.ResponseStatus = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "SendPosConvRequest", ex);
            }



            return objResponse;
        }

        #region Margin Plus
        /// <summary>
        /// This method is used to submit Margin Plus Request
        /// </summary>
        /// <param name="strRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse SubmitMarginPlus(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Separate entry point that creates its own response. After the session check it
            // passes fifteen arguments to OrderEntry.FetchMarginPlusParams and stores the returned
            // text. Exceptions set status false without any text.
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {

                Dictionary<string, string> objDicRequest = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objDicRequest.Count > 0)
                {
                    string strScripCode = GenericMethods.FindDictionaryVal(objDicRequest, "7");
                    string strExchangeId = GenericMethods.FindDictionaryVal(objDicRequest, "1");
                    string strUserID = GenericMethods.FindDictionaryVal(objDicRequest, "29");
                    string strProductCode = GenericMethods.FindDictionaryVal(objDicRequest, "31");
                    string strStrategyCode = GenericMethods.FindDictionaryVal(objDicRequest, "32");
                    string strSecondaryCode1 = GenericMethods.FindDictionaryVal(objDicRequest, "33");
                    string strSecondaryCode2 = GenericMethods.FindDictionaryVal(objDicRequest, "34");
                    string strOltStrategyCode = GenericMethods.FindDictionaryVal(objDicRequest, "35");
                    string strOltMarginStrat = GenericMethods.FindDictionaryVal(objDicRequest, "399");
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                    string strBuyOrSell = GenericMethods.FindDictionaryVal(objDicRequest, "368");
                    // A blank 368 becomes "MP" before it is passed on.
                    if (strBuyOrSell.Trim() == "")
                    {
                        strBuyOrSell = "MP";
                    }

                    string strFromOptMargin = GenericMethods.FindDictionaryVal(objDicRequest, "5053");
                    // Whitespace-only 5053 becomes ""; any other value is kept as it is, so "  "
                    // turns into "".
                    strFromOptMargin = strFromOptMargin.Trim() == "" ? "" : strFromOptMargin;
                    string strIsOptionSpread = GenericMethods.FindDictionaryVal(objDicRequest, "5052");
                    bool bIsOptionSpread = true;
                    // Only "0" (after trimming) clears the option-spread flag. A blank value or
                    // "1" leaves it true.
                    if (strIsOptionSpread.Trim() == "0")
                    {
                        bIsOptionSpread = false;
                    }

                    string strSessionId = GenericMethods.FindDictionaryVal(objDicRequest, "4");
                    int iErrorCode;


                    if (objTemplate != null)
                    {
                        if (NetNetSession.CheckAndUpdateWCFSession(strSessionId, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            OrderEntry objOrderEntry = new OrderEntry();
                            objResponse.ResponseString = objOrderEntry.FetchMarginPlusParams(strScripCode, strExchangeId, strUserID, strProductCode, strStrategyCode, strSecondaryCode1, strSecondaryCode2, strOltStrategyCode, objTemplate.OMConString, objTemplate.OFConString, strOltMarginStrat, strBuyOrSell, bIsOptionSpread, strFromOptMargin, false);
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "SubmitMarginPlus", ex);
            }
            return objResponse;
        }


        /// <summary>
        /// This method is used to fetch Margin Plus parameters for options
        /// </summary>
        /// <param name="strRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse GetMarginPlusParamForOptions(string strRequest, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            // Reads tags 29, 31 and 33 as instrument, series expiry and segment. These are the
            // same tag numbers that SubmitMarginPlus reads as user, product code and secondary
            // code, so their meaning depends on the entry point. Only OMConString is passed on.
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {

                Dictionary<string, string> objDicRequest = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objDicRequest.Count > 0)
                {
                    string strScripCode = GenericMethods.FindDictionaryVal(objDicRequest, "7");
                    string strExchangeId = GenericMethods.FindDictionaryVal(objDicRequest, "1");
                    string strInstrument = GenericMethods.FindDictionaryVal(objDicRequest, "29");
                    string strSeriesExpiry = GenericMethods.FindDictionaryVal(objDicRequest, "31");
                    string strSegmentId = GenericMethods.FindDictionaryVal(objDicRequest, "33");
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    string strSessionId = GenericMethods.FindDictionaryVal(objDicRequest, "4");
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                    int iErrorCode;
                    if (objTemplate != null)
                    {
                        if (NetNetSession.CheckAndUpdateWCFSession(strSessionId, objTemplate, false, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            OrderEntry objOrderEntry = new OrderEntry();
                            objResponse.ResponseString = objOrderEntry.GetMarginPlusParamForOptions(strScripCode, strExchangeId, strInstrument, strSeriesExpiry, strSegmentId, objTemplate.OMConString);
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseStatus = false;
                            objResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "GetMarginPlusParamForOptions", ex);
            }
            return objResponse;
        }
        #endregion
        #region "Multi Leg Order"        
        /// <summary>
        /// Multi-leg order: tag 471 chooses the price layout, and the legs are indexed by the '$'
        /// pieces of tags 11 and 7. A leg price of "0" triggers a market lookup. Types other than
        /// "4", "5" and "6" are forwarded unchanged. The session was checked by the dispatcher.
        /// </summary>
        private static WebGenericResponse SendMultiLegOrderRequest(string strRequest, WebGenericResponse objResponse)
        {
            try
            {
                string strReq = strRequest;
                string strOrderStatus = string.Empty;
                Dictionary<string, string> objDicRequest = strReq.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                if (objDicRequest.Count > 0)
                {
                    string strReqType = GenericMethods.FindDictionaryVal(objDicRequest, "471");
                    string strRequestType = GenericMethods.FindDictionaryVal(objDicRequest, "59");
                    string strSessionId = GenericMethods.FindDictionaryVal(objDicRequest, "4");
                    string strTemplateId = GenericMethods.FindDictionaryVal(objDicRequest, "5015");
                    string strAction = GenericMethods.FindDictionaryVal(objDicRequest, "22");
                    SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);
                    string strPrice = GenericMethods.FindDictionaryVal(objDicRequest, "14");
                    string[] strArrBS = GenericMethods.FindDictionaryVal(objDicRequest, "11").Split('$'); //Multiple $ sep values for BS
                    string[] strArrToken = GenericMethods.FindDictionaryVal(objDicRequest, "7").Split('$'); //Multiple $ sep values for Token
                    string strLegPrice1 = string.Empty;
                    string strLegPrice2 = string.Empty;
                    string strLegPrice3 = string.Empty;

                    // Type "4" keeps leg prices in 472/473. Example: 472 "0", 473 "250.5", 11
                    // "1$2", 7 "100$200" looks up leg 1 as BUY for token 100, keeps 250.5, and
                    // writes both back. A zero leg price whose '$' piece is missing throws
                    // IndexOutOfRangeException, which gives "Order Failed".
                    if (strReqType == "4") //Check Multi Leg Type Spread
                    {
                        strLegPrice1 = GenericMethods.FindDictionaryVal(objDicRequest, "472");
                        strLegPrice2 = GenericMethods.FindDictionaryVal(objDicRequest, "473");

                        if (strLegPrice1 == "0")
                        {
                            strLegPrice1 = HandleMarketOrderforMultiLeg(objDicRequest, objTemplate, strLegPrice1, strArrBS[0], strArrToken[0]);
                        }
                        if (strLegPrice2 == "0")
                        {
                            strLegPrice2 = HandleMarketOrderforMultiLeg(objDicRequest, objTemplate, strLegPrice2, strArrBS[1], strArrToken[1]);
                        }
                        if (objDicRequest.ContainsKey("472"))
                        {
                            objDicRequest["472"] = strLegPrice1;
                        }
                        if (objDicRequest.ContainsKey("473"))
                        {
                            objDicRequest["473"] = strLegPrice2;
                        }

                        StringBuilder strBuild = new StringBuilder();
                        foreach (string strKey in objDicRequest.Keys)
                        {
                            strBuild.Append(strKey + "=" + objDicRequest[strKey] + "|");
                        }
                        strReq = strBuild.ToString();
                        if (strReq.EndsWith("|"))
                        {
                            strReq = strReq.Substring(0, strReq.LastIndexOf("|"));
                        }

                        // strRequest is reassigned in each of the three branches so that the queue
                        // write below sends the rebuilt text.
                        strRequest = strReq;
                    }
                    else if (strReqType == "5")
                    {
                        // Types "5" and "6" keep the prices in tag 14, joined by '$'. Fewer than
                        // two pieces (three for "6") throw and give "Order Failed". Extra pieces
                        // are ignored and then dropped by ReconstructPrice, so "a$b$c" for type 5
                        // becomes "a$b".
                        string[] strMlPrice = strPrice.Split('$');
                        strLegPrice1 = strMlPrice[0];
                        strLegPrice2 = strMlPrice[1];
                        if (strLegPrice1 == "0")
                        {
                            strLegPrice1 = HandleMarketOrderforMultiLeg(objDicRequest, objTemplate, strLegPrice1, strArrBS[0], strArrToken[0]);
                        }
                        if (strLegPrice2 == "0")
                        {
                            strLegPrice2 = HandleMarketOrderforMultiLeg(objDicRequest, objTemplate, strLegPrice2, strArrBS[1], strArrToken[1]);
                        }

                        strRequest = strReq = ReconstructPrice(objDicRequest, strReqType, strLegPrice1, strLegPrice2);
                    }
                    else if (strReqType == "6")
                    {
                        string[] strMlPrice = strPrice.Split('$');
                        strLegPrice1 = strMlPrice[0];
                        strLegPrice2 = strMlPrice[1];
                        strLegPrice3 = strMlPrice[2];
                        if (strLegPrice1 == "0")
                        {
                            strLegPrice1 = HandleMarketOrderforMultiLeg(objDicRequest, objTemplate, strLegPrice1, strArrBS[0], strArrToken[0]);
                        }
                        if (strLegPrice2 == "0")
                        {
                            strLegPrice2 = HandleMarketOrderforMultiLeg(objDicRequest, objTemplate, strLegPrice2, strArrBS[1], strArrToken[1]);
                        }
                        if (strLegPrice3 == "0")
                        {
                            strLegPrice3 = HandleMarketOrderforMultiLeg(objDicRequest, objTemplate, strLegPrice3, strArrBS[2], strArrToken[2]);
                        }
                        strRequest = strReq = ReconstructPrice(objDicRequest, strReqType, strLegPrice1, strLegPrice2, strLegPrice3);
                    }

                    if (strAction == "1")
                    {
                        strOrderStatus = "Order Submitted";
                    }
                    else if (strAction == "2")
                    {
                        strOrderStatus = "Order Submitted for modification";
                    }
                    else if (strAction == "3")
                    {
                        strOrderStatus = "Order Submitted for cancellation";

                    }


                    // With a null template nothing is queued and the response is left as received.
                    // This applies only when no price lookup has already thrown on that template.
                    if (objTemplate != null)
                    {
                        int iResponseStatus = QueueHandler.WriteRequestToQueue(strRequest, objTemplate.OCMsmqpath);

                        if (iResponseStatus == 0)
                        {
                            objResponse.ResponseString = "64=121|5022=" + strOrderStatus;
                            objResponse.ResponseStatus = true;
                        }
                        else
                        {
                            objResponse.ResponseString = "64=121|5022=Order Failed";
                            objResponse.ResponseStatus = false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                objResponse.ResponseString = "64=121|5022=Order Failed";
                objResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "SendMultiLegOrderRequest", ex);

            }
            return objResponse;
        }
        /// <summary>
        /// Returns the market price for one leg; the incoming strLegPrice is ignored and replaced.
        /// "1"/"2" becomes BUY/SELL. Unlike HandleMarketOrderforSBS, no protection percentage is
        /// applied, and the dictionary is not changed.
        /// </summary>
        private static string HandleMarketOrderforMultiLeg(Dictionary<string, string> objDicRequest, SITemplate objTemplate, string strLegPrice, string strBS, string strToken)
        {

            string strReq = string.Empty;
            string strProductType = GenericMethods.FindDictionaryVal(objDicRequest, "471");
            string strSegID = GenericMethods.FindDictionaryVal(objDicRequest, "1");
            string strOrderType = GenericMethods.FindDictionaryVal(objDicRequest, "72");
            if (strBS == "1")
            {
                strBS = "BUY";
            }
            else if (strBS == "2")
            {
                strBS = "SELL";
            }

            string[] strMktProtectionPert = new string[2];
            strLegPrice = GatewayManager.GetPriceforMktOrder(strBS, strToken, strSegID, objTemplate.OFConString, objTemplate.OMConString, strMktProtectionPert);
            return strLegPrice;

        }
        /// <summary>
        /// Writes the joined leg prices into tag 14 and serializes the dictionary. "5" joins two
        /// prices and any other type joins three. The default empty third leg would give "a$b$".
        /// Tag 14 is updated only when it is present.
        /// </summary>
        private static string ReconstructPrice(Dictionary<string, string> objDicRequest, string strLegType, string strLeg1Price, string strLeg2Price, string strLeg3Price = "")
        {
            string strReq = string.Empty;
            if (objDicRequest.ContainsKey("14"))
            {
                if (strLegType == "5")
                {
                    objDicRequest["14"] = strLeg1Price + "$" + strLeg2Price;
                }
                else
                {
                    objDicRequest["14"] = strLeg1Price + "$" + strLeg2Price + "$" + strLeg3Price;
                }
            }
            StringBuilder strBuild = new StringBuilder();
            foreach (string strKey in objDicRequest.Keys)
            {
                strBuild.Append(strKey + "=" + objDicRequest[strKey] + "|");
            }
            strReq = strBuild.ToString();
            // Drops only the final separator, as in the other rebuild helpers.
            if (strReq.EndsWith("|"))
            {
                strReq = strReq.Substring(0, strReq.LastIndexOf("|"));
            }
            return strReq;

        }
        #endregion


        #region Upload File Function

        /// <summary>
        /// This method is used to Upload 
        /// </summary>
        /// <param name="strRequest"></param>
        /// <returns></returns>
        public static WebGenericResponse UploadFile(string strRequest)
        {
            // Splits the input on '#': the text before it supplies header tags 59, 396 and 397,
            // and the text after it is the file content. Without a '#', strarr[1] throws and the
            // reply is NNSL146. Text after a second '#' is not included.
            WebGenericResponse objResponse = new WebGenericResponse();
            try
            {
                string strUploadReq = string.Empty;
                string[] strarr = strRequest.Split('#');
                strUploadReq = strarr[1];
                strRequest = strarr[0];

                Dictionary<string, string> objReq = strRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);
                string strRequestType = GenericMethods.FindDictionaryVal(objReq, "59");
                string strTriggerFlag = GenericMethods.FindDictionaryVal(objReq, "396");
                string strOrderFlag = GenericMethods.FindDictionaryVal(objReq, "397");

                DataSet dsUploadResponse = new BulkOrderEntry().UploadBulkOrderFileForHTML(strUploadReq, strRequestType, strTriggerFlag, strOrderFlag, true,false);

                DataSet returnDS = new DataSet();

                if (dsUploadResponse != null)
                {
                    // Copy is needed because a DataTable that already belongs to dsUploadResponse
                    // cannot be added to another DataSet. If table 0 or table 1 is missing, the
                    // error gives NNSL146.
                    DataTable dtFileOrders = dsUploadResponse.Tables[0].Copy();
                    DataTable dtHeader = dsUploadResponse.Tables[1].Copy();
                    returnDS.Tables.Add(dtFileOrders);
                    returnDS.Tables.Add(dtHeader);

                    // returnDS goes through CommonMethods.GetSLDataSet and is then serialized into
                    // ResponseString by GetJSONString.
                    CommonMethods.GetSLDataSet(returnDS);
                    objResponse.ResponseString = CommonMethods.GetJSONString(returnDS);
                    objResponse.ResponseStatus = true;
                }

                else
                {
                    // A null result from the bulk upload gives this fixed message with status
                    // false.
                    objResponse.ResponseStatus = false;
                    objResponse.ResponseString = "Invalid text in file.Please check the input values";
                }
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                objResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL146");
                ErrorLogInfo.WriteWCFErrorLog("CommDataFetcher.cs", "UploadFile", ex);
            }
            return objResponse;
        }

        #endregion


        #endregion

    }
}
