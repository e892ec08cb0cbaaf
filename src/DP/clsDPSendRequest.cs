/*
 * Builds outbound hold, release and balance request payloads for depository gateways, and records
 * those requests in a database. A caller fills the public properties and then calls
 * FormQueryString with a group code. The group code picks one of three output forms: a URL query
 * string, an XML document assembled through CreateElementXML, or a fixed-width text line.
 * GetDPSMID gets a fresh transaction reference from GetDPTransactionRefNo, keeps it in
 * TransactionReferenceNo and then issues the next trace ID. InsertDPBankRequest writes one
 * database row per requested security, and InsertDPRequestInitiatedFrom records where a request
 * came from. Most failures are logged and swallowed, so callers receive defaults rather than
 * exceptions.
 */
#region Namespaces...
using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;

using FT.GenericBL;
using GenericDBManipulation;

using Microsoft.Practices.EnterpriseLibrary.Data;

#endregion

namespace WEBBL.DP
{
    using DataFetcher = GenericDBManipulation.DataFetcher;
    /// <summary>
    /// Holds one request's data as settable properties, so a single instance must be fully
    /// populated before FormQueryString or InsertDPBankRequest is called. Several methods also
    /// overwrite instance state as a side effect: TransactionReferenceNo, Quantity, df and the XML
    /// fields.
    /// </summary>
    public class clsDPSendRequest
    {
        #region Global Variables & Properties...
        #region Private

        /// <summary>
        /// Shared by GetDPTransactionRefNo and InsertDPBankRequest. Each of them assigns a new
        /// DataFetcher here, so the field only refers to the most recent one.
        /// </summary>
        private DataFetcher df;
        private string _strHoldActionType;
        private string _strDate;
        /// <summary>
        /// These three fields are scratch state for CreateElementXML. Every call replaces them, so
        /// after FormQueryString they describe only the last element that was built.
        /// </summary>
        private XmlDocument xmlDoc;
        private XmlNode xmlRoot, xmlNode;

        #endregion

        /// <summary>
        /// Read in three places, each expecting different columns. Group 1 reads columns by
        /// position (0 = ISIN, 1 = quantity). Group 3 reads the "Quantity" column. The first branch
        /// of InsertDPBankRequest needs "ISIN", "Quantity" and "ScripName".
        /// </summary>
        public DataTable HoldReleaseValue { get; set; }        
        public int MessageValue { get; set; }        
        public string MessageType { get; set; }     
        public string MessageVersion { get; set; }      
        public string Exchange { get; set; }        
        public string TransactionReferenceNo { get; set; }    
        /// <summary>
        /// Inside this class the name DateTime refers to this string property, not to the System
        /// type. It is emitted as the sending time: padded to 14 characters in fixed-width lines
        /// and used as SENDTM in XML headers.
        /// </summary>
        public string DateTime { get; set; }        
        public string ClientId { get; set; }        
        public string DPBankId { get; set; }   
        public string DPBankName { get; set; }      
        public string BrokerId { get; set; }        
        public string DPBenificiaryId { get; set; } 
        public string ISIN { get; set; }        
        /// <summary>
        /// Set only by the group 3 fixed-width branches, which assign it from each row in turn, so
        /// the last row wins. If HoldReleaseValue is null or empty, it keeps whatever value it
        /// already had, which starts at 0.
        /// </summary>
        private int Quantity { get; set; }      //Only internal use
        public string ReturnUrl { get; set; }

        public string ManagerId { get; set; }
        public string Description { get; set; }
        public string AuthCode { get; set; }
        public string ClientKey { get; set; }
        public int CurrentPageNo { get; set; }

        /// <summary>
        /// Trim is called on the backing field, so a value must be assigned before this property is
        /// read.
        /// </summary>
        public string strHoldActionType
        {
            get
            {
                // Empty and whitespace-only values both fall back to "P".
                if (_strHoldActionType.Trim() == "")
                    return "P";
                else
                    return _strHoldActionType;
            }
            set { _strHoldActionType = value; }
        }

        public string strProcessCode { get; set; }
        /// <summary>
        /// Converts the stored text with Convert.ToDateTime under the current culture and reformats
        /// it as eight digits: year, month, day. The backing field must be set before reading, and
        /// text that cannot be parsed makes the getter throw.
        /// </summary>
        public string strDate
        {
            get
            {
                if (_strDate.Trim() != "")
                    return System.Convert.ToDateTime(_strDate).ToString("yyyyMMdd");
                else
                    return string.Empty;
            }
            set { _strDate = value; }
        }
        public string strActionId { get; set; }

        public string BatchId { get; set; }
        public string RelationID { get; set; }
        public string SystemID { get; set; }
        /// <summary>
        /// RecordCount and TotalBlockedQty are written verbatim into the RECCNT and TOTREQ elements
        /// and into the fixed-width quantity field. Nothing here derives them from the detail rows,
        /// so the caller must keep them consistent with HoldReleaseDetails.
        /// </summary>
        public int RecordCount { get; set; }
        public int TotalBlockedQty { get; set; }
        #endregion
        #region ING or IDBI
        public string UserId { get; set; }
        /// <summary>
        /// Used by the XML hold and release branches and by InsertDPBankRequest. Depending on the
        /// path, rows need the columns "SRNO", "ISIN", "Quantity", "DuplicateFlag", "AllowPart"
        /// (for HARQ), "ScripName" and "TransRefNo". A missing column makes the DataRow indexer
        /// throw.
        /// </summary>
        public DataTable HoldReleaseDetails { get; set; }
        public string BankAccountNo { get; set; }
        #endregion

        #region AXIS
        public string GroupId { get; set; }
        public string DematAccNo { get; set; }
        #endregion

        public string SMID { get; set; }
        public string ClientName { get; set; }
        public string BalanceType { get; set; }
        public string Filler2 { get; set; }
        /// <summary>
        /// A single space character, repeated to build the blank filler blocks in the fixed-width
        /// group 3 messages.
        /// </summary>
        private char _cFiller = ' ';

        public clsDPSendRequest()
        {
        }

        #region Public Methods...

