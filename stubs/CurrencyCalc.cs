// Stand-in for the maker's FT.TradingBL.CurrencyCalc: the currency master of tbl_Currencies
// (stp_GetCurrencyList).
using System;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    public class CurrencyCalc
    {
        /// <summary>
        /// The currencies of a code and name (empty for all) and status ("1" active); a failure comes
        /// back as ResponseStatus false (logged), not as an exception.
        /// </summary>
        public GenericResponse GetCurrencyList(string strCurrencyCode, string strCurrencyName, string strStatus, string strConnection)
        {
            GenericResponse response = new GenericResponse();
            try
            {
                response.ResponseDataset = DatabaseFactory.CreateDatabase(strConnection, true).ExecuteDataSet("stp_GetCurrencyList", strCurrencyCode, strCurrencyName, strStatus);
                response.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("CurrencyCalc", "GetCurrencyList", ex.Message);
            }
            return response;
        }
    }
}
