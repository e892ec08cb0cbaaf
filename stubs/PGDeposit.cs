// Stand-in for the maker's FT.PGBL.OMSDepositStruct, also named OMSDepositStruct (deposit and release
// messages to the trading manager). A deposit message is written into the manager's queue folder (the last part of the
// template's PG queue path, "pgqueue") and the manager stand-in applies it to the client's
// periodicity funds and records the transaction's status (stp_PGManagerDeposit).
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace OMSDepositStruct
{
    /// <summary>A deposit (or, flag C, a cancelled withdrawal) of one periodicity; CashCollateral as the caller sends it.</summary>
    public struct tagDepositStruct
    {
        public string DealerId;
        public long Periodicity;
        public long CashCollateral;
        public string GroupId;
        public string ManagerId;
        public string TransactionId;
        public string RequestStatusFlag;
        public string ManagerVersion;
    }

    public class PGDeposit
    {
        private readonly string strQueuePath;
        private readonly short iMsgCode;
        private readonly List<tagDepositStruct> lstDeposits = new List<tagDepositStruct>();

        public PGDeposit(string strQueuePath, short iMsgCode)
        {
            this.strQueuePath = strQueuePath;
            this.iMsgCode = iMsgCode;
        }

        public void Add(tagDepositStruct tDeposit)
        {
            lstDeposits.Add(tDeposit);
        }

        /// <summary>Writes each deposit to the manager's queue; the manager stand-in applies it.</summary>
        public bool SendDataToOMS()
        {
            MSMQHandler.OrdrEQueuewriter writer = new MSMQHandler.OrdrEQueuewriter(strQueuePath, MSMQHandler.MessageFormat.Byte, 3);
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
            foreach (tagDepositStruct tDeposit in lstDeposits)
            {
                writer.WriteMessage(Encoding.UTF8.GetBytes("DEPOSIT|" + iMsgCode + "|" + tDeposit.DealerId + "|" + tDeposit.GroupId + "|" + tDeposit.Periodicity + "|"
                    + tDeposit.CashCollateral + "|" + tDeposit.TransactionId + "|" + tDeposit.RequestStatusFlag + "|" + tDeposit.ManagerId + "|" + tDeposit.ManagerVersion));
                db.ExecuteNonQuery("stp_PGManagerDeposit", tDeposit.DealerId, tDeposit.GroupId, tDeposit.Periodicity, tDeposit.CashCollateral,
                    tDeposit.TransactionId, tDeposit.RequestStatusFlag);
            }
            return true;
        }
    }
}

namespace FT.PGBL.OMSDepositStruct
{
    /// <summary>The same deposit under the library's namespace (PGDataFetcher.UserLimit.cs imports it; PGDataFetcher.ManagerAndBankLists.cs names it OMSDepositStruct).</summary>
    public struct tagDepositStruct
    {
        public string DealerId;
        public long Periodicity;
        public long CashCollateral;
        public string GroupId;
        public string ManagerId;
        public string TransactionId;
        public string RequestStatusFlag;
        public string ManagerVersion;
    }

    public class PGDeposit : global::OMSDepositStruct.PGDeposit
    {
        public PGDeposit(string strQueuePath, short iMsgCode) : base(strQueuePath, iMsgCode)
        {
        }

        public void Add(tagDepositStruct tDeposit)
        {
            Add(new global::OMSDepositStruct.tagDepositStruct
            {
                DealerId = tDeposit.DealerId,
                Periodicity = tDeposit.Periodicity,
                CashCollateral = tDeposit.CashCollateral,
                GroupId = tDeposit.GroupId,
                ManagerId = tDeposit.ManagerId,
                TransactionId = tDeposit.TransactionId,
                RequestStatusFlag = tDeposit.RequestStatusFlag,
                ManagerVersion = tDeposit.ManagerVersion
            });
        }
    }
}