        /// <summary>
        /// This function is used to create the hold/release data in string format to sent in queryString
        /// by merging the hold / realease parameters with respecive delimeters
        /// </summary>        
        /// <returns>String containing data in Key>Value pair and joining with respective delimeters</returns>
        public string FormQueryString(string strGroupCode, string strReturnURL)
        {
            string retVal = "";
            try
            {
                // The codes are compared as strings after trimming, so " 2 " selects the same
                // branch as "2". Cases 9/10 and 12/13/14 share their bodies.
                switch (strGroupCode.Trim())
                {
                    case "1":
                        // MessageValue 5 yields a short four-parameter query. For example,
                        // ClientId "C1", BrokerId "B1" and DPBenificiaryId "D1" give
                        // "msg=5&clid=C1&brkid=B1&dpid=D1".
                        if (MessageValue == 5)     //BALANCE REQUEST
                        {
                            retVal = "msg=" + MessageValue.ToString() + "&clid=" + ClientId.Trim() + "&brkid=" + BrokerId.Trim() + "&dpid=" + DPBenificiaryId.Trim();
                        }
                        else
                        {
                            retVal = "msg=" + MessageValue.ToString() + "&dpid=" + DPBenificiaryId.Trim() + "&clid=" + ClientId.Trim() + "&exc=" + Exchange.Trim() + "&brktransid=" + TransactionReferenceNo.Trim() + "&sendingtime=" + DateTime.Trim();

                            // Appends one isin/qty pair per row, so the same parameter names
                            // repeat. Two rows give "&isin=X&qty=10&isin=Y&qty=5" before brkid is
                            // added last. A null HoldReleaseValue throws here.
                            foreach (DataRow dr in HoldReleaseValue.Rows)
                            {
                                retVal = retVal + "&isin=" + dr[0].ToString().Trim() + "&qty=" + dr[1].ToString().Trim();
                            }
                            retVal = retVal + "&brkid=" + BrokerId.Trim();
                        }
                        break;
                    case "2":
                        // In this group the MessageType comparisons are exact and case-sensitive,
                        // with no trimming, so a padded value matches no branch and the result is
                        // empty.
                        if (MessageType == "HDRQ")
                        {
                            // HDRQ builds the header first, then clears and reuses the same
                            // dictionary for the detail. Dictionary.Add throws on a repeated key,
                            // so each tag name can occur at most once per element.
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("CREFNO", string.Empty);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            nodeList.Clear();
                            nodeList.Add("CLIKEY", ClientKey);
                            nodeList.Add("ISIN", ISIN);
                            string strHdrDtlXML = CreateElementXML("HDRQDTL", nodeList);

                            // The detail element is wrapped in an explicit TXNDTL tag, because
                            // CreateElementXML emits only the single root element it is given.
                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL>" + strHdrDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        else if (MessageType == "HARQ" || MessageType == "HRRQ")
                        {
                            // This opening tag is always replaced at the end of the branch. It
                            // only shapes the result when a row lookup throws first, in which case
                            // the catch returns this partial value.
                            retVal = "<DPIFTXN>";
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            // Unlike HDRQ, this header carries no TXNREFNO or CREFNO. The
                            // reference number is sent per row as BOS_REF_NO instead.
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            string strHarqDtlXML = string.Empty;

                            // Builds one detail element per row and concatenates them. ALLOWPART
                            // is added only for HARQ, and the element is named HARQDTL or HRRQDTL
                            // to match the message type.
                            foreach (DataRow dr in HoldReleaseDetails.Rows)
                            {
                                nodeList.Clear();
                                nodeList.Add("SRNO", dr["SRNO"].ToString().Trim());
                                nodeList.Add("CLIKEY", ClientKey);
                                nodeList.Add("ISIN", dr["ISIN"].ToString().Trim());
                                nodeList.Add("REQQTY", dr["Quantity"].ToString().Trim());
                                if (MessageType == "HARQ")
                                {
                                    nodeList.Add("ALLOWPART", dr["AllowPart"].ToString().Trim());
                                }
                                nodeList.Add("BOS_REF_NO", TransactionReferenceNo);
                                nodeList.Add("DP_REF_NO", string.Empty);
                                nodeList.Add("DUPLICATE_REQ_FLAG", dr["DuplicateFlag"].ToString().Trim());
                                if (MessageType == "HARQ")
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HARQDTL", nodeList);
                                }
                                else
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HRRQDTL", nodeList);
                                }
                            }

                            // RECCNT and TOTREQ come from the RecordCount and TotalBlockedQty
                            // properties, not from counting rows. An empty table therefore still
                            // produces both tags, followed by no detail elements.
                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL><RECCNT>" + RecordCount.ToString() + "</RECCNT>";
                            retVal = retVal + "<TOTREQ>" + TotalBlockedQty + "</TOTREQ>" + strHarqDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        break;
                    case "3":
                        // Group 3 builds fixed-width lines by padding each field with PadRight.
                        // PadRight never truncates, so a value longer than its width shifts every
                        // later field. ClientId, MessageType and BalanceType are not padded and
                        // must already have the expected length.
                        if (MessageType == "BITB106A")
                        {
                            // The balance message carries no ISIN or quantity. Their place is
                            // filled by 12 blank characters, then BalanceType, a 20-character
                            // description and 9 trailing blanks.
                            retVal = SMID.PadRight(8) + BrokerId.PadRight(10) + MessageType + DateTime.PadRight(14) + DPBenificiaryId.PadRight(8) + ClientId + UserId.PadRight(16) + ClientName.PadRight(40) + new string(_cFiller, 12) + BalanceType + Description.PadRight(20) + new string(_cFiller, 9);
                        }
                        else if (MessageType == "BITB103A")
                        {
                            // Only the last row's quantity survives the loop, so this layout
                            // carries a single quantity value. Convert.ToInt32 throws on a
                            // non-numeric cell.
                            if (HoldReleaseValue != null && HoldReleaseValue.Rows.Count > 0)
                            {
                                foreach (DataRow dr in HoldReleaseValue.Rows)
                                {
                                    Quantity = System.Convert.ToInt32(System.Convert.ToString(dr["Quantity"]).Trim());
                                }
                            }

                            // Here the date is written in the yyyyMMdd form from strDate, which
                            // fills its 8 characters. The one-letter flag after the block
                            // reference is "P" for this message and "T" for the other two.
                            retVal = SMID.PadRight(8) + BrokerId.PadRight(10) + MessageType + DateTime.PadRight(14) + DPBenificiaryId.PadRight(8) + ClientId + UserId.PadRight(16) + ClientName.PadRight(40) + ISIN.PadRight(12) + "BRKTESTBLOCK00001   ".PadRight(20) + "P" + System.Convert.ToString(Quantity).PadRight(17) + this.strDate.PadRight(8) + Description.PadRight(20) + strProcessCode.PadRight(9);
                        }
                        else if (MessageType == "BITB104A")
                        {
                            if (HoldReleaseValue != null && HoldReleaseValue.Rows.Count > 0)
                            {
                                foreach (DataRow dr in HoldReleaseValue.Rows)
                                {
                                    Quantity = System.Convert.ToInt32(System.Convert.ToString(dr["Quantity"]).Trim());
                                }
                            }
                            // Uses the raw _strDate text as assigned, not the yyyyMMdd form
                            // produced by the strDate property. The value is padded to 8
                            // characters, and other fixed literals sit between the quantity and
                            // the date.
                            retVal = SMID.PadRight(8) + BrokerId.PadRight(10) + MessageType + DateTime.PadRight(14) + DPBenificiaryId.PadRight(8) + ClientId + UserId.PadRight(16) + ClientName.PadRight(40) + ISIN.PadRight(12) + "BRKTESTBLOCK00001   ".PadRight(20) + "T" + System.Convert.ToString(Quantity).PadRight(17) + "IN545678200603113" + " ".PadRight(8) + "00000000" + this._strDate.PadRight(8) + Description.PadRight(20) + strProcessCode.PadRight(9);
                        }
                        else if (MessageType == "BITB203A")
                        {
                            if (HoldReleaseValue != null && HoldReleaseValue.Rows.Count > 0)
                            {
                                foreach (DataRow dr in HoldReleaseValue.Rows)
                                {
                                    Quantity = System.Convert.ToInt32(System.Convert.ToString(dr["Quantity"]).Trim());
                                }
                            }
                            // Same layout as BITB104A, except that the 20-character reference
                            // field comes from strActionId and the quantity from TotalBlockedQty.
                            // The rows are read, but the Quantity they set is not used in this
                            // line.
                            retVal = SMID.PadRight(8) + BrokerId.PadRight(10) + MessageType + DateTime.PadRight(14) + DPBenificiaryId.PadRight(8) + ClientId + UserId.PadRight(16) + ClientName.PadRight(40) + ISIN.PadRight(12) + strActionId.PadRight(20) + "T" + System.Convert.ToString(TotalBlockedQty).PadRight(17) + "IN545678200603113" + " ".PadRight(8) + "00000000" + this._strDate.PadRight(8) + Description.PadRight(20) + strProcessCode.PadRight(9);
                        }
                        break;
                    case "4":
                        // Group 4 trims MessageType before every comparison, so padded type codes
                        // still match here.
                        if (MessageType.Trim() == "AERQ")
                        {
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("SENDTM", DateTime);
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("HOLDCUSTID", UserId);
                            nodeList.Add("AUTHCODE", AuthCode);
                            // AERQ puts the customer ID and AUTHCODE in the header and uses TXNDTL
                            // itself as the detail root, holding CLIKEY and a PAGENO from
                            // CurrentPageNo. No extra wrapper tag is added.
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            nodeList.Clear();
                            nodeList.Add("CLIKEY", ClientKey);
                            nodeList.Add("PAGENO", System.Convert.ToString(CurrentPageNo));
                            string strHdrDtlXML = CreateElementXML("TXNDTL", nodeList);

                            retVal = "<DPIFTXN>" + strHdrXML + strHdrDtlXML + "</DPIFTXN>";
                        }
                        else if (MessageType.Trim() == "HARQ" || MessageType.Trim() == "HRRQ")
                        {
                            // This branch sends a single detail built from the ISIN and
                            // TotalBlockedQty properties, not from table rows. HARQ adds SOURCE to
                            // the header and ALLPHOLD to the detail.
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("DUPFLG", "N");
                            if (MessageType.Trim() == "HARQ")
                                nodeList.Add("SOURCE", "O");
                            nodeList.Add("CREFNO", string.Empty);
                            nodeList.Add("HOLDCUSTID", UserId);
                            nodeList.Add("AUTHCODE", AuthCode);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            nodeList.Clear();
                            nodeList.Add("CLIKEY", ClientKey);
                            nodeList.Add("ISIN", ISIN);
                            nodeList.Add("IREQQTY", System.Convert.ToString(TotalBlockedQty));
                            if (MessageType.Trim() == "HARQ")
                                nodeList.Add("ALLPHOLD", "N");
                            string strHarqDtlXML = CreateElementXML("TXNDTL", nodeList);

                            // Only HARQ gets the extra outer FCRTXN wrapper. HRRQ returns a bare
                            // DPIFTXN document.
                            if (MessageType.Trim() == "HARQ")
                                retVal = "<FCRTXN><DPIFTXN>" + strHdrXML + strHarqDtlXML + "</DPIFTXN></FCRTXN>";
                            else if (MessageType.Trim() == "HRRQ")
                                retVal = "<DPIFTXN>" + strHdrXML + strHarqDtlXML + "</DPIFTXN>";
                        }
                        break;
                    case "5":
                        // Group 5 produces exactly the same output as group 2 for HDRQ, HARQ and
                        // HRRQ.
                        if (MessageType == "HDRQ")
                        {
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("CREFNO", string.Empty);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            nodeList.Clear();
                            nodeList.Add("CLIKEY", ClientKey);
                            nodeList.Add("ISIN", ISIN);
                            string strHdrDtlXML = CreateElementXML("HDRQDTL", nodeList);

                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL>" + strHdrDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        else if (MessageType == "HARQ" || MessageType == "HRRQ")
                        {
                            retVal = "<DPIFTXN>";
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            string strHarqDtlXML = string.Empty;

                            foreach (DataRow dr in HoldReleaseDetails.Rows)
                            {
                                nodeList.Clear();
                                nodeList.Add("SRNO", dr["SRNO"].ToString().Trim());
                                nodeList.Add("CLIKEY", ClientKey);
                                nodeList.Add("ISIN", dr["ISIN"].ToString().Trim());
                                nodeList.Add("REQQTY", dr["Quantity"].ToString().Trim());
                                if (MessageType == "HARQ")
                                {
                                    nodeList.Add("ALLOWPART", dr["AllowPart"].ToString().Trim());
                                }
                                nodeList.Add("BOS_REF_NO", TransactionReferenceNo);
                                nodeList.Add("DP_REF_NO", string.Empty);
                                nodeList.Add("DUPLICATE_REQ_FLAG", dr["DuplicateFlag"].ToString().Trim());
                                if (MessageType == "HARQ")
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HARQDTL", nodeList);
                                }
                                else
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HRRQDTL", nodeList);
                                }
                            }

                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL><RECCNT>" + RecordCount.ToString() + "</RECCNT>";
                            retVal = retVal + "<TOTREQ>" + TotalBlockedQty + "</TOTREQ>" + strHarqDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        break;
                    case "6":
                        {
                            // The six common header tags go into hdrNodeList first. The HDRQ
                            // branch then adds TXNREFNO and CREFNO to it and uses a separate
                            // dictionary for the detail.
                            Dictionary<string, string> hdrNodeList = new Dictionary<string, string>();
                            hdrNodeList.Add("MSGVER", MessageVersion);
                            hdrNodeList.Add("MSGTP", MessageType);
                            hdrNodeList.Add("RELID", RelationID);
                            hdrNodeList.Add("SYSID", SystemID);
                            hdrNodeList.Add("EXGCD", Exchange);
                            hdrNodeList.Add("SENDTM", DateTime);

                            if (MessageType == "HDRQ")
                            {
                                hdrNodeList.Add("TXNREFNO", TransactionReferenceNo);
                                hdrNodeList.Add("CREFNO", string.Empty);
                                string strHdrXML = CreateElementXML("TXNHDR", hdrNodeList);

                                Dictionary<string, string> dtlNodeList = new Dictionary<string, string>();
                                dtlNodeList.Add("CLIKEY", ClientKey);
                                dtlNodeList.Add("ISIN", ISIN);
                                string strHdrDtlXML = CreateElementXML("HDRQDTL", dtlNodeList);

                                retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL>" + strHdrDtlXML + "</TXNDTL></DPIFTXN>";
                            }
                            else if (MessageType == "HARQ" || MessageType == "HRRQ")
                            {
                                // The HARQ and HRRQ path rebuilds its header in its own
                                // dictionary, producing the same output as group 2.
                                retVal = "<DPIFTXN>";
                                Dictionary<string, string> nodeList = new Dictionary<string, string>();
                                nodeList.Add("MSGVER", MessageVersion);
                                nodeList.Add("MSGTP", MessageType);
                                nodeList.Add("RELID", RelationID);
                                nodeList.Add("SYSID", SystemID);
                                nodeList.Add("EXGCD", Exchange);
                                nodeList.Add("SENDTM", DateTime);
                                string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                                string strHarqDtlXML = string.Empty;

                                foreach (DataRow dr in HoldReleaseDetails.Rows)
                                {
                                    nodeList.Clear();
                                    nodeList.Add("SRNO", dr["SRNO"].ToString().Trim());
                                    nodeList.Add("CLIKEY", ClientKey);
                                    nodeList.Add("ISIN", dr["ISIN"].ToString().Trim());
                                    nodeList.Add("REQQTY", dr["Quantity"].ToString().Trim());
                                    if (MessageType == "HARQ")
                                    {
                                        nodeList.Add("ALLOWPART", dr["AllowPart"].ToString().Trim());
                                    }
                                    nodeList.Add("BOS_REF_NO", TransactionReferenceNo);
                                    nodeList.Add("DP_REF_NO", string.Empty);
                                    nodeList.Add("DUPLICATE_REQ_FLAG", dr["DuplicateFlag"].ToString().Trim());
                                    if (MessageType == "HARQ")
                                    {
                                        strHarqDtlXML = strHarqDtlXML + CreateElementXML("HARQDTL", nodeList);
                                    }
                                    else
                                    {
                                        strHarqDtlXML = strHarqDtlXML + CreateElementXML("HRRQDTL", nodeList);
                                    }
                                }

                                retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL><RECCNT>" + RecordCount.ToString() + "</RECCNT>";
                                retVal = retVal + "<TOTREQ>" + TotalBlockedQty + "</TOTREQ>" + strHarqDtlXML + "</TXNDTL></DPIFTXN>";
                            }
                        }
                        break;
                    case "8":
                        // Group 8 HDRQ follows the AERQ shape of group 4, with HOLDCUSTID and
                        // PAGENO, but without EXGCD or AUTHCODE.
                        if (MessageType == "HDRQ")
                        {
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("SENDTM", DateTime);
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("HOLDCUSTID", UserId);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            nodeList.Clear();
                            nodeList.Add("CLIKEY", ClientKey);
                            nodeList.Add("PAGENO", System.Convert.ToString(CurrentPageNo));
                            string strHdrDtlXML = CreateElementXML("TXNDTL", nodeList);

                            retVal = "<DPIFTXN>" + strHdrXML + strHdrDtlXML + "</DPIFTXN>";
                        }
                        else if (MessageType == "HARQ" || MessageType == "HRRQ")
                        {
                            retVal = "<DPIFTXN>";
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            // HOLDCUSTID is added only for HARQ. The header is serialized before
                            // nodeList is cleared and reused for the rows.
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("DUPFLG", "N");
                            nodeList.Add("CREFNO", string.Empty);
                            if (MessageType.Trim() == "HARQ")
                                nodeList.Add("HOLDCUSTID", UserId);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);
                            nodeList.Clear();

                            string strHarqDtlXML = string.Empty;

                            // Emits one TXNDTL element per row, with no RECCNT or TOTREQ.
                            // Convert.ToString turns DBNull cells into empty strings, and these
                            // values are not trimmed.
                            foreach (DataRow dr in HoldReleaseDetails.Rows)
                            {
                                nodeList.Clear();
                                nodeList.Add("CLIKEY", ClientKey);
                                nodeList.Add("ISIN", System.Convert.ToString(dr["ISIN"]));
                                nodeList.Add("IREQQTY", System.Convert.ToString(dr["Quantity"]));
                                if (MessageType.Trim() == "HARQ")
                                    nodeList.Add("ALLPHOLD", "N");
                                strHarqDtlXML = strHarqDtlXML + CreateElementXML("TXNDTL", nodeList);
                            }

                            if (MessageType.Trim() == "HARQ")
                                retVal = "<FCRTXN><DPIFTXN>" + strHdrXML + strHarqDtlXML + "</DPIFTXN></FCRTXN>";
                            else if (MessageType.Trim() == "HRRQ")
                                retVal = "<DPIFTXN>" + strHdrXML + strHarqDtlXML + "</DPIFTXN>";
                        }
                        break;
                    case "9":
                    case "10":
                        // Groups 9 and 10 reproduce the group 2 layout unchanged.
                        if (MessageType == "HDRQ")
                        {
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("CREFNO", string.Empty);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            nodeList.Clear();
                            nodeList.Add("CLIKEY", ClientKey);
                            nodeList.Add("ISIN", ISIN);
                            string strHdrDtlXML = CreateElementXML("HDRQDTL", nodeList);

                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL>" + strHdrDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        else if (MessageType == "HARQ" || MessageType == "HRRQ")
                        {
                            retVal = "<DPIFTXN>";
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            string strHarqDtlXML = string.Empty;

                            foreach (DataRow dr in HoldReleaseDetails.Rows)
                            {
                                nodeList.Clear();
                                nodeList.Add("SRNO", dr["SRNO"].ToString().Trim());
                                nodeList.Add("CLIKEY", ClientKey);
                                nodeList.Add("ISIN", dr["ISIN"].ToString().Trim());
                                nodeList.Add("REQQTY", dr["Quantity"].ToString().Trim());
                                if (MessageType == "HARQ")
                                {
                                    nodeList.Add("ALLOWPART", dr["AllowPart"].ToString().Trim());
                                }
                                nodeList.Add("BOS_REF_NO", TransactionReferenceNo);
                                nodeList.Add("DP_REF_NO", string.Empty);
                                nodeList.Add("DUPLICATE_REQ_FLAG", dr["DuplicateFlag"].ToString().Trim());
                                if (MessageType == "HARQ")
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HARQDTL", nodeList);
                                }
                                else
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HRRQDTL", nodeList);
                                }
                            }

                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL><RECCNT>" + RecordCount.ToString() + "</RECCNT>";
                            retVal = retVal + "<TOTREQ>" + TotalBlockedQty + "</TOTREQ>" + strHarqDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        break;
                    case "11":
                        // Builds a fixed-parameter query string. Both ITC and PRN carry
                        // TransactionReferenceNo, and the caller's strReturnURL is appended as RU
                        // without further processing. Most parameters are literals, while PID,
                        // DMT, ACT and ClientCode come from properties.
                        retVal = "BankId=028&USER_LANG_ID=001&AppType=retail&UserType=1&CG=N&MD=P&PID=" + BrokerId.Trim() + "&ITC=" + TransactionReferenceNo.Trim() + "&PRN=" + TransactionReferenceNo.Trim() + "&AMT=0&DMT=" + DPBenificiaryId.Trim() + "&ACT=" + BankAccountNo + "&ClientCode=" + UserId.Trim() + "&CRN=INR" + "&REQTYPE=S" + "&RU=" + strReturnURL;
                        break;
                    case "12":
                    case "13":
                    case "14":
                        if (MessageType == "HDRQ")
                        {
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("CREFNO", string.Empty);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            nodeList.Clear();
                            nodeList.Add("CLIKEY", ClientKey);
                            // In groups 12 to 14 the HDRQ detail always sends an empty ISIN,
                            // whatever the ISIN property holds.
                            nodeList.Add("ISIN", string.Empty);
                            string strHdrDtlXML = CreateElementXML("HDRQDTL", nodeList);

                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL>" + strHdrDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        else if (MessageType == "HARQ" || MessageType == "HRRQ")
                        {
                            retVal = "";
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);
                            string strHarqDtlXML = string.Empty;
                            // Row values go through Convert.ToString, so DBNull cells become empty
                            // strings. Unlike groups 2, 5, 6 and 9 to 10, the values are not
                            // trimmed.
                            foreach (DataRow dr in HoldReleaseDetails.Rows)
                            {
                                nodeList.Clear();
                                nodeList.Add("SRNO", System.Convert.ToString(dr["SRNO"]));
                                nodeList.Add("CLIKEY", ClientKey);
                                nodeList.Add("ISIN", System.Convert.ToString(dr["ISIN"]));
                                nodeList.Add("REQQTY", System.Convert.ToString(dr["Quantity"]));
                                if (MessageType == "HARQ")
                                {
                                    nodeList.Add("ALLOWPART", System.Convert.ToString(dr["AllowPart"]));
                                }
                                nodeList.Add("BOS_REF_NO", TransactionReferenceNo);
                                nodeList.Add("DP_REF_NO", string.Empty);
                                nodeList.Add("DUPLICATE_REQ_FLAG", System.Convert.ToString(dr["DuplicateFlag"]));
                                if (MessageType == "HARQ")
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HARQDTL", nodeList);
                                }
                                else
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HRRQDTL", nodeList);
                                }
                            }

                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL><RECCNT>" + RecordCount.ToString() + "</RECCNT>";
                            retVal = retVal + "<TOTREQ>" + TotalBlockedQty + "</TOTREQ>" + strHarqDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        break;
                    case "15":
                        if (MessageType == "HDRQ")
                        {
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            nodeList.Add("TXNREFNO", TransactionReferenceNo);
                            nodeList.Add("CREFNO", string.Empty);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            nodeList.Clear();
                            // Group 15 differs from groups 12 to 14 only in using UserId, not
                            // ClientKey, as CLIKEY, both in HDRQ and in every HARQ and HRRQ row.
                            nodeList.Add("CLIKEY", UserId);
                            nodeList.Add("ISIN", string.Empty);
                            string strHdrDtlXML = CreateElementXML("HDRQDTL", nodeList);

                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL>" + strHdrDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        else if (MessageType == "HARQ" || MessageType == "HRRQ")
                        {
                            retVal = "";
                            Dictionary<string, string> nodeList = new Dictionary<string, string>();
                            nodeList.Add("MSGVER", MessageVersion);
                            nodeList.Add("MSGTP", MessageType);
                            nodeList.Add("RELID", RelationID);
                            nodeList.Add("SYSID", SystemID);
                            nodeList.Add("EXGCD", Exchange);
                            nodeList.Add("SENDTM", DateTime);
                            string strHdrXML = CreateElementXML("TXNHDR", nodeList);

                            string strHarqDtlXML = string.Empty;

                            foreach (DataRow dr in HoldReleaseDetails.Rows)
                            {
                                nodeList.Clear();
                                nodeList.Add("SRNO", System.Convert.ToString(dr["SRNO"]));
                                nodeList.Add("CLIKEY", UserId);
                                nodeList.Add("ISIN", System.Convert.ToString(dr["ISIN"]));
                                nodeList.Add("REQQTY", System.Convert.ToString(dr["Quantity"]));
                                if (MessageType == "HARQ")
                                {
                                    nodeList.Add("ALLOWPART", System.Convert.ToString(dr["AllowPart"]));
                                }
                                nodeList.Add("BOS_REF_NO", TransactionReferenceNo);
                                nodeList.Add("DP_REF_NO", string.Empty);
                                nodeList.Add("DUPLICATE_REQ_FLAG", System.Convert.ToString(dr["DuplicateFlag"]));
                                if (MessageType == "HARQ")
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HARQDTL", nodeList);
                                }
                                else
                                {
                                    strHarqDtlXML = strHarqDtlXML + CreateElementXML("HRRQDTL", nodeList);
                                }
                            }

                            retVal = "<DPIFTXN>" + strHdrXML + "<TXNDTL><RECCNT>" + RecordCount.ToString() + "</RECCNT>";
                            retVal = retVal + "<TOTREQ>" + TotalBlockedQty + "</TOTREQ>" + strHarqDtlXML + "</TXNDTL></DPIFTXN>";
                        }
                        break;

                    default:
                        retVal = "";
                        break;
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. The method still returns whatever
                // retVal held at that moment, which can be empty or a partial document.
                ErrorLogInfo.WriteWCFErrorLog("clsDPSendRequest.cs", "FormQueryString", ex);
            }

