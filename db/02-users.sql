-- Users, their logins and sessions, market-watch profiles.
DELIMITER //

-- A user of a group; sPassword holds the password's UTF-8 bytes as hex. The other columns are
-- what a login hands the client; "key:value$key:value" columns hold small maps.
CREATE TABLE tbl_Users (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sPassword VARCHAR(200) NOT NULL,
  sUserCode VARCHAR(50) NOT NULL,
  sUserName VARCHAR(100) NOT NULL DEFAULT '',
  sFirstName VARCHAR(50) NOT NULL DEFAULT '',
  sLastName VARCHAR(50) NOT NULL DEFAULT '',
  sMobileNo VARCHAR(200) NOT NULL DEFAULT '',
  sEMailId VARCHAR(200) NOT NULL DEFAULT '',
  sPANNo VARCHAR(20) NOT NULL DEFAULT '',
  sGroupCode VARCHAR(20) NOT NULL DEFAULT '',
  sTemplateId VARCHAR(20) NOT NULL DEFAULT '',
  nPwdExpiryDays INT NOT NULL DEFAULT 30,
  dLastLogin DATETIME NULL,
  sLastLoginIP VARCHAR(50) NOT NULL DEFAULT '',
  sLastLoginMAC VARCHAR(50) NOT NULL DEFAULT '',
  nLoginMode INT NOT NULL DEFAULT 0,
  bSSOEnabled TINYINT NOT NULL DEFAULT 0,
  sNSEEQParticipantID VARCHAR(20) NOT NULL DEFAULT '',
  sNSEDERVParticipantID VARCHAR(20) NOT NULL DEFAULT '',
  sBSEPartType VARCHAR(20) NOT NULL DEFAULT '',
  sNSXParticipantID VARCHAR(20) NOT NULL DEFAULT '',
  sDGCXParticipantID VARCHAR(20) NOT NULL DEFAULT '',
  sUserProduct VARCHAR(200) NOT NULL DEFAULT '',
  sProductTypesAllowed VARCHAR(200) NOT NULL DEFAULT '',
  sProductsAllowed VARCHAR(200) NOT NULL DEFAULT '',
  sProductsAllowedList VARCHAR(200) NOT NULL DEFAULT '',
  sManagerVersion VARCHAR(20) NOT NULL DEFAULT '',
  sOdinUser VARCHAR(50) NOT NULL DEFAULT '',
  bLoginThroughOdin TINYINT NOT NULL DEFAULT 0,
  nOrderCount INT NOT NULL DEFAULT 0,
  nMaxSORID INT NOT NULL DEFAULT 0,
  sStreamingAllowed VARCHAR(10) NOT NULL DEFAULT 'OFF',
  sAMOLicenseAllowed VARCHAR(10) NOT NULL DEFAULT 'OFF',
  sAdminSquareOffAllowed VARCHAR(10) NOT NULL DEFAULT 'OFF',
  sVendorId VARCHAR(20) NOT NULL DEFAULT '',
  sPTNType VARCHAR(20) NOT NULL DEFAULT '',
  sNewsVendorId VARCHAR(20) NOT NULL DEFAULT '',
  sNewsCategories VARCHAR(200) NOT NULL DEFAULT '',
  sMCXSXEQ_DQPerc VARCHAR(10) NOT NULL DEFAULT '',
  sMCXSXFAO_DQPerc VARCHAR(10) NOT NULL DEFAULT '',
  sOEProductString VARCHAR(200) NOT NULL DEFAULT '',
  bNSEFAOCOLAllowed TINYINT NOT NULL DEFAULT 0,
  bJUMPBothLTPAndTrigPrice TINYINT NOT NULL DEFAULT 0,
  sOdinCategory VARCHAR(20) NOT NULL DEFAULT '',
  sTSLAllowed VARCHAR(10) NOT NULL DEFAULT 'OFF',
  sGTDConfiguration VARCHAR(200) NOT NULL DEFAULT '',
  sGTDAllowedProducts VARCHAR(200) NOT NULL DEFAULT '',
  sBrokerageDetails VARCHAR(200) NOT NULL DEFAULT '',
  sCRPProductTypes VARCHAR(200) NOT NULL DEFAULT '',
  sMarginPlusAllowed VARCHAR(200) NOT NULL DEFAULT '',
  sMarketProtection VARCHAR(200) NOT NULL DEFAULT '',
  sDefaultWorkspace VARCHAR(100) NOT NULL DEFAULT '',
  sUserUniqueId VARCHAR(50) NOT NULL DEFAULT '',
  PRIMARY KEY (sUserId, sGroupId)
)//

