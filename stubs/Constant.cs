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
        /// Tags of the alert and filter-watch requests. AddAlert reads 397, 67, 396, 5016 and 5015 where
        /// DeleteAlert reads HISTORICALUSER, NAlertNumber, MSECSEGMENT, SCRIPTOKEN and TEMPLTNAME, so those
        /// take these numbers; the three filter-watch figures, which src never writes as literals, are
        /// numbered here from 5301.
        /// </summary>
        public enum fields
        {
            NAlertNumber = 67,
            MSECSEGMENT = 396,
            HISTORICALUSER = 397,
            TEMPLTNAME = 5015,
            SCRIPTOKEN = 5016,
            FWVALUEINTERVAL = 5301,
            FILTERWATCHTIMEINTERVAL = 5302,
            FILTERWATCHCUMULATIVETRIGGER = 5303
        }

        /// <summary>
        /// Tags of the fund-report and collateral requests (DataFetcher.FundReportsAndCollateral.cs): ints, read both as
        /// FindValue keys and through ToString(). Where src writes the same field as a literal, that
        /// number is used (67 dealing account, 396 group, 397 user id, 5015 template); the others are
        /// numbered here from 5401.
        /// </summary>
        public static class ReqVariables
        {
            public const int TRADER_ID = 67;
            public const int UCC = 396;
            public const int USER_ID = 397;
            public const int OCID = 5015;
            public const int CompanyId = 5401;
            public const int PageNo = 5402;
            public const int FROM_DT = 5403;
            public const int TO_DT = 5404;
            public const int PageIndex = 5405;
            public const int ReportType = 5406;
            public const int NoOfRows = 5407;
            public const int IsMobileApp = 5408;
            public const int PageSize = 5409;
            public const int ListSize = 5410;
            public const int ProductCode = 5411;
            public const int TransactionType = 5412;
            public const int InitiatedBy = 5413;
            public const int FundWithdrawalStatus = 5414;
            public const int TEMPLATE_ID = 5415;
            public const int Periodicity = 5416;
            public const int OAMPTerminalID = 5417;
        }

        /// <summary>
        /// Tags of the margin, depth, notice and preference requests (DataFetcher.MarginDepthAndPreferences.cs), read as
        /// numbers. Where src writes the same field as a literal, that number is used (4 session,
        /// 67 user, 396 group, 397 client, 5015 template); the others are numbered here from 5301.
        /// </summary>
        public enum RequestParamIDs
        {
            SessionInfo = 4,
            UserId = 67,
            GroupId = 396,
            ClientId = 397,
            SITemplateID = 5015,
            Flag = 5301,
            SegmentFlag = 5302,
            Date = 5303,
            BookType = 5304,
            MarketType = 5305,
            MarketSegment = 5306,
            SecurityId = 5307,
            Periodicity = 5308,
            BookId = 5309,
            GridRowId = 5310,
            ThemeId = 5311,
            ExchangeId = 5312,
            IsMDController = 5313,
            IsMDRecorder = 5314,
            IsUpdatesAllowed = 5315,
            IsEngIncsBooked = 5316,
            RefreshRecordCountInPages = 5317,
            RefreshIntervalInSecs = 5318,
            PageZoomIn = 5319,
            PageZoomOut = 5320,
            OrderLottery = 5321,
            EntryMode = 5322,
            GridViewPage = 5323,
            StartupView = 5324,
            IsMarketWatch = 5325,
            MaximizeLimit = 5326,
            MaximizeThreshold = 5327,
            GridFontSize = 5328,
            MarketDepth = 5329,
            MarketWatchGroupName = 5330,
            PageIndex = 5331,
            IsAverageTraded = 5332,
            CloseCalculation = 5333,
            ExchangeBroadCast = 5334
        }

        /// <summary>Risk-server message codes; the margin report is 7, as DataFetcher.OptionsChainAndHotkeys.cs writes it.</summary>
        public enum enumMsgCode
        {
            MARGIN_RPT = 7
        }

        /// <summary>The margin report's request to the risk server: the same margin-report message (7).</summary>
        public enum MarginReportMode
        {
            MARGINREPORTBODY = 7
        }

        /// <summary>Risk-server request types besides the literals src writes (2 positions, 4 holdings); numbered here.</summary>
        public enum BackendMessageTypes
        {
            OC_MTM_MSG_TYPE = 9
        }

        /// <summary>The client a notice was accepted or rejected from.</summary>
        public enum AddendumNoticeProducts
        {
            NETNET_HT = 1,
            NETNET_HT_TAB = 2,
            NETNET_HT_MOBILE = 3
        }

        // Request tags of the preference, mailbox, bulk-order and pivot-point jobs (DataFetcher.PreferencesMailsAndPivotPoints.cs).
        // Where src writes the same field as a literal, that number is used: 5015 template, 4 session,
        // 67 client, 1 segment, 7 token, 29 instrument, 31 symbol, 32 series, 33 expiry, 35 option type,
        // 72 order type, 471 product type (CommDataFetcher.cs); the others are numbered here from 5401.
        public const int REQUEST_SITEMPLATE = 5015;
        public const int REQUEST_SESSIONID = 4;
        public const int REQUEST_CLIENTID = 67;
        public const int REQUEST_SEGMENTID = 1;
        public const int REQUEST_MARKETSEGEMENTID = 1;
        public const int REQUEST_TOKENNO = 7;
        public const int REQUEST_INSTRUMENT = 29;
        public const int REQUEST_SYMBOL = 31;
        public const int REQUEST_SERIES = 32;
        public const int REQUEST_EXPIRYDATE = 33;
        public const int REQUEST_OPTIONTYPE = 35;
        public const int REQUEST_ORDERTYPE = 72;
        public const int REQUEST_PRODUCTTYPE = 471;
        public const int REQUEST_VALIDITY = 5401;
        public const int REQUEST_ORDERENTRYSHOWDIALOG = 5402;
        public const int REQUEST_ORDERENTRYQUANTITYMULTIPLIER = 5403;
        public const int REQUEST_ORDERENTRYPRICEMULTIPLIER = 5404;
        public const int REQUEST_ORDERENTRYQUANTITYCLEANMODE = 5405;
        public const int REQUEST_ORDERENTRYPRICECLEANMODE = 5406;
        public const int REQUEST_ORDERENTRYSTOPLOSSTHRESHOLD = 5407;
        public const int REQUEST_ORDERENTRYTAKEPROFITTHRESHOLD = 5408;
        public const int REQUEST_ORDERENTRYDISPLAYQUANTITY = 5409;
        public const int REQUEST_ORDERENTRYDISCLOSEDQUANTITY = 5410;
        public const int REQUEST_ORDERENTRYTHRESHOLD = 5411;
        public const int REQUEST_NID = 5412;
        public const int REQUEST_FLAG = 5413;
        public const int REQUEST_FROMDATE = 5414;
        public const int REQUEST_TODATE = 5415;
        public const int REQUEST_SUBJECT = 5416;
        public const int REQUEST_CONTENT = 5417;
        public const int REQUEST_CLIENTNAME = 5418;
        public const int REQUEST_ADMINNAME = 5419;
        public const int REQUEST_SEARCHTYPE = 5420;
        public const int REQUEST_SELECTEDSEGMENTID = 5421;

        public const string EXCHANGE_NSE = "NSE";
        public const string EXCHANGE_BSE = "BSE";
        public const string INSTRUMENT_EQUITIES = "EQUITIES";

        /// <summary>What a request to the risk server answers once it is queued (src compares it with "Y").</summary>
        public const string MESSAGEY = "Y";

        // Keys of the chain, hotkey and funds jobs (DataFetcher.OptionsChainAndHotkeys.cs): ints, so that GetHashCode() and
        // ToString() both give the number. Literals of src for the same fields: 67 client, 5015 template,
        // 4 session, 397 login id, 1 segment; 5043-5052 and 5081-5082 are the column-template fields that
        // DataFetcher.LoginAndMWProfiles.cs writes. The others are numbered here from 5431.
        public static class EXCHANGEREQUESTKEYS
        {
            public const int sClientCode = 67;
            public const int sITemplateId = 5015;
            public const int sToken = 4;
            public const int sUserid = 397;
            public const int sMarketSegmentId = 1;
            public const int sScripId = 5431;
            public const int sScripName = 5432;
            public const int iUserType = 5433;
            public const int sCoBrCode = 5434;
            public const int iOpChToken = 5435;
            public const int iExchange = 5436;
        }

        public static class WATCHKEYS
        {
            public const int sGreeksAsPrice = 5441;
            public const int sGreeksVolatility = 5442;
            public const int sGreeksHistoricalDays = 5443;
            public const int sGreeksInterestRate = 5444;
            public const int sGreeksDividendYield = 5445;
            public const int sGreeksValuationModelId = 5446;
            public const int iGreeksCalAccordingly = 5447;
            public const int iGreeksTransposeColTable = 5448;
            public const int sBrokerCode = 5449;
        }

        public static class MOBILETRADINGKEYS
        {
            public const int sMobileUserCategory = 5451;
        }

        public static class SORTKEYS
        {
            public const int sTemplateName = 5043;
        }

        public static class TEMPLATEKEYS
        {
            public const int sAssignedKeys = 5044;
            public const int iDefault = 5045;
            public const int sSortOn = 5046;
            public const int sFontSize = 5052;
            public const int sNotAssignedKeys = 5082;
            public const int iNoOfCol = 5452;
        }

        public static class Exchangeoptionschainwatchkeys
        {
            public const int sDefaultColumnPreference = 5081;
        }

        public static class StandardExchangeKeys
        {
            public const int sRecords = 5453;
            public const int sForSegmentId = 5454;
            public const int sFromOrderbook = 5455;
        }

        /// <summary>
        /// Request tags of DataFetcher.EventScannerIndicesAndBooks.cs. Where src writes the same field as a literal, that number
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
        /// Request and response tags of DataFetcher.HoldingsAndMessages.cs, as DataFetcher.NetPositionAndStockView.cs and the profile jobs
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
            LoginUserSegExch = 5420,
            // The equity SIP's tags (EQSIPDataFetcher.cs). Where src writes the same field as a literal,
            // that number is used: 1 segment, 4 session, 7 token, 31 symbol, 32 series, 67 user id,
            // 396 group, 5015 template (also the node id GetScripSymbols takes as its template); the
            // others are numbered here from 5601.
            USER_ID = 67,
            GROUP_ID = 396,
            TEMPLATE_ID = 5015,
            SESSION_ID = 4,
            MARKET_SEGMENT_ID = 1,
            EQSIP_SCRIP_TOKEN = 7,
            SYMBOL = 31,
            EQSIP_SYMBOL = 31,
            SERIES = 32,
            NNET_NODE_ID = 5015,
            OTHER_PROD_USER_ID = 5601,
            OTHER_PROD_GROUP_ID = 5602,
            EQSIP_FREQUENCY_ID = 5603,
            EQSIP_TRANSACTION_TYPE = 5604,
            EQSIP_LTP = 5605,
            EQSIP_INVESTED_BY = 5606,
            EQSIP_QUANTITY = 5607,
            EQSIP_CAP_PRICE = 5608,
            EQSIP_FREQUENCY_DAYS = 5609,
            EQSIP_FREQUENCY_WEEKS = 5610,
            EQSIP_FREQUENCY_START_DATE = 5611,
            EQSIP_INSTALLMENTS = 5612,
            EQSIP_STATUS_TYPE = 5613,
            EQSIP_BASKET_NAME = 5614,
            EQSIP_FREQUENCY_DAY = 5615,
            EQSIP_FREQUENCY_WEEK = 5616,
            EQSIP_SPECIFIC_DATE = 5617,
            EQSIP_FREQUENCY_MONTH = 5618,
            EQSIP_SIP_ID = 5619,
            IP = 5620,
            EQSIP_TRANSACTION_TYPE_NAME = 5621,
            TRANSACTION_TYPE = 5622,
            EQSIP_ASSET_TYPE = 5623,
            EQSIP_FROM_DT = 5624,
            EQSIP_TO_DT = 5625,
            EQSIP_DATE_TYPE = 5626,
            MANAGER_IP = 5627,
            EQSIP_SIP_ORDER_DETAILS_ID = 5628,
            EQSIP_ORDER_BOOK_STATUS = 5629,
            EQSIP_ORDER_BOOK_TRANSACTION_TYPE = 5630,
            SCRIP_TYPE = 5631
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

        /// <summary>
        /// Tags of the payout, margin and payment-gateway requests of DataFetcher.PayoutAndPaymentGateway.cs. Where src writes
        /// the same field as a literal, that number is used: 4 session, 7 scrip token, 67 user id, 396
        /// group, 397 client code, 5015 template (GetSITemplateObject reads Tag_OCToken), -106 the
        /// exchange and 6018 the amount (SubmitPayoutRequest reads those literals). The others are
        /// numbered here from 5601.
        /// </summary>
        public const int Tag_LoggedUserId = 67;
        public const int Tag_LoggedGroupCode = 396;
        public const int Tag_OCToken = 5015;
        public const int TAG_CLIENTCODE = 397;
        public const int Tag_Exchange = -106;
        public const int TAG_SCRIPID = 7;
        public const int TAG_AMOUNT = 6018;
        public const int TAG_BS = 5601;
        public const int TAG_PRODUCTTYPE = 5602;
        public const int TAG_INSTRUMENTTYPE = 5603;
        public const int Tag_productid = 5604;
        public const int TAG_PRODUCT = 5605;
        public const int TAG_FROMDATE = 5606;
        public const int TAG_TODATE = 5607;
        public const int TAG_RECORDSCOUNT = 5608;
        public const int TAG_ISDISPLAY = 5609;
        public const int TAG_ISTRANSFER = 5610;
        public const int TAG_FROMEXCHANGE = 5611;
        public const int TAG_TOEXCHANGE = 5612;

        /// <summary>The product types a margin request names (TAG_PRODUCTTYPE).</summary>
        public const string C_S_PRODUCTTYPE_MARGIN_TEXT = "MARGIN";
        public const string C_S_PRODUCTTYPE_INTRADAY_TEXT = "INTRADAY";
        public const string C_S_PRODUCTTYPE_DELIVERY_TEXT = "DELIVERY";
        public const string C_S_PRODUCTTYPE_MP_TEXT = "MP";
        public const string C_S_PRODUCTTYPE_MTF_TEXT = "MTF";
        public const string C_S_PRODUCTTYPE_PTST_TEXT = "PTST";

        /// <summary>
        /// Tags of the hold/release, report, purchase-power, holdings and scrip-list requests of
        /// DataFetcher.OrderBooksAndPurchasePower.cs. Literals src writes for the same fields: 1 market segment, 4 session,
        /// 31 symbol (prefix), 33 expiry, 67 account, 396 account segments, 397 client code, 5015
        /// template, -106 exchange, 6018 amount (price). The others are numbered here from 5621.
        /// </summary>
        public enum FIXKeyTags
        {
            MarketSegmentID = 1,
            SessionToken = 4,
            Prefix = 31,
            ExpirationDate = 33,
            AccountID = 67,
            Segments = 396,
            ClientCode = 397,
            OCClientCode = 397,
            SITemplateForLogon = 5015,
            Exchange = -106,
            Price = 6018,
            PGID = 5621,
            PGTransactionID = 5622,
            OCTransactionID = 5623,
            BankID = 5624,
            ProductID = 5625,
            HoldOrRelease = 5626,
            Interface = 5627,
            Series = 5628
        }

        /// <summary>Messages to the risk server; 7 is the fund allocation (as PGDataFetcher.FundAllocation.cs notes).</summary>
        public enum MessageType
        {
            MSG_TYPE_FUND_ALLOCATIONS = 7
        }

        /// <summary>The UCO hold-sync bank id; AllDPResponse compares the same bank id with the literal "UCOHOLDSYNC".</summary>
        public const string C_S_BANK_ID_UCOHOLDSYNC = "UCOHOLDSYNC";

        /// <summary>The message code of App_Data/Messages.xml for a sell above the EDIS-approved quantity ({1} the exchange).</summary>
        public const string C_S_MSGCODE_INVALID_QTY_FOR_EDIS = "EDIS_INVALID_QTY";

        // Tags of the limits, reports and funds requests (DataFetcher.LimitsMarketMovementAndHistory.cs). Where src writes the same field as a
        // literal, that number is used: 67 terminal (login id), 396 TM code (group), 5015 template, 5016 manager
        // version (service index), 1 segment, 7 scrip code; the others are numbered here from 5601.
        public const int UIO_MSG_SHARED_TERMINAL_ID = 67;
        public const int UIO_MSG_SHARED_TMCODE = 396;
        public const int UIO_MSG_ORDER_OTHER_SITEMPLATE_NAME = 5015;
        public const int UIO_MSG_SERVICE_SITEMPLATE_NAME = 5015;
        public const int UIO_MSG_SERVICE_INDEX = 5016;
        public const int UIO_MSG_REPORTS_SEGMNET = 1;
        public const int UIO_MSG_REPORTSBCAST_SCRIP_CODE = 7;
        public const int UIO_MSG_SHARED_ACCOUNT_TYPE = 5601;
        public const int UIO_MSG_ACCOUNT_NUMBER = 5602;
        public const int UIO_MSG_SHARED_SEGMENT = 5603;
        public const int UIO_MSG_REPORTS_EXCHANGE = 5604;
        public const int UIO_MSG_SHARED_EXCHANGE_DISCLOSED_VOLUME = 5605;
        public const int UIO_MSG_REPORTS_FROM_DATE = 5606;
        public const int UIO_MSG_REPORTS_TO_DATE = 5607;
        public const int UIO_MSG_SERVICE_EXCHANGE_CODE = 5608;
        public const int UIO_MSG_SHARED_ORDER_STATUS = 5609;
        public const int UIO_MSG_REPORTS_BUY_ORDER_NUMBER = 5610;
        public const int UIO_MSG_ORDER_MSG_BUY_LMT = 5611;
        public const int UIO_MSG_ORDER_MSG_SELL_LMT = 5612;

        /// <summary>Risk-server requests besides the literals src writes (2 positions, 4 holdings, 7 margin report); numbered here.</summary>
        public enum MSGID
        {
            VIEW_LIMIT_SET = 10,
            ACCOUNT_FUNDS = 11
        }

        /// <summary>The risk server's services a margin-report request names; the advanced funds summary is numbered here.</summary>
        public enum RMSIndexName
        {
            eFundsSummaryAdvanced = 1
        }

        /// <summary>What a request to the risk server answers once it is queued (src compares it with "Y" elsewhere).</summary>
        public const string YES = "Y";

        /// <summary>The OC type that answers risk requests at once (SITemplate.OCType 1).</summary>
        public const int ONCALL = 1;

        public const char CHAR_PIPELINE = '|';
        public const char CHAR_EQUALS = '=';
        public const string STATUS_ON = "ON";
        public const string STATUS_OFF = "OFF";

        /// <summary>The token type of the ECipher numeric grid.</summary>
        public const string TOKEN_TYPE_99 = "99";

        /// <summary>The product names the single-sign-on server knows the clients by.</summary>
        public const string PRODUCT_NAME_NETHT = "NET.NET HT";
        public const string PRODUCT_NAME_NETPLUS = "NET.NET PLUS";

        /// <summary>How a SIP instalment is sized: 1 quantity, 2 value, as ValidateOrderEntry checks them; 3 weightage.</summary>
        public enum EQSIPInvestedBy
        {
            Quantity = 1,
            Value = 2,
            Weightage = 3
        }

        /// <summary>SIP frequencies, as SaveEQSIPOrderDetails names them: 1 daily, 2 weekly, 3 fortnightly, else monthly (4).</summary>
        public enum EQSIPFrequency
        {
            Daily = 1,
            Weekly = 2,
            Fortnightly = 3,
            Monthly = 4
        }

        /// <summary>The product type a basket's orders take on other than cash segments (delivery, C_S_PRODUCTTYPE_DELIVERY_TEXT, on cash ones).</summary>
        public const string C_S_PRODUCTTYPE_CARRYFORWARD_TEXT = "CARRYFORWARD";
    }

    /// <summary>Cash segments: NSE 1, BSE 3 and MSE 6 as in Constants.MarketSegmentId; their second segments are numbered here.</summary>
    public enum MktSegId
    {
        NSECM = 1,
        BSECM = 3,
        MSECM = 6,
        NSECM2 = 21,
        BSECM2 = 23,
        MSECM2 = 26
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
