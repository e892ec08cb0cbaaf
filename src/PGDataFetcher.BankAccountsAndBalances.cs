/*
 * Serves payment-gateway lookups for a caller that sends one '|'-delimited request string. Each
 * public handler splits that string by position, checks the session through NetNetSession, runs
 * stored procedures through the Enterprise Library Database factory and returns a
 * WebGenericResponse. Any exception inside the try block becomes a failure message. The balance
 * handler takes one of two paths. For two bank ids it sends a request through a bank-specific
 * request class, then polls the database for the reply and combines it with funds-view and release
 * amounts to get a withdrawable figure. For every other bank it POSTs a form to a URL read from
 * the database and parses a '|'-delimited reply. The private helpers check link status, compute
 * deposit and hold amounts, total today's releases and build the default-bank string used by the
 * gateway list.
 */
using System;
using System.Data;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.Data;

using FT.Constant;
using NetNetSL;

using FT.GenericDBManipulation;
using FT.GenericBL;
using FT.PaymentGateway.PG;
using System.Text;

using FT.TradingBL;
using System.Net;
using MSMQHandler;
using System.Runtime.CompilerServices;
using System.IO;
using System.Security.Cryptography;
using HtmlAgilityPack;
using Newtonsoft.Json;
using NetNetSL.model;
using FT.SIDataContracts;


