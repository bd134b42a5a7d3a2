using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using DrameTro.OQ.Common;
using DrameTro.OQ.GSP.Properties;

namespace DrameTro.OQ.Share
{
    /// <summary>
    /// One broker account and its live data (funds, positions, counters), filled by the host.
    /// The statics are the registry of all accounts the host has added, and what the traders
    /// share: their positions, the error queue, the trading day and the command table.
    /// </summary>
    public class SharedData
    {
        private static readonly object registryLock = new object();
        private static readonly List<SharedData> registry = new List<SharedData>();
        private static string lastCommandError;

        public SharedData()
        {
            FundID = -1;
            TradingAccount = new TradingAccount();
            InstrumentPositions = new Dictionary<string, InstrumentPosition>();
            DailyCancelTimes = new Dictionary<string, int>();
            DailyOpenQtyCFFEX = new Dictionary<string, int>();
        }

        #region 账户数据

        /// <summary>
        /// The provider the account trades through, e.g. "CTPFutureProvider" (host-facing: the
        /// registry is looked up by provider and account).
        /// </summary>
        public string ProviderName { get; set; }

        public string AccountID { get; set; }

        public string Alias { get; set; }

        /// <summary>
        /// The fund the account belongs to; below 0 for none.
        /// </summary>
        public int FundID { get; set; }

        /// <summary>
        /// The strategy the account is assigned to, with its type and instrument.
        /// </summary>
        public string StrategyName { get; set; }

        public string StrategyType { get; set; }

        public string InstrumentFullSymbol { get; set; }

        public bool IsTradeConnected { get; set; }

        public bool IsInitialized { get; set; }

        public bool IsTradeSuspend { get; set; }

        public bool IsOrderHold { get; set; }

        public TradingAccount TradingAccount { get; set; }

        /// <summary>
        /// Positions by "{Symbol}-Speculation".
        /// </summary>
        public Dictionary<string, InstrumentPosition> InstrumentPositions { get; set; }

        /// <summary>
        /// Cancels made today, by symbol.
        /// </summary>
        public Dictionary<string, int> DailyCancelTimes { get; set; }

        /// <summary>
        /// Lots opened today on CFFEX, by instrument title.
        /// </summary>
        public Dictionary<string, int> DailyOpenQtyCFFEX { get; set; }

        #endregion

        #region 共享数据

        /// <summary>
        /// The running traders by strategy name; each implements ITraderPositionInfo.
        /// </summary>
        public static Dictionary<string, object> TraderPositionDict { get; } = new Dictionary<string, object>();

        public static ConcurrentQueue<ErrorMessage> ErrorMsgQueue { get; } = new ConcurrentQueue<ErrorMessage>();

        /// <summary>
        /// The database host: the setting DBHost (the host exe's .config can override it).
        /// </summary>
        public static string DBHost
        {
            get { return Settings.Default.DBHost; }
        }

        /// <summary>
        /// The current trading day, set by the host.
        /// </summary>
        public static DateTime TradingDay { get; set; } = DateTime.Today;

        #endregion

        #region 账户注册

        /// <summary>
        /// Host-facing: registers an account. An account already registered with the same
        /// ProviderName and AccountID is replaced.
        /// </summary>
        public static void Add(SharedData data)
        {
            lock (registryLock)
            {
                registry.RemoveAll(d => d.ProviderName == data.ProviderName && d.AccountID == data.AccountID);
                registry.Add(data);
            }
        }

        /// <summary>
        /// All registered accounts, in the order they were added.
        /// </summary>
        public static IEnumerable<SharedData> GetAllSharedData()
        {
            lock (registryLock)
            {
                return registry.ToList();
            }
        }

        /// <summary>
        /// The account registered with this provider and account ID, or null.
        /// </summary>
        public static SharedData GetSharedData(string providerName, string accountID)
        {
            lock (registryLock)
            {
                return registry.FirstOrDefault(d => d.ProviderName == providerName && d.AccountID == accountID);
            }
        }

        /// <summary>
        /// The fund of this ID: its TodayEquity is the sum of the Balance of the registered
        /// accounts with that FundID. Null when no account has it.
        /// </summary>
        public static FundAccount GetFundAccount(int fundID)
        {
            List<SharedData> members = GetAllSharedData().Where(d => d.FundID == fundID).ToList();
            if (members.Count == 0)
                return null;

            FundAccount fund = new FundAccount();
            fund.TodayEquity = members.Sum(d => d.TradingAccount != null ? d.TradingAccount.Balance : 0);
            return fund;
        }

        #endregion

        #region 外部命令

        /// <summary>
        /// The receiver a command row must carry to reach this strategy and account:
        /// "{strategyName}@{accountID}", e.g. "GSP_hc2405@888".
        /// </summary>
        public static string GetCommandReceiver(string strategyName, string accountID)
        {
            return strategyName + "@" + accountID;
        }

        /// <summary>
        /// Takes the commands waiting in trading.trader_command for this strategy and account:
        /// rows with that Receiver and no TakenTime, oldest first. They are marked taken
        /// (TakenTime = now) in the same transaction, so each is returned once. On a database
        /// failure nothing is taken and the list is empty (the caller polls again).
        /// </summary>
        public static IEnumerable<TraderCommand> GetOutCommand(string strategyName, string accountID)
        {
            List<TraderCommand> commands = new List<TraderCommand>();
            try
            {
                using (MySqlConnection connection = new MySqlConnection(DBUtility.GetConnectionString(DBHost)))
                {
                    connection.Open();
                    using (MySqlTransaction transaction = connection.BeginTransaction())
                    {
                        using (MySqlCommand select = new MySqlCommand(
                            "SELECT RecordID, Receiver, Command FROM trading.trader_command " +
                            "WHERE Receiver = @receiver AND TakenTime IS NULL ORDER BY RecordID FOR UPDATE",
                            connection, transaction))
                        {
                            select.Parameters.AddWithValue("@receiver", GetCommandReceiver(strategyName, accountID));
                            using (MySqlDataReader reader = select.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    TraderCommand command = new TraderCommand();
                                    command.RecordID = Convert.ToString(reader.GetValue(0));
                                    command.Receiver = reader.GetString(1);
                                    command.Command = reader.GetString(2);
                                    commands.Add(command);
                                }
                            }
                        }

                        if (commands.Count > 0)
                        {
                            using (MySqlCommand update = new MySqlCommand("", connection, transaction))
                            {
                                List<string> names = new List<string>();
                                for (int i = 0; i < commands.Count; i++)
                                {
                                    names.Add("@r" + i);
                                    update.Parameters.AddWithValue("@r" + i, Convert.ToInt64(commands[i].RecordID));
                                }
                                update.CommandText = "UPDATE trading.trader_command SET TakenTime = NOW() WHERE RecordID IN (" + string.Join(",", names) + ")";
                                update.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                    }
                }
                lastCommandError = null;
                return commands;
            }
            catch (Exception ex)
            {
                // Printed once until the error changes, since the caller polls every 2 s.
                if (ex.Message != lastCommandError)
                {
                    lastCommandError = ex.Message;
                    Console.WriteLine(DateTime.Now + " SharedData.GetOutCommand Error: " + ex.Message);
                }
                return new List<TraderCommand>();
            }
        }

        #endregion
    }
}
