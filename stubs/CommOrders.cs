// Stand-in for the maker's order-entry libraries that CommDataFetcher and QueueHandler call:
// FT.TradingBL.OrderEntry (margin plus parameters of tbl_MarginPlusParams), FT.TradingBL.BulkOrderEntry
// (a bulk-order file checked line by line against the scrip master, its good orders written to the
// queue of BULKORDER_MSMQ_PATH), NetNetSL.Common.CompressionObject (the deflate of a queue message)
// and, served by the host as /stubs/OrderGateway.ashx, the order gateway's REST API, which keeps its
// orders in tbl_Orders (the order book's table) and answers in the client's tag format.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public class OrderEntry
    {
        /// <summary>
        /// The margin plus parameters of a scrip for a side (B, S, or MP for either) with its last traded
        /// price: "MarginPct=..|SLMinPct=..|SLMaxPct=..|8=ltp" (stp_GetMarginPlusParams); empty when it has none.
        /// </summary>
        public string FetchMarginPlusParams(string strScripCode, string strExchangeId, string strUserID, string strProductCode, string strStrategyCode,
            string strSecondaryCode1, string strSecondaryCode2, string strOltStrategyCode, string strOMConString, string strOFConString,
            string strOltMarginStrat, string strBuyOrSell, bool blIsOptionSpread, string strFromOptMargin, bool blReserved)
        {
            return Fields(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetMarginPlusParams",
                Convert.ToInt32(strExchangeId), Convert.ToInt32(strScripCode), strBuyOrSell));
        }

        /// <summary>
        /// The margin plus parameters of an option contract of the segment, when the scrip is of that instrument
        /// and expiry (ddMONyyyy; empty for any): "MarginPct=..|SLMinPct=..|SLMaxPct=..|29=instrument|33=expiry".
        /// </summary>
        public string GetMarginPlusParamForOptions(string strScripCode, string strExchangeId, string strInstrument, string strSeriesExpiry, string strSegmentId,
            string strOMConString)
        {
            return Fields(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetMarginPlusParamForOptions",
                Convert.ToInt32(strSegmentId == string.Empty ? strExchangeId : strSegmentId), Convert.ToInt32(strScripCode), strInstrument, strSeriesExpiry));
        }

        private static string Fields(DataSet ds)
        {
            DataRow dr = Db.FirstRow(ds);
            return dr == null ? string.Empty : string.Join("|", dr.Table.Columns.Cast<DataColumn>()
                .Select(dc => dc.ColumnName + "=" + Convert.ToString(dr[dc], CultureInfo.InvariantCulture)));
        }
    }

    public class BulkOrderEntry
    {
        /// <summary>
        /// Reads a bulk-order file, a line an order "segment,symbol,series,B|S,quantity,price", checks each
        /// (known scrip, side, a quantity of whole lots, a price not below 0) and writes each good one as an
        /// order entry to the bulk-order queue. Answers the file's orders (status and remarks a line) and a
        /// header (counts and the flags); null when the file holds no line.
        /// </summary>
        public DataSet UploadBulkOrderFileForHTML(string strFileText, string strRequestType, string strTriggerFlag, string strOrderFlag, bool blIsHTML, bool blReserved)
        {
            string[] arrLines = strFileText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(x => x.Trim().Length > 0).ToArray();
            if (arrLines.Length == 0)
            {
                return null;
            }
            DataTable dtOrders = new DataTable("dtFileOrders");
            foreach (string strColumn in new[] { "LineNo", "Segment", "Symbol", "Series", "BuySell", "Quantity", "Price", "Token", "Status", "Remarks" })
            {
                dtOrders.Columns.Add(strColumn);
            }
            Database database = Db.Admin;
            int iValid = 0;
            for (int i = 0; i < arrLines.Length; i++)
            {
                string[] arrFields = arrLines[i].Split(',').Select(x => x.Trim()).ToArray();
                DataRow dr = dtOrders.NewRow();
                dr["LineNo"] = i + 1;
                for (int j = 0; j < Math.Min(arrFields.Length, 6); j++)
                {
                    dr[j + 1] = arrFields[j];
                }
                string strToken;
                string strRemarks = CheckLine(database, arrFields, out strToken);
                dr["Token"] = strToken;
                dr["Status"] = strRemarks == string.Empty ? "Queued" : "Rejected";
                dr["Remarks"] = strRemarks;
                if (strRemarks == string.Empty)
                {
                    string strOrder = "64=121|22=1|59=" + strRequestType + "|1=" + arrFields[0] + "|7=" + strToken + "|11=" + (arrFields[3] == "B" ? "1" : "2")
                        + "|12=" + arrFields[4] + "|14=" + arrFields[5];
                    new MSMQHandler.OrdrEQueuewriter(Settings.Get("BULKORDER_MSMQ_PATH"), MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.ASCII.GetBytes(strOrder));
                    iValid++;
                }
                dtOrders.Rows.Add(dr);
            }
            DataTable dtHeader = new DataTable("dtHeader");
            foreach (string strColumn in new[] { "TotalOrders", "ValidOrders", "InvalidOrders", "TriggerFlag", "OrderFlag" })
            {
                dtHeader.Columns.Add(strColumn);
            }
            dtHeader.Rows.Add(arrLines.Length, iValid, arrLines.Length - iValid, strTriggerFlag, strOrderFlag);
            DataSet ds = new DataSet();
            ds.Tables.Add(dtOrders);
            ds.Tables.Add(dtHeader);
            return ds;
        }

        /// <summary>What is wrong with a line; empty when it is a good order (strToken is then its scrip's token).</summary>
        private static string CheckLine(Database database, string[] arrFields, out string strToken)
        {
            strToken = string.Empty;
            int iSegment, iQuantity;
            decimal decPrice;
            if (arrFields.Length != 6)
            {
                return "Expected 6 fields";
            }
            if (!int.TryParse(arrFields[0], out iSegment))
            {
                return "Invalid segment";
            }
            DataRow drScrip = Db.FirstRow(database.ExecuteDataSet("stp_GetLookupFromDbForBulkOrder", iSegment, "", arrFields[1], arrFields[2], "", ""));
            if (drScrip == null)
            {
                return "Unknown scrip";
            }
            strToken = Db.Text(drScrip, "nToken");
            if (arrFields[3] != "B" && arrFields[3] != "S")
            {
                return "Invalid buy/sell";
            }
            if (!int.TryParse(arrFields[4], out iQuantity) || iQuantity <= 0 || iQuantity % Convert.ToInt32(drScrip["nRegularLot"]) != 0)
            {
                return "Invalid quantity";
            }
            if (!decimal.TryParse(arrFields[5], NumberStyles.Number, CultureInfo.InvariantCulture, out decPrice) || decPrice < 0)
            {
                return "Invalid price";
            }
            return string.Empty;
        }
    }
}