            // Trim also removes any trailing pad spaces from a group 3 fixed-width line, so its
            // returned length can be shorter than the sum of its field widths.
            return retVal.Trim();
        }
        #endregion



        /// <summary>
        /// This function is used to create Hold / Release XML in string format to sent in HTTP Request
        /// by merging the node name & node value .
        /// </summary>        
        /// <returns>String containing XML data with Key>Value pair</returns>
        private string CreateElementXML(string strRootNodeName, Dictionary<string, string> dcNodeValuePair)
        {
            xmlDoc = new XmlDocument();
            xmlRoot = xmlDoc.CreateNode(XmlNodeType.Element, strRootNodeName, string.Empty);

            foreach (KeyValuePair<string, string> nodeItem in dcNodeValuePair)
            {
                // Each key becomes an element name, so keys must be valid XML names, or
                // CreateElement throws.
                xmlNode = xmlDoc.CreateElement(nodeItem.Key.ToString());
                xmlNode.InnerText = nodeItem.Value.ToString();
                xmlRoot.AppendChild(xmlNode);
            }
            // The root is attached only after all its children are added, so the document has
            // exactly one top-level element and InnerXml is that element's markup.
            xmlDoc.AppendChild(xmlRoot);

            return xmlDoc.InnerXml;
        }

