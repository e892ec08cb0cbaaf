// Stand-in for the ING depository bank's SOAP service (OSTDEBOSWSIService): account balance
// (holding view), add hold and release hold, each taking the request XML as one string and
// answering XML in the bank's format: OpData (the header; CREFNO echoes the request's TXNREFNO),
// TXNDTL1 with the holdings (AERPDTL) for a balance, TXNDTL with RESPCD/RESPDESC for a hold or
// release, or ErrorData (Source, Code, Description) when the bank holds nothing for the client key.
// Answered from the bank's books (tbl_DPBankHoldings, bank ING). Served by the host as /stubs/ING.asmx.
using System;
using System.Data;
using System.Linq;
using System.Security;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Stubs
{
    [WebService(Namespace = "http://ws.ostdebos.example/")]
    [WebServiceBinding(Name = "OSTDEBOSWSIServiceSoapBinding")]
    public class INGService : WebService
    {
        private const string BankId = "ING";

        private static Database Db
        {
            get { return DatabaseFactory.CreateDatabase(GenericConfigManager.DPGATEWAY_CONN_STRING, true); }
        }

        [WebMethod]
        [SoapDocumentMethod(ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string InquireAccountBalance([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string acctBalReq)
        {
            XmlDocument doc = Load(acctBalReq);
            string strClientKey = Text(doc, "CLIKEY");
            DataTable dt = Holdings(strClientKey);
            if (dt.Rows.Count == 0)
            {
                return Error(strClientKey);
            }
            StringBuilder sb = new StringBuilder(Header(doc, "AERP")).Append("<TXNDTL1>").Append(Element("CLIKEY", strClientKey))
                .Append(Element("RECCNT", dt.Rows.Count)).Append(Element("RESPCD", "0000")).Append(Element("RESPDESC", "SUCCESS"));
            foreach (DataRow dr in dt.Rows)
            {
                sb.Append("<AERPDTL>").Append(Element("ISIN", dr["sISIN"])).Append(Element("CONAME", dr["sISINName"]))
                    .Append(Element("FBAL", Convert.ToInt32(dr["nFreeQty"]) + Convert.ToInt32(dr["nBlockedQty"]))).Append(Element("ONHOLD", dr["nBlockedQty"]))
                    .Append(Element("UPQTY", 0)).Append("</AERPDTL>");
            }
            return "<DPIFTXN>" + sb + "</TXNDTL1></DPIFTXN>";
        }

        [WebMethod]
        [SoapDocumentMethod(ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AddHold([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string addHoldReq)
        {
            return HoldOrRelease(Load(addHoldReq), true);
        }

        [WebMethod]
        [SoapDocumentMethod(ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ReleaseHold([XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] string releaseHoldReq)
        {
            return HoldOrRelease(Load(releaseHoldReq), false);
        }

        private static XmlDocument Load(string strRequest)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strRequest);
            return doc;
        }

        private static DataTable Holdings(string strClientKey)
        {
            return Db.ExecuteDataSet("stp_DPBankGetHoldings", BankId, strClientKey).Tables[0];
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

        private static string Header(XmlDocument doc, string strType)
        {
            return "<OpData>" + Element("MSGVER", Text(doc, "MSGVER")) + Element("MSGTP", strType) + Element("SYSID", Text(doc, "SYSID"))
                + Element("EXGCD", Text(doc, "EXGCD") == string.Empty ? "NSE" : Text(doc, "EXGCD")) + Element("SENDTM", DateTime.Now.ToString("yyyyMMddHH:mm:ss"))
                + Element("CREFNO", Text(doc, "TXNREFNO")) + Element("TXNREFNO", BankId + DateTime.Now.ToString("HHmmssfff")) + "</OpData>";
        }

        private static string Error(string strClientKey)
        {
            return "<DPIFTXN><ErrorData>" + Element("Source", "OSTDEBOSWSI") + Element("Code", "E114")
                + Element("Description", "No holdings with the bank for client key " + strClientKey) + "</ErrorData></DPIFTXN>";
        }

        /// <summary>A hold moves the quantity from free to blocked, a release back; 0003/0004 when it is short.</summary>
        private static string HoldOrRelease(XmlDocument doc, bool blHold)
        {
            string strClientKey = Text(doc, "CLIKEY");
            string strISIN = Text(doc, "ISIN");
            int iQty = Convert.ToInt32(Text(doc, "IREQQTY"));
            DataTable dt = Holdings(strClientKey);
            if (dt.Rows.Count == 0)
            {
                return Error(strClientKey);
            }
            DataRow dr = dt.AsEnumerable().FirstOrDefault(x => Convert.ToString(x["sISIN"]) == strISIN);
            bool blDone = dr != null && Convert.ToInt32(dr[blHold ? "nFreeQty" : "nBlockedQty"]) >= iQty;
            if (blDone)
            {
                Db.ExecuteNonQuery("stp_DPBankMoveQty", BankId, strClientKey, strISIN, blHold ? iQty : -iQty);
            }
            string strCode = blDone ? "0000" : blHold ? "0003" : "0004";
            string strDesc = blDone ? "SUCCESS" : blHold ? "Not enough free quantity to hold" : "Not enough blocked quantity to release";
            return "<DPIFTXN>" + Header(doc, blHold ? "HARP" : "HRRP") + "<TXNDTL>" + Element("CLIKEY", strClientKey) + Element("ISIN", strISIN)
                + Element("IREQQTY", iQty) + Element("IRESQTY", blDone ? iQty : 0) + Element("RESPCD", strCode) + Element("RESPDESC", strDesc) + "</TXNDTL></DPIFTXN>";
        }
    }
}
