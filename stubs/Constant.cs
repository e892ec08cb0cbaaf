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
            OtherProducts,
            ETWEB
        }

        public enum Segment
        {
            NSECapital = 1,
            NSEDerivative = 2,
            BSECapital = 3,
            BSEDerivative = 4,
            MCXDerivative = 5
        }

        /// <summary>
        /// Request tags of DataFetcher.5.cs. Where src writes the same field as a literal, that number
        /// is used: 4 session, 67 client (account), 68 password, 396 branch (group), 397 user id,
        /// 5015 template, 5016 manager version. The others are numbered here from 5401.
        /// </summary>
        public enum FieldId
        {
            SESSIONID = 4,
            CLIENTID = 67,
            PWD = 68,
            BRANCHID = 396,
            UID = 397,
            TEMPLATE_CODE = 5015,
            MANAGER_VERSION = 5016,
            LEVEL = 5401,
            QUERY_ID = 5402,
            INITRTYPE = 5403,
            INITRID = 5404,
            MISC_DISP_NAME = 5405,
            MODES = 5406,
            FILTER_TYPE = 5407,
            INDICESDATA = 5408,
            ADVISOR_ID = 5409,
            PART_CODE = 5410,
            ALL_CLIENT = 5411,
            BRACKET_CODE = 5412,
            QUERYSTAMPID = 5413
        }

        /// <summary>
        /// Request and response tags of DataFetcher.7.cs, as DataFetcher.6.cs and the profile jobs
        /// write them: 67 account, 396 sub-account, 397 login id, 5004 exchange order, 5016 company
        /// user number, 465 view, 5015 template (product list), 31 symbol; 1 segment, 7 token,
        /// 29 instrument, 33 expiry, 34 strike, 35 option type, 399 decimal locator (the alert
        /// request); 301, 302, 305, 5043-5046, 5052, 5081, 5082 as GetProfileScrips writes them.
        /// LoginUserSegExch has no literal and is numbered here (5420).
        /// </summary>
        public enum RequestParams
        {
            MarketSegmentId = 1,
            Token = 7,
            InstrumentName = 29,
            Symbol = 31,
            ExpiryDate = 33,
            StrikePrice = 34,
            OptionType = 35,
            TradeAccountNumber = 67,
            ProfileId = 301,
            ProfileName = 302,
            ExchangeMetrics = 305,
            SubtradeAcNo = 396,
            LoginId = 397,
            DecimalLocator = 399,
            AdvanceView = 465,
            ExchangeOrder = 5004,
            ProductList = 5015,
            CompanyUserNo = 5016,
            TemplateName = 5043,
            ColumnPreference = 5044,
            IsDefault = 5045,
            SortByColumn = 5046,
            ColumnFreezeTill = 5052,
            DefaultFeatureOrder = 5081,
            AlphabeticOrder = 5082,
            LoginUserSegExch = 5420
        }

        /// <summary>
        /// Report column ids of the net position and stock view templates: 1 exchange and 5002 ISIN
        /// (the stock view's filters), 11 buy/sell, 31 symbol, 32 series, 33 expiry, 34 strike,
        /// 35 option type, 43 instrument (GetFormatedRecoreds), 67/396/5016 account, sub-account and
        /// company user number, 5003 user name (as the requests and the login write them). The
        /// others are numbered here from 5301.
        /// </summary>
        public enum VisibleStocksColumns
        {
            Exchange = 1,
            TransactionType = 11,
            Symbol = 31,
            Series = 32,
            ExpiryDate = 33,
            StrikePrice = 34,
            OptionType = 35,
            Instrument = 43,
            TradeAccountNumber = 67,
            SubtradeAccount = 396,
            UserName = 5003,
            CompanyUserNo = 5016,
            SourceOfTrade = 5301,
            TargetCompID = 5302,
            SenderSubID = 5303,
            SenderLocID = 5304,
            TraderMnemonic = 5305,
            MarketSegmentId = 5306,
            Product = 5307,
            Position = 5308
        }

        /// <summary>Capital-market segments, numbered as Segment (NSE 1, BSE 3); MSE has no literal and is 6 here.</summary>
        public enum MarketSegmentId
        {
            NSECM = 1,
            BSECM = 3,
            MSECM = 6
        }

        /// <summary>Refresh requests to the risk server: 4 is the holdings refresh (GetMWStockViewUpdate writes 4 before the same GetMyHolding).</summary>
        public enum RMSReqType
        {
            RMSPosition = 4
        }
    }

    /// <summary>The delimiters of a "tag=value|tag=value" request.</summary>
    public static class ConstantsBase
    {
        public const char REQUEST_FIELD_DELIMITER = '|';
        public const char REQUEST_PARAM_DELIMITER = '=';
    }

    /// <summary>The parts of a "tag=value" pair.</summary>
    public enum RequestParam
    {
        FIELD_ID = 0,
        VALUE = 1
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
