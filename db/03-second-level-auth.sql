-- Second-level authentication (the vendor's tokens, served by the SOAP stand-in), the client's
-- dictionary, single sign-on users and depository mappings.
DELIMITER //

-- A user's token at the vendor: nTokenStatus 1 active / 0 inactive, nAuthStatus 1 once an OTP
-- was accepted; sCipher is the current cipher (empty once used), dCipherTime when it was made.
CREATE TABLE tbl_SLATokens (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nVendorId INT NOT NULL DEFAULT 1,
  nTokenStatus INT NOT NULL DEFAULT 1,
  nAuthStatus INT NOT NULL DEFAULT 0,
  sCipher VARCHAR(20) NOT NULL DEFAULT '',
  dCipherTime DATETIME NULL,
  PRIMARY KEY (sUserId, sGroupId)
)//

-- COOLING_PERIOD: seconds before a cipher may be regenerated; PTN_TYPE: the PTN type in use.
CREATE TABLE tbl_SLASettings (
  sKey VARCHAR(30) NOT NULL PRIMARY KEY,
  sValue VARCHAR(100) NOT NULL
)//

INSERT INTO tbl_SLASettings VALUES ('COOLING_PERIOD', '60'), ('PTN_TYPE', '1')//

CREATE PROCEDURE stp_SLAGetToken(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT nTokenStatus, nAuthStatus,
         IF(dCipherTime IS NULL, 0, GREATEST(0, (SELECT CAST(sValue AS INT) FROM tbl_SLASettings WHERE sKey = 'COOLING_PERIOD')
            - TIMESTAMPDIFF(SECOND, dCipherTime, NOW()))) AS nCoolingLeft
  FROM tbl_SLATokens WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END//

CREATE PROCEDURE stp_SLASaveCipher(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sCipher VARCHAR(20))
BEGIN
  UPDATE tbl_SLATokens SET sCipher = p_sCipher, dCipherTime = NOW(), nAuthStatus = 0 WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END//

-- 1 when the OTP is the user's current cipher; the cipher is then used up and the user authenticated.
CREATE PROCEDURE stp_SLACheckCipher(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sOtp VARCHAR(20))
BEGIN
  UPDATE tbl_SLATokens SET sCipher = '', nAuthStatus = 1
  WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND nTokenStatus = 1 AND sCipher <> '' AND sCipher = p_sOtp;
  SELECT ROW_COUNT() AS bValid;
END//

CREATE PROCEDURE stp_SLAGetCoolingPeriod()
BEGIN
  SELECT sValue FROM tbl_SLASettings WHERE sKey = 'COOLING_PERIOD';
END//

CREATE PROCEDURE stp_WAGetSecondLevelAuthDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT nVendorId FROM tbl_SLATokens WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END//

CREATE PROCEDURE stp_GetUserPTNType()
BEGIN
  SELECT CAST(sValue AS INT) AS nPTNTypeId FROM tbl_SLASettings WHERE sKey = 'PTN_TYPE';
END//

-- The client's texts by culture and key (the Dictionary master).
CREATE TABLE tbl_Dictionary (
  sCulture VARCHAR(10) NOT NULL,
  sKeyV VARCHAR(50) NOT NULL,
  sValue VARCHAR(500) NOT NULL,
  PRIMARY KEY (sCulture, sKeyV)
)//

INSERT INTO tbl_Dictionary VALUES
  ('en-US', 'LOGIN_TITLE', 'Sign in'), ('en-US', 'USER_ID_HINT', 'User Id'), ('en-US', 'LOGIN_BUTTON', 'Sign in'),
  ('hi-IN', 'LOGIN_TITLE', 'Pravesh'), ('hi-IN', 'USER_ID_HINT', 'Upayogkarta Id'), ('hi-IN', 'LOGIN_BUTTON', 'Aage'),
  ('hi-IN', 'CAPTCHA_REFRESH', 'Naya')//

CREATE PROCEDURE stp_WAGetDictionary()
BEGIN
  SELECT sCulture, sKeyV, sValue FROM tbl_Dictionary;
END//

-- Single sign-on: the application and instance a user signs on to.
CREATE TABLE tbl_SSOUsers (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sAppId VARCHAR(50) NOT NULL DEFAULT '',
  sInstanceId VARCHAR(50) NOT NULL DEFAULT '',
  PRIMARY KEY (sUserId, sGroupId)
)//

CREATE PROCEDURE stp_GetSSOUser(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT u.bSSOEnabled, u.bLoginThroughOdin, IFNULL(s.sAppId, '') AS sAppId, IFNULL(s.sInstanceId, '') AS sInstanceId
  FROM tbl_Users u LEFT JOIN tbl_SSOUsers s ON s.sUserId = u.sUserId AND s.sGroupId = u.sGroupId
  WHERE u.sUserId = p_sUserId AND u.sGroupId = p_sGroupId;
END//

-- Depository banks and the users' beneficiary accounts with them.
CREATE TABLE tbl_DPBanks (
  sDPBankId VARCHAR(20) NOT NULL PRIMARY KEY,
  sDPId VARCHAR(20) NOT NULL,
  sBankName VARCHAR(100) NOT NULL DEFAULT '',
  bActive TINYINT NOT NULL DEFAULT 1,
  -- the bank's gateway addresses (holding view, hold, release, return page) and the broker's ids there
  sDPBankURL VARCHAR(300) NOT NULL DEFAULT '',
  sDPHoldURL VARCHAR(300) NOT NULL DEFAULT '',
  sDPReleaseURL VARCHAR(300) NOT NULL DEFAULT '',
  sDPReturnURL VARCHAR(300) NOT NULL DEFAULT '',
  sBrokerId VARCHAR(20) NOT NULL DEFAULT '',
  sRelationId VARCHAR(20) NOT NULL DEFAULT ''
)//

CREATE TABLE tbl_DPBeneficiaries (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sDPId VARCHAR(20) NOT NULL,
  nBeneficiaryAccountNumber BIGINT NOT NULL,
  sDPBankId VARCHAR(20) NOT NULL,
  nPriority INT NOT NULL DEFAULT 1,
  sDepository VARCHAR(10) NOT NULL DEFAULT 'NSDL',
  PRIMARY KEY (sUserId, sGroupId, sDPId, nBeneficiaryAccountNumber)
)//

-- A user's beneficiary accounts; or, with no user given, the user and group of a DP client id (the
-- account number, alone or with the DP id before or after it).
CREATE PROCEDURE stp_GetODINDPGatewayDetails(IN p_sDealerId VARCHAR(50), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT sDPId, nBeneficiaryAccountNumber, sDPBankId, nPriority, sDepository, sUserId AS sClientId, sGroupId FROM tbl_DPBeneficiaries
  WHERE (IFNULL(p_sUserId, '') <> '' AND sUserId = p_sUserId AND sGroupId = p_sGroupId)
     OR (IFNULL(p_sUserId, '') = '' AND p_sDealerId IN (CAST(nBeneficiaryAccountNumber AS CHAR), CONCAT(sDPId, nBeneficiaryAccountNumber), CONCAT(nBeneficiaryAccountNumber, sDPId)));
END//

CREATE PROCEDURE stp_GetActiveDPDetails()
BEGIN
  SELECT sDPBankId, sDPId, sBankName FROM tbl_DPBanks WHERE bActive = 1;
END//

-- The DP list of the web administration; the filters of the admin screen, empty or -1, match all.
CREATE PROCEDURE stp_WAGetDPList(IN p_sDPId VARCHAR(20), IN p_sDPBankId VARCHAR(20), IN p_sName VARCHAR(100), IN p_nUserType INT,
  IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_nPTNType INT, IN p_sStatus VARCHAR(10), IN p_sRecords VARCHAR(10))
BEGIN
  SELECT sDPId AS `DP Id`, sDPBankId AS `DP Bank Id`, sBankName AS `Bank Name` FROM tbl_DPBanks
  WHERE (IFNULL(p_sDPId, '') = '' OR sDPId = p_sDPId) AND (IFNULL(p_sDPBankId, '') = '' OR sDPBankId = p_sDPBankId);
END//

-- Captchas solved once (the encrypted captcha the client sent back): a solved captcha is not taken again.
CREATE TABLE tbl_UsedCaptchas (
  sCaptcha VARCHAR(255) NOT NULL,
  dUsed DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (sCaptcha)
)//

-- 1 the first time a captcha is used, 0 after.
CREATE PROCEDURE stp_UseCaptcha(IN p_sCaptcha VARCHAR(255))
BEGIN
  INSERT IGNORE INTO tbl_UsedCaptchas (sCaptcha) VALUES (p_sCaptcha);
  SELECT ROW_COUNT() AS nUsed;
END//

DELIMITER ;
