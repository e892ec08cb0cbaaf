// Stand-in for the maker's FT.Constant library: the constants and tag numbers that WEBBL reads.
// Values follow what src writes as literals for the same fields.
namespace FT.Constant
{
    public class Constants
    {
        public const string DELIMITER_EQUAL = "=";
        public const string DELIMITER_VERTICAL_BAR = "|";
        public const string DELIMITER_COLON = ":";
        public const string DELIMITER_DOLLAR = "$";
        public const long C_V_NSECDS_DECLOC = 10000000;

        /// <summary>Message types (tag 64); ints, so ToString() prints the number.</summary>
        public static class TransactionCode
        {
            public const int _102 = 102;
            public const int _201 = 201;
            public const int _271 = 271;
            public const int _272 = 272;
        }

        /// <summary>The client product a request comes from.</summary>
        public enum RequestProduct
        {
            NET,
            NetHT,
            UI_NetNetHT,
            ePlatform,
            eApps,
            eDiet,
            Diet,
            PG,
            RestAPISession,
            OtherProducts
        }

        public enum Segment
        {
            NSECapital = 1,
            NSEDerivative = 2,
            BSECapital = 3,
            BSEDerivative = 4,
            MCXDerivative = 5
        }
    }
}

namespace FT.Constant
{
    /// <summary>
    /// Tags of the portfolio, workspace and scrip-detail requests: ints, read both as FindValue keys
    /// and through ToString(). Where src writes the same field as a literal, that number is used
    /// (4 session, 7 token, 67 account, 396 account number, 397 login id, 5015 template); the
    /// others are numbered here from 5201.
    /// </summary>
    public static class GenericTags
    {
        public const int OCSession = 4;
        public const int so_CurrentSessionId = 4;
        public const int so_ScripCode = 7;
        public const int UserOrAccount = 67;
        public const int UserorAccountNumber = 396;
        public const int UserID = 397;
        public const int TemplateId = 5015;
        public const int so_SITemplateID = 5015;
        public const int RequestorIP = 5201;
        public const int so_ForOneCode = 5202;
        public const int so_ISINOrBroadcast = 5203;
        public const int so_SectorCode = 5204;
        public const int so_AssetClass = 5205;
        public const int AlertsDataForSS = 5206;
        public const int WindowID = 5207;
        public const int WidthOfWindow = 5208;
        public const int HeightOfWindow = 5209;
        public const int TopOfWindow = 5210;
        public const int GroupingFlag = 5211;
        public const int WindowReqFields = 5212;
        public const int WindowName = 5213;
        public const int CurrentWindowCount = 5214;
        public const int Clientcode = 5215;
    }
}

namespace FT.TradingBL.Constants
{
    /// <summary>The trading library's own name for the profile tags of FT.Constant.</summary>
    public static class TagValues
    {
        public enum Profile
        {
            ProfileId = FT.Constant.TagValues.Profile.ProfileId,
            TemplateId = FT.Constant.TagValues.Profile.TemplateId
        }
    }
}
