// Stand-in for the maker's FT.Constant library: the constants and tag numbers that WEBBL reads.
// Values follow what src writes as literals for the same fields.
namespace FT.Constant
{
    public static class Constants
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
