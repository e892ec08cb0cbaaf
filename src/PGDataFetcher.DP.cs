using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT.GenericBL;

// CheckNetNetServiceConnection of PGDataFetcher.6.cs, copied whole, for DPDataFetcher.cs while
// PGDataFetcher*.cs are still out of the build. Drop this file when PGDataFetcher.6.cs comes in.
namespace WEBBL
{
    public partial class PGDataFetcher
    {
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

                if (dsResult != null && dsResult.Tables.Count > 0 &&
                    !string.IsNullOrEmpty(Convert.ToString(dsResult.Tables[0].Rows[0]["sStatus"]))
                   && Convert.ToString(dsResult.Tables[0].Rows[0]["sStatus"]) == "0")
                {
                    arrResult[0] = "true";
                }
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
    }
}
