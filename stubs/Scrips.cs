// Stand-in for names of the maker's libraries that WEBBL's files use: DataFetcher.ScripSearchAndMenus.cs imports only
// FT.Constant (and the aliases GBL and TBL), yet names Scrip, Constants and VendorAdaptor unqualified.
// Scrip and Constants are the trading library's Scrip and FT.Constant's Constants, seen from inside
// namespace WEBBL; the settings of FT.GenericBL and its Constants tags are here too. User is the trading
// library's User under the name WEBBL's files use where FT.UserBL (with its own User) is imported too.
// Tag numbers: where src writes the same field as a literal, that literal is used (5015 template,
// 67 user id, 396 group); sLocalLanguage (5216) follows the numbering of FT.Constant.GenericTags.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WEBBL
{
    /// <summary>The trading library's Scrip under the name WEBBL's files use without a using of FT.TradingBL.</summary>
    public class Scrip : FT.TradingBL.Scrip
    {
    }

    /// <summary>FT.Constant's Constants, so that the name stays one type where FT.GenericBL (with its own Constants) is imported too.</summary>
    public class Constants : FT.Constant.Constants
    {
    }

    /// <summary>
    /// The trading library's User, seen from inside namespace WEBBL, so that the name stays one type where
    /// FT.UserBL (with its own User, the payment gateway's ledger) is imported too.
    /// </summary>
    public class User : FT.TradingBL.User
    {
        public User(string strUserId, string strPassword, string strTokenPassword, string strGroupId, string strClientIP,
            int iTerminalNo, string strAppSessionId, bool blIsChatAllowed, bool blIsOrderStatusAllowed, bool blIsWeb,
            string strMessageType, bool blCreateTPin, string strFwdToken, bool blIsHTML5)
            : base(strUserId, strPassword, strTokenPassword, strGroupId, strClientIP, iTerminalNo, strAppSessionId, blIsChatAllowed,
                blIsOrderStatusAllowed, blIsWeb, strMessageType, blCreateTPin, strFwdToken, blIsHTML5)
        {
        }

        public User(string strUserId, string strGroupId, string strOCToken) : base(strUserId, strGroupId, strOCToken)
        {
        }

        public User(string strUserId, string strPassword, string strNewPassword, string strVendorCode, string strClientIP,
            int iOrderCount, string strReserved, bool blIsSklLoginMode, bool blIsBSEFloorReq)
            : base(strUserId, strPassword, strNewPassword, strVendorCode, strClientIP, iOrderCount, strReserved, blIsSklLoginMode, blIsBSEFloorReq)
        {
        }

        public User(string strUserId, string strGroupId) : base(strUserId, strGroupId)
        {
        }

        public User(string strUserId, string strGroupId, bool blIsUser, bool blIsBranch, string strReserved1, string strReserved2)
            : base(strUserId, strGroupId, blIsUser, blIsBranch, strReserved1, strReserved2)
        {
        }

        public User(string strUserId, string strGroupId, bool blIsUser, bool blIsBranch) : base(strUserId, strGroupId, blIsUser, blIsBranch)
        {
        }
    }
}

namespace FT.Constant
{
    public static class VendorAdaptor
    {
        /// <summary>Fields of a vendor's request: the template (tag 5015, as src writes it elsewhere) and the client's culture.</summary>
        public enum VendorColumn
        {
            pVersionId = 5015,
            sLocalLanguage = 5216
        }
    }
}

namespace FT.GenericBL
{
    /// <summary>Tags of the user and the branch (group): 67 and 396, as src writes them (ChangePTN, the login).</summary>
    public static class Constants
    {
        public const int USERID = 67;
        public const int BRANCH = 396;
    }

    public static class ConfigParams
    {
        public static string PRODUCTS_ALLOWED { get { return Settings.Get("PRODUCTS_ALLOWED"); } }
    }
}