-- Per segment: may the user log in to it, trade on its exchange (ON/OFF).
CREATE TABLE tbl_UserSegments (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  nSegmentId INT NOT NULL,
  sLoginAllowed VARCHAR(3) NOT NULL DEFAULT 'ON',
  sExchangeAllowed VARCHAR(3) NOT NULL DEFAULT 'ON',
  PRIMARY KEY (sUserId, sGroupId, nSegmentId)
)//

CREATE TABLE tbl_ProductTypeNames (
  OLD_NAME VARCHAR(20) NOT NULL,
  NEW_NAME VARCHAR(20) NOT NULL,
  INSTRUMENT INT NOT NULL DEFAULT 1
)//

CREATE TABLE tbl_FavMenus (
  sUserId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(20) NOT NULL,
  sMenuIds VARCHAR(500) NOT NULL,
  PRIMARY KEY (sUserId, sGroupId)
)//

-- The user row and its segment maps, when p_bFound.
CREATE PROCEDURE stp_SelectUser(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_bFound TINYINT)
BEGIN
  SELECT * FROM tbl_Users WHERE p_bFound = 1 AND sUserId = p_sUserId AND (p_sGroupId = '' OR sGroupId = p_sGroupId) LIMIT 1;
  SELECT nSegmentId, sLoginAllowed FROM tbl_UserSegments
  WHERE p_bFound = 1 AND sUserId = p_sUserId AND (p_sGroupId = '' OR sGroupId = p_sGroupId) ORDER BY nSegmentId;
  SELECT nSegmentId, sExchangeAllowed FROM tbl_UserSegments
  WHERE p_bFound = 1 AND sUserId = p_sUserId AND (p_sGroupId = '' OR sGroupId = p_sGroupId) ORDER BY nSegmentId;
END//

CREATE PROCEDURE stp_GetUser(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  CALL stp_SelectUser(p_sUserId, IFNULL(p_sGroupId, ''), 1);
END//

-- nAuthCode: 0 logged in (a session is opened), 1 unknown user or group, 2 wrong password.
CREATE PROCEDURE stp_UserLogin(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sPassword VARCHAR(200), IN p_sClientIP VARCHAR(50))
BEGIN
  DECLARE v_sPassword VARCHAR(200) DEFAULT NULL;
  DECLARE v_nCode INT;
  DECLARE v_sToken VARCHAR(64) DEFAULT '';
  DECLARE v_sTransactionId VARCHAR(64) DEFAULT '';
  SELECT sPassword INTO v_sPassword FROM tbl_Users WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
  SET v_nCode = CASE WHEN v_sPassword IS NULL THEN 1 WHEN v_sPassword <> p_sPassword THEN 2 ELSE 0 END;
  IF v_nCode = 0 THEN
    SET v_sToken = REPLACE(UUID(), '-', ''), v_sTransactionId = REPLACE(UUID(), '-', '');
    INSERT INTO tbl_Sessions (sSessionId, sUserId, sGroupId, sOCTransactionId) VALUES (v_sToken, p_sUserId, p_sGroupId, v_sTransactionId);
  END IF;
  SELECT v_nCode AS nAuthCode,
         CASE v_nCode WHEN 0 THEN 'Login successful' WHEN 1 THEN 'Invalid user id or group' ELSE 'Invalid password' END AS sAuthMsg,
         v_sToken AS sOCToken, v_sTransactionId AS sOCTransactionId;
  CALL stp_SelectUser(p_sUserId, p_sGroupId, v_nCode = 0);
  IF v_nCode = 0 THEN
    UPDATE tbl_Users SET dLastLogin = NOW(), sLastLoginIP = p_sClientIP WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
  END IF;
END//

-- The user of a live session: nAuthCode 0, or 3 when the session is not the user's live one.
CREATE PROCEDURE stp_GetUserObject(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sOCToken VARCHAR(64))
BEGIN
  DECLARE v_sTransactionId VARCHAR(64) DEFAULT NULL;
  SELECT sOCTransactionId INTO v_sTransactionId FROM tbl_Sessions
  WHERE sSessionId = p_sOCToken AND sUserId = p_sUserId AND sGroupId = p_sGroupId AND bLive = 1;
  SELECT IF(v_sTransactionId IS NULL, 3, 0) AS nAuthCode, IF(v_sTransactionId IS NULL, 'Invalid session', 'Session valid') AS sAuthMsg,
         IF(v_sTransactionId IS NULL, '', p_sOCToken) AS sOCToken, IFNULL(v_sTransactionId, '') AS sOCTransactionId;
  CALL stp_SelectUser(p_sUserId, p_sGroupId, v_sTransactionId IS NOT NULL);
END//

-- Checks a user's password and, with a new one, changes it: nAuthCode as stp_UserLogin.
CREATE PROCEDURE stp_UserAuthenticate(IN p_sUserId VARCHAR(50), IN p_sPassword VARCHAR(200), IN p_sNewPassword VARCHAR(200), IN p_sClientIP VARCHAR(50))
BEGIN
  DECLARE v_sPassword VARCHAR(200) DEFAULT NULL;
  DECLARE v_sGroupId VARCHAR(20) DEFAULT '';
  DECLARE v_nCode INT;
  SELECT sPassword, sGroupId INTO v_sPassword, v_sGroupId FROM tbl_Users WHERE sUserId = p_sUserId LIMIT 1;
  SET v_nCode = CASE WHEN v_sPassword IS NULL THEN 1 WHEN v_sPassword <> p_sPassword THEN 2 ELSE 0 END;
  IF v_nCode = 0 AND IFNULL(p_sNewPassword, '') <> '' THEN
    UPDATE tbl_Users SET sPassword = p_sNewPassword WHERE sUserId = p_sUserId AND sGroupId = v_sGroupId;
  END IF;
  SELECT v_nCode AS nAuthCode,
         CASE v_nCode WHEN 0 THEN 'Authenticated' WHEN 1 THEN 'Invalid user id' ELSE 'Invalid password' END AS sAuthMsg,
         IF(v_nCode = 1, '', v_sGroupId) AS sGroupId;
END//

CREATE PROCEDURE stp_GetUserInfo(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20))
BEGIN
  SELECT t.* FROM tbl_Users u JOIN tbl_SITemplates t ON t.sTemplateId = u.sTemplateId
  WHERE u.sUserId = p_sUserId AND u.sGroupId = p_sGroupId;
