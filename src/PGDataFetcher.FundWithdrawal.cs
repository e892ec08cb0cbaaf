/*
 * Records fund withdrawal requests for a user and group, and lets the user list and cancel them.
 * SubmitFundWithdrawalRequest reads a '|'-separated request, checks the session, an optional
 * product cutoff time and the manager service status, and then takes one of two routes. If the
 * amount is above the supplied balance it goes to FundWithdrawalReqPriorityWise, which splits it
 * across products in priority order. Otherwise it writes the withdrawal to the PG database, and
 * also to the manager database for direct delivery, and sends one fund-allocation message per
 * mapped periodicity. getFundWithdrawalCancellationTable returns the requests as delimited text,
 * and SubmitFundWithdrawalCancellationRequest marks one cancelled through
 * UpdateWithdrawalRequestStatus and UpdateWithdrawalRequestStatusInManager.
 */
using System;
using System.Data;
using System.Net.Sockets;
using FT.GenericBL;
using FT.TradingBL;
using NetNetSL;
using FT.Constant;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Practices.EnterpriseLibrary.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.Text;
using System.Net.Mail;
using System.Net.NetworkInformation;

using HtmlAgilityPack;
using FT.PGBL.PGRMS;
using NetNetSL.MSMQ;

namespace WEBBL
{
    public partial class PGDataFetcher
    {
        #region Fund Withdrawal


        /// <summary>
        /// Validates and records a withdrawal from one product and returns the outcome in a
        /// WebGenericResponse; two nested catches log any exception and return the generic error
        /// text instead of throwing. If the amount asked for is above the balance given in the
        /// request, the work goes to FundWithdrawalReqPriorityWise. Otherwise the withdrawal is
        /// stored under a new reference number, which the success message quotes.
        /// </summary>
        public static WebGenericResponse SubmitFundWithdrawalRequest(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResult = new WebGenericResponse();

            try
            {
                string sUserId, sGroupId, sTemplateID, sBankId, sProductID, smUserId = "", smGroupId = "";
                // The request is read by position: user, group, direct-delivery flag, gateway-mode
                // flag, template, bank, product at index 8, balance at 10, amount at 11, and two
                // more ids at 12 and 13; indexes 6, 7 and 9 are not read. Fewer than 14 fields
                // raise IndexOutOfRangeException, which the outer catch turns into the generic
                // error.
                string[] slTemp = strRequest.Split(Convert.ToChar("|"));
                sUserId = slTemp[0];
                sGroupId = slTemp[1];
                // Convert.ToBoolean accepts "True" or "False" in any letter case; any other text
                // throws FormatException and ends in the outer catch.
                bool isDelDirect = Convert.ToBoolean(slTemp[2]);
                bool bGWMode = Convert.ToBoolean(slTemp[3]);
                sTemplateID = slTemp[4];
                sBankId = slTemp[5];
                sProductID = slTemp[8];
                // Both amounts are parsed with the current culture and are in whole currency units
                // here; they are multiplied by 100 only later, on the direct path.
                double dBalance = Convert.ToDouble(slTemp[10]);
                double dWitdrawalAmount = Convert.ToDouble(slTemp[11]);
                smUserId = slTemp[12];
                smGroupId = slTemp[13];

                string sOrganisationId = "";

                var dt = DataFetcher.GetAllowedProducts(sUserId, sGroupId, isDelDirect, bGWMode);
                // The template supplies the three connection strings and the manager address
                // (OMIP) that every later step uses, and the session check below needs it too.
                SITemplate siTemplate = GenericMethods.GetSITemplateObject(sTemplateID);

                int intReturnCode;
                // The session must pass before any database work. On failure only ResponseCode is
                // set, from the check's out value, and ResponseString is left as it was.
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, siTemplate, EncOCToken, ReqProduct, strOCTransactionId, out intReturnCode))
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseCode = intReturnCode;
                    return objResult;
                }

                // Three databases are used: the manager database from OMConString, the web admin
                // database for the manager dealer id, and the PG database for reference numbers,
                // periodicities and the withdrawal records.
                Database dbManager = DatabaseFactory.CreateDatabase(siTemplate.OMConString, true);
                Database dbWEBAdmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                Database dbPG = DatabaseFactory.CreateDatabase(siTemplate.PGConnString, true);

                // oUser is passed both to FundWithdrawalReqPriorityWise and to SendDataToOMS, so
                // it must exist before either path runs.
                User oUser = new User(sUserId, sGroupId, false, true, "", "");

