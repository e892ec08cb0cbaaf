// Stand-in for the maker's FT.TradingBL.MWProcess: market-watch requests turned into the scrip XML
// that the feed's procedures read, and the daily price ranges and lifetime highs and lows of
// tbl_ScripPriceRanges (stp_GetDPRLifeTimeHighLow).
using System.Data;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public static partial class MWProcess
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
    }
}
