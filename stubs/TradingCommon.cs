// Stand-in for the maker's FT.TradingBL helpers: code-to-text lookups read once from the lookups
// table (stp_GetLookups), price and date formatting, scrips, reports and alert messages.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public static class CommonMethods
    {
        private static Dictionary<string, string> dcLookups;

        /// <summary>Product types by OLD_NAME, NEW_NAME and INSTRUMENT; filled by WEBBL at login.</summary>
        public static DataTable ProductTypeNameMaping { get; set; }

        /// <summary>The text of a code of one kind (SEGMENT, EXCHANGE, ORDERTYPE ...); the code itself when none is stored.</summary>
        private static string Lookup(string strKind, string strCode)
        {
            if (dcLookups == null)
            {
                Dictionary<string, string> dcLoaded = new Dictionary<string, string>();
                foreach (DataRow dr in Db.Admin.ExecuteDataSet("stp_GetLookups").Tables[0].Rows)
                {
                    dcLoaded[dr["sKind"] + "|" + dr["sCode"]] = Convert.ToString(dr["sText"]);
                }
                dcLookups = dcLoaded;
            }
            string strText;
            return dcLookups.TryGetValue(strKind + "|" + strCode, out strText) ? strText : strCode;
        }

        public static int ConvertFromMappedSegmentIdToNormal(int iMappedSegmentId)
        {
            return Convert.ToInt32(Lookup("SEGMENT", iMappedSegmentId.ToString()));
        }

        public static int GetMappedMarketSegmentId(int iSegmentId)
        {
            return Convert.ToInt32(Lookup("MAPPEDSEGMENT", iSegmentId.ToString()));
        }

        public static string GetExchangeName(int iSegmentId)
        {
            return Lookup("EXCHANGE", iSegmentId.ToString());
        }

        public static string GetOrderType(string strOrderType, int iSegmentId)
        {
            return Lookup("ORDERTYPE", strOrderType);
        }

        public static string GetOrderStatus(string strStatus)
        {
            return Lookup("ORDERSTATUS", strStatus);
        }

        public static string GetProductType(string strProductType, int iSegmentId, string strManagerVersion)
        {
            return Lookup("PRODUCTTYPE", strProductType);
        }

        public static string GetValdDesc(int iSegmentId, int iValidity)
        {
            return Lookup("VALIDITY", iValidity.ToString());
        }

        public static string GetAlertParamString(int iParam)
        {
            return Lookup("ALERTPARAM", iParam.ToString());
        }

        public static string GetOperatorString(int iOperator)
        {
            return Lookup("OPERATOR", iOperator.ToString());
        }

        /// <summary>Each character's code as two hex digits, the form passwords are stored in.</summary>
        public static string ConvertToHexStr(string strValue)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(strValue ?? string.Empty))
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public static string GetUserPasswordFromDb(string strUserCode, string strOCConnString)
        {
            return Convert.ToString(DatabaseFactory.CreateDatabase(strOCConnString, true).ExecuteScalar("stp_GetUserPassword", strUserCode));
        }

        public static XmlAttribute CreateXmlAttribute(XmlDocument xmlDoc, string strName, string strValue)
        {
            XmlAttribute attribute = xmlDoc.CreateAttribute(strName);
            attribute.Value = strValue;
            return attribute;
        }

        /// <summary>Exchange times are seconds since 1 January 1980.</summary>
        public static string FormatDate(double dblSeconds, string strFormat)
        {
            return new DateTime(1980, 1, 1).AddSeconds(dblSeconds).ToString(strFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>Prices travel as whole numbers of the decimal locator (100 when none is given).</summary>
        public static string GetFormattedPrice(string strPrice, int iSegmentId, string strDecimalLocator, string strReserved)
        {
            double dblLocator = string.IsNullOrEmpty(strDecimalLocator) || strDecimalLocator == "0" ? 100 : Convert.ToDouble(strDecimalLocator);
            return (Convert.ToDouble(strPrice) / dblLocator).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Currency segments (13, 38) show four decimals, the others two.</summary>
        public static string GetPriceFormatter(string strDecimalLocator, int iSegmentId)
        {
            return iSegmentId == 13 || iSegmentId == 38 ? "0.0000" : "0.00";
        }

        public static string FormatScripDesc(Scrip objScrip)
        {
            StringBuilder sb = new StringBuilder(objScrip.Symbol.Trim());
            foreach (string strPart in new[] { objScrip.Series, objScrip.InstrumentName, objScrip.ExpiryDate, objScrip.StrikePrice, objScrip.OptionType })
            {
                if (!string.IsNullOrEmpty(strPart) && strPart.Trim() != "0" && strPart.Trim() != "-1")
                {
                    sb.Append(' ').Append(strPart.Trim());
                }
            }
            return sb.ToString();
        }

        /// <summary>The OC server's clock as "yyyy|MM|dd|HH|mm|ss" in the first cell.</summary>
        public static DataSet GetOCDateTime(string strOCProfileDBConString, string strUserCode)
        {
            return DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetOCDateTime", strUserCode);
        }

        /// <summary>Seconds between the manager's and the OC server's clocks, in column sClo2.</summary>
        public static DataSet GetMangerOCDiff(string strOCProfileDBConString, string strUserCode)
        {
            return DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetOCManagerDiff", strUserCode);
        }

        public static DataTable GetNetNetColumns()
        {
            return Db.Admin.ExecuteDataSet("stp_GetNetNetColumns").Tables[0];
        }

        /// <summary>A password the client sent: base64 RSA ciphertext under the public half of RSA_PRIVATE_KEY.</summary>
        public static string Decryption(string strEncrypted, int iKeySize)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(iKeySize))
            {
                rsa.FromXmlString(ConfigManager.RSA_PRIVATE_KEY);
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(strEncrypted), false));
            }
        }

        /// <summary>Text the client encrypted with the client protocol's key: base64(IV + AES-CBC ciphertext) under AES_KEY.</summary>
        public static string Decrypting(string strEncrypted)
        {
            byte[] arrData = Convert.FromBase64String(strEncrypted);
            using (Aes aes = ClientAes())
            {
                byte[] arrIV = new byte[aes.BlockSize / 8];
                Array.Copy(arrData, arrIV, arrIV.Length);
                aes.IV = arrIV;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(arrData, arrIV.Length, arrData.Length - arrIV.Length));
            }
        }

        /// <summary>A second-level-authentication answer for the client, in the scheme Decrypting reads.</summary>
        public static string Encryption2FA(string strPlain, int iKeySize)
        {
            using (Aes aes = ClientAes())
            {
                byte[] arrPlain = Encoding.UTF8.GetBytes(strPlain);
                byte[] arrCipher = aes.CreateEncryptor().TransformFinalBlock(arrPlain, 0, arrPlain.Length);
                byte[] arrData = new byte[aes.IV.Length + arrCipher.Length];
                aes.IV.CopyTo(arrData, 0);
                arrCipher.CopyTo(arrData, aes.IV.Length);
                return Convert.ToBase64String(arrData);
            }
        }

        private static Aes ClientAes()
        {
            Aes aes = Aes.Create();
            aes.Key = Convert.FromBase64String(System.Configuration.ConfigurationManager.AppSettings["AES_KEY"]);
            return aes;
        }

        /// <summary>The auction status of each segment (stp_GetAllAuctionStatus).</summary>
        public static DataTable GetAllAuctionStatusForHTML(string strOFConString, string strRequestorIP)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetAllAuctionStatus"));
        }

        /// <summary>The broker's membership on each segment: "segment|exchange|member code|member type", joined by '$'.</summary>
        public static string GetMemberDetailsForSL()
        {
            return Db.JoinRows(Db.Admin.ExecuteDataSet("stp_GetMemberDetails").Tables[0]);
        }

        /// <summary>Each segment's market hours: "segment|exchange|open|close", joined by '$'.</summary>
        public static string GetMktTimingsForSL()
        {
            return Db.JoinRows(Db.Admin.ExecuteDataSet("stp_GetMarketTimings").Tables[0]);
        }


        /// <summary>The cash segment whose scrips underlie a derivative segment (lookups of kind UNDERLYINGSEGMENT); a segment without one is its own.</summary>
        public static int FindUnderlyingSegmentID(int iSegmentId)
        {
            return Convert.ToInt32(Lookup("UNDERLYINGSEGMENT", iSegmentId.ToString()));
        }

        /// <summary>The index master as "id|name|type|segment|token" per index, joined by '$' (stp_GetIndexInfoMaster).</summary>
        public static string GetIndexInfoMaster(string strOCProfileDBConString)
        {
            List<string> lstIndices = new List<string>();
            foreach (DataRow dr in DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetIndexInfoMaster").Tables[0].Rows)
            {
                lstIndices.Add(string.Join("|", dr.ItemArray));
            }
            return string.Join("$", lstIndices);
        }

        /// <summary>A session token the client sent encrypted, in the scheme of Decryption.</summary>
        public static string DecryptionOCToken(string strEncrypted, int iKeySize)
        {
            return Decryption(strEncrypted, iKeySize);
        }

        /// <summary>The manager's (mapped) id of a segment, as text.</summary>
        public static string ConvertToMappedSegmentId(string strSegmentId)
        {
            return GetMappedMarketSegmentId(Convert.ToInt32(strSegmentId)).ToString();
        }

        /// <summary>A price as the feed keeps it (in units of 1/decimal locator) in rupees, with as many decimals as the locator has zeros.</summary>
        public static string ConvertToRe(string strPrice, int iSegmentId, string strDecimalLocator)
        {
            double dblLocator = Convert.ToDouble(strDecimalLocator);
            return (Convert.ToDouble(strPrice) / dblLocator).ToString("F" + Math.Max(0, strDecimalLocator.Trim().Length - 1), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Text stored encrypted (a secret answer), in the scheme Decrypting reads.</summary>
        public static string Encrypting(string strPlain)
        {
            return Encryption2FA(strPlain, 0);
        }

        /// <summary>The group of a user id (stp_GetGroupId); empty when there is no such user.</summary>
        public static string GetGroupId(string strUserId, string strWAConString)
        {
            return User.GetGroupId(strUserId, strWAConString);
        }

        /// <summary>The five best bids and offers of a scrip, one row a level (stp_GetBestFive).</summary>
        public static DataSet GetBestFiveData(string strExchangeId, string strScripCode, string strOFConString)
        {
            return DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetBestFive", Convert.ToInt32(strExchangeId), Convert.ToInt32(strScripCode));
        }

        /// <summary>Each segment's market status: "segment|market type|status", joined by '$' (stp_GetMarketStatus).</summary>
        public static string GetMarketStatusResponse(string strOFConString)
        {
            return Db.JoinRows(DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetMarketStatus").Tables[0]);
        }

        /// <summary>Each segment's auctions: "segment|auction number|status", joined by '$' (stp_GetAllAuctionStatus).</summary>
        public static string GetAllAuctionStatus(string strOFConString)
        {
            return Db.JoinRows(DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetAllAuctionStatus").Tables[0]);
        }

        /// <summary>The product of a front-end product code: the RequestProduct of that name (NET when none matches).</summary>
        public static FT.Constant.Constants.RequestProduct GetRequestProduct(string strFEProductCode)
        {
            FT.Constant.Constants.RequestProduct product;
            return Enum.TryParse(strFEProductCode, true, out product) ? product : FT.Constant.Constants.RequestProduct.NET;
        }

        /// <summary>The trading manager's clock for a client (stp_GetOCDateTime), its first cell "yyyy|MM|dd|HH|mm|ss".</summary>
        public static DataSet GetCurrentOCDateTime(string strOCProfileDBConString, string strClientCode)
        {
            return GetOCDateTime(strOCProfileDBConString, strClientCode);
        }

        /// <summary>The exchange of a mapped market segment, as the lookups table names it.</summary>
        public static string GetExchangeNameFromMappedSegmentId(int iMappedSegmentId)
        {
            return GetExchangeName(ConvertFromMappedSegmentIdToNormal(iMappedSegmentId));
        }

        /// <summary>The client's periodicity that combines all exchanges (0 when there is none), from the risk server's periodicities.</summary>
        public static long GetAllExchangeCombinedPeriodicity(string strPGConString, string strUserId, string strReserved)
        {
            return Convert.ToInt64(DatabaseFactory.CreateDatabase(strPGConString, true).ExecuteScalar("stp_GetAllExchangeCombinedPeriodicity", strUserId));
        }
    }

    public class Scrip
    {
        public int MarketSegmentId { get; set; }
        public int TokenNo { get; set; }
        public string InstrumentName { get; set; }
        public string Symbol { get; set; }
        public string Series { get; set; }
        public string ExpiryDate { get; set; }
        public string StrikePrice { get; set; }
        public string OptionType { get; set; }
        public string DecimalLocator { get; set; }

        public static int GetBannedScripStatus(string strOMConString, int iSegmentId, int iToken)
        {
            return Convert.ToInt32(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_GetBannedScripStatus", iSegmentId, iToken));
        }

        /// <summary>"segment|token|symbol|series|instrument" of each scrip with the ISIN (and for-one code, unless empty), joined by '$'.</summary>
        public static string GetScripDetailsForPMS(string strTemplateId, string strISIN, string strForOneCode)
        {
            List<string> lstScrips = new List<string>();
            foreach (DataRow dr in Db.Admin.ExecuteDataSet("stp_GetScripDetailsForPMS", strISIN, strForOneCode).Tables[0].Rows)
            {
                lstScrips.Add(string.Join("|", dr.ItemArray));
            }
            return string.Join("$", lstScrips);
        }

        /// <summary>The GSM row of a scrip as column name to value, with sData "1" when there is one.</summary>
        public static Dictionary<string, string> GetGSMInfo(string strTemplateId, int iSegmentId, int iToken)
        {
            Dictionary<string, string> dcInfo = new Dictionary<string, string> { { "sData", "0" } };
            DataRow dr = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetGSMInfo", iSegmentId, iToken));
            if (dr != null)
            {
                dcInfo["sData"] = "1";
                foreach (DataColumn dc in dr.Table.Columns)
                {
                    dcInfo[dc.ColumnName] = Convert.ToString(dr[dc]);
                }
            }
            return dcInfo;
        }

        /// <summary>The scrips of a segment whose symbol starts with strSymbol.</summary>
        public static string GetScripMasterString(string strTemplateId, string strSegmentId, string strSymbol)
        {
            return GetScripMasterString(strTemplateId, strSegmentId, strSymbol, string.Empty, string.Empty);
        }

        /// <summary>
        /// The scrips of a segment whose symbol starts with strSymbol, of the instrument and series
        /// unless empty, as &lt;Scrips&gt;&lt;Scrip MSID="" TN="" SYM="" SER="" INST="" ISIN=""/&gt;...&lt;/Scrips&gt;.
        /// </summary>
        public static string GetScripMasterString(string strTemplateId, string strSegmentId, string strSymbol, string strInstrumentName, string strSeries)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement scrips = doc.CreateElement("Scrips");
            doc.AppendChild(scrips);
            foreach (DataRow dr in Db.Admin.ExecuteDataSet("stp_GetScripMaster", Convert.ToInt32(strSegmentId), strSymbol, strInstrumentName, strSeries).Tables[0].Rows)
            {
                XmlElement scrip = doc.CreateElement("Scrip");
                scrip.SetAttribute("MSID", Convert.ToString(dr["nMarketSegmentId"]));
                scrip.SetAttribute("TN", Convert.ToString(dr["nToken"]));
                scrip.SetAttribute("SYM", Convert.ToString(dr["sSymbol"]));
                scrip.SetAttribute("SER", Convert.ToString(dr["sSeries"]));
                scrip.SetAttribute("INST", Convert.ToString(dr["sInstrumentName"]));
                scrip.SetAttribute("ISIN", Convert.ToString(dr["sISIN"]));
                scrips.AppendChild(scrip);
            }
            return doc.OuterXml;
        }

        /// <summary>Every index: "exchange|segment|token|symbol".</summary>
        public static List<string> GetIndexScripMaster(string strTemplateId)
        {
            List<string> lstIndices = new List<string>();
            foreach (DataRow dr in Db.Admin.ExecuteDataSet("stp_GetIndexScrips", string.Empty, string.Empty, string.Empty).Tables[0].Rows)
            {
                lstIndices.Add(string.Join("|", dr.ItemArray));
            }
            return lstIndices;
        }

        /// <summary>The indices of an exchange, segment and symbol (an empty one matches all), joined by '$'.</summary>
        public static string GetIndexScripMaster(string strTemplateId, string strExchange, string strSegmentId, string strSymbol)
        {
            List<string> lstIndices = new List<string>();
            foreach (DataRow dr in Db.Admin.ExecuteDataSet("stp_GetIndexScrips", strExchange, strSegmentId, strSymbol).Tables[0].Rows)
            {
                lstIndices.Add(string.Join("|", dr.ItemArray));
            }
            return string.Join("$", lstIndices);
        }

        public string ExchangeName { get; set; }
        public int MapMarketSegmentId { get; set; }
        public int MarketLot { get; set; }
        public int PriceTick { get; set; }

        /// <summary>
        /// The scrips of the scrip master that match the segment, symbol and, where given, instrument,
        /// series, expiry and option type of the scrip; each with its token, market lot and price tick.
        /// </summary>
        public static System.Collections.ObjectModel.Collection<Scrip> GetLookupFromDbForBulkOrder(string strOMConString, Scrip objScrip)
        {
            System.Collections.ObjectModel.Collection<Scrip> scrips = new System.Collections.ObjectModel.Collection<Scrip>();
            DataSet ds = DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetLookupFromDbForBulkOrder", objScrip.MarketSegmentId,
                objScrip.InstrumentName, objScrip.Symbol, objScrip.Series, objScrip.ExpiryDate, objScrip.OptionType);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                scrips.Add(new Scrip
                {
                    MarketSegmentId = Convert.ToInt32(dr["nMarketSegmentId"]),
                    TokenNo = Convert.ToInt32(dr["nToken"]),
                    Symbol = Convert.ToString(dr["sSymbol"]),
                    MarketLot = Convert.ToInt32(dr["nRegularLot"]),
                    PriceTick = Convert.ToInt32(dr["nPriceTick"])
                });
            }
            return scrips;
        }

        /// <summary>A holding's scrip as a market-watch profile field "|segment$token"; empty when the scrip master lacks it.</summary>
        public static string GetMWScripDetailsForStock(string strTemplateId, string strSegmentId, string strReserved, string strScripView, string strSymbol, string strSeries)
        {
            DataRow dr = Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetScripForStock", strSegmentId, strSymbol, strSeries));
            return dr == null ? string.Empty : "|" + dr["nMarketSegmentId"] + "$" + dr["nToken"];
        }

        /// <summary>The scrip master row of a scrip as column name to value; empty when there is none.</summary>
        public static Dictionary<string, string> GetSecurityInfo(string strTemplateId, int iSegmentId, int iToken)
        {
            return RowToDictionary(Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetSecurityInfo", iSegmentId, iToken)));
        }

        /// <summary>The contract of the scrip (segment, token and symbol) as column name to value; empty when there is none.</summary>
        public static Dictionary<string, string> GetContractInfo(string strTemplateId, Scrip objScrip)
        {
            return RowToDictionary(Db.FirstRow(Db.Admin.ExecuteDataSet("stp_GetContractInfo", objScrip.MarketSegmentId, objScrip.TokenNo, objScrip.Symbol)));
        }

        private static Dictionary<string, string> RowToDictionary(DataRow dr)
        {
            Dictionary<string, string> dcInfo = new Dictionary<string, string>();
            if (dr != null)
            {
                foreach (DataColumn dc in dr.Table.Columns)
                {
                    dcInfo[dc.ColumnName] = Convert.ToString(dr[dc]);
                }
            }
            return dcInfo;
        }

        /// <summary>Fields of a scrip look-up request: the symbol, its exchange and instrument, the expiry ("eToken", as the
        /// contract list names it; an option is pinned by expiry, call/put and strike), call/put and strike. Numbers as src
        /// writes them in ValidateOrderScript (1 exchange, 29 scrip, 32 instrument, 33 expiry, 34 strike, 35 option type).</summary>
        public enum ScripParams
        {
            Exchange = 1,
            sScripCode = 29,
            Instrument = 32,
            eToken = 33,
            StrikePrice = 34,
            CallOption = 35
        }

        /// <summary>The expiries of a symbol's contracts, then their option types: "expiry$expiry|CE$PE".</summary>
        public static string GetScripExpDateAndOptionType(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange)
        {
            DataSet ds = Db.Admin.ExecuteDataSet("stp_GetScripExpDateAndOptionType", strSymbol, strInstrument, strExchange);
            return JoinColumn(ds.Tables[0]) + "|" + JoinColumn(ds.Tables[1]);
        }

        /// <summary>The strike prices of a symbol's contracts of one expiry, joined by '$'.</summary>
        public static string GetScripStrikePrice(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange, string strExpiry)
        {
            return JoinColumn(Db.Admin.ExecuteDataSet("stp_GetScripStrikePrice", strSymbol, strInstrument, strExchange, strExpiry).Tables[0]);
        }

        public static string GetScripDetailsforFutures(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange, string strExpiry)
        {
            return ContractDetails(strSymbol, strInstrument, strExchange, strExpiry, string.Empty, string.Empty);
        }

        public static string GetScripDetailsforOptions(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange, string strExpiry,
            string strOptionType, string strStrikePrice)
        {
            return ContractDetails(strSymbol, strInstrument, strExchange, strExpiry, strOptionType, strStrikePrice);
        }

        public static string GetScripDetailsforSPOT(string strTemplateId, string strSymbol, string strReserved, string strInstrument, string strExchange)
        {
            return ContractDetails(strSymbol, strInstrument, strExchange, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>The exchange's contract code of a symbol's contract of one expiry; empty when there is none.</summary>
        public static string GetScripContractCode(string strTemplateId, string strSymbol, string strExchange, string strInstrument, string strExpiry)
        {
            return Convert.ToString(Db.Admin.ExecuteScalar("stp_GetScripContractCode", strSymbol, strExchange, strInstrument, strExpiry));
        }

        /// <summary>The spread symbols of an instrument, joined by '$'.</summary>
        public static string GetSpreadSymbols(string strTemplateId, string strInstrument)
        {
            return JoinColumn(Db.Admin.ExecuteDataSet("stp_GetSpreadSymbols", strInstrument).Tables[0]);
        }

        /// <summary>The contract a spread symbol trades, in the form of ContractDetails.</summary>
        public static string GetScripFromSpreadSymbol(string strTemplateId, string strSpreadSymbol, string strExchange, string strInstrument)
        {
            return Db.JoinRows(Db.Admin.ExecuteDataSet("stp_GetScripFromSpreadSymbol", strSpreadSymbol, strExchange, strInstrument).Tables[0]);
        }

        /// <summary>The decimal locator of the scrip of a request (tag 1 market segment, tag 7 token, as GetIndexTickInforForSL reads 7).</summary>
        public static string GetScripDecimalLocator(string strOMConString, string strRequest)
        {
            string strSegment = string.Empty;
            string strToken = string.Empty;
            foreach (string strField in strRequest.Split('|'))
            {
                if (strField.StartsWith("1="))
                {
                    strSegment = strField.Substring(2);
                }
                else if (strField.StartsWith("7="))
                {
                    strToken = strField.Substring(2);
                }
            }
            return Convert.ToString(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_GetScripDecimalLocator", strSegment, strToken));
        }

        /// <summary>The cut-off parameters (CapPrice, FloorPrice, SetPrice, IsLastClosingPrice, IsCutOffAllowed, IsSetPrice) of a symbol.</summary>
        public static DataTable GetOTSCutOffParams(string strTemplateId, string strExchange, string strSymbol)
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetOTSCutOffParams", strExchange, strSymbol));
        }

        /// <summary>"segment|token|symbol|series|instrument|expiry|strike|option type|decimal locator" of each matching contract, joined by '$'; an empty filter matches all.</summary>
        private static string ContractDetails(string strSymbol, string strInstrument, string strExchange, string strExpiry, string strOptionType, string strStrikePrice)
        {
            return Db.JoinRows(Db.Admin.ExecuteDataSet("stp_GetScripContractDetails", strSymbol, strInstrument, strExchange, strExpiry, strOptionType, strStrikePrice).Tables[0]);
        }

        private static string JoinColumn(DataTable dt)
        {
            List<string> lstValues = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                lstValues.Add(Convert.ToString(dr[0]));
            }
            return string.Join("$", lstValues);
        }

        /// <summary>"token|symbol|option type|strike|expiry|series|instrument|decimal locator|lot|tick" of a scrip; empty when there is none.</summary>
        public static string GetScripDetailsForBasket(string strTemplateId, string strSegmentId, string strToken)
        {
            return Db.JoinRows(Db.Admin.ExecuteDataSet("stp_GetScripDetailsForBasket", Convert.ToInt32(strSegmentId), Convert.ToInt32(strToken)).Tables[0]);
        }

        /// <summary>
        /// The scrips a SIP may be placed in: "segment|token|symbol|series|instrument" of each scrip of the
        /// exchange segment (NSEEQ, BSEEQ, MSEEQ) whose symbol starts with strSymbol, of the scrip type
        /// (instrument) and series unless empty, joined by '$' (stp_GetScripSymbolsForEQSIP).
        /// </summary>
        public static string GetScripSymbolsForEQSIP(string strTemplateId, string strReserved, string strScripType, string strSymbol, string strMktSegId, string strSeries)
        {
            return Db.JoinRows(Db.Admin.ExecuteDataSet("stp_GetScripSymbolsForEQSIP", strMktSegId, strScripType, strSymbol, strSeries).Tables[0]);
        }

        /// <summary>The symbols of a segment that start with the prefix (of the series unless empty), joined by '$'.</summary>
        public static string GetScripSymbols(string strTemplateId, string strSegmentId, string strReserved, string strClientCode, string strPrefix, string strSeries)
        {
            return JoinColumn(Db.Admin.ExecuteDataSet("stp_GetScripSymbols", strSegmentId, strPrefix, strSeries).Tables[0]);
        }

        /// <summary>The series of a segment's symbols that start with the prefix, joined by '$'.</summary>
        public static string GetScripSeries(string strTemplateId, string strSegmentId, string strReserved, string strClientCode, string strPrefix)
        {
            return JoinColumn(Db.Admin.ExecuteDataSet("stp_GetScripSeries", strSegmentId, strPrefix).Tables[0]);
        }

        /// <summary>"segment|token|symbol|series|instrument|ISIN" of the contracts of a segment whose symbol starts with the prefix, of the expiry unless empty, joined by '$'.</summary>
        public static string GetScripDetailsForEquities(string strTemplateId, string strSegmentId, string strReserved, string strClientCode, string strPrefix, string strExpiry)
        {
            return Db.JoinRows(Db.Admin.ExecuteDataSet("stp_GetScripDetailsForEquities", strSegmentId, strPrefix, strExpiry).Tables[0]);
        }
    }

    public static class Reports
    {
        /// <summary>Asks the risk server to refresh an account's figures: the request goes to its queue; "Y" once written.</summary>
        public static string GenerateRMSQSRequest(string strOMConString, string strAccount, string strAccountNumber, string strUserId,
            string strOCSession, int iRequestType, string strRMSMsmqPath, string strTemplateId, string strReserved)
        {
            string strRequest = "64=" + iRequestType + "|67=" + strAccount + "|396=" + strAccountNumber + "|397=" + strUserId + "|4=" + strOCSession + "|5015=" + strTemplateId;
            new MSMQHandler.OrdrEQueuewriter(strRMSMsmqPath, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.ASCII.GetBytes(strRequest));
            return "Y";
        }

        /// <summary>The account's holdings as the risk server values them.</summary>
        public static DataTable GetStockView(string strOMConString, string strAccount, string strAccountNumber, int iOrderNo,
            string strISIN, string strReserved, string strTemplateId, string strOFConString, int iView)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetStockView", strAccount, strAccountNumber));
        }

        /// <summary>The account's open positions of the day.</summary>
        public static DataTable GetNetPosition(string strOMConString, string strSegment, string strToken, string strAccount, string strAccountNumber,
            bool blIsMap, string strReserved1, string strReserved2, string strOFConString, string strTemplateName)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetNetPosition", strAccount, strAccountNumber));
        }

        /// <summary>Holdings and the day's positions of the user's account, one row a scrip.</summary>
        public static DataTable GetCombinedPortfolio(User objUser, object objReserved)
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetCombinedPortfolio", objUser.UserId, objUser.GroupId));
        }

        /// <summary>The product types a scrip may be traded under; -1 or empty filters match all.</summary>
        public static DataTable GetScripProductTypeMaster(string strOMConString, int iScripCode, string strSector, string strAssetClass)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetScripProductTypeMaster", iScripCode, strSector, strAssetClass));
        }

        public static DataSet GetGTDOrderDetailBook(string strOMConString, string strDealerCode, string strDate, int iPageNo, int iPageSize)
        {
            return DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetGTDOrderDetailBook", strDealerCode, strDate, iPageNo, iPageSize);
        }

        public static DataSet GetTradeBook(string strProfileConString, string strTransactionConString, string strClientCode, int iSegmentId,
            int iDataGroup, string strScripName, string strDealerCode, bool blIsMap, string strInstrumentType, string strBranch,
            string strChartStatus, int iBackOffice, string strGroup, bool blIsWeb, bool blTradesOnly, bool blExecutedOnly)
        {
            return DatabaseFactory.CreateDatabase(strTransactionConString, true).ExecuteDataSet("stp_GetTradeBook", strClientCode, iSegmentId,
                iDataGroup, strScripName, strDealerCode, strInstrumentType, iBackOffice, blTradesOnly, blExecutedOnly);
        }

        /// <summary>The number the old alert engine gives the next alert.</summary>
        public static long GetMaxAlertNo(string strUserCode, string strOMConString)
        {
            return Convert.ToInt64(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteScalar("stp_GetMaxAlertNo"));
        }

        /// <summary>The new alert engine's log of the user's alerts (scrip, condition, set and triggered time, remarks).</summary>
        public static DataTable GetNesperAlertsLog(string strOMConString, string strUserId, string strGroupId, string strUserCode)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetNesperAlertsLog", strUserCode));
        }

        /// <summary>The log, on the scrips of the XML (&lt;SDS&gt;&lt;SD MSID="segment" TN="token"/&gt;...&lt;/SDS&gt;) only.</summary>
        public static DataTable GetNesperAlertsLogSS(string strOMConString, string strUserId, string strGroupId, string strUserCode, string strScripsXml)
        {
            return SetAlerts.OnScrips(GetNesperAlertsLog(strOMConString, strUserId, strGroupId, strUserCode), strScripsXml, "MarketSegmentID", "Token");
        }

        /// <summary>The market segment the risk server reports each periodicity of the account under (nPeriodicity, nMarketSegmentId).</summary>
        public static DataTable GetSegmentForMarginReport(string strOMConString, string strAccount, string strAccountNumber)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetSegmentForMarginReport", strAccount, strAccountNumber));
        }

        /// <summary>The account's margin report of a batch (32767 the whole day, else a periodicity).</summary>
        public static DataTable GetMarginReport(string strOMConString, string strAccount, string strAccountNumber, long lBatchNo, int iFlag)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetMarginReport", strAccount, strAccountNumber, lBatchNo, iFlag));
        }

        /// <summary>The benefit the account's pledged securities give as collateral, for a periodicity.</summary>
        public static DataTable GetCollateralBenefitReport(string strOMConString, string strDealerId, string strGroupId, long lPeriodicity)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetCollateralBenefitReport", strDealerId, strGroupId, lPeriodicity));
        }

        /// <summary>The credit the account gets for the day's sales of its holdings, for a periodicity.</summary>
        public static DataTable GetCreditForSaleBenefitReport(string strOMConString, string strDealerId, string strGroupId, long lPeriodicity)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetCreditForSaleBenefitReport", strDealerId, strGroupId, lPeriodicity));
        }

        /// <summary>The account's positions of the day summed over the segments a symbol trades in.</summary>
        public static DataTable GetConslidatedNetPos(string strOMConString, string strOFConString, string strAccount, string strAccountNumber)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetConslidatedNetPos", strAccount, strAccountNumber));
        }

        /// <summary>
        /// Asks the risk server for a margin report: the request (message code, user, category or group,
        /// account, broker, manager version, service, segment) goes to its queue; "Y" once written.
        /// </summary>
        public static string GenerateRMSQSReqForMarginReport(string strOMConString, string strUserId, string strGroupOrCategory, string strAccount,
            string strBrokerCode, string strRMSMsmqPath, string strManagerVersion, int iService, int iMessageCode, long lngSegment, int iOCType)
        {
            string strRequest = "64=" + iMessageCode + "|397=" + strUserId + "|396=" + strGroupOrCategory + "|67=" + strAccount + "|BrokerCode=" + strBrokerCode
                + "|5016=" + strManagerVersion + "|Service=" + iService + "|1=" + lngSegment + "|OCType=" + iOCType;
            new MSMQHandler.OrdrEQueuewriter(strRMSMsmqPath, MSMQHandler.MessageFormat.Byte, 0).WriteMessage(Encoding.ASCII.GetBytes(strRequest));
            return "Y";
        }

        /// <summary>The indices with their values (stp_GetIndexDetails).</summary>
        public static DataTable GetIndexDetails()
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetIndexDetails"));
        }

        /// <summary>
        /// The user's orders (all users' when blAllClient): the orders, their count and the assigned
        /// columns of the user's order-book template (stp_GetOrderBook).
        /// </summary>
        public static DataSet GetOrderBook(string strProfileConString, string strTransactionConString, string strUserType, int iUserId, int iAdvisorId,
            string strDealerId, string strParticipantCode, string strClientId, bool blIsProSetup, string strManagerVersion, string strFilterCode,
            string strManagerType, int iBracketCode, string strAssetClass, bool blIsWeb, bool blAllClient, bool blIsFrm, FT.Constant.Constants.RequestProduct ReqProduct)
        {
            return DatabaseFactory.CreateDatabase(strTransactionConString, true).ExecuteDataSet("stp_GetOrderBook", iUserId, blAllClient);
        }

        /// <summary>The same order book, for the newer clients.</summary>
        public static DataSet GetOrderBookNew(string strProfileConString, string strTransactionConString, string strUserType, int iUserId, int iAdvisorId,
            string strDealerId, string strParticipantCode, string strClientId, bool blIsProSetup, string strManagerVersion, string strFilterCode,
            string strManagerType, int iBracketCode, string strAssetClass, bool blIsWeb, bool blAllClient, bool blIsFrm, FT.Constant.Constants.RequestProduct ReqProduct)
        {
            return GetOrderBook(strProfileConString, strTransactionConString, strUserType, iUserId, iAdvisorId, strDealerId, strParticipantCode, strClientId,
                blIsProSetup, strManagerVersion, strFilterCode, strManagerType, iBracketCode, strAssetClass, blIsWeb, blAllClient, blIsFrm, ReqProduct);
        }

        /// <summary>
        /// The account's positions of a type (0 all), of one segment and token when given, in the
        /// columns of the template (stp_GetNetPositionDetails).
        /// </summary>
        public static DataTable GetNetPosition(string strOMConString, string strOrderBy, string strOrderWay, string strAccount, string strAccountNumber,
            bool blIsMWTransaction, string strSegment, string strToken, DataTable dtTemplate, bool blLoadMWTrades, bool blLoadMyTrades,
            FT.Constant.Constants.RequestProduct ReqProduct, int iPositionType, string strReserved1, string strReserved2, string strReserved3)
        {
            return FillTemplate(dtTemplate, Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetNetPositionDetails",
                strAccount, strAccountNumber, strSegment, strToken, iPositionType)));
        }

        /// <summary>
        /// The account's holdings (of a symbol and ISIN when given, on the allowed exchanges when
        /// given) in the columns of the template, numbered by ScripOrderNo, all as text like the
        /// manager's (stp_GetStockViewDetails); the exchange (1) and ISIN (5002) columns always, as the
        /// one-ISIN view filters on them.
        /// </summary>
        public static DataTable GetStockView(string strOMConString, string strAccount, string strAccountNumber, int iScripOrderNo, string strSymbol,
            string strISIN, DataTable dtTemplate, string strCompanyUserNo, string strExchangeAllowed, string strOFConString, int iView,
            bool blCheckSuspProactive, bool blCheckSuspAutoproactive)
        {
            DataTable dtRows = Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetStockViewDetails",
                strAccount, strAccountNumber, strSymbol, strISIN, strExchangeAllowed));
            DataTable dtColumns = dtTemplate.Clone();
            foreach (string strColumn in new[] { "1", "5002" })
            {
                if (!dtColumns.Columns.Contains(strColumn))
                {
                    dtColumns.Columns.Add(strColumn);
                }
            }
            DataTable dtStocks = FillTemplate(dtColumns, dtRows);
            dtStocks.Columns.Add("ScripOrderNo");
            for (int i = 0; i < dtStocks.Rows.Count; i++)
            {
                dtStocks.Rows[i]["ScripOrderNo"] = i + 1;
            }
            return dtStocks;
        }

        /// <summary>The stocks the broker sells off for a company user number (stp_GetSellOffStock).</summary>
        public static DataTable GetSellOffStock(string strOMConString, string strCompanyUserNo)
        {
            DataTable dt = Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetSellOffStock", strCompanyUserNo));
            dt.TableName = "dtSellOff";
            return dt;
        }

        /// <summary>The catalogue rows of the sell-off list's columns (stp_GetStockListColumns).</summary>
        public static DataTable GetStockListColumns()
        {
            DataTable dt = Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetStockListColumns"));
            dt.TableName = "dtStockListColumns";
            return dt;
        }

        /// <summary>The account's holdings with their depository, receivable and pool quantities (stp_GetMyHolding).</summary>
        public static DataTable GetMyHolding(int iMode, string strOMConString, string strAccount, string strAccountNumber, int iSourceOfRequest,
            string strSymbol, string strISIN, DataTable dtTemplate, string strCompanyUserNo, string strExchangeAllowed, string strOFConString, int iView,
            bool blAddFNOView, bool blHideHoldingRemark, string strProduct, string strReserved1, string strReserved2)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetMyHolding", strAccount, strAccountNumber, strSymbol, strISIN));
        }

        /// <summary>The broker's messages to the account and to everyone (stp_GetBrokerMessages).</summary>
        public static DataTable GetBrokerMessages(string strOMConString, string strAccount, string strAccountNumber)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetBrokerMessages", strAccount, strAccountNumber));
        }

        /// <summary>The exchange's messages of a segment after message iFromId (stp_GetExchangeMessages).</summary>
        public static DataTable GetExchangeMessages(string strOCProfileDBConString, int iSegmentId, int iLoginUserSegExch, int iFromId)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOCProfileDBConString, true).ExecuteDataSet("stp_GetExchangeMessages", iSegmentId, iFromId));
        }

        /// <summary>The template's columns filled from the rows' columns of the same names; the others stay empty.</summary>
        private static DataTable FillTemplate(DataTable dtTemplate, DataTable dtRows)
        {
            DataTable dtFilled = dtTemplate.Clone();
            foreach (DataRow drRow in dtRows.Rows)
            {
                DataRow dr = dtFilled.NewRow();
                foreach (DataColumn dc in dtFilled.Columns)
                {
                    if (dtRows.Columns.Contains(dc.ColumnName))
                    {
                        dr[dc] = Convert.ToString(drRow[dc.ColumnName]);
                    }
                }
                dtFilled.Rows.Add(dr);
            }
            return dtFilled;
        }

        /// <summary>
        /// The GTD orders of a user code: the page's rows (columns named by their column ids), the number of
        /// orders, and the user's assigned columns (AssignedColumns). Only closing, or only conditional, orders when asked.
        /// </summary>
        public static DataSet GetGTDOrderBook(string strProfileConString, string strTransactionConString, string strUserCode, int iExchange, int iSegmentId,
            string strSymbol, string strSeries, string strProductType, bool blUserType, string strManagerVersion, string strNoOfDays,
            string strDaysFilterStatus, int iPageNo, string strDaysFilterOperator, bool blIsWeb, bool blOnlyClosing, bool blOnlyConditional,
            FT.Constant.Constants.RequestProduct ReqProduct)
        {
            return DatabaseFactory.CreateDatabase(strTransactionConString, true).ExecuteDataSet("stp_GetGTDOrderBook", strUserCode, iExchange, iSegmentId,
                strSymbol, strSeries, strProductType, iPageNo, blOnlyClosing, blOnlyConditional);
        }

        /// <summary>The GTD orders of a user, rows iFrom to iTo (counted from 1); each row carries the number of orders (column 17).</summary>
        public static DataSet GetGTDOrderSummaryBook(string strOMConString, string strUserId, int iFrom, int iTo)
        {
            return DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetGTDOrderSummaryBook", strUserId, iFrom, iTo);
        }

        /// <summary>
        /// The order messages after message sLastUpdated (all when empty), interactive or not: at most the buy and the
        /// sell limit (all when empty) of the latest buy and sell messages (stp_GetOrderMessages).
        /// </summary>
        public static DataTable GetOrderMessages(string strOMConString, string strBuyLimit, string strSellLimit, string strManagerVersion, bool blDfmAdxAllowed,
            string strLastUpdated, bool blInteractive, string strOCTransactionDBConString, string strReserved)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetOrderMessages", strBuyLimit, strSellLimit,
                strLastUpdated, blInteractive));
        }

        /// <summary>The broker's details on each exchange (stp_GetBrokerInfo).</summary>
        public static DataTable GetBrokerInfo()
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetBrokerInfo"));
        }

        /// <summary>The limits set on an account on the exchanges of the dictionary (all when empty): by exchange, then by segment and limit.</summary>
        public static DataSet GetLimitsSet(string strOMConString, string strAccount, string strTMCode, Dictionary<string, string> dcExchanges, string strAccountType,
            string strManagerVersion)
        {
            return DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetLimitsSet", strAccount, strTMCode, string.Join(",", dcExchanges.Keys));
        }

        /// <summary>The scrips of a segment (and exchange, unless 0) traded at least the disclosed volume, by change (stp_GetMarketMovement).</summary>
        public static DataTable GetMarketMovement(string strOMConString, string strOFConString, int iExchange, int iSegment, int iDisclosedVolume)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOFConString, true).ExecuteDataSet("stp_GetMarketMovement", iExchange, iSegment, iDisclosedVolume));
        }

        /// <summary>The most traded scrips by volume (stp_GetMostActiveSecurities).</summary>
        public static DataTable GetMostActiveSecurities()
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetMostActiveSecurities"));
        }

        /// <summary>The scrips that gained and lost most against their previous close (stp_GetTopGainersLosers).</summary>
        public static DataTable GetTopGainersLosers()
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetTopGainersLosers"));
        }

        /// <summary>The live sessions of a user (terminal) and group (TM code): product, login and last access, address (stp_GetMyConnectionInfo).</summary>
        public static DataTable GetMyConnectionInfo(string strOMConString, string strTerminalId, string strTMCode)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetMyConnectionInfo", strTerminalId, strTMCode));
        }

        /// <summary>The account's trades of days dtFrom to dtTo, of a segment (all when 0) and exchange (all when empty) (stp_GetTradeHistory).</summary>
        public static DataTable GetTradeHistory(string strOMConString, int iSegment, DateTime dtFrom, DateTime dtTo, string strTerminalId, string strTMCode, string strExchange)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetTradeHistory", strTerminalId, strTMCode, iSegment,
                dtFrom.Date, dtTo.Date, strExchange));
        }

        /// <summary>The account's orders of days iFrom to iTo (yyyyMMdd), of an exchange, status, order number and scrip (all when empty) (stp_GetOrderBookHistory).</summary>
        public static DataTable GetOrderBookHistory(string strOMConString, int iFrom, int iTo, string strTerminalId, string strTMCode, string strAccountType,
            string strExchange, string strStatus, string strOrderNo, string strScripCode)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetOrderBookHistory", strTerminalId, strTMCode, iFrom, iTo,
                strExchange, strStatus, strOrderNo, strScripCode));
        }

        /// <summary>The account's funds of a periodicity as the risk server's advanced view names them (nLine, sDescription, nTotal).</summary>
        public static DataTable GetAdvancedFundsView(string strOMConString, string strTerminalId, string strTMCode, long lPeriodicity, string strReserved)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetAdvancedFundsView", strTerminalId, strTMCode, lPeriodicity));
        }

        /// <summary>The account's funds of a periodicity in the plain view (Description, Total).</summary>
        public static DataTable GetFundsView(string strOMConString, string strTerminalId, string strTMCode, long lPeriodicity)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetFundsView", strTerminalId, strTMCode, lPeriodicity));
        }

        /// <summary>The exchanges with their brokerage (cExchange, cExchDesc, nBrokeragePercent, nFlatValue, nMinFlatValue, in ten-thousandths).</summary>
        public static DataTable GetExchangeMaster(string strOMConString)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetExchangeMaster"));
        }

        /// <summary>A client's multi-leg orders: the legs, the orders, and the columns assigned to the book (AssignedColumns), each table named.</summary>
        public static DataSet GetMultiLegOrderBook(string strProfileConString, string strTransactionConString, string strClientCode, bool blIsHTML)
        {
            DataSet ds = DatabaseFactory.CreateDatabase(strTransactionConString, true).ExecuteDataSet("stp_GetMultiLegOrderBook", strClientCode);
            ds.Tables[0].TableName = "dtMultiLegOrderBook";
            ds.Tables[1].TableName = "dtMultiLegOrders";
            ds.Tables[2].TableName = "dtAssignedColumns";
            return ds;
        }

        /// <summary>The latest trades of the ticker.</summary>
        public static DataTable GetTradeTickerDetails()
        {
            return Db.FirstTable(Db.Admin.ExecuteDataSet("stp_GetTradeTickerDetails"));
        }

        /// <summary>The client's periodicities at the risk server (PeriodicityName, nPeriodicity).</summary>
        public static DataTable GetPeriodicites(string strOMConString, string strUserId, string strGroupId)
        {
            return Db.FirstTable(DatabaseFactory.CreateDatabase(strOMConString, true).ExecuteDataSet("stp_GetPeriodicities", strUserId, strGroupId));
        }
    }

    public static class InteropConfiguration
    {
        public static DataTable getInteropDetails(string strTemplateId)
        {
            return Db.Admin.ExecuteDataSet("stp_GetInteropDetails", strTemplateId).Tables[0];
        }
    }

    /// <summary>The exchanges' more and global indices kept for the client (tbl_Indices).</summary>
    public static class ExchangeManager
    {
        /// <summary>The indices of a type (MORE, GLOBAL ...) as "name|value|change", joined by '$'.</summary>
        public static string GetIndicesData(string strFilterType, string strOCTransactionDBConString)
        {
            List<string> lstIndices = new List<string>();
            foreach (DataRow dr in DatabaseFactory.CreateDatabase(strOCTransactionDBConString, true).ExecuteDataSet("stp_GetIndicesData", strFilterType).Tables[0].Rows)
            {
                lstIndices.Add(string.Join("|", dr.ItemArray));
            }
            return string.Join("$", lstIndices);
        }

        /// <summary>Saves indices given as "type,name,value,change" entries joined by '|'; answers how many were saved.</summary>
        public static string InsertIndicesData(string strUserId, string strOCTransactionDBConString, string strIndicesData)
        {
            Database database = DatabaseFactory.CreateDatabase(strOCTransactionDBConString, true);
            int iSaved = 0;
            foreach (string strEntry in strIndicesData.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] arrEntry = strEntry.Split(',');
                database.ExecuteNonQuery("stp_SaveIndicesData", arrEntry[0], arrEntry[1], Convert.ToDecimal(arrEntry[2], CultureInfo.InvariantCulture),
                    Convert.ToDecimal(arrEntry[3], CultureInfo.InvariantCulture), strUserId);
                iSaved++;
            }
            return iSaved.ToString();
        }
    }
}
