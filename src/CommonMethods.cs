/*
 * Static helpers for the web layer of a trading application. They read the client's pipe-delimited
 * "tag=value" request strings, build alert request objects from them, format raw report, alert and
 * grid columns for display, and turn DataSets into JSON, pipe-delimited text or NetNetSL data sets
 * for the response. Requests pass through FindValue or FindVal to pull single tags and then into
 * the Form*Object builders. Tabular results pass through GetConvertedObject, called from
 * GetFormatedRecoreds, and then through the ProcessResponseFor* methods, which swap a
 * WebGenericResponse's ResponseObject for its serialized form. Shared state is limited to the two
 * delimiter arrays and the product-type mapping table held by FT.TradingBL, which
 * UpdateProductTypeNameFromDB must load before GetOldNewProductTypeMapping returns anything; many
 * methods simply forward to FT.TradingBL.CommonMethods.
 */
using System.Collections.Generic;
using System.Web;
using System.Text;
using System;
using FT.GenericBL;
using System.IO;
using FT.Constant;
using FT.TradingBL;
using System.Data;
using NZlib.Streams;
using NZlib.Compression;
using System.Xml;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using PGBL;
using NetNetSL;

namespace WEBBL
{
    /// <summary>
    /// Every method is static. Apart from the two delimiter arrays below the class holds no state.
    /// The private RowsToDictionary and ToDictionary methods are extension methods on DataTable and
    /// DataSet, and only GetJSONString uses them.
    /// </summary>
    public static class CommonMethods
    {
        /// <summary>
        /// Field separator for "tag=value|tag=value" strings, shared by FindValue and
        /// FormatOCRestResponse. It is kept as a char array because String.Split takes one.
        /// </summary>
        private static char[] chrFldDeLmt = "|".ToCharArray();
        /// <summary>
        /// Separator between a tag and its value. FormatOCRestResponse reads its first element to
        /// find where a field splits.
        /// </summary>
        private static char[] chrNameValDeLmt = "=".ToCharArray();

        public static UserInfo GetUserInfo(string strUserId, string strGroupId, string strSingleInterfaceflag)
        {
            // Only the user and group ids come from the caller; the third argument is the fixed
            // text "ON" and the fourth is null.
            return new UserInfo(strUserId, strGroupId, "ON", null);
        }

        public static string RemoveFieldDelimiter(string strSource)
        {
            // At most one trailing pipe is removed, so "a=1|b=2||" still ends with one. A null
            // source throws NullReferenceException. FindValue depends on this step, because an
            // empty last field would split into an entry with no value.
            if (strSource.EndsWith("|"))
            {
                strSource = strSource.Substring(0, strSource.Length - 1);
            }

            return strSource;
        }

        public static string FindVal(string req, int intCheckFor)
        {
            // Integer tags are searched as their decimal text, so tag 7 becomes "7" before the
            // string overload runs.
            string strCheckFor = Convert.ToString(intCheckFor);
            return FindVal(req, strCheckFor);
        }

