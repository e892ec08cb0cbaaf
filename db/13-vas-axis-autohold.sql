-- The VAS server's users, registrations and baskets; Axis single sign-on ids; the auto-hold
-- answers of the depository gateway; a user's banks; interoperability settings of a template.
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
  sAccountNo VARCHAR(30) NOT NULL DEFAULT '',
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
