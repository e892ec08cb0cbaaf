// Stand-in for the maker's FT.TradingBL.MWProcess: market-watch requests turned into the scrip XML
// that the feed's procedures read, and the daily price ranges and lifetime highs and lows of
// tbl_ScripPriceRanges (stp_GetDPRLifeTimeHighLow), the reference rates of tbl_ReferenceRates, the
// market watch of the feed (tbl_MarketWatch, stp_GetMWData) and the quotes of tbl_MarketQuotes.
using System;
using System.Data;
using System.Linq;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public static class MWProcess
    {
        /// <summary>
        /// The scrips of a request, each a segment (tag 1) followed by its token (tag 7), as
        /// &lt;ScripDetails&gt;&lt;Sequence SegmentId="" Token=""/&gt;...&lt;/ScripDetails&gt;.
        /// </summary>
        public static string ProcessReuqestString(string strRequest)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement nodeScrips = xmlDoc.CreateElement("ScripDetails");
            xmlDoc.AppendChild(nodeScrips);
            string strSegment = null;
            foreach (string strField in strRequest.Split('|'))
            {
                int iEquals = strField.IndexOf('=');
                string strTag = iEquals > 0 ? strField.Substring(0, iEquals) : string.Empty;
                if (strTag == "1")
                {
                    strSegment = strField.Substring(iEquals + 1);
                }
                else if (strTag == "7" && strSegment != null)
                {
                    XmlElement nodeScrip = xmlDoc.CreateElement("Sequence");
                    nodeScrip.SetAttribute("SegmentId", strSegment);
                    nodeScrip.SetAttribute("Token", strField.Substring(iEquals + 1));
                    nodeScrips.AppendChild(nodeScrip);
                }
            }
            return xmlDoc.OuterXml;
        }

        /// <summary>Price band and lifetime high and low of the scrips of the XML.</summary>
        public static DataSet GetDPRLifeTimeHighLow(string strScripXml, string strOFConString)
        {
            return DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetDPRLifeTimeHighLow", strScripXml);
        }

        /// <summary>Tag of the scrip list "segment$token#segment$token" (as in a save-profile request).</summary>
        private const int ScripListTag = 306;

        /// <summary>The scrips of a request, "segment$token" entries joined by '#'.</summary>
        public static string ProcessRequestString(string strRequest)
        {
            return strRequest.Split('|').Where(x => x.StartsWith(ScripListTag + "=")).Select(x => x.Substring(x.IndexOf('=') + 1)).LastOrDefault() ?? string.Empty;
        }

        /// <summary>The reference rate (sSymbol, nReferenceRate) of each scrip of the list.</summary>
        public static DataSet GetReferenceRateDataSet(string strScrips, string strOMConString)
        {
            DataSet ds = new DataSet();
            DataTable dt = null;
            Database database = DatabaseFactory.CreateDatabase(strOMConString, true);
            foreach (string strScrip in strScrips.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] arrScrip = strScrip.Split('$');
                DataTable dtRate = database.ExecuteDataSet("stp_GetReferenceRate", Convert.ToInt32(arrScrip[0]), Convert.ToInt32(arrScrip[1])).Tables[0];
                if (dt == null)
                {
                    dt = dtRate.Clone();
                }
                dt.Merge(dtRate);
            }
            ds.Tables.Add(dt ?? Db.FirstTable(database.ExecuteDataSet("stp_GetReferenceRate", -1, -1)));
            return ds;
        }

        /// <summary>
        /// The market watch of the scrips of the XML (&lt;ScripDetails&gt;&lt;Sequence SegmentId="" Token=""/&gt;...):
        /// nMarketSegmentId, nToken, sSymbol, sSeries, nDecimalLocator, nLastTradedPrice (in 1/decimal locator), ...
        /// </summary>
        public static DataSet GetMWDataSet(string strScripXml, string strOFConString)
        {
            return DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetMWData", strScripXml);
        }

        /// <summary>The quotes of the scrips of the XML (ProcessReuqestString's), columns named by tag (stp_GetMWDataForSL).</summary>
        public static DataSet GetMWDataSetForSL(string strScripXml, string strOFConString)
        {
            return DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetMWDataForSL", strScripXml);
        }
    }
}