END//

CREATE PROCEDURE stp_GetUserDefaultWorkspace(IN p_sUserCode VARCHAR(50))
BEGIN
  SELECT sDefaultWorkspace FROM tbl_Users WHERE sUserCode = p_sUserCode LIMIT 1;
END//

-- The trading managers' clocks: seconds each manager (sOMIP of a template) is ahead of this server; 0 unless set.
CREATE TABLE tbl_ManagerClocks (
  sOMIP VARCHAR(50) NOT NULL PRIMARY KEY,
  nOffsetSeconds INT NOT NULL DEFAULT 0
)//

-- The clock offset of the manager of a user code's template.
CREATE FUNCTION fn_ManagerClockOffset(p_sUserCode VARCHAR(50)) RETURNS INT READS SQL DATA
  RETURN IFNULL((SELECT c.nOffsetSeconds FROM tbl_Users u JOIN tbl_SITemplates t ON t.sTemplateId = u.sTemplateId
    JOIN tbl_ManagerClocks c ON c.sOMIP = t.sOMIP WHERE u.sUserCode = p_sUserCode LIMIT 1), 0)//

CREATE PROCEDURE stp_GetOCDateTime(IN p_sUserCode VARCHAR(50))
BEGIN
  SELECT DATE_FORMAT(NOW() + INTERVAL fn_ManagerClockOffset(p_sUserCode) SECOND, '%Y|%m|%d|%H|%i|%s') AS sDateTime;
END//

CREATE PROCEDURE stp_GetOCManagerDiff(IN p_sUserCode VARCHAR(50))
BEGIN
  SELECT CAST(fn_ManagerClockOffset(p_sUserCode) AS CHAR) AS sClo2;
END//

CREATE PROCEDURE stp_GetProductTypeNames()
BEGIN
  SELECT OLD_NAME, NEW_NAME, INSTRUMENT FROM tbl_ProductTypeNames;
END//

-- Ends the token's session, or all the user's live sessions; answers how many ended.
CREATE PROCEDURE stp_LogoutSession(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sOCToken VARCHAR(64), IN p_bAll TINYINT)
BEGIN
  UPDATE tbl_Sessions SET bLive = 0
  WHERE bLive = 1 AND sUserId = p_sUserId AND sGroupId = p_sGroupId AND (p_bAll = 1 OR sSessionId = p_sOCToken);
  SELECT ROW_COUNT() AS nEnded;
END//

CREATE PROCEDURE stp_SaveNetNetFAVMenu(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(20), IN p_sMenuIds VARCHAR(500))
BEGIN
  REPLACE INTO tbl_FavMenus (sUserId, sGroupId, sMenuIds) VALUES (p_sUserId, p_sGroupId, IFNULL(p_sMenuIds, ''));
END//

-- Market-watch profiles of a user code and their scrips.
CREATE TABLE tbl_Profiles (
  nProfileId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserCode VARCHAR(50) NOT NULL,
  sProfileName VARCHAR(100) NOT NULL,
  nSequence INT NOT NULL DEFAULT 0
) AUTO_INCREMENT = 1000//

CREATE TABLE tbl_ProfileScrips (
  nProfileId INT NOT NULL,
  nSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  nSequence INT NOT NULL DEFAULT 0
)//