namespace NetNetSL.Common
{
    public static class CompressionObject
    {
        /// <summary>The data deflated (zlib) at the level; strKey is not used.</summary>
        public static byte[] GetDataToSend(byte[] arrData, string strKey, int iLevel)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream stream =
                    new ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream(ms, new ICSharpCode.SharpZipLib.Zip.Compression.Deflater(iLevel)))
                {
                    stream.Write(arrData, 0, arrData.Length);
                }
                return ms.ToArray();
            }
        }
    }
}

namespace Stubs
{
    /// <summary>
    /// The order gateway's REST API: a POST whose body is an order request in tags (22 action: 1 new,
    /// 2 modify, 3 cancel; 397 user number, 1 segment, 7 token, 11 side 1/2, 12 quantity, 14 price, 25 the
    /// order number to modify or cancel; a multi-leg order has '$'-separated 7, 11 and 14, or its two leg
    /// prices in 472 and 473). It answers
    /// "64=type|25=order number|22=action|5022=text", or "64=603|5022=reason" when it refuses the order.
    /// </summary>
    public class OrderGateway : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string strRequest = new StreamReader(context.Request.InputStream).ReadToEnd();
            Dictionary<string, string> dcFields = strRequest.Split('|').Where(x => x.Contains("="))
                .Select(x => x.Split(new[] { '=' }, 2)).GroupBy(x => x[0]).ToDictionary(x => x.Key, x => x.First()[1]);
            string strAnswer;
            try
            {
                strAnswer = Process(dcFields);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is KeyNotFoundException)
            {
                strAnswer = "64=603|5022=Invalid order: " + ex.Message;
            }
            context.Response.ContentType = "text/plain";
            context.Response.Write(strAnswer);
        }

        private static string Process(Dictionary<string, string> dcFields)
        {
            Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            string strAction = Field(dcFields, "22");
            List<string> lstOrders = new List<string>();
            DataRow dr;
            if (strAction == "2" || strAction == "3")
            {
                dr = Db(strAction == "2"
                    ? database.ExecuteDataSet("stp_OGModifyOrder", Convert.ToInt32(dcFields["25"]), Convert.ToInt32(dcFields["12"]), Price(dcFields["14"].Split('$')[0]))
                    : database.ExecuteDataSet("stp_OGCancelOrder", Convert.ToInt32(dcFields["25"])));
                if (Convert.ToString(dr["sError"]) != string.Empty)
                {
                    return "64=603|5022=" + dr["sError"];
                }
                lstOrders.Add(Convert.ToString(dr["nOrderNo"]));
            }
            else if (strAction == "1")
            {
                string[] arrTokens = dcFields["7"].Split('$');
                string[] arrSides = dcFields["11"].Split('$');
                string[] arrPrices = arrTokens.Length == 2 && dcFields.ContainsKey("472") && dcFields.ContainsKey("473")
                    ? new[] { dcFields["472"], dcFields["473"] } : dcFields["14"].Split('$');
                for (int i = 0; i < arrTokens.Length; i++)
                {
                    dr = Db(database.ExecuteDataSet("stp_OGPlaceOrder", Convert.ToInt32(dcFields["397"]), Convert.ToInt32(dcFields["1"]), Convert.ToInt32(arrTokens[i]),
                        Convert.ToInt32(arrSides[Math.Min(i, arrSides.Length - 1)]), Convert.ToInt32(dcFields["12"]), Price(arrPrices[Math.Min(i, arrPrices.Length - 1)])));
                    if (Convert.ToString(dr["sError"]) != string.Empty)
                    {
                        // a multi-leg order is placed whole or not at all: the legs already placed are cancelled
                        foreach (string strOrderNo in lstOrders)
                        {
                            database.ExecuteDataSet("stp_OGCancelOrder", Convert.ToInt32(strOrderNo));
                        }
                        return "64=603|5022=" + dr["sError"];
                    }
                    lstOrders.Add(Convert.ToString(dr["nOrderNo"]));
                }
            }
            else
            {
                return "64=603|5022=Unknown action " + strAction;
            }
            return "64=" + Field(dcFields, "64") + "|25=" + string.Join("$", lstOrders) + "|22=" + strAction + "|5022=Order accepted";
        }

        private static DataRow Db(DataSet ds)
        {
            return ds.Tables[0].Rows[0];
        }

        private static int Price(string strPrice)
        {
            return (int)Math.Round(Convert.ToDecimal(strPrice, CultureInfo.InvariantCulture));
        }

        private static string Field(Dictionary<string, string> dcFields, string strTag)
        {
            string strValue;
            return dcFields.TryGetValue(strTag, out strValue) ? strValue : string.Empty;
        }
    }
}
