-- Scrip look-ups, spreads, index ticks and profiles, NetNet menus and the app config, OTS cut-offs,
-- PTNs, reference rates, bans and GSM, allowed segments and products, GTD orders.
DELIMITER //

-- Contracts of the scrips of tbl_Scrips: exchange, expiry (as 29JAN2026), strike, option type, contract code, decimal locator.
CREATE TABLE tbl_ScripContracts (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sExchange VARCHAR(10) NOT NULL,
  sExpiryDate VARCHAR(20) NOT NULL DEFAULT '',
  nStrikePrice DECIMAL(12,2) NOT NULL DEFAULT 0,
  sOptionType VARCHAR(5) NOT NULL DEFAULT '',
  sContractCode VARCHAR(50) NOT NULL DEFAULT '',
  nDecimalLocator INT NOT NULL DEFAULT 100,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

CREATE PROCEDURE stp_GetScripExpDateAndOptionType(IN p_sSymbol VARCHAR(50), IN p_sInstrument VARCHAR(20), IN p_sExchange VARCHAR(10))
BEGIN
  SELECT c.sExpiryDate FROM tbl_Scrips s JOIN tbl_ScripContracts c ON c.nMarketSegmentId = s.nMarketSegmentId AND c.nToken = s.nToken
  WHERE s.sSymbol = p_sSymbol AND s.sInstrumentName = p_sInstrument AND c.sExchange = p_sExchange AND c.sExpiryDate <> ''
  GROUP BY c.sExpiryDate ORDER BY MIN(STR_TO_DATE(c.sExpiryDate, '%d%b%Y'));
  SELECT c.sOptionType FROM tbl_Scrips s JOIN tbl_ScripContracts c ON c.nMarketSegmentId = s.nMarketSegmentId AND c.nToken = s.nToken
  WHERE s.sSymbol = p_sSymbol AND s.sInstrumentName = p_sInstrument AND c.sExchange = p_sExchange AND c.sOptionType <> ''
  GROUP BY c.sOptionType ORDER BY c.sOptionType;
END//

CREATE PROCEDURE stp_GetScripStrikePrice(IN p_sSymbol VARCHAR(50), IN p_sInstrument VARCHAR(20), IN p_sExchange VARCHAR(10), IN p_sExpiryDate VARCHAR(20))
BEGIN
  SELECT c.nStrikePrice FROM tbl_Scrips s JOIN tbl_ScripContracts c ON c.nMarketSegmentId = s.nMarketSegmentId AND c.nToken = s.nToken
  WHERE s.sSymbol = p_sSymbol AND s.sInstrumentName = p_sInstrument AND c.sExchange = p_sExchange AND c.sExpiryDate = IFNULL(p_sExpiryDate, '')
  GROUP BY c.nStrikePrice ORDER BY c.nStrikePrice;
END//

-- The contracts of a symbol; an empty expiry, option type or strike matches all.
CREATE PROCEDURE stp_GetScripContractDetails(IN p_sSymbol VARCHAR(50), IN p_sInstrument VARCHAR(20), IN p_sExchange VARCHAR(10),
  IN p_sExpiryDate VARCHAR(20), IN p_sOptionType VARCHAR(5), IN p_sStrikePrice VARCHAR(20))
BEGIN
  SELECT s.nMarketSegmentId, s.nToken, s.sSymbol, s.sSeries, s.sInstrumentName, c.sExpiryDate, c.nStrikePrice, c.sOptionType, c.nDecimalLocator
  FROM tbl_Scrips s JOIN tbl_ScripContracts c ON c.nMarketSegmentId = s.nMarketSegmentId AND c.nToken = s.nToken
  WHERE s.sSymbol = p_sSymbol AND s.sInstrumentName = p_sInstrument AND c.sExchange = p_sExchange
    AND (IFNULL(p_sExpiryDate, '') = '' OR c.sExpiryDate = p_sExpiryDate)
    AND (IFNULL(p_sOptionType, '') = '' OR c.sOptionType = p_sOptionType)
    AND (IFNULL(p_sStrikePrice, '') = '' OR c.nStrikePrice = p_sStrikePrice + 0)
  ORDER BY s.nMarketSegmentId, s.nToken;
END//

CREATE PROCEDURE stp_GetScripContractCode(IN p_sSymbol VARCHAR(50), IN p_sExchange VARCHAR(10), IN p_sInstrument VARCHAR(20), IN p_sExpiryDate VARCHAR(20))
BEGIN
  SELECT c.sContractCode FROM tbl_Scrips s JOIN tbl_ScripContracts c ON c.nMarketSegmentId = s.nMarketSegmentId AND c.nToken = s.nToken
  WHERE s.sSymbol = p_sSymbol AND s.sInstrumentName = p_sInstrument AND c.sExchange = p_sExchange AND c.sExpiryDate = IFNULL(p_sExpiryDate, '')
  ORDER BY s.nToken LIMIT 1;
END//

CREATE PROCEDURE stp_GetScripDecimalLocator(IN p_sSegmentId VARCHAR(20), IN p_sToken VARCHAR(20))
BEGIN
  SELECT nDecimalLocator FROM tbl_ScripContracts WHERE nMarketSegmentId = p_sSegmentId AND nToken = p_sToken;
END//

-- Spread symbols and the contract each trades.
CREATE TABLE tbl_SpreadSymbols (
  sSpreadSymbol VARCHAR(50) NOT NULL,
  sExchange VARCHAR(10) NOT NULL,
  sInstrumentName VARCHAR(20) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  PRIMARY KEY (sSpreadSymbol, sExchange)
)//

CREATE PROCEDURE stp_GetSpreadSymbols(IN p_sInstrument VARCHAR(20))
BEGIN
  SELECT sSpreadSymbol FROM tbl_SpreadSymbols WHERE sInstrumentName = p_sInstrument ORDER BY sSpreadSymbol;
END//

CREATE PROCEDURE stp_GetScripFromSpreadSymbol(IN p_sSpreadSymbol VARCHAR(50), IN p_sExchange VARCHAR(10), IN p_sInstrument VARCHAR(20))
BEGIN
  SELECT s.nMarketSegmentId, s.nToken, s.sSymbol, s.sSeries, s.sInstrumentName, c.sExpiryDate, c.nStrikePrice, c.sOptionType, c.nDecimalLocator
  FROM tbl_SpreadSymbols p JOIN tbl_Scrips s ON s.nMarketSegmentId = p.nMarketSegmentId AND s.nToken = p.nToken
  JOIN tbl_ScripContracts c ON c.nMarketSegmentId = s.nMarketSegmentId AND c.nToken = s.nToken
  WHERE p.sSpreadSymbol = p_sSpreadSymbol AND p.sExchange = p_sExchange AND p.sInstrumentName = p_sInstrument;
END//

-- The feed's latest figures of an index.
CREATE TABLE tbl_IndexTicks (
  nToken INT NOT NULL PRIMARY KEY,
  nLTP DECIMAL(12,2) NOT NULL,
  nOpen DECIMAL(12,2) NOT NULL,
  nHigh DECIMAL(12,2) NOT NULL,
  nLow DECIMAL(12,2) NOT NULL,
  nClose DECIMAL(12,2) NOT NULL
)//

-- "ltp|open|high|low|close" of the index.
CREATE PROCEDURE stp_GetIndexTickInforForSL(IN p_sScripCode VARCHAR(20))
BEGIN
  SELECT CONCAT_WS('|', nLTP, nOpen, nHigh, nLow, nClose) FROM tbl_IndexTicks WHERE nToken = p_sScripCode;
END//

-- Predefined index profiles and their scrips.
CREATE TABLE tbl_PredefinedIndexProfiles (
  sIndexCode VARCHAR(20) NOT NULL PRIMARY KEY,
  pPortfolioName VARCHAR(100) NOT NULL,
  nSequence INT NOT NULL DEFAULT 0
)//

CREATE TABLE tbl_PredefinedIndexScrips (
  sIndexCode VARCHAR(20) NOT NULL,
  nSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nSequence INT NOT NULL DEFAULT 0
)//

CREATE PROCEDURE stp_GetPredefinedIndexProfileList()
BEGIN
  SELECT sIndexCode, pPortfolioName FROM tbl_PredefinedIndexProfiles ORDER BY nSequence, pPortfolioName;
END//

-- One page (from 1) of the profile's scrips, then their number.
CREATE PROCEDURE stp_GetPredefinedIndexProfileDetails(IN p_sIndexCode VARCHAR(20), IN p_nPageNo INT, IN p_nRecordsPerPage INT)
BEGIN
  DECLARE v_nOffset INT DEFAULT (GREATEST(p_nPageNo, 1) - 1) * p_nRecordsPerPage;
  SELECT CONCAT('|', nSegmentId, '$', nToken) AS ScripDetail FROM tbl_PredefinedIndexScrips
  WHERE sIndexCode = p_sIndexCode ORDER BY nSequence, nToken LIMIT v_nOffset, p_nRecordsPerPage;
  SELECT COUNT(*) AS nTotalRecords FROM tbl_PredefinedIndexScrips WHERE sIndexCode = p_sIndexCode;
END//

-- The application's configuration, read once at its start into the cache entry AppConfig. The licence
-- statuses stay OFF: no key is kept here that turns them on.
CREATE TABLE tbl_AppConfig (
  sKey VARCHAR(50) NOT NULL PRIMARY KEY,
  sValue VARCHAR(200) NOT NULL
)//

INSERT INTO tbl_AppConfig (sKey, sValue) VALUES ('BULK_ORDERENTRY_STATUS', 'OFF'), ('MAILBOX_STATUS', 'OFF'), ('LICENSING_BACKOFFICE_STATUS', 'OFF')//

CREATE PROCEDURE stp_WAGetAppConfig()
BEGIN
  SELECT sKey, sValue FROM tbl_AppConfig;
END//

-- The NetNet menus, by user type ('' for all) and template ('' for all); the columns are those of a menu row.
CREATE TABLE tbl_NetNetMenus (
  nMenuId INT NOT NULL PRIMARY KEY,
  sMenuName VARCHAR(100) NOT NULL,
  sDisplayName VARCHAR(100) NOT NULL,
  nParentId INT NOT NULL DEFAULT 0,
  nSubParentId INT NOT NULL DEFAULT 0,
  nSequence INT NOT NULL DEFAULT 0,
  cIsPopup CHAR(1) NOT NULL DEFAULT 'N',
  cIsResizable CHAR(1) NOT NULL DEFAULT 'N',
  cIsMaximized CHAR(1) NOT NULL DEFAULT 'N',
  sContainer VARCHAR(10) NOT NULL DEFAULT '',
  nWidth INT NOT NULL DEFAULT 0,
  nHeight INT NOT NULL DEFAULT 0,
  sShortcutKey VARCHAR(20) NOT NULL DEFAULT '',
  sIcon VARCHAR(100) NOT NULL DEFAULT '',
  nIsVisible INT NOT NULL DEFAULT 1,
  nIsFavourite INT NOT NULL DEFAULT 0,
  nIsEnabled INT NOT NULL DEFAULT 1,
  nIsNew INT NOT NULL DEFAULT 0,
  sToolTip VARCHAR(100) NOT NULL DEFAULT '',
  sUrl VARCHAR(200) NOT NULL DEFAULT '',
  nProductId INT NOT NULL DEFAULT 0,
  sUserType VARCHAR(5) NOT NULL DEFAULT '',
  sTemplateId VARCHAR(20) NOT NULL DEFAULT ''
)//

-- The menus of a user type on a template, then the user's favourite menus.
CREATE PROCEDURE stp_WAGetNetNetMenu(IN p_sUserId VARCHAR(50), IN p_sBranch VARCHAR(20), IN p_sUserType VARCHAR(5), IN p_sHouseTerminal VARCHAR(5),
  IN p_sSIPSTPAllowed VARCHAR(5), IN p_sUserCode VARCHAR(50), IN p_sTemplateId VARCHAR(20))
BEGIN
  SELECT nMenuId, sMenuName, sDisplayName, nParentId, nSubParentId, nSequence, cIsPopup, cIsResizable, cIsMaximized, sContainer, nWidth, nHeight,
         sShortcutKey, sIcon, nIsVisible, nIsFavourite, nIsEnabled, nIsNew, sToolTip, sUrl, nProductId
  FROM tbl_NetNetMenus WHERE sUserType IN ('', IFNULL(p_sUserType, '')) AND sTemplateId IN ('', IFNULL(p_sTemplateId, ''))
  ORDER BY nParentId, nSequence, nMenuId;
  SELECT sMenuIds FROM tbl_FavMenus WHERE sUserId = p_sUserId AND sGroupId = p_sBranch;
END//

-- Cut-off parameters of the OTS of a symbol.
CREATE TABLE tbl_OTSCutOffParams (
  sExchange VARCHAR(10) NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nCapPrice DECIMAL(12,2) NOT NULL,
  nFloorPrice DECIMAL(12,2) NOT NULL,
  nSetPrice DECIMAL(12,2) NOT NULL,
  nIsLastClosingPrice INT NOT NULL DEFAULT 0,
  nIsCutOffAllowed INT NOT NULL DEFAULT 0,
  nIsSetPrice INT NOT NULL DEFAULT 0,
  PRIMARY KEY (sExchange, sSymbol)
)//

CREATE PROCEDURE stp_GetOTSCutOffParams(IN p_sExchange VARCHAR(10), IN p_sSymbol VARCHAR(50))
BEGIN
  SELECT nCapPrice AS CapPrice, nFloorPrice AS FloorPrice, nSetPrice AS SetPrice, nIsLastClosingPrice AS IsLastClosingPrice,
         nIsCutOffAllowed AS IsCutOffAllowed, nIsSetPrice AS IsSetPrice
  FROM tbl_OTSCutOffParams WHERE sExchange = p_sExchange AND sSymbol = p_sSymbol;
END//

-- A user's PTN in its stored form (UTF-8 bytes as hex), and where it was last changed from.
CREATE TABLE tbl_UserPTN (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sPTN VARCHAR(200) NOT NULL,
  sChangedFromIP VARCHAR(50) NOT NULL DEFAULT '',
  dChanged DATETIME NULL,
  PRIMARY KEY (sUserId, sGroupId)
)//

-- nResult: 0 changed, 1 the user has no PTN, 2 the old PTN does not match.
CREATE PROCEDURE stp_ChangeUserPTN(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sOldPTN VARCHAR(200), IN p_sNewPTN VARCHAR(200), IN p_sClientIP VARCHAR(50))
BEGIN
  DECLARE v_sPTN VARCHAR(200) DEFAULT NULL;
  DECLARE v_nResult INT;
  SELECT sPTN INTO v_sPTN FROM tbl_UserPTN WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
  SET v_nResult = CASE WHEN v_sPTN IS NULL THEN 1 WHEN v_sPTN <> p_sOldPTN THEN 2 ELSE 0 END;
  IF v_nResult = 0 THEN
    UPDATE tbl_UserPTN SET sPTN = p_sNewPTN, sChangedFromIP = IFNULL(p_sClientIP, ''), dChanged = NOW()
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
  END IF;
  SELECT v_nResult AS nResult,
         CASE v_nResult WHEN 0 THEN 'PTN changed' WHEN 1 THEN 'No PTN is set for the user' ELSE 'The old PTN is wrong' END AS sMessage;
END//

-- Reference rates of scrips.
CREATE TABLE tbl_ReferenceRates (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  nReferenceRate DECIMAL(12,4) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

CREATE PROCEDURE stp_GetReferenceRate(IN p_nSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT sSymbol, nReferenceRate FROM tbl_ReferenceRates WHERE nMarketSegmentId = p_nSegmentId AND nToken = p_nToken;
END//

-- The token of the contract an order names, 0 when there is none.
CREATE PROCEDURE stp_ValidateOEScripDetails(IN p_sExchange VARCHAR(10), IN p_sSegmentId VARCHAR(20), IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(10),
  IN p_sInstrument VARCHAR(20), IN p_sExpiryDate VARCHAR(20), IN p_sStrikePrice VARCHAR(20), IN p_sOptionType VARCHAR(5))
BEGIN
  SELECT IFNULL((SELECT s.nToken FROM tbl_Scrips s JOIN tbl_ScripContracts c ON c.nMarketSegmentId = s.nMarketSegmentId AND c.nToken = s.nToken
    WHERE c.sExchange = p_sExchange AND s.nMarketSegmentId = p_sSegmentId AND s.sSymbol = p_sSymbol AND s.sSeries = IFNULL(p_sSeries, '')
      AND s.sInstrumentName = IFNULL(p_sInstrument, '') AND c.sExpiryDate = IFNULL(p_sExpiryDate, '')
      AND c.nStrikePrice = IFNULL(NULLIF(p_sStrikePrice, ''), '0') + 0 AND c.sOptionType = IFNULL(p_sOptionType, '')
    LIMIT 1), 0) AS nToken;
END//

-- Scrips banned from trading, and scrips under graded surveillance (GSM).
CREATE TABLE tbl_BannedScrips (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

CREATE PROCEDURE stp_GetBannedScripStatus(IN p_nSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT COUNT(*) AS nBanned FROM tbl_BannedScrips WHERE nMarketSegmentId = p_nSegmentId AND nToken = p_nToken;
END//

CREATE TABLE tbl_GSMScrips (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sGSMStage VARCHAR(20) NOT NULL,
  sGSMDescription VARCHAR(200) NOT NULL DEFAULT '',
  nIssueRate INT NOT NULL DEFAULT 0,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

CREATE PROCEDURE stp_GetGSMInfo(IN p_nSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT sGSMStage, sGSMDescription, nIssueRate FROM tbl_GSMScrips WHERE nMarketSegmentId = p_nSegmentId AND nToken = p_nToken;
END//

-- Market segments by id and name; the segments a user may trade (tbl_UserSegments.sExchangeAllowed ON).
CREATE TABLE tbl_MarketSegments (
  nOMMktSegId INT NOT NULL PRIMARY KEY,
  sMktSegName VARCHAR(50) NOT NULL
)//

CREATE PROCEDURE stp_GetMktSegmentsAllowedForNetNet(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT m.nOMMktSegId, m.sMktSegName FROM tbl_UserSegments u JOIN tbl_MarketSegments m ON m.nOMMktSegId = u.nSegmentId
  WHERE u.sUserId = p_sUserId AND u.sGroupId = p_sGroupId AND u.sExchangeAllowed = 'ON' ORDER BY m.nOMMktSegId;
END//

-- Products (NetNet, mobile ...) and the ones a user may use.
CREATE TABLE tbl_Products (
  nProductId INT NOT NULL PRIMARY KEY,
  sProductName VARCHAR(50) NOT NULL
)//

CREATE TABLE tbl_UserProducts (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nProductId INT NOT NULL,
  PRIMARY KEY (sUserId, sGroupId, nProductId)
)//

CREATE PROCEDURE stp_GetProductsAllowedRevamp(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT p.nProductId, p.sProductName FROM tbl_UserProducts u JOIN tbl_Products p ON p.nProductId = u.nProductId
  WHERE u.sUserId = p_sUserId AND u.sGroupId = p_sGroupId ORDER BY p.nProductId;
END//

-- GTD (good-till-date) orders: placed by a user code for a client.
CREATE TABLE tbl_GTDOrders (
  nGTDOrderId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserCode VARCHAR(50) NOT NULL,
  sClientId VARCHAR(50) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nExchange INT NOT NULL,
  sExchange VARCHAR(10) NOT NULL,
  sSymbol VARCHAR(50) NOT NULL,
  sSeries VARCHAR(10) NOT NULL DEFAULT '',
  cBuySell CHAR(1) NOT NULL,
  nTotalQty INT NOT NULL,
  nPrice DECIMAL(12,2) NOT NULL,
  sGTDStatus VARCHAR(20) NOT NULL,
  sStatus VARCHAR(20) NOT NULL,
  nQtyOpen INT NOT NULL DEFAULT 0,
  nQtyExecuted INT NOT NULL DEFAULT 0,
  nPrevTradedQty INT NOT NULL DEFAULT 0,
  sProductType VARCHAR(20) NOT NULL DEFAULT '',
  dOrderDate DATE NOT NULL,
  dValidTill DATE NOT NULL,
  bClosing TINYINT NOT NULL DEFAULT 0,
  bConditional TINYINT NOT NULL DEFAULT 0
) AUTO_INCREMENT = 5000//

-- The columns a user code's GTD book shows; the row of user code '' for the others.
CREATE TABLE tbl_GTDColumnLayouts (
  sUserCode VARCHAR(50) NOT NULL PRIMARY KEY,
  sAssignedColumns VARCHAR(200) NOT NULL
)//

INSERT INTO tbl_GTDColumnLayouts (sUserCode, sAssignedColumns) VALUES ('', '383|1|31|32|11|12|14|7000|7001')//

INSERT IGNORE INTO tbl_NetNetColumns (sColumnId, sColumnName) VALUES ('383', 'GTD Order ID'), ('1', 'Exchange'), ('31', 'Symbol'), ('32', 'Series'),
  ('11', 'Buy/Sell'), ('12', 'Total Quantity'), ('14', 'Price'), ('7000', 'GTD Order Status'), ('7001', 'Status'), ('7002', 'Valid Till'), ('18', 'Product Type')//

-- A page (10 rows, from 1; 0 all) of a user code's GTD orders, columns named by column id; then their number; then the assigned columns.
-- An exchange or segment of 0 or less, and an empty symbol, series or product type, match all.
CREATE PROCEDURE stp_GetGTDOrderBook(IN p_sUserCode VARCHAR(50), IN p_nExchange INT, IN p_nSegmentId INT, IN p_sSymbol VARCHAR(50), IN p_sSeries VARCHAR(10),
  IN p_sProductType VARCHAR(20), IN p_nPageNo INT, IN p_bOnlyClosing TINYINT, IN p_bOnlyConditional TINYINT)
BEGIN
  DECLARE v_nOffset INT DEFAULT (GREATEST(p_nPageNo, 1) - 1) * 10;
  DECLARE v_nCount INT DEFAULT IF(p_nPageNo > 0, 10, 2147483647);
  SELECT nGTDOrderId AS `383`, sExchange AS `1`, sSymbol AS `31`, sSeries AS `32`, cBuySell AS `11`, nTotalQty AS `12`, nPrice AS `14`,
         sGTDStatus AS `7000`, sStatus AS `7001`, DATE_FORMAT(dValidTill, '%d-%b-%Y') AS `7002`, sProductType AS `18`
  FROM tbl_GTDOrders
  WHERE sUserCode = p_sUserCode AND (p_nExchange <= 0 OR nExchange = p_nExchange) AND (p_nSegmentId <= 0 OR nMarketSegmentId = p_nSegmentId)
    AND (IFNULL(p_sSymbol, '') = '' OR sSymbol = p_sSymbol) AND (IFNULL(p_sSeries, '') = '' OR sSeries = p_sSeries)
    AND (IFNULL(p_sProductType, '') = '' OR sProductType = p_sProductType)
    AND (p_bOnlyClosing = 0 OR bClosing = 1) AND (p_bOnlyConditional = 0 OR bConditional = 1)
  ORDER BY nGTDOrderId LIMIT v_nOffset, v_nCount;
  SELECT COUNT(*) AS nTotalRecords FROM tbl_GTDOrders
  WHERE sUserCode = p_sUserCode AND (p_nExchange <= 0 OR nExchange = p_nExchange) AND (p_nSegmentId <= 0 OR nMarketSegmentId = p_nSegmentId)
    AND (IFNULL(p_sSymbol, '') = '' OR sSymbol = p_sSymbol) AND (IFNULL(p_sSeries, '') = '' OR sSeries = p_sSeries)
    AND (IFNULL(p_sProductType, '') = '' OR sProductType = p_sProductType)
    AND (p_bOnlyClosing = 0 OR bClosing = 1) AND (p_bOnlyConditional = 0 OR bConditional = 1);
  SELECT sAssignedColumns AS AssignedColumns FROM tbl_GTDColumnLayouts WHERE sUserCode IN ('', p_sUserCode) ORDER BY sUserCode DESC LIMIT 1;
END//

-- A page (10 rows, from 1) of a client's GTD orders of a segment and exchange ('' all) placed from one date to another (dd/MM/yyyy),
-- of a product type ('' all) and a symbol starting with the query; the last column counts all that match. p_sBook 1 is the GTD book.
CREATE PROCEDURE stp_GTDOrderBook(IN p_sBook VARCHAR(5), IN p_sSegmentId VARCHAR(20), IN p_sClientId VARCHAR(50), IN p_sExchange VARCHAR(10),
  IN p_sFromDate VARCHAR(20), IN p_sToDate VARCHAR(20), IN p_sProductType VARCHAR(20), IN p_sPageNo VARCHAR(10), IN p_sQuery VARCHAR(50))
BEGIN
  DECLARE v_nOffset INT DEFAULT (GREATEST(CAST(p_sPageNo AS SIGNED), 1) - 1) * 10;
  SELECT nGTDOrderId AS `GTD Order ID`, sExchange AS `Exchange`, sSymbol AS `Symbol`, sSeries AS `Series`, cBuySell AS `Buy/Sell`,
         nTotalQty AS `Total Quantity`, nPrice AS `Price`, sGTDStatus AS `GTD Order Status`, sStatus AS `Status`, nQtyOpen AS `Quantity Open`,
         nQtyExecuted AS `Quantity Executed`, nPrevTradedQty AS `Prev Traded Quantity`, sProductType AS `Product Type`,
         DATE_FORMAT(dOrderDate, '%d-%m-%Y') AS `Order Date`, sClientId AS `Client ID`, COUNT(*) OVER () AS `Total Records`
  FROM tbl_GTDOrders
  WHERE sClientId = p_sClientId AND (IFNULL(p_sSegmentId, '') = '' OR nMarketSegmentId = p_sSegmentId)
    AND (IFNULL(p_sExchange, '') = '' OR sExchange = p_sExchange)
    AND dOrderDate BETWEEN STR_TO_DATE(p_sFromDate, '%d/%m/%Y') AND STR_TO_DATE(p_sToDate, '%d/%m/%Y')
    AND (IFNULL(p_sProductType, '') = '' OR sProductType = p_sProductType) AND sSymbol LIKE CONCAT(IFNULL(p_sQuery, ''), '%')
  ORDER BY nGTDOrderId LIMIT v_nOffset, 10;
END//

-- A client's GTD orders, rows p_nFrom to p_nTo (from 1); column 17 counts all the client's orders, column 18 numbers the rows.
CREATE PROCEDURE stp_GetGTDOrderSummaryBook(IN p_sClientId VARCHAR(50), IN p_nFrom INT, IN p_nTo INT)
BEGIN
  SELECT * FROM (
    SELECT nGTDOrderId AS `GTD Order ID`, dOrderDate AS `Order Date`, sExchange AS `Exchange`, sSymbol AS `Symbol`, sSeries AS `Series`,
           cBuySell AS `Buy/Sell`, nTotalQty AS `Total Quantity`, nPrice AS `Price`, sGTDStatus AS `GTD Order Status`, sStatus AS `Status`,
           nQtyOpen AS `Quantity Open`, nQtyExecuted AS `Quantity Executed`, nPrevTradedQty AS `Prev Traded Quantity`, sProductType AS `Product Type`,
           nMarketSegmentId AS `Segment`, DATE_FORMAT(dValidTill, '%d-%b-%Y') AS `Valid Till`, sUserCode AS `User Code`,
           COUNT(*) OVER () AS `Total Records`, ROW_NUMBER() OVER (ORDER BY nGTDOrderId) AS `Row No`
    FROM tbl_GTDOrders WHERE sClientId = p_sClientId) t
  WHERE t.`Row No` BETWEEN p_nFrom AND p_nTo ORDER BY t.`Row No`;
END//

DELIMITER ;
