/*
 * Serves web requests for column templates, scrip master data, member and market information,
 * server time and price alerts. Each static method takes an encrypted request string and returns a
 * WebGenericResponse. Most request-driven methods decrypt with DecryptData, read values by numeric
 * key, and resolve an SITemplate, usually from key 5015. They then call
 * NetNetSession.CheckAndUpdateWCFSession and run the business call only when it passes; otherwise
 * ResponseStatus is false and ResponseCode holds the out error code. Exceptions are caught inside
 * each method and logged through ErrorLogInfo, and the alert methods choose between two back ends
 * on ConfigManager.ALERT_ENGINE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using FT.TradingBL;
using FT.GenericBL;
using FT.Constant;

namespace WEBBL
{
    public partial class DataFetcher
    {
        /// <summary>
        /// Returns the current user's template names as one pipe-joined string in ResponseString.
        /// The template list is read with the value under key 397 and does not use the SITemplate
        /// connection string. The SITemplate is needed only for the session check.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetTemplateList(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                // Every value below is read from the decrypted text, so a request that fails to
                // decrypt or parse ends in the catch block rather than in a partial response.
                string strDecryptRequest = DecryptData(strRequest);
                StringBuilder sb = new StringBuilder();

                string strUserNo = CommonMethods.FindValue(strDecryptRequest, 397);

                // When the value under key 5015 yields no SITemplate, the method returns at once
                // with message NNSL180, before any session check is made.
                SITemplate objSI = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strDecryptRequest, 5015));

                if (objSI == null)
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL180");
                    return objWebResponse;
                }

                int iErrorCode = 0;
                // The session check must pass before any data is read; iErrorCode is only
                // meaningful when it returns false, and it is copied into ResponseCode in the else
                // branch.
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSI, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                {
                    DataSet ds = Template.GetUserTemplateList(strUserNo);
                    // When the DataSet is null the string builder stays empty, so the response
                    // string becomes an empty string rather than an error.
                    if (ds != null && ds.Tables[0] != null)
                    {
                        DataTable dt = ds.Tables[0];
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Each name is written with a trailing pipe, so for rows "Intraday"
                            // and "Swing" the builder holds "Intraday|Swing|" after the loop.
                            sb.Append(Convert.ToString(dt.Rows[i]["nTemplateName"])+"|");
                        }
                        if (sb.Length > 0)
                        {
                            // Drops the final pipe only when something was written, turning
                            // "Intraday|Swing|" into "Intraday|Swing"; with zero rows the length
                            // check skips the removal and avoids a negative index.
                            sb.Remove(sb.Length - 1, 1);
                        }
                    }
                    objWebResponse.ResponseString =sb.ToString();
                }
                else
                {
                    // A failed session check leaves ResponseString unset and reports only the
                    // error code, so callers must inspect ResponseCode on this path.
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseCode = iErrorCode;
                }

            }
            catch (Exception e)
            {
                // Any exception, including one from decryption or from the template query,
                // produces the same NNSL180 text as a missing SITemplate, so callers cannot tell
                // the two cases apart from the message.
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL180");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetTemplateList", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Builds one '#'-separated string that describes a template's columns. The first section
        /// lists every available column as '$'-separated records of key=value pairs. Later sections
        /// carry the template name, assigned column ids and names, sort column, freeze column,
        /// default flag and the list of default column ids. Column display names are swapped
        /// through a dictionary taken from the cache entry "CultureValue" before they are written.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetColumnTemplateDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strDecryptRequest = DecryptData(strRequest);
                StringBuilder sbOutput = new StringBuilder();
                StringBuilder sbDefaultOutput = new StringBuilder();

                string UserNo = CommonMethods.FindValue(strDecryptRequest, 397);
                // Convert.ToInt32 throws on an empty or non-numeric value under key 3, which lands
                // in the catch and returns NNSL177.
                int iTemplateId = Convert.ToInt32(CommonMethods.FindValue(strDecryptRequest, 3));
                string strTemplateName = CommonMethods.FindValue(strDecryptRequest, 509);
                string strMarket = CommonMethods.FindValue(strDecryptRequest, 84);
                string strTemplateId = CommonMethods.FindValue(strDecryptRequest, 5015);

                // The dictionary maps stored column names to replacement names and is read before
                // the SITemplate check, so a failure in the cache lookup is also reported as
                // NNSL177.
                Dictionary<string, string> SLColumnDict = GetSLDictionaryFromCache((string)System.Web.HttpContext.Current.Cache["CultureValue"]);
                SITemplate objSI = GenericMethods.GetSITemplateObject(strTemplateId);
                if (objSI == null)
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL177");
                    return objWebResponse;
                }

                int iErrorCode = 0;
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSI, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                {
                    StringBuilder DefaultColumns = new StringBuilder();
                    StringBuilder sbAssignedColumnNames = new StringBuilder();
                    // The Template instance is loaded from the profile database of the resolved
                    // SITemplate and supplies every value the output sections read below: the
                    // column list, assigned ids and names, sort, freeze and default data.
                    FT.TradingBL.Template objTemplate = new FT.TradingBL.Template(objSI.OCProfileDBConString, UserNo, iTemplateId, strMarket, strTemplateName, true, false);

                    if (objTemplate.CompleteColumnList != null && objTemplate.CompleteColumnList.Rows.Count > 0)
                    {
                        DataTable dt = objTemplate.CompleteColumnList;

                        // For template id 1, rows whose trimmed sColumnId equals "7000" are
                        // removed before output, and the Columns.Contains guard skips the filter
                        // when the table has no such column.
                        if (iTemplateId == 1 && dt.Columns.Contains("sColumnId"))
                        {
                            dt = dt.AsEnumerable().Where(x => x.Field<string>("sColumnId").Trim() != "7000").CopyToDataTable();
                        }

                        // For template id 12, four column ids are removed. If a filter leaves no
                        // rows, CopyToDataTable throws InvalidOperationException and the method
                        // returns NNSL177 through the catch.
                        if (iTemplateId == 12 && dt.Columns.Contains("sColumnId"))
                        {
                            dt = dt.AsEnumerable().Where(x => x.Field<string>("sColumnId").Trim() != "7004" && x.Field<string>("sColumnId").Trim() != "12" && x.Field<string>("sColumnId").Trim() != "7006" && x.Field<string>("sColumnId").Trim() != "7005").CopyToDataTable();
                        }

                       
                        // The loop uses the filtered table, so removed columns appear neither in
                        // the output records nor in the default column list.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Replaces the name inside the DataTable itself. The records below and
                            // any later use of this table see the mapped name, and names missing
                            // from the dictionary are kept unchanged.
                            if (SLColumnDict.ContainsKey(dt.Rows[i]["sColumnName"].ToString()))
                            {
                                dt.Rows[i]["sColumnName"] = SLColumnDict[dt.Rows[i]["sColumnName"].ToString()];
                            }

                            // Writes each column as three pairs, the first two ending in '|' and
                            // the last in '$'. Column 10 named "LTP" with default flag "1" becomes
                            // "5047=10|5048=LTP|5056=1$".
                            sbOutput.Append("5047" + '=' + Convert.ToString(dt.Rows[i]["sColumnId"]) + '|');
                            sbOutput.Append("5048" + '=' + Convert.ToString(dt.Rows[i]["sColumnName"]) + '|');
                            sbOutput.Append("5056" + '=' + Convert.ToString(dt.Rows[i]["cIsDefault"]) + '$');

                            // Only rows whose cIsDefault text is exactly "1" are collected, and
                            // each id keeps its trailing pipe. Defaults 10 and 15 give "10|15|",
                            // and this builder is never trimmed.
                            if (Convert.ToString(dt.Rows[i]["cIsDefault"])=="1")
                                DefaultColumns.Append(Convert.ToString(dt.Rows[i]["sColumnId"]) + '|');

                        }
                        // AssignedColumnNames is split on pipes so each name can go through the
                        // same dictionary mapping as the column list. The parts are then rejoined
                        // in their original order.
                        string[] AssignedColumnNameList = objTemplate.AssignedColumnNames.Split('|');
                        for (int i = 0; i < AssignedColumnNameList.Length; i++)
                        {
                            if (SLColumnDict.ContainsKey(AssignedColumnNameList[i].ToString()))
                            {
                                AssignedColumnNameList[i] = SLColumnDict[AssignedColumnNameList[i].ToString()];
                            }

                            // Appends a pipe after every element except the last, so "A|B" with B
                            // mapped to "Bid" is rebuilt as "A|Bid" without a trailing separator.
                            if (i < AssignedColumnNameList.Length - 1)
                                sbAssignedColumnNames.Append(AssignedColumnNameList[i] + '|');
                            else
                                sbAssignedColumnNames.Append(AssignedColumnNameList[i]);
                        }
                    }
                    
                    // Removes the '$' after the last column record. When the column list was empty
                    // nothing is removed and the output starts directly with '#'.
                    if (sbOutput.Length > 0)
                    {
                        sbOutput.Remove(sbOutput.Length - 1, 1);
                    }

                    // Each following section is preceded by '#' and written as key=value. The
                    // sections are still written when the column list is empty, with an empty
                    // assigned-names value in that case.
                    sbOutput.Append("#");
                    sbOutput.Append("509" + '=' + objTemplate.TemplateName);
                    sbOutput.Append("#");
                    sbOutput.Append("5049" + '=' + objTemplate.AssignedColumns);
                    sbOutput.Append("#");
                    sbOutput.Append("5050" + '=' + sbAssignedColumnNames.ToString());
                    sbOutput.Append("#");
                    sbOutput.Append("5051" + '=' + objTemplate.SortColumnId);
                    sbOutput.Append("#");
                    sbOutput.Append("5052" + '=' + objTemplate.ColumnFreezeId);
                    sbOutput.Append("#");
                    sbOutput.Append("5053" + '=' + objTemplate.IsDefault.ToString());
                    sbOutput.Append("#");
                    // Key 5056 appears twice: once per column record as that column's flag, and
                    // here as the '|'-joined list of default ids. A parser must separate the
                    // sections on '#' before reading keys.
                    sbOutput.Append("5056" + '=' + DefaultColumns.ToString());

                    objWebResponse.ResponseString = sbOutput.ToString();
                }
                else
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseCode = iErrorCode;
                }
            }
            catch (Exception e)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL177");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetColumnTemplateDetails", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Reads template settings from the request and stores them through
        /// Template.SaveTemplateDetailsForSL. It returns message NNSL189 when the save reports true
        /// and NNSL190 otherwise. All values are parsed before the SITemplate and session checks,
        /// so a malformed request fails in the catch even when the session is valid.
        /// </summary>
        public static NetNetSL.WebGenericResponse SaveColumnTemplateDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strDecryptRequest = DecryptData(strRequest);
                StringBuilder sbOutput = new StringBuilder();

                string UserNo = CommonMethods.FindValue(strDecryptRequest, 397);
                int TemplateId = Convert.ToInt32(CommonMethods.FindValue(strDecryptRequest, 3));
                string strTemplateName = CommonMethods.FindValue(strDecryptRequest, 509);
                string AssignedColumns = CommonMethods.FindValue(strDecryptRequest, 5049);
                // Assigned column ids arrive '$'-separated and are stored '|'-separated, so
                // "10$11$15" is saved as "10|11|15".
                AssignedColumns = AssignedColumns.Replace("$", "|");
                string SortColumnId = CommonMethods.FindValue(strDecryptRequest, 5051);
                string FreezeColumn = CommonMethods.FindValue(strDecryptRequest, 5052);
                // Convert.ToBoolean accepts only "True" or "False" in any case, with surrounding
                // whitespace. Any other value under key 5053, including "1" or an empty string,
                // throws and yields NNSL190.
                bool IsDefault = Convert.ToBoolean(CommonMethods.FindValue(strDecryptRequest, 5053));
                string strMarket = CommonMethods.FindValue(strDecryptRequest, 84);
                SITemplate objSI = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strDecryptRequest, 5015));

                if (objSI == null)
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL190");
                    return objWebResponse;
                }

                int iErrorCode = 0;
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSI, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                {
                    // The save call receives no SITemplate connection string, only the parsed
                    // values with null as its last argument, so the SITemplate here serves only
                    // the session check.
                    if (FT.TradingBL.Template.SaveTemplateDetailsForSL(TemplateId, UserNo, strTemplateName,
                                    AssignedColumns, SortColumnId, FreezeColumn, strMarket, IsDefault, null))
                    {
                        objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL189");
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL190");
                    }
                }
                else
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseCode = iErrorCode;
                }
            }
            catch (Exception e)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL190");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "SaveColumnTemplateDetails", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Deletes one template, identified by the value under key 397 and the template name under
        /// key 509, from the profile database of the resolved SITemplate. It returns NNSL191 when
        /// the delete reports true and NNSL192 on false, on a missing SITemplate or on any
        /// exception.
        /// </summary>
        public static NetNetSL.WebGenericResponse DeleteColumnTemplateDetails(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strDecryptRequest = DecryptData(strRequest);
                StringBuilder sbOutput = new StringBuilder();

                string UserNo = CommonMethods.FindValue(strDecryptRequest, 397);
                string strTemplateName = CommonMethods.FindValue(strDecryptRequest, 509);
                SITemplate objSI = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strDecryptRequest, 5015));

                if (objSI == null)
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL192");
                    return objWebResponse;
                }
                int iErrorCode = 0;
                if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSI, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                {
                    // The success message depends only on the boolean result of
                    // DeleteUserTemplate, so how a missing template name is treated is decided
                    // entirely by that call.
                    if (Template.DeleteUserTemplate(objSI.OCProfileDBConString, UserNo, strTemplateName))
                    {
                        objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL191");
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL192");
                    }
                }
                else
                {
                    objWebResponse.ResponseStatus = false;
                    objWebResponse.ResponseCode = iErrorCode;
                }
            }
            catch (Exception e)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL192");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "DeleteColumnTemplateDetails", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Returns scrip master text for a positional, pipe-separated request whose first element
        /// names the SITemplate, rather than a keyed request. The remaining elements are passed
        /// straight to Scrip.GetScripMasterString. The overload is chosen by element count.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetScripMaster(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            string strScripMasterXML = string.Empty;
            try
            {
                string strDecryptRequest = DecryptData(strRequest);

                // A decrypted request without any pipe skips all work, and the response carries an
                // empty ResponseString with no failure status or code set.
                if (strDecryptRequest.Contains('|'))
                {
                    String[] strArray = strDecryptRequest.Split('|');
                    SITemplate objSI = GenericMethods.GetSITemplateObject(strArray[0]);

                    if (objSI != null)
                    {
                        int iErrorCode = 0;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSI, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            // Five or more elements use the five-argument overload with the first
                            // five; three or four elements use the first three; exactly two pass
                            // an empty third argument. For example, "T1|A|B|C" has length 4 and
                            // calls the three-argument form with T1, A and B.
                            if (strArray.Length > 4)
                                strScripMasterXML = Scrip.GetScripMasterString(strArray[0], strArray[1], strArray[2], strArray[3], strArray[4]);
                            else if (strArray.Length > 2)
                                strScripMasterXML = Scrip.GetScripMasterString(strArray[0], strArray[1], strArray[2]);
                            else
                                strScripMasterXML = Scrip.GetScripMasterString(strArray[0], strArray[1], string.Empty);
                        }
                        else
                        {
                            objWebResponse.ResponseStatus = false;
                            objWebResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL140");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetScripMaster", e);
            }
            // This assignment runs after the catch on every path, so on an exception the NNSL140
            // text set above is replaced by the scrip string, which is still empty at that point.
            objWebResponse.ResponseString = strScripMasterXML;

            return objWebResponse;
        }

        /// <summary>
        /// Serves two request shapes. A request of exactly two pipe-separated elements returns a
        /// list in ResponseList, built from the first element only. Any other pipe-separated
        /// request is read as key=value pairs and returns a string in ResponseString. Both outputs
        /// are assigned after the catch, so the branch that did not run leaves its own output null
        /// or empty.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetIndexScripMaster(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            List<string> StringList = null;
            string strScripMasterXML = string.Empty;
            try
            {
                string strDecryptRequest = DecryptData(strRequest);

                if (strDecryptRequest.Contains('|'))
                {
                    String[] strArray = strDecryptRequest.Split('|');
                    SITemplate objSI = null;
                    // In the two-element form the first element serves both as the SITemplate
                    // lookup value and as the only argument to the list call; the second element
                    // is not read.
                    if (strArray.Count() == 2)
                    {
                        objSI = GenericMethods.GetSITemplateObject(strArray[0]);

                        if (objSI != null)
                        {
                            int iErrorCode = 0;
                            if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSI, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                            {
                                // StringList is only assigned here, so ResponseList stays null for
                                // the keyed form and for every failure.
                                StringList = Scrip.GetIndexScripMaster(strArray[0]);
                            }
                            else
                            {
                                objWebResponse.ResponseStatus = false;
                                objWebResponse.ResponseCode = iErrorCode;
                            }
                        }
                    }
                    else
                    {
                        // Each part is split on '='. A part without '=' throws
                        // IndexOutOfRangeException at y[1], and a repeated key throws
                        // ArgumentException from ToDictionary; both end in the catch with an empty
                        // ResponseString. For example, "5015=T1|5026=X|31=Y|5006=Z" yields four
                        // entries.
                        Dictionary<string, string> Params = strDecryptRequest.Split('|').Select(x => x.Split('=')).ToDictionary(y => y[0], y => y[1]);

                        string strTemplateId = GenericMethods.FindDictionaryVal(Params, 5015.ToString());
                        string strExch = GenericMethods.FindDictionaryVal(Params, 5026.ToString());
                        string strSeg = GenericMethods.FindDictionaryVal(Params, 31.ToString());
                        string strSymbol = GenericMethods.FindDictionaryVal(Params, 5006.ToString());

                        objSI = GenericMethods.GetSITemplateObject(strTemplateId);
                        if (objSI != null)
                        {
                            int iErrorCode = 0;
                            if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSI, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                            {
                                // All four values come from the dictionary. The lookups go through
                                // GenericMethods.FindDictionaryVal with the numeric keys converted
                                // to strings, so they match the text before each '='.
                                strScripMasterXML = Scrip.GetIndexScripMaster(strTemplateId, strExch, strSeg, strSymbol);
                            }
                            else
                            {
                                objWebResponse.ResponseStatus = false;
                                objWebResponse.ResponseCode = iErrorCode;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL199");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetIndexScripMaster", e);
            }
            // Like GetScripMaster, these run after the catch and replace the NNSL199 message with
            // the scrip string, which is empty when an exception was raised.
            objWebResponse.ResponseString = strScripMasterXML;
            objWebResponse.ResponseList = StringList;

            return objWebResponse;
        }

        /// <summary>
        /// Takes no request and makes no session check. It returns the text from
        /// CommonMethods.GetMemberDetailsForSL, or NNSL149 with a false status when that call
        /// throws.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetMemberShipDetails()
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                objWebResponse.ResponseString = FT.TradingBL.CommonMethods.GetMemberDetailsForSL();
            }
            catch (Exception e)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL149");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMemberShipDetails", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Takes no request and makes no session check. It returns the text from
        /// CommonMethods.GetMktTimingsForSL, or NNSL150 with a false status when that call throws.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetMktTimings()
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                objWebResponse.ResponseString = FT.TradingBL.CommonMethods.GetMktTimingsForSL();
            }
            catch (Exception e)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL150");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetMktTimings", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Takes no request and makes no session check. It serializes the table from
        /// User.GetUserPTNType to JSON and sets ResponseStatus to true explicitly, returning from
        /// inside the try. The failure path reuses message code NNSL150.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetPTNType()
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                DataTable dtPTNType =User.GetUserPTNType();
                objWebResponse.ResponseString = CommonMethods.GetJSONString(dtPTNType);
                objWebResponse.ResponseStatus = true;
                return objWebResponse;
            }
            catch (Exception e)
            {
                objWebResponse.ResponseStatus = false;
                objWebResponse.ResponseString = MsgManager.GetMsgCodeValue("NNSL150");
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetPTNType", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Returns the first cell of the first table from CommonMethods.GetOCDateTime as a string.
        /// The query runs against the profile database of the resolved SITemplate. When no
        /// SITemplate is found the response is returned untouched, with no status or message set.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetServerDateTime(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strDecryptRequest = DecryptData(strRequest);
                // The value under key 397 is read into the exchange variable and passed as the
                // second argument of GetOCDateTime.
                string strExchange = CommonMethods.FindValue(strDecryptRequest, 397);
                SITemplate objSi = GenericMethods.GetSITemplateObject(CommonMethods.FindValue(strDecryptRequest, 5015));
                
                

                if (objSi !=null)
                {
                    int iErrorCode = 0;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSi, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        DataSet ds = FT.TradingBL.CommonMethods.GetOCDateTime(objSi.OCProfileDBConString, strExchange);
                        // Reads only row 0, column 0. An empty result table throws
                        // IndexOutOfRangeException, which is reported through the catch below.
                        objWebResponse.ResponseString = Convert.ToString(ds.Tables[0].Rows[0][0]);
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = iErrorCode;
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the template methods, failures here add the full exception text to
                // Messages instead of a message code, and ResponseString stays empty.
                objWebResponse.Messages.Add(e.ToString());
                objWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetServerDateTime", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Returns the alert log as a DataSet holding one table named "AlertsLog". When
        /// ConfigManager.ALERT_ENGINE is 1 it reads through SetAlerts.GetAlertsLog. For any other
        /// value it reads through Reports.GetNesperAlertsLog with different request keys and
        /// columns. Only the second branch also fills ResponseString with JSON.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetAlertsLog(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strDecryptRequest = DecryptData(strRequest);
                
                // The engine setting is read before the SITemplate lookup, so each branch resolves
                // its own SITemplate and session independently.
                if (ConfigManager.ALERT_ENGINE == 1)
                {
                    string strSession = CommonMethods.FindValue(strDecryptRequest, 397);
                    string strTemplateId = CommonMethods.FindValue(strDecryptRequest, 5015);
                    SITemplate objSi = GenericMethods.GetSITemplateObject(strTemplateId);
                    if (objSi != null)
                    {
                        int iErrorCode = 0;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSi, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            FT.TradingBL.SetAlerts objSetAlerts = new FT.TradingBL.SetAlerts();
                            DataSet dsTemp = new DataSet();
                            DataTable dtTemp = new DataTable();
                            // Copy() makes a separate table, so AddExtraAlertRows and the view
                            // projection change only this copy and not the instance returned by
                            // GetAlertsLog.
                            DataTable dt = objSetAlerts.GetAlertsLog(objSi.OMConString, strSession).Copy();
                            CommonMethods.AddExtraAlertRows(dt);
                            // ToTable(false, ...) keeps every row, duplicates included, and keeps
                            // only the four named columns in that order. A missing column name
                            // throws and ends in the catch.
                            dtTemp = dt.DefaultView.ToTable(false, "Scrip Description", "Alert Condition", "TriggeredTime", "SetTime");
                            dtTemp.TableName = "AlertsLog";
                            dsTemp.Tables.Add(dtTemp);
                            objWebResponse.ResponseObject = dsTemp;
                        }
                        else
                        {
                            objWebResponse.ResponseStatus = false;
                            objWebResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
                else
                {
                    string strMSID = CommonMethods.FindValue(strDecryptRequest, 67);
                    string strMarketType = CommonMethods.FindValue(strDecryptRequest, 397);
                    string strExchange = CommonMethods.FindValue(strDecryptRequest, 396);
                    string strTemplateId = CommonMethods.FindValue(strDecryptRequest, 5015);
                    SITemplate objSi = GenericMethods.GetSITemplateObject(strTemplateId);
                    if (objSi != null)
                    {
                        int iErrorCode = 0;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSi, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            DataSet dsTemp = new DataSet();
                            DataTable dtTemp = new DataTable();
                            DataTable dt = Reports.GetNesperAlertsLog(objSi.OMConString, strMSID, strExchange, strMarketType).Copy();
                            CommonMethods.AddExtraNesperAlertRows(dt);
                            // This branch projects five columns spelled with spaces ("Triggered
                            // Time", "Set Time") plus "Remarks", whereas the other branch uses
                            // "TriggeredTime" and "SetTime". Clients must handle both layouts.
                            dtTemp = dt.DefaultView.ToTable(false, "Scrip Description", "Alert Condition", "Triggered Time", "Set Time", "Remarks");
                            dtTemp.TableName = "AlertsLog";
                            dsTemp.Tables.Add(dtTemp);
                            objWebResponse.ResponseObject = dsTemp;
                            objWebResponse.ResponseString = CommonMethods.GetJSONString(dsTemp);
                        }
                        else
                        {
                            objWebResponse.ResponseStatus = false;
                            objWebResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                objWebResponse.Messages.Add(e.ToString());
                objWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAlertsLog", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Works like GetAlertsLog but restricts the log to a caller-supplied set of scrips. The
        /// set arrives under key 1111 and is turned into an XML fragment that is passed to the data
        /// call in both engine branches. The XML is built before the engine choice and the session
        /// check.
        /// </summary>
        public static NetNetSL.WebGenericResponse GetAlertsLogSS(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            try
            {
                string strDecryptRequest = DecryptData(strRequest);

                string strScrips = CommonMethods.FindValue(strDecryptRequest, 1111);
                string strScripXML = "<SDS>";

                // Entries are '#'-separated and each holds two '$'-separated values. "101$5#202$7"
                // becomes "<SDS><SD MSID='101' TN='5' /><SD MSID='202' TN='7' /></SDS>", and an
                // empty value gives "<SDS></SDS>".
                if (strScrips != string.Empty)
                {
                    foreach (string split in strScrips.Split(Convert.ToChar("#")))
                    {
                        string[] splitsplit = split.Split(Convert.ToChar("$"));
                        // An entry without '$' has only one part, so splitsplit[1] throws
                        // IndexOutOfRangeException and the whole request fails through the catch.
                        strScripXML += "<SD MSID='" + splitsplit[0] + "' TN='" + splitsplit[1] + "' />";
                    }
                }

                strScripXML += "</SDS>";

                // Same split as in GetAlertsLog. The engine branch passes the value under key 397
                // and the XML to SetAlerts.GetAlertsLogSS and returns only the DataSet.
                if (ConfigManager.ALERT_ENGINE == 1)
                {
                    string strSession = CommonMethods.FindValue(strDecryptRequest, 397);
                    string strTemplateId = CommonMethods.FindValue(strDecryptRequest, 5015);
                    SITemplate objSi = GenericMethods.GetSITemplateObject(strTemplateId);
                    if (objSi != null)
                    {
                        int iErrorCode = 0;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSi, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            FT.TradingBL.SetAlerts objSetAlerts = new FT.TradingBL.SetAlerts();
                            DataSet dsTemp = new DataSet();
                            DataTable dtTemp = new DataTable();
                            DataTable dt = objSetAlerts.GetAlertsLogSS(objSi.OMConString, strSession, strScripXML).Copy();
                            CommonMethods.AddExtraAlertRows(dt);
                            dtTemp = dt.DefaultView.ToTable(false, "Scrip Description", "Alert Condition", "TriggeredTime", "SetTime");
                            dtTemp.TableName = "AlertsLog";
                            dsTemp.Tables.Add(dtTemp);
                            objWebResponse.ResponseObject = dsTemp;
                        }
                        else
                        {
                            objWebResponse.ResponseStatus = false;
                            objWebResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
                else
                {
                    // The key mapping differs from GetAlertsLog's second branch: here key 67 feeds
                    // the market type argument and key 397 feeds the WTDetails argument.
                    string strMarketType = CommonMethods.FindValue(strDecryptRequest, 67);
                    string strExchange = CommonMethods.FindValue(strDecryptRequest, 396);
                    string WTDetails = CommonMethods.FindValue(strDecryptRequest, 397);
                    string strTemplateId = CommonMethods.FindValue(strDecryptRequest, 5015);
                    SITemplate objSi = GenericMethods.GetSITemplateObject(strTemplateId);
                    if (objSi != null)
                    {
                        int iErrorCode = 0;
                        if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSi, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                        {
                            DataSet dsTemp = new DataSet();
                            DataTable dtTemp = new DataTable();
                            DataTable dt = Reports.GetNesperAlertsLogSS(objSi.OMConString, strMarketType, strExchange, WTDetails, strScripXML).Copy();
                            CommonMethods.AddExtraNesperAlertRows(dt);
                            dtTemp = dt.DefaultView.ToTable(false, "Scrip Description", "Alert Condition", "Triggered Time", "Set Time", "Remarks");
                            dtTemp.TableName = "AlertsLog";
                            dsTemp.Tables.Add(dtTemp);
                            objWebResponse.ResponseObject = dsTemp;
                            objWebResponse.ResponseString = CommonMethods.GetJSONString(dsTemp);
                        }
                        else
                        {
                            objWebResponse.ResponseStatus = false;
                            objWebResponse.ResponseCode = iErrorCode;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                objWebResponse.Messages.Add(e.ToString());
                objWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "GetAlertsLog", e);
            }
            return objWebResponse;
        }

        /// <summary>
        /// Creates an alert. With ALERT_ENGINE 1 it builds a SetAlerts object from the request,
        /// numbers it, stores it and writes it to the alert queue. Otherwise it hands the request
        /// to SetAlerts.PerformNesperAlertAction with action code 1. Only the first branch puts a
        /// value in ResponseString: the alert number.
        /// </summary>
        public static NetNetSL.WebGenericResponse AddAlert(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            string strTemp = string.Empty;
            try
            {
                string strDecryptRequest = DecryptData(strRequest);
                // These reads use CommonMethods.FindVal rather than the FindValue used by the
                // methods above. The value under key 5016 is passed later as the local address
                // argument of the queue write or the action call.
                string strLocalAddr = CommonMethods.FindVal(strDecryptRequest, 5016);
                string strSessionId = CommonMethods.FindVal(strDecryptRequest, 397);
                string strMarketType = CommonMethods.FindVal(strDecryptRequest, 67);
                string strTemplateId = CommonMethods.FindVal(strDecryptRequest, 5015);
                SITemplate objSi = GenericMethods.GetSITemplateObject(strTemplateId);

                if (objSi != null)
                {
                    int iErrorCode = 0;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSi, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        if (ConfigManager.ALERT_ENGINE == 1)
                        {
                            FT.TradingBL.SetAlerts objAlerts = CommonMethods.FormSetAlertsObject(strSessionId,
                                                                                                    strMarketType,
                                                                                                    strDecryptRequest);
                            // The value from Reports.GetMaxAlertNo is kept as text in strTemp for
                            // the response and converted to Int64 for the new alert. A value that
                            // does not parse as Int64 throws before anything is inserted.
                            strTemp = Convert.ToString(Reports.GetMaxAlertNo(strSessionId, objSi.OMConString));
                            objAlerts.AlertNumber = Convert.ToInt64(strTemp);
                            // The number must be assigned before the insert and the queue write,
                            // since both run on the same object. If the insert throws, the queue
                            // write is skipped, but strTemp already holds the number and is still
                            // returned.
                            objAlerts.InsertAlertIntoDB(objSi.OMConString);
                            objAlerts.WriteIntoAlertQueue(ConfigManager.ALERT_MSMQ_PATH, strLocalAddr);
                        }
                        else
                        {
                            // Here FindVal is called with the key as a string ("396") rather than
                            // an int.
                            string strExchange = CommonMethods.FindVal(strDecryptRequest, 396.ToString());
                            FT.TradingBL.SetAlerts.PerformNesperAlertAction(strSessionId,
                                                                            objSi.OMConString,
                                                                            strMarketType,
                                                                            strExchange,
                                                                            strDecryptRequest,
                                                                            strLocalAddr,
                                                                            1);
                        }
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = iErrorCode;
                    }
                }
            }
            catch (Exception e)
            {
                objWebResponse.Messages.Add(e.ToString());
                objWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "AddAlert", e);
            }
            // Assigned after the catch, so a failure after GetMaxAlertNo still returns that number
            // along with the exception text in Messages.
            objWebResponse.ResponseString = strTemp;
            return objWebResponse;
        }

        /// <summary>
        /// Changes an existing alert. With ALERT_ENGINE 1 the alert number comes from the request,
        /// and the record is updated in the database and written to the queue. Otherwise the
        /// request's parameters are checked against the stored predefined id, and the result
        /// chooses between one PerformNesperAlertAction call and a pair of calls. No ResponseString
        /// is set on any path.
        /// </summary>
        public static NetNetSL.WebGenericResponse UpdateAlert(string strRequest, string strOCToken, bool EncOCToken, Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            NetNetSL.WebGenericResponse objWebResponse = new NetNetSL.WebGenericResponse();
            string strTemp = string.Empty;
            try
            {
                string strDecryptRequest = DecryptData(strRequest);
                string strLocalAddr = CommonMethods.FindVal(strDecryptRequest, 5016);
                string strSessionId = CommonMethods.FindVal(strDecryptRequest, 397);
                string strMarketType = CommonMethods.FindVal(strDecryptRequest, 67);
                string strTemplateId = CommonMethods.FindVal(strDecryptRequest, 5015);
                SITemplate objSi = GenericMethods.GetSITemplateObject(strTemplateId);
                if (objSi != null)
                {
                    int iErrorCode = 0;
                    if (NetNetSession.CheckAndUpdateWCFSession(strOCToken, objSi, EncOCToken, ReqProduct, strOCTransactionId, out iErrorCode))
                    {
                        if (ConfigManager.ALERT_ENGINE == 1)
                        {
                            // The alert number is read under the text key "Alert Number", not a
                            // numeric key, and Convert.ToInt64 below throws when it is missing or
                            // not numeric, before any update runs.
                            strTemp = CommonMethods.FindVal(strDecryptRequest, "Alert Number");
                            FT.TradingBL.SetAlerts objAlerts = CommonMethods.FormSetAlertsObject(strSessionId,
                                                                                            strMarketType,
                                                                                            strDecryptRequest
                                                                                            );
                            objAlerts.AlertNumber = Convert.ToInt64(strTemp);
                            objAlerts.UpdateAlertIntoDB(objSi.OMConString);
                            objAlerts.WriteIntoAlertQueue(ConfigManager.ALERT_MSMQ_PATH, strLocalAddr);
                        }
                        else
                        {
                            string strExchange = CommonMethods.FindVal(strDecryptRequest, 396);
                            FT.TradingBL.SetAlerts objSetAlert = new FT.TradingBL.SetAlerts();

                            // Each Convert.ToInt32 throws on an empty or non-numeric value, which
                            // sends the request to the catch before any alert action is taken.
                            int iParam1 = Convert.ToInt32(CommonMethods.FindVal(strDecryptRequest, "Param1"));
                            int iParam2 = Convert.ToInt32(CommonMethods.FindVal(strDecryptRequest, "Param2"));
                            int iOperator = Convert.ToInt32(CommonMethods.FindVal(strDecryptRequest, "Operator"));
                            int iPreDefine = Convert.ToInt32(CommonMethods.FindVal(strDecryptRequest, "PredefinedId"));


                            // Takes nPredefinedId from the first row returned for the Param1,
                            // Param2 and Operator combination. An empty result throws
                            // IndexOutOfRangeException and no action is performed.
                            int iCheckConditionVal = Convert.ToInt32(objSetAlert.GetPreDefinedIds(objSi.OMConString, iParam1, iParam2, iOperator).Rows[0]["nPredefinedId"].ToString());

                            // The single call with action code 2 is made only when the request's
                            // PredefinedId equals the looked-up id and Param2 is exactly 24. Any
                            // other combination takes the two-call path.
                            if (iPreDefine == iCheckConditionVal && iParam2 == 24)
                            {
                                // Should modify the alert
                                FT.TradingBL.SetAlerts.PerformNesperAlertAction(strSessionId,
                                                                            objSi.OMConString,
                                                                            strMarketType,
                                                                            strExchange,
                                                                            strDecryptRequest,
                                                                            strLocalAddr,
                                                                            2);
                            }
                            else
                            {
                                // Action code 4 runs first and action code 1 second, both with the
                                // same request. If the first call throws, the second never runs
                                // and the failure is reported in Messages.
                                FT.TradingBL.SetAlerts.PerformNesperAlertAction(strSessionId,
                                                                            objSi.OMConString,
                                                                            strMarketType,
                                                                            strExchange,
                                                                            strDecryptRequest,
                                                                            strLocalAddr,
                                                                            4);

                                FT.TradingBL.SetAlerts.PerformNesperAlertAction(strSessionId,
                                                                            objSi.OMConString,
                                                                            strMarketType,
                                                                            strExchange,
                                                                            strDecryptRequest,
                                                                            strLocalAddr,
                                                                            1);
                            }
                        }
                    }
                    else
                    {
                        objWebResponse.ResponseStatus = false;
                        objWebResponse.ResponseCode = iErrorCode;
                    }
                }
            }
            catch (Exception e)
            {
                objWebResponse.Messages.Add(e.ToString());
                objWebResponse.ResponseStatus = false;
                ErrorLogInfo.WriteWCFErrorLog("DataFetcher.cs", "UpdateAlert", e);
            }
            return objWebResponse;
        }
    }
}
