-- Price alerts that users set on scrips.
DELIMITER //

-- bParam1 bOperator bParam2 fVal1: the condition (parameter, operator, parameter or value);
-- nGTC 1 good till cancelled; nTriggered 1 once it fired.
CREATE TABLE tbl_Alerts (
  nAlertNumber INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  sUserId VARCHAR(50) NOT NULL,
  nMarketSegmentId INT NOT NULL,
  nToken INT NOT NULL,
  pInstrumentName VARCHAR(20) NOT NULL DEFAULT '',
  pSymbol VARCHAR(50) NOT NULL,
  pSeries VARCHAR(10) NOT NULL DEFAULT '',
  nExpiryDate INT NOT NULL DEFAULT 0,
  nStrikePrice INT NOT NULL DEFAULT 0,
  pOptionType VARCHAR(5) NOT NULL DEFAULT '',
  fDecimals INT NOT NULL DEFAULT 100,
  bParam1 INT NOT NULL,
  bOperator INT NOT NULL,
  bParam2 INT NOT NULL DEFAULT 0,
  fVal1 DECIMAL(18,4) NOT NULL,
  nGTC INT NOT NULL DEFAULT 0,
  nMessageBox INT NOT NULL DEFAULT 1,
  nTriggered INT NOT NULL DEFAULT 0,
  pRemarks VARCHAR(200) NOT NULL DEFAULT '',
  QueryStampId INT NOT NULL DEFAULT 0,
  PredefinedId INT NOT NULL DEFAULT 0,
  SetTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  sUserCode VARCHAR(50) NOT NULL DEFAULT '',
  TriggeredTime DATETIME NULL
)//

CREATE PROCEDURE stp_GetUserAlerts(IN p_sUserId VARCHAR(50))
BEGIN
  SELECT * FROM tbl_Alerts WHERE sUserId = p_sUserId ORDER BY nAlertNumber;
END//

DELIMITER ;