namespace WEBBL
{
    public partial class PGDataFetcher
    {
        /// <summary>
        /// Returns the user's accounts at one bank as a single-table DataSet, with a placeholder
        /// row first. Fields are read by position: 0 user, 1 group, 2 sender, 3 key, 4 flag, 5
        /// session-expired flag, 6 app type, 7 module, 8 bank id, 9 banking option, and 10 an
        /// optional domain. These fields are parsed before the try block, so a request with fewer
        /// than ten fields throws to the caller instead of returning a failure response.
        /// </summary>
        public static WebGenericResponse GetBankAccountList(string strRequest,string strOCToken, bool EncOCToken,FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oResponse = new WebGenericResponse();
            string strUserId, strGroupId, strSenderId, strEncKey, strAppType, strFromModule, strBankId,strBankingOption;
            string[] strData = strRequest.Split(Convert.ToChar("|"));
            strUserId = strData[0];
            strGroupId = strData[1];
            strSenderId = strData[2];
            strEncKey = strData[3];
            // The result is discarded, but Convert.ToBoolean still throws FormatException for text
            // other than "true"/"false" (any case), and it does so outside the try.
            Convert.ToBoolean(strData[4]);
            bool bSessionExp = Convert.ToBoolean(strData[5]);
            strAppType = strData[6];
            strFromModule = strData[7];
            strBankId = strData[8];
            strBankingOption = strData[9];
            string sOCDomain = string.Empty;
            // Index 10 is optional. When it is absent the session check receives an empty domain.
            if (strData.Length > 10)
            {
                sOCDomain = strData[10];
            }
            int nStatus = 0;
            try
            {
                int nResponseCode;
                //Validate session here
                SITemplate SITemplate = GenericMethods.GetSITemplateObject(strAppType);
                // On a failed session check the response carries only the check's response code
                // and a false status. No database call is made.
                if (!NetNetSession.CheckAndUpdatRestSession(strOCToken, SITemplate, EncOCToken, ReqProduct, strOCTransactionId, false, string.Empty, out nResponseCode, strUserId, strGroupId, sOCDomain, bSessionExp))
                {
                    oResponse.ResponseStatus = false;
                    oResponse.ResponseCode = nResponseCode;
                    return oResponse;
                }



                DataSet dsBankDetailList;
                string strConString = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database DB = DatabaseFactory.CreateDatabase(strConString);
                dsBankDetailList = new DataSet();
                // Arguments go to the procedure positionally, in the order user, bank, group.
                dsBankDetailList = DB.ExecuteDataSet("stp_GetUserBankDetailsForPG", strUserId, strBankId, strGroupId);
                // A null DataSet sets nStatus to 1, which skips all the building below. The
                // response is then returned without this method setting any status or message on
                // it.
                if (dsBankDetailList == null)
                {
                    nStatus = 1;
                }

                if (nStatus == 0)//If all okay proceed
                {
                    // A DataSet with no tables makes Tables[0] throw, which the outer catch
                    // reports as the generic failure.
                    if (dsBankDetailList != null && dsBankDetailList.Tables[0].Rows.Count > 0)
                    {
                        DataView dvfilter = dsBankDetailList.Tables[0].DefaultView;
                        // Keeps rows whose nProductCode equals the requested module or the literal
                        // '0'. The module text is placed inside the filter expression as given.
                        dvfilter.RowFilter = "nProductCode in ('" + strFromModule + "', '0')";
                        // The distinct flag collapses repeated account/customer pairs. An account
                        // listed under both the module and '0' therefore appears only once.
                        DataTable dtBankDetailList = dvfilter.ToTable(true, "sAccountNo", "sCustomerId");

                        DataTable dtfinal = new DataTable();
                        dtfinal.Columns.Add(new DataColumn("sAccountNoCustId", typeof(string)));
                        dtfinal.Columns.Add(new DataColumn("sAccountNo", typeof(string)));

                        DataRow dr = null;

                        foreach (DataRow drrecord in dtBankDetailList.Rows)
                        {
                            dr = dtfinal.NewRow();
                            // The value the caller submits pairs account and customer with the
                            // "#^#" separator, for example "1234567890#^#C01". The display column
                            // is filled separately below.
                            dr["sAccountNoCustId"] = Convert.ToString(drrecord["sAccountNo"]) + "#^#" + Convert.ToString(drrecord["sCustomerId"]);
                            // With the DIRECT option, every character except the last four is
                            // replaced with 'X', so "1234567890" displays as "XXXXXX7890". An
                            // account shorter than four characters makes the count negative and
                            // Substring throw, which ends in the generic failure response.
                            if (strBankingOption=="DIRECT")
                            {
                                int iAccountNoCount=0;
                                iAccountNoCount = Convert.ToString(drrecord["sAccountNo"]).Length - 4;
                                string strAccountNoHide = string.Empty;

                                for (int i=0;i< iAccountNoCount;i++)
                                {
                                    strAccountNoHide += "X";
                                }
                                strAccountNoHide += Convert.ToString(drrecord["sAccountNo"]).Substring(iAccountNoCount, 4);
                                dr["sAccountNo"] = strAccountNoHide;
                            }
                            else
                            {
                                // Any other banking option shows the account number unmasked.
                                dr["sAccountNo"] = Convert.ToString(drrecord["sAccountNo"]);
                            }
                           
                            dtfinal.Rows.Add(dr);
                        }

                        //Add Default value in first index
                        DataRow drAccountList = dtfinal.NewRow();
                        // Both columns hold the same placeholder text, so the list begins with
                        // "Select Bank Account" whatever rows follow.
                        drAccountList.ItemArray = new string[] { "Select Bank Account", "Select Bank Account" };
                        // The placeholder is inserted after all real rows have been added, so
                        // index 0 holds the placeholder rather than the first account.
                        dtfinal.Rows.InsertAt(drAccountList, 0);

                        DataSet dsfinal = new DataSet();
                        dsfinal.Tables.Add(dtfinal);

                        oResponse.ResponseString = "success";
                        oResponse.ResponseObject = dsfinal;
                        oResponse.ResponseStatus = true;

                    }
                    else
                    {
                        // This branch depends only on the unfiltered procedure result. If rows
                        // exist but the module filter removes all of them, the call still succeeds
                        // with only the placeholder row.
                        oResponse.ResponseStatus = false;
                        oResponse.ResponseString = "Bank account does not exist for selected bank";
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Covers database errors, too short account numbers and the missing-table case.
                // The exception goes to the WCF error log.
                oResponse.ResponseStatus = false;
                oResponse.ResponseString = "Failed to get bank account number list";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetBankAccountList", ex);
            }
            return oResponse;
        }
        /// <summary>
        /// Builds the gateway drop-down for a product and adds the user's default bank as a second
        /// table. Unlike the account list, this handler uses the WCF session check, which takes no
        /// user, group or domain arguments. Field 7 serves as both the module and the product code.
        /// </summary>
        public static WebGenericResponse GetGatewayListForSelectedProduct(string strRequest, string strOCToken, bool EncOCToken,FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oResponse = new WebGenericResponse();
            string[] strData = strRequest.Split(Convert.ToChar("|"));
            string strDepLoginId = string.Empty;
            string strUserId, strGroupId, strSenderId, strEncKey, strAppType, strFromModule, strProduct;
            DataSet dsdebitcardAc = new DataSet();
            strUserId = strData[0];
            strGroupId = strData[1];
            strSenderId = strData[2];
            strEncKey = strData[3];
            Convert.ToBoolean(strData[4]);
            Convert.ToBoolean(strData[5]);
            strAppType = strData[6];
            strFromModule = strData[7];
            // The same field 7 is read again as the product. It is later converted with
            // Convert.ToInt32, so it has to be numeric for the call to succeed.
            strProduct = strData[7];

            DataTable dtBankList = new DataTable();
            try
            {
                int nResponseCode;
                //Validate session here
                SITemplate SITemplate = GenericMethods.GetSITemplateObject(strAppType);
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, SITemplate, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    oResponse.ResponseStatus = false;
                    oResponse.ResponseCode = nResponseCode;
                    return oResponse;
                }


                string strConString = GenericConfigManager.PG_CONN_STRING;
                string strSQLParam = "Exec stp_PGGetMasterDebitCardGateway '" + strProduct + "'";

                Database DB = DatabaseFactory.CreateDatabase(strConString);
                dsdebitcardAc = DB.ExecuteDataSet("stp_PGGetMasterDebitCardGateway", strProduct);
                // Columns are added only when a table comes back. With no table, the placeholder's
                // two-value ItemArray below exceeds a zero-column table and throws, so that case
                // ends as "Failed to get gateway list".
                if (dsdebitcardAc != null && dsdebitcardAc.Tables.Count > 0)
                {
                    dtBankList.Columns.Add(new DataColumn("sBankId", typeof(string)));

                    dtBankList.Columns.Add(new DataColumn("sBankName", typeof(string)));

                    DataRow drBankList = null;
                    foreach (DataRow drrecord in dsdebitcardAc.Tables[0].Rows)
                    {
                        drBankList = dtBankList.NewRow();

                        // Six fields are packed with "#^#" in this order: master bank id, bank id,
                        // aggregator bank id, merchant id, nBlockThirdParty and nGroupId. Whoever
                        // reads the selected value must split it in the same order.
                        drBankList["sBankId"] = Convert.ToString(drrecord["sMasterBankId"]) + "#^#" + Convert.ToString(drrecord["sBankId"]) + "#^#" +
                        Convert.ToString(drrecord["sAggregatorBankId"]) + "#^#" + Convert.ToString(drrecord["sMerchantId"]) + "#^#" + Convert.ToString(drrecord["nBlockThirdParty"])+ "#^#" + Convert.ToString(drrecord["nGroupId"]);
                        // The display text comes from the mapped bank name, not from the bank id.
                        drBankList["sBankName"] = Convert.ToString(drrecord["sMappedBankName"]);
                        dtBankList.Rows.Add(drBankList);
                    }
                }



                //Add Default value in first index
                DataRow drNewBankRow = dtBankList.NewRow();
                drNewBankRow.ItemArray = new string[] { "Select Gateway", "Select Gateway" };
                // The placeholder goes to index 0 after the gateway rows are filled, as in the
                // account list.
                dtBankList.Rows.InsertAt(drNewBankRow, 0);

                DataSet dsfinal=new DataSet();
                dsfinal.Tables.Add(dtBankList.Copy());
                // The result has the form "bankId|accountNo|customerId", or "||" when no default
                // matches. A non-numeric product throws here and produces the generic failure.
                string strDefaultBank = GetDefaultBank(strUserId, strGroupId, Convert.ToInt32(strProduct));
                DataTable tblDefaultBank = new DataTable();

                // The second table has a single column and exactly one row holding the
                // default-bank string. Callers read the gateways from table 0 and this value from
                // table 1.
                tblDefaultBank.Columns.Add("PGDefaultBank");
                tblDefaultBank.Rows.Add(new String[] { strDefaultBank});
                dsfinal.Tables.Add(tblDefaultBank);

                oResponse.ResponseString = "success";
                oResponse.ResponseObject = dsfinal;
                oResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                oResponse.ResponseStatus = false;
                oResponse.ResponseString = "Failed to get gateway list";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetGatewayListForSelectedProduct", ex);
            }
            return oResponse;
        }
        /// <summary>
        /// Returns the balances for one bank as "blocked|available|ledger|withdrawable" in
        /// ResponseString. Field 8 is the bank id and field 9 is the integration type handed to the
        /// bank request classes. A failure sets ResponseStatus false and leaves a message in
        /// ResponseString.
        /// </summary>
        public static WebGenericResponse GetBalanceForSelectedProduct(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oResponse = new WebGenericResponse();
            string[] strData = strRequest.Split(Convert.ToChar("|"));
            string strDepLoginId = string.Empty;
            string strUserId, strGroupId, strSenderId, strEncKey, strAppType, strFromModule, strBankId, strBankIntegrationType;
            // Only the upper-cased value "INDIAN" selects the custom provider below. Any other
            // setting formats with the current culture.
            string sPGSepAmount = FT.GenericBL.PGConfigManager.PG_SEPERATOR_AMOUNT.ToUpper();
            string sAmountFormat = "0.00";
            DataSet dsdebitcardAc = new DataSet();
            SITemplate SITemplate;
            NumberFormatInfo provider = new NumberFormatInfo();
            // Group sizes of 3 then 2 matter only for patterns that contain group separators. The
            // "0.00" pattern has none, so with this invariant-style provider an amount such as
            // 1234567.5 prints as "1234567.50" with a '.' decimal point.
            provider.NumberGroupSizes = new int[] { 3, 2 };
            strUserId = strData[0];
            strGroupId = strData[1];
            strSenderId = strData[2];
            strEncKey = strData[3];
            Convert.ToBoolean(strData[4]);
            Convert.ToBoolean(strData[5]);
            strAppType = strData[6];
            strFromModule = strData[7];
            strBankId = strData[8];
            strBankIntegrationType = strData[9];
            try
            {
                int nResponseCode;
                //Validate session here
                SITemplate = GenericMethods.GetSITemplateObject(strAppType);
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, SITemplate, EncOCToken, ReqProduct, strOCTransactionId, out nResponseCode))
                {
                    oResponse.ResponseStatus = false;
                    oResponse.ResponseCode = nResponseCode;
                    return oResponse;
                }

                double dblLedgerBal = 0;
                double dblAvailBal = 0;
                double dblBlockedBal = 0;
                // The status is set true up front, so the HTTP path stays successful unless it
                // explicitly marks a failure.
                oResponse.ResponseStatus = true;
                {
                    double dblWithdrawableBal = 0;
                    double dblReleaseAmount = 0;
                    // These two bank ids go through the database-mediated request and polling
                    // path. Every other id goes to the HTTP form POST in the else branch.
                    if (strBankId == "BOB" || strBankId == "AXISHOLD")
                    {
                        // Index 0 is "true" or "false", index 1 is the message shown when the link
                        // is down, and index 2 is a message mode.
                        string[] strCheckTCP = CheckBOBTCPConnection(strBankId);
                        if (strCheckTCP[0] == "true")
                        {
                            // The reference is "BI" followed by ten digits in MMyyHHmmss form. It
                            // tags the outgoing request and is the key the polling procedure looks
                            // up.
                            string strTxnReference = "BI" + DateTime.Now.ToString("MMyyHHmmss");

                            if (strBankId == "BOB")
                            {
                                BOBPGRequest objBOBPGRequest = new BOBPGRequest();
                                // Hands the request, tagged with strTxnReference, to the
                                // bank-specific sender. The reply is not read here but picked up
                                // by the polling loop below.
                                objBOBPGRequest.SendDataToBOBAndUpdatedinDB(strBankId, strTxnReference,
                                   strUserId, strGroupId, 1, strBankIntegrationType, 0, 0, false, "", strUserId);
                            }
                            else if (strBankId == "AXISHOLD")
                            {
                                AXISPGRequest objAXISPGRequest = new AXISPGRequest();
                                objAXISPGRequest.SendDataToAXISAndUpdatedinDB(strBankId, strTxnReference,
                                    strUserId, strGroupId, 1, strBankIntegrationType, 0, 0, false, "", strUserId, "");
                            }

                            // Polls up to nTimer times and sleeps the configured interval after
                            // every pass that does not break. The worst-case wait is about nTimer
                            // × interval. A count of zero skips polling and leaves the preset
                            // failure.
                            int nTimer = FT.GenericBL.PGConfigManager.PG_BOB_REQUEST_DBPOLL_COUNT;
                            Database db = DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.PG_CONN_STRING);
                            DataSet dsBOBReqProcessed = new DataSet();
                            // The failure is preset, so running out of polls without a reply
                            // returns "Unable to process your request".
                            oResponse.ResponseStatus = false;
                            oResponse.ResponseString = "Unable to process your request";
                            for (int i = 1; i <= nTimer; i++)
                            {
                                // Only row 0 is read. A table with no rows makes Rows[0] throw,
                                // and the outer catch turns that into the generic failure.
                                dsBOBReqProcessed = db.ExecuteDataSet("stp_PGCheckIfBOBRequestProcessed", strBankId, strTxnReference, strUserId, strGroupId, 1, true);
                                if (dsBOBReqProcessed != null && dsBOBReqProcessed.Tables.Count > 0)
                                {
                                    // A false link status stops polling at once with a failure. A
                                    // true status without bResponseRecd keeps polling.
                                    if (Convert.ToBoolean(dsBOBReqProcessed.Tables[0].Rows[0]["bBOBTCPStatus"]))
                                    {
                                        if (Convert.ToBoolean(dsBOBReqProcessed.Tables[0].Rows[0]["bResponseRecd"]))
                                        {
                                            // The stored amounts are divided by 100, so 123456
                                            // becomes 1234.56. The same scaling applies to the
                                            // available and blocked amounts.
                                            dblLedgerBal = Convert.ToDouble(dsBOBReqProcessed.Tables[0].Rows[0]["nLedgerBalance"]) / 100;
                                            dblAvailBal = Convert.ToDouble(dsBOBReqProcessed.Tables[0].Rows[0]["nAvailBalance"]) / 100;
                                            dblBlockedBal = Convert.ToDouble(dsBOBReqProcessed.Tables[0].Rows[0]["nBlockedAmt"]) / 100;
                                            if (strBankId == "BOB")
                                            {
                                                // For BOB the ledger figure is replaced by available
                                                // plus blocked, for example 1000.00 + 250.00 =
                                                // 1250.00.
                                                dblLedgerBal = dblAvailBal + dblBlockedBal;
                                            }

                                            // The returned text must have at least two '|' parts.
                                            // Part 0 is parsed as the balance and part 1 as the
                                            // long passed to the funds-view helper as its
                                            // periodicity filter.
                                            string strBalanceAmount = GetBalanceAmount(Convert.ToInt32(strFromModule), strUserId, strGroupId, strEncKey, SITemplate);
                                            double dblBalance = Convert.ToDouble(strBalanceAmount.Split(new char[] { '|' })[0]);
                                            double dblCashDeposit = 0;
                                            // Arguments map by position: an empty user code,
                                            // strSenderId as the group code and strEncKey as the
                                            // manager version. This helper rethrows its
                                            // exceptions, so a failure here ends in the outer
                                            // catch.
                                            DataTable dtDepositAndHold = GetDepositAndHoldAmtFromFundsView(strUserId, strGroupId, "", strSenderId, strEncKey,
                                                SITemplate.OMConString, SITemplate.RMSMsmqpath, Convert.ToInt64(strBalanceAmount.Split(new char[] { '|' })[1]), SITemplate.OCType);
                                            if (dtDepositAndHold != null && dtDepositAndHold.Rows.Count > 0)
                                            {
                                                dblCashDeposit = Convert.ToDouble(dtDepositAndHold.Rows[0]["dblCashDeposit"]);
                                                // For AXISHOLD, the blocked amount from the bank
                                                // reply is overridden by the net hold amount
                                                // computed from the funds view.
                                                if (strBankId == "AXISHOLD")
                                                {
                                                    dblBlockedBal = Convert.ToDouble(dtDepositAndHold.Rows[0]["dblNetHoldAmount"]);
                                                }
                                            }

                                            dblReleaseAmount = GetTodaysReleasableAmount(strUserId, strGroupId, strBankId);
                                            // If the cash deposit is below today's releases, the
                                            // whole balance counts as withdrawable. Otherwise the
                                            // deposit is taken off and the releases added back.
                                            // For example, balance 10000, deposit 3000 and release
                                            // 1000 give 8000, while deposit 500 and release 1000
                                            // give 10000.
                                            if (dblCashDeposit - dblReleaseAmount < 0)
                                            {
                                                dblWithdrawableBal = dblBalance;
                                            }
                                            else
                                            {
                                                dblWithdrawableBal = dblBalance - dblCashDeposit + dblReleaseAmount;
                                            }
                                            // Negative results are clamped to zero.
                                            dblWithdrawableBal = dblWithdrawableBal < 0 ? 0 : dblWithdrawableBal;

                                            ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs - GetBalanceForSelectedProduct: Amount --> Ledger Balance = " + dblLedgerBal +
                                                " :: Available Balance = " + dblAvailBal + " :: Blocked Amount = " + dblBlockedBal);
                                            // A successful read breaks out before the sleep, so no
                                            // extra wait follows a reply.
                                            oResponse.ResponseStatus = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        oResponse.ResponseStatus = false;
                                        oResponse.ResponseString = "Unable to process your request";
                                        break;
                                    }
                                }
                                // This runs after passes where no table came back or the reply had
                                // not arrived yet.
                                System.Threading.Thread.Sleep(FT.GenericBL.PGConfigManager.PG_BOB_REQUEST_SLEEP_INTERVAL);
                            }
                        }
                        else
                        {
                            //TCP Link failed
                            oResponse.ResponseStatus = false;
                            // The link-check message from the database is passed back to the
                            // caller as the response text.
                            oResponse.ResponseString = strCheckTCP[1];
                        }
                    }
                    else
                    {
                        string strConString = GenericConfigManager.PG_CONN_STRING;
                        Database DB = DatabaseFactory.CreateDatabase(strConString);

                        // The first row's URL is used. A missing table or row throws, and the
                        // outer catch handles it.
                        dsdebitcardAc = DB.ExecuteDataSet("stp_GetActiveBankDetails", strBankId);
                        string sURL = Convert.ToString(dsdebitcardAc.Tables[0].Rows[0]["sBankURL"]);

                        // This is a form-encoded body. The user id goes in as blockAcid, and the
                        // reason code and server name come from configuration.
                        string Params = "Action.SIB.BalInquiry.Init=Y&AppSignonBankId=059&AppType=corporate&CorporateSignonLangId=001&vFlg=N&" +
                                     "blockAcid=" + strUserId + "&blockReasonCode=" + FT.GenericBL.PGConfigManager.SIB_BLKREASON_CODE + "&servName=" + FT.GenericBL.PGConfigManager.SIB_SERVER_NAME;

                        ErrorLogInfo.WriteInfoLog("SIB Check Balance Request --> " + sURL + "?" + Params);

                        WebProxy proxyObject = null;
                        // A proxy is used only when a proxy IP is configured. Its credentials are
                        // registered for Basic authentication at the proxy's own address.
                        if (FT.GenericBL.PGConfigManager.PG_PROXY_IP.Trim() != string.Empty)
                        {
                            NetworkCredential objNetworkCredentials = new NetworkCredential(FT.GenericBL.PGConfigManager.PG_PROXY_USERNAME, FT.GenericBL.PGConfigManager.PG_PROXY_PWD);

                            ErrorLogInfo.WriteInfoLog("SIB Check Balance Request --> " + sURL + "?" + Params);
                            proxyObject = new WebProxy(FT.GenericBL.PGConfigManager.PG_PROXY_IP, Convert.ToInt32(FT.GenericBL.PGConfigManager.PG_PROXY_PORT));
                            Uri newUri = proxyObject.Address;
                            CredentialCache objNetCache = new CredentialCache();
                            objNetCache.Add(newUri, "Basic", objNetworkCredentials);
                            proxyObject.Credentials = objNetCache;
                        }

                        string StrResponse = string.Empty;
                        HttpWebResponse objResponse = null;
                        HttpWebRequest objWebRequest = null;

                        //To deal with SSL certificate error start
                        ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(CustomCertificateValidation);
                        ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(CustomCertificateValidation);
                        ServicePointManager.Expect100Continue = true;
                        // Pins the process-wide protocol to TLS 1.2 for all later
                        // ServicePointManager connections, not only this one.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        ServicePointManager.DefaultConnectionLimit = 9999;
                        // The URL is given a trailing '?', but the parameters travel in the POST
                        // body rather than in the query string.
                        sURL = sURL.EndsWith("?") ? sURL : sURL + "?";
                        objWebRequest = (HttpWebRequest)HttpWebRequest.Create(sURL);
                        objWebRequest.Method = "POST";
                        objWebRequest.ContentType = "application/x-www-form-urlencoded";
                        if (proxyObject != null)
                        {
                            objWebRequest.Proxy = proxyObject;
                        }
                        try
                        {
                            ASCIIEncoding encoding = new ASCIIEncoding();
                            // The body bytes come from UTF-8 encoding of the parameter string, and
                            // their length is written as the full count.
                            byte[] data = Encoding.UTF8.GetBytes(Params);
                            objWebRequest.GetRequestStream().Write(data, 0, data.Length);
                            // GetResponse throws WebException for protocol error statuses. The
                            // inner catch logs it and returns the generic failure.
                            objResponse = (HttpWebResponse)objWebRequest.GetResponse();

                            // Any status other than 200 leaves StrResponse empty. The split then
                            // yields "" as the code, which falls into the failure branch.
                            if (objResponse.StatusCode == HttpStatusCode.OK)
                            {
                                using (StreamReader objSR = new StreamReader(objResponse.GetResponseStream()))
                                {
                                    StrResponse = objSR.ReadToEnd();
                                    objSR.Close();
                                }
                            }

                            // A successful reply looks like "000|acid|blocked|available". For
                            // example, "000|U1|250.00|1000.00" sets blocked to 250 and available
                            // to 1000. Ledger and withdrawable stay 0 on this path.
                            string[] response = StrResponse.Split(new Char[] { '|' });
                            string resCode = string.Empty;
                            string resCode1 = response[0];
                            string blockAcid1 = string.Empty;
                            // Any code other than "000", or a reply with three or fewer parts,
                            // marks the response failed with the generic message.
                            if (resCode1 == "000" && response.Length > 2)//Success Response
                            {
                                blockAcid1 = response[1];
                                dblBlockedBal = string.IsNullOrEmpty(response[2]) ?0:Convert.ToDouble(response[2]);
                                dblAvailBal = string.IsNullOrEmpty(response[3]) ? 0 : Convert.ToDouble(response[3]);
                                resCode = "resCode=" + resCode1 + "|blockacid=" + blockAcid1 + "|blockedamount=" + response[2] + "|availablebalance=" + response[3];
                            }
                            else
                            {
                                oResponse.ResponseStatus = false;
                                oResponse.ResponseString = "Unable to process your request";
                            }
                            ErrorLogInfo.WriteInfoLog("SIB Check Balance Response: " + StrResponse);
                            objResponse.Close();
                        }
                        catch (Exception exCMG)
                        {
                            // Network and parsing errors in the HTTP path are logged under this
                            // method's name and reported with the same message as other failures.
                            ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetBalanceForSelectedProduct", exCMG);
                            oResponse.ResponseStatus = false;
                            oResponse.ResponseString = "Unable to process your request";
                        }
                    }

                    string dblLedgerTxt, dblBlockedTxt, dblAvailBalTxt, dblWithdrawableTxt;
                    // All four amounts are formatted on both paths, even when the request failed.
                    if (sPGSepAmount == "INDIAN")
                    {
                        dblLedgerTxt = dblLedgerBal.ToString(sAmountFormat, provider);
                        dblBlockedTxt = dblBlockedBal.ToString(sAmountFormat, provider);
                        dblAvailBalTxt = dblAvailBal.ToString(sAmountFormat, provider);
                        dblWithdrawableTxt = dblWithdrawableBal.ToString(sAmountFormat, provider);
                    }
                    else
                    {
                        dblLedgerTxt = dblLedgerBal.ToString(sAmountFormat);
                        dblBlockedTxt = dblBlockedBal.ToString(sAmountFormat);
                        dblAvailBalTxt = dblAvailBal.ToString(sAmountFormat);
                        dblWithdrawableTxt = dblWithdrawableBal.ToString(sAmountFormat);
                    }

                    // The formatted amounts replace ResponseString only on success, so a failed
                    // call keeps its error message.
                    if (oResponse.ResponseStatus)
                    {
                        // The order is blocked, available, ledger, withdrawable, for example
                        // "250.00|1000.00|1250.00|8000.00".
                        oResponse.ResponseString = dblBlockedTxt + "|" + dblAvailBalTxt + "|" + dblLedgerTxt + "|" + dblWithdrawableTxt;

                    }
                }
            }
            catch (Exception ex)
            {
                oResponse.ResponseStatus = false;
                oResponse.ResponseString = "Unable to process your request";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetBalanceForSelectedProduct", ex);
            }
            return oResponse;
        }
        /// <summary>
        /// Returns [status, message, mode]. Status is "true" only when stp_GetManagerStatus returns
        /// sStatus "0". A successful check keeps the default message and mode "1".
        /// </summary>
        public static string[] CheckNetNetServiceConnection(string strManagerID)
        {
            string[] arrResult = new string[3];
            try
            {
                arrResult[0] = "false";
                arrResult[1] = "Error occurred, kindly try after some time";
                arrResult[2] = "1";

                DataSet dsResult = new DataSet();
                dsResult = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING)
                    .ExecuteDataSet("stp_GetManagerStatus", strManagerID);

                // A table with no rows makes Rows[0] throw. The catch then leaves "false" with the
                // default message.
                if (dsResult != null && dsResult.Tables.Count > 0 &&
                    !string.IsNullOrEmpty(Convert.ToString(dsResult.Tables[0].Rows[0]["sStatus"]))
                   && Convert.ToString(dsResult.Tables[0].Rows[0]["sStatus"]) == "0")
                {
                    arrResult[0] = "true";
                }
                // When the status is not "0", the message and mode are looked up under error code
                // "-2" from the payment-gateway database.
                if (arrResult[0] == "false")
                {
                    dsResult = new DataSet();
                    dsResult = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING)
                    .ExecuteDataSet("stp_PGBOBGetErrorCodeDetails", "-2");
                    if (dsResult != null && dsResult.Tables.Count > 0)
                    {
                        arrResult[1] = Convert.ToString(dsResult.Tables[0].Rows[0]["sErrorDesc"]);
                        arrResult[2] = Convert.ToString(dsResult.Tables[0].Rows[0]["nMessageMode"]);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "CheckNetNetServiceConnection", ex);
                arrResult[0] = "false";
            }

            return arrResult;
        }
        /// <summary>
        /// Returns [status, message, mode] for the bank's link. Index 0 is "true" when bStatus is
        /// set. The message and mode are always taken from the row, including on success.
        /// </summary>
        private static string[] CheckBOBTCPConnection(string strBankId)
        {
            string[] arrResult = new string[3];
            try
            {
                arrResult[0] = "false";
                arrResult[1] = "Error occurred, kindly try after some time";
                arrResult[2] = "1";

                DataSet dsResult = new DataSet();
                dsResult = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING)
                    .ExecuteDataSet("stp_PGBOBCheckTCPConnection", strBankId);

                // An empty table throws at Rows[0]. The catch keeps "false" and the default
                // message, and the balance path shows that message.
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    if (Convert.ToBoolean(dsResult.Tables[0].Rows[0]["bStatus"]))
                    {
                        arrResult[0] = "true";
                    }
                    arrResult[1] = Convert.ToString(dsResult.Tables[0].Rows[0]["sErrorDesc"]);
                    arrResult[2] = Convert.ToString(dsResult.Tables[0].Rows[0]["nMessageMode"]);
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "CheckBOBTCPConnection", ex);
                arrResult[0] = "false";
            }

            return arrResult;
        }

        /// <summary>
        /// Returns a table with the columns dblCashDeposit and dblNetHoldAmount, holding at most
        /// one row. It has no rows when the report request does not return "Y" or the funds view is
        /// empty. Errors are logged and rethrown to the balance handler.
        /// </summary>
        private static DataTable GetDepositAndHoldAmtFromFundsView(string sUserId, string sGroupId,
            string sUserCode, string sGroupCode, string sManagerVersion, string sOMConString, string sRMSMsmqpath,
            long intPeriodicityToReleaseFrom, int nOCType = 0)
        {
            DataTable dtValue = new DataTable();
            dtValue.Columns.Add("dblCashDeposit", typeof(double));
            dtValue.Columns.Add("dblNetHoldAmount", typeof(double));

            try
            {
                double dblCashDepositTot = 0;
                double dblFundsTransferredTodayTotal = 0;
                double dblWithdrawalAllocationTotal = 0;
                double dblNetHoldAmount = 0;

                int nMarginReportAllfunds = 2;
                int nMarketSegmentId = 0;
                // An nOCType of 1 skips the segment lookup and the wait below, and leaves the
                // market segment id at 0.
                if (nOCType != 1)
                {
                    DataView dvSegments = FT.TradingBL.Reports.GetSegmentForMarginReport(sOMConString, sUserId, sGroupId).DefaultView;
                    // Only segments whose nPeriodicity equals the value passed in are kept. The
                    // first match supplies nMarketSegmentId.
                    dvSegments.RowFilter = "nPeriodicity = " + intPeriodicityToReleaseFrom;
                    DataTable dtSegments = dvSegments.ToTable();
                    if (dtSegments != null && dtSegments.Rows.Count > 0)
                    {
                        nMarketSegmentId = Convert.ToInt32(dtSegments.Rows[0]["nMarketSegmentId"]);
                    }
                }

                // The funds view is read only when the report request returns "Y". Any other reply
                // yields an empty result table.
                if (FT.TradingBL.Reports.GenerateRMSQSReqForMarginReport(sOMConString, sUserId, sGroupId, sUserCode, sGroupCode,
                        sRMSMsmqpath, sManagerVersion, nMarginReportAllfunds, nMarginReportAllfunds + 5, nMarketSegmentId, nOCType) == "Y")
                {
                    if (nOCType != 1)
                    {
                        // Waits 500 ms before reading the funds view, except for nOCType 1.
                        System.Threading.Thread.Sleep(500);
                    }                   
                    DataTable dtMarginReport = FT.TradingBL.Reports.GetAdvancedFundsView(sOMConString, sUserId, sGroupId, intPeriodicityToReleaseFrom, "");
                    if (dtMarginReport != null && dtMarginReport.Rows.Count > 0)
                    {

                        // Rows are matched by the trimmed, upper-cased label in column 1, and the
                        // amount is read from column 2. The loop stops at the
                        // withdrawal/allocation row, so rows after it are never read. A repeated
                        // label before that point overwrites the earlier value.
                        foreach (DataRow drMarginReport in dtMarginReport.Rows)
                        {
                            if (Convert.ToString(drMarginReport[1]).Trim().ToUpper() == "CASH DEPOSIT")
                            {
                                dblCashDepositTot = Convert.ToDouble(drMarginReport[2]);

                            }
                            if (Convert.ToString(drMarginReport[1]).Trim().ToUpper() == "FUNDS TRANSFERRED TODAY")
                            {
                                dblFundsTransferredTodayTotal = Convert.ToDouble(drMarginReport[2]);

                            }
                            if (Convert.ToString(drMarginReport[1]).Trim().ToUpper() == "FUNDS WITHDRAWAL/ALLOCATION")
                            {
                                dblWithdrawalAllocationTotal = Convert.ToDouble(drMarginReport[2]);
                                break;
                            }
                        }

                        // The net hold is funds transferred today plus withdrawal/allocation,
                        // clamped at zero. For example, 5000 + (−2000) = 3000, and 1000 + (−3000)
                        // gives 0.
                        dblNetHoldAmount = dblFundsTransferredTodayTotal + dblWithdrawalAllocationTotal;

                        if (dblNetHoldAmount < 0)
                        {
                            dblNetHoldAmount = 0;
                        }

                        dtValue.NewRow();
                        // Rows.Add with values creates and appends the single result row in column
                        // order: deposit, then hold.
                        dtValue.Rows.Add(
                          dblCashDepositTot
                          , dblNetHoldAmount);

                    }
                }

                // This log line is written whether or not a row was produced, so zeros here can
                // mean the report was never read.
                ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs **PG GetDepositAndHoldAmtFromFundsView ==> Cash Deposit = " +
                    dblCashDepositTot.ToString() + " :: FTD = " + dblFundsTransferredTodayTotal.ToString() +
                    " :: FWA = " + dblWithdrawalAllocationTotal.ToString() + " :: Net Hold Amount = " + dblNetHoldAmount);
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetDepositAndHoldAmtFromFundsView", ex);
                throw;
            }

            return dtValue;
        }

        /// <summary>
        /// Returns the release amount recorded for today for this user, group and bank. Any
        /// exception is logged and the method returns 0.
        /// </summary>
        private static double GetTodaysReleasableAmount(string strUserId, string strGroupId, string strBankId)
        {
            double dblReleaseAmount = 0;
            try
            {
                // The month, day and year sit at fixed offsets 0, 3 and 6, each separated by one
                // character.
                string date = System.DateTime.Now.ToString("MM/dd/yyyy");

                int month = Convert.ToInt32(date.Substring(0, 2));
                int date2 = Convert.ToInt32(date.Substring(3, 2));
                // The date becomes the integer year × 10000 + month × 100 + day and is passed as
                // both the start and end of the range.
                long dt = ((Convert.ToInt32(date.Substring(6, 4)) * 100 + month) * 100 + date2);

                Database DB = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                dblReleaseAmount = Convert.ToDouble(DB.ExecuteScalar("stp_PGGetTodaysUploadedReleaseAmount", strUserId, strGroupId.Trim(), strBankId, dt, dt));

            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetTodaysReleasableAmount", ex);
            }
            return dblReleaseAmount;
        }

        /// <summary>
        /// Returns the id from stp_GetUniqueID called with 12, or an empty string if the call
        /// fails.
        /// </summary>
        public static string GetTransactionRefNo()
        {

            string strRefNo = string.Empty;
            try
            {
                Database DB = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING);
                strRefNo = Convert.ToString(DB.ExecuteScalar("stp_GetUniqueID", 12));

            }
            catch (Exception ex)
            {

                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetTransactionRefNo", ex);
            }
            return strRefNo;

        }

        /// <summary>
        /// Returns the broker code for the module in field 7. The optional field 8 goes to the
        /// session check in the same position that GetBankAccountList uses for its domain.
        /// </summary>
        public static WebGenericResponse GetBrokerCode( string strRequest, string strOCToken, bool EncOCToken,
            FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse oResponse = new WebGenericResponse();
            string[] strData = strRequest.Split(Convert.ToChar("|"));
            string strDepLoginId = string.Empty;
            string strUserId, strGroupId, strSenderId, strEncKey, strAppType, strFromModule, strBankId, strFinalSzOrderNo,szReturnURL;
            DataSet dsdebitcardAc = new DataSet();
            strUserId = strData[0];
            strGroupId = strData[1];
            strSenderId = strData[2];
            strEncKey = strData[3];
            Convert.ToBoolean(strData[4]);
            bool bSessionExp = Convert.ToBoolean(strData[5]);
            strAppType = strData[6];
            strFromModule = strData[7];
            strFinalSzOrderNo = string.Empty;
            if(strData.Length > 8)
            {
                strFinalSzOrderNo = strData[8];
            }
            try
            {
                int nResponseCode;
                //Validate session here
                SITemplate SITemplate = GenericMethods.GetSITemplateObject(strAppType);
                // On failure, only the session response code is returned.
                if (!NetNetSession.CheckAndUpdatRestSession(strOCToken, SITemplate, EncOCToken, ReqProduct, strOCTransactionId, false, string.Empty, out nResponseCode, strUserId, strGroupId, strFinalSzOrderNo, bSessionExp))
                {
                    oResponse.ResponseStatus = false;
                    oResponse.ResponseCode = nResponseCode;
                    return oResponse;
                }


                string strConString = GenericConfigManager.PG_CONN_STRING;
                string strSQLParam = "EXEC stp_GetPGBankBrokerCode '"+ strFromModule + "'";

                DataSet ds = null;

                Database DB = DatabaseFactory.CreateDatabase(strConString);
                ds = DB.ExecuteDataSet("stp_GetPGBankBrokerCode", strFromModule);
                

                // A null DataSet, no tables or no rows all give the same failure message as an
                // exception.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    oResponse.ResponseStatus = false;
                    oResponse.ResponseString = "Unable to fetch broker code";
                }
                else
                {
                    // Only the first row's sBrokerCode is used.
                    string strBrokerCode = ds.Tables[0].Rows[0]["sBrokerCode"].ToString();
                    oResponse.ResponseStatus = true;
                    oResponse.ResponseString = strBrokerCode;
                }
                
            }
            catch (Exception ex)
            {
                oResponse.ResponseStatus = false;
                oResponse.ResponseString = "Unable to fetch broker code";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetBrokerCode", ex);
            }
            return oResponse;
        }

        /// <summary>
        /// Returns "bankId|accountNo|customerId" when the user's default bank has a mapping entry,
        /// for example "B1|1234|C7". Otherwise it returns "||". Errors are logged and give the same
        /// empty form.
        /// </summary>
        public static string GetDefaultBank(string UserId, string GroupId,int strProduct, string BankingOption = "")
        {
            string finaldata = "";
            // This starts as "|", so the no-match result "" + "|" + "|" is "||" and still splits
            // into three parts.
            string bankidanddetails = "|";
            try
            {
                string strProc = string.Empty;
                string strConString;
                strProc = "EXEC stp_GetDefaultBankDetails '" + UserId + "', '" + GroupId + "', " + strProduct;
                DataSet dsBankDetails;
                DataTable q = new DataTable();
                DataTable sqldtBankList = new DataTable();
                strConString = GenericConfigManager.WEBADMIN_CONN_STRING;
                Database DB = DatabaseFactory.CreateDatabase(strConString);
                dsBankDetails = new DataSet();
                dsBankDetails = DB.ExecuteDataSet("stp_GetDefaultBankDetails", UserId, GroupId, strProduct);
                if (dsBankDetails != null && dsBankDetails.Tables.Count > 0)
                {
                    sqldtBankList = dsBankDetails.Tables[0];
                }


                string bankid = string.Empty;
                if (sqldtBankList != null && sqldtBankList.Rows.Count > 0)
                {
                    // Mapping is checked only when the user has a default bank row. Only the first
                    // row of that table is used.
                    DataSet dsAccountAndBankMapping = UpdateBankAndProductMapping(BankingOption);
                    if (dsAccountAndBankMapping != null)
                    {
                        bankid = Convert.ToString(sqldtBankList.Rows[0]["sBankId"]);

                        DataTable dt = new DataTable();
                        DataView dv = dsAccountAndBankMapping.Tables[0].DefaultView;
                        // For banking option "3" the mapping is not filtered, so any mapping row
                        // at all accepts the default bank.
                        if (BankingOption != "3")
                        {
                            // Otherwise a mapping row must have sMasterBankId equal to the default
                            // bank id.
                            dv.RowFilter = "sMasterBankId = '" + bankid + "'";
                        }
                        dt = dv.ToTable();
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            finaldata = bankid;
                            bankidanddetails = Convert.ToString(sqldtBankList.Rows[0]["sAccountNo"]) + "|" + Convert.ToString(sqldtBankList.Rows[0]["sCustomerId"]);
                        }
                        else
                        {
                            finaldata = "";
                            bankidanddetails = "|";
                        }
                    }
                    else
                    {
                        finaldata = "";
                        bankidanddetails = "|";
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "GetDefaultBank", ex);
            }
            // The bank id and the account details are joined by one more '|'.
            return finaldata + "|" + bankidanddetails;
        }

        /// <summary>
        /// Returns every bank's S2S setting as "id|flag" pairs joined by '$', for example
        /// "B1|1$B2|0". There is no try block, so database errors reach the caller.
        /// </summary>
        public static string FillS2SBankDetails()
        {

            string finaldata = "";
            DataSet dsdebitcardAc = new DataSet();
            string strSQLParam = string.Empty;
            string strbanklist = string.Empty;

            dsdebitcardAc = new DataSet();
            dsdebitcardAc = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING).ExecuteDataSet("stp_PGGetS2SBankDetails");
            if (dsdebitcardAc != null && dsdebitcardAc.Tables.Count > 0)
            {

                foreach (DataRow dr in dsdebitcardAc.Tables[0].Rows)
                {
                    strbanklist = strbanklist + Convert.ToString(dr["sBankId"]) + "|" + Convert.ToString(dr["sS2S"]) + "$";
                }
                // The trailing '$' is removed. With no rows the string stays empty, and the method
                // returns "".
                if (strbanklist.Length > 0)
                {
                    strbanklist = strbanklist.Substring(0, strbanklist.Length - 1);
                }
                finaldata = Convert.ToString(strbanklist);


            }
            return finaldata;

        }


    }
}