        /// <summary>
        /// Escapes single quotes of a value placed inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSql(string strValue)
        {
            return strValue == null ? strValue : strValue.Replace("'", "''");
        }

        #region DP Bank Requests

        #region ICICI DP
        /// <description>
        /// Fetches the DP transaction reference no from database.
        /// </description>
        /// <param name="strUserId">Contains a string of User.</param>
        /// <returns>retVal- Returns a string value of TransactionRefNo </returns>
        public string GetDPTransactionRefNo(string strUserId)
        {
            string retVal = "0";
            try
            {
                #region Local Variables...

                string strSPName = string.Empty;
                int iRetVal = 0;
                string strMessage = string.Empty;

                #endregion

                df = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                strSPName = "Exec stp_GetUniqueDPID";

                object objRetVal = df.ExecuteScalar(strSPName, ref iRetVal, ref strMessage);

                df.CloseConnection();

                if (iRetVal == 0)
                {
                    retVal = System.Convert.ToString(objRetVal);
                }
                else
                {
                    ErrorLogInfo.WriteInfoLog("clsDPSendRequest.cs ** GetDPTransactionRefNo ** " + strMessage);
                }

            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("clsDPSendRequest.cs", "GetDPTransactionRefNo", ex);
            }

            return retVal;
        }
        #endregion

