-- Schema `trading` of DrameTro.OQ.GSP (MariaDB / MySQL). Load with: mysql < db/trading.sql
-- The strategy writes the stgy_arbi_* tables with DBUtility.Replace (REPLACE INTO, one row per
-- primary key) and takes commands from trader_command (SharedData.GetOutCommand).
-- Connection: host = setting DBHost, user = setting DBUser, password = setting DBPassword
-- (defaults 127.0.0.1, gsp, gsp).

CREATE DATABASE IF NOT EXISTS trading DEFAULT CHARACTER SET utf8mb4;

-- Status of one strategy in one account, rewritten every minute (SubTrader.WriteStatusToDB).
CREATE TABLE IF NOT EXISTS trading.stgy_arbi_status (
    EngineID          VARCHAR(64)   NOT NULL,
    StrategyName      VARCHAR(128)  NOT NULL,
    AccountID         VARCHAR(32)   NOT NULL,
    InstrumentTitle   VARCHAR(64)   NULL,
    StrategyVersion   VARCHAR(32)   NULL,
    StrategyType      VARCHAR(32)   NULL,
    IsTradeDisable    TINYINT(1)    NULL,
    IsOrderRejected   TINYINT(1)    NULL,
    IsOnlyClose       TINYINT(1)    NULL,
    Spread            DOUBLE        NULL,
    PairLong          INT           NULL,
    PairShort         INT           NULL,
    PairNet           INT           NULL,
    GridBench         DOUBLE        NULL,
    PairsInfo         VARCHAR(1024) NULL,
    AccountsInfo      VARCHAR(255)  NULL,
    PnLStartTime      DATETIME      NULL,
    PnL               DOUBLE        NULL,
    TodayPnL          DOUBLE        NULL,
    DailyHedgedLots   INT           NULL,
    DailyTPNumber     INT           NULL,
    DailyAvgTPPoints  DOUBLE        NULL,
    DailySetupNumber  INT           NULL,
    DailyAvgDiffSetup DOUBLE        NULL,
    StgyInfo          VARCHAR(255)  NULL,
    StgyJson          TEXT          NULL,
    PRIMARY KEY (EngineID, StrategyName, AccountID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Statistics and parameters (XML) of one strategy in one account (SubTrader.WriteSettingToDB).
CREATE TABLE IF NOT EXISTS trading.stgy_arbi_setting (
    EngineID          VARCHAR(64)   NOT NULL,
    StrategyName      VARCHAR(128)  NOT NULL,
    AccountID         VARCHAR(32)   NOT NULL,
    Statistics        MEDIUMTEXT    NULL,
    ParamList         MEDIUMTEXT    NULL,
    PRIMARY KEY (EngineID, StrategyName, AccountID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The day's pairs of one strategy in one account, one row per pair ID
-- (SubTrader.WriteDailyPairListToDB).
CREATE TABLE IF NOT EXISTS trading.stgy_arbi_pairs (
    EngineID          VARCHAR(64)   NOT NULL,
    StrategyName      VARCHAR(128)  NOT NULL,
    AccountID         VARCHAR(32)   NOT NULL,
    ID                INT           NOT NULL,
    InstrumentTitle   VARCHAR(64)   NULL,
    StrategyStartTime DATETIME      NULL,
    NewTime           DATETIME      NULL,
    SetupTime         DATETIME      NULL,
    TPTime            DATETIME      NULL,
    Symbol            VARCHAR(32)   NULL,
    Side              VARCHAR(16)   NULL,
    PairStatus        VARCHAR(32)   NULL,
    PairOffset        VARCHAR(16)   NULL,
    OpenPairID        INT           NULL,
    SpreadOnTrigger   DOUBLE        NULL,
    SpreadOnSend      DOUBLE        NULL,
    SpreadOnFill      DOUBLE        NULL,
    SpreadOnAdjust    DOUBLE        NULL,
    Lots              INT           NULL,
    DiffSetup         DOUBLE        NULL,
    DiffTP            DOUBLE        NULL,
    PRIMARY KEY (EngineID, StrategyName, AccountID, ID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Commands to running strategies (SharedData.GetOutCommand, polled every 2 s per account).
-- Receiver = '{StrategyName}@{AccountID}', e.g. 'GSP_hc2405@888': a row reaches exactly the
-- SubTrader of that account in the GeneralTrader of that StrategyName.
-- Command = tradedisable, !tradedisable, !orderrejcted, onlyclose, !onlyclose, savesetting,
-- loadparam (case-insensitive).
-- A row is pending while TakenTime IS NULL; GetOutCommand reads the pending rows of its
-- Receiver and sets their TakenTime in the same transaction, so each command is taken once.
-- To send: INSERT INTO trading.trader_command (Receiver, Command) VALUES ('GSP_hc2405@888', 'onlyclose');
CREATE TABLE IF NOT EXISTS trading.trader_command (
    RecordID          BIGINT        NOT NULL AUTO_INCREMENT,
    Receiver          VARCHAR(200)  NOT NULL,
    Command           VARCHAR(64)   NOT NULL,
    CreateTime        DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
    TakenTime         DATETIME      NULL,
    PRIMARY KEY (RecordID),
    KEY ix_trader_command_pending (Receiver, TakenTime)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The strategy's user (DBUser / DBPassword).
CREATE USER IF NOT EXISTS 'gsp'@'localhost' IDENTIFIED BY 'gsp';
CREATE USER IF NOT EXISTS 'gsp'@'127.0.0.1' IDENTIFIED BY 'gsp';
GRANT SELECT, INSERT, UPDATE, DELETE ON trading.* TO 'gsp'@'localhost';
GRANT SELECT, INSERT, UPDATE, DELETE ON trading.* TO 'gsp'@'127.0.0.1';
