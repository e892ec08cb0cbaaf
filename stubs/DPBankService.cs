// Stand-in for the depository banks' gateways (BOM, CBI, SIB ... BOB, FED): each answers a request
// in that bank's format from the bank's own books (tbl_DPBankHoldings). Served by the host as
// /stubs/DPBank.ashx/<bank>[/HoldingDetails]; the bank rows of stp_GetDPDetails point here.
// - DPIFTXN banks: sRequestParm (query or form) carries <DPIFTXN>; a holding request (HDRQ) is
//   answered HDRP with the client key's holdings (HDRPDTL), RESPCD 0000, or RESPCD 0001 when the
//   bank holds nothing for the key; the answer is a web-service <string> with the XML escaped.
// - BOB's direct form: XMLDATA carries the same XML; the answer is the bare <DPIFTXN>.
// - FED: sRequestParm carries a fixed-width record; a balance request (BITB106A, 155 characters,
//   trailing blanks may be lost on the way, balance type 02 at 124) is answered BITB206A with one
//   80-character block per ISIN (its balance with the blocked quantity under "11", the blocked
//   quantity under "BO") and result code 000, 001 (not a well-formed record) or 114 (no
//   such account); a hold (BITB203A) or release (BITB204A) of an ISIN with the ISIN, block reference
//   and flag as sent, the quantity held or released (17 characters, 0 when refused), that ISIN's
//   block and 000, 114 or 116 (quantity short).
// - Holds and releases (HARQ/HRRQ) move quantities between free and blocked in the bank's books.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Text;
using System.Web;
using System.Xml;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Stubs
{
    public class DPBankService : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        private static Database Db
        {
            get { return DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true); }
        }

        public void ProcessRequest(HttpContext context)
        {
            string[] arrPath = context.Request.PathInfo.Trim('/').Split('/');
            string strBankId = arrPath[0];
            string strRequest = context.Request.Unvalidated.QueryString["sRequestParm"] ?? context.Request.Unvalidated.Form["sRequestParm"];
            string strBobRequest = context.Request.Unvalidated.QueryString["XMLDATA"];
            string strAnswer;
            if (strBobRequest != null)
            {
                strAnswer = AnswerDPIFTXN(strBankId, strBobRequest);
            }
            else if (strRequest != null && strRequest.TrimStart().StartsWith("<"))
            {
                strAnswer = "<?xml version=\"1.0\" encoding=\"utf-8\"?><string xmlns=\"http://tempuri.org/\">"
                    + SecurityElement.Escape(AnswerDPIFTXN(strBankId, strRequest)) + "</string>";
            }
            else
            {
                strAnswer = AnswerFED(strBankId, strRequest ?? string.Empty);
            }
            context.Response.ContentType = "text/xml";
            context.Response.Write(strAnswer);
        }

        private static string Text(XmlDocument doc, string strTag)
        {
            XmlNodeList nodes = doc.GetElementsByTagName(strTag);
            return nodes.Count > 0 ? nodes[0].InnerText : string.Empty;
        }

        private static string Element(string strTag, object objValue)
        {
            return "<" + strTag + ">" + SecurityElement.Escape(Convert.ToString(objValue)) + "</" + strTag + ">";
        }

        /// <summary>The answer to a DPIFTXN request, by its message type.</summary>
        private static string AnswerDPIFTXN(string strBankId, string strRequest)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strRequest);
            string strType = Text(doc, "MSGTP");
            string strHeader = Element("MSGVER", Text(doc, "MSGVER")) + Element("MSGTP", strType.Substring(0, 2) + "RP") + Element("RELID", Text(doc, "RELID"))
                + Element("SYSID", Text(doc, "SYSID")) + Element("EXGCD", Text(doc, "EXGCD") == string.Empty ? "NSE" : Text(doc, "EXGCD"))
                + Element("SENDTM", DateTime.Now.ToString("yyyyMMddHH:mm:ss")) + Element("TXNREFNO", Text(doc, "TXNREFNO"))
                + Element("CREFNO", strBankId + DateTime.Now.ToString("HHmmssfff"));
            StringBuilder sbDetail = new StringBuilder();
            if (strType == "HDRQ")
            {
                string strClientKey = Text(doc, "CLIKEY");
                DataTable dt = Db.ExecuteDataSet("stp_DPBankGetHoldings", strBankId, strClientKey).Tables[0];
                if (dt.Rows.Count == 0)
                {
                    sbDetail.Append(Element("CLIKEY", strClientKey)).Append(Element("RESPCD", "0001"))
                        .Append(Element("RESPDESC", "No holdings with the bank for client key " + strClientKey)).Append(Element("RECCNT", 0));
                }
                else
                {
                    sbDetail.Append(Element("CLIKEY", strClientKey)).Append(Element("RESPCD", "0000")).Append(Element("RESPDESC", "SUCCESS"))
                        .Append(Element("RECCNT", dt.Rows.Count));
                    foreach (DataRow dr in dt.Rows)
                    {
                        sbDetail.Append("<HDRPDTL>").Append(Element("CLIKEY", strClientKey)).Append(Element("ISIN_CODE", dr["sISIN"]))
                            .Append(Element("ISIN_NAME", dr["sISINName"])).Append(Element("QUANTITY", dr["nFreeQty"]))
                            .Append(Element("TOT_BLOCK_QTY", dr["nBlockedQty"])).Append("</HDRPDTL>");
                    }
                }
            }
            else if (strType == "HARQ" || strType == "HRRQ")
            {
                HoldOrRelease(strBankId, doc, strType == "HARQ", sbDetail);
            }
            else
            {
                sbDetail.Append(Element("RESPCD", "0002")).Append(Element("RESPDESC", "Message type " + strType + " not supported"));
            }
            return "<DPIFTXN><TXNHDR>" + strHeader + "</TXNHDR><TXNDTL>" + sbDetail + "</TXNDTL></DPIFTXN>";
        }

        /// <summary>
        /// A hold (HARQ) moves each row's quantity from free to blocked, a release (HRRQ) back; all rows
        /// or none (0003 not enough free, 0004 not enough blocked quantity, 0005 not processed).
        /// </summary>
        private static void HoldOrRelease(string strBankId, XmlDocument doc, bool blHold, StringBuilder sbDetail)
        {
            List<XmlElement> lstRows = doc.GetElementsByTagName(blHold ? "HARQDTL" : "HRRQDTL").Cast<XmlElement>().ToList();
            List<string> lstCodes = new List<string>();
            foreach (XmlElement row in lstRows)
            {
                string strClientKey = row["CLIKEY"].InnerText;
                int iQty = Convert.ToInt32(row["REQQTY"].InnerText);
                DataRow drHolding = Db.ExecuteDataSet("stp_DPBankGetHoldings", strBankId, strClientKey).Tables[0].AsEnumerable()
                    .FirstOrDefault(x => Convert.ToString(x["sISIN"]) == row["ISIN"].InnerText);
                int iHave = drHolding == null ? 0 : Convert.ToInt32(drHolding[blHold ? "nFreeQty" : "nBlockedQty"]);
                lstCodes.Add(iHave >= iQty ? "0000" : blHold ? "0003" : "0004");
            }
            bool blAll = lstCodes.All(x => x == "0000");
            string strFailed = lstCodes.FirstOrDefault(x => x != "0000");
            sbDetail.Append(Element("RECCNT", lstRows.Count)).Append(Element("RESPCD", blAll ? "0000" : strFailed))
                .Append(Element("RESPDESC", blAll ? "SUCCESS" : Describe(strFailed)));
            for (int i = 0; i < lstRows.Count; i++)
            {
                XmlElement row = lstRows[i];
                int iQty = Convert.ToInt32(row["REQQTY"].InnerText);
                if (blAll)
                {
                    Db.ExecuteNonQuery("stp_DPBankMoveQty", strBankId, row["CLIKEY"].InnerText, row["ISIN"].InnerText, blHold ? iQty : -iQty);
                }
                string strCode = blAll ? "0000" : lstCodes[i] == "0000" ? "0005" : lstCodes[i];
                string strTag = blHold ? "HARPDTL" : "HRRPDTL";
                sbDetail.Append("<" + strTag + ">").Append(Element("SRNO", row["SRNO"].InnerText)).Append(Element("CLIKEY", row["CLIKEY"].InnerText))
                    .Append(Element("ISIN", row["ISIN"].InnerText)).Append(Element("REQQTY", iQty)).Append(Element("RESPQTY", blAll ? iQty : 0))
                    .Append(Element("RESPCD", strCode)).Append(Element("RESPDESC", blAll ? "SUCCESS" : Describe(strCode)))
                    .Append(Element("BOS_REF_NO", row["BOS_REF_NO"].InnerText)).Append(Element("DP_REF_NO", strBankId + row["BOS_REF_NO"].InnerText + "-" + (i + 1)))
                    .Append("</" + strTag + ">");
            }
        }

        private static string Describe(string strCode)
        {
            return strCode == "0003" ? "Not enough free quantity to hold" : strCode == "0004" ? "Not enough blocked quantity to release" : "Not processed";
        }

        /// <summary>FED's answer to a fixed-width record.</summary>
        private static string AnswerFED(string strBankId, string strRecord)
        {
            string strHead = strRecord.PadRight(68).Substring(0, 56);
            string strType = strHead.Substring(18, 8);
            string strReplyType = "BITB2" + strType.Substring(5);
            string strReply = strHead.Substring(0, 18) + strReplyType + DateTime.Now.ToString("yyyyMMddHHmmss") + strHead.Substring(40, 16)
                + DateTime.Now.ToString("HHmmssfff").PadRight(12);
            if (strType == "BITB203A" || strType == "BITB204A")
            {
                return strReply + HoldOrReleaseFED(strBankId, strRecord.PadRight(162), strType == "BITB203A");
            }
            if (strType != "BITB106A" || strRecord.Length > 155 || strRecord.PadRight(155).Substring(124, 2) != "02")
            {
                return strReply + "001";
            }
            string strClientKey = strRecord.Substring(40, 8) + strRecord.Substring(48, 8);
            DataTable dt = Db.ExecuteDataSet("stp_DPBankGetHoldings", strBankId, strClientKey).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return strReply + "114";
            }
            StringBuilder sb = new StringBuilder(strReply);
            foreach (DataRow dr in dt.Rows)
            {
                sb.Append(Balance(dr));
            }
            return sb + "000";
        }

        /// <summary>An ISIN's 80-character balance block: the balance, blocked included ("11"), and the blocked quantity ("BO").</summary>
        private static string Balance(DataRow dr)
        {
            return (Convert.ToString(dr["sISIN"]).PadRight(12) + "|11" + (Convert.ToInt64(dr["nFreeQty"]) + Convert.ToInt64(dr["nBlockedQty"])).ToString("D14")
                + "|BO" + Convert.ToInt64(dr["nBlockedQty"]).ToString("D14") + "|").PadRight(80);
        }

        /// <summary>
        /// FED's hold (BITB203A) or release (BITB204A) of one ISIN (at 112) and quantity (at 145): the
        /// ISIN, block reference and flag as sent (33 characters), the quantity held or released, the
        /// ISIN's balance block and 000, or 116 when the free (blocked) quantity is short, 114 when the
        /// account holds no such ISIN (quantity 0).
        /// </summary>
        private static string HoldOrReleaseFED(string strBankId, string strRecord, bool blHold)
        {
            string strClientKey = strRecord.Substring(40, 8) + strRecord.Substring(48, 8);
            string strISIN = strRecord.Substring(112, 12).Trim();
            string strSent = strRecord.Substring(112, 33);
            int iQty = Convert.ToInt32(strRecord.Substring(145, 17).Trim());
            Func<DataRow> holding = () => Db.ExecuteDataSet("stp_DPBankGetHoldings", strBankId, strClientKey).Tables[0].AsEnumerable()
                .FirstOrDefault(x => Convert.ToString(x["sISIN"]) == strISIN);
            DataRow dr = holding();
            if (dr == null)
            {
                return strSent + "0".PadRight(17) + "".PadRight(80) + "114";
            }
            if (Convert.ToInt32(dr[blHold ? "nFreeQty" : "nBlockedQty"]) < iQty)
            {
                return strSent + "0".PadRight(17) + Balance(dr) + "116";
            }
            Db.ExecuteNonQuery("stp_DPBankMoveQty", strBankId, strClientKey, strISIN, blHold ? iQty : -iQty);
            return strSent + iQty.ToString().PadRight(17) + Balance(holding()) + "000";
        }
    }
}