        #region IDBI SBT BIT
        /// <summary>
        /// Produces the next trace ID for a bank. It first stores a new TransactionReferenceNo on
        /// this instance, then reads the bank's current trace ID, increments it with
        /// GetIncrementalDPSMID and saves the new ID against the reference. There is no catch
        /// block, so database or format errors propagate to the caller after the finally block
        /// closes the connection.
        /// </summary>
        public string GetDPSMID(string strUserId, string strBankId)
        {
            #region Local Variables...


            int iRetVal = 0;
            string strMessage = string.Empty;
            string strSPName = string.Empty;
            string currentDPSMID = string.Empty;
            string smid = string.Empty;
            #endregion
            #region Unique transaction reference

            // Assigned before any trace-ID work. It therefore stays updated even when the method
            // later returns an empty ID, and can be "0" if the reference lookup failed.
            TransactionReferenceNo = GetDPTransactionRefNo(strUserId);
            #endregion
            strSPName = "EXEC stp_GetDPTraceNo '" + EscapeSql(strBankId) + "'";

            DataFetcher objDF = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
            try
            {
                object objRetVal = objDF.ExecuteScalar(strSPName, ref iRetVal, ref strMessage);

                objDF.CloseConnection();
                // A failure status is logged and an empty trace ID is returned without reading
                // objRetVal.
                if (iRetVal != 0)
                {
                    ErrorLogInfo.WriteInfoLog("clsDPSendRequest.cs ** GetDPSMID ** " + strMessage);
                    smid = string.Empty;
                    return smid;
                }

                // A null scalar result, or one that is not in the eight-character form
                // GetIncrementalDPSMID expects, throws here or in that method.
                currentDPSMID = objRetVal.ToString();
                smid = GetIncrementalDPSMID(currentDPSMID);

                // Saves the incremented ID together with the transaction reference, so the next
                // call for the same bank reads this value as its starting point.
                strSPName = "EXEC stp_SetDPTraceNo '" + EscapeSql(strBankId) + "', '" + EscapeSql(TransactionReferenceNo) + "', '" + smid + "'";

                objDF.ExecuteQuery(strSPName, ref iRetVal, ref strMessage);
            }
            finally
            {
                // Closes the connection on every exit path, including the early return and any
                // exception thrown after the fetcher was created.
                if (objDF.IsConnected == true)
                {
                    objDF.CloseConnection();
                }
            }


            return smid;
        }