        public static string FindVal(string req, string strCheckFor)
        {
            Regex h;
            try
            {
                // The leading pipe puts a non-digit in front of the first field, so the pattern
                // below can also match the first tag.
                req = "|" + req;
                // The [^0-9] before the tag keeps a short tag from matching the tail of a longer
                // one. In "|1=5|17=20", tag 7 finds nothing because a 1 precedes its 7, while tag
                // 17 matches "|17=20". Spaces around the equals sign are allowed, and the value
                // runs up to the next pipe. The tag text goes into the pattern as it is, so regex
                // metacharacters in it act as pattern syntax.
                h = new Regex(@"[^0-9]" + strCheckFor + @"[ ]*=[ ]*([^|]*)");
                // Match.Value still holds the prefix character and the tag, so splitting on '='
                // and taking index 1 gives the value, trimmed: "|17 = 20" gives "20". When nothing
                // matches, Value is empty, the split yields one element and index 1 throws
                // IndexOutOfRangeException. A value that contains '=' is cut at that character.
                return h.Match(req).Value.Split('=')[1].Trim();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string FindValue(string strSource, int intKey)
        {
            try
            {
                // Same integer-to-text step as FindVal; the string overload then does the lookup.
                string strKey = Convert.ToString(intKey);
                return FindValue(strSource, strKey);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string FindValue(string strSource, string strKey)
        {
            try
            {
                // Removing the trailing pipe is required here: an empty last field would split
                // into a one-element array, and y[1] would then throw.
                strSource = RemoveFieldDelimiter(strSource);
                // Each field is split on '=' into a lookup from tag to value. A field without '='
                // throws IndexOutOfRangeException, and a value is cut at its second '='. The whole
                // string is parsed again on every call, so each of FormSetAlertsObject's many
                // calls walks the full request.
                var qs = strSource.Split(chrFldDeLmt).Select(x => x.Split(chrNameValDeLmt)).ToLookup(y => y[0], y => y[1]);
                // A tag that appears twice keeps both values in the lookup, and the first one in
                // string order is returned. For example, "1=5|7=22|7=23" with key "7" gives "22".
                if (qs.Contains(strKey))
                    return qs[strKey].ElementAt(0);
            }
            catch (Exception)
            {
                throw;
            }

            return string.Empty;
        }

        public static string FindValue(string strSource)
        {
            try
            {
                // Returns the text between the first and second '=' of a single "tag=value" field;
                // for example, "7=22" gives "22". With no '=', index 1 throws
                // IndexOutOfRangeException.
                return strSource.Split("=".ToCharArray())[1];
            }
            catch (Exception)
            {
                throw;
            }
        }
    
        public static NetNetSL.SLDataSet GetSLDataSet(DataSet ds)
        {
            // The result keeps the DataSet's name, but tables, columns and rows are keyed by
            // strings: table position, column name and row position.
            NetNetSL.SLDataSet ftds = new NetNetSL.SLDataSet(ds.DataSetName);
            try
            {
                string strVal = string.Empty;
                foreach (DataTable dt in ds.Tables)
                {
                    // The table's position in the collection, as text, is both the SLDataTable's
                    // name and its key in ftds.Tables, so the first table is "0".
                    int tableIndex = ds.Tables.IndexOf(dt);
                    NetNetSL.SLDataTable ftdt = new NetNetSL.SLDataTable(Convert.ToString(tableIndex));

                    foreach (DataColumn dc in dt.Columns)
                    {
                        NetNetSL.SLDataColumn cols = new NetNetSL.SLDataColumn();
                        cols.ColumnName = dc.ColumnName;
                        cols.FullTypeName = dc.DataType.FullName;
                        // The column records its full .NET type name, but every value this
                        // overload writes below is a string.
                        ftdt.Columns.Add(dc.ColumnName, cols);
                    }

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        NetNetSL.SLDataRow ftdr = new NetNetSL.SLDataRow();
                        foreach (NetNetSL.SLDataColumn c in ftdt.Columns.Values)
                        {
                            // Database nulls become empty strings, so the receiver cannot tell a
                            // null from an empty text value.
                            if (dr[c.ColumnName] == DBNull.Value)
                            {
                                ftdr[c.ColumnName] = string.Empty;
                            }
                            else
                            {
                                // Each value goes through Convert.ToString, and any NUL characters
                                // are removed.
                                strVal = Convert.ToString(dr[c.ColumnName]).Replace("\0", string.Empty);
                                ftdr[c.ColumnName] = strVal;
                            }
                        }
                        // Rows are keyed by their index as text ("0", "1" and so on), in DataTable
                        // order.
                        ftdt.Rows.Add(Convert.ToString(i), ftdr);
                    }
                    ftds.Tables.Add(Convert.ToString(tableIndex), ftdt);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ftds;
        }

        /// <summary>
        /// function to Convert System.Data.DataSet object to NetNetSL.SLDataSet object
        /// we get alwayz fixed number of cols, so we can check with DataColumn obj
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static NetNetSL.SLDataSet GetSLDataSet(DataSet ds, DataColumn[] arrWantedCols)
        {
            // Same shape as the first overload, with two differences: only the listed columns are
            // copied, and non-null values are stored as their original objects rather than as
            // strings.
            NetNetSL.SLDataSet ftds = new NetNetSL.SLDataSet(ds.DataSetName);
            try
            {
                foreach (DataTable dt in ds.Tables)
                {
                    int tableIndex = ds.Tables.IndexOf(dt);
                    NetNetSL.SLDataTable ftdt = new NetNetSL.SLDataTable(Convert.ToString(tableIndex));
                    foreach (DataColumn dc in dt.Columns)
                    {
                        // Contains on a DataColumn array compares references, because DataColumn
                        // does not override Equals. arrWantedCols must therefore hold the actual
                        // column objects of these tables; a same-named column from another table
                        // does not match.
                        if (arrWantedCols.Contains(dc))
                        {
                            NetNetSL.SLDataColumn cols = new NetNetSL.SLDataColumn();
                            cols.ColumnName = dc.ColumnName;
                            cols.FullTypeName = dc.DataType.FullName;
                            ftdt.Columns.Add(dc.ColumnName, cols);
                        }
                    }

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        NetNetSL.SLDataRow ftdr = new NetNetSL.SLDataRow();
                        foreach (NetNetSL.SLDataColumn c in ftdt.Columns.Values)
                        {
                            if (dr[c.ColumnName] == DBNull.Value)
                            {
                                ftdr[c.ColumnName] = string.Empty;
                            }
                            else
                            {
                                // The raw cell value is stored here, with no string conversion and
                                // no NUL removal.
                                ftdr[c.ColumnName] = dr[c.ColumnName];
                            }
                        }
                        ftdt.Rows.Add(Convert.ToString(i), ftdr);
                    }
                    ftds.Tables.Add(Convert.ToString(tableIndex), ftdt);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ftds;
        }

        public static bool AuthenticateUserPassword(string strTypedPwd, string strUserCode, string strOCConnString)
        {
            try
            {
                string DbPwd = string.Empty;
                string strPwd = string.Empty;
                bool AuthStatus = false;
                // Reads the stored password for the user code from the database named by the
                // connection string.
                DbPwd = FT.TradingBL.CommonMethods.GetUserPasswordFromDb(strUserCode, strOCConnString);
                // The typed password is converted with ConvertToHexStr and compared with the
                // stored value as an exact, case-sensitive string. Any exception from the lookup
                // propagates to the caller.
                strPwd = FT.TradingBL.CommonMethods.ConvertToHexStr(strTypedPwd);
                if (DbPwd == strPwd)
                {
                    AuthStatus = true;
                }
                return AuthStatus;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string ConvertDate(int OffsetSeconds)
        {
            try
            {
                // Offsets are seconds after midnight at the start of 1980. For example, 90061 adds
                // one day, one hour, one minute and one second to that base.
                DateTime st = new DateTime(1980, 1, 1);
                st = st.AddSeconds(OffsetSeconds);
                // In a custom format, '/' is replaced by the current culture's date separator, so
                // the output is not slash-separated under every culture.
                return st.ToString("dd/MM/yyyy HH:mm:ss");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string ConvertDate(string strDateTime)
        {
            try
            {
                // Parsing uses the current culture. Any parse failure is caught and returned as an
                // empty string.
                DateTime dt = Convert.ToDateTime(strDateTime);
                // The output carries a 24-hour time followed by the culture's AM/PM designator.
                string dtFormat = @"dd/MM/yyyy HH:mm:ss tt";
                return dt.ToString(dtFormat);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string ConvertDate(string strDateTime, string strFormat)
        {
            // There is no exception handling here: an unparseable date or an invalid format string
            // throws to the caller.
            return Convert.ToDateTime(strDateTime).ToString(strFormat);
        }

        public static string ConvertToDate(string strDateTime)
        {
            try
            {
                DateTime dt = Convert.ToDateTime(strDateTime);
                // Date only. As with ConvertDate(string), any failure becomes an empty string.
                string dtFormat = "dd/MM/yyyy";
                return dt.ToString(dtFormat);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static byte[] Compress(byte[] bytData, int iCompLevel)
        {
            try
            {
                // The compressed bytes accumulate in ms; the Deflater is built with the caller's
                // compression level.
                MemoryStream ms = new MemoryStream();
                Deflater dfl = new Deflater(iCompLevel);
                Stream s = new DeflaterOutputStream(ms, dfl);
                s.Write(bytData, 0, bytData.Length);
                s.Flush();
                // Close must come before ToArray so the deflater writes its final block.
                // MemoryStream.ToArray still works after the stream is closed.
                s.Close();
                return ms.ToArray();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
         
        public static string CreateScripXmlForPivotPoint(string strData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // Entries are separated by '$' and each is "segment=token"; for example,
                // "1=22$2=33" produces two PivotPoint elements under Scrips.
                string[] arrScripDetails = strData.Split("$".ToCharArray());

                // The declaration is appended first so that it comes before the root element in
                // InnerXml.
                XmlNode nodeDecl = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(nodeDecl);

                XmlNode nodeScrip = xmlDoc.CreateNode(XmlNodeType.Element, "Scrips", string.Empty);

                for (int i = 0; i < arrScripDetails.Length; i++)
                {
                    // An entry without '=' makes arrScrip[1] throw; this includes the empty entry
                    // left by a trailing '$'. The catch then empties the whole document.
                    string[] arrScrip = arrScripDetails[i].Split("=".ToCharArray());
                    XmlElement nodeScripRequest = xmlDoc.CreateElement("PivotPoint");
                    nodeScripRequest.Attributes.Append(FT.TradingBL.CommonMethods.CreateXmlAttribute(xmlDoc, "SegId", arrScrip[0]));
                    nodeScripRequest.Attributes.Append(FT.TradingBL.CommonMethods.CreateXmlAttribute(xmlDoc, "Token", arrScrip[1]));
                    nodeScrip.AppendChild(nodeScripRequest);
                }
                xmlDoc.AppendChild(nodeScrip);
            }
            catch (Exception)
            {
                // On any failure the document is cleared, so the method returns an empty string
                // instead of partial XML.
                xmlDoc.RemoveAll();
            }

            return xmlDoc.InnerXml;
        }

        public static string CreateScripXmlForAlert(string strData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // Entries are separated by '$' and each holds "segment|token|alertNo". All three
                // parts are required; if one is missing, the catch below empties the result.
                string[] arrScripDetails = strData.Split("$".ToCharArray());

                XmlNode nodeDecl = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(nodeDecl);

                XmlNode nodeScrip = xmlDoc.CreateNode(XmlNodeType.Element, "Scrips", string.Empty);

                for (int i = 0; i < arrScripDetails.Length; i++)
                {
                    string[] arrScrip = arrScripDetails[i].Split("|".ToCharArray());
                    XmlElement nodeScripRequest = xmlDoc.CreateElement("Alert");
                    nodeScripRequest.Attributes.Append(FT.TradingBL.CommonMethods.CreateXmlAttribute(xmlDoc, "SegId", arrScrip[0]));
                    nodeScripRequest.Attributes.Append(FT.TradingBL.CommonMethods.CreateXmlAttribute(xmlDoc, "Token", arrScrip[1]));
                    nodeScripRequest.Attributes.Append(FT.TradingBL.CommonMethods.CreateXmlAttribute(xmlDoc, "AlertNo", arrScrip[2]));
                    nodeScrip.AppendChild(nodeScripRequest);
                }
                xmlDoc.AppendChild(nodeScrip);
            }
            catch (Exception)
            {
                xmlDoc.RemoveAll();
            }

            return xmlDoc.InnerXml;
        }

        public static void AddActionRows(DataTable grdDT)
        {
            try
            {
                // Adds two empty string columns for grid actions. If a column with either name
                // already exists, Add throws and the exception is swallowed, so "Modify" is not
                // added when "Cancel" already exists.
                grdDT.Columns.Add(new DataColumn("Cancel"));
                grdDT.Columns.Add(new DataColumn("Modify"));
            }
            catch (Exception)
            {

            }
        }

        public static void AddExtraAlertRows(DataTable grdDT)
        {
            try
            {
                // The three display columns are added before the loop fills them. If the table
                // already has one of them, Add throws here and the exception is rethrown before
                // any row is touched.
                grdDT.Columns.Add(new DataColumn("Scrip Description"));
                grdDT.Columns.Add(new DataColumn("Alert Condition"));
                grdDT.Columns.Add(new DataColumn("GTC"));

                foreach (DataRow objScrIpDataRow in grdDT.Rows)
                {
                    Scrip objScripInfo = new Scrip();
                    // The row holds the mapped segment id. It is converted to the normal id before
                    // it is used for the scrip description and the price format.
                    objScripInfo.MarketSegmentId = FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(Convert.ToInt32(objScrIpDataRow["nMarketSegmentId"]));
                    objScripInfo.TokenNo = Convert.ToInt32(objScrIpDataRow["nToken"]);
                    objScripInfo.InstrumentName = objScrIpDataRow["pInstrumentName"].ToString();
                    objScripInfo.Symbol = objScrIpDataRow["pSymbol"].ToString();
                    objScripInfo.Series = objScrIpDataRow["pSeries"].ToString();
                    objScripInfo.ExpiryDate = objScrIpDataRow["nExpiryDate"].ToString();
                    objScripInfo.StrikePrice = objScrIpDataRow["nStrikePrice"].ToString();
                    objScripInfo.OptionType = objScrIpDataRow["pOptionType"].ToString();
                    objScripInfo.DecimalLocator = objScrIpDataRow["fDecimals"].ToString();
                    // An nGTC of "1" is shown as "GTC"; any other value, including empty, is shown
                    // as "TODAY".
                    if (objScrIpDataRow["nGTC"].ToString() == "1")
                    {
                        objScrIpDataRow["GTC"] = "GTC";
                    }
                    else
                    {
                        objScrIpDataRow["GTC"] = "TODAY";
                    }
                    objScrIpDataRow["Scrip Description"] = FT.TradingBL.CommonMethods.FormatScripDesc(objScripInfo);
                    // The predefined id and condition are passed as empty strings, so an alert
                    // whose three parameters are all zero gets an empty condition text.
                    objScrIpDataRow["Alert Condition"] = FormAlertCondition(objScrIpDataRow["bParam1"].ToString(),
                                                                            objScrIpDataRow["bOperator"].ToString(),
                                                                            objScrIpDataRow["bParam2"].ToString(),
                                                                            objScrIpDataRow["fVal1"].ToString(),
                                                                            objScripInfo.MarketSegmentId,
                                                                            objScripInfo.DecimalLocator,
                                                                            string.Empty, string.Empty);

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void AddExtraNesperAlertRows(DataTable grdDT)
        {
            try
            {
                // Unlike AddExtraAlertRows, this method adds no columns. The table must already
                // contain every column written below, including "Scrip Description", "Alert
                // Condition" and "Remarks".
                foreach (DataRow objScrIpDataRow in grdDT.Rows)
                {
                    Scrip objScripInfo = new Scrip();
                    objScripInfo.MarketSegmentId = FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(Convert.ToInt32(objScrIpDataRow["MarketSegmentID"]));
                    objScripInfo.TokenNo = Convert.ToInt32(objScrIpDataRow["Token"]);
                    objScripInfo.InstrumentName = objScrIpDataRow["InstrumentName"].ToString();
                    objScripInfo.Symbol = objScrIpDataRow["Symbol"].ToString();
                    objScripInfo.Series = objScrIpDataRow["Series"].ToString();
                    objScripInfo.ExpiryDate = objScrIpDataRow["ExpDate"].ToString();
                    objScripInfo.StrikePrice = objScrIpDataRow["StrikePrice"].ToString();
                    objScripInfo.OptionType = objScrIpDataRow["OptionType"].ToString();
                    objScripInfo.DecimalLocator = objScrIpDataRow["Decimals"].ToString();
                    string strCondition = Convert.ToString(objScrIpDataRow["Condition"]);
                    // Both times are rewritten in place through ConvertDate(string), so
                    // unparseable values become empty strings.
                    objScrIpDataRow["Triggered Time"] = CommonMethods.ConvertDate(objScrIpDataRow["Triggered Time"].ToString());
                    objScrIpDataRow["Set Time"] = CommonMethods.ConvertDate(objScrIpDataRow["Set Time"].ToString());
                    // GTC is overwritten in place, so the column must accept the strings "GTC" and
                    // "TODAY".
                    if (objScrIpDataRow["GTC"].ToString() == "1")
                    {
                        objScrIpDataRow["GTC"] = "GTC";
                    }
                    else
                    {
                        objScrIpDataRow["GTC"] = "TODAY";
                    }
                    objScrIpDataRow["Scrip Description"] = FT.TradingBL.CommonMethods.FormatScripDesc(objScripInfo);


                    // Remarks that begin with '$' are replaced by the label "Event Scanner"; all
                    // other remarks are kept as they are.
                    objScrIpDataRow["Remarks"] = Convert.ToString(objScrIpDataRow["Remarks"]).StartsWith("$") ? "Event Scanner" : Convert.ToString(objScrIpDataRow["Remarks"]);
                    // Here the predefined id and the stored condition are passed, so an alert with
                    // all-zero parameters shows the stored condition text. For ids 3061 to 3064,
                    // Val1 is filled into that text.
                    objScrIpDataRow["Alert Condition"] = FormAlertCondition(objScrIpDataRow["Param1"].ToString(),
                                                                            objScrIpDataRow["Operator"].ToString(),
                                                                            objScrIpDataRow["Param2"].ToString(),
                                                                            objScrIpDataRow["Val1"].ToString(),
                                                                            objScripInfo.MarketSegmentId,
                                                                            objScripInfo.DecimalLocator,
                                                                            objScrIpDataRow["PredefinedId"].ToString(),
                                                                            strCondition);

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void AddExtraEventAlertRows(DataTable grdDT)
        {
            try
            {
                // Marks every row as having no alert; nPrice is added but left null. Exceptions,
                // such as the columns already existing, are swallowed.
                grdDT.Columns.Add(new DataColumn("isAlertSet"));
                grdDT.Columns.Add(new DataColumn("nPrice"));

                foreach (DataRow objScrIpDataRow in grdDT.Rows)
                {
                    objScrIpDataRow["isAlertSet"] = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        public static void AddExtraEventAlertRows(DataTable grdDT, Dictionary<

            string, string> selectedConditions)
        {
            try
            {
                grdDT.Columns.Add(new DataColumn("isAlertSet"));
                grdDT.Columns.Add(new DataColumn("nPrice"));

                foreach (DataRow objScrIpDataRow in grdDT.Rows)
                {
                    bool blnFlag = false;
                    // Only the dictionary keys are read, each in the form "scannerId#price". The
                    // first key whose scanner id equals the row's sScannerId sets isAlertSet to 1
                    // and nPrice to the price part; for example, key "305#120.5" on scanner 305
                    // gives nPrice "120.5".
                    foreach (string key in selectedConditions.Keys)
                    {
                        string[] keys = key.Split("#".ToCharArray());
                        // A matching key with no '#' makes keys[1] throw. The outer catch swallows
                        // the exception, and processing stops, so later rows stay unset.
                        if (objScrIpDataRow["sScannerId"].ToString() == keys[0])
                        {
                            objScrIpDataRow["isAlertSet"] = 1;
                            objScrIpDataRow["nPrice"] = keys[1];
                            blnFlag = true;
                            break;
                        }
                    }
                    if (blnFlag)
                    {
                        blnFlag = false;
                    }
                    else
                    {
                        // A row with no matching key gets 0 in both columns.
                        objScrIpDataRow["isAlertSet"] = 0;
                        objScrIpDataRow["nPrice"] = 0;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static string GetPriceFormatter(int iDecimalLc)
        {
            string strPriceFormatter = "F2";
            try
            {
                // The decimal count is the locator's digit count minus one. A locator of 100 gives
                // "F2" and 10000 gives "F4", so the locator is read as a power of ten.
                strPriceFormatter = "F" + (iDecimalLc.ToString().Length - 1).ToString();
            }
            catch (Exception)
            {
            }              
            return strPriceFormatter;
        }

        public static string FormAlertCondition(string strParam1, string strOperator, string strParam2, string strUseValue,
                                                int intMarketSegmentId, string strDeclLoc, string strPredefindeId, string strCondition)
        {
            string sReturn = string.Empty;
            try
            {
                int intParam1 = Convert.ToInt32(strParam1);
                int intOperator = Convert.ToInt32(strOperator);
                int intParam2 = Convert.ToInt32(strParam2);
                // All-zero parameters mark a predefined condition. Its text arrives in
                // strCondition instead of being built from parameter names.
                if (intParam1 == 0 && intOperator == 0 && intParam2 == 0)
                {
                    // For these four ids the condition is a format string, and the use value fills
                    // its {0}. A condition without placeholders comes back unchanged, while braces
                    // that are not a valid placeholder throw FormatException.
                    if (strPredefindeId == "3061" || strPredefindeId == "3062" || strPredefindeId == "3063" || strPredefindeId == "3064")
                    {
                        sReturn = string.Format(strCondition, strUseValue);
                    }
                    else
                    {
                        sReturn = strCondition;
                    }
                }
                else
                {
                    // Builds "<param1 text> <operator text> ", then appends either a formatted
                    // number or the text for param2.
                    sReturn = FT.TradingBL.CommonMethods.GetAlertParamString(intParam1) + " " + FT.TradingBL.CommonMethods.GetOperatorString(intOperator) + " ";
                    // A param2 of 24 means the right-hand side is the literal in strUseValue. How
                    // it is formatted depends on param1 and, for some params, on the segment.
                    if (strParam2 == (24).ToString())// 24 - Use value
                    {
                        // Param1 values not listed in this switch append nothing, so the text ends
                        // with the operator and a space.
                        switch (intParam1)
                        {
                            case 0:
                            case 1:
                            case 2:
                            case 9:
                                switch (intMarketSegmentId)
                                {
                                    case 11:
                                    case 12:
                                    case 13:
                                    case 14:
                                    case 38:
                                    case 39:
                                    case 1024:
                                    case 1025:
                                    case 2048:
                                    case 2049:
                                    case 268435456:
                                    case 268435457:
                                        // These segments show four decimals; for example, 12.5
                                        // becomes "12.5000".
                                        sReturn += Convert.ToDouble(strUseValue).ToString("F4");
                                        break;
                                    case 16:
                                    case 4096:
                                        // For these two segments the decimals follow the locator.
                                        // A strDeclLoc of "10000" gives "F4", so 12.5 becomes
                                        // "12.5000"; a locator of "100" gives "12.50".
                                        sReturn += Convert.ToDouble(strUseValue).ToString(GetPriceFormatter(Convert.ToInt32(strDeclLoc)));
                                        break;
                                    default:
                                        // Every other segment shows two decimals.
                                        sReturn += Convert.ToDouble(strUseValue).ToString("F2");
                                        break;
                                }
                                break;

                            case 8:
                            case 11:
                                // These params show two decimals whatever the segment; for
                                // example, 7 becomes "7.00".
                                sReturn += Convert.ToDouble(strUseValue).ToString("0.00");
                                break;

                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 10:
                                // These params use default number formatting, so 1500 stays "1500"
                                // and 2.5 stays "2.5".
                                sReturn += Convert.ToDouble(strUseValue).ToString();
                                break;
                        }
                    }
                    else
                    {
                        // When param2 is not 24 it names another quantity, and that quantity's
                        // text completes the condition.
                        sReturn += FT.TradingBL.CommonMethods.GetAlertParamString(intParam2);
                    }
                }
            }
            catch (Exception)
            {
                // Non-numeric parameter strings throw FormatException from Convert.ToInt32, and
                // the exception is rethrown to the caller.
                throw;
            }
            return sReturn;
        }
     
        public static SetAlerts FormSetAlertsObject(string strUserCode, string strUserID, string RequestData)
        {
            double intrateConversion = 0.0;
        

            string RemarksStr = FindValue(RequestData, 1003);
            double PrevOpen = Convert.ToDouble(FindValue(RequestData, 18));
            double PrevHigh = Convert.ToDouble(FindValue(RequestData, 14));
            double PrevLow = Convert.ToDouble(FindValue(RequestData, 16));
            double PrevClose = Convert.ToDouble(FindValue(RequestData, 12));        
            double PrevVolume = Convert.ToDouble(FindValue(RequestData, 19));        
            double PrevValue = Convert.ToDouble(FindValue(RequestData, 20));        
            double FiftyTwoWkHigh = Convert.ToDouble(FindValue(RequestData, 22));      
            double FiftyTwoWkLow = Convert.ToDouble(FindValue(RequestData, 21));        
            double PrevOpenInterest = Convert.ToDouble(FindValue(RequestData, 23));        
            string Symbol = FindValue(RequestData, 31);       
            string Series = FindValue(RequestData, 32);       
            string InstName = FindValue(RequestData, 29);        
            Convert.ToInt64(FindValue(RequestData, "SET TIME"));
            long lngExpiry = Convert.ToInt64(FindValue(RequestData, 33));    
            long lngStrikeprice = Convert.ToInt64(FindValue(RequestData, 34));
       
            string strOptionType = FindValue(RequestData, 35);         
        
            int intCallLevel = Convert.ToInt32(FindValue(RequestData, "CALEVEL"));
            double dblPriceFactor = Convert.ToDouble(FindValue(RequestData, "PRICEFACTOR"));
         
            int intAttrib = Convert.ToInt32(FindValue(RequestData, "Param1"));
            int intModesAllowed = Convert.ToInt32(FindValue(RequestData, "Modes Allowed"));
            int intGTC = Convert.ToInt32(FindValue(RequestData, "GTC"));
            int intParam2 = Convert.ToInt32(FindValue(RequestData, "Param2"));
            int intOperator = Convert.ToInt32(FindValue(RequestData, "Operator"));
            int segid = Convert.ToInt32(FindValue(RequestData, 1));

            int intPacketLength = Convert.ToInt32(FindValue(RequestData, "Packet Length"));
            long intToken = Convert.ToInt64(FindValue(RequestData, 7));
            double dblDecimalLocator = Convert.ToDouble(FindValue(RequestData, 399));
            // "Use Value" is the one optional numeric field; when it is absent or empty, Val stays
            // 0.
            string UseValue = FindValue(RequestData, "Use Value");
      
            if (!string.IsNullOrEmpty(UseValue))
            {
                intrateConversion = Convert.ToDouble(UseValue);
            }

            // The message uses code 1457, and its length is 341 plus the request's packet length;
            // Size below repeats the same sum.
            SetAlerts objAlert = new SetAlerts
                                            {

                              TimeStamp                      =   0               ,
                              TimeStamp1                     =   string.Empty        ,
                              AlphaChar                      =   string.Empty        ,
                              MsgCode                        =   1457,
                              ErrorCode                      =   0               ,
                              MsgLength                      =   341+ intPacketLength,
                              MarketSegmentId                =   segid,
                              Operator                       =   intOperator     ,
                              Val                            =   intrateConversion     ,
                              Param1                         =   intAttrib       ,
                              Param2                         =   intParam2       

                            };
            // CallPut is 0 for "CA", "CE" or an empty option type, 1 for "PA" or "PE", and -1 for
            // any other non-empty value.
            int blnOpType = 0;
            if (strOptionType.Length > 0)
            {
                if (strOptionType == "CA" || strOptionType == "CE")
                    blnOpType = 0;
                else if (strOptionType == "PA" || strOptionType == "PE")
                    blnOpType = 1;
                else
                    blnOpType = -1;
            }

            objAlert.MessageBox              =   intModesAllowed                         ;
            objAlert.GTC                     =   intGTC;
            objAlert.Triggered               =   0                                       ;
            objAlert.LastModifiedTime        =   0                                       ;
            objAlert.TriggeredTime           =   0                                       ;        
            objAlert.NoOfTimeTriggered       =   0                                       ;        
            objAlert.Token                   =   intToken;
            objAlert.DaysUntilExpiration     =   0                                       ;
            objAlert.Decimals                =   dblDecimalLocator                       ;
            objAlert.PriceFactor             =   dblPriceFactor                          ;
            objAlert.CallPut                 =   blnOpType                               ;
            // Symbol, Series and OptionType are stored trimmed and the remarks upper-cased, while
            // the instrument name is stored as received.
            objAlert.Symbol                  =   Symbol.Trim()                                 ;
            objAlert.Series                  =   Series.Trim()                                 ;
            objAlert.InstrumentName          =   InstName                                ;
            objAlert.ExpDate                 =   lngExpiry;
            objAlert.StrikePrice             =   lngStrikeprice;
            objAlert.OptionType              =   strOptionType.Trim()                          ;
            objAlert.CALevel                 =   intCallLevel                            ;        
            objAlert.PrevOpen                =   PrevOpen                                ;        
            objAlert.PrevHigh                =   PrevHigh                                ;        
            objAlert.PrevLow                 =   PrevLow                                 ;        
            objAlert.PrevClose               =   PrevClose                               ;        
            objAlert.PrevVolume              =   PrevVolume                              ;        
            objAlert.PrevValue               =   PrevValue                               ;        
            objAlert.FiftyTwoWkHigh          =   FiftyTwoWkHigh                          ;        
            objAlert.FiftyTwoWkLow           =   FiftyTwoWkLow                           ;        
            objAlert.PrevOpenInterest        =   PrevOpenInterest                        ;        
            objAlert.StrategyType            =   1                                       ;
            objAlert.DealerCode              =   strUserCode                             ;        
            objAlert.ProCli                  =   1                                       ;        
            objAlert.ClientID                =   strUserID                                       ;
            // The base token is set to the scrip's own token.
            objAlert.BaseToken               =   intToken                                       ;
            objAlert.Remarks                 =   RemarksStr.ToUpper()                    ;
            objAlert.pFiller2                =   string.Empty                            ;        
            objAlert.pFiller3                =   string.Empty                            ;        
            objAlert.pFiller4                =   string.Empty                            ;
            objAlert.mFiller1                =   0                                       ;        
            objAlert.mFiller2                =   0                                       ;        
            objAlert.mFiller3                =   0                                       ;        
            objAlert.mFiller4                =   0                                       ;        
            objAlert.nFiller1                =   0                                       ;        
            objAlert.nFiller2                =   0                                       ;        
            objAlert.nFiller3                =   0                                       ;
            objAlert.nFiller4                =   0                                       ;
            objAlert.Records		         =   1		;
            objAlert.ContextId               =   "0"	;
            objAlert.Messagetype	         =   "0"	;
            objAlert.AppSpecific	         =   "0"	;
            objAlert.ConnectionNo            =   "0"    ;
            objAlert.Padding			     =   "0"	;
            objAlert.Size			         = 341 + intPacketLength	;

            return objAlert;
        }

        public static SetAlerts FormEvtScanAlertObject(string strUserCode, string strUserID, string strGroupId, string RequestData, string strConditions,
            string strTokens, string msgCode, short msgAllow, string remarks, Dictionary<string, string> queryStampIds)
        {

            // The last character is dropped without checking it, so strConditions must end with a
            // separator such as ','. An empty string throws ArgumentOutOfRangeException.
            strConditions = strConditions.Substring(0, strConditions.Length - 1);
            strTokens = RemoveFieldDelimiter(strTokens);

            string strManagerVer = FindValue(RequestData, 5016);

            // Conditions are "id$condition" entries separated by ','; an entry without '$' gets an
            // empty condition. For example, "3061$x,12" gives {"3061":"x","12":""}. A repeated id
            // makes ToDictionary throw ArgumentException.
            Dictionary<string, string> preids = (from c in strConditions.Split(',')
                                                 let b = c.Split('$')
                                                 select new
                                                 {
                                                     id = b[0],
                                                     cond = b.Count() > 1 ? b[1]
                                                         : ""
                                                 }).ToDictionary(y => y.id, y => y.cond);

            // Tokens arrive as "token=id|token=id" and are keyed by the part after '=', so
            // "22=A|33=B" gives {"A":"22","B":"33"}. A field without '=' throws
            // IndexOutOfRangeException, and a repeated id throws ArgumentException.
            Dictionary<string, string> tokens = (from c in strTokens.Split('|')
                                                 let b = c.Split('=')
                                                 select new
                                                 {
                                                     id = b[1],
                                                     token = b[0]
                                                 }).ToDictionary(y => y.id, y => y.token);

            SetAlerts objAlert = new SetAlerts();

            objAlert.TimeStamp = 0;
            objAlert.AlphaChar = string.Empty;
            // msgCode must parse as a 16-bit integer. The message length is fixed at 1627.
            objAlert.MsgCode1 = Convert.ToInt16(msgCode);
            objAlert.ErrorCode1 = 0;
            objAlert.TimeStamp1 = string.Empty;
            objAlert.MsgLength1 = 1627;

            objAlert.ReoccuranceFlag = 0;
            objAlert.QueryStampId = 0;
            // msgAllow from the caller becomes the alert subscription type.
            objAlert.AlertSubscriptionType = msgAllow;

            objAlert.SpotPrice = 0;
            objAlert.Interest = 0;
            objAlert.Volatility = 0;
            objAlert.Dividend = 0;
            objAlert.DividendAmount = 0;
            objAlert.DividendTime = 0;

            // The counts are converted to sbyte, so more than 127 conditions or tokens throws
            // OverflowException.
            objAlert.NoOfRecords = Convert.ToSByte(preids.Count);
            objAlert.NoOfTokens = Convert.ToSByte(tokens.Count);
            // MultipleTokens is left null; the tokens are sent in the Tokens dictionary instead.
            objAlert.MultipleTokens = null;

            objAlert.DealerCode = strUserCode;
            objAlert.ClientID = strUserID;
            objAlert.GroupId = strGroupId;


            objAlert.Tokens = tokens;
            objAlert.PredefinedIds = preids;
            objAlert.EvtScannerRemarks = remarks;
            objAlert.QueryStampIds = queryStampIds;

            return objAlert;
        }

        public static SetAlerts FormEvtScannerSetAlertsObject(string strUserCode, string strUserID, string strGroupId, string RequestData, string strConditions,
            string strTokens, string msgCode, string remarks, Dictionary<string, string> queryStampIds)
        {
            // Here the conditions are themselves a "tag=value|..." string that carries "Modes
            // Allowed" and "ConditionIds". FormEvtScanAlertObject, by contrast, takes the bare id
            // list.
            strConditions = RemoveFieldDelimiter(strConditions);
            strTokens = RemoveFieldDelimiter(strTokens);

            // The value is parsed as an sbyte and then widened to short. A missing "Modes Allowed"
            // tag gives an empty string, and Convert.ToSByte throws FormatException.
            short msgAllow = Convert.ToSByte(FindValue(strConditions, "Modes Allowed"));

            string strManagerVer = FindValue(RequestData, 5016);

            Dictionary<string, string> tokens = (from c in strTokens.Split('|')
                                                 let b = c.Split('=')
                                                 select new
                                                 {
                                                     id = b[1],
                                                     token = b[0]
                                                 }).ToDictionary(y => y.id, y => y.token);

            // Only one trailing comma is removed. If the tag is missing, the empty string still
            // splits into one entry with an empty id and condition, so NoOfRecords becomes 1.
            string strids = FindValue(strConditions, "ConditionIds");
            if (strids.EndsWith(","))
                strids = strids.Substring(0, strids.Length - 1);

            // Same "id$condition" parsing as FormEvtScanAlertObject, including the
            // ArgumentException on a repeated id.
            Dictionary<string, string> preids = (from c in strids.Split(',')
                                                 let b = c.Split('$')
                                                 select new
                                                 {
                                                     id = b[0],
                                                     cond = b.Count() > 1 ? b[1]
                                                         : ""
                                                 }).ToDictionary(y => y.id, y => y.cond);

            SetAlerts objAlert = new SetAlerts();

            objAlert.TimeStamp = 0;
            objAlert.AlphaChar = string.Empty;
            objAlert.MsgCode1 = Convert.ToInt16(msgCode);
            objAlert.ErrorCode1 = 0;
            objAlert.TimeStamp1 = string.Empty;
            objAlert.MsgLength1 = 1627;

            objAlert.ReoccuranceFlag = 0;
            objAlert.QueryStampId = 0;
            objAlert.AlertSubscriptionType = msgAllow;

            objAlert.SpotPrice = 0;
            objAlert.Interest = 0;
            objAlert.Volatility = 0;
            objAlert.Dividend = 0;
            objAlert.DividendAmount = 0;
            objAlert.DividendTime = 0;

            objAlert.NoOfRecords = Convert.ToSByte(preids.Count);
            objAlert.NoOfTokens = Convert.ToSByte(tokens.Count);
            objAlert.MultipleTokens = null;

            objAlert.DealerCode = strUserCode;
            objAlert.ClientID = strUserID;
            objAlert.GroupId = strGroupId;


            objAlert.Tokens = tokens;
            objAlert.PredefinedIds = preids;
            objAlert.EvtScannerRemarks = remarks;
            objAlert.QueryStampIds = queryStampIds;

            return objAlert;
        }

        public static FilterWatchAlert FormFilterWatchAlertsObject(string strUserCode, string strUserID, string strGroupId, string RequestData, string strConditions,
            string strTokens, string remarks, Dictionary<string, string> queryStampIds, double interestrate, double dividend, bool chkindexscrip)
        {
            // Takes the same tag-format inputs as FormEvtScannerSetAlertsObject, but each
            // "ConditionIds" entry here is a full five-part condition rather than an id.
            strConditions = RemoveFieldDelimiter(strConditions);
            strTokens = RemoveFieldDelimiter(strTokens);

            string strManagerVer = FindValue(RequestData, 5016);

            // Same "token=id" parsing as the event scanner builders, keyed by id.
            Dictionary<string, string> tokens = (from c in strTokens.Split('|')
                                                 let b = c.Split('=')
                                                 select new
                                                 {
                                                     id = b[1],
                                                     token = b[0]
                                                 }).ToDictionary(y => y.id, y => y.token);

            string strids = FindValue(strConditions, "ConditionIds");
            if (strids.EndsWith(","))
                strids = strids.Substring(0, strids.Length - 1);

            // Each entry is "property1$operator$property2$inputs$appendOperator", with inputs
            // separated by '#'. For example, "5$2$24$100#200$0" gives ConditionProperty1 5,
            // Operator 2, ConditionProperty2 24, QueryInputs {"100","200"} and AppendOperator 0.
            // Fewer than five parts throws IndexOutOfRangeException, and non-numeric parts throw
            // FormatException.
            string[] arrids = strids.Split(',');
            FilterWatchAlert objAlert = new FilterWatchAlert();
            // The array is sized from the entry count, and i fills it in input order.
            FilterWatchAlertDetails[] objFWDetailsArr = new FilterWatchAlertDetails[arrids.Length];
            int i = 0;
            foreach (string arrid in arrids)
            {
                string[] arrconddetail = arrid.Split('$');
                FilterWatchAlertDetails objFWDetails = new FilterWatchAlertDetails();
                objFWDetails.ConditionProperty1 = Convert.ToInt32(arrconddetail[0]);
                objFWDetails.Operator = Convert.ToInt32(arrconddetail[1]);
                objFWDetails.ConditionProperty2 = Convert.ToInt32(arrconddetail[2]);
                objFWDetails.QueryInputs = arrconddetail[3].Split('#');
                objFWDetails.AppendOperator = Convert.ToInt32(arrconddetail[4]);
                objFWDetailsArr[i] = new FilterWatchAlertDetails();
                objFWDetailsArr[i] = objFWDetails;
                i++;

            }
            objAlert.TimeStamp = 0;
            objAlert.AlphaChar = string.Empty;
            // Fixed message code 3012 and length 1627, with segment id 0.
            objAlert.MsgCode = 3012;
            objAlert.ErrorCode = 0;
            objAlert.TimeStamp1 = string.Empty;
            objAlert.MsgLength = 1627;
            objAlert.MarketSegmentId = 0;
            objAlert.DealerCode = strUserCode;
            objAlert.ClientID = strUserID;
            objAlert.GroupId = strGroupId;
            // NoOfRecords is a plain cast to short, whereas NoOfTokens below goes through
            // Convert.ToSByte and throws above 127.
            objAlert.NoOfRecords = (short)arrids.Length;
            objAlert.arrAlertDetails = objFWDetailsArr;

            objAlert.NoOfTokens = Convert.ToSByte(tokens.Count);
            objAlert.MultipleTokens = null;



            objAlert.Tokens = tokens;
            objAlert.QueryStampId = 0;
            objAlert.AlertSubscriptionType = 0;
            objAlert.EvtScannerRemarks = remarks;
            objAlert.QueryStampIds = queryStampIds;
            // The interest rate, dividend and index-scrip flag are copied straight from the
            // caller.
            objAlert.InterestRate = interestrate;
            objAlert.Dividend = dividend;
            objAlert.ChkIndexScrip = chkindexscrip;


            return objAlert;
        }

        public static List<string> GetMktSegmentsHavingLots()
        {
            // A new list of eleven segment ids, as strings, is built on every call, so a caller
            // may change its copy freely. Membership tests compare the text form, for example
            // "16".
            return new List<string> 
            { 
                (5).ToString(),
                (9).ToString(),
                (11).ToString(),
                (13).ToString(),
                (38).ToString(),
                (21).ToString(),
                (19).ToString(),
                (15).ToString(),
                (16).ToString(),
                (18).ToString(),
                (34).ToString()
            };
        }

        private static object RowsToDictionary(this DataTable table)
        {
            // The columns are captured once, so every row dictionary has the same keys, each
            // mapping a column name to the raw cell value.
            var columns = table.Columns.Cast<DataColumn>().ToArray();
            // The Select is lazy: rows are read only when the serializer enumerates the sequence,
            // so the table must not change before serialization. The serializer writes the
            // sequence as a JSON array of objects.
            return table.Rows.Cast<DataRow>()
                .Select(r => columns.ToDictionary(c => c.ColumnName, c => r[c]));
        }

        private static Dictionary<string, object> ToDictionary(this DataTable table)
        {
            // Gives {"tableName": [ {column: value, ...}, ... ]} for a single table.
            return new Dictionary<string, object>
            {
                { table.TableName, RowsToDictionary(table) }
            };
        }

        private static Dictionary<string, object> ToDictionary(this DataSet data)
        {
            // One entry per table, keyed by table name. This calls LINQ's ToDictionary on the
            // table sequence, not the DataTable extension above.
            return data.Tables.Cast<DataTable>()
                .ToDictionary(t => t.TableName, t => RowsToDictionary(t));
        }

        public static string GetJSONString(DataTable table)
        {
            JavaScriptSerializer JSserializer = new JavaScriptSerializer();
            // table.ToDictionary() binds to the private DataTable extension above. This overload
            // keeps the serializer's default MaxJsonLength of 2097152 characters, so a larger
            // result throws InvalidOperationException; the DataSet and object overloads raise that
            // limit.
            return JSserializer.Serialize(table.ToDictionary());
        }

        public static string GetJSONString(DataSet data)
        {
            JavaScriptSerializer JSserializer = new JavaScriptSerializer()
            {
                MaxJsonLength = Int32.MaxValue
            };
            // The output has one JSON property per table name, each holding an array of row
            // objects.
            return JSserializer.Serialize(data.ToDictionary());
        }

        public static string GetJSONString(object data)
        {
            JavaScriptSerializer JSserializer = new JavaScriptSerializer()
            {
                MaxJsonLength = Int32.MaxValue
            };
            // Accepts any object, including the Dictionary<string, string> from
            // ProcessResponseForDiet, which becomes a JSON object.
            return JSserializer.Serialize(data);
        }

        public static bool IsValidJSONString(string strJson)
        {
            // Null, empty or whitespace input is rejected before any parsing.
            if (string.IsNullOrWhiteSpace(strJson)) { return false; }
            strJson = strJson.Trim();
            // Only objects and arrays pass. Scalars such as 5 or "x" fail this bracket check even
            // though JToken.Parse would accept them. Both ends are checked after trimming.
            if ((strJson.StartsWith("{") && strJson.EndsWith("}")) || //For object
                (strJson.StartsWith("[") && strJson.EndsWith("]"))) //For array
            {
                try
                {
                    // Parsing serves only as the validity test; the token is discarded.
                    var obj = JToken.Parse(strJson);
                    return true;
                }
                catch (JsonReaderException)
                {
                    //Exception in parsing json
                    return false;
                }
                catch (Exception) //some other exception
                {
                    // Any other exception also counts as invalid, so the method returns false
                    // instead of throwing.
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        private static byte[] WCFSerializeData(NetNetSL.SLDataSet ftds)
        {

            // Produces the byte form of the data set; ProcessResponseForSL calls it when the
            // caller asks for a byte array.
            return SilverlightSerializer.Serialize(ftds);
           
        }

        public static object GetConvertedObject(bool isConvertibleToInt, bool ToBeDividedByDecimalLocator,
     int intItemID, string strItemID, string strInstrumentID, int intMktSegID, object value,
     string validity, string PriceNum, string PriceDen, string strLegIndicator, string DecimalLocator = "0")
        {
            // Two modes: when the column name is numeric, intItemID selects the formatting;
            // otherwise strItemID is matched against a few named columns. Most results are
            // strings, and branches that assign nothing leave null. value must not be null,
            // because most paths call value.ToString().
            object returnValue = null;
            if (isConvertibleToInt)
            {
                switch (intItemID)
                {
                
                    case 1:
                        {
                            // TryParse writes into intMktSegID, so after this line the parameter
                            // holds the value parsed from this cell. A non-numeric cell is
                            // returned unchanged.
                            if (int.TryParse(value.ToString(), out intMktSegID))
                            {
                                // The cell holds a mapped segment id, which is converted to the
                                // normal id before its exchange name is looked up.
                                returnValue = FT.TradingBL.CommonMethods.GetExchangeName(FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(intMktSegID));
                            }
                            else
                            {
                                returnValue = value;
                            }
                        }
                        break;

                    case 43:
                        {
                            strInstrumentID = value.ToString().Trim();
                            // Blank, "&nbsp;", or segments 512 and 8192 show as "EQUITIES"; any
                            // other value is shown trimmed.
                            if ((value.ToString().Trim() == "" || value.ToString().Trim() == "&nbsp;") || (intMktSegID == 512) || (intMktSegID == 8192))
                            {
                                returnValue = "EQUITIES";
                            }
                            else
                            {
                                returnValue = value.ToString().Trim();
                            }
                        }
                        break;
                    case 11:
                        // Exactly "1" is shown as "B"; every other value, including empty, is
                        // shown as "S".
                        if (value.ToString() == "1")
                            returnValue = "B";
                        else
                            returnValue = "S";
                        break;
                    case 3:
                    case 6:
                    case 14:
                    case 15:
                    case 75:
                    case 76:
                    case 77:
                    case 78:
                    case 80:
                    case 489:
                    case 490:
                    case 491:
                    case 492:
                    case 493:
                    case 994:
                    case 996:
                    case 997:
                        {
                            double value1 = 0;

                            // When ToBeDividedByDecimalLocator is set, the raw price goes through
                            // GetFormattedPrice with the row's locator and is then shown with the
                            // matching price format.
                            if (ToBeDividedByDecimalLocator)
                            {
                               value1 = Convert.ToDouble(FT.TradingBL.CommonMethods.GetFormattedPrice(value.ToString(), intMktSegID, DecimalLocator, "").ToString());
                               returnValue = string.Format("{0:" + FT.TradingBL.CommonMethods.GetPriceFormatter(DecimalLocator, intMktSegID) + "}", value1);
                            }
                            else if (intItemID == 997 || intItemID == 996 || intItemID == 994)
                            {
                                // These three ids treat an empty value as 0 instead of failing the
                                // conversion.
                                value = string.IsNullOrEmpty(Convert.ToString(value)) ? 0 : value;

                                if (intMktSegID == 16384 || intMktSegID == 8388608)
                                {

                                    // For segments 16384 and 8388608 the value is divided by the
                                    // ratio PriceNum/PriceDen when both are given. For example,
                                    // value 250 with PriceNum 1 and PriceDen 4 gives 250 / 0.25 =
                                    // 1000.
                                    if (!string.IsNullOrEmpty(PriceNum) && !string.IsNullOrEmpty(PriceDen))
                                    {
                                        value1 =
                                            Convert.ToDouble(value) / (Convert.ToDouble(PriceNum) / Convert.ToDouble(PriceDen));
                                    }
                                    else
                                    {
                                        value1 = Convert.ToDouble(value);
                                    }
                                }
                                else
                                {
                                    value1 = Convert.ToDouble(value) ;

                                }
                                returnValue = string.Format("{0:" + FT.TradingBL.CommonMethods.GetPriceFormatter(DecimalLocator, intMktSegID) + "}", value1);
                            }
                            else
                            {
                                value1 = Convert.ToDouble(value);
                                // Other price ids without division are formatted with locator "0".
                                returnValue = string.Format("{0:" + FT.TradingBL.CommonMethods.GetPriceFormatter("0", intMktSegID) + "}", value1);
                            }
                        }
                        break;

                    case 993:
                    case 995:
                    case 998:
                        // Always two decimals; for example, 3 becomes "3.00". An empty value
                        // throws FormatException.
                        returnValue = Convert.ToDouble(value).ToString("0.00");
                        break;

                    case 18:
                        // A zero here is shown as blank rather than "0".
                        if (value.ToString() == "0")
                        {
                            returnValue = string.Empty;
                        }
                        else
                            returnValue = value.ToString();
                        break;

                    case 33:
                        // The value is shown upper-cased unless it is "&nbsp;", empty, or
                        // "01JAN2020" once spaces are removed and case is ignored, or the segment
                        // is 256, 512 or 8192. In all those cases the result is "NA".
                        if ((value.ToString() != "&nbsp;") && (((value.ToString().Replace(" ", "").ToUpper()) != "01JAN2020")) && (value.ToString() != "") && (intMktSegID != 256) &&
                            (intMktSegID != 512) && (intMktSegID != 8192))
                        {
                            returnValue = value.ToString().ToUpper();

                        }
                        else
                        {
                            returnValue = "NA";
                        }
                        break;
                    case 34:
                        {
                            // A value of exactly "NA" skips the block and leaves the result null.
                            if (value.ToString() != "NA")
                            {
                                double optionImpactVolatility;
                                // Only these four segments with an instrument text starting with
                                // "OPT" take the four-decimal path; everything else uses the
                                // two-decimal path below.
                                if ((intMktSegID == 1024 || intMktSegID == 2048 || intMktSegID == 4096 || intMktSegID == 268435456) && strInstrumentID.StartsWith("OPT"))
                                {
                                    if (ToBeDividedByDecimalLocator)
                                    {
                                         if (intMktSegID == 1024)
                                         {
                                             // When scaling is requested, segment 1024 divides by
                                             // 10000, so 2550 gives 0.2550. Without scaling, the
                                             // branch below multiplies by 100 first, so 2550 gives
                                             // 25.5000.
                                             optionImpactVolatility = Convert.ToDouble(value.ToString().Trim()) / 10000.0;
                                         }
                                         else if (intMktSegID == 4096)
                                         {
                                             // Segment 4096 divides by the row's decimal locator,
                                             // which must parse as an integer.
                                             optionImpactVolatility = Convert.ToDouble(value.ToString().Trim()) / Convert.ToInt32(DecimalLocator);
                                         }
                                         else
                                         {
                                             // The other two segments divide by the fixed decimal
                                             // locator constant from FT.Constant.
                                             optionImpactVolatility = Convert.ToDouble(value.ToString().Trim()) / (Convert.ToInt64(FT.Constant.Constants.C_V_NSECDS_DECLOC));
                                         }
                                    }
                                    else
                                    {
                                          if (intMktSegID == 1024)
                                          {
                                              optionImpactVolatility = Convert.ToDouble(value.ToString().Trim()) * (100) / 10000.0;
                                          }
                                          else if (intMktSegID == 4096)
                                          {
                                              optionImpactVolatility = Convert.ToDouble(value.ToString().Trim()) * (100) / Convert.ToInt32(DecimalLocator);
                                          }
                                          else
                                          {
                                              optionImpactVolatility = Convert.ToDouble(value.ToString().Trim());
                                          }
                                    }
                                    // Results that are zero or negative are shown as "NA".
                                    if (optionImpactVolatility > 0)
                                    {
                                        returnValue = optionImpactVolatility.ToString("0.0000");
                                    }
                                    else
                                    {
                                        returnValue = "NA";
                                    }
                                    // Leaves the case early so the two-decimal path below does not
                                    // apply.
                                    break;
                                }

                                if (ToBeDividedByDecimalLocator)
                                {
                                    // Scaled values are divided by 100 and shown with two
                                    // decimals; for example, 1575 becomes "15.75".
                                    optionImpactVolatility = Convert.ToDouble(value.ToString().Trim()) / 100;
                                }
                                else
                                {
                                    optionImpactVolatility = Convert.ToDouble(value.ToString().Trim());
                                }
                                if (optionImpactVolatility > 0)
                                {
                                    returnValue = optionImpactVolatility.ToString("0.00");
                                }
                                else
                                {
                                    returnValue = "NA";
                                }
                            }
                            break;
                        }
                    case 35:
                        // Blank or "XX" is shown as "NA"; anything else is upper-cased.
                        if (value.ToString().Trim() == "" || value.ToString().Trim() == "XX")
                        {
                            returnValue = "NA";
                        }
                        else
                        {
                            returnValue = value.ToString().ToUpper();

                        }
                        break;
                    case 72:
                        returnValue = FT.TradingBL.CommonMethods.GetOrderType(value.ToString(), intMktSegID);
                        break;
                    case 71:
                    case 254:
                        // A non-zero value is formatted as a time of day by FormatDate, and 0 is
                        // shown blank. An empty value throws FormatException.
                        if (Convert.ToDouble(value.ToString()) != 0)
                        {
                            returnValue = FT.TradingBL.CommonMethods.FormatDate(Convert.ToDouble(value.ToString().Trim()), "HH:mm:ss");
                        }

                        else
                            returnValue = string.Empty;
                        break;
                    case 368:
                        // The product type text also depends on the manager version that
                        // DataFetcher holds.
                        returnValue = FT.TradingBL.CommonMethods.GetProductType(value.ToString(), intMktSegID, DataFetcher.ManagerVersion);
                        break;
                    case 20:
                    case 110017:
                        // Item ids 20 and 110017 both show the order status text with surrounding
                        // spaces trimmed.
                        returnValue = FT.TradingBL.CommonMethods.GetOrderStatus(value.ToString()).Trim();
                        break;
                    case 905:
                        returnValue = value.ToString();
                        break;
                    case 901:
                        returnValue = value.ToString();
                        break;

                    case 32:

                        // Same "XX"-or-blank-to-"NA" rule as id 35, but without upper-casing.
                        if (value.ToString().Trim() == "XX" || value.ToString().Trim() == "")
                        {
                            returnValue = "NA";
                        }
                        else
                        {
                            returnValue = value.ToString();
                        }

                        break;


                    case 21:
                        // The validity argument holds the row's validity code and must parse as an
                        // integer. The value is shown only when it is non-zero and that code's
                        // description is "GTD".
                        string strValue = FT.TradingBL.CommonMethods.GetValdDesc(FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(intMktSegID),
                            Convert.ToInt32(validity));

                        if (Convert.ToDouble(value.ToString()) != 0 && strValue == "GTD")
                        {
                            returnValue = value.ToString();
                        }
                        else
                        {
                            returnValue = string.Empty;
                        }
                        break;

                    case 16:
                        // Here the cell itself is the validity code, and it is shown as its
                        // description for the normal segment id.
                        string strValidity = FT.TradingBL.CommonMethods.GetValdDesc(FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(intMktSegID),
                            Convert.ToInt32(value));
                        returnValue = strValidity;
                        break;

                    case 13:
                        returnValue = value.ToString().Trim();
                        break;

                    case 424:
                        // When the leg indicator is "3", a non-empty value is shown blank.
                        if (strLegIndicator == "3" && value.ToString().Length > 0)
                        {
                            returnValue = string.Empty;
                        }
                        else
                            returnValue = value.ToString().Trim();
                        break;

                    case 5050:
                        // Unlike ids 71 and 254, a zero value is still formatted rather than shown
                        // blank.
                        returnValue = FT.TradingBL.CommonMethods.FormatDate(Convert.ToDouble(value.ToString()), "HH:mm:ss");
                        break;

                    case 5040:
                        // For segment 536870912 a positive value is treated as a price. Otherwise
                        // values 0 to 4 map to a blank and four labels, and any other number
                        // leaves the result null. An empty value outside segment 536870912 throws
                        // FormatException.
                        if (intMktSegID == 536870912 && value.ToString() != "" && Convert.ToDouble(value) > 0)
                        {
                            double dblPrice = Convert.ToDouble(FT.TradingBL.CommonMethods.GetFormattedPrice(value.ToString(), intMktSegID, DecimalLocator, "").ToString());
                            returnValue = string.Format("{0:" + FT.TradingBL.CommonMethods.GetPriceFormatter(DecimalLocator, intMktSegID) + "}", dblPrice);
                        }
                        else if (Convert.ToDouble(value.ToString()) == 0)
                        {
                            returnValue = string.Empty;
                        }
                        else if (Convert.ToDouble(value.ToString()) == 1)
                        {
                            returnValue = "PO-LMT";
                        }
                        else if (Convert.ToDouble(value.ToString()) == 2)
                        {
                            returnValue = "PO-MKT";
                        }
                        else if (Convert.ToDouble(value.ToString()) == 3)
                        {
                            returnValue = "SPO-LMT";
                        }
                        else if (Convert.ToDouble(value.ToString()) == 4)
                        {
                            returnValue = "SPO-MKT";
                        }
                        break;

                    default:
                        returnValue = value.ToString().Trim();
                        break;
                }
            }
            else
            {
                switch (strItemID)
                {
                    case "High":
                    case "Low":
                    case "Open":
                    case "Close":
                        double val;
                        string orderNumber = string.Empty;
                        // Named price columns use locator "0" when scaling and the row's
                        // DecimalLocator otherwise.
                        if (ToBeDividedByDecimalLocator)
                        {
                            val = Convert.ToDouble(FT.TradingBL.CommonMethods.GetFormattedPrice(value.ToString(), intMktSegID, "0", "").ToString());
                            returnValue = string.Format("{0:" + FT.TradingBL.CommonMethods.GetPriceFormatter("0", intMktSegID) + "}", val);
                        }
                        else
                        {
                            val = Convert.ToDouble(value);
                            returnValue = string.Format("{0:" + FT.TradingBL.CommonMethods.GetPriceFormatter(DecimalLocator, intMktSegID) + "}", val);

                        }
                        if (orderNumber.Length > 0)
                        {
                            if (Convert.ToDouble(orderNumber) == 0)
                                returnValue = string.Empty;
                        }
                        break;
                    case "Date & Time":

                        returnValue = value.ToString();
                        break;
                    case "Misc":
                        // Same 0-to-4 labels as id 5040; an empty value leaves the result null.
                        if (value.ToString().Length > 0)
                        {
                            if (Convert.ToDouble(value.ToString()) == 0)
                            {
                                returnValue = string.Empty;
                            }
                            else if (Convert.ToDouble(value.ToString()) == 1)
                            {
                                returnValue = "PO-LMT";
                            }
                            else if (Convert.ToDouble(value.ToString()) == 2)
                            {
                                returnValue = "PO-MKT";
                            }
                            else if (Convert.ToDouble(value.ToString()) == 3)
                            {
                                returnValue = "SPO-LMT";
                            }
                            else if (Convert.ToDouble(value.ToString()) == 4)
                            {
                                returnValue = "SPO-MKT";
                            }
                        }
                        break;
                    case "Price":
                        // Only segments 13 and 38 get number formatting; for other segments the
                        // price is shown as received, trimmed.
                        if (intMktSegID == 13 || intMktSegID == 38)
                        {
                            returnValue = string.Format("{0:" + FT.TradingBL.CommonMethods.GetPriceFormatter("0", intMktSegID) + "}", Convert.ToDouble(value.ToString()));

                        }
                        else
                        {
                            returnValue = value.ToString().Trim();
                        }
                        break;
                  
                    case "Product Type":
                        returnValue = FT.TradingBL.CommonMethods.GetProductType(value.ToString(), intMktSegID,DataFetcher.ManagerVersion);
                        break;
                    default:
                        returnValue = value.ToString().Trim();
                        break;
                }

            }
            return returnValue;
        }
       
        public static DataTable GetFormatedRecoreds(DataTable dtValues, string rptType)
        {
            // The result copies every column name with type string. Values are filled through
            // GetConvertedObject and stored as the strings it returns.
            DataTable dtRes = new DataTable();
            dtRes.TableName = "dtInfo";
            for (int j = 0; j < dtValues.Columns.Count; j++)
            {
                DataColumn dc = new DataColumn();
                dc.DataType = System.Type.GetType("System.String");
                dc.ColumnName = dtValues.Columns[j].ColumnName;
                dtRes.Columns.Add(dc);
            }
            bool blnOtr = true;
            // This flag stays true, so every numeric column is formatted with scaling by the
            // decimal locator.
            bool blnGenfieldsconverToInt = true;
            for (int i = 0; i < dtValues.Rows.Count; i++)
            {
                // blnOtr starts as true for each row; only report type "OB" changes it, column by
                // column.
                blnOtr = true;
                string nMarketSegmentId = "";
                if (blnOtr)
                    if (dtValues.Columns.Contains("43"))
                    {
                        // Column "43" is read as text and passed on as the instrument text, which
                        // the id 34 formatting checks for an "OPT" prefix.
                        nMarketSegmentId = dtValues.Rows[i]["43"].ToString();

                    }
                int MarketSegmentId = 0;
                if (blnOtr && dtValues.Columns.Contains("1"))
                {
                    // The segment comes from column "1" as read, or from "nSegmentId" converted
                    // with GetMappedMarketSegmentId. A non-numeric value throws FormatException,
                    // and with neither column present the segment stays 0.
                    MarketSegmentId = Convert.ToInt32(dtValues.Rows[i]["1"].ToString());
                }
                else if (blnOtr && dtValues.Columns.Contains("nSegmentId"))
                {
                    MarketSegmentId = Convert.ToInt32(dtValues.Rows[i]["nSegmentId"].ToString());
                    MarketSegmentId = FT.TradingBL.CommonMethods.GetMappedMarketSegmentId(MarketSegmentId);
                }

                string expDate = "";
                if (blnOtr)
                    if (dtValues.Columns.Contains("16"))
                    {
                        // Column "16" is passed as the validity argument, which id 21 reads.
                        expDate = dtValues.Rows[i]["16"].ToString();
                    }

                string PriceNum = "";
                string PriceDen = "";
                string strAllTraded = "";
                // The decimal locator defaults to "100" unless column "399" or "nDecimalLocator"
                // supplies one.
                string LcGen = "100";
                if (blnOtr && dtValues.Columns.Contains("399"))
                {
                    LcGen = dtValues.Rows[i]["399"].ToString();
                }
                else if (blnOtr && dtValues.Columns.Contains("nDecimalLocator"))
                {
                    LcGen = dtValues.Rows[i]["nDecimalLocator"].ToString();
                }

                string drValues;
                DataRow dr = dtRes.NewRow();
                for (int j = 0; j < dtValues.Columns.Count; j++)
                {
                    if (rptType == "OB")
                    {
                        // For "OB" reports, column "71" is skipped, so its cell in the result
                        // stays DBNull.
                        if (dtValues.Columns[j].ColumnName == "71")
                            blnOtr = false;
                        else
                            blnOtr = true;
                    }

                    int colNumber;
                    // A column name that parses as an integer selects the numeric branch, with
                    // that number as the item id; other names go to the named branch.
                    bool blnGenfieldsconverToIntTest = int.TryParse(dtValues.Columns[j].ColumnName, out colNumber);  

                    if (blnOtr)
                    {
                        // The cast to string holds because every branch of GetConvertedObject
                        // returns a string or null. PriceNum, PriceDen and the leg indicator are
                        // empty here.
                        drValues = (string)CommonMethods.GetConvertedObject(blnGenfieldsconverToIntTest, blnGenfieldsconverToInt, colNumber, dtValues.Columns[j].ColumnName.ToString(),
                           nMarketSegmentId, MarketSegmentId, dtValues.Rows[i][j].ToString(), expDate, PriceNum, PriceDen, strAllTraded, LcGen);
                        dr[dtValues.Columns[j].ColumnName] = drValues;
                    }
                }
                dtRes.Rows.Add(dr);
            }
            return dtRes;
        }

        public static WebGenericResponse ProcessResponseForHTML5(WebGenericResponse objResponse)
        {
            if (objResponse.ResponseObject != null)
            {
                // The type check is exact, so a class derived from DataSet is left unchanged. On a
                // match the JSON string replaces the object, which is cleared so that only the
                // string is sent; the same response object is returned.
                if (objResponse.ResponseObject.GetType() == typeof(DataSet))
                {
                    objResponse.ResponseString = CommonMethods.GetJSONString((DataSet)objResponse.ResponseObject);
                    objResponse.ResponseObject = null;
                }
            }
            return objResponse;
        }

        public static WebGenericResponse ProcessResponseForDiet(WebGenericResponse objResponse)
        {
            if (objResponse.ResponseObject != null)
            {
                // Only an exact Dictionary<string, string> is serialized, through the object
                // overload of GetJSONString, and the object is then cleared.
                if (objResponse.ResponseObject.GetType() == typeof(Dictionary<string, string>))
                {
                    objResponse.ResponseString = CommonMethods.GetJSONString((Dictionary<string, string>)objResponse.ResponseObject);
                    objResponse.ResponseObject = null;
                }
            }
            return objResponse;
        }

        public static WebGenericResponse ProcessResponseForSL(WebGenericResponse objResponse, bool convertToByteArray = false)
        {
            if (objResponse.ResponseObject != null)
            {
                if (objResponse.ResponseObject.GetType() == typeof(DataSet))
                {
                    // The converted data set holds all columns as string values. With
                    // convertToByteArray it is also serialized to bytes and the intermediate is
                    // dropped, so only ByteData carries the result.
                    objResponse.ResponseSLDataSet = CommonMethods.GetSLDataSet((DataSet)objResponse.ResponseObject);
                    if (convertToByteArray)
                    {
                        objResponse.ByteData = WCFSerializeData(objResponse.ResponseSLDataSet);
                        objResponse.ResponseSLDataSet = null;
                    }
                    objResponse.ResponseObject = null;
                }
            }
            return objResponse;
        }

        public static void AlterPortfolioRows(DataTable grdDT)
        {
            try
            {
                for (int i = 0; i < grdDT.Rows.Count; i++)
                {
                    for (int j = 0; j < grdDT.Columns.Count; j++)
                    {
                        switch (grdDT.Columns[j].ColumnName)
                        {
                            case "InvestmentCost":
                                grdDT.Rows[i]["InvestmentCost"] = string.Format("{0:0.00}", Convert.ToDouble(grdDT.Rows[i]["InvestmentCost"]));
                                break;
                            case "PercentUnrealized":
                                grdDT.Rows[i]["PercentUnrealized"] = string.Format("{0:0.00}", Convert.ToDouble(grdDT.Rows[i]["PercentUnrealized"]));
                                break;
                            case "CurrentMarketValue":
                                grdDT.Rows[i]["CurrentMarketValue"] = string.Format("{0:0.00}", Convert.ToDouble(grdDT.Rows[i]["CurrentMarketValue"]));
                                break;
                            case "UnrealizedGainLoss":
                                grdDT.Rows[i]["UnrealizedGainLoss"] = string.Format("{0:0.00}", Convert.ToDouble(grdDT.Rows[i]["UnrealizedGainLoss"]));
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static ChartDataParameters getChartParameters(string strRequest)
        {
            ChartDataParameters objChartParams = new ChartDataParameters();
            // Tags are read from the "tag=value|..." request, and missing tags become empty
            // strings. Tag 22 is the exception: it is parsed as an integer and throws
            // FormatException when absent.
            string strMarketSegmentId = FindValue(strRequest, 1);
            string strToken = FindValue(strRequest, 7);

            string strLastUpdatedTime = FindValue(strRequest, 74);
            string strIntraDayHistoricFlag = FindValue(strRequest, 20);
            string strIntraDayDays = FindValue(strRequest, 21);
            int intDataType = Convert.ToInt32(FindValue(strRequest, 22));
            string strChartType = FindValue(strRequest, 23);
            string strRecords = FindValue(strRequest, 24);
            string strContinusousFlag = FindValue(strRequest, 25);
            string strSymbol = FindValue(strRequest, 31);

            objChartParams.MarketSegmentId = strMarketSegmentId;
            objChartParams.TokenId = strToken;
            objChartParams.LastUpdatedTime = strLastUpdatedTime;
            objChartParams.IntraDayHistoricFlag = strIntraDayHistoricFlag;
            objChartParams.IntraDayDays = strIntraDayDays;
            objChartParams.DataType = intDataType;
            objChartParams.ChartType = strChartType;
            objChartParams.Records = strRecords;
            objChartParams.ContinusousFlag = strContinusousFlag;
            objChartParams.Symbol = strSymbol;

            return objChartParams;
        }


        public static string GetProcessHTMLDataTable(DataTable dt)
        {

            WebGenericResponse objResponse = new WebGenericResponse();
            int ncols = dt.Columns.Count;
            StringBuilder sbuilder = new StringBuilder();
            for (int i = 0; i < ncols; i++)
            {
                // The header lists each column's string form followed by '|', and then "*~*"
                // closes it.
                sbuilder.Append(Convert.ToString(dt.Columns[i])).Append("|");
            }
            sbuilder.Append("*~*");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each row starts with "*$*" and lists every cell followed by '|'. For example,
                // columns A and B with rows (1,2) and (3,4) give "A|B|*~**$*1|2|*$*3|4|".
                if (sbuilder.Length != 0)
                    sbuilder.Append("*$*");
                for (int jCount = 0; jCount < ncols; jCount++)
                {
                    sbuilder.Append(dt.Rows[i][jCount].ToString()).Append("|");
                }
            }
            objResponse.ResponseString = sbuilder.ToString(0, sbuilder.Length);
            return objResponse.ResponseString;
        }

        public static string GetGTDDate(double Days)
        {
            try
            {
                DateTime GTDDate = System.DateTime.Now;
                // Days 0 keeps the current local date, and fractional or negative days move
                // forward or back accordingly. The month abbreviation follows the current culture.
                if (Days != 0)
                {
                    GTDDate = GTDDate.AddDays(Days);
                }

                return GTDDate.ToString("dd-MMM-yyyy");
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public static WebGenericResponse GetProcessHTMLDataSet(DataSet ds)
        {
            WebGenericResponse objResponse = new WebGenericResponse();
            string strResponseString = string.Empty;
            if (ds.Tables.Count > 0)
            {
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    // Every table after the first is preceded by "*#*", so two tables give
                    // "<table0>*#*<table1>". An empty data set gives an empty string.
                    if (i > 0)
                    {
                        strResponseString += "*#*";
                    }
                    objResponse.ResponseString = GetProcessHTMLDataTable(ds.Tables[i]);
                    strResponseString += objResponse.ResponseString;
                }
            }

            objResponse.ResponseString = strResponseString;
            return objResponse;
        }

        public static string CreateScripXMDetailsXML(JArray arrScripDetails)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                XmlNode nodeDecl = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, string.Empty);
                xmlDoc.AppendChild(nodeDecl);

                XmlNode nodeScrip = xmlDoc.CreateNode(XmlNodeType.Element, "ScripDetails", string.Empty);
                // Each item should carry ISIN and Quantity properties. A missing one gives an
                // empty attribute value, since Convert.ToString of a null token is empty.
                for (int i = 0; i < arrScripDetails.Count; i++)
                {
                    XmlNode nodeScripRequest = xmlDoc.CreateNode(XmlNodeType.Element, "Sequence", string.Empty);
                    XmlAttribute ISIN = xmlDoc.CreateAttribute("sISINCode");
                    ISIN.Value = Convert.ToString(arrScripDetails[i]["ISIN"]);
                    nodeScripRequest.Attributes.Append(ISIN);
                    XmlAttribute quantity = xmlDoc.CreateAttribute("nApprovedQty");
                    quantity.Value = Convert.ToString(arrScripDetails[i]["Quantity"]);
                    nodeScripRequest.Attributes.Append(quantity);
                    nodeScrip.AppendChild(nodeScripRequest);
                }
                xmlDoc.AppendChild(nodeScrip);
            }
            catch (Exception ex)
            {
                // On failure the message is logged and the document cleared, so the caller gets an
                // empty string.
                xmlDoc.RemoveAll();
                ErrorLog.WriteLog("CommonMethods.cs", "CreateScripXMDetailsXML", ex.Message.ToString());
            }

            return xmlDoc.InnerXml;
        }

        public static int ConvertFromMappedSegmentIdToNormal(int iMappedSegmentId)
        {
            // Forwards unchanged to FT.TradingBL; the wrappers that follow do the same for their
            // methods.
            return FT.TradingBL.CommonMethods.ConvertFromMappedSegmentIdToNormal(iMappedSegmentId);
        }

        /// <summary>
        /// Reloads the old-to-new product type names from the database when dynamic product types
        /// are ON.
        /// </summary>
        public static void UpdateProductTypeNameFromDB(string strDynamicProductTypes)
        {
            // Only the exact text "ON" triggers a reload; any other value keeps the mapping
            // already held. The first table returned by stp_GetProductTypeNames replaces the
            // shared static table in FT.TradingBL, which GetOldNewProductTypeMapping reads.
            if (strDynamicProductTypes == "ON")
            {
                FT.TradingBL.CommonMethods.ProductTypeNameMaping = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory
                    .CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true).ExecuteDataSet("stp_GetProductTypeNames").Tables[0];
            }
        }

        /// <summary>
        /// The product type names as "old:new$old:new".
        /// </summary>
        public static string GetOldNewProductTypeMapping()
        {
            DataTable dtMapping = FT.TradingBL.CommonMethods.ProductTypeNameMaping;
            // The table is null until UpdateProductTypeNameFromDB has loaded it, and in that case
            // the result is empty.
            if (dtMapping == null)
            {
                return string.Empty;
            }
            // Rows (A,B) and (C,D) give "A:B$C:D", and an empty table gives an empty string.
            return string.Join("$", dtMapping.Rows.Cast<DataRow>().Select(dr => dr["OLD_NAME"] + ":" + dr["NEW_NAME"]));
        }

        public static DataSet GetOCDateTime(string strOCProfileDBConString, string strUserCode)
        {
            return FT.TradingBL.CommonMethods.GetOCDateTime(strOCProfileDBConString, strUserCode);
        }

        public static DataSet GetMangerOCDiff(string strOCProfileDBConString, string strUserCode)
        {
            return FT.TradingBL.CommonMethods.GetMangerOCDiff(strOCProfileDBConString, strUserCode);
        }

        /// <summary>
        /// Decrypts a base64 text that the client encrypted with the RSA public key of the given size.
        /// </summary>
        public static string Decryption(string strEncrypted, int iKeySize)
        {
            return FT.TradingBL.CommonMethods.Decryption(strEncrypted, iKeySize);
        }

        public static string GetExchangeName(int iSegmentId)
        {
            return FT.TradingBL.CommonMethods.GetExchangeName(iSegmentId);
        }

        public static string GetOrderType(string strOrderType, int iSegmentId)
        {
            return FT.TradingBL.CommonMethods.GetOrderType(strOrderType, iSegmentId);
        }

        public static string GetValdDesc(int iSegmentId, int iValidity)
        {
            return FT.TradingBL.CommonMethods.GetValdDesc(iSegmentId, iValidity);
        }

        public static string GetProductType(string strProductType, int iSegmentId, string strManagerVersion)
        {
            return FT.TradingBL.CommonMethods.GetProductType(strProductType, iSegmentId, strManagerVersion);
        }

        /// <summary>
        /// The catalogue of report columns (id and display name) that reports send with their data.
        /// </summary>
        public static DataTable GetNetNetColumns()
        {
            return FT.TradingBL.CommonMethods.GetNetNetColumns();
        }

        /// <summary>
        /// The user id as a back-office link carries it: encrypted in the client protocol's scheme (base64 of IV and
        /// AES-CBC ciphertext under AES_KEY), the same for every back-office menu.
        /// </summary>
        public static object ProcessUserIdForBackOffice(string strUserId, int iMenuLink)
        {
            return FT.TradingBL.CommonMethods.Encryption2FA(strUserId, 512);
        }

        /// <summary>
        /// True when the template's order path is the order gateway's REST API (an http or https address)
        /// rather than a message queue.
        /// </summary>
        public static bool IsRestCall(string strPath)
        {
            return strPath != null && (strPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || strPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The order gateway's answer, "tag=value|tag=value" (the client's tag format), by tag; the first value of a tag counts.</summary>
        public static Dictionary<string, string> FormatOCRestResponse(string strResponse)
        {
            Dictionary<string, string> objDictionary = new Dictionary<string, string>();
            // A null response gives an empty dictionary. Fields are split on '|' only, so a value
            // keeps any further '=' characters.
            foreach (string strField in (strResponse ?? string.Empty).Split(chrFldDeLmt))
            {
                int iEquals = strField.IndexOf(chrNameValDeLmt[0]);
                // Fields with no '=' or with an empty tag are skipped, and a repeated tag keeps
                // its first value. For example, "1=A|2=B=C|1=D|=x" gives {"1":"A","2":"B=C"}.
                if (iEquals > 0 && !objDictionary.ContainsKey(strField.Substring(0, iEquals)))
                {
                    objDictionary.Add(strField.Substring(0, iEquals), strField.Substring(iEquals + 1));
                }
            }
            return objDictionary;
        }

        /// <summary>To Find Value from Dictionary (GenericMethods.FindDictionaryVal)</summary>
        public static string FindDictionaryVal(Dictionary<string, string> objDictionary, string strValue)
        {
            return GenericMethods.FindDictionaryVal(objDictionary, strValue);
        }

        /// <summary>
        /// Text encrypted in the client protocol's scheme, decrypted (FT.TradingBL's Decrypting).
        /// </summary>
        public static string Decrypting(string strEncrypted)
        {
            return FT.TradingBL.CommonMethods.Decrypting(strEncrypted);
        }

        /// <summary>
        /// An attribute of the document with its value (FT.TradingBL's CreateXmlAttribute).
        /// </summary>
        public static XmlAttribute CreateXmlAttribute(XmlDocument xmlDoc, string strName, string strValue)
        {
            return FT.TradingBL.CommonMethods.CreateXmlAttribute(xmlDoc, strName, strValue);
        }

        /// <summary>
        /// The request product of a front-end product code (FT.TradingBL's GetRequestProduct).
        /// </summary>
        public static Constants.RequestProduct GetRequestProduct(string strFEProductCode)
        {
            return FT.TradingBL.CommonMethods.GetRequestProduct(strFEProductCode);
        }
    }

}
