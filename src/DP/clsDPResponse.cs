/*
 * Holds one depository gateway reply and fills it from three kinds of input. FormResponse picks a
 * parser by group code: plain query values, an XML document with TXNHDR/TXNDTL or flat header
 * tags, or a fixed-width text record. FormALNETROResponse reads an XML reply with OpData and
 * ErrorData sections. Several branches then call SetDPUserDetails, which looks the client up
 * through a stored procedure and overwrites UserId, GroupId and DematAccNo. The parsers only
 * assign the fields they find and never clear the rest, except that FormALNETROResponse first
 * empties Result, so an instance reused across calls keeps earlier values.
 */
using System;
using System.Web;
using System.Xml;
using System.Collections.Specialized;
using FT.GenericBL;
using FT.GenericErrorLog;
using GenericDBManipulation;
using System.Data.SqlClient;
using System.Data;

namespace WEBBL.DP
{
    using DataFetcher = GenericDBManipulation.DataFetcher;
    /// <summary>
    /// Summary description for DPResponseClass
    /// </summary>
    public class clsDPResponse
    {
        #region "Member Variable"
        string _strHoldActionType;
        string _strDate;
        #endregion
        #region "Class Variable"
        public string SITemplateID { get; set; }
        public string RespCode { get; set; }
        public string RespBatchId { get; set; }
        public string ErrSource { get; set; }
        public string ErrCode { get; set; }
        public string ErrorDesc { get; set; }
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public int MessageValue { get; set; }
        public string Exchange { get; set; }
        public string TransactionReferenceNo { get; set; }
        public string DateTime { get; set; }
        public string DPBenificiaryId { get; set; }
        public string ClientId { get; set; }
        public string DematAccNo { get; set; }
        public string DPBankId { get; set; }
        public string BrokerId { get; set; }
        public string Result { get; set; }
        public string BankRefNo { get; set; }
        public string MessageType { get; set; }

        //EDPM ON-BOARDING PARAMETERS

        public string MessageVersion { get; set; }
        /// <summary>
        /// These three have no access modifier and so are private. The parsers fill SystemID and
        /// CRefNo, but nothing outside this class can read them.
        /// </summary>
        string RelationID { get; set; }
        string SystemID { get; set; }
        string CRefNo { get; set; }
        public string SMID { get; set; }
        public string ClientName { get; set; }
        public int BalType { get; set; }
        public string Remarks { get; set; }
        public string Filler { get; set; }

        //EDPM MSG PARAMETERS

        public string ISIN { get; set; }
        public string strHolBalType { get; set; }
        public string strHoBal { get; set; }
        public string strFreBalType { get; set; }
        public string strFreBal { get; set; }
        public string strResultCode { get; set; }
        public string strHostMsgId { get; set; }
        /// <summary>
        /// Blank or whitespace-only values read as "P". The getter calls Trim on the field, so the
        /// field must be set first, either through the setter or by the BITB103A/BITB104A parse.
        /// Reading it on a fresh instance throws.
        /// </summary>
        public string strHoldActionType
        {
            get
            {
                if (_strHoldActionType.Trim() == "")
                    return "P";
                return _strHoldActionType;
            }
            set
            {
                _strHoldActionType = value;
            }
        }

        /// <summary>
        /// Returns the stored text parsed by Convert.ToDateTime under the current culture and
        /// formatted as yyyyMMdd, or an empty string when the stored text is blank. As with
        /// strHoldActionType, the field must be set before reading, and text the culture cannot
        /// parse throws.
        /// </summary>
        public string strDate
        {
            get
            {
                if (!(_strDate.Trim() == ""))
                    return Convert.ToDateTime(_strDate).ToString("yyyyMMdd");
                return string.Empty;
            }
            set
            {
                _strDate = value;
            }
        }

        public string strProcessCode { get; set; }
        public string strActionId { get; set; }
        public int QuantityAffected { get; set; }
        public string MulScripsBal { get; set; } //multiple scrip balance parameter

        #endregion
        #region "Class Methods"
        public clsDPResponse()
        {
        }

