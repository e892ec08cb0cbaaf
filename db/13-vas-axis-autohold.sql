-- The VAS server's users, registrations and baskets, and the scrip details of a basket's orders;
-- Axis single sign-on ids; GTD order details; settlement types; the auto-hold answers of the
-- depository gateway; a user's banks; interoperability settings of a template.
DELIMITER //

-- A user reference of a VAS application and the trading user behind it.
CREATE TABLE tbl_VASUsers (
  sUserRefId VARCHAR(50) NOT NULL,
  sAppToken VARCHAR(50) NOT NULL,
  sTradingUserId VARCHAR(50) NOT NULL,
  PRIMARY KEY (sUserRefId, sAppToken)
)//

CREATE PROCEDURE stp_VASGetUser(IN p_sUserRefId VARCHAR(50), IN p_sAppToken VARCHAR(50))
BEGIN
  SELECT sTradingUserId FROM tbl_VASUsers WHERE sUserRefId = p_sUserRefId AND sAppToken = p_sAppToken;
END//

CREATE TABLE tbl_VASRegistrations (
  sTradingUserId VARCHAR(50) NOT NULL PRIMARY KEY,
  sAuthId VARCHAR(100) NOT NULL,
  sName VARCHAR(100) NOT NULL,
  sMobileNo VARCHAR(50) NOT NULL,
  sEmail VARCHAR(100) NOT NULL,
  sPancard VARCHAR(20) NOT NULL,
  sSession VARCHAR(64) NOT NULL
)//

-- Answers 1 when the user was registered, 0 when already registered.
CREATE PROCEDURE stp_VASRegisterUser(IN p_sAuthId VARCHAR(100), IN p_sTradingUserId VARCHAR(50), IN p_sName VARCHAR(100),
  IN p_sMobileNo VARCHAR(50), IN p_sEmail VARCHAR(100), IN p_sPancard VARCHAR(20), IN p_sSession VARCHAR(64))
BEGIN
  INSERT IGNORE INTO tbl_VASRegistrations VALUES (p_sTradingUserId, p_sAuthId, p_sName, p_sMobileNo, p_sEmail, p_sPancard, p_sSession);
  SELECT ROW_COUNT() AS nAdded;
END//

-- A basket's orders in sequence, under the authorization it was recommended to.
CREATE TABLE tbl_VASBaskets (
  sAuthorization VARCHAR(100) NOT NULL,
  sRecoId VARCHAR(50) NOT NULL,
  nSequence INT NOT NULL,
  mktSegId INT NOT NULL,
  scripTkn INT NOT NULL,
  orderSide VARCHAR(5) NOT NULL,
  ordType VARCHAR(10) NOT NULL DEFAULT 'RL',
  prodType VARCHAR(10) NOT NULL DEFAULT '',
  validity INT NOT NULL DEFAULT 1,
  days INT NOT NULL DEFAULT 0,
  ordPrice DECIMAL(18,4) NOT NULL DEFAULT 0,
  trigPrice DECIMAL(18,4) NOT NULL DEFAULT 0,
  sLOrderPrice DECIMAL(18,4) NOT NULL DEFAULT 0,
  sLTriggerPrice DECIMAL(18,4) NOT NULL DEFAULT 0,
  discQty INT NOT NULL DEFAULT 0,
  orgQty INT NOT NULL,
  PRIMARY KEY (sAuthorization, nSequence)
)//

CREATE PROCEDURE stp_VASGetBasket(IN p_sAuthorization VARCHAR(100))
BEGIN
  SELECT sRecoId, mktSegId, scripTkn, orderSide, ordType, prodType, validity, days, ordPrice, trigPrice, sLOrderPrice, sLTriggerPrice, discQty, orgQty
  FROM tbl_VASBaskets WHERE sAuthorization = p_sAuthorization ORDER BY nSequence;
END//