CREATE TABLE tbl_ColumnTemplates (
  sTemplateId VARCHAR(20) NOT NULL PRIMARY KEY,
  sTemplateName VARCHAR(100) NOT NULL,
  sColumnPreference VARCHAR(500) NOT NULL DEFAULT '',
  cIsDefault CHAR(1) NOT NULL DEFAULT 'N',
  sSortByColumn VARCHAR(50) NOT NULL DEFAULT '',
  sColumnFreezeTill VARCHAR(50) NOT NULL DEFAULT '',
  sDefaultColumnPreference VARCHAR(500) NULL
)//

CREATE PROCEDURE stp_GetProfileList(IN p_sUserCode VARCHAR(50))
BEGIN
  SELECT nProfileId AS ProfileId, sProfileName AS ProfileName FROM tbl_Profiles
  WHERE sUserCode = p_sUserCode ORDER BY nSequence, nProfileId;
END//

CREATE PROCEDURE stp_GetProfileScrips(IN p_sUserCode VARCHAR(50), IN p_nProfileId INT)
BEGIN
  SELECT CONCAT('|', s.nSegmentId, '$', s.nToken) AS ScripDetail
  FROM tbl_ProfileScrips s JOIN tbl_Profiles p ON p.nProfileId = s.nProfileId
  WHERE p.sUserCode = p_sUserCode AND p.nProfileId = p_nProfileId ORDER BY s.nSequence;
END//

-- A new profile (p_nProfileId -1) or the user's existing one, emptied of its scrips; answers its id.
CREATE PROCEDURE stp_SaveProfile(IN p_sUserCode VARCHAR(50), IN p_nProfileId INT, IN p_sProfileName VARCHAR(100))
BEGIN
  IF p_nProfileId = -1 THEN
    INSERT INTO tbl_Profiles (sUserCode, sProfileName, nSequence)
    SELECT p_sUserCode, p_sProfileName, IFNULL(MAX(nSequence), 0) + 1 FROM tbl_Profiles WHERE sUserCode = p_sUserCode;
    SET p_nProfileId = LAST_INSERT_ID();
  ELSEIF NOT EXISTS (SELECT 1 FROM tbl_Profiles WHERE nProfileId = p_nProfileId AND sUserCode = p_sUserCode) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such profile';
  ELSE
    UPDATE tbl_Profiles SET sProfileName = p_sProfileName WHERE nProfileId = p_nProfileId;
    DELETE FROM tbl_ProfileScrips WHERE nProfileId = p_nProfileId;
  END IF;
  SELECT p_nProfileId AS ProfileId;
END//

CREATE PROCEDURE stp_AddProfileScrip(IN p_nProfileId INT, IN p_nSegmentId INT, IN p_nToken INT, IN p_nSequence INT)
BEGIN
  INSERT INTO tbl_ProfileScrips (nProfileId, nSegmentId, nToken, nSequence) VALUES (p_nProfileId, p_nSegmentId, p_nToken, p_nSequence);
END//

CREATE PROCEDURE stp_RenameProfile(IN p_sUserCode VARCHAR(50), IN p_nProfileId INT, IN p_sNewName VARCHAR(100))
BEGIN
  UPDATE tbl_Profiles SET sProfileName = p_sNewName WHERE nProfileId = p_nProfileId AND sUserCode = p_sUserCode;
  SELECT ROW_COUNT() AS nRenamed;
END//

CREATE PROCEDURE stp_RemoveProfile(IN p_sUserCode VARCHAR(50), IN p_nProfileId INT)
BEGIN
  DECLARE v_nRemoved INT;
  DELETE FROM tbl_Profiles WHERE nProfileId = p_nProfileId AND sUserCode = p_sUserCode;
  SET v_nRemoved = ROW_COUNT();
  IF v_nRemoved > 0 THEN
    DELETE FROM tbl_ProfileScrips WHERE nProfileId = p_nProfileId;
  END IF;
  SELECT v_nRemoved AS nRemoved;
END//

CREATE PROCEDURE stp_SetProfileSequence(IN p_sUserCode VARCHAR(50), IN p_nProfileId INT, IN p_nSequence INT)
BEGIN
  UPDATE tbl_Profiles SET nSequence = p_nSequence WHERE nProfileId = p_nProfileId AND sUserCode = p_sUserCode;
END//

CREATE PROCEDURE stp_GetColumnTemplate(IN p_sTemplateId VARCHAR(20))
BEGIN
  SELECT sTemplateName, sColumnPreference, cIsDefault, sSortByColumn, sColumnFreezeTill, sDefaultColumnPreference
  FROM tbl_ColumnTemplates WHERE sTemplateId = p_sTemplateId;
END//

DELIMITER ;