        /// <summary>
        /// Reads one key from the collection. A missing key gives null, and a key sent more than
        /// once gives its values joined by commas, as NameValueCollection does.
        /// </summary>
        public string GetValue(NameValueCollection pcolQueryString, string strpName)
        {
            return pcolQueryString[strpName];
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted literal built in
        /// SetDPUserDetails; for example, a'b becomes a''b. Null becomes an empty string and is
        /// passed as ''.
        /// </summary>
        private static string EscapeSqlValue(string strValue)
        {
            return strValue == null ? string.Empty : strValue.Replace("'", "''");
        }

        /// <summary>
        /// Runs stp_GetDPUserDetails on the DP gateway connection, passing the client id, bank id
        /// and user id as three quoted arguments that default to empty strings. Only the first
        /// returned row is read. A null table or no rows leaves the three properties as they were.
        /// Any exception is logged with WriteWCFErrorLog and swallowed, so callers continue with
        /// whatever values the object already had.
        /// </summary>
        public void SetDPUserDetails(String strDPClientId, String strDPBankId = "", String strUserId = "")
        {
            try
            {

                Int32 intErrNo = 0;
                String strErrMessage = "";

                DataFetcher objDataFetcher = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                DataTable dtUserDetails = objDataFetcher.ExecuteTable("Exec stp_GetDPUserDetails '" + EscapeSqlValue(strDPClientId) + "', '" + EscapeSqlValue(strDPBankId) + "', '" + EscapeSqlValue(strUserId) + "'", ref intErrNo, ref strErrMessage, 0);
                objDataFetcher.CloseConnection();
                if (dtUserDetails != null)
                {
                    if (dtUserDetails.Rows.Count > 0)
                    {                        
                        // DematAccNo takes sDPClientId here. The group 11 branch later cuts the DP
                        // id from its first 8 characters.
                        this.UserId = Convert.ToString(dtUserDetails.Rows[0]["sUserId"]);
                        this.GroupId = Convert.ToString(dtUserDetails.Rows[0]["sGroupId"]);
                        this.DematAccNo = Convert.ToString(dtUserDetails.Rows[0]["sDPClientId"]);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("clsDPResponse.cs", "SetDPUserDetails", ex);
            }
        }
        //'Method to Return the form Response
        public void FormResponse(NameValueCollection colpResponse, string strpGroupCode, string strpBankId)
        {
            //GroupCode(1) = Account Holder Details
            //GroupCode(2) = Account Holder Additional details
            //GroupCode(3) = ECM ON Boarding or Offboarding
            //GroupCode(5) = Enquiry of Demat Account Information
            //GroupCode(6) = Status Enquiry for Existing Request
            //GroupCode(7) = Status Enquiry for System Queried Requests
            //GroupCode(8) = Enquiry of Holding Balance
            //GroupCode(9) = Enquiry for Demat Request Number
            //GroupCode(10) = Enquiry of Transaction history

            //GroupCode(11) = EDPM on Boarding or off boarding
            //GroupCode(12) = Account Modification Request
            //GroupCode(13) = High Value Account Approval
            //GroupCode(14) = Benificiary on Boarding
            //GroupCode(15) = Query on Benificiary Information

            switch (strpGroupCode)
            {
                // Account holder reply as plain query values. MessageValue comes from "msg"
                // through Convert.ToInt32, so a missing value gives 0 and non-numeric text throws,
                // uncaught here. The user lookup runs right after ClientId is read, before Result
                // and the remaining fields.
                case "1":
                    //'Account Holder Details
                    MessageValue = Convert.ToInt32(GetValue(colpResponse, "msg"));
                    ClientId = GetValue(colpResponse, "clid");
                    SetDPUserDetails(this.ClientId, "", "");
                    this.Result = GetValue(colpResponse, "record");

                    this.DPBankId = strpBankId;

                    // With no "record" value but an approval code, Result is built from the ISIN
                    // and Qty values. Code "000" after trimming gives "X,10, true ,10" for ISIN X
                    // and Qty 10; any other code gives "X,10, false ,10". RespCode keeps the
                    // untrimmed code, and MessageValue 4 is lowered to 3. ISIN and Qty must both
                    // be present, since ToString on a missing value throws.
                    if (this.Result == null && GetValue(colpResponse, "approvalcode") != null)
                    {
                        if (this.MessageValue == 4)
                        {
                            this.MessageValue = 3;
                        }
                        if (GetValue(colpResponse, "approvalcode").ToString().Trim() == "000")
                        {
                            this.Result = GetValue(colpResponse, "ISIN").ToString() + "," + GetValue(colpResponse, "Qty").ToString() + ", true ," + GetValue(colpResponse, "Qty").ToString();
                            this.RespCode = GetValue(colpResponse, "approvalcode").ToString();
                        }
                        else
                        {
                            this.Result = GetValue(colpResponse, "ISIN").ToString() + "," + GetValue(colpResponse, "Qty").ToString() + ", false ," + GetValue(colpResponse, "Qty").ToString();
                            this.RespCode = GetValue(colpResponse, "approvalcode").ToString();
                        }
                    }

                    // A no-record reply stops here, so the broker, exchange, DP id, transaction
                    // reference and bank reference keep their earlier values.
                    if (this.MessageValue == (int)DPBankResponse.NoRecordFound)
                        break;

                    this.BrokerId = GetValue(colpResponse, "brkid");
                    this.Exchange = GetValue(colpResponse, "exc");
                    this.DPBenificiaryId = GetValue(colpResponse, "dpid");
                    this.TransactionReferenceNo = GetValue(colpResponse, "brktransid");                 
                    this.BankRefNo = GetValue(colpResponse, "pnbtransid");

                    break;

                // XML reply. Each TXNHDR element overwrites the header fields, so the last one
                // wins. TXNREFNO and CREFNO are read only when MSGTP is HDRP, and every other
                // listed tag must exist, or the [0] index yields null and InnerText throws.
                // ResponseParameter must be present and well-formed XML, otherwise LoadXml throws.
                case "2":
                case "9":
                case "10":
                    this.DPBankId = strpBankId;
                    string strResp = GetValue(colpResponse, "ResponseParameter");

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(strResp);

                    foreach (XmlElement el in doc.GetElementsByTagName("TXNHDR"))
                    {
                        this.MessageVersion = el.GetElementsByTagName("MSGVER")[0].InnerText;
                        this.MessageType = el.GetElementsByTagName("MSGTP")[0].InnerText;
                        this.SystemID = el.GetElementsByTagName("SYSID")[0].InnerText;
                        this.Exchange = el.GetElementsByTagName("EXGCD")[0].InnerText;
                        this.DateTime = el.GetElementsByTagName("SENDTM")[0].InnerText;
                        if (this.MessageType == "HDRP")
                        {
                            this.TransactionReferenceNo = el.GetElementsByTagName("TXNREFNO")[0].InnerText;
                            this.CRefNo = el.GetElementsByTagName("CREFNO")[0].InnerText;
                        }
                        
                    }

                    // Result becomes the RECCNT text of the last TXNDTL element. With no TXNDTL,
                    // Result keeps its prior value.
                    foreach (XmlElement el in doc.GetElementsByTagName("TXNDTL"))
                    {
                        this.Result = el.GetElementsByTagName("RECCNT")[0].InnerText;
                    }
                    break;

                // Fixed-width text reply, with Exchange always set to a fixed code. The three
                // RequestType checks are independent ifs, and a type matching none of them leaves
                // only Exchange, DPBankId and Result set. The == checks accept a null RequestType,
                // but the Equals call further down then throws.
                case "3":
                    //ECM EDPM On-Boarding
                    this.Exchange = "NSE";
                    this.DPBankId = strpBankId;
                    this.Result = GetValue(colpResponse, "ResponseParameter");
                    string strRequestType = GetValue(colpResponse, "RequestType");
                    if (strRequestType == "BITB106A")
                    {
                        // BITB106A layout by offset: SMID 0-7, broker 8-17, message type 18-25,
                        // send time 26-39, DP id 40-47, client id 48-55, host message id 56-67,
                        // then 80-character scrip blocks from 68. Every Substring needs the record
                        // to be at least that long, otherwise it throws.
                        this.SMID = Result.Substring(0, 8).Trim();
                        this.BrokerId = Result.Substring(8, 10).Trim();
                        this.MessageType = Result.Substring(18, 8).Trim();
                        this.DateTime = Result.Substring(26, 14).Trim();
                        this.DPBenificiaryId = Result.Substring(40, 8).Trim();
                        this.ClientId = Result.Substring(48, 8).Trim();
                        // The DP id is appended after the client part, so client "C0000001" and DP
                        // id "D0000001" give ClientId "C0000001D0000001". That joined value is
                        // what the user lookup receives.
                        this.ClientId += this.DPBenificiaryId;
                        this.strHostMsgId = Result.Substring(56, 12).Trim();
                        string strTemp = Result.Substring(68);
                        // Only whole 80-character blocks are kept: a 170-character tail gives
                        // icount 2, and MulScripsBal holds the first 160 characters, dropping the
                        // last 10. The result code is always the record's final 3 characters.
                        int icount = (strTemp.Length) / 80;
                        MulScripsBal = strTemp.Substring(0, 80 * icount);
                        this.strResultCode = Result.Substring(Result.Length - 3);
                        SetDPUserDetails(this.ClientId, "", "");
                    }
                    // Same header layout as BITB106A. Here the first 12 characters of the block
                    // area are also taken as the ISIN, and the DP id is not appended to the client
                    // id. The quantity sits at 101, as in BITB103A less the 2 SMID characters.
                    if (strRequestType == "BITB203A")
                    {
                        this.SMID = Result.Substring(0, 8).Trim();
                        this.BrokerId = Result.Substring(8, 10).Trim();
                        this.MessageType = Result.Substring(18, 8).Trim();
                        this.DateTime = Result.Substring(26, 14).Trim();
                        this.DPBenificiaryId = Result.Substring(40, 8).Trim();
                        this.ClientId = Result.Substring(48, 8).Trim();
                        this.strHostMsgId = Result.Substring(56, 12).Trim();
                        string strTemp = Result.Substring(68);
                        // ISIN keeps its raw 12 characters untrimmed, unlike the other fields. The
                        // 17-character quantity must be a whole number within the int range, or
                        // Convert.ToInt32 throws.
                        this.ISIN = Result.Substring(68, 12);
                        this.QuantityAffected = Convert.ToInt32(Result.Substring(101, 17).Trim());
                        int icount = (strTemp.Length) / 80;
                        MulScripsBal = strTemp.Substring(0, 80 * icount);
                        this.strResultCode = Result.Substring(Result.Length - 3);
                        SetDPUserDetails(this.ClientId, "", "");
                    }

                    if (strRequestType.Equals("BITB103A") || strRequestType.Equals("BITB104A"))
                    {
                        // BITB103A/BITB104A layout: SMID is 10 characters wide, so every later
                        // field sits 2 further on than in BITB106A. ISIN is 70-81, action id
                        // 82-101, hold action type at 102 and quantity 103-119, followed by an
                        // 80-character balance area at 120-199. The record must be at least 200
                        // characters long. The SMID doubles as the transaction reference, and the
                        // host message id as the bank reference.
                        this.SMID = Result.Substring(0, 10).Trim();
                        this.TransactionReferenceNo = this.SMID;
                        this.BrokerId = Result.Substring(10, 10).Trim();
                        this.MessageType = Result.Substring(20, 8).Trim();
                        this.DateTime = Result.Substring(28, 14).Trim();
                        this.DPBenificiaryId = Result.Substring(42, 8).Trim();
                        this.ClientId = Result.Substring(50, 8).Trim();
                        this.strHostMsgId = Result.Substring(58, 12).Trim();
                        this.ISIN = Result.Substring(70, 12).Trim();
                        this.strActionId = Result.Substring(82, 20).Trim();
                        this._strHoldActionType = Result.Substring(102, 1).Trim();
                        this.QuantityAffected = Convert.ToInt32(Result.Substring(103, 17).Trim());
                        this.BankRefNo = this.strHostMsgId;
                        // The trimmed balance area is split on '|'. Part 1 gives a 2-character
                        // free-balance type and the amount after it, and part 2 does the same for
                        // the holding balance. For example, "x|AB100|CD50|...000" gives AB with
                        // 100, CD with 50 and result code 000. A blank area leaves these fields
                        // unchanged; a non-blank one needs at least three parts.
                        string strTemp = Result.Substring(120, 80).Trim();
                        if (strTemp.Trim().Length > 0)
                        {
                            string[] strTempArr = strTemp.Split('|');

                            string strFreBalType = Convert.ToString(strTempArr[1]).Substring(0, 2).Trim();
                            this.strFreBalType = strFreBalType;
                            this.strFreBal = Convert.ToString(strTempArr[1].Substring(2).Trim());
                            this.strHolBalType = Convert.ToString(strTempArr[2]).Substring(0, 2).Trim();
                            this.strHoBal = Convert.ToString(strTempArr[2].Substring(2).Trim());
                            this.strResultCode = Convert.ToString(strTemp.Substring(strTemp.Length - 3)).Trim();
                        }
                        SetDPUserDetails(this.ClientId, "", "");
                    }
                    break;

                // Same TXNHDR and TXNDTL walk as the 2/9/10 branch, on its own document. It sets
                // the same fields and requires the same tags.
                case "5":
                case "7":
                    //'Enquiry of Demat Account Information / Status Enquiry for System Queried Requests
                    this.DPBankId = strpBankId;
                    string strRes = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmldoc1 = new XmlDocument();
                    xmldoc1.LoadXml(strRes);

                    foreach (XmlElement el in xmldoc1.GetElementsByTagName("TXNHDR"))
                    {
                        this.MessageVersion = el.GetElementsByTagName("MSGVER")[0].InnerText;
                        this.MessageType = el.GetElementsByTagName("MSGTP")[0].InnerText;
                        this.SystemID = el.GetElementsByTagName("SYSID")[0].InnerText;
                        this.Exchange = el.GetElementsByTagName("EXGCD")[0].InnerText;
                        this.DateTime = el.GetElementsByTagName("SENDTM")[0].InnerText;
                        if (this.MessageType == "HDRP")
                        {
                            this.TransactionReferenceNo = el.GetElementsByTagName("TXNREFNO")[0].InnerText;
                            this.CRefNo = el.GetElementsByTagName("CREFNO")[0].InnerText;
                        }
                        
                    }

                    foreach (XmlElement el in xmldoc1.GetElementsByTagName("TXNDTL"))
                    {
                        this.Result = el.GetElementsByTagName("RECCNT")[0].InnerText;
                    }
                    break;

                // Same in effect as the 2/9/10 and 5/7 branches: header fields come from the last
                // TXNHDR, references are read only for HDRP, and Result is the last TXNDTL's
                // RECCNT.
                case "6":
                    //'Status Enquiry for Existing Request
                    this.DPBankId = strpBankId;
                    string strResponse = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(strResponse);

                    foreach (XmlElement el in xmldoc.GetElementsByTagName("TXNHDR"))
                    {
                        this.MessageVersion = el.GetElementsByTagName("MSGVER")[0].InnerText;
                        this.MessageType = el.GetElementsByTagName("MSGTP")[0].InnerText;
                        this.SystemID = el.GetElementsByTagName("SYSID")[0].InnerText;
                        this.Exchange = el.GetElementsByTagName("EXGCD")[0].InnerText;
                        this.DateTime = el.GetElementsByTagName("SENDTM")[0].InnerText;
                        if (this.MessageType == "HDRP")
                        {
                            this.TransactionReferenceNo = el.GetElementsByTagName("TXNREFNO")[0].InnerText;
                            this.CRefNo = el.GetElementsByTagName("CREFNO")[0].InnerText;
                        }
                        
                    }

                    foreach (XmlElement el in xmldoc.GetElementsByTagName("TXNDTL"))
                    {
                        this.Result = el.GetElementsByTagName("RECCNT")[0].InnerText;
                    }
                    break;

                // Header tags are taken as the first match anywhere in the document rather than
                // under TXNHDR. All six must exist, TXNREFNO and CREFNO included whatever the
                // message type. Item(0) returns null for a missing tag, and InnerText then throws.
                case "8":
                    //'Enquiry of Holding Balance                   
                    this.DPBankId = strpBankId;
                    string strResMsg = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmldoc2 = new XmlDocument();
                    xmldoc2.LoadXml(strResMsg);
                    this.MessageVersion = ((XmlElement)xmldoc2.GetElementsByTagName("MSGVER").Item(0)).InnerText;
                    this.MessageType = ((XmlElement)xmldoc2.GetElementsByTagName("MSGTP").Item(0)).InnerText;
                    this.SystemID = ((XmlElement)xmldoc2.GetElementsByTagName("SYSID").Item(0)).InnerText;
                    this.DateTime = ((XmlElement)xmldoc2.GetElementsByTagName("SENDTM").Item(0)).InnerText;
                    this.TransactionReferenceNo = ((XmlElement)xmldoc2.GetElementsByTagName("TXNREFNO").Item(0)).InnerText;
                    this.CRefNo = ((XmlElement)xmldoc2.GetElementsByTagName("CREFNO").Item(0)).InnerText;

                    // HDRP replies carry their details under TXNDTL1, and all others under TXNDTL.
                    string strTagName = "TXNDTL";
                    if (this.MessageType.Trim() == "HDRP")
                        strTagName = "TXNDTL1";

                    // i is never changed, so Result becomes "1" when at least one detail element
                    // exists and keeps its prior value when none does.
                    int i = 0;
                    foreach (XmlElement el in xmldoc2.GetElementsByTagName(strTagName))
                    {
                        this.Result = (i + 1).ToString();
                    }

                    break;
                // EDPM on-boarding arrives as query values: ITC becomes the transaction reference,
                // ClientCode the user id and DMT the client id. All three, plus the bank id, go to
                // the user lookup, which may replace UserId with the stored value.
                case "11":
                    //'EDPM on Boarding or off boarding
                    this.DPBankId = strpBankId;

                    this.TransactionReferenceNo = GetValue(colpResponse, "ITC");
                    this.UserId = GetValue(colpResponse, "ClientCode");
                    this.ClientId = GetValue(colpResponse, "DMT");
                    this.SetDPUserDetails(this.ClientId, this.DPBankId, this.UserId);
                    // The first 8 characters of the stored demat account become the DP id. This
                    // is skipped when the lookup found nothing, and throws when the account is
                    // shorter than 8 characters.
                    if (this.DematAccNo != null)
                        this.DPBenificiaryId = this.DematAccNo.Substring(0, 8);
                    // MessageType is fixed to HDRP rather than read from the reply. The XML comes
                    // from the "XML" key instead of ResponseParameter, and Result is the last
                    // TXNDTL's RECCNT.
                    this.MessageType = "HDRP";
                    string strRes11 = GetValue(colpResponse, "XML");
                    XmlDocument xmldoc11 = new XmlDocument();
                    xmldoc11.LoadXml(strRes11);

                    foreach (XmlElement el in xmldoc11.GetElementsByTagName("TXNDTL"))
                    {
                        this.Result = el.GetElementsByTagName("RECCNT")[0].InnerText;
                    }

                    break;
                // Account modification reply with flat header tags, read as in group 8. MSGVER,
                // MSGTP, SYSID and SENDTM are all required.
                case "12":
                    //'Account Modification Request
                    this.DPBankId = strpBankId;
                    string strRes12 = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmldoc12 = new XmlDocument();
                    xmldoc12.LoadXml(strRes12);

                    this.MessageVersion = ((XmlElement)xmldoc12.GetElementsByTagName("MSGVER").Item(0)).InnerText;
                    this.MessageType = ((XmlElement)xmldoc12.GetElementsByTagName("MSGTP").Item(0)).InnerText;
                    this.SystemID = ((XmlElement)xmldoc12.GetElementsByTagName("SYSID").Item(0)).InnerText;
                    this.DateTime = ((XmlElement)xmldoc12.GetElementsByTagName("SENDTM").Item(0)).InnerText;

                    // For HARP and HRRP, the transaction reference comes from DP_REF_NO and CRefNo
                    // from BOS_REF_NO. For any other type, CREFNO goes into TransactionReferenceNo
                    // and TXNREFNO into CRefNo, the reverse of the 2/9/10 header mapping. The tags
                    // of the chosen pair must exist.
                    if (this.MessageType == "HARP" || this.MessageType == "HRRP")
                    {
                        this.TransactionReferenceNo = ((XmlElement)xmldoc12.GetElementsByTagName("DP_REF_NO")[0]).InnerText;
                        this.CRefNo = ((XmlElement)xmldoc12.GetElementsByTagName("BOS_REF_NO").Item(0)).InnerText;
                    }
                    else
                    {
                        this.TransactionReferenceNo = ((XmlElement)xmldoc12.GetElementsByTagName("CREFNO").Item(0)).InnerText;
                        this.CRefNo = ((XmlElement)xmldoc12.GetElementsByTagName("TXNREFNO").Item(0)).InnerText;
                    }
                    // AERP details sit under TXNDTL1. Result then becomes "1" when any detail
                    // element exists, as in group 8.
                    string strTagName12 = "TXNDTL";
                    if (this.MessageType.Trim() == "AERP")
                        strTagName12 = "TXNDTL1";
                    int k = 0;
                    foreach (XmlElement el in xmldoc12.GetElementsByTagName(strTagName12))
                    {
                        this.Result = (k + 1).ToString();
                    }
                    break;
                // High value approval and beneficiary on-boarding share one parser. HDRP uses
                // CREFNO and TXNREFNO; any other type maps BOS_REF_NO to the transaction reference
                // and DP_REF_NO to CRefNo, the opposite pairing from group 12's HARP/HRRP path.
                case "13":
                case "14":
                    //'High Value Account Approval / Benificiary on Boarding

                    this.DPBankId = strpBankId;
                    string strRes13 = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmldoc13 = new XmlDocument();
                    xmldoc13.LoadXml(strRes13);

                    this.MessageVersion = ((XmlElement)xmldoc13.GetElementsByTagName("MSGVER").Item(0)).InnerText;
                    this.MessageType = ((XmlElement)xmldoc13.GetElementsByTagName("MSGTP").Item(0)).InnerText;
                    this.SystemID = ((XmlElement)xmldoc13.GetElementsByTagName("SYSID").Item(0)).InnerText;
                    this.DateTime = ((XmlElement)xmldoc13.GetElementsByTagName("SENDTM").Item(0)).InnerText;

                    if (this.MessageType == "HDRP")
                    {
                        this.TransactionReferenceNo = ((XmlElement)xmldoc13.GetElementsByTagName("CREFNO").Item(0)).InnerText;
                        this.CRefNo = ((XmlElement)xmldoc13.GetElementsByTagName("TXNREFNO").Item(0)).InnerText;
                    }
                    else
                    {
                        this.TransactionReferenceNo = ((XmlElement)xmldoc13.GetElementsByTagName("BOS_REF_NO").Item(0)).InnerText;
                        this.CRefNo = ((XmlElement)xmldoc13.GetElementsByTagName("DP_REF_NO").Item(0)).InnerText;
                    }

                    // Result becomes "1" if at least one TXNDTL exists, otherwise it keeps its
                    // prior value.
                    int l = 0;
                    foreach (XmlElement el in xmldoc13.GetElementsByTagName("TXNDTL"))
                    {
                        this.Result = (l + 1).ToString();
                    }
                    break;
                // Same tag mapping and Result rule as the 13/14 branch. A group code matched by no
                // case changes nothing on the object.
                case "15":
                    //'Query on Benificiary Information
                    this.DPBankId = strpBankId;
                    string strRes15 = GetValue(colpResponse, "ResponseParameter");
                    XmlDocument xmldoc15 = new XmlDocument();
                    xmldoc15.LoadXml(strRes15);

                    this.MessageVersion = ((XmlElement)xmldoc15.GetElementsByTagName("MSGVER").Item(0)).InnerText;
                    this.MessageType = ((XmlElement)xmldoc15.GetElementsByTagName("MSGTP").Item(0)).InnerText;
                    this.SystemID = ((XmlElement)xmldoc15.GetElementsByTagName("SYSID").Item(0)).InnerText;
                    this.DateTime = ((XmlElement)xmldoc15.GetElementsByTagName("SENDTM").Item(0)).InnerText;
                    if (this.MessageType == "HDRP")
                    {
                        this.TransactionReferenceNo = ((XmlElement)xmldoc15.GetElementsByTagName("CREFNO").Item(0)).InnerText;
                        this.CRefNo = ((XmlElement)xmldoc15.GetElementsByTagName("TXNREFNO").Item(0)).InnerText;
                    }
                    else
                    {
                        this.TransactionReferenceNo = ((XmlElement)xmldoc15.GetElementsByTagName("BOS_REF_NO").Item(0)).InnerText;
                        this.CRefNo = ((XmlElement)xmldoc15.GetElementsByTagName("DP_REF_NO").Item(0)).InnerText;
                    }

                    int n = 0;
                    foreach (XmlElement el in xmldoc15.GetElementsByTagName("TXNDTL"))
                    {
                        this.Result = (n + 1).ToString();
                    }
                    break;
            }
        }

        //'Method to Return the form Response
        public void FormALNETROResponse(string strResponse, string strBankId)
        {
            // Parses an XML reply that may hold an OpData section, an ErrorData section or both.
            // Result is emptied first, so a reply with neither section leaves Result empty while
            // every other field keeps its prior value. LoadXml throws on null or malformed text,
            // and nothing here catches it.
            this.DPBankId = strBankId;

            string strResp = strResponse;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strResp);
            XmlNodeList objResponseDetails = doc.GetElementsByTagName("OpData");
            XmlNodeList errorDetails = doc.GetElementsByTagName("ErrorData");
            string strTagName = string.Empty;
            this.Result = string.Empty;
            if (objResponseDetails.Count > 0)
            {
                strTagName = "TXNDTL";
                foreach (XmlElement el in objResponseDetails)
                {
                    // Each OpData element overwrites the header, so the last one decides both the
                    // fields and the detail tag. CREFNO feeds both CRefNo and
                    // TransactionReferenceNo, and TXNREFNO the bank reference. All six tags must
                    // exist in each OpData.
                    this.MessageVersion = el.GetElementsByTagName("MSGVER")[0].InnerText;
                    this.MessageType = el.GetElementsByTagName("MSGTP")[0].InnerText;
                    this.SystemID = el.GetElementsByTagName("SYSID")[0].InnerText;
                    this.DateTime = el.GetElementsByTagName("SENDTM")[0].InnerText;
                    this.CRefNo = el.GetElementsByTagName("CREFNO")[0].InnerText;
                    this.BankRefNo = el.GetElementsByTagName("TXNREFNO")[0].InnerText;
                    this.TransactionReferenceNo = el.GetElementsByTagName("CREFNO")[0].InnerText;

                    // AERP switches the detail tag to TXNDTL1, while HARP and HRRP also read the
                    // exchange code from EXGCD.
                    if (this.MessageType.Trim() == "AERP")
                    {
                        strTagName = "TXNDTL1";
                    }
                    else if (this.MessageType.Trim() == "HARP" || this.MessageType.Trim() == "HRRP")
                    {
                        this.Exchange = el.GetElementsByTagName("EXGCD")[0].InnerText;
                    }
                }
                // Detail elements are searched across the whole document, not only inside OpData.
                // In each one, RECCNT takes precedence over RESPDESC for Result, and RESPCD, when
                // present, sets RespCode. The last element carrying a tag wins.
                foreach (XmlElement elDtl in doc.GetElementsByTagName(strTagName))
                {
                    if (elDtl.GetElementsByTagName("RECCNT").Count > 0)
                    {
                        this.Result = elDtl.GetElementsByTagName("RECCNT")[0].InnerText;
                    }
                    else if (elDtl.GetElementsByTagName("RESPDESC").Count > 0)
                    {
                        this.Result = elDtl.GetElementsByTagName("RESPDESC")[0].InnerText;
                    }
                    if (elDtl.GetElementsByTagName("RESPCD").Count > 0)
                    {
                        this.RespCode = elDtl.GetElementsByTagName("RESPCD")[0].InnerText;
                    }
                }
            }

            //Error Details Section
            if (errorDetails.Count > 0)
            {
                // Source, Code and Description are each optional. With several ErrorData elements,
                // the last one carrying a tag sets that field. The error section does not clear
                // Result, so a reply may set both.
                foreach (XmlElement el in errorDetails)
                {
                    if (el.GetElementsByTagName("Source").Count > 0)
                    {
                        this.ErrSource = el.GetElementsByTagName("Source")[0].InnerText;
                    }
                    if (el.GetElementsByTagName("Code").Count > 0)
                    {
                        this.ErrCode = el.GetElementsByTagName("Code")[0].InnerText;
                    }
                    if (el.GetElementsByTagName("Description").Count > 0)
                    {
                        this.ErrorDesc = el.GetElementsByTagName("Description")[0].InnerText;
                    }
                }
            }
            //End Of Error Details Section
        }
        #endregion
    }
}