                double dAmt = dBalance;
                double dWithdrawalAmt = dWitdrawalAmount;
                // Only a negative amount is rejected here. Zero passes and takes the direct path
                // like any other amount that is not above the balance.
                if (dWithdrawalAmt < 0)
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Error occurred, while Withdrawing funds";
                    return objResult;
                }

                //PRODUCT WISE CUTOFF
                clsPGFundAllocation clsPGFundAlloc;
                // The cutoff check runs only when the setting is exactly "ON".
                // GetProductBalanceTable gets the same user, group, bank and template, the two
                // flags and a trailing "2". Its ResponseObject is read as rows separated by '$'
                // before the first '^', each row with five '|' fields.
                if (PGConfigManager.PRODUCTWISE_FUND_WITHDRAWAL_CUTOFF == "ON")
                {
                    object obj = PGDataFetcher.GetProductBalanceTable(sUserId + "|" + sGroupId + "|" + sBankId + "|" + sTemplateID + "|" + isDelDirect.ToString() + "|" + bGWMode.ToString() + "|2", strOCToken, EncOCToken, ReqProduct, strOCTransactionId).ResponseObject;
                    string[] tempString = null;
                    if (obj != null)
                    {
                        tempString = obj.ToString().Split(new char[] { '^' })[0].Split(new char[] { '$' });
                    }

                    // The five columns follow the field order of each row: name, amount, product
                    // id, product amount and cutoff time. All of them hold plain strings.
                    DataTable dtTemp = new DataTable();
                    dtTemp.Columns.Add("ProductName");
                    dtTemp.Columns.Add("nAmount");
                    dtTemp.Columns.Add("ProductId");
                    dtTemp.Columns.Add("ProductAmount");
                    dtTemp.Columns.Add("CutOffTime");

                    DataView dView;

                    // Every row must have at least five '|' fields, or the indexing below throws
                    // and the outer catch returns the generic error.
                    for (int i = 0; i < tempString.Length; i++)
                    {
                        string[] tempString1 = tempString[i].Split(new char[] { '|' });
                        dtTemp.Rows.Add(new string[] { tempString1[0], tempString1[1], tempString1[2], tempString1[3], tempString1[4] });
                    }
                    DataSet ds = new DataSet();
                    ds.Tables.Add(dtTemp);

                    dView = ds.Tables[0].DefaultView;

                    // The filter keeps the rows whose ProductId equals the requested product; for
                    // product 3 it reads ProductId in ('3'). Only the first match's cutoff is
                    // checked, and with no match the request goes on with no cutoff.
                    dView.RowFilter = "ProductId in ('" + sProductID + "')";

                    if (dView != null && dView.ToTable().Rows.Count > 0)
                    {
                        string strCutOffTime = Convert.ToString(dView.ToTable().Rows[0]["CutOffTime"]);
                        // ValidateCutOffTime returns true once the current hour and minute are
                        // past the cutoff. In that case message PG09 is filled in with the cutoff
                        // text and returned as a failure.
                        if (ValidateCutOffTime(strCutOffTime))
                        {
                            objResult.ResponseStatus = false;
                            objResult.ResponseString = string.Format(MsgManager.GetMsgCodeValue("PG09"), strCutOffTime);
                            return objResult;
                        }
                    }
                }

                clsPGFundAlloc = new clsPGFundAllocation();
                // When ODIN withdrawals are allowed (the setting is null or "OFF"), the manager
                // service for this OMIP must report status "0". Any other status stops the request
                // before anything is written.
                if (ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF")
                {
                    if (clsPGFundAlloc.GetManagerStatus(GenericConfigManager.WEBADMIN_CONN_STRING, siTemplate.OMIP.Trim()) != "0")
                    {
                        objResult.ResponseStatus = false;
                        objResult.ResponseString = "NetNet Service is not running. Please contact administrator";
                        return objResult;
                    }
                }

                // This uses the request's own figures: balance 500 with withdrawal 800 goes to the
                // priority-wise split, while 800 against 800 stays on the direct path. The split's
                // response is returned unchanged.
                if (dWithdrawalAmt > dAmt)
                {
                    objResult = FundWithdrawalReqPriorityWise(oUser, sUserId, sGroupId, siTemplate.OMIP, Convert.ToInt16(sProductID), dBalance, dWitdrawalAmount);
                    return objResult;
                }
                else
                {
                    string strIdColumn = "";

                    // 12 is the transaction type passed to stp_GetUniqueID when drawing the
                    // reference number.
                    int iTransTypeMoveAmt = 12;

                    try
                    {
                        strIdColumn = "Exec stp_GetUniqueID " + iTransTypeMoveAmt + " ";
                        // strID is the transaction reference. It is the ClientRmsNo of every
                        // message, the key of the inserted records and status updates, and the
                        // number quoted to the user.
                        string strID = dbPG.ExecuteScalar("stp_GetUniqueID", iTransTypeMoveAmt).ToString();

                        //FA Messages in Manager's Database
                        strIdColumn = "Exec stp_GetManagerDealerID '" + siTemplate.OMIP + "' ";
                        // The manager dealer id is the prefix of each GWRmsNo. A null result
                        // leaves the prefix empty, so the id then starts with an underscore.
                        object sGWIDObj = dbWEBAdmin.ExecuteScalar("stp_GetManagerDealerID", siTemplate.OMIP);
                        string sGWRMSNO = string.Empty;

                        if (sGWIDObj != null)
                        {
                            sGWRMSNO = sGWIDObj.ToString();
                        }

                        int iProductCode = Convert.ToInt32(sProductID);
                        // From here on, amounts are in hundredths to match the stored values, and
                        // the fund amount is negative because it is a debit: 250.50 becomes 25050
                        // and is stored as -25050.
                        dWithdrawalAmt = dWithdrawalAmt * 100;
                        double dFundAmount = 0;
                        dFundAmount = -1 * dWithdrawalAmt;
                        bool bFAMsgStatus = false;
                        strIdColumn = "Exec stp_GetMappedPeriodicity " + Convert.ToInt32(sProductID) + " , '" + sBankId.Trim() + "'";
                        // Each row returned is one periodicity mapped to this product and bank,
                        // and each row later produces its own allocation message or request.
                        DataSet dsPeriodicity = dbPG.ExecuteDataSet("stp_GetMappedPeriodicity",Convert.ToInt32(sProductID),sBankId.Trim());
                        // GetBalanceAmount returns '|'-separated text whose first field is the
                        // mapped balance. It is scaled by 100 and compared with the scaled
                        // withdrawal: 300 asked against 200 mapped gives 30000 > 20000, which
                        // fails with message PG10.
                        double dMappedBalanceAmount = Convert.ToDouble(GetBalanceAmount(Convert.ToInt32(sProductID), sUserId, sGroupId, sBankId, siTemplate).Split(new char[] { '|' })[0]);
                        dMappedBalanceAmount = dMappedBalanceAmount * 100;
                        if (dWithdrawalAmt > dMappedBalanceAmount)
                        {
                            objResult.ResponseStatus = false;
                            objResult.ResponseString = MsgManager.GetMsgCodeValue("PG10");
                            return objResult;
                        }

                        // Products "7" and "8" take the else branch: one withdrawal insert plus a
                        // stp_PGMoveFunds call, with no per-periodicity messages. Every other
                        // product goes through the periodicity loop.
                        if (sProductID != "7" && sProductID != "8")
                        {
                            if (dsPeriodicity != null)
                            {
                                // If the periodicity table has no rows, the loop does nothing,
                                // bFAMsgStatus stays false, and the generic error is returned with
                                // no record written.
                                for (int row = 0; row < dsPeriodicity.Tables[0].Rows.Count; row++)
                                {
                                    // The same clsPGFundAlloc instance is refilled on each pass,
                                    // so SendDataToOMS always sends the fields of the current row.
                                    clsPGFundAlloc.DealerId = sUserId.Trim();
                                    clsPGFundAlloc.GroupId = sGroupId.Trim();
                                    clsPGFundAlloc.ClientRmsNo = strID;
                                    // Adding the row index keeps each message id distinct within
                                    // one request. For example, prefix GW, reference 1005 and rows
                                    // 0 and 1 give GW_1005_0 and GW_1005_1.
                                    clsPGFundAlloc.GWRmsNo = sGWRMSNO.Trim() + "_" + strID + "_" + row;
                                    clsPGFundAlloc.Amount = dFundAmount;
                                    clsPGFundAlloc.UtilizedAmount = 0;
                                    clsPGFundAlloc.Periodicity = Convert.ToInt64(dsPeriodicity.Tables[0].Rows[row]["nPGPeriodicityId"].ToString());
                                    clsPGFundAlloc.ManagerId = siTemplate.OMIP.Trim();
                                    clsPGFundAlloc.DealerCode = "";
                                    clsPGFundAlloc.ErrMessage = "";

                                    string strMsg = "DealerId-" + sUserId.Trim() + " :: GroupId-" + sGroupId.Trim() + " :: ";
                                    strMsg = strMsg + "ClientRmsNo-" + strID.Trim() + " :: GWRmsNo-" + sGWRMSNO.Trim() + "_" + strID + "_" + row + " :: ";
                                    strMsg = strMsg + "Amount-" + dFundAmount.ToString() + " :: UtilizedAmount-0 :: Periodicity-" + clsPGFundAlloc.Periodicity + " :: ";
                                    strMsg = strMsg + "ManagerId-" + siTemplate.OMIP.Trim() + " :: DealerCode- :: ErrMessage- ";
                                    // The info log repeats the fields just set, including the
                                    // scaled negative amount, so each message can be traced by its
                                    // GWRmsNo.
                                    ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** Fund Withdrawal Message ** " + strMsg);

                                    //Insert fund withdrawal transactions
                                    if (row == 0)
                                    {
                                        strIdColumn = "Exec stp_PGInsertFundWithdrawalRequest " + iProductCode + ", " + iProductCode + ", ";
                                        strIdColumn = strIdColumn + "'" + sUserId.Trim() + "', " + dFundAmount + ", '" + strID + "', ";
                                        strIdColumn = strIdColumn + "'" + sUserId.Trim() + "', '" + sGroupId.Trim() + "', '', ''";

                                        object[] objParams;

                                        if (ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF")
                                        {
                                            strIdColumn = strIdColumn + ", 1";
                                        }
                                        else
                                        {
                                            strIdColumn = strIdColumn + ", 0";
                                        }

                                        if (isDelDirect && bGWMode)
                                        {
                                            strIdColumn = strIdColumn + ", 1";
                                        }
                                        else
                                        {
                                            strIdColumn = strIdColumn + ", 0";
                                        }

                                        if (sOrganisationId == "BO")
                                        {
                                            strIdColumn = strIdColumn + ", 1";
                                        }
                                        else
                                        {
                                            strIdColumn = strIdColumn + ", 0";
                                        }

                                        strIdColumn = strIdColumn + ", '" + sBankId + "'";

                                        if (smUserId != "")
                                        {
                                            strIdColumn = strIdColumn + ", '" + smUserId + "'";
                                        }

                                        if (smGroupId != "")
                                        {
                                            strIdColumn = strIdColumn + ", '" + smGroupId + "'";
                                        }

                                        // Values are passed by position, so their order must match
                                        // the procedure's parameters. The order is: product code
                                        // twice, user, negative scaled amount, reference, user,
                                        // group, two empty strings, ODIN flag (1 when ODIN
                                        // withdrawals are allowed), direct-gateway flag (1 only
                                        // when both request flags are true), BO flag, bank, then
                                        // the ids from indexes 12 and 13. sOrganisationId is still
                                        // empty, so the BO flag is 0.
                                        objParams = new object[] {
                                            iProductCode,
                                            iProductCode,
                                            sUserId.Trim(),
                                            dFundAmount,
                                            strID,
                                            sUserId.Trim(),
                                            sGroupId.Trim(),
                                            "",
                                            "",                                        
                                            Convert.ToInt32(Convert.ToInt32(ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF") == 1),
                                            Convert.ToInt32(isDelDirect && bGWMode),
                                            Convert.ToInt32(sOrganisationId == "BO"),                                    
                                            sBankId,
                                            smUserId,
                                            smGroupId,
                                           };

                                        // The record always goes to the PG database. For direct
                                        // delivery the same values are also written to the manager
                                        // database.
                                        dbPG.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest", objParams);
                                        if (isDelDirect)
                                        {
                                            dbManager.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest", objParams);
                                        }
                                    }

                                    // Send Fund Allocation MSG
                                    if (ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == null || ConfigManager.DISALLOW_WITHDRAWAL_FROM_ODIN == "OFF")
                                    {
                                        // SendDataToOMS is called on every row, because it is
                                        // evaluated before the &&. The status stays true only
                                        // while every send so far has succeeded, so send results
                                        // true, false, true give status true, false, false.
                                        bFAMsgStatus = clsPGFundAlloc.SendDataToOMS(oUser) && (row == 0 || bFAMsgStatus);
                                    }
                                    else
                                    {
                                        // When ODIN withdrawals are disallowed, no message is
                                        // sent. Each row instead stores an "FA" allocation request
                                        // with its periodicity in the PG database, and also in the
                                        // manager database for direct delivery, and the status is
                                        // set to true.
                                        bFAMsgStatus = true;
                                        strIdColumn = "Exec stp_PGInsertFundAllocationRequest " + iProductCode + ", '" + sUserId.Trim() + "', ";
                                        strIdColumn = strIdColumn + dFundAmount + ", '" + strID + "', 'FA', ";
                                        strIdColumn = strIdColumn + "'" + sUserId.Trim() + "', '" + sGroupId.Trim() + "', " + clsPGFundAlloc.Periodicity + ", 0";

                                        dbPG.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", iProductCode, sUserId.Trim(), dFundAmount, strID, "FA",
                                               sUserId.Trim(), sGroupId.Trim(), clsPGFundAlloc.Periodicity, "0");

                                        if (isDelDirect)
                                        {
                                            dbManager.ExecuteNonQuery("stp_PGInsertFundAllocationRequest", iProductCode, sUserId.Trim(), dFundAmount, strID, "FA",
                                              sUserId.Trim(), sGroupId.Trim(), clsPGFundAlloc.Periodicity, "0");
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Insert fund withdrawal transaction
                            strIdColumn = "Exec stp_PGInsertFundWithdrawalRequest " + iProductCode + ", " + iProductCode + ", ";
                            strIdColumn = strIdColumn + "'" + sUserId.Trim() + "', " + dFundAmount + ", '" + strID + "', ";
                            strIdColumn = strIdColumn + "'" + sUserId.Trim() + "', '" + sGroupId.Trim() + "', '', '', 1";

                            // Unlike the loop's array, this one has 13 values: the ODIN flag is
                            // fixed at 1 and the two ids from indexes 12 and 13 are left out. The
                            // order must still match the procedure's parameters.
                            object[] objParams;

                            if (isDelDirect && bGWMode)
                            {
                                strIdColumn = strIdColumn + ", 1";
                            }
                            else
                            {
                                strIdColumn = strIdColumn + ", 0";
                            }

                            if (sOrganisationId == "BO")
                            {
                                strIdColumn = strIdColumn + ", 1";
                            }
                            else
                            {
                                strIdColumn = strIdColumn + ", 0";
                            }

                            strIdColumn = strIdColumn + ", '" + sBankId + "'";

                            objParams = new object[] {
                                iProductCode,
                                iProductCode,
                                sUserId.Trim(),
                                dFundAmount,
                                strID,
                                sUserId.Trim(),
                                sGroupId.Trim(),
                                "",
                                "",                                        
                                1,
                                Convert.ToInt32(isDelDirect && bGWMode),
                                Convert.ToInt32(sOrganisationId == "BO"),
                                sBankId,
                                };

                            dbPG.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest", objParams);
                            if (isDelDirect)
                            {
                                dbManager.ExecuteNonQuery("stp_PGInsertFundWithdrawalRequest", objParams);
                            }


                            //Move Funds from HH to FA 
                            strIdColumn = "Exec stp_PGMoveFunds " + iProductCode + ", " + iProductCode + ", ";
                            strIdColumn = strIdColumn + "'" + sUserId.Trim() + "', " + dFundAmount + ", '" + strID + "', ";
                            strIdColumn = strIdColumn + "'FA', '" + sUserId.Trim() + "', '" + sGroupId.Trim() + "'";

                            // Moves the negative scaled amount as type "FA" under the same
                            // reference, in the PG database and also in the manager database for
                            // direct delivery. After that the status is set to true unless a call
                            // has thrown.
                            dbPG.ExecuteNonQuery("stp_PGMoveFunds",iProductCode, iProductCode, sUserId.Trim(), dFundAmount, strID,"FA",sUserId.Trim(), sGroupId.Trim());
                            if (isDelDirect)
                            {
                                dbManager.ExecuteNonQuery("stp_PGMoveFunds", iProductCode, iProductCode, sUserId.Trim(), dFundAmount, strID, "FA", sUserId.Trim(), sGroupId.Trim());
                            }

                            bFAMsgStatus = true;
                        }
                        // On success the record is marked "P" in the PG database. The manager copy
                        // is updated only if that first update reports success.
                        if (bFAMsgStatus)
                        {
                            objResult.ResponseStatus = true;
                            objResult.ResponseString = "Request for Withdraw Funds has been successfully sent. Transaction Reference No: " + strID.ToString();

                            if (clsPGFundAlloc.UpdateFundWithdrawalStatus(siTemplate.PGConnString, sUserId, strID.Trim(), "P", 0))
                            {
                                //Update Manager's Database
                                clsPGFundAlloc.UpdateFundWithdrawalStatusInManager(siTemplate.OMConString, sUserId, strID.Trim(), "P", 0);
                            }

                            string sClientID = sUserId.Trim();
                            // The notification amount is converted back to currency units: -25050
                            // * -1 / 100 gives 250.5.
                            string sDeal = Convert.ToString(dFundAmount * -1 / 100);
                            string status = "Initiated";
                            // The timestamp uses the server's local clock, formatted day first
                            // with a 24-hour time.
                            string dordertime = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                            string product = FT.GenericBL.GenericMethods.GetProductName(Convert.ToString(iProductCode), "");
                            // The user is told the request was "Initiated", with the same
                            // reference number that the response quotes.
                            eBuzzBL.Message.SendFundWithdraw(sClientID, sGroupId.Trim(), product, sDeal, dordertime, status, strID);
                        }
                        else
                        {
                            objResult.ResponseStatus = false;
                            objResult.ResponseString = "Error occurred, while Withdrawing funds";
                        }
                    }
                    catch (Exception ex)
                    {
                        objResult.ResponseStatus = false;
                        objResult.ResponseString = "Error occurred, while Withdrawing funds";

                        // The Level1 tag marks failures after the balance check, while the outer
                        // catch logs earlier failures as Level2.
                        ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitFundWithdrawalRequest Level1", ex);
                    }
                }
            }
            catch (Exception exc)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occurred, while Withdrawing funds";

                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitFundWithdrawalRequest Level2", exc);
            }

            return objResult;
        }


        /// <summary>
        /// Returns true only when the current time, to the minute, is strictly later than the
        /// cutoff. Null or empty text returns false, which means no cutoff applies.
        /// </summary>
        public static bool ValidateCutOffTime(string strCutOffTime)
        {
            bool Time = false;
            // Seconds are set to zero on both sides, so only hours and minutes are compared.
            TimeSpan getcurrentTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 00);

            if (!string.IsNullOrEmpty(strCutOffTime))
            {
                // Convert.ToDateTime reads a time-only text such as "15:30" as that time today.
                // Text it cannot parse throws, and the caller's catch handles it.
                var ct2 = Convert.ToDateTime(strCutOffTime);
                TimeSpan oldTime = new TimeSpan(ct2.Hour, ct2.Minute, 00);
                // TimeSpan.Compare returns 1 only when the first value is greater. With cutoff
                // 15:30, the result is false at any moment within 15:30 and true from 15:31.
                if (TimeSpan.Compare(getcurrentTime, oldTime).Equals(1))
                {
                    Time = true;
                }
            }
            return Time;
        }

        /// <summary>
        /// Covers a withdrawal larger than the source product's balance by debiting other products
        /// found in priority order. Amounts here are in currency units and every debit is passed as
        /// a negative value. Each FundWithdrawal call draws its own reference number. The response
        /// keeps its initial state when nothing is attempted, when the priority table is empty, or
        /// when a first withdrawal call does not return "Y".
        /// </summary>
        public static WebGenericResponse FundWithdrawalReqPriorityWise(User objUser, string sUserId, string sGroupId, string sManagerIP, int iWithdrawFromID, double dBalance, double dWitdrawalAmount)
        {
            WebGenericResponse objResult = new WebGenericResponse();
            try
            {                
                clsPGFundAllocation clsPGFundAlloc = new clsPGFundAllocation();

                string sDBConn   = objUser.UserInfo.PGWDBConString;
                string sDBConnMgr = objUser.UserInfo.OMConString;
                string sDBConnWAdmin = objUser.UserInfo.WEBADMINConString;
                string sClientId = sUserId.Trim();
                string sGroupId_ = sGroupId.Trim();
                int iUserType = Convert.ToInt32(iWithdrawFromID);
                double dBalanceAmount = 0;
                string refno = string.Empty;
                double dBalanceAmount1 = 0;

                dBalanceAmount1 = dBalance;
                // dBalanceLeft is the shortfall, and it is negative when the source cannot cover
                // the amount: balance 500 with withdrawal 800 gives -300.
                double dBalanceLeft = dBalanceAmount1 - dWitdrawalAmount;

                // When the source balance already covers the amount, nothing happens and the
                // response is returned unchanged.
                if (dBalanceLeft < 0) // Check whether Balance amount in initially selected product is sufficient to cover the withdrawal amount
                {
                    DataTable dtblPriority = new DataTable();
                    string IsClickBtn = "Y";

                    // IsClickBtn is "N" for a user with no OdinUser and "Y" otherwise. It is
                    // passed to PGPrioritySettings when loading the priority rows.
                    if (string.IsNullOrEmpty(objUser.OdinUser))
                    {
                        IsClickBtn = "N";
                    }

                    dtblPriority = clsPGFundAlloc.PGPrioritySettings(sDBConn, sClientId, IsClickBtn, sGroupId_);

                    // The rows are tried in the order PGPrioritySettings returns them. Every
                    // branch that reaches a decision returns or breaks, so in practice only the
                    // first usable row is acted on.
                    if (dtblPriority.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtblPriority.Rows.Count; i++)
                        {
                            // The source product's own row is skipped, comparing the trimmed
                            // product code as text.
                            if (iWithdrawFromID.ToString() != dtblPriority.Rows[i]["nProductCode"].ToString().Trim())
                            {
                                int iPrioritywiseUserType = Convert.ToInt32(dtblPriority.Rows[i]["nProductCode"]);

                                dBalanceAmount = clsPGFundAlloc.ProductBalance(sDBConnMgr, sClientId, iPrioritywiseUserType, sGroupId_);
                                dBalanceAmount = dBalanceAmount / 100; //RMS server stores all values in Paisa. so dividing it by 100 to convert from paisa to rupees

                                // dAmountLeft is what remains after this product absorbs the
                                // shortfall: a balance of 400 against -300 gives 100, which covers
                                // it, while 200 gives -100, which moves on to a second product.
                                double dAmountLeft = dBalanceAmount + dBalanceLeft;

                                if (dAmountLeft >= 0) // Check whether available balance amount in other priority wise products is sufficient to cover the withdrawal amount
                                {
                                    //WEB - 5610
                                    if (iPrioritywiseUserType == 1 || iWithdrawFromID == 1) //either of the amounts to be withdrawn is FH, move this amount to FA; check should be only for one product hence given ==
                                    {
                                        double dBalAmt1 = 0, dBalAmt2 = 0; string str = "";
                                        // The first call always debits product 1 and the second
                                        // debits the other product. With source 1, balance 500 and
                                        // shortfall -300, product 1 gets -500 and the other gets
                                        // -300. When the other side is product 1, it gets -300 and
                                        // the source gets -500. Either way the total is -800, the
                                        // amount asked for.
                                        if (iWithdrawFromID == 1)
                                        {
                                            dBalAmt1 = -1 * dBalanceAmount1; dBalAmt2 = dBalanceLeft; str = Convert.ToString(iPrioritywiseUserType);
                                        }
                                        else
                                        {
                                            dBalAmt1 = dBalanceLeft; dBalAmt2 = -1 * dBalanceAmount1; str = Convert.ToString(iWithdrawFromID);
                                        }

                                        refno = clsPGFundAlloc.UniqueRefrenceNo(sDBConn);
                                        // The second debit is sent only after the first returns
                                        // "Y" and CheckResponse confirms its reference with "Y".
                                        // If the first call does not return "Y", the loop breaks
                                        // and the response is returned as created.
                                        if (clsPGFundAlloc.FundWithdrawal(objUser, refno, sDBConnMgr, sDBConn, sDBConnWAdmin, "1", "1", dBalAmt1) == "Y")
                                        {
                                            if (clsPGFundAlloc.CheckResponse(refno, sDBConnMgr, sDBConn) == "Y")
                                            {
                                                string refno1 = clsPGFundAlloc.UniqueRefrenceNo(sDBConn);
                                                if (clsPGFundAlloc.FundWithdrawal(objUser, refno1, sDBConnMgr, sDBConn, sDBConnWAdmin, str, str, dBalAmt2) == "N")
                                                {
                                                    objResult.ResponseStatus = false;
                                                    objResult.ResponseString = "An Error occurred while inserting transaction.";
                                                    return objResult;
                                                }
                                                objResult.ResponseStatus = true;
                                                objResult.ResponseString = "Request for Withdraw Funds has been successfully sent, click on Refresh to view updated Funds View";
                                                return objResult;
                                            }
                                            else
                                            {
                                                objResult.ResponseStatus = false;
                                                objResult.ResponseString = "An Error occurred while inserting transaction.";
                                                return objResult;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // When neither product is 1, the shortfall is taken from
                                        // the priority product first, and then the source's full
                                        // balance. There is no CheckResponse between the two
                                        // calls, and a first call that does not return "Y" returns
                                        // an error rather than breaking.
                                        string refno1 = clsPGFundAlloc.UniqueRefrenceNo(sDBConn);
                                        if (clsPGFundAlloc.FundWithdrawal(objUser, refno1, sDBConnMgr, sDBConn, sDBConnWAdmin, iPrioritywiseUserType.ToString(), iPrioritywiseUserType.ToString(), dBalanceLeft) == "Y")
                                        {
                                            string refno2 = clsPGFundAlloc.UniqueRefrenceNo(sDBConn);
                                            // dBalanceLeft is reused here as the second debit, the
                                            // whole source balance as a negative value, for
                                            // example -500.
                                            dBalanceLeft = -1 * dBalanceAmount1;
                                            if (clsPGFundAlloc.FundWithdrawal(objUser, refno2, sDBConnMgr, sDBConn, sDBConnWAdmin, iWithdrawFromID.ToString(), iWithdrawFromID.ToString(), dBalanceLeft) == "N")
                                            {
                                                objResult.ResponseStatus = false;
                                                objResult.ResponseString = "An Error occurred while inserting transaction.";
                                                return objResult;
                                            }
                                            objResult.ResponseStatus = true;
                                            objResult.ResponseString = "Request for Withdraw Funds has been successfully sent, click on Refresh to view updated Funds View";
                                            return objResult;

                                        }
                                        objResult.ResponseStatus = false;
                                        objResult.ResponseString = "An Error occurred while inserting transaction.";
                                        return objResult;
                                    }
                                }
                                else // Available balance amount is not sufficient. Check amount in the available products and balance left and divide the requested amount among both the products
                                {
                                    if (i + 1 < dtblPriority.Rows.Count && iWithdrawFromID.ToString() == dtblPriority.Rows[i + 1]["nProductCode"].ToString()) //For deducting funds from two ENT products
                                        i++;

                                    // Without a further row the second product code is 0, and
                                    // ProductBalance is still called with that code.
                                    int iPrioritywiseUserType2 = i + 1 < dtblPriority.Rows.Count ? Convert.ToInt32(dtblPriority.Rows[i + 1]["nProductCode"].ToString()) : 0;
                                    double dBalanceAmount2 = clsPGFundAlloc.ProductBalance(sDBConnMgr, sClientId, iPrioritywiseUserType2, sGroupId_);
                                    dBalanceAmount2 = dBalanceAmount2 / 100; //RMS server stores all values in Paisa. so dividing it by 100 to convert from paisa to rupees

                                    // Example: source 500 with withdrawal 800 gives -300, and a
                                    // first priority product with 100 leaves -200. A second
                                    // product holding 250 brings the total to 50, which is not
                                    // negative, so the amount is split three ways.
                                    if ((dBalanceAmount2 + dAmountLeft) >= 0) // Check whether balance amount after deducting from 2nd priority product is sufficient to cover the amount
                                    {
                                        // The three amounts always go to products "1", "2" and
                                        // "3", in that order. Whichever of them is the source or
                                        // the first priority product gives its whole balance, and
                                        // the remaining one gets what is still short. With source
                                        // 1 at 500 and priority 2 at 100, the debits are -500,
                                        // -100 and -200.
                                        double dBal1, dBal2, dBal3;
                                        if (iWithdrawFromID == 1) // deduct funds from Hall Hot and the balance distribute among two products
                                        {
                                            dBal1 = -1 * dBalanceAmount1;
                                            if (iPrioritywiseUserType == 2)
                                            {
                                                dBal2 = -1 * dBalanceAmount;
                                                dBal3 = dAmountLeft;
                                            }
                                            else
                                            {
                                                dBal2 = dAmountLeft;
                                                dBal3 = -1 * dBalanceAmount;
                                            }
                                        }
                                        else if (iPrioritywiseUserType == 1) //When H in Funds Product Allocation, then first withdraw from FH, from balance FA
                                        {
                                            dBal1 = -1 * dBalanceAmount;
                                            if (iWithdrawFromID == 2)
                                            {
                                                dBal2 = -1 * dBalanceAmount1;
                                                dBal3 = dAmountLeft;
                                            }
                                            else
                                            {
                                                dBal2 = dAmountLeft;
                                                dBal3 = -1 * dBalanceAmount1;
                                            }
                                        }
                                        else
                                        {
                                            // Neither the source nor the first priority product is
                                            // 1, so product 1 takes the remaining shortfall, and
                                            // products 2 and 3 give their whole balances as
                                            // dictated by the source.
                                            dBal1 = dAmountLeft;
                                            if (iWithdrawFromID == 2)
                                            {
                                                dBal2 = -1 * dBalanceAmount1;
                                                dBal3 = -1 * dBalanceAmount;
                                            }
                                            else
                                            {
                                                dBal2 = -1 * dBalanceAmount;
                                                dBal3 = -1 * dBalanceAmount1;
                                            }
                                        }

                                        // Product 1 is debited first and must pass CheckResponse
                                        // before products 2 and 3 are debited. Any later call that
                                        // returns "N" stops with an error.
                                        refno = clsPGFundAlloc.UniqueRefrenceNo(sDBConn);
                                        if (clsPGFundAlloc.FundWithdrawal(objUser, refno, sDBConnMgr, sDBConn, sDBConnWAdmin, "1", "1", dBal1) == "Y")
                                        {
                                            if (clsPGFundAlloc.CheckResponse(refno, sDBConnMgr, sDBConn) == "Y")
                                            {
                                                string refno1 = clsPGFundAlloc.UniqueRefrenceNo(sDBConn);
                                                if (clsPGFundAlloc.FundWithdrawal(objUser, refno1, sDBConnMgr, sDBConn, sDBConnWAdmin, "2", "2", dBal2) == "N")
                                                {
                                                    objResult.ResponseStatus = false;
                                                    objResult.ResponseString = "An Error occurred while inserting transaction.";
                                                    return objResult;
                                                }
                                                string refno2 = clsPGFundAlloc.UniqueRefrenceNo(sDBConn);
                                                if (clsPGFundAlloc.FundWithdrawal(objUser, refno2, sDBConnMgr, sDBConn, sDBConnWAdmin, "3", "3", dBal3) == "N")
                                                {
                                                    objResult.ResponseStatus = false;
                                                    objResult.ResponseString = "An Error occurred while inserting transaction.";
                                                    return objResult;
                                                }
                                                objResult.ResponseStatus = true;
                                                objResult.ResponseString = "Request for Withdraw Funds has been successfully sent, click on Refresh to view updated Funds View";
                                                return objResult;
                                            }
                                            else
                                            {
                                                objResult.ResponseStatus = false;
                                                objResult.ResponseString = "An Error occurred while inserting transaction.";
                                                return objResult;
                                            }
                                        }
                                        else
                                        {
                                            // A first debit that does not return "Y" ends the
                                            // loop, and the response is returned as created.
                                            break;
                                        }
                                    }
                                    else //Not sufficient balance in 1st and 2nd product
                                    {
                                        objResult.ResponseStatus = false;
                                        objResult.ResponseString = "Insufficient Funds in all available Products";
                                        return objResult;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occurred, while Withdrawing funds in FundWithdrawalReqPriorityWise";

                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "FundWithdrawalReqPriorityWise", exc);
            }

            return objResult;
        }

        #endregion

        #region Cancel Fund Withdrawal

        /// <summary>
        /// Returns the user's withdrawal requests as text for a cancellation screen, filtered by
        /// status and an optional date range. The response string is the rows, then '^', the
        /// cancellation expiry setting, '^', and the bank-selection key.
        /// </summary>
        public static WebGenericResponse getFundWithdrawalCancellationTable(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResult = new WebGenericResponse();

            try
            {
                // Fields are read by position: user 0, group 1, the two flags at 2 and 3, template
                // 4, status 6, start date 7 and end date 8. Dates must have day, month and year at
                // offsets 0, 3 and 6, as in dd/MM/yyyy.
                string[] slTemp = strRequest.Split(Convert.ToChar("|"));
                string sUserId = slTemp[0];
                string sGroupId = slTemp[1];
                bool isDelDirect = Convert.ToBoolean(slTemp[2]);
                bool bGWMode = Convert.ToBoolean(slTemp[3]);
                string sTemplateID = slTemp[4];
                string sStatus = slTemp[6];
                string sStartDate = slTemp[7];
                string sEndDate = slTemp[8];

                long lDate, lTodDate;
                // A start date of "0" means no date filter, and both bounds become 0. Otherwise
                // both dates must be present and well formed, or Substring or ToInt32 throws.
                if (sStartDate != "0")
                {
                    int iDay = Convert.ToInt32(sStartDate.Substring(0, 2));
                    int iMonth = Convert.ToInt32(sStartDate.Substring(3, 2));
                    int iYear = Convert.ToInt32(sStartDate.Substring(6, 4));

                    int iTodDay = Convert.ToInt32(sEndDate.Substring(0, 2));
                    int iTodMonth = Convert.ToInt32(sEndDate.Substring(3, 2));
                    int iTodYear = Convert.ToInt32(sEndDate.Substring(6, 4));

                    // Packs a date as year*10000 + month*100 + day, so it can be compared as a
                    // number in the same order as calendar dates.
                    lDate = (((iYear * 100) + iMonth) * 100) + iDay;
                    lTodDate = (((iTodYear * 100) + iTodMonth) * 100) + iTodDay;
                }
                else
                {
                    lDate = 0;
                    lTodDate = 0;
                }

                //Verify User
                var dt = DataFetcher.GetAllowedProducts(sUserId, sGroupId, isDelDirect, bGWMode);
                SITemplate siTemplate = GenericMethods.GetSITemplateObject(sTemplateID);

                int intReturnCode;
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, siTemplate, EncOCToken, ReqProduct, strOCTransactionId, out intReturnCode))
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseCode = intReturnCode;
                    return objResult;
                }

                // The two trailing zeros are passed as they stand. The columns named below must
                // exist in the returned table, or the reordering throws.
                DataTable dt1 = new clsPGFundAllocation().GetFundWithdrawalRequests(siTemplate.PGConnString, sUserId, sGroupId, lDate, lTodDate, sStatus, 0, 0);

                // The reordering fixes columns 0 to 7 so that the text builder below can read them
                // by index.
                dt1.Columns["Product"].SetOrdinal(0);
                dt1.Columns["sTxnRefNo"].SetOrdinal(1);
                dt1.Columns["nAmount"].SetOrdinal(2);
                dt1.Columns["TransactionDate"].SetOrdinal(3);
                dt1.Columns["sCancelledBy"].SetOrdinal(4);
                dt1.Columns["Cancelled Date Time"].SetOrdinal(5);
                dt1.Columns["Status"].SetOrdinal(6);
                dt1.Columns.Add("Cancel");
                dt1.Columns["Cancel"].SetOrdinal(7);

                // For pending requests only, rows with Expired "1" are marked cancellable, but
                // only while ValidateTime returns false, which is the same check that refuses
                // cancellation requests.
                if(sStatus=="P")
                {
                    bool response = ValidateTime();
                    for (int i = 0; i < dt1.Rows.Count;i++)
                    {
                        if (Convert.ToString(dt1.Rows[i]["Expired"]) == "1" && response == false)
                        {
                            // Cancel is a plain string column, so true is stored as "True". Rows
                            // that are not marked stay empty in the output.
                            dt1.Rows[i]["Cancel"] = true;
                        }
                    }
                }

                // Rows are joined with '$', and each has eleven '|' fields: product, reference,
                // amount, transaction time, cancelled by, cancelled time, status, cancel flag,
                // bank id, account number and product code.
                StringBuilder oSB = new StringBuilder();
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    if (oSB.Length != 0)
                    {
                        oSB.Append("$");
                    }
                    oSB.Append(dt1.Rows[i][0].ToString()).Append("|");
                    oSB.Append(dt1.Rows[i][1].ToString()).Append("|");
                    oSB.Append(dt1.Rows[i][2].ToString()).Append("|");
                    // The transaction date is parsed with the current culture and written as
                    // dd-MM-yyyy with a 12-hour clock and AM/PM.
                    DateTime dt2 = Convert.ToDateTime(dt1.Rows[i][3].ToString().Trim());
                    oSB.Append(dt2.ToString("dd-MM-yyyy hh:mm:ss tt").Trim()).Append("|");
                    oSB.Append(dt1.Rows[i][4].ToString()).Append("|");
                    oSB.Append(dt1.Rows[i][5].ToString()).Append("|");
                    oSB.Append(dt1.Rows[i][6].ToString()).Append("|");
                    oSB.Append(dt1.Rows[i][7].ToString()).Append("|");
                    oSB.Append(dt1.Rows[i]["sBankId"].ToString()).Append("|");
                    oSB.Append(dt1.Rows[i]["sBankAccountNo"].ToString()).Append("|");
                    oSB.Append(dt1.Rows[i]["ProductCode"].ToString());
                }

                string sReturnString = oSB.ToString(0, oSB.Length);
                DataSet ds = new DataSet();
                ds.Tables.Add(dt1.Copy());

                if (dt1 == null)
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Error occured while getting withdrawal cancellation table";
                    objResult.ResponseObject = "^" + PGConfigManager.FUNDS_WITHDRAWAL_CANCELLATION_EXPIRYTIME + "^" + PGConfigManager.PG_DynamicBankSelectionKeyForFundWithdrawal;
                }
                else
                {
                    // With no rows, the text before the first '^' is empty, and the caller still
                    // gets the two settings after it.
                    objResult.ResponseStatus = true;
                    objResult.ResponseObject = sReturnString + "^" + PGConfigManager.FUNDS_WITHDRAWAL_CANCELLATION_EXPIRYTIME+"^"+PGConfigManager.PG_DynamicBankSelectionKeyForFundWithdrawal;
                }
            }
            catch (Exception exc)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Exception occured while getting withdrawal cancellation table";

                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "FundWithdrawalReqPriorityWise", exc);
            }

            return objResult;
        }

        /// <summary>
        /// Cancels one withdrawal by reference and reports the result in a WebGenericResponse.
        /// ResponseStatus starts as true and is set to false by any failing step, including steps
        /// inside the helpers, which receive objResult and write into it.
        /// </summary>
        public static WebGenericResponse SubmitFundWithdrawalCancellationRequest(string strRequest, string strOCToken, bool EncOCToken, FT.Constant.Constants.RequestProduct ReqProduct, string strOCTransactionId)
        {
            WebGenericResponse objResult = new WebGenericResponse();
            objResult.ResponseStatus = true;

            try
            {
                // ValidateTime returning true blocks every cancellation before the request is even
                // parsed.
                if (ValidateTime())
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Fund withdrawal cancellation not permitted at this time.";
                    return objResult;
                }
                // Fields are read by position: user 0, group 1, flags 2 and 3, template 4, manager
                // address 5, amount 8, reference 9, product 11. Fewer than 12 fields throw and end
                // in the catch.
                string[] slTemp = strRequest.Split(Convert.ToChar("|"));
                string sUserId = slTemp[0];
                string sGroupId = slTemp[1];
                bool isDelDirect = Convert.ToBoolean(slTemp[2]);
                bool bGWMode = Convert.ToBoolean(slTemp[3]);
                string sTemplateID = slTemp[4];
                double dAmount = Convert.ToDouble(slTemp[8]);
                string sRefNo = slTemp[9];
                string sProductID = slTemp[11];
                string sManagerIP = slTemp[5];

                //Verify User
                var dt = DataFetcher.GetAllowedProducts(sUserId, sGroupId, isDelDirect, bGWMode);
                SITemplate siTemplate = GenericMethods.GetSITemplateObject(sTemplateID);

                int intReturnCode;
                if (!NetNetSession.CheckAndUpdateWCFSession(strOCToken, siTemplate, EncOCToken, ReqProduct, strOCTransactionId, out intReturnCode))
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseCode = intReturnCode;
                    return objResult;
                }

                bool bCancelled = false;
                // For products other than "7" and "8", SendToManager must succeed before the PG
                // status is set to "C". Those two products update the PG status and then the
                // manager status, with no message to the manager.
                if (sProductID != "7" && sProductID != "8")
                {
                    if (SendToManager(sUserId, sGroupId, sManagerIP, siTemplate, sRefNo, isDelDirect, bGWMode, objResult))
                    {
                        bCancelled = UpdateWithdrawalRequestStatus(sRefNo, "C", Convert.ToString(dAmount), sProductID, sUserId, sGroupId, siTemplate, objResult);
                    }
                }
                else if (sProductID == "7" || sProductID == "8")
                {
                    // The manager update runs whatever the PG update returned, and only its
                    // exceptions are recorded, on objResult.
                    bCancelled = UpdateWithdrawalRequestStatus(sRefNo, "C", Convert.ToString(dAmount), sProductID, sUserId, sGroupId, siTemplate, objResult);
                    //Update Manager's Database
                    UpdateWithdrawalRequestStatusInManager(sRefNo, "C", sUserId, siTemplate, objResult);
                }
                // bCancelled reflects only the PG status update. It also stays false when
                // SendToManager fails, which gives the generic cancellation error.
                if (!bCancelled)
                {
                    objResult.ResponseStatus = false;
                    objResult.ResponseString = "Error occured while fund withdrawal cancellation request";
                }
            }
            catch (Exception exc)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occured while fund withdrawal cancellation request";

                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "SubmitFundWithdrawalCancellationRequest", exc);
            }

            return objResult;
        }

        /// <summary>
        /// Sets a request's status in the PG database and, only if that reports success, notifies
        /// the user. Exceptions are logged and written to objResult instead of being thrown, and
        /// the return value is the status update's result.
        /// </summary>
        public static bool UpdateWithdrawalRequestStatus(string strTxnRefNo, string strStatus,string strAmt,string strProductCode, string sClientID,string sGroupID,SITemplate objTemplate,WebGenericResponse objResult)
        {
            bool bRes = false;
            try
            {
                clsPGFundAllocation clsPGFundAlloc = new clsPGFundAllocation();
                bRes = clsPGFundAlloc.UpdateFundWithdrawalStatus(objTemplate.PGConnString, sClientID, strTxnRefNo, strStatus, 0);
                if (bRes)
                {
                    string status = string.Empty;
                    // Only "A" and "C" get a label ("Accepted" or "Cancelled"); any other status
                    // code is sent with an empty status.
                    if (strStatus == "A")
                        status = "Accepted";
                    else if (strStatus == "C")
                        status = "Cancelled";

                    string dordertime = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    string product = FT.GenericBL.GenericMethods.GetProductName(strProductCode, "");

                    // strAmt is passed through unchanged, so the notification shows the amount
                    // exactly as the caller formatted it.
                    eBuzzBL.Message.SendFundWithdraw(sClientID, sGroupID, product, strAmt, dordertime, status, strTxnRefNo);
                }
            }
            catch (Exception exc)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occured while fund withdrawal cancellation request";

                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "UpdateWithdrawalRequestStatus", exc);
            }

            return bRes;
        }

        /// <summary>
        /// Sets the status of the manager database's copy of a request. The method returns nothing,
        /// so a caller learns of a failure only through objResult, and only when an exception
        /// occurs.
        /// </summary>
        public static void UpdateWithdrawalRequestStatusInManager(string strTxnRefNo, string strStatus, string sClientID, SITemplate objTemplate, WebGenericResponse objResult)
        {
            clsPGFundAllocation clsPGFundAlloc = new clsPGFundAllocation();

            try
            {
                // The result of the manager update is not checked here; only an exception marks
                // objResult as failed.
                clsPGFundAlloc.UpdateFundWithdrawalStatusInManager(objTemplate.OMConString, sClientID, strTxnRefNo, strStatus, 0);
            }
            catch (Exception exc)
            {
                objResult.ResponseStatus = false;
                objResult.ResponseString = "Error occured while fund withdrawal cancellation request";

                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "UpdateWithdrawalRequestStatusInManager", exc);
            }
        }
        #endregion
    }

}