-- A basket order's scrip: token, symbol, option type, strike, expiry, series, instrument, decimal locator, lot, tick.
CREATE PROCEDURE stp_GetScripDetailsForBasket(IN p_nSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT s.nToken, s.sSymbol, IF(s.sOptionType = '', 'XX', s.sOptionType), s.nStrikePrice, IFNULL(DATE_FORMAT(s.dExpiryDate, '%d%b%Y'), ''),
         s.sSeries, s.sInstrumentName, IFNULL(c.nDecimalLocator, 100), s.nRegularLot, s.nPriceTick
  FROM tbl_Scrips s LEFT JOIN tbl_ScripContracts c ON c.nMarketSegmentId = s.nMarketSegmentId AND c.nToken = s.nToken
  WHERE s.nMarketSegmentId = p_nSegmentId AND s.nToken = p_nToken;
END//

-- GTD orders of a dealer (user code) alive on a date (placed by then, valid till then), a page of p_nPageSize
-- from page 1; 31 columns, the order time at 23 and the valid-till date at 28, then the number of all such orders.
CREATE PROCEDURE stp_GetGTDOrderDetailBook(IN p_sDealerCode VARCHAR(50), IN p_sDate VARCHAR(20), IN p_nPageNo INT, IN p_nPageSize INT)
BEGIN
  DECLARE v_dDate DATE DEFAULT CAST(p_sDate AS DATE);
  DECLARE v_nOffset INT DEFAULT (GREATEST(p_nPageNo, 1) - 1) * p_nPageSize;
  SELECT nGTDOrderId AS `GTD Order ID`, sUserCode AS `User Code`, sClientId AS `Client ID`, nMarketSegmentId AS `Segment`, nExchange AS `Exchange Code`,
         sExchange AS `Exchange`, sSymbol AS `Symbol`, sSeries AS `Series`, cBuySell AS `Buy/Sell`, nTotalQty AS `Total Quantity`, nPrice AS `Price`,
         sGTDStatus AS `GTD Order Status`, sStatus AS `Status`, nQtyOpen AS `Quantity Open`, nQtyExecuted AS `Quantity Executed`,
         nPrevTradedQty AS `Prev Traded Quantity`, sProductType AS `Product Type`, bClosing AS `Closing`, bConditional AS `Conditional`,
         nTotalQty * nPrice AS `Order Value`, nQtyExecuted * nPrice AS `Executed Value`, nQtyOpen * nPrice AS `Open Value`,
         IF(nTotalQty = 0, 0, nQtyExecuted * 100 / nTotalQty) AS `Executed %`, CAST(dOrderDate AS DATETIME) AS `Order Time`,
         DATEDIFF(dValidTill, dOrderDate) AS `Days Valid`, DATEDIFF(dValidTill, v_dDate) AS `Days Left`, DATEDIFF(v_dDate, dOrderDate) AS `Days Open`,
         DATE_FORMAT(v_dDate, '%d-%m-%Y') AS `Trading Date`, dValidTill AS `Valid Till`, nQtyOpen + nQtyExecuted AS `Quantity Placed`,
         ROW_NUMBER() OVER (ORDER BY nGTDOrderId) AS `Row No`, COUNT(*) OVER () AS `Total Records`
  FROM tbl_GTDOrders WHERE sUserCode = p_sDealerCode AND v_dDate BETWEEN dOrderDate AND dValidTill
  ORDER BY nGTDOrderId LIMIT v_nOffset, p_nPageSize;
END//

-- Derivatives settled by physical delivery ('P'); '' for the others.
CREATE TABLE tbl_SettlementTypes (
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  sSettlementType VARCHAR(5) NOT NULL,
  PRIMARY KEY (nMarketSegmentId, nToken)
)//

CREATE PROCEDURE stp_GetSettlementType(IN p_nSegmentId INT, IN p_nToken INT)
BEGIN
  SELECT IFNULL((SELECT sSettlementType FROM tbl_SettlementTypes WHERE nMarketSegmentId = p_nSegmentId AND nToken = p_nToken), '') AS sSettlementType;
END//

-- Axis single sign-on: the six-digit id issued to a dealer, valid for ten minutes.
CREATE TABLE tbl_AxisSSOLogins (
  sDealerCode VARCHAR(50) NOT NULL PRIMARY KEY,
  sSSOId VARCHAR(10) NOT NULL,
  dIssued DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
)//

CREATE PROCEDURE stp_InsertAxisSSOLoginDetails(IN p_sDealerCode VARCHAR(50), IN p_sSSOId VARCHAR(10))
BEGIN
  REPLACE INTO tbl_AxisSSOLogins (sDealerCode, sSSOId, dIssued) VALUES (p_sDealerCode, p_sSSOId, NOW());
END//

CREATE PROCEDURE stp_ValidateAxisSSOLoginDetails(IN p_sDealerCode VARCHAR(50), IN p_sSSOId VARCHAR(10))
BEGIN
  SELECT sDealerCode, sSSOId FROM tbl_AxisSSOLogins
  WHERE sDealerCode = UPPER(p_sDealerCode) AND sSSOId = p_sSSOId AND dIssued >= NOW() - INTERVAL 10 MINUTE;
END//

-- The gateway's answers to auto-hold requests: MsgCode 0 pending, 1 done (ErrorString carries
-- "ShortFall=<amount>"), -1 failed, another code a message of its own.
CREATE TABLE tbl_AutoHoldAnswers (
  sDataGroup VARCHAR(50) NOT NULL,
  sBOId VARCHAR(50) NOT NULL,
  sRequestTime VARCHAR(50) NOT NULL,
  sComponent VARCHAR(50) NOT NULL,
  MsgCode INT NOT NULL,
  ErrorString VARCHAR(500) NOT NULL DEFAULT '',
  PRIMARY KEY (sDataGroup, sBOId, sRequestTime, sComponent)
)//

CREATE PROCEDURE stp_GetAutoHoldErrorString(IN p_sDataGroup VARCHAR(50), IN p_sBOId VARCHAR(50), IN p_sRequestTime VARCHAR(50), IN p_sComponent VARCHAR(50))
BEGIN
  SELECT MsgCode, ErrorString FROM tbl_AutoHoldAnswers
  WHERE sDataGroup = p_sDataGroup AND sBOId = p_sBOId AND sRequestTime = p_sRequestTime AND sComponent = p_sComponent;
END//

-- The banks a user is mapped to.
CREATE TABLE tbl_UserBanks (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sBankId VARCHAR(20) NOT NULL,
  sBankName VARCHAR(100) NOT NULL,
  PRIMARY KEY (sUserId, sGroupId, sBankId)
)//

-- The web administration's user: the user row, login and exchange segments, favourite menus, banks.
CREATE PROCEDURE stp_WAGetUser(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  CALL stp_SelectUser(p_sUserId, p_sGroupId, 1);
  SELECT sMenuIds FROM tbl_FavMenus WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
  SELECT sBankId, sBankName FROM tbl_UserBanks WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId ORDER BY sBankId;
END//

CREATE TABLE tbl_InteropConfig (
  sTemplateId VARCHAR(20) NOT NULL,
  sKey VARCHAR(50) NOT NULL,
  sValue VARCHAR(200) NOT NULL,
  PRIMARY KEY (sTemplateId, sKey)
)//

CREATE PROCEDURE stp_GetInteropDetails(IN p_sTemplateId VARCHAR(20))
BEGIN
  SELECT sKey, sValue FROM tbl_InteropConfig WHERE sTemplateId = p_sTemplateId ORDER BY sKey;
END//

DELIMITER ;
