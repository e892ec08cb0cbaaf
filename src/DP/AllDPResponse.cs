/*
 * Turns depository-participant bank responses into rows in the DP gateway database and into
 * allocation requests for the manager found by stp_GetDPOMSDetails. ProcessDPResponse maps a bank
 * id to a parser type and lets clsDPResponse parse the posted fields. It then reads a PNB
 * delimited string, FED fixed-width balances or one of several XML layouts into a DataTable;
 * ProcessINGResponse does the same for raw ING XML. Each table goes to InsertDPHoldingView,
 * InsertDPHoldResponse, InsertDPReleaseResponse or InsertDPUCOHoldSyncResponse, which resolve the
 * client through stp_GetODINDPGatewayDetails and write row by row, chaining into
 * InsertDPBankResponse, SendResponseToManager and UpdateDPResponseStatus. These methods share the
 * dfDPResp fetcher and the lazily built objUser, and the processing and insert methods catch and
 * log their own exceptions instead of throwing.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using FT.GenericBL;
using GenericDBManipulation;
using FT.TradingBL;
using FT.Constant;
namespace WEBBL.DP
{
    using DataFetcher = GenericDBManipulation.DataFetcher;
    /// <summary>
    /// Keeps no per-response state apart from the two fields and two properties below, so one
    /// instance can handle several responses in turn. The objUser built for the first response is
    /// kept, however, and serves every later call on the same instance.
    /// </summary>
    public class AllDPResponse
    {
        /// <summary>
        /// Fetcher shared by every database step. Each method assigns a new DataFetcher before use
        /// and closes it in its finally block. After a nested call such as InsertDPBankResponse or
        /// SendResponseToManager returns, this field points at the fetcher that call created. Those
        /// calls use the DP gateway connection string, which is the one the insert loops need, so
        /// later iterations still reach the same database.
        /// </summary>
        private DataFetcher dfDPResp = null;
        /// <summary>
        /// Created on first need from the response's UserId and GroupId and never reset. Its
        /// OMConString, UserCode and OMIP therefore come from whichever response this instance
        /// handled first.
        /// </summary>
        private User objUser = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public AllDPResponse()
        {
        }

        #region Properties

        /// <summary>
        /// Copied into RespBatchId by ProcessINGResponse and sent as BatchId in the ING hold query
        /// string. It must be set before ProcessINGResponse runs: InsertDPHoldResponse calls Trim
        /// on it for ING, and that throws when it is null.
        /// </summary>
        public string ReqBatchId { get; set; }
        /// <summary>
        /// Passed unchanged as the last argument of every DPAllocDeallocRequest call made by
        /// SendResponseToManager.
        /// </summary>
        public string SITemplateID { get; set; }

        #endregion Properties

        /// <summary>
        /// GetValue method
        /// </summary>
        /// <param name="pcolQueryString"></param>
        /// <param name="strpName"></param>
        /// <returns></returns>
        public string GetValue(NameValueCollection pcolQueryString, string strpName)
        {
            // NameValueCollection returns null for an absent key and joins repeated values for one
            // key with commas. A null here later makes XmlDocument.LoadXml throw, and the callers'
            // catch blocks log that.
            return pcolQueryString[strpName];
        }

        /// <summary>
        /// ProcessDPPNBCNTResponse Method
        /// </summary>
        /// <param name="strBankId"></param>
        /// <param name="colpResponse"></param>
        /// <returns></returns>
        public clsDPResponse ProcessDPPNBCNTResponse(string strBankId, NameValueCollection colpResponse)
        {
            try
            {
                // Only PNB gets parser type 1; every other bank id, null included, is parsed with
                // type 0. The parsed object is returned as it is, and nothing is written to the
                // database by this method.
                string strParserType = "0";

                if (strBankId == "PNB")
                {
                    strParserType = "1";    //PNB - New Mehthod
                }
                
                // FormResponse receives the raw posted collection together with the parser type
                // and bank id, so the same collection can be parsed differently per bank.
                clsDPResponse  objDPResponse = new clsDPResponse();
                objDPResponse.FormResponse(colpResponse, strParserType, strBankId);
                return objDPResponse;
                
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "ProcessDPPNBCNTResponse", ex);
                // Callers see a parse failure only as a null return; the exception itself goes to
                // the WCF error log.
                return null;
                
            }
        }

        /// <summary>
        /// ProcessDPResponse Method
        /// </summary>
        /// <param name="strBankId"></param>
        /// <param name="colpResponse"></param>
        /// <param name="objDPRequest"></param>
        public void ProcessDPResponse(string strBankId, NameValueCollection colpResponse, clsDPSendRequest objDPRequest)
        {
            try
            {
                // Bank ids map to parser types 1 to 15, and an id not in the chain keeps type 0.
                // Types 0 and 4 match none of the branches below, so for them the response is
                // parsed and nothing is stored. ProcessINGResponse is the method that stores ING
                // data.
                string strParserType = "0";

                if (strBankId == "PNB")
                {
                    strParserType = "1";    //PNB - New Mehthod
                }
                else if(strBankId == "BOM")
                {
                    strParserType = "2";   //BOM
                }
                else if (strBankId == "FED")
                {
                    strParserType = "3";   //FED
                }
                else if (strBankId == "ING")
                {
                    strParserType = "4";   //ING
                }
                else if (strBankId == "SIB")
                {
                    strParserType = "5";   //SIB
                }
                else if (strBankId == "CBI")
                {
                    strParserType = "6";   //CBI
                }
                else if (strBankId == "OBC")
                {
                    strParserType = "7";   //OBC
                }
                else if (strBankId == "HDFC")
                {
                    strParserType = "8";   // HDFC
                }
                else if (strBankId == "ANDHRA")
                {
                    strParserType = "9";   // Andhra
                }
                else if (strBankId == "UBI")
                {
                    strParserType = "10";   // UBI
                }
                else if (strBankId == Constants.C_S_BANK_ID_UCOHOLDSYNC)
                {
                    strParserType = "11";   // UCO
                }
                else if (strBankId == "BOB")
                {
                    strParserType = "12";   // BOB
                }
                else if (strBankId == "AXISNSDL")
                {
                    strParserType = "13";   // AXIS NSDL
                }
                else if (strBankId == "AXISCDSL")
                {
                    strParserType = "14";   // AXIS CDSL
                }
                else if (strBankId == "SHCIL")
                {
                    strParserType = "15";   // SHCIL
                }
                clsDPResponse objDPResponse = new clsDPResponse();
                // Parsing happens once, here, with the chosen parser type. The branches below then
                // choose their path from the parser type and from MessageValue, MessageType and
                // Result on the parsed object.
                objDPResponse.FormResponse(colpResponse, strParserType, strBankId);

                //PNB
                if (strParserType == "1")
                {
                    // Undoes URL encoding left in the PNB result: the double-encoded (%252C,
                    // %257C) and single-encoded (%2C, %7C) forms of comma and pipe, plus '+' as a
                    // space. For example "A%2CB+C%7CD" becomes "A,B C|D", ready for the pipe and
                    // comma splits below.
                    objDPResponse.Result = objDPResponse.Result.Replace("%252C", ",");
                    objDPResponse.Result = objDPResponse.Result.Replace("%257C", "|");
                    objDPResponse.Result = objDPResponse.Result.Replace("+", " ");
                    objDPResponse.Result = objDPResponse.Result.Replace("%2C", ",");
                    objDPResponse.Result = objDPResponse.Result.Replace("%7C", "|");

                    //Holding View
                    if (objDPResponse.MessageValue == 6)
                    {
                        // A blank result still calls InsertDPHoldingView, with an empty table and
                        // flag N. The client lookup and the response query string still run, but
                        // no holding rows are written.
                        if (objDPResponse.Result.Trim() != "")
                        {
                            // Rows are separated by '|' and fields by ','. Each row needs at least
                            // five fields or the indexing below throws; the outer catch then logs
                            // the whole response and no row is stored. A trailing '|' produces an
                            // empty last row whose Split gives a single field, so it fails the
                            // same way.
                            string[] arrRows = objDPResponse.Result.Split('|');
                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("ScripName", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("FreeQty", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("BlockedQty", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("AvailableQty", typeof(int)));
                            if (strBankId == "SIB")
                            {
                                dtHoldings.Columns.Add(new DataColumn("decHoldPrice", typeof(decimal)));
                            }
                            DataRow dr;

                            for (int i = 0; i < arrRows.Length; i++)
                            {
                                dr = dtHoldings.NewRow();
                                string[] arr = arrRows[i].ToString().Split(',');
                                string strISIN = arr[0].ToString().Trim();
                                string strScripName = arr[1].ToString().Trim();
                                string strFreeQty = arr[2].ToString().Trim();
                                string strBlockedQty = arr[3].ToString().Trim();
                                string strAvailableQty = arr[4].ToString().Trim();
                                string strSIBHoldPrice = string.Empty;
                                if (strBankId == "SIB")
                                {
                                   strSIBHoldPrice = arr[5].ToString().Trim();
                                }
                                // Quantities default to 0 when Validation.IsNumeric rejects the
                                // text, so a row with a blank quantity is stored with 0 rather
                                // than dropped.
                                int iFreeQty = 0;
                                int iBlockedQty = 0;
                                int iAvailableQty = 0;
                                decimal decSIBHoldPrice = 0;
                                if (Validation.IsNumeric(strFreeQty))
                                {
                                    iFreeQty = Convert.ToInt32(strFreeQty);
                                }
                                if (Validation.IsNumeric(strBlockedQty))
                                {
                                    iBlockedQty = Convert.ToInt32(strBlockedQty);
                                }
                                if (Validation.IsNumeric(strAvailableQty))
                                {
                                    iAvailableQty = Convert.ToInt32(strAvailableQty);
                                }
                                if (strBankId == "SIB" && Validation.IsNumeric(strSIBHoldPrice))
                                {
                                    decSIBHoldPrice =Convert.ToDecimal( strSIBHoldPrice);;
                                }
                                // Values go in as parsed. FreeQty, BlockedQty and AvailableQty are
                                // the third, fourth and fifth fields unchanged, unlike the XML
                                // branches below, which recompute them from two source figures.
                                dr["ISIN"] = strISIN;
                                dr["ScripName"] = strScripName;
                                dr["FreeQty"] = iFreeQty;
                                dr["BlockedQty"] = iBlockedQty;
                                dr["AvailableQty"] = iAvailableQty;
                                if (strBankId == "SIB")
                                {
                                    dr["decHoldPrice"] = decSIBHoldPrice;
                                }
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }
                            // Flag Y tells InsertDPHoldingView to write the rows; the table is
                            // passed even if every quantity parsed to 0.
                            InsertDPHoldingView(objDPResponse, dtHoldings, "Y");
                        }
                        else
                        {
                            DataTable dtHoldings = new DataTable();
                            InsertDPHoldingView(objDPResponse, dtHoldings, "N");
                        }
                    }
                    //Hold / Release Response
                    else if (objDPResponse.MessageValue == 3 || objDPResponse.MessageValue == 4)
                    {
                        if (objDPResponse.Result.Trim() != "")
                        {
                            // Each row is ISIN, quantity sent, status and quantity received.
                            // Convert.ToBoolean accepts only "true" or "false" in any case, so
                            // status text such as "1" throws. The whole response is then logged
                            // and dropped, including rows that parsed earlier.
                            string[] arrRows = objDPResponse.Result.Split('|');
                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("QtySent", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("Status", typeof(bool)));
                            dtHoldings.Columns.Add(new DataColumn("QtyReceived", typeof(int)));
                            DataRow dr;

                            for (int i = 0; i < arrRows.Length; i++)
                            {
                                dr = dtHoldings.NewRow();
                                string[] arr = arrRows[i].ToString().Split(',');
                                string strISIN = arr[0].ToString().Trim();
                                string strQtySent = arr[1].ToString().Trim();
                                bool blnStatus = Convert.ToBoolean(arr[2]);
                                string strQtyReceived = arr[3].ToString().Trim();
                                int iQtySent = 0;
                                int iQtyReceived = 0;
                                if (Validation.IsNumeric(strQtySent))
                                {
                                    iQtySent = Convert.ToInt32(strQtySent);
                                }
                                if (Validation.IsNumeric(strQtyReceived))
                                {
                                    iQtyReceived = Convert.ToInt32(strQtyReceived);
                                }
                                dr["ISIN"] = strISIN;
                                dr["QtySent"] = iQtySent;
                                dr["Status"] = blnStatus;
                                dr["QtyReceived"] = iQtyReceived;
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }
                            // MessageValue 3 is routed to the hold insert and 4 to the release
                            // insert. The test is repeated here because the table-building code
                            // above serves both message values.
                            if (objDPResponse.MessageValue == 3)
                            {
                                InsertDPHoldResponse(objDPResponse, dtHoldings, "Y");
                            }
                            else
                            {
                                InsertDPReleaseResponse(objDPResponse, dtHoldings, "Y");
                            }
                        }
                        else
                        {
                            // With no result text, an empty table and flag N still reach the hold
                            // or release method. Its client lookup and response query string run,
                            // but no holding update or bank response is written.
                            DataTable dtHoldings = new DataTable();
                            if (objDPResponse.MessageValue == 3)
                            {
                                InsertDPHoldResponse(objDPResponse, dtHoldings, "N");
                            }
                            else
                            {
                                InsertDPReleaseResponse(objDPResponse, dtHoldings, "N");
                            }
                        }
                    }
                }
                //BOM/SIB/CBI
                else if (strParserType == "2" || strParserType == "5" || strParserType == "6" || strParserType == "7" || strParserType == "9" || strParserType == "10")
                {
                    // Parser types 2, 5, 6, 7, 9 and 10 (BOM, SIB, CBI, OBC, ANDHRA, UBI) share
                    // one XML layout carried in the ResponseParameter field. A missing field or
                    // malformed XML makes LoadXml throw, and nothing is stored.
                    string strClientKey = string.Empty;

                    string strResponseXML = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmlResponse = new XmlDocument();
                    xmlResponse.LoadXml(strResponseXML);
                    // DPBankId is set from the caller's bank id so that the insert methods below
                    // choose their bank-specific SQL arguments and query strings.
                    objDPResponse.DPBankId = strBankId;

                    //Holding View
                    if (objDPResponse.MessageType == "HDRP")
                    {
                        // HDRP is handled as a holding view here, and HARP and HRRP below as hold
                        // and release responses. Any other message type falls through without
                        // storing anything.
                        if (objDPResponse.Result != "")
                        {
                            // The client key comes from the first CLIKEY element in the document.
                            // Its first 8 characters become DPBenificiaryId and the remainder
                            // becomes ClientId, so a key "1234567800000042" gives "12345678" and
                            // "00000042". A key shorter than 8 characters, or no CLIKEY element at
                            // all, throws, and the response is logged and dropped.
                            strClientKey = ((XmlElement)xmlResponse.GetElementsByTagName("CLIKEY")[0]).InnerText.Trim();
                            objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                            objDPResponse.ClientId = strClientKey.Substring(8);

                            // Runs only after ClientId is set, so it sees the split value.
                            // InsertDPHoldingView then starts from the UserId and GroupId held on
                            // this object.
                            objDPResponse.SetDPUserDetails(objDPResponse.ClientId, "", "");

                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("ScripName", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("FreeQty", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("BlockedQty", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("AvailableQty", typeof(int)));
                            // SIB rows carry an extra PRICE column. InsertDPHoldingView detects it
                            // by name and appends the price as a trailing procedure argument.
                            if (strBankId == "SIB") 
                            {
                                dtHoldings.Columns.Add(new DataColumn("PRICE", typeof(decimal)));
                            }
                            DataRow dr;
                            int iFreeQty = 0;
                            int iBlockedQty = 0;
                            decimal decSIBHoldPrice = 0;
                            string strISIN = string.Empty;
                            string strScripName = string.Empty;
                            string strFreeQty = string.Empty;
                            string strBlockedQty = string.Empty;
                            string strSIBHoldPrice = string.Empty;
                            // One table row per HDRPDTL element. Each element must contain
                            // ISIN_CODE, ISIN_NAME, QUANTITY and TOT_BLOCK_QTY, plus PRICE for
                            // SIB; otherwise the [0] lookup returns null and InnerText throws.
                            foreach (XmlNode node in xmlResponse.GetElementsByTagName("HDRPDTL"))
                            {
                                dr = dtHoldings.NewRow();
                                XmlElement HDRPDTL = (XmlElement)node;
                                strISIN = HDRPDTL.GetElementsByTagName("ISIN_CODE")[0].InnerText;
                                strScripName = HDRPDTL.GetElementsByTagName("ISIN_NAME")[0].InnerText;
                                strFreeQty = HDRPDTL.GetElementsByTagName("QUANTITY")[0].InnerText;
                                strBlockedQty = HDRPDTL.GetElementsByTagName("TOT_BLOCK_QTY")[0].InnerText;
                                if (strBankId == "SIB")
                                {
                                    strSIBHoldPrice = HDRPDTL.GetElementsByTagName("PRICE")[0].InnerText;
                                }

                                // The counters are declared outside the loop, so they are reset
                                // for every element. Without this, a non-numeric quantity would
                                // silently reuse the previous element's value.
                                iFreeQty = 0;
                                iBlockedQty = 0;
                                decSIBHoldPrice = 0;
                                if (Validation.IsNumeric(strFreeQty))
                                {
                                    // Quantities go through double first so that decimal text such
                                    // as "100.000" is accepted. Convert.ToInt32 then rounds half
                                    // to even, so "2.5" becomes 2 and "3.5" becomes 4.
                                    iFreeQty = Convert.ToInt32(Convert.ToDouble( strFreeQty));
                                }
                                if (Validation.IsNumeric(strBlockedQty))
                                {
                                    iBlockedQty = Convert.ToInt32(Convert.ToDouble(strBlockedQty));
                                }
                                if (strBankId == "SIB" && Validation.IsNumeric(strSIBHoldPrice))
                                {
                                    decSIBHoldPrice = Convert.ToDecimal(Convert.ToDouble(strSIBHoldPrice)); ;
                                }
                                dr["ISIN"] = strISIN;
                                dr["ScripName"] = strScripName;
                                // QUANTITY lands in AvailableQty and the sum of QUANTITY and
                                // TOT_BLOCK_QTY lands in FreeQty. For QUANTITY 100 and
                                // TOT_BLOCK_QTY 20 the row holds FreeQty 120, BlockedQty 20 and
                                // AvailableQty 100.
                                dr["FreeQty"] = iFreeQty + iBlockedQty;
                                dr["BlockedQty"] = iBlockedQty;
                                dr["AvailableQty"] = iFreeQty;
                                if (strBankId == "SIB")
                                {
                                    dr["PRICE"] = decSIBHoldPrice;
                                }
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }
                            // Flag Y is passed even when no HDRPDTL element was found. In that
                            // case the table is empty and no holding statement runs.
                            InsertDPHoldingView(objDPResponse, dtHoldings, "Y");
                        }
                        else
                        {
                            DataTable dtHoldings = new DataTable();
                            InsertDPHoldingView(objDPResponse, dtHoldings, "N");
                        }
                    }
                    // Hold / Release Response
                    else if (objDPResponse.MessageType == "HARP" || objDPResponse.MessageType == "HRRP")
                    {
                        if (objDPResponse.Result != "")
                        {
                            // Hold and release rows add ResponseCode and ResponseDesc to the four
                            // PNB columns. HARP reads HARPDTL elements and HRRP reads HRRPDTL
                            // elements.
                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("QtySent", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("Status", typeof(bool)));
                            dtHoldings.Columns.Add(new DataColumn("QtyReceived", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("ResponseCode", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("ResponseDesc", typeof(string)));
                            
                            XmlNodeList xmlLstNode = null;
                            if (objDPResponse.MessageType == "HARP")
                            {
                                xmlLstNode = xmlResponse.GetElementsByTagName("HARPDTL");
                            }
                            else if (objDPResponse.MessageType == "HRRP")
                            {
                                xmlLstNode = xmlResponse.GetElementsByTagName("HRRPDTL");
                            }
                            DataRow dr;
                            int iQtySent = 0;
                            int iQtyReceived = 0;
                            bool blnStatus = false;
                            string strISIN = string.Empty;
                            string strQtySent = string.Empty;
                            string strRespCd = string.Empty;
                            string strResDesc = string.Empty;
                            string strQtyReceived = string.Empty;
                            string strDPRef = string.Empty;
                            string strBOSRef = string.Empty;
                            // The client key and both reference numbers are overwritten for every
                            // element, so after the loop they hold the values of the last element.
                            // With no detail elements the key stays empty, and the Substring(0, 8)
                            // below throws.
                            foreach (XmlNode node in xmlLstNode)
                            {
                                dr = dtHoldings.NewRow();
                                XmlElement HARPDTL = (XmlElement)node;
                                strISIN = HARPDTL.GetElementsByTagName("ISIN")[0].InnerText;
                                strQtySent = HARPDTL.GetElementsByTagName("REQQTY")[0].InnerText;
                                strRespCd = HARPDTL.GetElementsByTagName("RESPCD")[0].InnerText;
                                strResDesc = HARPDTL.GetElementsByTagName("RESPDESC")[0].InnerText;
                                strQtyReceived = HARPDTL.GetElementsByTagName("RESPQTY")[0].InnerText;
                                strClientKey = HARPDTL.GetElementsByTagName("CLIKEY")[0].InnerText;
                                strBOSRef = HARPDTL.GetElementsByTagName("BOS_REF_NO")[0].InnerText;
                                strDPRef = HARPDTL.GetElementsByTagName("DP_REF_NO")[0].InnerText;

                                iQtySent = 0;
                                iQtyReceived = 0;
                                blnStatus = false;
                                if (Validation.IsNumeric(strQtySent))
                                {
                                    iQtySent = Convert.ToInt32(Convert.ToDouble(strQtySent));
                                }
                                if (Validation.IsNumeric(strQtyReceived))
                                {
                                    iQtyReceived = Convert.ToInt32(Convert.ToDouble(strQtyReceived));
                                }
                                // Only the exact code "0000" marks a row successful. Any other
                                // code, blank included, gives Status false, which sends the row
                                // down the failure path of the hold or release insert.
                                if (strRespCd == "0000")
                                {
                                    blnStatus = true;
                                }
                                dr["ISIN"] = strISIN;
                                dr["QtySent"] = iQtySent;
                                dr["Status"] = blnStatus;
                                dr["QtyReceived"] = iQtyReceived;
                                dr["ResponseCode"] = strRespCd;
                                dr["ResponseDesc"] = strResDesc;
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }

                            // The key is split only after the loop: 8 characters go to
                            // DPBenificiaryId and the rest to ClientId. The last element's BOS and
                            // DP reference numbers become TransactionReferenceNo and BankRefNo,
                            // which InsertDPBankResponse and SendResponseToManager use later.
                            objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                            objDPResponse.ClientId = strClientKey.Substring(8);
                            objDPResponse.TransactionReferenceNo = strBOSRef;
                            objDPResponse.BankRefNo = strDPRef;
                            
                            objDPResponse.SetDPUserDetails(objDPResponse.ClientId, "", "");
                            
                            if (objDPResponse.MessageType == "HARP")
                            {
                                InsertDPHoldResponse(objDPResponse, dtHoldings, "Y");
                            }
                            else
                            {
                                InsertDPReleaseResponse(objDPResponse, dtHoldings, "Y");
                            }
                           
                        }
                        else
                        {
                            // Only HARP or HRRP reach this else, so exactly one of the two calls
                            // runs with the empty table.
                            DataTable dtHoldings = new DataTable();
                            if (objDPResponse.MessageType == "HARP")
                            {
                                InsertDPHoldResponse(objDPResponse, dtHoldings, "N");
                            }
                            else if (objDPResponse.MessageType == "HRRP")
                            {
                                InsertDPReleaseResponse(objDPResponse, dtHoldings, "N");
                            }
                        }
                    }
                }
                // UCO
                else if (strParserType == "11")
                {
                    string strClientKey = string.Empty;

                    // The UCO response XML is read from the XML field, not from ResponseParameter.
                    string strResponseXML = GetValue(colpResponse, "XML");
                    XmlDocument xmlResponse = new XmlDocument();
                    xmlResponse.LoadXml(strResponseXML);
                    objDPResponse.DPBankId = strBankId;
                    // MessageValue is forced to 1 here. This value is later passed to
                    // stp_InsertDPUCOHoldSyncResponse and to stp_InsertDPBankRequest.
                    objDPResponse.MessageValue = 1;//UCO
                    //Hold / Release Response
                    if (objDPResponse.MessageType == "HDRP")
                    {
                        // Only HDRP is handled for UCO, and only when Result is non-empty. Any
                        // other message type or a blank result stores nothing and, unlike the
                        // other branches, makes no call with an empty table.
                        if (objDPResponse.Result != "")
                        {
                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("QtySent", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("Status", typeof(bool)));
                            dtHoldings.Columns.Add(new DataColumn("QtyReceived", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("ResponseCode", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("ResponseDesc", typeof(string)));

                            XmlNodeList xmlLstNode = null;
                            // Each HDRPDTL element gives one row. BLOCK_QTY is read twice, once as
                            // quantity sent and once as quantity received, so the two columns
                            // always match.
                            xmlLstNode = xmlResponse.GetElementsByTagName("HDRPDTL");

                            DataRow dr;
                            int iHoldQty = 0;
                            int iHoldRespQty = 0;
                            bool blnStatus = false;
                            string strISIN = string.Empty;
                            string strHoldQty = string.Empty;
                            string strRespCd = string.Empty;
                            string strResDesc = string.Empty;
                            string strQtyReceived = string.Empty;
                            foreach (XmlNode node in xmlLstNode)
                            {
                                dr = dtHoldings.NewRow();
                                XmlElement HDRPDTL = (XmlElement)node;
                                strISIN = HDRPDTL.GetElementsByTagName("ISIN_CODE")[0].InnerText;
                                strHoldQty = HDRPDTL.GetElementsByTagName("BLOCK_QTY")[0].InnerText;
                                // The response code is fixed to "0000", so every UCO row has
                                // Status true. ResponseDesc stays empty because it is never read
                                // from the element.
                                strRespCd = "0000";//UCO
                                strQtyReceived = HDRPDTL.GetElementsByTagName("BLOCK_QTY")[0].InnerText;

                                iHoldQty = 0;
                                iHoldRespQty = 0;
                                blnStatus = false;
                                if (Validation.IsNumeric(strHoldQty))
                                {
                                    iHoldQty = Convert.ToInt32(Convert.ToDouble(strHoldQty));
                                }
                                if (Validation.IsNumeric(strQtyReceived))
                                {
                                    iHoldRespQty = Convert.ToInt32(Convert.ToDouble(strQtyReceived));
                                }
                                if (strRespCd == "0000")
                                {
                                    blnStatus = true;
                                }
                                dr["ISIN"] = strISIN;
                                dr["QtySent"] = iHoldQty;
                                dr["Status"] = blnStatus;
                                dr["QtyReceived"] = iHoldRespQty;
                                dr["ResponseCode"] = strRespCd;
                                dr["ResponseDesc"] = strResDesc;
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }
                            // UCO rows go to InsertDPUCOHoldSyncResponse rather than to the hold
                            // insert. That method writes both the holding view and the hold
                            // record.
                            InsertDPUCOHoldSyncResponse(objDPResponse, dtHoldings, "Y");

                        }
                    }
                }
                //FED
                else if (strParserType == "3")
                {
                    objDPResponse.DPBankId = "FED";
                    // FED replaces the parsed Result with the raw ResponseParameter text. A
                    // missing field leaves it null, the Trim below throws, and the response is
                    // logged and dropped.
                    objDPResponse.Result = GetValue(colpResponse, "ResponseParameter");
                    if (objDPResponse.Result.Trim().Length > 0)
                    {
                        // A non-empty result code other than "000" is only logged, together with
                        // its text from GetResponseErrorDesc, and no table is built. An empty code
                        // is treated the same as "000".
                        if (objDPResponse.strResultCode.Length > 0 && objDPResponse.strResultCode != "000")
                        {
                            ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** ProcessDPResponse" + GetResponseErrorDesc(objDPResponse.strResultCode));
                        }
                        else
                        {
                            //Holding View
                            if (objDPResponse.MessageType == "BITB206A")
                            {

                                DataTable dtHoldings = new DataTable();
                                dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                                dtHoldings.Columns.Add(new DataColumn("ScripName", typeof(string)));
                                dtHoldings.Columns.Add(new DataColumn("FreeQty", typeof(int)));
                                dtHoldings.Columns.Add(new DataColumn("BlockedQty", typeof(int)));
                                dtHoldings.Columns.Add(new DataColumn("AvailableQty", typeof(int)));

                                // BITB206A is handled as the FED holding view, built from the
                                // fixed-width MulScripsBal text. When that text is empty, nothing
                                // is stored, not even an empty table.
                                if (objDPResponse.MulScripsBal.Length > 0)
                                {
                                    DataRow drRow = null;
                                    int intFreeQty = 0, intBlockQty = 0, intAvaiableQty = 0;
                                    string[] strvalues = null;
                                    string strSign = string.Empty, strBlockedQty = string.Empty, strQuantityAffected = string.Empty;
                                    string strValue = objDPResponse.MulScripsBal;
                                    // MulScripsBal is read in 80-character records. Integer
                                    // division drops any trailing partial record, so a
                                    // 200-character value yields 2 records and ignores its last 40
                                    // characters.
                                    int iLength = strValue.Length / 80;
                                    StringBuilder sbISINXML = new StringBuilder("<ISINs>");
                                    for (int irLen = 0; irLen < iLength; irLen++)
                                    {
                                        // Each record splits on '|' into the ISIN and two quantity
                                        // fields. A record with fewer than three parts makes the
                                        // indexing below throw.
                                        strvalues = strValue.Substring(irLen * 80, 80).Split('|');
                                        intFreeQty = 0;
                                        intBlockQty = 0;

                                        // Each ISIN is also appended to an ISINs XML list, so all
                                        // scrip names can be fetched with one procedure call after
                                        // the loop.
                                        sbISINXML.Append("<ISIN><Value>" + strvalues[0].Trim() + "</Value></ISIN>");
                                        strQuantityAffected = strvalues[1];
                                        // Each quantity field is a 2-character code followed by 14
                                        // digits. Code "11" sets the free quantity, "BO" sets the
                                        // blocked quantity, and other codes are ignored. With "11"
                                        // followed by "00000000000500" and "BO" followed by
                                        // "00000000000100", the row gets free 500, blocked 100 and
                                        // available 400. Substring(2, 14) throws when a field is
                                        // shorter than 16 characters.
                                        strSign = strQuantityAffected.Substring(0, 2);
                                        if (Validation.IsNumeric(strQuantityAffected.Substring(2, 14)))
                                        {
                                            if (strSign == "11")
                                            {
                                                intFreeQty = Convert.ToInt32(strQuantityAffected.Substring(2, 14));
                                            }
                                            else if (strSign == "BO")
                                            {
                                                intBlockQty = Convert.ToInt32(strQuantityAffected.Substring(2, 14));
                                            }
                                        }
                                        // The second field is parsed the same way. If both fields
                                        // carry the same code, the second value replaces the
                                        // first.
                                        strQuantityAffected = strvalues[2];
                                        strSign = strQuantityAffected.Substring(0, 2);
                                        if (Validation.IsNumeric(strQuantityAffected.Substring(2, 14)))
                                        {
                                            if (strSign == "11")
                                            {
                                                intFreeQty = Convert.ToInt32(strQuantityAffected.Substring(2, 14));
                                            }
                                            else if (strSign == "BO")
                                            {
                                                intBlockQty = Convert.ToInt32(strQuantityAffected.Substring(2, 14));
                                            }
                                        }
                                        // Available is free minus blocked, so it goes negative
                                        // when the blocked figure exceeds the free one.
                                        intAvaiableQty = intFreeQty - intBlockQty;

                                        drRow = dtHoldings.NewRow();
                                        drRow["ISIN"] = Convert.ToString(strvalues[0]).Trim();
                                        // Scrip names start blank and are filled in from the
                                        // database lookup below.
                                        drRow["ScripName"] = string.Empty;
                                        drRow["FreeQty"] = intFreeQty;
                                        drRow["BlockedQty"] = intBlockQty;
                                        drRow["AvailableQty"] = intAvaiableQty;
                                        dtHoldings.Rows.Add(drRow);
                                    }
                                    if (dtHoldings != null && dtHoldings.Rows.Count > 0)
                                    {
                                        int iRows = 0;
                                        sbISINXML.Append("</ISINs>");
                                        string strErrDesc = string.Empty;
                                        // Market code "1" is sent when Exchange is NSE and "8"
                                        // otherwise. Exchange must not be null, or Equals throws
                                        // and the response is lost.
                                        string strMktCode = objDPResponse.Exchange.Equals("NSE") ? "1" : "8";
                                        if (objUser == null)
                                        {
                                            // objUser is created here only if no earlier call on
                                            // this instance created it. Its OMConString selects
                                            // the database that holds stp_GetScripNameFromISIN.
                                            objUser = new User(objDPResponse.UserId, objDPResponse.GroupId, false, true, "", "");
                                        }
                                        dfDPResp = new DataFetcher(objUser.UserInfo.OMConString);
                                        // The procedure receives the market code, the XPath
                                        // '/ISINs/ISIN' and the XML list, with any quotes in the
                                        // list doubled by SqlSafe.
                                        string strSql = "EXEC stp_GetScripNameFromISIN '" + strMktCode + "', '/ISINs/ISIN', '" + SqlSafe(sbISINXML.ToString()) + "'";
                                        DataTable dtScripNames = dfDPResp.ExecuteTable(strSql, ref iRows, ref strErrDesc, 0);
                                        // Names are applied only when the lookup reported error
                                        // code 0 and returned rows. Otherwise the holdings are
                                        // still stored, with blank scrip names.
                                        if (iRows == 0 && dtScripNames != null && dtScripNames.Rows.Count > 0)
                                        {
                                            int iIndex = 0;
                                            DataRow drScripName = null;
                                            Hashtable htScripName = new Hashtable();
                                            for (iIndex = 0; iIndex < dtScripNames.Rows.Count; iIndex++)
                                            {
                                                drScripName = dtScripNames.Rows[iIndex];
                                                // Hashtable.Add throws on a repeated ISIN. A lookup
                                                // result that lists the same ISIN twice therefore
                                                // sends control to the outer catch, which skips
                                                // InsertDPHoldingView for the whole response.
                                                htScripName.Add(Convert.ToString(drScripName["ISIN"]), Convert.ToString(drScripName["ScripName"]));
                                            }
                                            for (iIndex = 0; iIndex < dtHoldings.Rows.Count; iIndex++)
                                            {
                                                drScripName = dtHoldings.Rows[iIndex];
                                                // An ISIN with no returned name is stored with an
                                                // empty scrip name.
                                                dtHoldings.Rows[iIndex]["ScripName"] = Convert.ToString(htScripName[drScripName["ISIN"].ToString()]);
                                            }
                                        }
                                    }

                                    // Also called with Y when MulScripsBal held fewer than 80
                                    // characters and the table is empty; then no holding rows are
                                    // written.
                                    InsertDPHoldingView(objDPResponse, dtHoldings, "Y");
                                }

                            }
                            //Hold / Release Responses
                            else if (objDPResponse.MessageType == "BITB203A" || objDPResponse.MessageType == "BITB204A")
                            {
                                DataTable dtHoldings = new DataTable();
                                dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                                dtHoldings.Columns.Add(new DataColumn("QtySent", typeof(int)));
                                dtHoldings.Columns.Add(new DataColumn("Status", typeof(bool)));
                                dtHoldings.Columns.Add(new DataColumn("QtyReceived", typeof(int)));

                                // FED hold and release responses carry a single ISIN and
                                // QuantityAffected, so exactly one row is built. Its Status is
                                // always true, and sent and received quantities are the same.
                                DataRow drRow = dtHoldings.NewRow();
                                drRow["ISIN"] = objDPResponse.ISIN;
                                drRow["Status"] = true;
                                drRow["QtyReceived"] = objDPResponse.QuantityAffected;
                                drRow["QtySent"] = objDPResponse.QuantityAffected;
                                dtHoldings.Rows.Add(drRow);

                                // BITB203A goes to the hold insert and BITB204A to the release
                                // insert. InsertDPBankResponse later maps these same two types to
                                // MessageValue 1 and 2.
                                if (objDPResponse.MessageType == "BITB203A")  //Hold
                                {
                                    InsertDPHoldResponse(objDPResponse, dtHoldings, "Y");
                                }
                                else if (objDPResponse.MessageType == "BITB204A")  //Release
                                {
                                    InsertDPReleaseResponse(objDPResponse, dtHoldings, "Y");
                                }
                            }
                        }
                    }
                }
                else if (strParserType == "8" || strParserType == "12")
                {
                    // Parser types 8 (HDFC) and 12 (BOB) share this branch but read different tag
                    // names. Unlike the other XML banks, they take UserId, GroupId and DematAccNo
                    // from the original request object, so a null objDPRequest throws and the
                    // response is logged and dropped.
                    string strClientKey = string.Empty;

                    string strResponseXML = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmlResponse = new XmlDocument();
                    xmlResponse.LoadXml(strResponseXML);
                    objDPResponse.DPBankId = strBankId;

                    //Holding View
                    if (objDPResponse.MessageType == "HDRP")
                    {
                        if (objDPResponse.Result != "")
                        {
                            strClientKey = ((XmlElement)xmlResponse.GetElementsByTagName("CLIKEY")[0]).InnerText.Trim();
                            objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                            objDPResponse.ClientId = strClientKey.Substring(8);
                            // The user, group and demat account come from the request rather than
                            // from SetDPUserDetails. InsertDPHoldingView therefore starts its
                            // client lookup from the values sent with the request.
                            objDPResponse.UserId = objDPRequest.UserId;
                            objDPResponse.GroupId = objDPRequest.GroupId;
                            objDPResponse.DematAccNo = objDPRequest.DematAccNo;

                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("ScripName", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("FreeQty", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("BlockedQty", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("AvailableQty", typeof(int)));
                            // Only BOB gets the UPQty column. DataTable column names match
                            // case-insensitively, so the later dr["UPQTY"] and
                            // InsertDPHoldingView's Contains("UPQTY") both find it.
                            if (strParserType == "12") { dtHoldings.Columns.Add(new DataColumn("UPQty", typeof(int))); }
                            DataRow dr;
                            int iFreeQty = 0;
                            int iBlockedQty = 0;
                            int iAvaiableQty = 0;
                            int iUnprocessedQty = 0;
                            string strISIN = string.Empty;
                            string strISINName = string.Empty;
                            string strTotFreeQty = string.Empty;
                            string strTotBlockedQty = string.Empty;
                            string strTotDematQty = string.Empty;
                            string strUnprocessedQty = string.Empty;
                            XmlNodeList xmlLstNode;
                            // BOB reads HDRPDTL elements and HDFC reads AERPDTL elements.
                            if (strParserType == "12")
                            {
                                xmlLstNode = xmlResponse.GetElementsByTagName("HDRPDTL");
                            }
                            else
                            {
                                xmlLstNode = xmlResponse.GetElementsByTagName("AERPDTL");
                            }

                            foreach (XmlNode node in xmlLstNode)
                            {
                                dr = dtHoldings.NewRow();
                                XmlElement HDRPDTL = (XmlElement)node;
                                // BOB fills QUANTITY into the demat quantity, and HDFC fills FBAL
                                // into the free quantity. The string a bank does not fill stays
                                // empty and parses to 0.
                                if (strParserType == "12")
                                {
                                    strISIN = HDRPDTL.GetElementsByTagName("ISIN_CODE")[0].InnerText;
                                    strISINName = HDRPDTL.GetElementsByTagName("ISIN_NAME")[0].InnerText;
                                    strTotDematQty = HDRPDTL.GetElementsByTagName("QUANTITY")[0].InnerText;
                                    strTotBlockedQty = HDRPDTL.GetElementsByTagName("TOT_BLOCK_QTY")[0].InnerText;
                                }
                                else
                                {
                                    strISIN = HDRPDTL.GetElementsByTagName("ISIN")[0].InnerText;
                                    strISINName = HDRPDTL.GetElementsByTagName("CONAME")[0].InnerText;
                                    strTotFreeQty = HDRPDTL.GetElementsByTagName("FBAL")[0].InnerText;
                                    strTotBlockedQty = HDRPDTL.GetElementsByTagName("ONHOLD")[0].InnerText;
                                }

                                // The counters are declared outside the loop, so they are reset
                                // for every element.
                                iFreeQty = 0;
                                iBlockedQty = 0;
                                iAvaiableQty = 0;
                                if (Validation.IsNumeric(strTotFreeQty))
                                {
                                    iFreeQty = Convert.ToInt32(Convert.ToDouble(strTotFreeQty));
                                }
                                if (Validation.IsNumeric(strTotBlockedQty))
                                {
                                    iBlockedQty = Convert.ToInt32(Convert.ToDouble(strTotBlockedQty));
                                }
                                if (Validation.IsNumeric(strTotDematQty))
                                {
                                    iAvaiableQty = Convert.ToInt32(Convert.ToDouble(strTotDematQty));
                                }
                                dr["ISIN"] = strISIN;
                                dr["ScripName"] = strISINName;
                                // For HDFC, FreeQty is FBAL plus ONHOLD and AvailableQty is FBAL.
                                // FBAL 100 with ONHOLD 20 gives 120, 20 and 100.
                                dr["FreeQty"] = iFreeQty + iBlockedQty;
                                dr["BlockedQty"] = iBlockedQty;
                                dr["AvailableQty"] = iFreeQty;
                                if (strParserType == "12")
                                {
                                    // BOB replaces the values above: FreeQty becomes QUANTITY plus
                                    // TOT_BLOCK_QTY, AvailableQty becomes QUANTITY, and UPQTY
                                    // takes iUnprocessedQty, which stays 0 in this loop. QUANTITY
                                    // 100 with TOT_BLOCK_QTY 20 gives 120, 20, 100 and 0.
                                    iFreeQty = iAvaiableQty + iBlockedQty;
                                    dr["FreeQty"] = iFreeQty;
                                    dr["BlockedQty"] = iBlockedQty;
                                    dr["UPQTY"] = iUnprocessedQty;
                                    dr["AvailableQty"] = iAvaiableQty;
                                }
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }
                            InsertDPHoldingView(objDPResponse, dtHoldings, "Y");
                        }
                        else
                        {
                            DataTable dtHoldings = new DataTable();
                            InsertDPHoldingView(objDPResponse, dtHoldings, "N");
                        }
                    }
                    else if (objDPResponse.MessageType == "HARP" || objDPResponse.MessageType == "HRRP")
                    {
                        if (objDPResponse.Result != "")
                        {
                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("QtySent", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("Status", typeof(bool)));
                            dtHoldings.Columns.Add(new DataColumn("QtyReceived", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("ResponseCode", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("ResponseDesc", typeof(string)));

                            XmlNodeList xmlLstNode = null;
                            // Detail tags differ by bank: BOB uses HARPDTL or HRRPDTL depending on
                            // the message, while HDFC uses TXNDTL for both.
                            if (objDPResponse.DPBankId == "BOB")
                            {
                                if (objDPResponse.MessageType == "HARP")
                                {
                                    xmlLstNode = xmlResponse.GetElementsByTagName("HARPDTL");
                                }
                                else if (objDPResponse.MessageType == "HRRP")
                                {
                                    xmlLstNode = xmlResponse.GetElementsByTagName("HRRPDTL");
                                }
                            }
                            else
                            {
                                xmlLstNode = xmlResponse.GetElementsByTagName("TXNDTL");
                            }
                            DataRow dr;
                            int iQtySent = 0;
                            int iQtyReceived = 0;
                            bool blnStatus = false;
                            string strISIN = string.Empty;
                            string strQtySent = string.Empty;
                            string strRespCd = string.Empty;
                            string strResDesc = string.Empty;
                            string strQtyReceived = string.Empty;
                            string strDPRef = string.Empty;
                            string strBOSRef = string.Empty;
                            foreach (XmlNode node in xmlLstNode)
                            {
                                dr = dtHoldings.NewRow();
                                XmlElement HARPDTL = (XmlElement)node;
                                strClientKey = HARPDTL.GetElementsByTagName("CLIKEY")[0].InnerText;
                                strISIN = HARPDTL.GetElementsByTagName("ISIN")[0].InnerText;
                                // BOB reads REQQTY and RESPQTY, while HDFC reads IREQQTY and
                                // IRESPQTY.
                                if (strParserType == "12")
                                {
                                    strQtyReceived = HARPDTL.GetElementsByTagName("RESPQTY")[0].InnerText;
                                    strQtySent = HARPDTL.GetElementsByTagName("REQQTY")[0].InnerText;
                                }
                                else
                                {
                                    strQtyReceived = HARPDTL.GetElementsByTagName("IRESPQTY")[0].InnerText;
                                    strQtySent = HARPDTL.GetElementsByTagName("IREQQTY")[0].InnerText;
                                }

                                strRespCd = HARPDTL.GetElementsByTagName("RESPCD")[0].InnerText;
                                strResDesc = HARPDTL.GetElementsByTagName("RESPDESC")[0].InnerText;
                                strBOSRef = HARPDTL.GetElementsByTagName("BOS_REF_NO")[0].InnerText;
                                strDPRef = HARPDTL.GetElementsByTagName("DP_REF_NO")[0].InnerText;


                                iQtySent = 0;
                                iQtyReceived = 0;
                                blnStatus = false;
                                if (Validation.IsNumeric(strQtySent))
                                {
                                    iQtySent = Convert.ToInt32(Convert.ToDouble(strQtySent));
                                }
                                if (Validation.IsNumeric(strQtyReceived))
                                {
                                    iQtyReceived = Convert.ToInt32(Convert.ToDouble(strQtyReceived));
                                }
                                if (strRespCd == "0000")
                                {
                                    blnStatus = true;
                                }
                                dr["ISIN"] = strISIN;
                                dr["QtySent"] = iQtySent;
                                dr["Status"] = blnStatus;
                                dr["QtyReceived"] = iQtyReceived;
                                dr["ResponseCode"] = strRespCd;
                                dr["ResponseDesc"] = strResDesc;
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }
                            // The reference numbers and the client key again come from the last
                            // detail element. User details are copied from objDPRequest, as in the
                            // holding view above.
                            objDPResponse.TransactionReferenceNo = strBOSRef;
                            objDPResponse.BankRefNo = strDPRef;
                            objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                            objDPResponse.ClientId = strClientKey.Substring(8);
                            objDPResponse.UserId = objDPRequest.UserId;
                            objDPResponse.GroupId = objDPRequest.GroupId;
                            objDPResponse.DematAccNo = objDPRequest.DematAccNo;
                            if (objDPResponse.MessageType == "HARP")
                            {
                                InsertDPHoldResponse(objDPResponse, dtHoldings, "Y");
                            }
                            else
                            {
                                InsertDPReleaseResponse(objDPResponse, dtHoldings, "Y");
                            }
                        }
                        else
                        {
                            DataTable dtHoldings = new DataTable();
                            if (objDPResponse.MessageType == "HARP")
                            {
                                InsertDPHoldResponse(objDPResponse, dtHoldings, "N");
                            }
                            else if (objDPResponse.MessageType == "HRRP")
                            {
                                InsertDPReleaseResponse(objDPResponse, dtHoldings, "N");
                            }
                        }
                    }
                }
                //AXIS NSDL CDSL SHCIL
                else if (strParserType == "13" || strParserType == "14"|| strParserType == "15")
                {
                    // Parser types 13, 14 and 15 (AXISNSDL, AXISCDSL, SHCIL) share this branch.
                    // SHCIL differs in where the client key comes from, in its block quantity tag
                    // and in one extra success code.
                    string strClientKey = string.Empty;
                    string strResponseXML = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmlResponse = new XmlDocument();
                    xmlResponse.LoadXml(strResponseXML);
                    objDPResponse.DPBankId = strBankId;
                    //Holding View
                    if (objDPResponse.MessageType == "HDRP")
                    {
                        if (objDPResponse.Result != "")
                        {
                            // CLIKEY is read for all three banks, so it must be present even for
                            // SHCIL. For SHCIL it is then replaced by objDPRequest.ClientKey
                            // before the 8-character split.
                            strClientKey = ((XmlElement)xmlResponse.GetElementsByTagName("CLIKEY")[0]).InnerText.Trim();
                            if (strParserType == "15")
                            {//SHCIL CDSL
                                strClientKey = objDPRequest.ClientKey;
                                objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                                objDPResponse.ClientId = strClientKey.Substring(8);
                            }
                            else
                            {//NSDL CDSL
                                objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                                objDPResponse.ClientId = strClientKey.Substring(8);
                            }
                            objDPResponse.SetDPUserDetails(objDPResponse.ClientId, "", "");

                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("ScripName", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("FreeQty", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("BlockedQty", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("AvailableQty", typeof(int)));

                            DataRow dr;
                            int iTotQty = 0;
                            int iOnHoldQty = 0;
                            int iFBalQty = 0;
                            string strISIN = string.Empty;
                            string strISINName = string.Empty;
                            string strTotQty = string.Empty;
                            string strOnHoldQty = string.Empty;
                            string strFBalQty = string.Empty;
                            foreach (XmlNode node in xmlResponse.GetElementsByTagName("HDRPDTL"))
                            {
                                dr = dtHoldings.NewRow();
                                XmlElement HDRPDTL = (XmlElement)node;
                                strISIN = HDRPDTL.GetElementsByTagName("ISIN_CODE")[0].InnerText;
                                strISINName = HDRPDTL.GetElementsByTagName("ISIN_NAME")[0].InnerText;
                                strTotQty = HDRPDTL.GetElementsByTagName("QUANTITY")[0].InnerText;
                                // SHCIL reads BLOCK_QTY; the AXIS banks read TOT_BLOCK_QTY.
                                if (strParserType == "15")
                                {//SHCIL CDSL
                                    strOnHoldQty = HDRPDTL.GetElementsByTagName("BLOCK_QTY")[0].InnerText;
                                }
                                else
                                {
                                    strOnHoldQty = HDRPDTL.GetElementsByTagName("TOT_BLOCK_QTY")[0].InnerText;
                                }

                                iTotQty = 0;
                                iOnHoldQty = 0;
                                iFBalQty = 0;
                                if (Validation.IsNumeric(strTotQty))
                                {
                                    iTotQty = Convert.ToInt32(Convert.ToDouble(strTotQty));
                                }
                                if (Validation.IsNumeric(strOnHoldQty))
                                {
                                    iOnHoldQty = Convert.ToInt32(Convert.ToDouble(strOnHoldQty));
                                }
                                // Here FreeQty stores QUANTITY, BlockedQty the hold and
                                // AvailableQty the difference. QUANTITY 100 with 20 on hold gives
                                // 100, 20 and 80, unlike the BOM group, where QUANTITY lands in
                                // AvailableQty.
                                iFBalQty = iTotQty - iOnHoldQty;
                                dr["ISIN"] = strISIN;
                                dr["ScripName"] = strISINName;
                                dr["FreeQty"] = iTotQty;
                                dr["BlockedQty"] = iOnHoldQty;
                                dr["AvailableQty"] = iFBalQty;
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }
                            InsertDPHoldingView(objDPResponse, dtHoldings, "Y");
                        }
                        else
                        {
                            DataTable dtHoldings = new DataTable();
                            InsertDPHoldingView(objDPResponse, dtHoldings, "N");
                        }
                    }
                    else if (objDPResponse.MessageType == "HARP" || objDPResponse.MessageType == "HRRP")
                    {
                        if (objDPResponse.Result != "")
                        {
                            DataTable dtHoldings = new DataTable();
                            dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("QtySent", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("Status", typeof(bool)));
                            dtHoldings.Columns.Add(new DataColumn("QtyReceived", typeof(int)));
                            dtHoldings.Columns.Add(new DataColumn("ResponseCode", typeof(string)));
                            dtHoldings.Columns.Add(new DataColumn("ResponseDesc", typeof(string)));
                            XmlNodeList xmlLstNode = null;
                            if (objDPResponse.MessageType == "HARP")
                            {
                                xmlLstNode = xmlResponse.GetElementsByTagName("HARPDTL");
                            }
                            else if (objDPResponse.MessageType == "HRRP")
                            {
                                xmlLstNode = xmlResponse.GetElementsByTagName("HRRPDTL");
                            }
                            DataRow dr;
                            int iQtySent = 0;
                            int iQtyReceived = 0;
                            bool blnStatus = false;
                            string strISIN = string.Empty;
                            string strQtySent = string.Empty;
                            string strRespCd = string.Empty;
                            string strResDesc = string.Empty;
                            string strQtyReceived = string.Empty;
                            string strDPRef = string.Empty;
                            string strBOSRef = string.Empty;
                            foreach (XmlNode node in xmlLstNode)
                            {
                                dr = dtHoldings.NewRow();
                                XmlElement HARPDTL = (XmlElement)node;
                                strISIN = HARPDTL.GetElementsByTagName("ISIN")[0].InnerText;
                                strQtySent = HARPDTL.GetElementsByTagName("REQQTY")[0].InnerText;
                                strRespCd = HARPDTL.GetElementsByTagName("RESPCD")[0].InnerText;
                                strResDesc = HARPDTL.GetElementsByTagName("RESPDESC")[0].InnerText;
                                strQtyReceived = HARPDTL.GetElementsByTagName("RESPQTY")[0].InnerText;
                                strClientKey = HARPDTL.GetElementsByTagName("CLIKEY")[0].InnerText;
                                strBOSRef = HARPDTL.GetElementsByTagName("BOS_REF_NO")[0].InnerText;
                                strDPRef = HARPDTL.GetElementsByTagName("DP_REF_NO")[0].InnerText;

                                iQtySent = 0;
                                iQtyReceived = 0;
                                blnStatus = false;
                                if (Validation.IsNumeric(strQtySent))
                                {
                                    iQtySent = Convert.ToInt32(Convert.ToDouble(strQtySent));
                                }
                                if (Validation.IsNumeric(strQtyReceived))
                                {
                                    iQtyReceived = Convert.ToInt32(Convert.ToDouble(strQtyReceived));
                                }
                                // SHCIL also accepts the five-digit code "00000" as success; the
                                // AXIS banks accept only "0000".
                                if (strRespCd == "0000" ||(strParserType == "15" && strRespCd == "00000"))
                                {
                                    blnStatus = true;
                                }
                                dr["ISIN"] = strISIN;
                                dr["QtySent"] = iQtySent;
                                dr["Status"] = blnStatus;
                                dr["QtyReceived"] = iQtyReceived;
                                dr["ResponseCode"] = strRespCd;
                                dr["ResponseDesc"] = strResDesc;
                                dtHoldings.Rows.Add(dr);
                                dr = null;
                            }
                            // For SHCIL, the client key from the request overrides the CLIKEY of
                            // the last detail element.
                            if (strParserType == "15")
                            {//SHCIL CDSL
                                strClientKey = objDPRequest.ClientKey;
                                objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                                objDPResponse.ClientId = strClientKey.Substring(8);
                            }
                            else
                            {//NSDL CDSL
                                objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                                objDPResponse.ClientId = strClientKey.Substring(8);
                            }
                            objDPResponse.TransactionReferenceNo = strBOSRef;
                            objDPResponse.BankRefNo = strDPRef;
                            objDPResponse.SetDPUserDetails(objDPResponse.ClientId, "", "");
                            if (objDPResponse.MessageType == "HARP")
                            {
                                InsertDPHoldResponse(objDPResponse, dtHoldings, "Y");
                            }
                            else
                            {
                                InsertDPReleaseResponse(objDPResponse, dtHoldings, "Y");
                            }
                        }
                        else
                        {
                            DataTable dtHoldings = new DataTable();
                            if (objDPResponse.MessageType == "HARP")
                            {
                                InsertDPHoldResponse(objDPResponse, dtHoldings, "N");
                            }
                            else if (objDPResponse.MessageType == "HRRP")
                            {
                                InsertDPReleaseResponse(objDPResponse, dtHoldings, "N");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, XML access or the insert calls ends here. Statements
                // already executed before the failure stay written, because each row is committed
                // by its own call.
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "ProcessDPResponse", ex);
            }
        }

        /// <summary>
        /// ProcessINGResponse Method
        /// </summary>
        /// <param name="strResponse"></param>
        public void ProcessINGResponse(string strResponse)
        {
            clsDPResponse objDPResponse = new clsDPResponse();
            try
            {
                // FormALNETROResponse parses the raw ING text, and the same text is then loaded as
                // XML. Malformed input throws at either step, and the catch logs it.
                objDPResponse.FormALNETROResponse(strResponse, "ING");

                string strClientKey = string.Empty;
                XmlDocument xmlResponse = new XmlDocument();
                xmlResponse.LoadXml(strResponse);

                objDPResponse.DPBankId = "ING";
                // Result holds the raw response; the info log lines below write it out after the
                // insert methods return.
                objDPResponse.Result = strResponse;
                // RespBatchId takes the ReqBatchId property, so the caller sets ReqBatchId before
                // calling this method.
                objDPResponse.RespBatchId = this.ReqBatchId;

                //Holding View

                if (objDPResponse.MessageType.Trim() == "AERP")
                {
                    if (objDPResponse.Result.Trim() != "")
                    {
                        // Unlike ProcessDPResponse, ING keeps the full client key as ClientId;
                        // only DPBenificiaryId is cut to the first 8 characters.
                        strClientKey = ((XmlElement)xmlResponse.GetElementsByTagName("CLIKEY")[0]).InnerText.Trim();
                        objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                        objDPResponse.ClientId = strClientKey;

                        // SetDPUserDetails receives the full key as the client id.
                        objDPResponse.SetDPUserDetails(objDPResponse.ClientId, "", "");

                        DataTable dtHoldings = new DataTable();
                        dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                        dtHoldings.Columns.Add(new DataColumn("ScripName", typeof(string)));
                        dtHoldings.Columns.Add(new DataColumn("FreeQty", typeof(int)));
                        dtHoldings.Columns.Add(new DataColumn("BlockedQty", typeof(int)));
                        dtHoldings.Columns.Add(new DataColumn("UPQty", typeof(int)));
                        dtHoldings.Columns.Add(new DataColumn("AvailableQty", typeof(int)));

                        DataRow dr;
                        int iTotalQty = 0;
                        int iOnHoldQty = 0;
                        int iUPQty = 0;
                        int iNetQty = 0;
                        string strISIN = string.Empty;
                        string strISINName = string.Empty;
                        string strTotalQty = string.Empty;
                        string strOnHoldQty = string.Empty;
                        string strUPQty = string.Empty;

                        // Each AERPDTL element must carry ISIN, CONAME, FBAL, ONHOLD and UPQTY, or
                        // the [0] lookup returns null and InnerText throws.
                        foreach (XmlNode node in xmlResponse.GetElementsByTagName("AERPDTL"))
                        {
                            dr = dtHoldings.NewRow();
                            XmlElement AERPDTL = (XmlElement)node;
                            strISIN = AERPDTL.GetElementsByTagName("ISIN")[0].InnerText;
                            strISINName = AERPDTL.GetElementsByTagName("CONAME")[0].InnerText;
                            strTotalQty = AERPDTL.GetElementsByTagName("FBAL")[0].InnerText;
                            strOnHoldQty = AERPDTL.GetElementsByTagName("ONHOLD")[0].InnerText;
                            strUPQty = AERPDTL.GetElementsByTagName("UPQTY")[0].InnerText;

                            iTotalQty = 0;
                            iOnHoldQty = 0;
                            iUPQty = 0;
                            iNetQty = 0;
                            if (Validation.IsNumeric(strTotalQty))
                            {
                                iTotalQty = Convert.ToInt32(Convert.ToDouble(strTotalQty));
                            }
                            if (Validation.IsNumeric(strOnHoldQty))
                            {
                                iOnHoldQty = Convert.ToInt32(Convert.ToDouble(strOnHoldQty));
                            }
                            if (Validation.IsNumeric(strUPQty))
                            {
                                iUPQty = Convert.ToInt32(Convert.ToDouble(strUPQty));
                            }
                            // AvailableQty is the total minus the on-hold and unprocessed
                            // quantities. FBAL 100, ONHOLD 20 and UPQTY 5 give 75, while FreeQty
                            // keeps the total of 100.
                            iNetQty = iTotalQty - iOnHoldQty - iUPQty;

                            dr["ISIN"] = strISIN;
                            dr["ScripName"] = strISINName;
                            dr["FreeQty"] = iTotalQty;
                            dr["BlockedQty"] = iOnHoldQty;
                            dr["UPQTY"] = iUPQty;
                            dr["AvailableQty"] = iNetQty;
                            dtHoldings.Rows.Add(dr);
                            dr = null;
                        }
                        InsertDPHoldingView(objDPResponse, dtHoldings, "Y");
                        // The raw response is logged only after the holding rows were handed to
                        // InsertDPHoldingView.
                        ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** ProcessINGResponse ** Holding View Received: " + objDPResponse.Result);
                    }
                    else
                    {
                        DataTable dtHoldings = new DataTable();
                        InsertDPHoldingView(objDPResponse, dtHoldings, "N");
                    }
                }
                //HOLD / Release Response
                else if (objDPResponse.MessageType.Trim() == "HARP" ||
                    objDPResponse.MessageType == "HRRP")
                {
                    if (objDPResponse.Result != "")
                    {
                        DataTable dtHoldings = new DataTable();
                        dtHoldings.Columns.Add(new DataColumn("ISIN", typeof(string)));
                        dtHoldings.Columns.Add(new DataColumn("QtySent", typeof(int)));
                        dtHoldings.Columns.Add(new DataColumn("Status", typeof(bool)));
                        dtHoldings.Columns.Add(new DataColumn("QtyReceived", typeof(int)));
                        dtHoldings.Columns.Add(new DataColumn("ResponseCode", typeof(string)));
                        dtHoldings.Columns.Add(new DataColumn("ResponseDesc", typeof(string)));
                        // ING hold and release responses both list their rows under TXNDTL, with
                        // the quantities in IREQQTY and IRESQTY.
                        XmlNodeList xmlLstNode = null;
                        if (objDPResponse.MessageType.Trim() == "HARP" || 
                            objDPResponse.MessageType.Trim() == "HRRP")
                        {
                            xmlLstNode = xmlResponse.GetElementsByTagName("TXNDTL");
                        }

                        DataRow dr;
                        int iQtySent = 0;
                        int iQtyReceived = 0;
                        bool blnStatus = false;
                        string strISIN = string.Empty;
                        string strQtySent = string.Empty;
                        string strRespCd = string.Empty;
                        string strResDesc = string.Empty;
                        string strQtyReceived = string.Empty;
                        foreach (XmlNode node in xmlLstNode)
                        {
                            dr = dtHoldings.NewRow();
                            XmlElement HARPDTL = (XmlElement)node;
                            strISIN = HARPDTL.GetElementsByTagName("ISIN")[0].InnerText;
                            strQtySent = HARPDTL.GetElementsByTagName("IREQQTY")[0].InnerText;
                            strRespCd = HARPDTL.GetElementsByTagName("RESPCD")[0].InnerText;
                            strResDesc = HARPDTL.GetElementsByTagName("RESPDESC")[0].InnerText;
                            strQtyReceived = HARPDTL.GetElementsByTagName("IRESQTY")[0].InnerText;
                            strClientKey = HARPDTL.GetElementsByTagName("CLIKEY")[0].InnerText;

                            iQtySent = 0;
                            iQtyReceived = 0;
                            blnStatus = false;
                            if (Validation.IsNumeric(strQtySent))
                            {
                                iQtySent = Convert.ToInt32(Convert.ToDouble(strQtySent));
                            }
                            if (Validation.IsNumeric(strQtyReceived))
                            {
                                iQtyReceived = Convert.ToInt32(Convert.ToDouble(strQtyReceived));
                            }
                            if (strRespCd == "0000")
                            {
                                blnStatus = true;
                            }
                            dr["ISIN"] = strISIN;
                            dr["QtySent"] = iQtySent;
                            dr["Status"] = blnStatus;
                            dr["QtyReceived"] = iQtyReceived;
                            dr["ResponseCode"] = strRespCd;
                            dr["ResponseDesc"] = strResDesc;
                            dtHoldings.Rows.Add(dr);
                            dr = null;
                        }

                        // As in the holding view, ClientId keeps the whole key, here taken from
                        // the last TXNDTL element.
                        objDPResponse.DPBenificiaryId = strClientKey.Substring(0, 8);
                        objDPResponse.ClientId = strClientKey;
                        objDPResponse.SetDPUserDetails(objDPResponse.ClientId, "", "");

                        if (objDPResponse.MessageType.Trim() == "HARP")
                        {
                            InsertDPHoldResponse(objDPResponse, dtHoldings, "Y");
                        }
                        else
                        {
                            InsertDPReleaseResponse(objDPResponse, dtHoldings, "Y");
                        }
                        ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** Response Received:" + objDPResponse.Result);
                    }
                    else
                    {
                        DataTable dtHoldings = new DataTable();
                        if (objDPResponse.MessageType.Trim() == "HARP")
                        {
                            InsertDPHoldResponse(objDPResponse, dtHoldings, "N");
                        }
                        else if (objDPResponse.MessageType == "HRRP")
                        {
                            InsertDPReleaseResponse(objDPResponse, dtHoldings, "N");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "ProcessINGResponse", ex);
            }
        }

        /// <summary>
        /// InsertDPUCOHoldSyncResponse Method
        /// </summary>
        /// <param name="objDPResponse"></param>
        /// <param name="dtHoldings"></param>
        /// <param name="strRecordsPresent"></param>
        public void InsertDPUCOHoldSyncResponse(clsDPResponse objDPResponse,
            DataTable dtHoldings, string strRecordsPresent)
        {
            try
            {
                // Resolves the client, then for each UCO row writes the holding view and records
                // the hold through stp_InsertDPUCOHoldSyncResponse. When that procedure returns an
                // id, the row is also recorded through InsertDPBankResponse and sent on to
                // SendResponseToManager.
                int iRows = 0;
                string strSql = string.Empty;
                string strErrMsg = string.Empty;
                // strUserId starts as the response's user id and is replaced by the lookup result
                // before any row is written.
                string strUserId = objDPResponse.UserId;

                if (objUser == null)
                {
                    objUser = new User(objDPResponse.UserId, objDPResponse.GroupId, false, true, "", "");
                }

                // GetDPRequestInitiatedFrom returns nulls instead of throwing when its lookup
                // fails, so strCallingProduct may be null. It is used only in the response query
                // string.
                string[] arrRequestIntiatedFrom = GetDPRequestInitiatedFrom(objDPResponse.UserId.Trim(), objDPResponse.GroupId.Trim());
                string strCallingProduct = arrRequestIntiatedFrom[0];
                string strCallingPage = arrRequestIntiatedFrom[1];

                dfDPResp = new DataFetcher(objUser.UserInfo.OMConString);
                // The client is looked up by ClientId alone. Unlike InsertDPHoldingView, there is
                // no fallback when several rows match, so the first row decides the user, group
                // and DP id.
                strSql = "Exec stp_GetODINDPGatewayDetails '" + SqlSafe(objDPResponse.ClientId) + "', '', ''";
                DataTable dtBenefDetail = dfDPResp.ExecuteTable(strSql, ref iRows, ref strErrMsg, 0);
                dfDPResp.CloseConnection();
                // iRows carries the fetcher's error code, where 0 means success. On any other
                // value nothing is written and, unlike the other insert methods, no log line is
                // written either.
                if (iRows == 0)
                {
                    if (dtBenefDetail != null && dtBenefDetail.Rows.Count > 0)
                    {
                        // The user and group found by the lookup replace those on the response
                        // object, so every later call, including the query string, uses the
                        // database values.
                        strUserId = dtBenefDetail.Rows[0]["sClientId"].ToString().Trim();
                        objDPResponse.UserId = strUserId;
                        string strGroupId = dtBenefDetail.Rows[0]["sGroupId"].ToString().Trim();
                        objDPResponse.GroupId = strGroupId;
                        string strDPId = dtBenefDetail.Rows[0]["sDPId"].ToString().Trim();
                        if (strRecordsPresent == "Y")
                        {
                            dfDPResp = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                            string strHoldingViewDelete = "N";
                            for (int i = 0; i < dtHoldings.Rows.Count; i++)
                            {
                                // Only the first row is sent with flag D, and all later rows with
                                // N, so each batch passes D exactly once. Reordering or filtering
                                // the rows changes which ISIN carries it.
                                if (i == 0)
                                {
                                    strHoldingViewDelete = "D";
                                }
                                else
                                {
                                    strHoldingViewDelete = "N";
                                }
                                // UCO rows pass a blank scrip name, then 0, QtyReceived and 0 in
                                // the positions InsertDPHoldingView uses for FreeQty, BlockedQty
                                // and AvailableQty. The numbers are appended unquoted.
                                strSql = "Exec stp_InsertHoldingView '" + strHoldingViewDelete + "', '" + SqlSafe(strUserId) + "', '" +
                                    SqlSafe(strGroupId) + "', '" + SqlSafe(objDPResponse.DPBankId.Trim()) + "', ";
                                strSql = strSql + "'" + SqlSafe(objDPResponse.ClientId) + "', '" + SqlSafe(strDPId) + "', ' ', ";
                                strSql = strSql + "'" + SqlSafe(dtHoldings.Rows[i]["ISIN"].ToString().Trim()) + "', 0 , ";
                                strSql = strSql + dtHoldings.Rows[i]["QtyReceived"].ToString().Trim() + ", 0 ";

                                iRows = 0;
                                strErrMsg = "";
                                // The fetcher is closed after every statement, so each row opens
                                // its own connection.
                                dfDPResp.ExecuteQuery(strSql, ref iRows, ref strErrMsg);
                                dfDPResp.CloseConnection();
                                if (iRows != 0)
                                {
                                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPHoldingView ** " + strErrMsg);
                                }
                                // The hold is recorded through Enterprise Library's
                                // DatabaseFactory with positional parameters, whose order must
                                // match the procedure's parameter list. A null scalar converts to
                                // 0 and skips the follow-up steps for that row.
                                int iAppId =
                                    Convert.ToInt32(DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true)
                                    .ExecuteScalar("stp_InsertDPUCOHoldSyncResponse", objDPResponse.MessageValue, objDPResponse.TransactionReferenceNo,
                                    strUserId, strGroupId, objDPResponse.Exchange, objDPResponse.DPBankId, objDPResponse.ClientId,
                                    objDPResponse.DPBenificiaryId, "",
                                    Convert.ToString(dtHoldings.Rows[i]["ISIN"]).Trim(), Convert.ToInt32(dtHoldings.Rows[i]["QtyReceived"]), "HOLD RESPONSE SUCCESS"));


                                if (iAppId > 0)
                                {
                                    // Bank-response logging and the manager notification each have
                                    // their own try, so a failure in one still lets the other run
                                    // and the loop continue.
                                    try
                                    {
                                        // Insert the response into bank response table.
                                        InsertDPBankResponse(string.Empty, strUserId, strGroupId,
                                            dtHoldings.Rows[i]["ISIN"].ToString().Trim(),
                                            iAppId, objDPResponse, 0, "HOLD RESPONSE SUCCESS");
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPHoldResponse", ex);
                                    }

                                    // DP_ALLOCATION_MSGCODE must hold an integer. A bad value
                                    // throws outside the inner try and ends the whole method
                                    // through the outer catch, leaving later rows unwritten.
                                    int iDPMessageCode = Convert.ToInt32(ConfigManager.DP_ALLOCATION_MSGCODE.ToString().Trim());
                                    try
                                    {
                                        // Send successful response to manager
                                        SendResponseToManager(iDPMessageCode, strUserId, strGroupId,
                                            dtHoldings.Rows[i]["ISIN"].ToString().Trim(),
                                            iAppId, objDPResponse, "HOLD RESPONSE SUCCESS");
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPHoldResponse", ex);
                                    }

                                }
                            }
                        }

                        // The query string is built only when DPBankId equals the literal
                        // "UCOHOLDSYNC". This comparison is separate from the constant that
                        // selected parser type 11.
                        if (objDPResponse.DPBankId == "UCOHOLDSYNC")
                        {
                            NameValueCollection pcolCollection = new NameValueCollection();
                            pcolCollection.Add("msg", objDPResponse.MessageType.ToString());
                            pcolCollection.Add("UserId", objDPResponse.UserId.Trim());
                            pcolCollection.Add("GroupId", objDPResponse.GroupId.Trim());
                            pcolCollection.Add("BankId", objDPResponse.DPBankId.Trim());
                            pcolCollection.Add("ProductId", strCallingProduct);
                            string strRespURL = "?" + CryptoQueryStringHandler.EncryptQueryStrings(pcolCollection, "<query-string-key>");
                        }
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPUCOHoldSyncResponse", ex);
                return;
            }
            finally
            {
                // Closes whichever fetcher dfDPResp points to at this moment. After the loop, that
                // may be one created by a nested call.
                if (dfDPResp != null && dfDPResp.IsConnected)
                {
                    dfDPResp.CloseConnection();
                }
            }
        }

        /// <summary>
        /// InsertDPHoldingView Method
        /// </summary>
        /// <param name="objDPResponse"></param>
        /// <param name="dtHoldings"></param>
        /// <param name="strRecordsPresent"></param>
        public void InsertDPHoldingView(clsDPResponse objDPResponse,
            DataTable dtHoldings, string strRecordsPresent)
        {
            try
            {
                // Resolves the beneficiary's user, group and DP id, rewrites the holding view for
                // that client row by row when records are present, then builds the encrypted
                // response query string.
                int iRows = 0;
                string strSql = string.Empty;
                string strErrMsg = string.Empty;
                string strUserId = objDPResponse.UserId;
                if (objUser == null)
                {
                    objUser = new User(objDPResponse.UserId, objDPResponse.GroupId, false, true, "", "");
                }

                string[] arrRequestIntiatedFrom = GetDPRequestInitiatedFrom(objDPResponse.UserId.Trim(), objDPResponse.GroupId.Trim());
                string strCallingProduct = arrRequestIntiatedFrom[0];
                string strCallingPage = arrRequestIntiatedFrom[1];

                // The lookup runs against objUser's OM connection string, which is why objUser is
                // created first.
                dfDPResp = new DataFetcher(objUser.UserInfo.OMConString);
                strSql = "Exec stp_GetODINDPGatewayDetails '" + SqlSafe(objDPResponse.ClientId) + "', '', ''";
                DataTable dtBenefDetail = dfDPResp.ExecuteTable(strSql, ref iRows, ref strErrMsg, 0);
                dfDPResp.CloseConnection();
                // More than one match for the ClientId is logged, and the lookup is repeated by
                // UserId and GroupId. That second call's table and error code then replace the
                // first ones.
                if (dtBenefDetail != null && dtBenefDetail.Rows.Count > 1)
                {
                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPHoldingView: duplicate benificiarynumber count " + dtBenefDetail.Rows.Count.ToString() + "|" + objDPResponse.UserId);
                    strSql = "Exec stp_GetODINDPGatewayDetails '', '" + SqlSafe(objDPResponse.UserId) + "', '" + SqlSafe(objDPResponse.GroupId) + "'";
                    dtBenefDetail = dfDPResp.ExecuteTable(strSql, ref iRows, ref strErrMsg, 0);
                    dfDPResp.CloseConnection();
                }
                // Proceeds only when the last lookup reported error code 0. A failed lookup is
                // logged in the else below; a successful lookup with no rows ends silently.
                if (iRows == 0)
                {
                    if (dtBenefDetail != null && dtBenefDetail.Rows.Count > 0)
                    {
                        // The first returned row supplies user, group and DP id. The user and
                        // group also overwrite those on the response object, so the query string
                        // carries the database values.
                        strUserId = dtBenefDetail.Rows[0]["sClientId"].ToString().Trim();
                        objDPResponse.UserId = strUserId;
                        string strGroupId = dtBenefDetail.Rows[0]["sGroupId"].ToString().Trim();
                        objDPResponse.GroupId = strGroupId;
                        string strDPId = dtBenefDetail.Rows[0]["sDPId"].ToString().Trim();
                        if (strRecordsPresent == "Y")
                        {
                            // Holding rows go to the DP gateway database, not to the OM database
                            // used for the lookup.
                            dfDPResp = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                            string strHoldingViewDelete = "N";
                            for (int i = 0; i < dtHoldings.Rows.Count; i++)
                            {
                                // With flag N, or with an empty table, the loop never runs, so no
                                // D statement is sent for that client.
                                if (i == 0)
                                {
                                    strHoldingViewDelete = "D";
                                }
                                else
                                {
                                    strHoldingViewDelete = "N";
                                }
                                strSql = "Exec stp_InsertHoldingView '" + strHoldingViewDelete + "', '" + SqlSafe(strUserId) + "', '" +
                                    SqlSafe(strGroupId) + "', '" + SqlSafe(objDPResponse.DPBankId.Trim()) + "', ";
                                // Apostrophes in scrip names are replaced by backticks rather than
                                // doubled, so "A'B Ltd" is stored as "A`B Ltd".
                                strSql = strSql + "'" + SqlSafe(objDPResponse.ClientId) + "', '" + SqlSafe(strDPId) + "', '" +
                                    Convert.ToString(dtHoldings.Rows[i]["ScripName"]).Trim().Replace("'", "`") + "', ";
                                // Quantities are appended unquoted, as their string form, in the
                                // order FreeQty, BlockedQty, AvailableQty.
                                strSql = strSql + "'" + SqlSafe(Convert.ToString(dtHoldings.Rows[i]["ISIN"]).Trim()) + "', " +
                                    Convert.ToString(dtHoldings.Rows[i]["FreeQty"]).Trim() + ", ";
                                strSql = strSql + Convert.ToString(dtHoldings.Rows[i]["BlockedQty"]).Trim() + ", " +
                                    Convert.ToString(dtHoldings.Rows[i]["AvailableQty"]).Trim() + " ";
                                // Optional trailing arguments follow the columns present. With
                                // UPQTY, the call ends with the unprocessed quantity and, if PRICE
                                // exists, the price. With only PRICE, a 0 fills the unprocessed
                                // position, so a SIB row priced 12.5 ends with ", 0, 12.5".
                                if (dtHoldings.Columns.Contains("UPQTY"))
                                {
                                    strSql = strSql + ", " + Convert.ToString(dtHoldings.Rows[i]["UPQTY"]).Trim();
                                    ErrorLogInfo.WriteInfoLog("UPQTY.cs ** " + dtHoldings.Rows[i]["UPQTY"]);
                                    if (dtHoldings.Columns.Contains("PRICE"))
                                    {
                                        strSql = strSql + ", " + Convert.ToDecimal(dtHoldings.Rows[i]["PRICE"]);
                                    }
                                }
                                else
                                {
                                    if (dtHoldings.Columns.Contains("PRICE"))
                                    {
                                        strSql = strSql + ",0, " + Convert.ToDecimal(dtHoldings.Rows[i]["PRICE"]);
                                    }
                                }

                                iRows = 0;
                                strErrMsg = "";
                                // Every holding statement is written to the info log before it
                                // runs.
                                ErrorLogInfo.WriteInfoLog(strSql);
                                dfDPResp.ExecuteQuery(strSql, ref iRows, ref strErrMsg);
                                dfDPResp.CloseConnection();
                                if (iRows != 0)
                                {
                                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs **  InsertDPHoldingView" + strErrMsg);
                                }
                            }
                        }

                        NameValueCollection pcolCollection = new NameValueCollection();
                        // PNB sends its numeric MessageValue as msg, while every other bank sends
                        // MessageType.
                        if (objDPResponse.DPBankId == "PNB")
                        {
                            pcolCollection.Add("msg", objDPResponse.MessageValue.ToString());
                        }
                        else
                        {
                            pcolCollection.Add("msg", objDPResponse.MessageType.ToString());
                        }
                        // UserId and GroupId here are the values from the lookup, not the ones the
                        // response arrived with.
                        pcolCollection.Add("UserId", objDPResponse.UserId.Trim());
                        pcolCollection.Add("GroupId", objDPResponse.GroupId.Trim());
                        pcolCollection.Add("BankId", objDPResponse.DPBankId.Trim());
                        pcolCollection.Add("ProductId", strCallingProduct);
                        string strRespURL = "?" + CryptoQueryStringHandler.EncryptQueryStrings(pcolCollection, "<query-string-key>");

                    }
                }
                else
                {
                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPHoldingView" + strErrMsg);
                }
                return;
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPHoldingView", ex);
                return;
            }
            finally
            {
                if (dfDPResp != null && dfDPResp.IsConnected)
                {
                    dfDPResp.CloseConnection();
                }
            }
        }

        /// <summary>
        /// InsertDPHoldResponse Method
        /// </summary>
        /// <param name="objDPResponse"></param>
        /// <param name="dtHoldings"></param>
        /// <param name="strRecordsPresent"></param>
        public void InsertDPHoldResponse(clsDPResponse objDPResponse,
            DataTable dtHoldings, string strRecordsPresent)
        {
            // Starts true, so only the PNB three-character RespCode case below turns the alert
            // off.
            bool isSendAlert = true;
            try
            {
                // Resolves the client as InsertDPHoldingView does. Then, for each row, it either
                // updates the holding view, records a success and notifies the manager, or only
                // records a failure.
                string strSql = string.Empty;
                int iRows = 0;
                string strErrMsg = string.Empty;
                string strUserId = objDPResponse.UserId;

                // Read before the loop because InsertDPBankResponse later overwrites RespCode with
                // the per-row result code, "0" or "1". Checking afterwards would test that value
                // instead of the code parsed from the PNB response.
                if (objDPResponse.RespCode != null && objDPResponse.RespCode.Length == 3 && objDPResponse.DPBankId == "PNB")
                {
                    isSendAlert = false;
                }

                if (objUser == null)
                {
                    objUser = new User(objDPResponse.UserId, objDPResponse.GroupId, false, true, "", "");
                }

                string[] arrRequestIntiatedFrom = GetDPRequestInitiatedFrom(objDPResponse.UserId.Trim(), objDPResponse.GroupId.Trim());
                string strCallingProduct = arrRequestIntiatedFrom[0];
                string strCallingPage = arrRequestIntiatedFrom[1];

                dfDPResp = new DataFetcher(objUser.UserInfo.OMConString);
                strSql = "Exec stp_GetODINDPGatewayDetails '" + SqlSafe(objDPResponse.ClientId) + "', '', ''";
                DataTable dtBenefDetail = dfDPResp.ExecuteTable(strSql, ref iRows, ref strErrMsg, 0);
                dfDPResp.CloseConnection();
                // Lookup errors are logged in the else below. A lookup that returns no rows ends
                // without writing or logging anything.
                if (iRows == 0)
                {
                    if (dtBenefDetail != null && dtBenefDetail.Rows.Count > 0)
                    {
                        strUserId = dtBenefDetail.Rows[0]["sClientId"].ToString().Trim();
                        objDPResponse.UserId = strUserId;
                        string strGroupId = dtBenefDetail.Rows[0]["sGroupId"].ToString().Trim();
                        objDPResponse.GroupId = strGroupId;

                        if (strRecordsPresent == "Y")
                        {
                            dfDPResp = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);

                            for (int i = 0; i < dtHoldings.Rows.Count; i++)
                            {
                                // Status decides the row's path. QtyReceived is the quantity used
                                // by the holding view update, the bank response and the manager
                                // request alike.
                                if (Convert.ToBoolean(dtHoldings.Rows[i]["Status"]))
                                {
                                    //Update Holding View

                                    strSql = "Exec stp_UpdateHoldingView '" + SqlSafe(strUserId) + "', '" + SqlSafe(strGroupId)
                                        + "', '" + SqlSafe(objDPResponse.DPBankId.Trim()) + "', ";
                                    strSql = strSql + "'" + SqlSafe(objDPResponse.ClientId) + "', '" + SqlSafe(objDPResponse.DPBenificiaryId) + "', '" +
                                        SqlSafe(dtHoldings.Rows[i]["ISIN"].ToString().Trim()) + "', ";
                                    // The received quantity is passed as it is, positive, whereas
                                    // the release path below negates it for every bank except PNB.
                                    strSql = strSql + dtHoldings.Rows[i]["QtyReceived"].ToString().Trim() + " ";

                                    iRows = 0;
                                    strErrMsg = "";
                                    dfDPResp.ExecuteQuery(strSql, ref iRows, ref strErrMsg);
                                    dfDPResp.CloseConnection();
                                    if (iRows != 0)
                                    {
                                        ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPHoldingView" + strErrMsg);
                                    }
                                    // The bank response and manager steps are wrapped separately,
                                    // so one failing does not stop the other or later rows.
                                    try
                                    {
                                        InsertDPBankResponse(string.Empty, strUserId, strGroupId,
                                            dtHoldings.Rows[i]["ISIN"].ToString().Trim(),
                                            Convert.ToInt32(dtHoldings.Rows[i]["QtyReceived"]), objDPResponse, 0, "HOLD RESPONSE SUCCESS");
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPHoldResponse", ex);
                                    }

                                    // A non-integer DP_ALLOCATION_MSGCODE throws outside these
                                    // inner tries and ends the method through the outer catch,
                                    // leaving later rows unprocessed.
                                    int iDPMessageCode = Convert.ToInt32(ConfigManager.DP_ALLOCATION_MSGCODE.ToString().Trim());
                                    try
                                    {
                                        SendResponseToManager(iDPMessageCode, strUserId, strGroupId,
                                            dtHoldings.Rows[i]["ISIN"].ToString().Trim(),
                                            Convert.ToInt32(dtHoldings.Rows[i]["QtyReceived"]), objDPResponse, "HOLD RESPONSE SUCCESS");
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPHoldResponse", ex);
                                    }
                                }
                                else
                                {
                                    // Failed rows are only recorded, with response code 1; the
                                    // holding view and the manager are left unchanged.
                                    try
                                    {
                                        InsertDPBankResponse(string.Empty, strUserId, strGroupId,
                                            dtHoldings.Rows[i]["ISIN"].ToString().Trim(),
                                            Convert.ToInt32(dtHoldings.Rows[i]["QtyReceived"]), objDPResponse, 1, "HOLD RESPONSE FAILURE");
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPHoldResponse", ex);
                                    }

                                }
                            }
                        }
                        // Only the banks named below build a response query string. PNB sends
                        // MessageValue and is skipped when isSendAlert is false, and ING adds
                        // BatchId from RespBatchId. Any other bank id, such as OBC or the UCO id,
                        // builds none.
                        if (objDPResponse.DPBankId == "PNB")
                        {
                            if(isSendAlert)
                            {
                                NameValueCollection pcolCollection = new NameValueCollection();
                                pcolCollection.Add("msg", objDPResponse.MessageValue.ToString());
                                pcolCollection.Add("UserId", objDPResponse.UserId.Trim());
                                pcolCollection.Add("GroupId", objDPResponse.GroupId.Trim());
                                pcolCollection.Add("BankId", objDPResponse.DPBankId.Trim());
                                pcolCollection.Add("ProductId", strCallingProduct);
                                string strRespURL = "?" + CryptoQueryStringHandler.EncryptQueryStrings(pcolCollection, "<query-string-key>");
                            }
                            
                        }
                        else if (objDPResponse.DPBankId == "BOM" || objDPResponse.DPBankId == "SIB" ||
                            objDPResponse.DPBankId == "CBI" || objDPResponse.DPBankId == "HDFC" ||
                            objDPResponse.DPBankId == "ANDHRA" || objDPResponse.DPBankId == "UBI"
                            || objDPResponse.DPBankId == "BOB" || objDPResponse.DPBankId == "AXISNSDL"
                            || objDPResponse.DPBankId == "AXISCDSL" || objDPResponse.DPBankId == "SHCIL")
                        {
                            NameValueCollection pcolCollection = new NameValueCollection();
                            pcolCollection.Add("msg", objDPResponse.MessageType.ToString());
                            pcolCollection.Add("UserId", objDPResponse.UserId.Trim());
                            pcolCollection.Add("GroupId", objDPResponse.GroupId.Trim());
                            pcolCollection.Add("BankId", objDPResponse.DPBankId.Trim());
                            pcolCollection.Add("ProductId", strCallingProduct);
                            string strRespURL = "?" + CryptoQueryStringHandler.EncryptQueryStrings(pcolCollection, "<query-string-key>");
                        }
                        else if (objDPResponse.DPBankId == "FED")
                        {
                            NameValueCollection pcolCollection = new NameValueCollection();
                            pcolCollection.Add("msg", objDPResponse.MessageType.ToString());
                            pcolCollection.Add("UserId", objDPResponse.UserId.Trim());
                            pcolCollection.Add("GroupId", objDPResponse.GroupId.Trim());
                            pcolCollection.Add("BankId", objDPResponse.DPBankId.Trim());
                            pcolCollection.Add("ProductId", strCallingProduct);
                            string strRespURL = "?" + CryptoQueryStringHandler.EncryptQueryStrings(pcolCollection, "<query-string-key>");
                        }
                        else if (objDPResponse.DPBankId.Trim() == "ING")
                        {
                            NameValueCollection pcolCollection = new NameValueCollection();
                            pcolCollection.Add("msg", objDPResponse.MessageType.ToString());
                            pcolCollection.Add("UserId", objDPResponse.UserId.Trim());
                            pcolCollection.Add("GroupId", objDPResponse.GroupId.Trim());
                            pcolCollection.Add("BankId", objDPResponse.DPBankId.Trim());
                            // RespBatchId.Trim throws when ReqBatchId was never set. The outer
                            // catch logs that after all rows were already written.
                            pcolCollection.Add("BatchId", objDPResponse.RespBatchId.Trim());
                            pcolCollection.Add("ProductId", strCallingProduct);
                            string strRespURL = "?" + CryptoQueryStringHandler.EncryptQueryStrings(pcolCollection, "<query-string-key>");
                        }
                    }
                }
                else
                {
                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPHoldResponse" + strErrMsg);
                }
                return;
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPHoldResponse", ex);
                return;
            }
            finally
            {
                if (dfDPResp != null && dfDPResp.IsConnected)
                {
                    dfDPResp.CloseConnection();
                }
            }
        }

        /// <summary>
        /// InsertDPReleaseResponse Method
        /// </summary>
        /// <param name="objDPResponse"></param>
        /// <param name="dtHoldings"></param>
        /// <param name="strRecordsPresent"></param>
        public void InsertDPReleaseResponse(clsDPResponse objDPResponse,
            DataTable dtHoldings, string strRecordsPresent)
        {
            try
            {
                // Handles release responses like InsertDPHoldResponse does holds, but adjusts the
                // quantity sign per bank and marks each row whose bank response was recorded
                // through UpdateDPResponseStatus.
                int iRows = 0;
                string strSql = string.Empty;
                string strErrMsg = string.Empty;
                string strUserId = objDPResponse.UserId;

                if (objUser == null)
                {
                    objUser = new User(objDPResponse.UserId, objDPResponse.GroupId, false, true, "", "");
                }

                string[] arrRequestIntiatedFrom = GetDPRequestInitiatedFrom(objDPResponse.UserId.Trim(), objDPResponse.GroupId.Trim());
                string strCallingProduct = arrRequestIntiatedFrom[0];

                dfDPResp = new DataFetcher(objUser.UserInfo.OMConString);
                strSql = "Exec stp_GetODINDPGatewayDetails '" + SqlSafe(objDPResponse.ClientId) + "', '', ''";
                DataTable dtBenefDetail = dfDPResp.ExecuteTable(strSql, ref iRows, ref strErrMsg, 0);
                dfDPResp.CloseConnection();

                if (iRows == 0)
                {
                    if (dtBenefDetail != null && dtBenefDetail.Rows.Count > 0)
                    {
                        strUserId = dtBenefDetail.Rows[0]["sClientId"].ToString().Trim();
                        objDPResponse.UserId = strUserId;
                        string strGroupId = dtBenefDetail.Rows[0]["sGroupId"].ToString().Trim();
                        objDPResponse.GroupId = strGroupId;

                        if (strRecordsPresent == "Y")
                        {
                            int iReleaseQtyReceived = 0;
                            int iPnbQtySent = 0;
                            int iPnbQtyReceived = 0;
                            string strISIN = string.Empty;
                            string strQtyReceived = string.Empty;
                            // Read once before the loop, so a bad DP_ALLOCATION_MSGCODE stops the
                            // method before any row is touched.
                            int iDPMessageCode = Convert.ToInt32(ConfigManager.DP_ALLOCATION_MSGCODE.ToString().Trim());

                            dfDPResp = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                            for (int i = 0; i < dtHoldings.Rows.Count; i++)
                            {
                                strISIN = dtHoldings.Rows[i]["ISIN"].ToString().Trim();
                                // iPnbQtySent takes each row's QtyReceived. Convert.ToInt32 on the
                                // text throws for a non-numeric value, which ends the method
                                // through the outer catch.
                                iPnbQtySent = Convert.ToInt32(dtHoldings.Rows[i]["QtyReceived"].ToString().Trim());

                                // PNB releases keep the received quantity positive, while all
                                // other banks negate it before the holding view update.
                                // QtyReceived 50 gives +50 for PNB and -50 otherwise.
                                if (objDPResponse.DPBankId == "PNB")
                                {
                                    iReleaseQtyReceived = iPnbQtySent;
                                }
                                else
                                {
                                    iReleaseQtyReceived = -1 * iPnbQtySent;
                                }

                                // Holds the SUCCESS or FAILURE message written with the bank
                                // response record below.
                                string strResponseMsg = string.Empty;
                                if (Convert.ToBoolean(dtHoldings.Rows[i]["Status"]))
                                {
                                    //Update Holding View
                                    strSql = "Exec stp_UpdateHoldingView '" + SqlSafe(strUserId) + "', '" + SqlSafe(strGroupId)
                                        + "', '" + SqlSafe(objDPResponse.DPBankId.Trim()) + "', ";
                                    strSql = strSql + "'" + SqlSafe(objDPResponse.ClientId) + "', '" + SqlSafe(objDPResponse.DPBenificiaryId) + "', '" +
                                        SqlSafe(strISIN) + "', ";
                                    strSql = strSql + iReleaseQtyReceived.ToString() + " ";

                                    iRows = 0;
                                    // iPnbQtyReceived is reused as the response code passed to
                                    // InsertDPBankResponse: 0 for a successful row here, 1 for a
                                    // failed one below.
                                    iPnbQtyReceived = 0;
                                    strErrMsg = string.Empty;
                                    strResponseMsg = "RELEASE RESPONSE SUCCESS";
                                    dfDPResp.ExecuteQuery(strSql, ref iRows, ref strErrMsg);
                                    dfDPResp.CloseConnection();
                                    if (iRows != 0)
                                    {
                                        ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPReleaseResponse" + strErrMsg);
                                    }
                                }
                                else
                                {
                                    iPnbQtyReceived = 1;
                                    strResponseMsg = "RELEASE RESPONSE FAILURE";

                                    try
                                    {
                                        SendResponseToManager(iDPMessageCode, strUserId, strGroupId,
                                            strISIN, iReleaseQtyReceived, objDPResponse, "HOLD RESPONSE SUCCESS");
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPReleaseResponse", ex);
                                    }

                                }
                                // InsertDPBankResponse catches its own errors and returns false,
                                // so isSuccess is false only when that insert threw.
                                // UpdateDPResponseStatus is then skipped for that row.
                                bool isSuccess = false;
                                try
                                {
                                    isSuccess = InsertDPBankResponse(string.Empty,
                                    strUserId, strGroupId, strISIN,
                                    iPnbQtySent, objDPResponse, iPnbQtyReceived, strResponseMsg);
                                }
                                catch (Exception ex)
                                {
                                    ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPReleaseResponse", ex);
                                }
                                

                                if (isSuccess)
                                {
                                    UpdateDPResponseStatus(strUserId, strGroupId,
                                        dtHoldings.Rows[i]["ISIN"].ToString().Trim(), objDPResponse, "Y");
                                }
                            }
                        }

                        // PNB sends MessageValue and the listed banks MessageType. Other bank ids,
                        // such as HDFC or FED, add no msg entry but still add the remaining keys.
                        NameValueCollection pcolCollection = new NameValueCollection();
                        if (objDPResponse.DPBankId == "PNB")
                        {
                            pcolCollection.Add("msg", objDPResponse.MessageValue.ToString());
                        }
                        else if (objDPResponse.DPBankId == "BOM" || objDPResponse.DPBankId == "SIB"
                            || objDPResponse.DPBankId == "CBI" || objDPResponse.DPBankId == "ANDHRA"
                            || objDPResponse.DPBankId == "UBI" || objDPResponse.DPBankId.Trim() == "ING"
                            || objDPResponse.DPBankId == "BOB" || objDPResponse.DPBankId == "AXISNSDL" ||
                            objDPResponse.DPBankId == "AXISCDSL" || objDPResponse.DPBankId == "SHCIL")
                        {
                            pcolCollection.Add("msg", objDPResponse.MessageType.ToString());
                        }
                        pcolCollection.Add("UserId", objDPResponse.UserId.Trim());
                        pcolCollection.Add("GroupId", objDPResponse.GroupId.Trim());
                        pcolCollection.Add("BankId", objDPResponse.DPBankId.Trim());
                        pcolCollection.Add("ProductId", strCallingProduct);
                        string strRespURL = "?" + CryptoQueryStringHandler.EncryptQueryStrings(pcolCollection, "<query-string-key>");
                    }
                }
                else
                {
                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPReleaseResponse" + strErrMsg);
                }
                return;
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPReleaseResponse", ex);
                return;
            }
            finally
            {
                if (dfDPResp != null && dfDPResp.IsConnected)
                {
                    dfDPResp.CloseConnection();
                }
            }
        }

        /// <summary>
        /// InsertDPBankResponse Method
        /// </summary>
        /// <param name="strAppId"></param>
        /// <param name="strUserId"></param>
        /// <param name="strGroupId"></param>
        /// <param name="strISINNo"></param>
        /// <param name="intQuantity"></param>
        /// <param name="objDPResponse"></param>
        /// <param name="intResponseCode"></param>
        /// <param name="strResponseMsg"></param>
        /// <returns></returns>
        public bool InsertDPBankResponse(string strAppId, string strUserId,
            string strGroupId, string strISINNo, int intQuantity, clsDPResponse objDPResponse,
            int intResponseCode, string strResponseMsg)
        {
            // Starts true and turns false only when a step below throws. A non-zero procedure
            // error code is only logged and still returns true.
            bool blnSuccess = true;
            try
            {
                int iErrCode = 0;
                string strSql = "";
                string strMsg = "";
                string strMsgType = string.Empty;
                // Builds one stp_InsertDPBankResponse call whose message type depends on the bank.
                // For the UCO id it also records a matching stp_InsertDPBankRequest row.
                dfDPResp = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                if (objDPResponse.DPBankId == "PNB")
                {
                    // PNB passes its MessageValue as the message type; the other branches below
                    // derive the type from the bank and message.
                    strSql = "Exec stp_InsertDPBankResponse '" + SqlSafe(strAppId) + "', '" + objDPResponse.MessageValue + "', ";
                }
                else if (objDPResponse.DPBankId == "BOM" || objDPResponse.DPBankId == "ING"
                    || objDPResponse.DPBankId == "SIB" || objDPResponse.DPBankId == "CBI"
                    || objDPResponse.DPBankId == "HDFC" || objDPResponse.DPBankId == "ANDHRA" ||
                    objDPResponse.DPBankId == "UBI" || objDPResponse.DPBankId == "BOB" || objDPResponse.DPBankId == "AXISNSDL" ||
                    objDPResponse.DPBankId == "AXISCDSL" || objDPResponse.DPBankId == "SHCIL")
                {
                    // The listed XML banks map HARP to 1 and HRRP to 2. Any other message type
                    // leaves an empty string in that position.
                    if (objDPResponse.MessageType.Trim().Equals("HARP"))
                    {
                        strMsgType = "1";
                    }
                    else if (objDPResponse.MessageType.Trim().Equals("HRRP"))
                    {
                        strMsgType = "2";
                    }
                    strSql = "Exec stp_InsertDPBankResponse '" + SqlSafe(strAppId) + "', '" + strMsgType + "', ";
                }
                else if (objDPResponse.DPBankId == Constants.C_S_BANK_ID_UCOHOLDSYNC)
                {
                    strMsgType = "1";
                    strSql = "Exec stp_InsertDPBankResponse '" + SqlSafe(strAppId) + "', '" + strMsgType + "', ";
                }
                else if (objDPResponse.DPBankId == "FED")
                {
                    // FED maps BITB203A to MessageValue 1 and BITB204A to 2. These assignments
                    // change the shared response object, so later callers see the new
                    // MessageValue, TransactionReferenceNo (taken from SMID) and BankRefNo (taken
                    // from strHostMsgId).
                    if (objDPResponse.MessageType.Trim() == "BITB203A")
                    {
                        objDPResponse.MessageValue = 1; //HOLD RESPONSE
                    }
                    else if (objDPResponse.MessageType.Trim() == "BITB204A")
                    {
                        objDPResponse.MessageValue = 2; //Release response
                    }
                    strSql = "Exec stp_InsertDPBankResponse '" + SqlSafe(strAppId) + "', '" + objDPResponse.MessageValue + "', ";
                    objDPResponse.TransactionReferenceNo = objDPResponse.SMID;
                    objDPResponse.BankRefNo = objDPResponse.strHostMsgId;
                }
                // RespCode is replaced by the numeric result code for every bank except ING, which
                // keeps the code parsed from its response. For other banks, the last row processed
                // decides the final RespCode.
                if (objDPResponse.DPBankId.Trim() != "ING")
                {
                    objDPResponse.RespCode = Convert.ToString(intResponseCode);
                }
                // The remaining arguments, in order, are transaction reference, user, group,
                // exchange, bank, client, beneficiary, ISIN, quantity (unquoted), bank reference,
                // numeric response code, message and RespCode.
                strSql = strSql + "'" + SqlSafe(objDPResponse.TransactionReferenceNo) + "', '" + SqlSafe(strUserId) + "', '"
                    + SqlSafe(strGroupId) + "', ";
                strSql = strSql + "'" + SqlSafe(objDPResponse.Exchange) + "', '" +
                    SqlSafe(objDPResponse.DPBankId) + "', ";
                strSql = strSql + "'" + SqlSafe(objDPResponse.ClientId) + "', '" + SqlSafe(objDPResponse.DPBenificiaryId) + "', ";
                strSql = strSql + "'" + SqlSafe(strISINNo) + "', " + intQuantity + ", ";
                strSql = strSql + "'" + SqlSafe(objDPResponse.BankRefNo) + "', " + intResponseCode + ", '" + SqlSafe(strResponseMsg) + "', '" + SqlSafe(objDPResponse.RespCode) + "' ";


                dfDPResp.ExecuteQuery(strSql, ref iErrCode, ref strMsg);
                if (iErrCode != 0)
                {
                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPBankResponse" + strMsg);
                }

                // The UCO id also writes a request row using objUser's UserCode and OMIP, so
                // objUser must already exist. The UCO path creates it in
                // InsertDPUCOHoldSyncResponse before calling here.
                if (objDPResponse.DPBankId == Constants.C_S_BANK_ID_UCOHOLDSYNC)
                {
                    strSql = "Exec stp_InsertDPBankRequest '" + SqlSafe(strAppId) + "', '" + objDPResponse.MessageValue + "', ";
                    strSql = strSql + "'" + SqlSafe(objDPResponse.TransactionReferenceNo) + "', '" +
                    SqlSafe(strUserId) + "', '" + SqlSafe(strGroupId) + "', '" + SqlSafe(objUser.UserCode) + "', ";
                    strSql = strSql + "'" + SqlSafe(objUser.UserInfo.OMIP) + "', '" +
                    SqlSafe(objDPResponse.Exchange) + "', '" + SqlSafe(objDPResponse.DPBankId) + "', ";
                    strSql = strSql + "'" + SqlSafe(objDPResponse.ClientId) + "', '" + SqlSafe(objDPResponse.DPBenificiaryId) + "', ' ', ";
                    strSql = strSql + "'" + SqlSafe(strISINNo) + "', " + intQuantity + ", ' ', ' '";
                    dfDPResp.ExecuteQuery(strSql, ref iErrCode, ref strMsg);
                    if (iErrCode != 0)
                    {
                        ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** InsertDPBankResponse" + strMsg);
                    }
                }

                dfDPResp.CloseConnection();
            }
            catch (Exception ex)
            {
                blnSuccess = false;
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "InsertDPBankResponse", ex);
            }
            finally
            {
                if (dfDPResp != null && dfDPResp.IsConnected)
                {
                    dfDPResp.CloseConnection();
                }
            }
            return blnSuccess;
        }

        /// <summary>
        /// SendResponseToManager Method
        /// </summary>
        /// <param name="intDPMessageCode"></param>
        /// <param name="strUserId"></param>
        /// <param name="strGroupId"></param>
        /// <param name="strISINNo"></param>
        /// <param name="intQuantity"></param>
        /// <param name="objDPResponse"></param>
        /// <param name="strResponseMsg"></param>
        public bool SendResponseToManager(int intDPMessageCode, string strUserId, string strGroupId,
            string strISINNo, int intQuantity, clsDPResponse objDPResponse, string strResponseMsg)
        {
            // Returns false only when an exception is thrown. A lookup error, or no matching row,
            // leaves it true without any manager request being sent.
            bool blnSuccess = true;

            try
            {
                string strSql = "";
                int iErrCode = 0;
                string strErrMsg = "";
                if (objUser == null)
                {
                    objUser = new User(objDPResponse.UserId, objDPResponse.GroupId, false, true, "", "");
                }

                // The manager and dealer are found by TransactionReferenceNo and ISIN, so the
                // transaction reference must already be set on the response object.
                dfDPResp = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                strSql = "Exec stp_GetDPOMSDetails '" + SqlSafe(objDPResponse.TransactionReferenceNo) + "', '" + SqlSafe(strISINNo) + "' ";
                DataTable dtOMSDetails = dfDPResp.ExecuteTable(strSql, ref iErrCode, ref strErrMsg, 0);

                // Closed before the manager call, which receives both the OM and DP gateway
                // connection strings as arguments.
                dfDPResp.CloseConnection();
                if (iErrCode == 0)
                {
                    if (dtOMSDetails.Rows.Count > 0)
                    {
                        // Only the first matching row's manager id and dealer code are used.
                        string strManagerId = Convert.ToString(dtOMSDetails.Rows[0]["sManagerId"]);
                        string strDealerCode = Convert.ToString(dtOMSDetails.Rows[0]["sDealerCode"]);
                        string OMConString = objUser.UserInfo.OMConString;
                        string DPGConString = GenericConfigManager.DPGATEWAY_CONN_STRING;
                        clsDPOMSRequest objApp = new clsDPOMSRequest();
                        // With DP_ALLOW_COLLATERAL_BENEFITS on, the quantity is passed in both
                        // quantity positions; with it off, the second is 0. For 100 shares that is
                        // 100 and 100 versus 100 and 0.
                        if (GenericConfigManager.DP_ALLOW_COLLATERAL_BENEFITS)
                        {
                            objApp.DPAllocDeallocRequest(strManagerId, OMConString, DPGConString, strUserId, strGroupId,
                            objDPResponse.Exchange, objDPResponse.DPBankId, strISINNo,
                            objDPResponse.DPBenificiaryId, intQuantity, intQuantity, strDealerCode, 0d, 0, intDPMessageCode,
                            strResponseMsg, objDPResponse.TransactionReferenceNo, SITemplateID);
                        }
                        else
                        {
                            objApp.DPAllocDeallocRequest(strManagerId, OMConString, DPGConString, strUserId, strGroupId,
                                objDPResponse.Exchange, objDPResponse.DPBankId, strISINNo,
                                objDPResponse.DPBenificiaryId, intQuantity, 0, strDealerCode, 0d, 0, intDPMessageCode,
                                strResponseMsg, objDPResponse.TransactionReferenceNo, SITemplateID);
                        }
                    }
                }
                else
                {
                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** SendHoldResponseToManager" + strErrMsg);
                }
            }
            catch (Exception ex)
            {
                blnSuccess = false;
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "SendHoldResponseToManager", ex);
            }
            finally
            {
                if (dfDPResp != null && dfDPResp.IsConnected)
                {
                    dfDPResp.CloseConnection();
                }
            }
            return blnSuccess;
        }

        private string GetResponseErrorDesc(string strRespCode)
        {
            // Maps a FED result code to fixed text for the info log. The code is trimmed first,
            // several codes share the same text, and an unknown code gives an empty string. A null
            // code would throw, but the only caller checks its length first.
            string strErrMsg = string.Empty;
            switch (strRespCode.Trim())
            {
                case "001":
                    strErrMsg = "Invalid Message Format";
                    break;
                case "114":
                    strErrMsg = "Invalid Account Number";
                    break;
                case "115":
                    strErrMsg = "Function not supported";
                    break;
                case "116":
                    strErrMsg = "Funds Insufficient";
                    break;
                case "119":
                    strErrMsg = "Transaction not allowed on account";
                    break;
                case "121":
                    strErrMsg = "Withdrawal Limit exceeded";
                    break;
                case "180":
                    strErrMsg = "Transfer Limit exceeded";
                    break;
                case "181":
                    strErrMsg = "All cheque not in same book";
                    break;
                case "182":
                    strErrMsg = "Could not stop all cheque";
                    break;
                case "183":
                    strErrMsg = "All cheque not of same acct";
                    break;
                case "902":
                    strErrMsg = "Please contact admin";
                    break;
                case "904":
                    strErrMsg = "Please contact admin";
                    break;
                case "906":
                    strErrMsg = "Cutover in progress";
                    break;
                case "907":
                    strErrMsg = "Host not available";
                    break;
                case "908":
                    strErrMsg = "Host not available";
                    break;
                case "909":
                    strErrMsg = "System malfunction";
                    break;
                case "911":
                    strErrMsg = "Host not available";
                    break;
                case "913":
                    strErrMsg = "Duplicate transaction";
                    break;
                case "999":
                    strErrMsg = "Failed";
                    break;
                case "X01":
                    strErrMsg = "Invalid Signature or certificate details";
                    break;
                case "X02":
                    strErrMsg = "Invalid or Inactive Corporate Id";
                    break;
                case "X03":
                    strErrMsg = "Corporate is not allowed for selected Message";
                    break;
                case "X05":
                    strErrMsg = "Invalid Length (Response ISO message)";
                    break;
                case "X09":
                    strErrMsg = "Invalid Fund Transfer Enquiry";
                    break;
                case "X11":
                    strErrMsg = "Invalid Length (Input Corporate message)";
                    break;
                case "X12":
                    strErrMsg = "Invalid Debit Account No ";
                    break;
                case "X13":
                    strErrMsg = "Message already transfered";
                    break;
                case "X14":
                    strErrMsg = "Remark field is empty";
                    break;
                case "X15":
                    strErrMsg = "Invalid IFSC Code";
                    break;
                case "X16":
                    strErrMsg = "Missing RTGS Corporate setup details";
                    break;
                case "X17":
                    strErrMsg = "Invalid RTGS Message Characters";
                    break;
                case "X18":
                    strErrMsg = "RTGS Rejection - QPH";
                    break;
                case "X19":
                    strErrMsg = "RTGS Rejection - PI";
                    break;
                case "X20":
                    strErrMsg = "RTGS Rejction - Other bank";
                    break;
                case "186":
                    strErrMsg = "Block Amount not available";
                    break;
                case "X21":
                    strErrMsg = "RTGS Message Generation - System Error";
                    break;
                case "X22":
                    strErrMsg = "Action Message - Mandatory Fields Missing";
                    break;
                case "X23":
                    strErrMsg = "Action Message - Invalid Beneficiary Account";
                    break;
                case "X24":
                    strErrMsg = "DD Message - Invalid DD Payable City";
                    break;
                case "X25":
                    strErrMsg = "Message Invalid Values";
                    break;
                case "X26":
                    strErrMsg = "---";
                    break;
                case "X27":
                    strErrMsg = "DP Error BackOffice Description";
                    break;
                case "X28":
                    strErrMsg = "NEFT - Senders Customer ID cannot be blank";
                    break;
                default:
                    strErrMsg = string.Empty;
                    break;
            }
            return strErrMsg;
        }

        private void UpdateDPResponseStatus(string strUserId, string strGroupId,
            string strISINNo, clsDPResponse objResp, string strFlag)
        {
            try
            {
                // Passes user, group, ISIN, the response's TransactionReferenceNo and the flag to
                // stp_DPUpdateResponseStatus. InsertDPReleaseResponse calls it with Y after a bank
                // response was recorded. Errors are only logged, never returned.
                string strSql = "";
                int iErrCode = 0;
                string strErrMsg = "";
                dfDPResp = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                strSql = "Exec stp_DPUpdateResponseStatus '" + SqlSafe(strUserId) +
                    "', '" + SqlSafe(strGroupId) + "', '" + SqlSafe(strISINNo) + "', '" +
                    SqlSafe(objResp.TransactionReferenceNo) + "', '" + SqlSafe(strFlag) + "' ";
                dfDPResp.ExecuteQuery(strSql, ref iErrCode, ref strErrMsg);
                dfDPResp.CloseConnection();
                if (iErrCode != 0)
                {
                    ErrorLogInfo.WriteInfoLog("AllDPResponse.cs ** UpdateDPResponseStatus" + strErrMsg);
                }
                return;
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "UpdateDPResponseStatus", ex);
                return;
            }
            finally
            {
                if (dfDPResp != null && dfDPResp.IsConnected)
                {
                    dfDPResp.CloseConnection();
                }
            }
        }

        private string[] GetDPRequestInitiatedFrom(string strUserId, string strGroupId)
        {
            // Always returns a two-element array. Any failure, such as no row for the user and
            // group, leaves both entries null rather than throwing.
            string[] strReqIntFrom = new string[2];
            DataSet dsDPRequestInitiatedFrom = new DataSet();
            try
            {
                // Reads the first row of the first table returned by
                // stp_DPGetRequestInitiatedFrom: index 0 gets sCallingProduct and index 1 gets
                // sCallingPage.
                DataTable dtDPClientDetail = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true).ExecuteDataSet("stp_DPGetRequestInitiatedFrom", strUserId, strGroupId).Tables[0];
                strReqIntFrom[0] = dtDPClientDetail.Rows[0]["sCallingProduct"].ToString();
                strReqIntFrom[1] = dtDPClientDetail.Rows[0]["sCallingPage"].ToString();
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("AllDPResponse.cs", "GetDPRequestInitiatedFrom", ex);

            }
            return strReqIntFrom;
        }

        private static string SqlSafe(object value)
        {
            // Convert.ToString turns null into an empty string, and single quotes are doubled, so
            // "A'B" is embedded as 'A''B' inside the quoted SQL literal.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