        /// <summary>
        /// Advances an eight-character ID made of a four-character prefix and a four-digit
        /// sequence. The sequence is incremented first. On overflow past 9999 it resets to 0000,
        /// and the prefix advances like a base-26 counter over A to Z from its rightmost letter,
        /// with letters to the right resetting to A. The input must be at least eight characters
        /// with digits in positions 4 to 7. On overflow, the prefix letters that get inspected must
        /// be uppercase A to Z, or the dictionary lookup throws.
        /// </summary>
        private string GetIncrementalDPSMID(string strCurrentDPSMID)
        {
            string retVal = string.Empty;

            string prefix = strCurrentDPSMID.Substring(0, 4);
            int numSequenceNo = System.Convert.ToInt32(strCurrentDPSMID.Substring(4, 4));

            numSequenceNo = numSequenceNo + 1;

            #region Local Variables...

            string[] alphaCharacter;
            Dictionary<string, int> alphabasedNum;
            Dictionary<int, string> numbasedAlpha;

            #endregion
            // Normal case. For "ABCD0042", the sequence 42 becomes 43, "000" + "43" = "00043", and
            // the last four characters give "ABCD0043".
            if (numSequenceNo < 10000)
            {
                string strTemp = "000" + numSequenceNo.ToString();
                retVal = prefix + strTemp.Substring(strTemp.Length - 4);
            }
            else
            {
                // Maps letters to 1 to 26 in both directions so a prefix letter can be read as a
                // number, incremented and turned back into a letter.
                alphaCharacter = "A|B|C|D|E|F|G|H|I|J|K|L|M|N|O|P|Q|R|S|T|U|V|W|X|Y|Z".Split(char.Parse("|"));
                alphabasedNum = new Dictionary<string, int>();
                numbasedAlpha = new Dictionary<int, string>();

                for (int i = 0; i < alphaCharacter.Length; i++)
                {
                    alphabasedNum.Add(alphaCharacter[i].ToString(), i + 1);
                    numbasedAlpha.Add(i + 1, alphaCharacter[i].ToString());
                }

                // Overflow starts with the fourth prefix letter. For example, "ABCD9999" turns D
                // (4) into E (5) and returns "ABCE0000".
                int num = alphabasedNum[prefix.Substring(3, 1)];

                if (num != 26)
                {
                    num = num + 1;
                    retVal = prefix.Substring(0, 3) + numbasedAlpha[num].ToString() + "0000";
                }
                else
                {
                    // The fourth letter is Z, so the third is advanced and the fourth resets to A.
                    // For example, "ABCZ9999" becomes "ABDA0000".
                    num = alphabasedNum[prefix.Substring(2, 1)];

                    if (num != 26)
                    {
                        num = num + 1;
                        retVal = prefix.Substring(0, 2) + numbasedAlpha[num].ToString() + "A0000";
                    }
                    else
                    {
                        num = alphabasedNum[prefix.Substring(1, 1)];

                        if (num != 26)
                        {
                            num = num + 1;
                            retVal = prefix.Substring(0, 1) + numbasedAlpha[num] + "AA0000";
                        }
                        else
                        {
                            // Only reached when the last three letters are all Z. For example,
                            // "AZZZ9999" becomes "BAAA0000".
                            num = alphabasedNum[prefix.Substring(0, 1)];

                            if (num != 26)
                            {
                                num = num + 1;
                                retVal = numbasedAlpha[num] + "AAA0000";
                            }
                            else
                            {
                                // "ZZZZ9999" wraps around to "AAAA0000", so IDs can repeat after
                                // the full range is used.
                                retVal = "AAAA0000";
                            }
                        }
                    }
                }

                alphaCharacter = null;
                alphabasedNum = null;
                numbasedAlpha = null;
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Inserts one row per requested security through stp_InsertDPBankRequest, built as an EXEC
        /// string. Request fields come from objDPReq, but BatchId is read from this instance. The
        /// bank code picks the source table and the parameter list. Per-row failures are logged and
        /// the loop continues, and any exception is logged and swallowed.
        /// </summary>
        public void InsertDPBankRequest(string strAppId, string strUserId, string strGroupId, string strDealerCode, clsDPSendRequest objDPReq, string CNTDealerId = "")
        {
            try
            {
                #region Local Variables...

                string strSPName = "";
                int iRetVal = 0;
                string strMessage = "";

                #endregion

                df = new DataFetcher(GenericConfigManager.DPGATEWAY_CONN_STRING);
                // The first two bank codes read HoldReleaseValue, pass objDPReq.MessageValue as
                // the message value, and add CNTDealerId as the final parameter. The other
                // branches read HoldReleaseDetails.
                if (objDPReq.DPBankId == "PNB" || objDPReq.DPBankId == "FED")
                {
                    if (objDPReq.HoldReleaseValue != null && objDPReq.HoldReleaseValue.Rows.Count > 0)
                    {
                        for (int i = 0; i < objDPReq.HoldReleaseValue.Rows.Count; i++)
                        {
                            string strISIN = objDPReq.HoldReleaseValue.Rows[i]["ISIN"].ToString();
                            // Convert.ToInt32 throws on an empty or non-numeric Quantity cell,
                            // which ends the whole loop through the outer catch.
                            int iQty = System.Convert.ToInt32(objDPReq.HoldReleaseValue.Rows[i]["Quantity"]);
                            string strScripName = objDPReq.HoldReleaseValue.Rows[i]["ScripName"].ToString();

                            strSPName = "Exec stp_InsertDPBankRequest '" + EscapeSql(strAppId) + "', '" + objDPReq.MessageValue + "', ";
                            strSPName = strSPName + "'" + EscapeSql(objDPReq.TransactionReferenceNo) + "', '" + EscapeSql(strUserId) + "', '" + EscapeSql(strGroupId) + "', '" + EscapeSql(strDealerCode) + "', ";
                            strSPName = strSPName + "'" + EscapeSql(objDPReq.ManagerId) + "', '" + EscapeSql(objDPReq.Exchange) + "', '" + EscapeSql(objDPReq.DPBankId) + "', ";
                            // Apostrophes in the script name are replaced by a backtick rather
                            // than doubled as EscapeSql does. "a'b" is stored as "a`b".
                            strSPName = strSPName + "'" + EscapeSql(objDPReq.ClientId) + "', '" + EscapeSql(objDPReq.DPBenificiaryId) + "', '" + strScripName.Replace("'", "`") + "', ";
                            strSPName = strSPName + "'" + EscapeSql(strISIN) + "', " + iQty + ", '" + EscapeSql(objDPReq.Description) + "', '" + EscapeSql(BatchId) + "','" + EscapeSql(CNTDealerId) + "'";
                            df.ExecuteQuery(strSPName, ref iRetVal, ref strMessage);
                            // The connection is closed after every row, and the same fetcher is
                            // reused for the next row's query.
                            df.CloseConnection();

                            if (iRetVal != 0)
                            {
                                ErrorLogInfo.WriteInfoLog("clsDPSendRequest.cs ** InsertDPBankRequest ** " + strMessage);
                            }
                        }
                    }
                }
                else if (objDPReq.DPBankId == "ING")
                {
                    if (objDPReq.HoldReleaseDetails != null && objDPReq.HoldReleaseDetails.Rows.Count > 0)
                    {
                        int iQty = 0;
                        string strISIN = string.Empty;
                        string strScripName = string.Empty;
                        string strMessageValue = string.Empty;

                        string strTransRefNo = string.Empty;
                        for (int i = 0; i < objDPReq.HoldReleaseDetails.Rows.Count; i++)
                        {
                            strISIN = objDPReq.HoldReleaseDetails.Rows[i]["ISIN"].ToString();
                            iQty = System.Convert.ToInt32(objDPReq.HoldReleaseDetails.Rows[i]["Quantity"]);
                            strScripName = objDPReq.HoldReleaseDetails.Rows[i]["ScripName"].ToString();

                            strTransRefNo = System.Convert.ToString(objDPReq.HoldReleaseDetails.Rows[i]["TransRefNo"]);

                            // Overwrites the caller's TransactionReferenceNo with each row's
                            // TransRefNo, so after the call objDPReq holds the last row's
                            // reference.
                            objDPReq.TransactionReferenceNo = strTransRefNo;
                            // HARQ maps to "1" and HRRQ to "2". Any other type leaves
                            // strMessageValue empty, since it is set before the loop and never
                            // reset.
                            if (objDPReq.MessageType.Trim().Equals("HARQ"))
                            {
                                strMessageValue = "1";
                            }
                            else if (objDPReq.MessageType.Trim().Equals("HRRQ"))
                            {
                                strMessageValue = "2";
                            }

                            strSPName = "Exec stp_InsertDPBankRequest '" + EscapeSql(strAppId) + "', '" + strMessageValue + "', ";
                            strSPName = strSPName + "'" + EscapeSql(objDPReq.TransactionReferenceNo) + "', '" + EscapeSql(strUserId) + "', '" + EscapeSql(strGroupId) + "', '" + EscapeSql(strDealerCode) + "', ";
                            strSPName = strSPName + "'" + EscapeSql(objDPReq.ManagerId) + "', '" + EscapeSql(objDPReq.Exchange) + "', '" + EscapeSql(objDPReq.DPBankId) + "', ";
                            strSPName = strSPName + "'" + EscapeSql(objDPReq.ClientId) + "', '" + EscapeSql(objDPReq.DPBenificiaryId) + "', '" + strScripName.Replace("'", "`") + "', ";
                            // This branch ends the parameter list after BatchId, passing no
                            // dealer-ID argument.
                            strSPName = strSPName + "'" + EscapeSql(strISIN) + "', " + iQty + ", '" + EscapeSql(objDPReq.Description) + "', '" + EscapeSql(BatchId) + "'";
                            df.ExecuteQuery(strSPName, ref iRetVal, ref strMessage);
                            df.CloseConnection();

                            if (iRetVal != 0)
                            {
                                ErrorLogInfo.WriteInfoLog("clsDPSendRequest.cs ** InsertDPBankRequest ** " + strMessage);
                            }
                        }
                    }
                }
                else if (objDPReq.HoldReleaseDetails != null && objDPReq.HoldReleaseDetails.Rows.Count > 0)
                {
                    int iQty = 0;
                    string strISIN = string.Empty;
                    string strScripName = string.Empty;
                    string strMessageValue = string.Empty;
                    for (int i = 0; i < objDPReq.HoldReleaseDetails.Rows.Count; i++)
                    {
                        strISIN = objDPReq.HoldReleaseDetails.Rows[i]["ISIN"].ToString();
                        iQty = System.Convert.ToInt32(objDPReq.HoldReleaseDetails.Rows[i]["Quantity"]);
                        strScripName = objDPReq.HoldReleaseDetails.Rows[i]["ScripName"].ToString();

                        if (objDPReq.MessageType.Trim().Equals("HARQ"))
                        {
                            strMessageValue = "1";
                        }
                        else if (objDPReq.MessageType.Trim().Equals("HRRQ"))
                        {
                            strMessageValue = "2";
                        }

                        strSPName = "Exec stp_InsertDPBankRequest '" + EscapeSql(strAppId) + "', '" + strMessageValue + "', ";
                        strSPName = strSPName + "'" + EscapeSql(objDPReq.TransactionReferenceNo) + "', '" + EscapeSql(strUserId) + "', '" + EscapeSql(strGroupId) + "', '" + EscapeSql(strDealerCode) + "', ";
                        strSPName = strSPName + "'" + EscapeSql(objDPReq.ManagerId) + "', '" + EscapeSql(objDPReq.Exchange) + "', '" + EscapeSql(objDPReq.DPBankId) + "', ";
                        strSPName = strSPName + "'" + EscapeSql(objDPReq.ClientId) + "', '" + EscapeSql(objDPReq.DPBenificiaryId) + "', '" + strScripName.Replace("'", "`") + "', ";
                        // The general branch passes an explicit empty string as the final
                        // parameter, where the first branch passes CNTDealerId.
                        strSPName = strSPName + "'" + EscapeSql(strISIN) + "', " + iQty + ", '" + EscapeSql(objDPReq.Description) + "', '" + EscapeSql(BatchId) + "', '' ";
                        df.ExecuteQuery(strSPName, ref iRetVal, ref strMessage);
                        df.CloseConnection();

                        if (iRetVal != 0)
                        {
                            ErrorLogInfo.WriteInfoLog("clsDPSendRequest.cs ** InsertDPBankRequest ** " + strMessage);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("clsDPSendRequest.cs", "InsertDPBankRequest", ex);
            }
            finally
            {
                // The null check covers an exception thrown before df was assigned on this call.
                if (df != null && df.IsConnected == true)
                {
                    df.CloseConnection();
                }
            }
        }

        #endregion

        /// <summary>
        /// Records the origin of a request by calling stp_DPInsertRequestInitiatedFrom through
        /// Enterprise Library, with the eight arguments passed positionally as stored procedure
        /// parameter values. It logs the inputs before the call and the returned count after it.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        public void InsertDPRequestInitiatedFrom(string strUserId, string strGroupId, string strDealerCode, string strGroupCode, string strBankId, string strCallingProduct, string strCallingPage, bool bisMobileDevice)
        {
            try
            {
                ErrorLogInfo.WriteInfoLog("GetDPDetails Step 3 - InsertDPRequestInitiatedFrom strUserId- " + strUserId + "|strGroupId " + strGroupId + "|strDealerCode " + strDealerCode + "|strBankId " + strBankId + "|strCallingProduct" + strCallingProduct + "|strCallingPage " + strCallingPage);
                Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true);

                // ExecuteNonQuery returns the affected-row count reported for the procedure, and
                // it is used here only for the log line.
                int intVal = database.ExecuteNonQuery("stp_DPInsertRequestInitiatedFrom", strUserId, strGroupId, strDealerCode, strGroupCode, strBankId, strCallingProduct, strCallingPage, bisMobileDevice);
                ErrorLogInfo.WriteInfoLog("GetDPDetails Step 4 - InsertDPRequestInitiatedFrom intVal -" + intVal.ToString());

            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("clsDPSendRequest.cs", "InsertDPRequestInitiatedFrom", ex);
            }
        }

    }
}
