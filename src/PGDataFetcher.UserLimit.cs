/*
 * Processes a JSON array of fund limit requests one entry at a time, where each entry is either a
 * transfer between products (Action "T") or a deposit. A transfer checks that the manager service
 * is running and that the source balance covers the amount, then sends one debit per source
 * periodicity and, if those succeed, one credit per target periodicity; products 7 and 8 never get
 * an OMS request. A deposit queues one deposit struct per periodicity, can poll the PG database
 * for the back-office result, and then either records the allocation or rolls back the bank
 * request and allocation rows. Amounts are scaled to hundredths before they are sent or stored.
 * Every entry writes to one shared response, so ResponseObject holds the last message written.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;

using NetNetSL;
using NetNetSL.Common;

using FT.TradingBL;
using FT.GenericBL;
using FT.PGBL;
using GenericDBManipulation;
using FT.PGBL.PGRMS;
using SLDataContracts.PGModule.Reports;
using Newtonsoft.Json;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Net.NetworkInformation;
using FT.PGBL.OMSDepositStruct;
using SLDataContracts.PGModule.Bank;
using Newtonsoft.Json.Linq;

namespace WEBBL
{
    public partial class PGDataFetcher
    {
        public static WebGenericResponse UpdateUserLimit(Object strRequest)
        {
            // One response object is shared by all entries; later entries overwrite ResponseObject
            // and combine their outcome into ResponseStatus.
            WebGenericResponse objUsrLmt = new WebGenericResponse();  
            try
            {
                string strDealerId, strGroupId, strTemplateId, strAction, bankTransactionRefrenceNumber, productMasterTransactionIdFrom, productMasterTransactionIdTo;
                string strProductIDFrom, strProductIDTo;
                // The argument must be a JArray at run time; any other type throws here and the
                // outer catch turns it into the generic allocation error.
                JArray request = (dynamic)strRequest;
                double dAmount;
                int intRes = 0;
                string strErrorDesc = "";
                if (request != null && request.Count > 0)
                {
                    for (int index = 0; index < request.Count; index++)
                    {
                        strDealerId = Convert.ToString(request[index]["UserID"]);
                        strGroupId = Convert.ToString(request[index]["GroupID"]);
                        strProductIDFrom = Convert.ToString(request[index]["ProdFrm"]);
                        string strProductIDFromName = Convert.ToString(request[index]["ProdFrmNm"]);
                        strProductIDTo = Convert.ToString(request[index]["ProdToId"]);
                        string strProductIDToName = Convert.ToString(request[index]["ProdToNm"]);
                        dAmount = Convert.ToDouble(request[index]["Amt"]);
                        strTemplateId = Convert.ToString(request[index]["TemplateId"]);
                        strAction = Convert.ToString(request[index]["Action"]);
                        bankTransactionRefrenceNumber = Convert.ToString(request[index]["TransactionRefNo"]);
                        // Missing transaction ids become empty strings, and a fresh id is then
                        // fetched from the PG database when one is needed.
                        productMasterTransactionIdFrom = request[index]["ProdFrmTxnId"] != null ? Convert.ToString(request[index]["ProdFrmTxnId"]) : "";
                        productMasterTransactionIdTo = request[index]["ProdToTxnId"] != null ? Convert.ToString(request[index]["ProdToTxnId"]) : "";

                        // A request may omit the template; the user's own template is then loaded
                        // from the dealer and group ids.
                        if (string.IsNullOrWhiteSpace(strTemplateId)) //If templateId is null or empty
                        {
                            strTemplateId = new User(strDealerId, strGroupId, false, true, "", "").UserInfo.TemplateId; //Then getting templateId from user
                        }
                        
                        SITemplate objTemplate = GenericMethods.GetSITemplateObject(strTemplateId);

                        // dRemAmt starts as the requested amount in whole units and is scaled by
                        // 100 inside the try block.
                        double dRemAmt = dAmount;
                        // Length passed to stp_GetUniqueID for each generated transaction id.
                        int intTransIDLen = 12;

                        // Four handles are opened per entry: a raw-query fetcher and a Database on
                        // the template's PG connection string, one on its OM connection string,
                        // and one on the web-admin database.
                        var objRms = new GenericDBManipulation.DataFetcher(objTemplate.PGConnString);
                        Database objDB = DatabaseFactory.CreateDatabase(objTemplate.OMConString, true);
                        Database dbWebadmin = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                        Database dbPG = DatabaseFactory.CreateDatabase(objTemplate.PGConnString, true);
                        try
                        {
                            // The manager's dealer id is the prefix of every GWRmsNo built below;
                            // if the procedure returns null, the prefix is empty.
                            object objManagerId = dbWebadmin.ExecuteScalar("stp_GetManagerDealerID", objTemplate.OMIP);

                            string strManagerId = string.Empty;
                            if (objManagerId != null) strManagerId = objManagerId.ToString(); 
                            
                            // Scales to hundredths, for example an amount of 12.5 becomes 1250;
                            // the balance check and the OMS amounts below use this scaled value.
                            dRemAmt = dRemAmt * 100;
                            bool bSendReqStatus = false;

                            //****** ProductID 1-Client A/c, 7-Module Wallet, 8-Module Credit
                            if (strAction == "T") //Transfer
                            {
                                if (string.IsNullOrWhiteSpace(productMasterTransactionIdFrom))
                                {
                                    productMasterTransactionIdFrom = dbPG.ExecuteScalar("stp_GetUniqueID", intTransIDLen).ToString();
                                }

                                // The transfer runs only when at least one side is not a module
                                // product (7 or 8); a transfer from 7 to 8 or 8 to 7 does nothing
                                // and leaves the response unchanged.
                                if ((strProductIDFrom != "7" && strProductIDFrom != "8") || (strProductIDTo != "7" && strProductIDTo != "8"))
                                {
                                    clsPGFundAllocation objDL = new clsPGFundAllocation();
                                    string strManagerStatusCheck = objDL.GetManagerStatus(GenericConfigManager.WEBADMIN_CONN_STRING, objTemplate.OMIP.Trim());
                                    // Any status other than "0" stops this entry with a
                                    // not-running message; continue skips the rest of the entry
                                    // and moves to the next one.
                                    if (strManagerStatusCheck != "0")
                                    {
                                        objUsrLmt.ResponseStatus = false;
                                        objUsrLmt.ResponseObject = "NetNet Service is not running. Please contact administrator";
                                        continue;
                                    }
                                    double dAmount1 = 0;

                                    // The source side is debited, so its amount is sent negated,
                                    // for example 1250 becomes -1250.
                                    dAmount1 = -1 * (dRemAmt);
                                    string strlogMessage = string.Empty;
                                    DataSet dsPeriodicitys = dbPG.ExecuteDataSet("stp_GetMappedPeriodicity", strProductIDFrom, objTemplate.ManagerVersion);
                                    if (dsPeriodicitys != null)
                                    {
                                        // GetBalanceAmount returns a '|' separated string; the
                                        // first field is the balance, which is scaled by 100 so it
                                        // can be compared with dRemAmt.
                                        double dBalAmnt = Convert.ToDouble(GetBalanceAmount(Convert.ToInt32(strProductIDFrom), strDealerId, strGroupId, objTemplate.ManagerVersion, objTemplate).Split('|')[0]);
                                        dBalAmnt = dBalAmnt * 100;
                                        // Insufficient balance fails this entry with message PG10
                                        // before any request is sent.
                                        if (dRemAmt > dBalAmnt)
                                        {
                                            objUsrLmt.ResponseStatus = false;
                                            objUsrLmt.ResponseObject = MsgManager.GetMsgCodeValue("PG10");
                                            continue;
                                        }
                                        for (int j = 0; j < dsPeriodicitys.Tables[0].Rows.Count; j++)
                                        {
                                            objDL.DealerId = strDealerId.Trim();
                                            objDL.GroupId = strGroupId.Trim();
                                            objDL.ClientRmsNo = productMasterTransactionIdFrom.Trim();
                                            // Each periodicity gets a distinct reference by
                                            // appending the row index, for example manager id M1,
                                            // transaction 000000000123 and row 0 give
                                            // M1_000000000123_0.
                                            objDL.GWRmsNo = strManagerId.Trim() + "_" + productMasterTransactionIdFrom.Trim() + "_" + j.ToString();
                                            objDL.Amount = dAmount1;
                                            objDL.UtilizedAmount = 0;
                                            objDL.Periodicity = Convert.ToInt64(dsPeriodicitys.Tables[0].Rows[j]["nPGPeriodicityId"].ToString());
                                            objDL.ManagerId = objTemplate.OMIP.Trim();
                                            objDL.DealerCode = "";
                                            objDL.ErrMessage = "";

                                            strlogMessage = "DealerId-" + strDealerId.Trim() + " :: GroupId-" + strGroupId.Trim() + " :: ";
                                            strlogMessage = strlogMessage + "ClientRmsNo-" + productMasterTransactionIdFrom.Trim() + " :: GWRmsNo-" + strManagerId.Trim() + "_" + productMasterTransactionIdFrom.Trim() + "_" + j.ToString() + " :: ";
                                            strlogMessage = strlogMessage + "Amount-" + dAmount1.ToString() + " :: UtilizedAmount-0 :: Periodicity-" + dsPeriodicitys.Tables[0].Rows[j]["nPGPeriodicityId"].ToString() + " :: ";
                                            strlogMessage = strlogMessage + "ManagerId-" + objTemplate.OMIP.Trim() + " :: DealerCode- :: ErrMessage- ";
                                            ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** UpdateUserLimit ** Fund Allocation Message for Product ** " + strlogMessage);

                                            // SendRequestToOMS is evaluated first, so every
                                            // periodicity is sent even after an earlier failure;
                                            // (j == 0 || bSendReqStatus) resets the result on the
                                            // first row and ANDs it for later rows, so any failed
                                            // send leaves false.
                                            if (strProductIDFrom != "7" && strProductIDFrom != "8") //do not send for Module Products
                                                bSendReqStatus = objDL.SendRequestToOMS(objTemplate) && (j == 0 || bSendReqStatus);
                                            else //no request for Module Products (Module - Client, Client to Module transfers are not allowed) 
                                                bSendReqStatus = true;
                                        }
                                    }
                                    // The credit side runs only when every debit request
                                    // succeeded; if the source dataset was null, the flag stays
                                    // false and nothing is credited.
                                    if (bSendReqStatus)
                                    {
                                        // objDL is reused from the debit loop, so dealer, group,
                                        // ClientRmsNo, manager and the other fields carry over;
                                        // only GWRmsNo, Amount and Periodicity change per target
                                        // row.
                                        dsPeriodicitys = dbPG.ExecuteDataSet("stp_GetMappedPeriodicity", strProductIDTo, objTemplate.ManagerVersion);
                                        if (dsPeriodicitys != null)
                                        {
                                            for (int j = 0; j < dsPeriodicitys.Tables[0].Rows.Count; j++)
                                            {
                                                // The target transaction id is generated at most
                                                // once, on the first row, and shared by every target
                                                // periodicity.
                                                if (string.IsNullOrWhiteSpace(productMasterTransactionIdTo))
                                                {
                                                    productMasterTransactionIdTo = dbPG.ExecuteScalar("stp_GetUniqueID", intTransIDLen).ToString();
                                                }
                                                objDL.GWRmsNo = strManagerId.Trim() + "_" + productMasterTransactionIdTo.Trim() + "_" + j.ToString();
                                                // The target side is credited with the positive
                                                // scaled amount.
                                                objDL.Amount = dRemAmt;
                                                objDL.Periodicity = Convert.ToInt64(dsPeriodicitys.Tables[0].Rows[j]["nPGPeriodicityId"].ToString());

                                                strlogMessage = "DealerId-" + strDealerId + " :: GroupId-" + strGroupId + " :: ";
                                                strlogMessage = strlogMessage + "ClientRmsNo-" + productMasterTransactionIdFrom.Trim() + " :: GWRmsNo-" + strManagerId + "_" + productMasterTransactionIdFrom.Trim() + "_" + j.ToString() + " :: ";
                                                strlogMessage = strlogMessage + "Amount-" + dRemAmt.ToString() + " :: UtilizedAmount-0 :: Periodicity-" + dsPeriodicitys.Tables[0].Rows[j]["nPGPeriodicityId"].ToString() + " :: ";
                                                strlogMessage = strlogMessage + "ManagerId-" + objTemplate.OMIP + " :: DealerCode- :: ErrMessage- ";
                                                ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** UpdateUserLimit ** Fund Allocation Message for Product ** " + strlogMessage);

                                                // The same AND rule as on the debit side applies, so
                                                // bSendReqStatus ends true only if every target send
                                                // succeeded or the target is a module product.
                                                if (strProductIDTo != "7" && strProductIDTo != "8") //do not send for Module Products
                                                    bSendReqStatus = objDL.SendRequestToOMS(objTemplate) && (j == 0 || bSendReqStatus);
                                                else //no request for Module Products (Module - Client, Client to Module transfers are not allowed) 
                                                    bSendReqStatus = true;

                                                int intCounter = Convert.ToInt32(PGConfigManager.PG_FVLOOPS_COUNTER.Trim());
                                            }
                                        }
                                    }
                                    if (bSendReqStatus)
                                    {
                                        // A success on the first entry sets true; on later entries
                                        // it keeps the earlier value, so once any entry has failed
                                        // a later success cannot restore true.
                                        objUsrLmt.ResponseStatus = index == 0 || objUsrLmt.ResponseStatus;
                                    }
                                    else
                                    {
                                        objUsrLmt.ResponseStatus = false;
                                    }
                                }
                            }
                            else //Deposit
                            {
                                // Deposit path: periodicities are looked up for the source product
                                // with the fixed argument "1" and the manager version.
                                DataSet dsPeriodicity = dbPG.ExecuteDataSet("stp_GetMappedPGPeriodicity", strProductIDFrom, "1", objTemplate.ManagerVersion);
                                // The bank request flag is set to "N" before any deposit message
                                // goes out.
                                dbPG.ExecuteNonQuery("stp_PGUpdateBankRequestFlag", bankTransactionRefrenceNumber, "N");
                               
                                string strCashCollateral = "";
                                // Starts as success, so without the back-office response check a
                                // deposit counts as done once its messages are sent.
                                int intTranStatus = 1;

                                PGDeposit objStructWriter = null;

                                // References longer than 20 characters use message code 13015;
                                // shorter ones use the configured PG message code.
                                if (bankTransactionRefrenceNumber.Length > 20)
                                {
                                    objStructWriter = new PGDeposit(objTemplate.PGMsmqpath, Int16.Parse("13015"));
                                }
                                else
                                {
                                    objStructWriter = new PGDeposit(objTemplate.PGMsmqpath, Int16.Parse(PGConfigManager.PG_MSG_CODE));
                                }

                                for (int j = 0; j < dsPeriodicity.Tables[0].Rows.Count; j++)
                                {

                                    tagDepositStruct tagStruct = new tagDepositStruct();
                                    tagStruct.DealerId = strDealerId;
                                    tagStruct.Periodicity = Int64.Parse(dsPeriodicity.Tables[0].Rows[j]["nPGPeriodicityId"].ToString());


                                    strCashCollateral = Convert.ToString(dAmount);
                                    // The amount goes through a decimal to avoid double rounding
                                    // before scaling; the long cast truncates, so 12.345 becomes
                                    // 1234.5 and then 1234.
                                    tagStruct.CashCollateral = (long)(Decimal.Parse(strCashCollateral) * 100);
                                    tagStruct.GroupId = strGroupId;
                                    tagStruct.ManagerId = objTemplate.OMIP;
                                    tagStruct.TransactionId = bankTransactionRefrenceNumber;
                                    tagStruct.RequestStatusFlag = "Y";
                                    tagStruct.ManagerVersion = objTemplate.ManagerVersion;

                                    string strlogMessage = "DealerId-" + strDealerId + " :: GroupId-" + strGroupId + " :: ";
                                    strlogMessage = strlogMessage + "ClientRmsNo-" + productMasterTransactionIdFrom.Trim() + " :: GWRmsNo-" + strManagerId + "_" + productMasterTransactionIdFrom.Trim() + "_" + j.ToString() + " :: ";
                                    strlogMessage = strlogMessage + "Amount-" + strCashCollateral + " :: Periodicity-" + dsPeriodicity.Tables[0].Rows[j]["nPGPeriodicityId"] + " :: ";
                                    strlogMessage = strlogMessage + "ManagerId-" + objTemplate.OMIP + " :: DealerCode- :: ErrMessage- :: TransactionRefNo-" + bankTransactionRefrenceNumber + " :: ManagerVersion- " + objTemplate.ManagerVersion;
                                    ErrorLogInfo.WriteInfoLog("PGDatafetcher.cs ** UpdateUserLimit ** Fund Transfer requst to Odin ** " + strlogMessage);

                                    // For manager versions in the 10x-plus list, with the response
                                    // check switched on, the flag is cleared so the back office
                                    // reports the result, which the polling loop below reads.
                                    if (GenericConfigManager.MANAGER_VERSION_10XPLUS_SSO_LIST.ContainsKey(objTemplate.ManagerVersion) && PGConfigManager.PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN == "ON")
                                    {
                                        tagStruct.RequestStatusFlag = ""; //BO to return Response Status (In 10x+)
                                    }

                                    objStructWriter.Add(tagStruct);
                                    if (strProductIDFrom.Trim() == "")
                                    {
                                        strProductIDFrom = "1";
                                    }
                                }

                                // All structs queued in the loop are sent together after it
                                // finishes.
                                objStructWriter.SendDataToOMS(); //Send Request messages
                                                                
                                //****** Check BO response for each Periodicity. After this we can do fund transfer
                                if (GenericConfigManager.MANAGER_VERSION_10XPLUS_SSO_LIST.ContainsKey(objTemplate.ManagerVersion) && PGConfigManager.PG_LIMITUPDATE_RESPONSECHECK_FROM_ODIN == "ON")
                                {
                                    int ifvLoops = ConfigManager.PG_FUNDTRANSFER_LOOPS;
                                    int i = 1;
                                    // In check mode the status starts as failure and becomes
                                    // success only if the database reports "1".
                                    intTranStatus = 0;
                                    string strTranStatus = "";
                                    string strTranErrorDesc = "";
                                    // Polls up to PG_FUNDTRANSFER_LOOPS times, sleeping between
                                    // polls only while the status is "-1" (pending); with 3 loops
                                    // and statuses -1, -1, 1 it succeeds after two sleeps. If the
                                    // result has no tables, strTranStatus stays empty, which is
                                    // not "-1", so the loop stops at once and the entry fails;
                                    // three pending results also leave it failed.
                                    for (i = 1; i <= ifvLoops; i++)
                                    {
                                        DataSet retVal = dbPG.ExecuteDataSet("stp_PGCheckFundPeriodicityMapping", strDealerId, strGroupId, bankTransactionRefrenceNumber);
                                        if (retVal.Tables.Count > 0)
                                        {
                                            strTranStatus = Convert.ToString(retVal.Tables[0].Rows[0]["nStatus"]);
                                            if (strTranStatus == "1")
                                                intTranStatus = 1;
                                            else
                                                intTranStatus = 0;
                                            strTranErrorDesc = Convert.ToString(retVal.Tables[0].Rows[0]["sErrorDesc"]);
                                        }

                                        if (strTranStatus != "-1") //if status is pending then retry, otherwise break the loop
                                            break;

                                        System.Threading.Thread.Sleep(ConfigManager.PG_FUNDTRANSFER_RESPONSE_SLEEP_INTERVAL);
                                    }
                                    ErrorLogInfo.WriteInfoLog("PGDataFetcher.cs ** ProcessAllBankResponse ** UserId:" + strDealerId + " - Transaction Status: " + strTranStatus + " - intTranStatus: " + Convert.ToString(intTranStatus) + " - Error Desc: " + strTranErrorDesc + " - TransactionReferenceNo: " + bankTransactionRefrenceNumber);
                                }
                                //***********************************************

                                int ClientCheck = 1;
                                // dActualAmt is in hundredths, the same scaled value sent to the
                                // back office.
                                double dActualAmt = dRemAmt;

                                if (intTranStatus == 1)
                                {

                                    // The statement is built as text, so each string value has its
                                    // single quotes doubled to stay inside its literal; a null
                                    // value becomes an empty literal through ?. and interpolation.
                                    string strQuery = $"Exec stp_PGInsertFundAllocationRequest {ClientCheck}, '{strDealerId?.Replace("'", "''")}', ";
                                    strQuery += $"{dActualAmt}, '{bankTransactionRefrenceNumber?.Replace("'", "''")}', 'PG', ";
                                    strQuery += $"'{strDealerId?.Replace("'", "''")}', '{strGroupId?.Replace("'", "''")}'";
                                    objRms.ExecuteQuery(strQuery, ref intRes, ref strErrorDesc);
                                    objRms.CloseConnection();
                                    // A non-zero result from the insert is only logged; the entry
                                    // still counts as a success below.
                                    if (intRes != 0)
                                    {
                                        ErrorLogInfo.WriteInfoLog("PGDataFetcher.cs ** UpdateUserLimit **" + strErrorDesc);
                                    }
                                    objUsrLmt.ResponseStatus = index == 0 || objUsrLmt.ResponseStatus;
                                }
                                else
                                {
                                    // Either of both failed

                                    dbPG.ExecuteNonQuery("stp_PGUpdateBankRequestFlagForFailure", bankTransactionRefrenceNumber, "N");
                                    
                                    // On failure the bank request is flagged again and the
                                    // allocation row is deleted from both the PG and the OM
                                    // databases with the same keys and scaled amount.
                                    dbPG.ExecuteNonQuery("stp_PGDeleteFundAllocationForPGFailure", strDealerId, strGroupId, 1, bankTransactionRefrenceNumber, dActualAmt);

                                    objDB.ExecuteNonQuery("stp_PGDeleteFundAllocationForPGFailure", strDealerId, strGroupId, 1, bankTransactionRefrenceNumber, dActualAmt);
                                    
                                    
                                    objUsrLmt.ResponseStatus = false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure inside one entry marks the whole response failed, but the
                            // for loop goes on with the next entry.
                            objUsrLmt.ResponseStatus = false;
                            objUsrLmt.ResponseObject = "Error occurred, while allocating funds";
                            ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "UpdateUserLimit", ex);
                        }
                    }
                }
                else
                {
                    // A null or empty array fails the request without touching any database.
                    objUsrLmt.ResponseStatus = false;
                    objUsrLmt.ResponseObject = "Request data is null";
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-entry block, such as a request that is not a
                // JArray.
                objUsrLmt.ResponseStatus = false;
                objUsrLmt.ResponseObject = "Error occurred, while allocating funds";
                ErrorLogInfo.WriteWCFErrorLog("PGDatafetcher.cs", "UpdateUserLimit", ex);
            }
            return objUsrLmt;           
        }
    }
}
