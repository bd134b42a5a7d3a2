/*
 * Runs one account's share of a grid-based spread-trading strategy. On each tick, OnTickProcess
 * checks the account gates, then tries to buy and then sell the spread. Each attempt first closes
 * the best waiting pair whose take-profit is met, then opens a new pair on the grid that matches
 * the current spread. Fill, cancel and error events from each sent pair update Grids, Pairs and
 * Statistics. Only ImportFilledPair books quantities into PnLManager. Settings are read through
 * the owning GeneralTrader, so Initialize or InitializeAfterDeserialize must run first. Bar-driven
 * stop-loss, end-of-session cleanup, text commands, backups, database status rows and a
 * grid/pair/PnL consistency check run alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using OpenQuant.API;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Web;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Specialized;
using DrameTro.OQ.Share;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.Common;
using DrameTro.OQ.StrategyBase;
using Newtonsoft.Json;
using ErrorLevelType = DrameTro.OQ.Share.ErrorLevelType;

namespace DrameTro.OQ.GSP
{
    /// <summary>
    /// Holds the trading state of one account under a GeneralTrader. XmlSerializer carries only
    /// public fields and read-write properties, so GTrader, QuotaManager, the timestamps and the
    /// flags are not carried over, and the [XmlIgnore] pass-through properties stay out of the
    /// output.
    /// </summary>
    public class SubTrader
    {

        #region 全局变量
        
        /// <summary>
        /// Owning trader. Every pass-through property below dereferences it, so it must be assigned
        /// before any of them is read.
        /// </summary>
        private GeneralTrader GTrader;

        /// <summary>
        /// Running setup, take-profit and hedge counts and averages. Fills, cancels and hedges
        /// update it, and DayOpenProcess resets it.
        /// </summary>
        public Statistics Statistics;

        /// <summary>
        /// Every pair this account created or imported. NewOpenPairs and NewClosePairs inside it
        /// are the lists the resend logic scans.
        /// </summary>
        public MyPairList Pairs;

        /// <summary>
        /// The spread ladder. Each grid carries an entry spread, direction, lots limit, TP points
        /// and long, short and pending lot counts that pairs reserve and release.
        /// </summary>
        public GridList Grids;

        /// <summary>
        /// Per-contract quantities and PnL. ImportFilledPair feeds it and OnBar refreshes it. Its
        /// net quantities are cross-checked against the pairs in IsGridHealthy.
        /// </summary>
        public PnLManager PnLManager;

        /// <summary>
        /// Per-account switches and limits (IsTradeDisable, IsOnlyClose, MaxLotsPerPair,
        /// MaxLotsTotal, MinAccAvailable) plus the account's SharedData that most checks read.
        /// </summary>
        public AccountInfo AccInfo;

        /// <summary>
        /// Quota check consulted before any pair is sent. It is rebuilt in both initializers
        /// because it is a private field.
        /// </summary>
        private QuotaManager QuotaManager;

        /// <summary>
        /// The running strategy instance from the owner. Its IsLiveMode switches several checks
        /// between live and backtest behaviour.
        /// </summary>
        [XmlIgnore]
        public HFStrategyBase Strategy
        {
            get { return GTrader.Strategy; }
        }

        [XmlIgnore]
        public TraderParam TraderParam
        {
            get { return GTrader.TraderParam; }
        }

        [XmlIgnore]
        public PairParam PairParam
        {
            get { return GTrader.PairParam; }
        }

        /// <summary>
        /// Contract legs of the spread. Index and symbol lookups on it are used for leg selection,
        /// quotes and PnL checks.
        /// </summary>
        [XmlIgnore]
        public ContractList Contracts
        {
            get { return GTrader.Contracts; }
        }

        /// <summary>
        /// Supplies StrategyName, FilePath, DBHost, InstrumentTitle and Version for logs, backup
        /// files and database rows.
        /// </summary>
        [XmlIgnore]
        public TraderID TraderID
        {
            get { return GTrader.TraderID; }
        }

        [XmlIgnore]
        public string AccountID
        {
            get { return AccInfo.AccountID; }
        }

         private Contract LatestContract
        {
            get { return GTrader.LatestContract; }
        }

        private DateTime StrategyStartTime
        {
            get { return GTrader.StrategyStartTime; }
        }

        /// <summary>
        /// Activity timestamps shown by TimeToString as minutes ago. DateTime.MinValue means the
        /// step has not happened yet and prints as "NA".
        /// </summary>
        private DateTime LastFilledTime = DateTime.MinValue;
        private DateTime LastTryBuySellTime = DateTime.MinValue;
        private DateTime LastTryOpenTime = DateTime.MinValue;
        private DateTime LastTryCloseTime = DateTime.MinValue;

        /// <summary>
        /// Set only after an open or close pair was actually sent, unlike the LastTry stamps, which
        /// are set once a candidate exists.
        /// </summary>
        private DateTime LastOpenTime = DateTime.MinValue;
        private DateTime LastCloseTime = DateTime.MinValue;

        /// <summary>
        /// DiffSetup of the most recently filled pair, written in pair_OnPairFilled.
        /// </summary>
        private double LastDiffSetup = 0;

        /// <summary>
        /// Latches that make DayEndProcess and NightEndProcess finish once per session.
        /// DayOpenProcess clears both.
        /// </summary>
        private bool IsDayEndProcessDone = false;
        private bool IsNightEndProcessDone = false;

        /// <summary>
        /// Last results of the direction checks in OnTickProcess. The sell flag is refreshed only
        /// on ticks where the buy attempt sent nothing.
        /// </summary>
        private bool IsBuySpreadAllowedFlag = true;
        private bool IsSellSpreadAllowedFlag = true;

        /// <summary>
        /// Error lines shared with the owner. EmitErrorMsg appends a timestamped entry for every
        /// message.
        /// </summary>
        private List<string> ErrorMsgs
        {
            get { return GTrader.ErrorMsgs; }
        }

        //历史记录
        private Queue<Pair> FilledPairs = new Queue<Pair>();

        /// <summary>
        /// Backtest-only daily snapshots. DayOpenProcess appends one Statistics copy and one
        /// PnLManager copy per simulated day.
        /// </summary>
        public List<Statistics> StatisticsList = new List<Statistics>();
        public List<PnLManager> PnLManagerList = new List<PnLManager>();

        #endregion

        #region StrategyBase方法
        /// <summary>
        /// Leaves every field at its default. XmlSerializer needs a public parameterless
        /// constructor, and real setup happens in Initialize.
        /// </summary>
        public SubTrader()
        {

        }

        /// <summary>
        /// Builds fresh state for a new account. GTrader is assigned first because the pass-through
        /// properties read it. AccInfo must exist before the grids are built, since the per-grid
        /// lots limit comes from AccInfo.GridLotsLimit.
        /// </summary>
        public void Initialize(GeneralTrader gTrader, SharedData sd, AccountInfo defaultAccountInfo = null)
        {
            GTrader = gTrader;

            AccInfo = new AccountInfo();
            AccInfo.Initialize(sd, GTrader.TraderParam, defaultAccountInfo);
            // Lets the trader veto turning trading back on. AccInfo_OnPropertyValidate returns
            // false when the consistency check fails.
            AccInfo.OnPropertyValidate += new AccountInfo.PropertyValidateEvent(AccInfo_OnPropertyValidate);

            QuotaManager = new QuotaManager(this, gTrader.TraderParam);

            Statistics = new Statistics();
            Pairs = new MyPairList();
            PnLManager = new PnLManager();
            PnLManager.Initialize(gTrader.Strategy.Instruments);

            Grids = new GridList();
            // The grid is built in three steps: empty ladder sized by tick, count and grid width
            // around GRID_BENCH, then bench and line number, then a uniform lots limit and TP tick
            // count.
            Grids.CreateEmptyGrid(gTrader.TraderParam.SpreadTickSize, gTrader.TraderParam.GRID_LIMIT_NUMBER, gTrader.TraderParam.GRID_SIZE_TICKNUMBER, gTrader.TraderParam.GRID_BENCH);
            Grids.SetGridByBenchAndLineNumber(gTrader.TraderParam.GRID_BENCH, gTrader.TraderParam.GRID_LINE_NUMBER);
            // The (int) cast drops any fraction of GRID_TP_TICKNUMBER, for example 2.7 ticks
            // becomes 2.
            Grids.SetGridParam(AccInfo.GridLotsLimit, (int)gTrader.TraderParam.GRID_TP_TICKNUMBER);
        }

        /// <summary>
        /// 由于Deserialize重新加载后置为NULL,应再次加载变量
        /// </summary>
        public void InitializeAfterDeserialize(GeneralTrader gTrader, SharedData sd)
        {
            // Reattaches the owner after the public fields were restored from XML. Everything read
            // through GTrader works again only from here on.
            GTrader = gTrader;

            // QuotaManager is private and therefore not restored by deserialization, so it is
            // rebuilt against the current parameters.
            QuotaManager = new QuotaManager(this, GTrader.TraderParam);

            AccInfo.InitializeAfterDeserialize(sd);
            // Event subscriptions are not serialized, so the validation handler must be attached
            // again or enabling trading would go unchecked.
            AccInfo.OnPropertyValidate += new AccountInfo.PropertyValidateEvent(AccInfo_OnPropertyValidate);

            Pairs.InitializeAfterDeserialize();
            // Pending pairs after a reload only raise a message box. Loading goes on, and the
            // operator is expected to fix and restart.
            if (Pairs.GetPendingPairs().Count > 0)
            {
                MessageBox.Show(TraderID.StrategyName + "[" + AccInfo.AccountID + "]存在状态为WaitTP/WaitSet/New或其他Pend状态的Pair,请检查修改,保存并重新启动");
            }
        }

        /// <summary>
        /// Rewrites grid direction, lots limit and TP from a text spec without rebuilding the
        /// ladder. Every grid is first cleared to 0, so grids outside all listed ranges end up
        /// unusable. Any parse error or missing field is caught and logged. Grids already cleared
        /// and segments already applied keep their new values.
        /// </summary>
        public void ResetGridByParam(string gridParam)
        {
            try
            {
                //格式:spread1~spread2,Count,Direction,GridLotLimit,TPPoints;
                //先设置每一个Grid为GridLotLimit为0
                foreach (Grid g in Grids.List)
                {
                    g.Direction = 0;
                    g.GridLotsLimit = 0;
                    g.TPPoints = 0;
                }
                // Each ';'-separated segment is applied in turn. A later segment whose range
                // overlaps an earlier one overwrites the direction, and also the limit and TP of
                // the grids it picks.
                foreach (string p in gridParam.Split(';'))
                {
                    var parms = p.Split(',');
                    string spreadRange = parms[0];
                    double spread1 = double.Parse(spreadRange.Split('~')[0]);
                    double spread2 = double.Parse(spreadRange.Split('~')[1]);

                    int count = int.Parse(parms[1]);
                    int direction = int.Parse(parms[2]);
                    int lotsbench = int.Parse(parms[3]);
                    double tickbench = double.Parse(parms[4]);

                    // Selects the grids whose entry spread lies within the inclusive range,
                    // ordered from low to high so the spacing below counts from the lowest grid.
                    var gs = Grids.List.Where(g => g.EntrySpread >= spread1 && g.EntrySpread <= spread2).OrderBy(g => g.EntrySpread).ToList();
                    for(int i = 0; i < gs.Count; i ++ )
                    {
                        var g = gs[i];
                        g.Direction = direction;
                        // Only every (count+1)-th grid gets lots and TP. Example "100~110,1,1,2,3"
                        // on grids at 100,102,…,110: positions 0, 2 and 4 (100, 104, 108) get
                        // limit 2 and TP 3. The other three get direction 1 but stay at limit 0.
                        if (i % (count + 1) == 0)
                        {
                            g.GridLotsLimit = lotsbench;
                            g.TPPoints = tickbench;
                        }
                        Print(string.Format("ResetGridByParam:Index={0},EntrySpread={1},Direction={2},GridLotsLimit={3},TPPoints={4}", 
                            g.Index, g.EntrySpread, g.Direction, g.GridLotsLimit, g.TPPoints));
                    }
                }
            }
            catch (Exception ex)
            {
                Print("ResetGridByParam 错误 gridParam:" + gridParam + "Error:" + ex);
            }
        }

         /// <summary>
         /// Validation hook for AccInfo property changes. Only setting IsTradeDisable to false is
         /// checked, and it is refused when IsGridHealthy fails. The check's messages are thrown
         /// away here, and every other property change is accepted.
         /// </summary>
         private bool AccInfo_OnPropertyValidate(string propertyName, object propertyValue)
        {
            if (propertyName == "IsTradeDisable" && (bool)propertyValue == false)
            {
                string outputMsg;
                Dictionary<int,string> gridErrorMsg;
                Dictionary<int,string> pairErrorMsg;
                return IsGridHealthy(out outputMsg, out gridErrorMsg, out pairErrorMsg);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 根据参数重设Grid
        /// </summary>
        public void ResetGridParam()
        {
            // Re-applies bench, line number, lots limit and TP from the current TraderParam to the
            // existing ladder. The lots limit here comes from TraderParam.GRID_LOTS_LIMIT, not
            // from AccInfo.GridLotsLimit as in Initialize.
            Print(string.Format("ResetGridParam:GridBench={0},GridLineNumber={1},GridLotsLimit={2},GridTPTickNumber={3}",
                TraderParam.GRID_BENCH, TraderParam.GRID_LINE_NUMBER, TraderParam.GRID_LOTS_LIMIT, TraderParam.GRID_TP_TICKNUMBER));
            Grids.SetGridByBenchAndLineNumber(TraderParam.GRID_BENCH, TraderParam.GRID_LINE_NUMBER);
            Grids.SetGridParam(TraderParam.GRID_LOTS_LIMIT, (int)TraderParam.GRID_TP_TICKNUMBER);
           
        }


        public void PreSetupPairs()
        {

            // Picks the grid whose entry spread is nearest GRID_BENCH. An empty grid list makes
            // benchGrid null, and the next line then throws.
            Grid benchGrid = Grids.List.OrderBy(g => Math.Abs(g.EntrySpread - TraderParam.GRID_BENCH)).FirstOrDefault();
            int index = benchGrid.Index;

            // Imports already-filled pairs outward from the bench, with no orders sent. Example
            // GRID_PRESETUP_NUMBER 2 and bench index 10: shorts on grids 10 and 9, longs on 10 and
            // 11, so the bench grid holds one of each.
            for (int i = 0; i < TraderParam.GRID_PRESETUP_NUMBER; i++)
            {
                PreSetupPairsOnGrid(PositionSide.Short, Grids[index - i], AccInfo.MaxLotsPerPair);
                PreSetupPairsOnGrid(PositionSide.Long, Grids[index + i], AccInfo.MaxLotsPerPair);
            }
        }

        /// <summary>
        /// Thin wrapper that books a filled pair for this account through OpenFakePair.
        /// </summary>
        private void PreSetupPairsOnGrid(PositionSide side, Grid grid, int lotsPerPair)
        {
            OpenFakePair(side, grid, lotsPerPair, AccountID);
        }

        public bool StartStrategy()
        {
            // Any loaded pair tagged with another account blocks start-up, since grid and PnL
            // bookkeeping are per account.
            var diffAccPairs = Pairs.List.Where(p => p.AccountID != AccountID).ToList();
            if (diffAccPairs.Count > 0)
            {
                MessageBox.Show(string.Format("已有Pairs中的AccountID在AccountManager中不存在,this.AccountIDs={0},AccountID设置错误的Pair共{1}个,PairIDs={2},请修改后再启动!!!",
                    AccountID, diffAccPairs.Count, string.Join(",", diffAccPairs.ConvertAll(p => p.ID))));
                return false;
            }

            //初始化数据表
            if (Strategy.IsLiveMode == true)
            {
                if (TraderParam.IsWriteStatusToDB == true)
                    WriteStatusToDB();
            }

            //初始化LogFilePath
            string path = TraderID.FilePath + "/Log";
            // Ensures the Log folder under FilePath exists, because SavePairBackupFile appends its
            // backup files there.
            if (!Directory.Exists(path))
            {
                DirectoryInfo d = new DirectoryInfo(path);
                d.Create();
            }

            return true;
        }

        public void StopStrategy()
        {
            // Stops only after confirmation. Cancel leaves the strategy running, and OK stops
            // without saving the grid, pair or contract files.
            DialogResult dr = MessageBox.Show("将立刻退出策略运行,数据文件Grid/Pairs/Contracts都不会被保存!!!",
                     "提示", MessageBoxButtons.OKCancel);
            if (dr == DialogResult.OK)
            {
                Strategy.StopStrategy();
            }
        }

        /// <summary>
        /// Refreshes PnL from the instruments each bar, then runs the protective stop-loss, which
        /// fires at most once until IsStopLossDone is cleared elsewhere.
        /// </summary>
        public void OnBar(Strategy strategy, Bar bar)
        {
            PnLManager.UpdatePNLOnBar(Strategy.Instruments);

            #region StopLoss设置

            // Stop-loss is skipped when disabled, when trading is off, or after it has already
            // fired.
            if (GTrader.TraderParam.StopLossEnable && AccInfo.IsTradeDisable == false && AccInfo.IsStopLossDone == false)
            {

                // The sign of the net grid position picks the series: net long watches SellSpread
                // and net short watches BuySpread. A flat position does nothing.
                int netLots = Grids.GetNetLots();
                // More than 20 values are required because the median below reads back from
                // count-21.
                if (netLots > 0 && GTrader.SellSpread.Count > 20)
                {
                    // Warning zone: with StopLossSpread 100, tick 1 and 5 warning ticks, any last
                    // SellSpread below 105 warns. The key holds the clock date and both settings,
                    // so the warning repeats at most once a day per setting.
                    if (GTrader.SellSpread.Last < GTrader.TraderParam.StopLossSpread + TraderParam.SpreadTickSize * TraderParam.StopLossWarningSpreadTicks)
                    {
                        //发出警告,接近启动保护止损临界点
                        string key = string.Format("{0},{1},{2}", Clock.Now.ToString("yyyyMMdd"), GTrader.TraderParam.StopLossSpread, TraderParam.StopLossWarningSpreadTicks);
                        string msg = string.Format("接近保护止损,当前净头寸为{0},当前Spread:{1}距离StopLossSpread:{2}小于{3}个ticks!!!", netLots, GTrader.SellSpread.Last, GTrader.TraderParam.StopLossSpread, TraderParam.StopLossWarningSpreadTicks);
                        EmitErrorMsgOnce(key, msg, ErrorLevelType.Red, AccountID);

                        //检查启动保护止损
                        int count = GTrader.SellSpread.Count;
                        // Trigger needs both the median over indices count-21 to count-1 and the
                        // last value below the stop level, so a single outlying print cannot fire
                        // it.
                        double midSellSpread = GTrader.SellSpread.GetMedian(count - 21, count - 1);
                        if (midSellSpread < GTrader.TraderParam.StopLossSpread && GTrader.SellSpread.Last < GTrader.TraderParam.StopLossSpread)
                        {

                            //启动保护止损
                            //重设IsStopLossDone = true,避免重复触发
                            AccInfo.IsStopLossDone = true;
                            // Setting IsOnlyClose makes IsBuySpreadAllowed and IsSellSpreadAllowed
                            // refuse the side whose net lots are zero or above, so no new exposure
                            // is added.
                            AccInfo.IsOnlyClose = true;
                            // Only long setup pairs still waiting for take-profit get their TP
                            // lowered. Pairs in other states keep their TPPoints.
                            foreach (Pair pair in Pairs.SetupPairsLong)
                            {
                                if (pair.PairStatus == PairStatus.WaitTP)
                                {
                                    // This sets TPPoints so that the take-profit level sits 20
                                    // spread ticks below the current spread, which makes the pair
                                    // close right away. Example: SpreadOnAdjust 100, Last 90, tick
                                    // 1 gives TPPoints -30, so a close needs spread-Adjust >= -30
                                    // ticks, which is already true at 90.
                                    pair.TPPoints = (GTrader.SellSpread.Last - pair.SpreadOnAdjust) / pair.SpreadTickSize - 20;
                                }
                            }
                            string msg1 = "启动保护止损,当前净头寸为" + netLots + ",当前Spread:" + GTrader.SellSpread.Last + "<StopLossSpread:" + GTrader.TraderParam.StopLossSpread + "!!!";
                            EmitErrorMsg(msg1, ErrorLevelType.Red, AccountID);
                        }
                    }
                }
                else if (netLots < 0 && GTrader.BuySpread.Count > 20)
                {
                    // For net-short positions the warning, the count guard and the median check
                    // all read BuySpread.
                    if (GTrader.BuySpread.Last > GTrader.TraderParam.StopLossSpread - TraderParam.SpreadTickSize * TraderParam.StopLossWarningSpreadTicks)
                    {
                        //发出警告,接近启动保护止损临界点
                        string key = string.Format("{0},{1},{2}", Clock.Now.ToString("yyyyMMdd"), GTrader.TraderParam.StopLossSpread, TraderParam.StopLossWarningSpreadTicks);
                        string msg = string.Format("接近保护止损,当前净头寸为{0},当前Spread:{1}距离StopLossSpread:{2}小于{3}个ticks!!!",
                            netLots, GTrader.BuySpread.Last, GTrader.TraderParam.StopLossSpread, TraderParam.StopLossWarningSpreadTicks);
                        EmitErrorMsgOnce(key, msg, ErrorLevelType.Red, AccountID);

                        //检查启动保护止损
                        int count = GTrader.BuySpread.Count;
                        // Mirror of the long case: median and last BuySpread both above the stop
                        // level fire the stop for the net short position.
                        double midBuySpread = GTrader.BuySpread.GetMedian(count - 21, count - 1);
                        if (midBuySpread > GTrader.TraderParam.StopLossSpread && GTrader.BuySpread.Last > GTrader.TraderParam.StopLossSpread)
                        {
                            //启动保护止损
                            //重设IsStopLossDone = true,避免重复触发
                            AccInfo.IsStopLossDone = true;
                            AccInfo.IsOnlyClose = true;
                            foreach (Pair pair in Pairs.SetupPairsShort)
                            {
                                if (pair.PairStatus == PairStatus.WaitTP)
                                {
                                    // Same idea for shorts, with signs reversed. Example:
                                    // SpreadOnAdjust 100, last BuySpread 110, tick 1 gives
                                    // (100-110)/1-20 = -30 ticks.
                                    pair.TPPoints = (pair.SpreadOnAdjust - GTrader.BuySpread.Last) / pair.SpreadTickSize - 20;
                                }
                            }
                            string msg1 = "启动保护止损,当前净头寸为" + netLots + ",当前Spread:" + midBuySpread + ">StopLossSpread:" + GTrader.TraderParam.StopLossSpread + "!!!";
                            EmitErrorMsg(msg1, ErrorLevelType.Red, AccountID);
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Removes the validation handler. Delegate equality compares target and method, so a new
        /// delegate instance removes the one added at start-up.
        /// </summary>
        public void OnStrategyStop(Strategy strategy)
        {
            AccInfo.OnPropertyValidate -= new AccountInfo.PropertyValidateEvent(AccInfo_OnPropertyValidate);
        }

        /// <summary>
        /// Provider errors are not handled at this level.
        /// </summary>
        public void OnError(Strategy strategy, ProviderError error)
        {

        }

        #endregion

        #region 业务方法

        /// <summary>
        /// Per-tick driver. In backtest the provider and account checks pass automatically.
        /// IsAccountTradeable also updates AccInfo.IsUnTradeable and may emit alerts as a side
        /// effect.
        /// </summary>
        public void OnTickProcess(Instrument instrument)
        {
            bool isTradeEnabled = Strategy.IsOrderRejected == false && AccInfo.IsTradeDisable == false;
            bool isProviderOK = Strategy.IsLiveMode == false || AccInfo.IsProviderHealthy == true;
            bool isAccountOK = Strategy.IsLiveMode == false || IsAccountTradeable() == true;
            if (isTradeEnabled && isProviderOK && isAccountOK)
            {
                bool isBuyFilled = false;
                // Buying is tried first. Selling is only evaluated when the buy attempt sent
                // nothing, so one tick never sends pairs in both directions.
                IsBuySpreadAllowedFlag = IsBuySpreadAllowed();
                if (IsBuySpreadAllowedFlag)
                {
                    isBuyFilled = TryBuySellSpread(PositionSide.Long, instrument.Symbol);
                }
                if (isBuyFilled == false)
                {
                    IsSellSpreadAllowedFlag = IsSellSpreadAllowed();
                    if (IsSellSpreadAllowedFlag)
                    {
                        TryBuySellSpread(PositionSide.Short, instrument.Symbol);
                    }
                }

                //重发NewClose
                if (TraderParam.ResendNewClosePairBidAskThreshold > 0)
                    TryResendNewClosePair();
            }
        }

        /// <summary>
        /// Decides whether the account may trade today from the cancel counts and available funds.
        /// It records the result in AccInfo.IsUnTradeable. Alerts are emitted only on the change
        /// from tradeable to untradeable, so later ticks in that state stay quiet.
        /// </summary>
        public bool IsAccountTradeable()
        {
            SharedData sd = AccInfo.SharedData;
            string firstLegSymbol = GTrader.FirstLegContract.Symbol;

            //DailyCancelTimes检查
            bool isFirstLegOverDailyCancel = false;
            int cancelNumber = 0;
            // When Exchange equals "SHFE", only the current first leg's cancel count matters.
            // Otherwise every contract is checked, and the loop stops at the first one over the
            // limit.
            if (GTrader.FirstLegContract.Instrument.Exchange == "SHFE")
            {
                // The test is strict: a count equal to MAX_CANCEL_NUMBER_STOP still passes. A
                // symbol with no entry counts as not over the limit.
                isFirstLegOverDailyCancel = sd.DailyCancelTimes.TryGetValue(firstLegSymbol, out cancelNumber) && cancelNumber > TraderParam.MAX_CANCEL_NUMBER_STOP;
            }
            else
            {
                foreach (Contract contract in GTrader.Contracts)
                {
                    isFirstLegOverDailyCancel = sd.DailyCancelTimes.TryGetValue(contract.Symbol, out cancelNumber) && cancelNumber > TraderParam.MAX_CANCEL_NUMBER_STOP;
                    if (isFirstLegOverDailyCancel)
                    {
                        break;
                    }
                }
            }
            //账务检查,可用资金不足,禁止
            bool isTradingAccountError = sd.TradingAccount != null && sd.TradingAccount.Available < AccInfo.MinAccAvailable * 0.5;

            bool result = !isFirstLegOverDailyCancel && !isTradingAccountError;

            if (AccInfo.IsUnTradeable == false && result == false)
            {
                if (isFirstLegOverDailyCancel)
                    EmitErrorMsg(string.Format("账号IsUnTradeable,当日撤单次数超限,Account={0},{1}撤单次数={2}", sd.AccountID, firstLegSymbol, cancelNumber), ErrorLevelType.Orange, AccountID);
                if (isTradingAccountError)
                    EmitErrorMsg(string.Format("账号IsUnTradeable,当日可用资金不足,Account={0},可用资金={1},MinAccAvailable*0.5={2}", sd.AccountID, sd.TradingAccount.Available, AccInfo.MinAccAvailable * 0.5), ErrorLevelType.Orange, AccountID);
            }
            AccInfo.IsUnTradeable = !result;

            return result;
        }

        /// <summary>
        /// Checks that the leg's order dictionary can take the planned order at the passive price
        /// and at ORDERNUMBER_OFFSET further ticks away from the market. The leg side is Buy when
        /// pair direction times contract direction is 1.
        /// </summary>
        private bool IsOrderDicOK(int pairDirection, int lots, Contract contract)
        {
            OrderSide side = pairDirection * contract.Direction == 1 ? OrderSide.Buy : OrderSide.Sell;
            List<double> prices = new List<double>();
            double sp = contract.SkipPointPassive * contract.TickSize;
            // The passive price sits inside the book by SkipPointPassive ticks: bid plus the
            // offset for buys, ask minus it for sells. When the tick is a MyTick, the price is
            // clamped to its limit prices.
            double firstPrice = side == OrderSide.Buy ? contract.Quote.Bid + sp : contract.Quote.Ask - sp;
            if (contract.Instrument.Quote.Tick is MyTick)
            {
                MyTick tick = (MyTick)(contract.Instrument.Quote.Tick);
                if (firstPrice > tick.UpperLimitPrice) firstPrice = tick.UpperLimitPrice;
                if (firstPrice < tick.LowerLimitPrice) firstPrice = tick.LowerLimitPrice;
            }
            firstPrice = TickSizeRound(firstPrice, contract.TickSize);
            prices.Add(firstPrice);
            // Further prices step away from the market. Example: buy, bid 3500, skip 1, tick 1,
            // offset 2 gives 3501, 3500 and 3499.
            int priceStep = side == OrderSide.Buy ? -1 : 1;
            for (int i = 0; i < TraderParam.ORDERNUMBER_OFFSET; i++)
            {
                double p = firstPrice + priceStep * (i + 1) * contract.TickSize;
                prices.Add(p);
            }
            // Pair lots are scaled by LotsFactor for this leg, and so is the
            // ORDERNUMBER_CONTROL_LIMIT passed below.
            int lotsInLeg = lots * contract.LotsFactor;

            foreach (double price in prices)
            {
                if (contract.IsOrderDicOK(side, price, lotsInLeg, TraderParam.ORDERNUMBER_CONTROL_LIMIT * contract.LotsFactor) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Pre-send gate used by every open, close and resend path, checked in order: order
        /// dictionary, then quota, then funds. The first failure returns false, and debug text is
        /// printed only when IsPrintDebugInfo is set.
        /// </summary>
        private bool CheckOrderDicOpenQuotaAccountAvailable(PositionSide side, int lots, Contract firstLegContract)
        {
            int pairDirection = side == PositionSide.Long ? 1 : -1;
            bool isOrderDicOK = IsOrderDicOK(pairDirection, lots, firstLegContract);
            if (!isOrderDicOK)
                return false;

            string messages = "";
            bool isCFFEXQuotaOK = QuotaManager.IsAllowedTrade(AccInfo.SharedData, Contracts.List, side, lots, out messages);
            if (!isCFFEXQuotaOK)
            {
                if (TraderParam.IsPrintDebugInfo == true)
                Print("CFFEXQuota不足够发" + side + "Pair,Quota=" + messages);
                return false;
            }

            SharedData sharedData = AccInfo.SharedData;
            // Funds rule applies only in live mode. When available funds are below MinAccAvailable
            // (but at or above half of it, where IsAccountTradeable stops trading), only orders
            // whose net margin quantity does not grow may pass.
            bool isAccountAvailableWarning = Strategy.IsLiveMode && sharedData.TradingAccount != null &&
                              sharedData.TradingAccount.Available < AccInfo.MinAccAvailable;
            if (isAccountAvailableWarning)
            {
                int margin = CalcNetMarginUsedQty(side, lots);
                if (margin > 0)
                {
                    if (TraderParam.IsPrintDebugInfo == true)
                    Print("资金不足够发" + side + "Pair,净占用保证金向增加方向");
                    return false;
                }
            }

            return true;

        }

        //检查是否新重新发送NewOpen
        private bool TryResendlNewOpenPair(Grid grid, PositionSide side, Contract firstLegContract)
        {
            try
            {
                // Nothing is resent unless the grid still has open lots pending on this side.
                int lots = side == PositionSide.Long ? grid.OpenLongPendingLots : grid.OpenShortPendingLots;
                if (lots > 0)
                {
                    bool isPendPairExist = false;
                    // Walks this grid and side's open pairs. The first NonWorking pair whose
                    // first-leg order is still New and has drifted past the threshold is cancelled
                    // and replaced with the same lots. The method returns true right after that
                    // one resend.
                    foreach (Pair pair in Pairs.NewOpenPairs)
                    {
                        // Only the pairs for this grid and side are looked at. Pairs no longer in
                        // NonWorking status are flagged so the list can be pruned after the loop.
                        if (pair.GridIndex != grid.Index || pair.Side != side)
                        {
                            continue;
                        }
                        else if (pair.PairStatus != PairStatus.NonWorking)
                        {
                            isPendPairExist = true;
                        }
                        else
                        {
                            Leg xFirstLeg = pair.FirstLeg;
                            // Only a first-leg order still in New status can be replaced. Other
                            // states are left to the pair's own handling.
                            if (xFirstLeg == null || xFirstLeg.Order == null || xFirstLeg.Order.Status != OrderStatus.New)
                            {
                                continue;
                            }
                            double distanceToBestQuote = pair.GetDistanceToBestPrice(xFirstLeg.Order);
                            // Drift is measured in leg ticks. With tick 1 and threshold 3, a
                            // distance of 3 keeps the order and 4 triggers a resend.
                            if (distanceToBestQuote <= xFirstLeg.Contract.TickSize * TraderParam.ResendNewOpenPairBidAskThreshold)
                            {
                                continue;
                            }
                            else
                            {
                                int newLots = pair.Lots;
                                // The gate is checked before cancelling, so a refused replacement
                                // leaves the old order working.
                                if (!CheckOrderDicOpenQuotaAccountAvailable(side, newLots, firstLegContract))
                                {
                                    continue;
                                }
                                else
                                {
                                    //撤之前的NewOpenPair
                                    pair.CancelNew("ResendNewOpenPair");
                                    // The replacement is sent only after CancelNew has moved the
                                    // pair to its cancel state. Otherwise the old order
                                    // may still fill.
                                    if (pair.PairStatus == PairStatus.Cancelling)
                                    {
                                        //重新发送
                                        Pair openPair = OpenPair(side, grid, newLots, firstLegContract, AccInfo.SharedData);
                                        if (TraderParam.IsPrintDebugInfo == true)
                                        Print("ResendNewOpenPair!!!撤NewOpenPair并重发,OldOpenPair=" + pair.ID + pair.PairStatus + ",NewOpenPair.ID=" + openPair.ID + openPair.PairStatus +
                                            ",Grid=" + grid.Index + "," + grid.LongLots + "(" + grid.OpenLongPendingLots + ")," + grid.ShortLots + "(" + grid.OpenShortPendingLots + ")" +
                                            ",Side=" + pair.Side + ",distanceToBestQuote=" + distanceToBestQuote + ",OldFirstLeg=" +
                                            pair.FirstLeg.Order.Price + pair.FirstLeg.Order.Side + ",NewFirstLeg=" + openPair.FirstLeg.Order.Price + openPair.FirstLeg.Order.Side);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    if (isPendPairExist)
                    {
                        // Pruning only runs when the loop ended without a resend and saw a pair of
                        // this grid and side in another status. It keeps only NonWorking or
                        // Sending pairs across the whole list.
                        Pairs.NewOpenPairs = Pairs.NewOpenPairs.Where(p => p.PairStatus == PairStatus.NonWorking || p.PairStatus == PairStatus.Sending).ToList();
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Print("TryResendlNewOpenPair Error:" + ex);
                return false;
            }
        }

        //检查是否新需要重发NewClosePair
        //返回:true NewClosePair Rersended
        private bool TryResendNewClosePair()
        {
            try
            {
                bool isPendPairExist = false;
                // Scans all closing pairs across grids. Any pair not NonWorking marks the list for
                // pruning after the loop.
                foreach (Pair pair in Pairs.NewClosePairs)
                {
                    if (pair.PairStatus != PairStatus.NonWorking)
                    {
                        isPendPairExist = true;
                        continue;
                    }
                    Leg xFirstLeg = pair.FirstLeg;
                    if (xFirstLeg == null)
                    {
                        continue;
                    }
                    // Same drift test as for opens, against ResendNewClosePairBidAskThreshold
                    // ticks of the first leg.
                    double distanceToBestQuote = pair.GetDistanceToBestPrice(xFirstLeg.Order);
                    if (distanceToBestQuote <= xFirstLeg.Contract.TickSize * TraderParam.ResendNewClosePairBidAskThreshold)
                    {
                        continue;
                    }
                    Pair openPair = pair.OpenPair;
                    PositionSide side = pair.Side;                    
                    int pairDirection = side == PositionSide.Long ? 1 : -1;
                    // The first leg is re-chosen for the pair's side, and the spread is recomputed
                    // with it, so the resend uses current limit-price conditions.
                    Contract firstLegContract = SelectFirstLegContract(side);
                    double currSpread = GTrader.GetSpreadByFirstLegContract(firstLegContract, Contracts.List, side);
                    // This is the profit in spread units that would be realised at the current
                    // spread, signed by the pair direction. Example: a short pair opened at 100
                    // with the current spread at 96 gives 4.
                    double currTPPoints = TickSizeRound(pairDirection * (openPair.SpreadOnAdjust - currSpread), openPair.SpreadTickSize);
                    // The new close must still meet the open pair's take-profit. With TPPoints 3
                    // and tick 1, a 3-unit profit passes and 2 does not.
                    bool isCurrTPspreaGoodEnough = currTPPoints >= (openPair.TPPoints * openPair.SpreadTickSize);
                    if (!isCurrTPspreaGoodEnough)
                    {
                        continue;
                    }
                    if (!CheckOrderDicOpenQuotaAccountAvailable(side, openPair.Lots, firstLegContract))
                    {
                        continue;
                    }
                    // The status lock on the open pair keeps another path from closing it at the
                    // same time. A pair whose lock is held is skipped.
                    if (!openPair.TryGetPairStatusLock())
                    {
                        continue;
                    }

                    //撤之前的NewClosePair
                    pair.CancelNew("ResendNewClosePair");
                    // When CancelNew leaves the pair in CancelWaitTP, the open pair is set back to
                    // WaitTP so later close attempts can pick it again.
                    if (pair.PairStatus == PairStatus.CancelWaitTP)
                    {
                        //已经成交,还原TP尝试
                        pair.PairOffset = PairOffset.Open;
                        pair.OpenPair.PairStatus = PairStatus.WaitTP;
                    }
                    Pair closePair = null;
                    // A replacement close is sent only once the old one is Cancelling.
                    if (pair.PairStatus == PairStatus.Cancelling)
                    {
                        //重新发送
                        closePair = ClosePair(openPair, firstLegContract, AccInfo.SharedData);
                        if(TraderParam.IsPrintDebugInfo == true)
                        Print("ResendNewClosePair!!!撤NewClosePair并重发,OldClosePair=" + pair.ID + pair.PairStatus + ",NewClosePair.ID=" + closePair.ID + closePair.PairStatus +
                            ",OpenPair.ID=" + openPair.ID + openPair.PairStatus +
                            ",distanceToBestQuote=" + distanceToBestQuote + ",currTPPoints=" + currTPPoints + ",OldFirstLeg=" +
                              pair.FirstLeg.Order.Price + pair.FirstLeg.Order.Side + ",NewFirstLeg=" + closePair.FirstLeg.Order.Price + closePair.FirstLeg.Order.Side);
                    }
                    // The lock is released and true is returned whether or not a replacement went
                    // out, so at most one closing pair is handled per call.
                    openPair.ReleasePairStatusLock();
                    return true;

                }
                if (isPendPairExist)
                {
                    Pairs.NewClosePairs = Pairs.NewClosePairs.Where(p => p.PairStatus == PairStatus.NonWorking || p.PairStatus == PairStatus.Sending).ToList();
                }
                return false;
            }
            catch (Exception ex)
            {
                Print("TryCancelNewClosePair Error:" + ex);
                return false;
            }
        }

        /// <summary>
        /// 尝试平掉最优的已开仓Pair
        /// </summary>
        /// <returns>true:已发出平仓报单</returns>
        private bool TryClosePair(PositionSide side, string quoteSymbol, Contract firstLegContract, double currSpread)
        {
            // pairDirection is +1 for Long and -1 for Short. It sets the sign of the profit
            // measured from SpreadOnAdjust.
            int pairDirection = side == PositionSide.Long ? 1 : -1;
            // Takes one candidate from Pairs for this side. Nothing to do when there is none.
            Pair pair = Pairs.TryGetBestSetupPair(side);
            if (pair == null)
                return false;
            // LastTryCloseTime marks that a candidate existed, even if the TP test below then
            // fails.
            LastTryCloseTime = Clock.Now;

            //计算当前价差是否达到止盈
            bool isCurrTPspreaGoodEnough = TickSizeRound(pairDirection * (pair.SpreadOnAdjust - currSpread), pair.SpreadTickSize) >= (pair.TPPoints * pair.SpreadTickSize);
            // Example, Long side: SpreadOnAdjust 100, current spread 97, tick 0.5, TPPoints 4. The
            // rounded profit 3 is at least 4×0.5 = 2, so the close goes ahead.
            if (!isCurrTPspreaGoodEnough)
                return false;
            if (!CheckOrderDicOpenQuotaAccountAvailable(side, pair.Lots, firstLegContract))
            {
                return false;
            }

            // Sending happens under the open pair's status lock. If another path holds it, no
            // close is sent this tick.
            if (pair.TryGetPairStatusLock())
            {
                ClosePair(pair, firstLegContract, AccInfo.SharedData);
                LastCloseTime = Clock.Now;
                pair.ReleasePairStatusLock();
                //仅仅是尝试发出报单而已
                return true;
            }
            return false;

        }

        /// <summary>
        /// 尝试在当前价差对应的Grid上开仓
        /// </summary>
        /// <returns>true:已发出开仓报单</returns>
        private bool TryOpenPair(PositionSide side, string quoteSymbol, Contract firstLegContract, double currSpread)
        {
            int pairDirection = side == PositionSide.Long ? 1 : -1;

            int maxLots = 0;
            // Grids picks the entry grid for this spread and side and reports how many lots it can
            // still take. TwoEndsMode is passed on unchanged.
            Grid grid = Grids.TryGetEntryGrid(currSpread, side, AccInfo.TwoEndsMode, out maxLots);

            // The grid's free lots are capped by MaxLotsPerPair. Example: grid allows 5,
            // MaxLotsPerPair 2, so 2 lots are sent.
            maxLots = Math.Min(maxLots, AccInfo.MaxLotsPerPair);
            if (grid == null)
            {
                return false;
            }
            if (maxLots <= 0)
            {
                //如果刷新档位方式出现报错,则可以尝试刷掉挂单。
                if (TraderParam.ResendNewOpenPairBidAskThreshold > 0 && maxLots == 0)
                {
                    TryResendlNewOpenPair(grid, side, firstLegContract);
                }
                return false;
            }

            // LastTryOpenTime is stamped only when there is a grid and lots to send.
            LastTryOpenTime = Clock.Now;

            //检查配额及其余情况
            if (!CheckOrderDicOpenQuotaAccountAvailable(side, maxLots, firstLegContract))
            {
                return false;
            }

            // OpenPair's return value is not used. True means an attempt was made, even if
            // OpenPair logged an error.
            OpenPair(side, grid, maxLots, firstLegContract, AccInfo.SharedData);
            LastOpenTime = Clock.Now;
            return true;
        }

        private bool TryBuySellSpread(PositionSide side, string quoteSymbol)
        {

            // The first leg can change per side when a two-leg spread is near a price limit.
            Contract firstLegContract = SelectFirstLegContract(side);

            // For contracts with Exchange "CFFEX" and a symbol starting with "I", no new pair is
            // sent while any grid lots are pending.
            if (firstLegContract.Exchange == "CFFEX" && firstLegContract.Symbol.StartsWith("I"))
            {
                //IF策略在有挂单时不再发单
                if (Grids.GetPendingLots() > 0)
                {
                    return false;
                }
            }

            //检查当天是否有撤单超限(第一腿)
            int firstLegCancelTimes = 0;
            // First-leg cancels above MAX_CANCEL_NUMBER_STOP stop all sending for this side. The
            // alert key holds the date, so it appears once a day.
            bool isFirstLegCancelOverLimit = AccInfo.SharedData.DailyCancelTimes.TryGetValue(firstLegContract.Symbol, out firstLegCancelTimes) && firstLegCancelTimes > TraderParam.MAX_CANCEL_NUMBER_STOP;

            if (isFirstLegCancelOverLimit)
            {
                EmitErrorMsgOnce(Clock.Now.ToString("yyyyMMdd") + "第一腿撤单超限", "第一腿撤单超限", ErrorLevelType.Orange, AccountID);
                return false;
            }
            // When Exchange is "SHFE", a lower threshold, PairParam.MAX_CANCEL_NUMBER_FOK,
            // switches to pricing with a null first leg. Trading then proceeds only when the
            // quoted contract's TickSequence is above 1.
            bool isLegOverDailyCancel = firstLegContract.Instrument.Exchange == "SHFE" && firstLegCancelTimes > PairParam.MAX_CANCEL_NUMBER_FOK;
            //上期所第一腿撤单次数较多时,只在该合约的Tick序列大于1时计算价差
            if (!isLegOverDailyCancel || (isLegOverDailyCancel && Contracts[quoteSymbol].TickSequence > 1))
            {
                #region 直接做市方式
                double firstLegSpread = isLegOverDailyCancel ? GTrader.GetSpreadByFirstLegContract(null, Contracts.List, side) : GTrader.GetSpreadByFirstLegContract(firstLegContract, Contracts.List, side);
                // Close is attempted before open on the same spread. Both can send in one call,
                // and the result is true if either did.
                bool isClosePaired = TryClosePair(side, quoteSymbol, firstLegContract, firstLegSpread);
                bool isOpenPaired = TryOpenPair(side, quoteSymbol, firstLegContract, firstLegSpread);
                LastTryBuySellTime = Clock.Now;

                return isClosePaired || isOpenPaired;
                #endregion
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 选择第一腿的合约
        /// </summary>
        private Contract SelectFirstLegContract(PositionSide side)
        {
            // Only a two-leg spread can switch legs. CalCloseToLimitStatus 1 gives Long leg 0 and
            // Short leg 1, -1 gives the reverse, and any other value gives the default leg.
            Contract xFirstLegContract;
            if (Contracts.Count == 2)
            {
                int status = GTrader.CalCloseToLimitStatus();
                if (status == 1)
                {
                    xFirstLegContract = side == PositionSide.Long ? Contracts[0] : Contracts[1];
                }
                else if (status == -1)
                {
                    xFirstLegContract = side == PositionSide.Long ? Contracts[1] : Contracts[0];
                }
                else
                {
                    xFirstLegContract = GTrader.FirstLegContract;
                }
            }
            else
            {
                xFirstLegContract = GTrader.FirstLegContract;
            }
            return xFirstLegContract;
        }

        /// <summary>
        /// 开仓
        /// </summary>
        private Pair OpenPair(PositionSide positionSide, Grid grid, int lots, Contract firstLegContract, SharedData sharedData)
        {
            try
            {
                //创建一个新的pair
                PairBT pair = new PairBT(GTrader, positionSide, TraderParam.SpreadTickSize, Contracts.List, PairParam, TraderParam.SpreadOffset, sharedData, AccInfo.SubAccID);
                //订阅Pair事件
                pair.OnPairFilled += new Pair.PairEvent(pair_OnPairFilled);
                pair.OnPairCancelled += new Pair.PairEvent(pair_OnPairCancelled);
                pair.OnError += new Pair.ErrorEvent(pair_OnError);

                // Reserving the lots on the grid before sending makes them count as pending right
                // away, so the next tick's TryGetEntryGrid sees less room.
                Grids.OpenPair(lots, positionSide, grid.Index, sharedData.AccountID);

                Pairs.Add(pair);

                // Open parameters come from the grid: its index, entry spread and TP points become
                // the pair's targets.
                pair.SetOpenParam(grid.Index, grid.EntrySpread, lots, grid.TPPoints, firstLegContract);
                
                pair.Send();
                // The pair is tracked in NewOpenPairs only after Send, which is where
                // TryResendlNewOpenPair looks for drifting orders.
                Pairs.NewOpenPairs.Add(pair);
                return pair;
            }
            catch (Exception ex)
            {
                Print("OpenPair Error: " + ex);
                return null;
            }
        }

        /// <summary>
        /// 在指定Grid上直接导入一个已成交的开仓Pair
        /// </summary>
        private Pair OpenFakePair(PositionSide positionSide, Grid grid, int lots, string accountID = "")
        {
            try
            {
                //创建一个新的pair
                PairBT pair = new PairBT();
                pair.Side = positionSide;
                pair.PairOffset = PairOffset.Open;
                pair.GridIndex = grid.Index;
                pair.Lots = lots;
                pair.TPPoints = grid.TPPoints;
                pair.PairStatus = PairStatus.WaitTP;
                pair.SpreadOnTrigger = grid.EntrySpread;
                pair.SpreadOnSend = pair.SpreadOnTrigger;
                pair.SpreadOnAdjust = pair.SpreadOnTrigger;
                pair.SpreadOnFill = pair.SpreadOnTrigger;
                pair.AccountID = accountID;
                pair.SpreadTickSize = TraderParam.SpreadTickSize;

                string outputMsg;
                // isResetPairID is true, so the imported pair gets a fresh ID from Pairs.Import.
                // The import message is discarded.
                ImportFilledPair(pair, true, out outputMsg);

                return pair;
            }
            catch (Exception ex)
            {
                Print("OpenFakePair Error: " + ex);
                return null;
            }
        }

        /// <summary>
        /// 导入已成交的Pair
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="isResetPairID">是否重设PairID,回测时数为True,TradeDriver和DataDriver为False</param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool ImportFilledPair(Pair pair, bool isResetPairID, out string msg)
        {
            try
            {

                // The pair enters Pairs first, then the same fill update used for live fills runs.
                // Later steps assume it is already in the list.
                Pairs.Import(pair, isResetPairID);
                Pairs.UpdatePairsOnFilled(pair);
                // An opening pair becomes WaitTP. A closing pair becomes Filled and also marks its
                // open pair Filled, but only when that pair exists and sits on the same grid.
                if (pair.PairOffset == PairOffset.Open)
                {
                    pair.PairStatus = PairStatus.WaitTP;
                }
                else
                {
                    pair.PairStatus = PairStatus.Filled;
                    Pair openPair = Pairs.GetItemByID(pair.OpenPairID);
                    if (openPair != null && pair.GridIndex == openPair.GridIndex)
                    {
                        openPair.PairStatus = PairStatus.Filled;
                    }
                    else
                    {
                        // On this failure the closing pair is already imported and Filled, while
                        // grids and PnL are left untouched.
                        msg = string.Format("错误PairID={0},PairOffset={1},OpenPairID={2},Pairs中找不到相应的OpenPair,或者GridIndex不一致", pair.ID, pair.PairOffset, pair.OpenPairID);
                        return false;
                    }
                }
                //设置Grid
                if (pair.PairOffset == PairOffset.Open)
                {
                    Grids.OpenPair(pair.Lots, pair.Side, pair.GridIndex, pair.AccountID);
                }
                else
                {
                    Grids.ClosePair(pair.Lots, pair.Side, pair.GridIndex, pair.AccountID);
                }
                Grids.OnPairFilled(pair);

                //设置PnLManager
                if (pair.Legs != null && pair.Legs.Count > 0)
                {
                    // With real legs, each leg's filled quantity and average price go to PnL. The
                    // side is pair sign times leg direction, for example a Short pair on a
                    // Direction 1 leg books a Sell.
                    foreach (Leg leg in pair.Legs)
                    {
                        int theoLongDirection = pair.Side == PositionSide.Long ? 1 : -1;
                        OrderSide side = theoLongDirection * leg.Direction == 1 ? OrderSide.Buy : OrderSide.Sell;
                        int qty = (int)leg.CumQty;

                        Contract c = Contracts[leg.Symbol];
                        if (c != null)
                        {
                            // An opening pair's legs are booked as open, a closing pair's as close.
                            PnLManager.UpdatePnLOnOrderFilled(c.Instrument, pair.PairOffset == PairOffset.Open ? OrderOffsetType.Open : OrderOffsetType.Close, side, qty, leg.AvgPrice);
                        }
                        else
                        {
                            // A leg whose symbol is not among this trader's contracts stops the
                            // import with an error, even after earlier legs were booked.
                            msg = string.Format("错误PairID={0},Leg.Symbol={1},Trader中找不到相应的Contract", pair.ID, leg.Symbol);
                            return false;
                        }
                    }
                }
                else
                {
                    //如果前面Pairs和Grids的设置顺利完成
                    foreach (Contract c in Contracts)
                    {
                        // Without legs, quantities are synthesized as Lots×LotsFactor per contract
                        // and priced at the instrument's last trade.
                        int theoLongDirection = pair.Side == PositionSide.Long ? 1 : -1;
                        OrderSide side = theoLongDirection * c.Direction == 1 ? OrderSide.Buy : OrderSide.Sell;
                        int qty = pair.Lots * c.LotsFactor;
                        PnLManager.UpdatePnLOnOrderFilled(c.Instrument, pair.PairOffset == PairOffset.Open ? OrderOffsetType.Open : OrderOffsetType.Close, side, qty, c.Instrument.Trade.Price);
                    }
                }
                msg = "完成ImportFilledPair";
                return true;
            }
            catch (Exception ex)
            {
                Print("ImportFilledPair 错误:" + ex);
                // Every exception produces this same message about the pair ID, whatever the
                // actual cause. The cause is printed only in the log line above.
                msg = string.Format("Pair的ID小于MaxID,Pair:{0}", pair.ToString());
                return false;
            }
        }

        /// <summary>
        /// 平仓
        /// </summary>
        private Pair ClosePair(Pair openPair, Contract firstLegContract, SharedData sharedData)
        {
            try
            {
                // The closing pair trades the opposite side of the pair it closes.
                PositionSide closeSide = openPair.Side == PositionSide.Long ? PositionSide.Short : PositionSide.Long;
                //创建一个新的pair
                PairBT pair = new PairBT(GTrader, closeSide, TraderParam.SpreadTickSize,
                    Contracts.List, PairParam, TraderParam.SpreadOffset,
                    sharedData, AccInfo.SubAccID);

                //订阅Pair事件
                pair.OnPairFilled += new Pair.PairEvent(pair_OnPairFilled);
                pair.OnPairCancelled += new Pair.PairEvent(pair_OnPairCancelled);
                pair.OnError += new Pair.ErrorEvent(pair_OnError);

                // Close lots are reserved on the open pair's grid and side before sending,
                // mirroring OpenPair.
                Grids.ClosePair(openPair.Lots, closeSide, openPair.GridIndex, sharedData.AccountID);
                Pairs.Add(pair);
                // SetCloseParam links the new pair to openPair. The link is what OpenPair and
                // OpenPairID later read.
                pair.SetCloseParam(openPair, firstLegContract);
                pair.Send();
                // Tracked in NewClosePairs so TryResendNewClosePair can watch it for drift.
                Pairs.NewClosePairs.Add(pair);
                return pair;
            }
            catch (Exception ex)
            {
                Print("ClosePair Error: " + ex);
                return null;
            }
        }

        /// <summary>
        /// 调整价差至附近盘口，防止盘口快速移动带来的问题.
        /// </summary>
        /// <param name="p"></param>
        private void AdjustPairByBench(Pair p)
        {
            // Clamps the reference spread of opening pairs to within three grid widths of
            // GridBench. Closing pairs pass unchanged. Example: bench 100, tick 1, 5-tick grids
            // gives a long cap of 115 and a short floor of 85.
            try
            {
                //调整开仓点位到GridBench附近
                if (p.PairOffset == PairOffset.Open)
                {
                    if (p.Side == PositionSide.Long)
                    {
                        if (p.SpreadOnAdjust > Grids.GridBench + TraderParam.SpreadTickSize * TraderParam.GRID_SIZE_TICKNUMBER * 3)
                        {
                            //out error
                            EmitErrorMsg("Long Pair[" + p.ID + "].SpreadOnAdjust was too large = " + p.SpreadOnAdjust + ", will be adjusted to " + (Grids.GridBench + TraderParam.SpreadTickSize * TraderParam.GRID_SIZE_TICKNUMBER * 3), ErrorLevelType.Orange, p.AccountID);
                            p.SpreadOnAdjust = Grids.GridBench + TraderParam.SpreadTickSize * TraderParam.GRID_SIZE_TICKNUMBER * 3;
                        }
                    }
                    else
                    {
                        if (p.SpreadOnAdjust < Grids.GridBench - TraderParam.SpreadTickSize * TraderParam.GRID_SIZE_TICKNUMBER * 3)
                        {
                            //out error
                            EmitErrorMsg("Short Pair[" + p.ID + "].SetupSpread was too small = " + p.SpreadOnAdjust + ", will be adjusted to " + (Grids.GridBench - TraderParam.SpreadTickSize * TraderParam.GRID_SIZE_TICKNUMBER * 3), ErrorLevelType.Orange, p.AccountID);
                            p.SpreadOnAdjust = Grids.GridBench - TraderParam.SpreadTickSize * TraderParam.GRID_SIZE_TICKNUMBER * 3;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Print("AdjustPairByBench Error: " + ex);
            }
        }

        //订阅Pair事件
        private void pair_OnPairFilled(Pair pair)
        {
            // The adjustment runs before grid and statistics updates, so they and any later TP
            // test see the clamped SpreadOnAdjust.
            if (GTrader.TraderParam.AdjustPairSpreadEnable)
            {
                AdjustPairByBench(pair);
            }

            // A filled pair raises no further events, so its handlers are detached.
            pair.OnPairCancelled -= new Pair.PairEvent(pair_OnPairCancelled);
            pair.OnPairFilled -= new Pair.PairEvent(pair_OnPairFilled);
            pair.OnError -= new Pair.ErrorEvent(pair_OnError);

            Grids.OnPairFilled(pair);

            if (pair.PairOffset == PairOffset.Open)
            {
                // With hedging on, a new opening pair may be netted against an opposite waiting
                // pair within PAIR_HEDGE_TICK_NO ticks. Both grids then release the hedged lots.
                if (TraderParam.IS_PAIR_HEDGE_ENABLE && Pairs.TryHedgeSetupPairs(pair, TraderParam.PAIR_HEDGE_TICK_NO, out Pair refPair, out int hedgeLots))
                {
                    Grids.OnPairHedged(pair, hedgeLots);
                    Grids.OnPairHedged(refPair, hedgeLots);

                    // Hedge gain is the fill gap signed by the reference side. Example: reference
                    // Long filled at 100 and new Short filled at 104 gives 4.
                    double hedgeSpread = refPair.Side == PositionSide.Long ? (pair.SpreadOnFill - refPair.SpreadOnFill) : (refPair.SpreadOnFill - pair.SpreadOnFill);
                    Statistics.OnPairHedged(hedgeSpread, hedgeLots);
                    Print(string.Format("[{0}]#HedgePair hedgedSpread={1} hedgedPair:{2} newPair{3}", pair.AccountID, hedgeSpread, refPair.ToString(), pair.ToString()));
                }
            }

            Statistics.OnPairFilled(pair);
            Pairs.UpdatePairsOnFilled(pair);

            // The queue is shared with SavePairBackupFile, which drains it under the same lock.
            lock (FilledPairs)
            {
                FilledPairs.Enqueue(pair);
            }

            LastDiffSetup = pair.DiffSetup;
            LastFilledTime = Clock.Now;

            // Once the absolute net grid position falls below IsOnlyCloseLots, the account
            // switches to close-only. Example: limit 5, net -3 sets IsOnlyClose.
            if (AccInfo.IsOnlyCloseLots > 0 && AccInfo.IsOnlyClose == false && Grids != null)
            {
                int netLots = Grids.GetNetLots();
                if (Math.Abs(netLots) < AccInfo.IsOnlyCloseLots)
                {
                    Print("当前净头寸=" + netLots + ",IsOnlyCloseLots=" + AccInfo.IsOnlyCloseLots + ",设置Strategy状态为IsOnlyClose");
                    AccInfo.IsOnlyClose = true;
                }
            }

            DeliveryMonthCheck(pair);

            //广播反馈
            if (TraderParam.IsEmitPairInfo == true)
            {
                if (pair.PairOffset == PairOffset.Close)
                {
                    string msg = "Pair TP成功,Side={0},Symbol={1},ID={2},OpenID={3},DiffTP={4},DiffSetup={5},SpreadOnSend={6},SpreadOnFill={7}";
                    msg = string.Format(msg, pair.Side, pair.Symbol, pair.ID, pair.OpenPairID, pair.DiffTP.ToString("F1"), pair.DiffSetup.ToString("F1"),
                        pair.SpreadOnSend.ToString("F1"), pair.SpreadOnFill.ToString("F1"));
                    EmitErrorMsg(msg, ErrorLevelType.Orange, pair.AccountID);
                }
                else
                {
                    string msg = "Pair Setup成功,Side={0},Symbol={1},ID={2},DiffSetup={3},SpreadOnSend={4},SpreadOnFill={5},SpreadOnAdjust={6}";
                    msg = string.Format(msg, pair.Side, pair.Symbol, pair.ID, pair.DiffSetup.ToString("F1"),
                        pair.SpreadOnSend.ToString("F1"), pair.SpreadOnFill.ToString("F1"), pair.SpreadOnAdjust.ToString("F1"));
                    EmitErrorMsg(msg, ErrorLevelType.Orange, pair.AccountID);
                }
            }
        }

        /// <summary>
        /// A cancelled pair releases its reserved grid lots through Grids.OnPairCancelled and is
        /// counted in Statistics. Its handlers are detached first.
        /// </summary>
        private void pair_OnPairCancelled(Pair pair)
        {

            pair.OnPairCancelled -= new Pair.PairEvent(pair_OnPairCancelled);
            pair.OnPairFilled -= new Pair.PairEvent(pair_OnPairFilled);
            pair.OnError -= new Pair.ErrorEvent(pair_OnError);

            if (Grids != null)
                Grids.OnPairCancelled(pair);

            Statistics.OnPairCancelled(pair);

            DeliveryMonthCheck(pair);
        }

        /// <summary>
        /// Maps the pair's error level to the shared level. Yellow and Red carry over, and any
        /// other level is sent as Normal.
        /// </summary>
        private void pair_OnError(Pair pair, string msg, DrameTro.OQ.Common.ErrorLevelType errorLevel)
        {
            if (errorLevel == DrameTro.OQ.Common.ErrorLevelType.Yellow)
            {
                EmitErrorMsg(msg, DrameTro.OQ.Share.ErrorLevelType.Yellow, pair.AccountID);
            }
            else if (errorLevel == DrameTro.OQ.Common.ErrorLevelType.Red)
            {
                EmitErrorMsg(msg, DrameTro.OQ.Share.ErrorLevelType.Red, pair.AccountID);
            }
            else
            {
                EmitErrorMsg(msg, DrameTro.OQ.Share.ErrorLevelType.Normal, pair.AccountID);
            }
        }

        /// <summary>
        /// 成交后检查交割月手数
        /// 若净头寸达到交割月最小手数的整数倍,且没有挂单,则停止报单
        /// </summary>
        private void DeliveryMonthCheck(Pair pair)
        {
            // Disables trading when the net grid position is a whole multiple of
            // DeliveryMonthMinQty and nothing is pending. Example: min 10 with net 20 disables. So
            // does net 0, since 0 is a multiple.
            if (TraderParam.DeliveryMonthMinQty > 0 && Grids != null)
            {
                int currLots = Grids.GetNetLots();
                if (currLots % TraderParam.DeliveryMonthMinQty == 0 && Grids.GetPendingLots() == 0)
                {
                    AccInfo.IsTradeDisable = true;
                    EmitErrorMsg("达到交割月最小手数的整数倍,交易暂停,当前净头寸=" + currLots + ",交割月最小手数=" + TraderParam.DeliveryMonthMinQty, ErrorLevelType.Red, pair.AccountID);
                }
            }
        }

        /// <summary>
        /// 人工平仓
        /// </summary>
        /// <param name="pair"></param>
        public void ManualClosePair(Pair pair)
        {
        }
        #endregion

        #region 报告方法

        /// <summary>
        /// Chooses Open, Close or CloseToday for one leg order from the live position and exchange
        /// rules. A Buy can only close shorts and a Sell only longs. Quantities already pending to
        /// close are subtracted first. oldRatio is the cached CloseTodayRatio/CloseRatio value, and
        /// maxDiscount comes from CloseTodayMaxDiscount.
        /// </summary>
        public OrderOffsetType GetOrderOffsetV2(InstrumentPosition pos, string exchange, OrderSide orderSide, int orderQty)
        {
            double oldRatio =  GetRatioCloseTodayByClose(pos.Symbol);
            double maxDiscount = GTrader.TraderParam.CloseTodayMaxDiscount;

            if (orderSide == OrderSide.Buy)
            {
                // For "SHFE" and "INE", today and earlier positions are closed separately. Today's
                // free shorts are TodayShort minus CloseTodayShortPending, and the earlier free
                // shorts are the remaining free shorts.
                if (exchange == "SHFE" || exchange == "INE")
                {
                    switch (oldRatio)
                    {
                        // A ratio of at most 1 prefers closing today's position, then earlier
                        // ones, then opening. A 0.0 ratio from a failed lookup lands here.
                        case double i when i <= 1:
                            if (pos.TodayShort - pos.CloseTodayShortPending >= orderQty)
                            {
                                return OrderOffsetType.CloseToday;
                            }
                            //有历史持仓可以平历史持仓
                            else if (pos.Short - pos.CloseShortPending - (pos.TodayShort - pos.CloseTodayShortPending) >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            //没有仓位，就开仓
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                        // A ratio above 1 but at most maxDiscount prefers earlier positions.
                        // Example: Short 10, TodayShort 4, nothing pending, qty 5 gives an earlier
                        // free of 6, so Close.
                        case double i when i <= maxDiscount:
                            if (pos.Short - pos.CloseShortPending - (pos.TodayShort - pos.CloseTodayShortPending) >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            //平今持仓
                            else if (pos.TodayShort - pos.CloseTodayShortPending >= orderQty)
                            {
                                return OrderOffsetType.CloseToday;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                        // Above maxDiscount, today's position is never closed. The order opens
                        // unless earlier shorts cover the whole quantity.
                        default:
                            //平老仓
                            if (pos.Short - pos.CloseShortPending - (pos.TodayShort - pos.CloseTodayShortPending) >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                    }

                }
                else if (exchange == "CFFEX")
                {
                    // For "CFFEX" symbols starting with "I", a close is allowed only when no short
                    // is from today. Any today short makes the order open.
                    if (pos.Symbol.StartsWith("I"))
                    {
                        //无持仓和有今仓只能开仓。
                        if (pos.Short > 0 && pos.TodayShort == 0 && pos.Short - pos.CloseShortPending >= orderQty)
                        {
                            return OrderOffsetType.Close;
                        }
                        else
                        {
                            return OrderOffsetType.Open;
                        }
                    }
                    else
                    {
                        //平当前持卖仓申报数量
                        if (pos.Short - pos.CloseShortPending >= orderQty)
                        {
                            return OrderOffsetType.Close;
                        }
                        else
                        {
                            return OrderOffsetType.Open;
                        }
                    }
                }
                else if (exchange == "DCE" || exchange == "CZCE")
                {
                    // For "DCE" and "CZCE", a ratio within maxDiscount closes whenever enough
                    // shorts are free. Above it, a close needs no today shorts at all.
                    switch (oldRatio)
                    {
                        case double d when d <= maxDiscount:
                            //平当前持卖仓申报数量
                            if (pos.Short - pos.CloseShortPending >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                        default:
                            //无持仓和有今仓只能开仓。
                            if (pos.Short > 0 && pos.TodayShort == 0 && pos.Short - pos.CloseShortPending >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                    }
                }
                else
                {
                    //平当前持卖仓申报数量
                    if (pos.Short - pos.CloseShortPending >= orderQty)
                    {
                        return OrderOffsetType.Close;
                    }
                    else
                    {
                        return OrderOffsetType.Open;
                    }
                }
            }
            else
            {
                // Sell side: the same rules applied to long positions.
                if (exchange == "SHFE" || exchange == "INE")
                {
                    switch (oldRatio)
                    {
                        case double i when i <= 1:
                            //平今持仓
                            if (pos.TodayLong - pos.CloseTodayLongPending >= orderQty)
                            {
                                return OrderOffsetType.CloseToday;
                            }
                            else if (pos.Long - pos.CloseLongPending - (pos.TodayLong - pos.CloseTodayLongPending) >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                        case double i when i <= maxDiscount:
                            if (pos.Long - pos.CloseLongPending - (pos.TodayLong - pos.CloseTodayLongPending) >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            else if (pos.TodayLong - pos.CloseTodayLongPending >= orderQty)
                            {
                                return OrderOffsetType.CloseToday;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                        default:
                            //平老仓
                            if (pos.Long - pos.CloseLongPending - (pos.TodayLong - pos.CloseTodayLongPending) >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                    }
                }
                else if (exchange == "CFFEX")
                {
                    if (pos.Symbol.StartsWith("I"))
                    {
                        //无持仓和今仓只能开仓
                        if (pos.Long > 0 && pos.TodayLong == 0 && pos.Long - pos.CloseLongPending >= orderQty)
                        {
                            return OrderOffsetType.Close;
                        }
                        else
                        {
                            return OrderOffsetType.Open;
                        }
                    }
                    else
                    {
                        //平当前持买仓申报数量
                        if (pos.Long - pos.CloseLongPending >= orderQty)
                        {
                            return OrderOffsetType.Close;
                        }
                        else
                        {
                            return OrderOffsetType.Open;
                        }
                    }
                }
                //对应股票平多
                else if (exchange == "SSE")
                {
                    // For "SSE", a sell is always booked as Open.
                    return OrderOffsetType.Open;
                }
                else if (exchange == "DCE" || exchange == "CZCE")
                {
                    switch (oldRatio)
                    {
                        case double d when d <= maxDiscount:
                            //平当前持买仓申报数量
                            if (pos.Long - pos.CloseLongPending >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }

                        default:
                            //无持仓和今仓只能开仓
                            if (pos.Long > 0 && pos.TodayLong == 0 && pos.Long - pos.CloseLongPending >= orderQty)
                            {
                                return OrderOffsetType.Close;
                            }
                            else
                            {
                                return OrderOffsetType.Open;
                            }
                    }
                }
                else
                {
                    //平当前持买仓申报数量
                    if (pos.Long - pos.CloseLongPending >= orderQty)
                    {
                        return OrderOffsetType.Close;
                    }
                    else
                    {
                        return OrderOffsetType.Open;
                    }
                }
            }
        }

        /// <summary>
        /// Static cache shared by all SubTrader instances, filled on first request per symbol and
        /// never refreshed.
        /// </summary>
        private static readonly Dictionary<string, double> ratiosCloseTodayByClose = new Dictionary<string, double>();
        private static double GetRatioCloseTodayByClose(string symbol)
        {
            try
            {
                Instrument instrument = InstrumentManager.Instruments[symbol];
                if (instrument == null)
                    return 0.0;
                if (ratiosCloseTodayByClose.ContainsKey(symbol) == false)
                {
                    // The instrument Description is read as a query string. Example
                    // CloseTodayRatio=3 and CloseRatio=1 caches 3.0, rounded to two places. A
                    // missing key converts to 0, so the result can be NaN or infinity, which then
                    // falls to the default branches.
                    NameValueCollection query = HttpUtility.ParseQueryString(instrument.Description);
                    ratiosCloseTodayByClose.Add(symbol, Math.Round(Convert.ToDouble(query["CloseTodayRatio"]) / Convert.ToDouble(query["CloseRatio"]), 2));
                }
                return ratiosCloseTodayByClose[symbol];
            }
            catch
            {
                // Any failure, such as an unknown symbol or unparsable values, returns 0.0 without
                // caching, so the lookup is retried next time.
                return 0.0;
            }
        }

        /// <summary>
        /// Net change in margin-bearing lots if the pair were sent: legs that would open add their
        /// lots and legs that would close subtract them. Example: two 1× legs, 2 lots, one closing
        /// and one opening gives 0, so the funds gate lets it pass.
        /// </summary>
        private int CalcNetMarginUsedQty(PositionSide side, int lots)
        {
            int pairDirection = side == PositionSide.Long ? 1 : -1;
            SharedData sharedData = AccInfo.SharedData;

            int margin = 0;
            foreach (Contract xLeg in Contracts.List)
            {
                int lotsInLeg = lots * xLeg.LotsFactor;
                OrderSide xSide = xLeg.Direction * pairDirection == 1 ? OrderSide.Buy : OrderSide.Sell;
                InstrumentPosition xPos;
                // Positions are keyed "Symbol-Speculation". A leg with no entry is counted as
                // opening.
                if (sharedData.InstrumentPositions.TryGetValue(string.Join("-", new string[] { xLeg.Symbol, "Speculation"}), out xPos))
                {
                    OrderOffsetType xOffset = GetOrderOffsetV2(xPos, xLeg.Exchange, xSide, lotsInLeg);
                    if (xOffset == OrderOffsetType.Open)
                        margin += lotsInLeg;
                    else
                        margin -= lotsInLeg;
                }
                else
                {
                    margin += lotsInLeg;
                }
            }
            return margin;
        }

        #endregion

        #region IsStategyEnable指定方向检查
        /// <summary>
        /// Buying is refused on a fake BuySpread tick, when the account is fixed to NetSide.Short,
        /// under close-only, or at MaxLotsTotal. Each refusal applies only while the net long lots
        /// are zero or more. Example: MaxLotsTotal 10 and net long 10 refuses, while net long -3 is
        /// always allowed.
        /// </summary>
        private bool IsBuySpreadAllowed()
        {
            if (GTrader.IsBuySpreadFakeTick)
                return false;
            double netLongLots = Grids.GetNetLongLots();
            bool isLongSide = netLongLots >= 0;

            if (AccInfo.NetSide == NetSide.Short && netLongLots >= 0)
                return false;
            else if (AccInfo.IsOnlyClose == true && isLongSide == true)
                return false;
            else if (isLongSide == true && Math.Abs(netLongLots) >= AccInfo.MaxLotsTotal)
                return false;
            return true;

        }

        /// <summary>
        /// Mirror of the buy check, using GetNetShortLots, NetSide.Long and IsSellSpreadFakeTick.
        /// </summary>
        private bool IsSellSpreadAllowed()
        {
            if (GTrader.IsSellSpreadFakeTick)
                return false;
            double netShortLots = Grids.GetNetShortLots();
            bool isShortSide = netShortLots >= 0;

            if (AccInfo.NetSide == NetSide.Long && netShortLots >= 0)
                return false;
            else if (AccInfo.IsOnlyClose == true && isShortSide == true)
                return false;
            else if (isShortSide == true && Math.Abs(netShortLots) >= AccInfo.MaxLotsTotal)
                return false;
            return true;
        }

        #endregion


        #region 日结文件管理日初清空

        /// <summary>
        /// 执行日初处理流程
        /// </summary>
        public void DayOpenProcess()
        {
            // In live mode, counters reset only when the trading day differs from the restored
            // LastTradingDay, so a same-day restart keeps the day's figures.
            if (Strategy.IsLiveMode == true)
            {

                //读了tradeStatus文件后Statistic- LastTradingDay
                DateTime lastday = Statistics.LastTradingDay;
                bool isNewTradingDay = lastday != SharedData.TradingDay;
                Print("DayOpenProcess:IsNewTradingDay=" + isNewTradingDay + ",LastTradingDay=" + lastday + 
                    ",TradingDay="+SharedData.TradingDay+",LatestContract="+(LatestContract != null ? LatestContract.Symbol : "NA"));
                if (isNewTradingDay == true)
                {
                    Statistics.DailyReset(SharedData.TradingDay);
                    PnLManager.DailyReset(SharedData.TradingDay, null);
                    Print("Initialize Global Vars at Day Open Done!");
                }
            }
            else
            {
                //回测时每日重置统计并保存副本
                Statistics.DailyReset(Clock.Now);
                StatisticsList.Add(Statistics.Copy());
                PnLManager.DailyReset(Clock.Now, Strategy.Instruments);
                PnLManagerList.Add(PnLManager.Copy());

                //回测中设置某个时间之后,全部为onlyclose
                if (GTrader.BackTestParam != "")
                {
                    // BackTestParam is parsed as a query string. An "onlyclose" time, once passed,
                    // sets close-only and halves TP of every waiting pair, for example 4 to 2. An
                    // unparsable time throws out of this method.
                    NameValueCollection query = HttpUtility.ParseQueryString(GTrader.BackTestParam);
                    string onlyclosetime = query["onlyclose"];
                    if (onlyclosetime != null)
                    {
                        DateTime onlyCloseFrom = DateTime.Parse(onlyclosetime);
                        if (Clock.Now > onlyCloseFrom)
                        {
                            // The IsOnlyClose guard keeps the halving to once. A later day past
                            // the time finds it already set.
                            if (AccInfo.IsOnlyClose == false)
                            {
                                AccInfo.IsOnlyClose = true;
                                //仅平仓时,一半TPPoints
                                foreach (Pair p in Pairs.List)
                                {
                                    if (p.PairStatus == PairStatus.WaitTP)
                                        p.TPPoints = p.TPPoints * 0.5;
                                }
                                Print("时间超过OnlyCloseTime,账户设置为IsOnlyClose,TPPoints全部减半");
                            }
                        }
                    }
                }
            }
            // Clears both end-of-session latches so the next DayEndProcess and NightEndProcess run
            // again.
            IsDayEndProcessDone = false;
            IsNightEndProcessDone = false;
        }


        public void DayEndProcess()
        {
            // Meant to be called repeatedly. While pending pairs remain, ProcessPendingPair runs
            // at most every 5 seconds and, in live mode, only with a healthy provider. The latch
            // is set once nothing is pending.
            if (IsDayEndProcessDone == false)
            {
                Print("DayEndProcess Start:");
                if (Pairs.GetPendingPairs().Count > 0)
                {
                    Print("HasPendingPairs");
                    if (Clock.Now - lastCancelPendingPairsTime > TimeSpan.FromSeconds(5) && 
                        (Strategy.IsLiveMode == false || AccInfo.IsProviderHealthy == true))
                    {

                        lastCancelPendingPairsTime = Clock.Now;

                        Print("ProcessPendingPair");
                        Pairs.ProcessPendingPair();
                    }
                }
                else
                {
                    IsDayEndProcessDone = true;
                    Print("DayEndProcess Finished.");
                }
            }
        }

        public void NightEndProcess()
        {
            // Same loop as DayEndProcess with its own latch. Both share
            // lastCancelPendingPairsTime, so their calls also space each other by 5 seconds.
            if (IsNightEndProcessDone == false)
            {
                Print("NightEndProcess Start:");
                if (Pairs.GetPendingPairs().Count > 0)
                {
                    Print("HasPendingPairs");
                    if (Clock.Now - lastCancelPendingPairsTime > TimeSpan.FromSeconds(5) && (Strategy.IsLiveMode == false || AccInfo.IsProviderHealthy == true))
                    {
                        lastCancelPendingPairsTime = Clock.Now;
                        Print("ProcessPendingPair");
                        Pairs.ProcessPendingPair();
                    }
                }
                else
                {
                    IsNightEndProcessDone = true;
                    Print(" NightEndProcess Done!");
                }
            }
        }

        /// <summary>
        /// Last ProcessPendingPair call. MinValue lets the first call run at once.
        /// </summary>
        DateTime lastCancelPendingPairsTime = DateTime.MinValue;
        #endregion

        #region ExecuteCommand别框架执行

        public void ExecuteCommand()
        {
            Action xSave = null;
            // Commands addressed to this strategy and account. Matching ignores case because of
            // ToLower, for example "OnlyClose" works.
            foreach (TraderCommand xCmd in SharedData.GetOutCommand(TraderID.StrategyName, AccountID))
            {
                Print("TraderCommand " + xCmd.RecordID + " " + xCmd.Receiver + " " + xCmd.Command);
                string cmd = xCmd.Command.ToLower();
                if (cmd == "tradedisable")
                {
                    AccInfo.IsTradeDisable = true;
                }
                else if (cmd == "!tradedisable")
                {
                    AccInfo.IsTradeDisable = false;
                }
                else if (cmd == "!orderrejcted")
                {
                    Strategy.IsOrderRejected = false;
                }
                else if (cmd == "onlyclose")
                {
                    AccInfo.IsOnlyClose = true;
                }
                else if (cmd == "!onlyclose")
                {
                    AccInfo.IsOnlyClose = false;
                }
                else if (cmd == "savesetting")
                {
                    // The save delegate is built once per call. Each "savesetting" command starts
                    // another asynchronous SaveTraderFile run through BeginInvoke.
                    if (xSave == null)//do this once por loop
                        xSave = () =>
                        {
                            GTrader.SaveTraderFile(false, "");
                        };
                    xSave.BeginInvoke(null, null);
                }
                else if (cmd == "loadparam")
                {
                }
                else
                {
                    Print("无效TraderCommand" + xCmd.RecordID + " " + xCmd.Receiver + " " + xCmd.Command);
                    continue;
                }
            }
        }

        #endregion

        #region 数据收集

        public void OnMinute()
        {
            // The backup flush runs every minute. The database status write is skipped from 16:30
            // to 19:00 and from 02:30 to 07:00 on the strategy clock.
            SavePairBackupFile();

            TimeSpan time = Clock.Now.TimeOfDay;
            bool dbIdle = (time > TimeSpan.Parse("16:30:00") && time < TimeSpan.Parse("19:00:00")) ||
                (time > TimeSpan.Parse("02:30:00") && time < TimeSpan.Parse("07:00:00"));

            if (TraderParam.IsWriteStatusToDB == true && !dbIdle)
                WriteStatusToDB();
        }

        public void OnDayClose()
        {
            //重置Contract的报单记录
            foreach (Contract c in Contracts)
            {
                // Clearing the order dictionaries resets the per-contract order records that
                // IsOrderDicOK checks.
                c.ClearOrderDic();
            }

            //策略稳定性检查
            string outputMsg = "";
            Dictionary<int, string> gridErrorMsg = new Dictionary<int, string>();
            Dictionary<int, string> pairErrorMsg = new Dictionary<int, string>();
            // A failed consistency check only raises a red alert. It does not stop trading.
            bool isHealthy = IsGridHealthy(out outputMsg, out gridErrorMsg, out pairErrorMsg);
            if (!isHealthy)
            {
                EmitErrorMsg("Grid检查出错," + outputMsg, ErrorLevelType.Red, AccountID);
            }

            //Save Data
            if (TraderParam.IsWriteStatusToDB == true)
            {
                // Writing the day's pairs and then clearing done and history pairs run together on
                // a background delegate, so the write sees the lists before they are cleared.
                Action xStore = () =>
                {
                    WriteDailyPairListToDB();
                    this.Pairs.ClearDonePair();
                    this.Pairs.ClearHistoryPair(true);
                };
                xStore.BeginInvoke(null, null);
            }
        }

        private void SavePairBackupFile()
        {
            StringBuilder sb = new StringBuilder();
            Pair pair;
            // The queue is drained under the lock and the file is written after it is released, so
            // fill handlers are not held up by disk I/O.
            lock (FilledPairs)
            {
                while (FilledPairs.Count > 0)
                {
                    pair = FilledPairs.Dequeue();
                    sb.AppendLine(pair.ToString());
                }
            }
            if (sb.Length > 0)
            {
                string path = TraderID.FilePath + @"/Log";
                // One backup file per run, named by the strategy start time. Each flush appends
                // the pairs' ToString lines.
                string filename = path + "/" + TraderID.StrategyName + "_" + StrategyStartTime.ToString("yyyyMMdd_HHmmss") + ".pbak";
                Directory.CreateDirectory(path);
                File.AppendAllText(filename, sb.ToString());
            }
        }

        private void WriteStatusToDB()
        {
            try
            {
                // Builds one status row and hands it to DBUtility.Replace for table
                // stgy_arbi_status. Any exception, including a missing TradingAccount or
                // LatestContract, is only printed.
                Dictionary<string, object> para = new Dictionary<string, object>();
                para.Add("EngineID", Environment.MachineName);
                para.Add("StrategyName", TraderID.StrategyName);
                para.Add("AccountID", AccountID);
                para.Add("InstrumentTitle", TraderID.InstrumentTitle);
                para.Add("StrategyVersion", TraderID.Version);
                para.Add("StrategyType", TraderID.StrategyType);
                para.Add("IsTradeDisable", AccInfo.IsTradeDisable);
                para.Add("IsOrderRejected", Strategy.IsOrderRejected);
                para.Add("IsOnlyClose", AccInfo.IsOnlyClose);

                double spread = 0;
                if (GTrader.BuySpread.Count > 0 && GTrader.SellSpread.Count > 0)
                {
                    // Spread shown is the tick-rounded midpoint. Example: BuySpread 102 and
                    // SellSpread 98 with tick 1 gives 100. It stays 0 until both series have data.
                    spread = TickSizeRound((GTrader.BuySpread.Last + GTrader.SellSpread.Last) / 2, TraderParam.SpreadTickSize);
                }
                para.Add("Spread", spread);

                para.Add("PairLong", Grids.Position.LongLots);
                para.Add("PairShort", Grids.Position.ShortLots);
                para.Add("PairNet", Grids.Position.LongLots - Grids.Position.ShortLots);
                para.Add("GridBench", Grids.GridBench);
                string pairsInfo = "";

                string priceformat = LatestContract.Instrument.PriceFormat;
                if (Pairs.SetupPairsLong.Count > 0)
                {
                    //Low2High
                    pairsInfo += string.Format("多{0}({1}~{2})",
                        Pairs.SetupPairsLong.Count,
                        Pairs.SetupPairsLong[Pairs.SetupPairsLong.Count - 1].SpreadOnAdjust.ToString(priceformat),
                        Pairs.SetupPairsLong[0].SpreadOnAdjust.ToString(priceformat));
                }
                if (Pairs.SetupPairsShort.Count > 0)
                {
                    //High2Low
                    pairsInfo += string.Format("空{0}({1}~{2})",
                        Pairs.SetupPairsShort.Count,
                        Pairs.SetupPairsShort[0].SpreadOnAdjust.ToString(priceformat),
                        Pairs.SetupPairsShort[Pairs.SetupPairsShort.Count - 1].SpreadOnAdjust.ToString(priceformat));
                }
                if (GTrader.TraderParam.StopLossEnable)
                {
                    pairsInfo += " 止" + GTrader.TraderParam.StopLossSpread;
                }
                para.Add("PairsInfo", pairsInfo);

                // Funds below twice MinAccAvailable show available in units of 10000, for example
                // 153000 shows "余:15万".
                string accountWarnings = AccInfo.SharedData.TradingAccount.Available < AccInfo.MinAccAvailable * 2 ? "余:" + (AccInfo.SharedData.TradingAccount.Available / 10000).ToString("N0") + "万 " : "";
                accountWarnings += AccInfo.IsUnTradeable ? "超限 " : "";
                accountWarnings += !(AccInfo.SharedData.IsTradeConnected && AccInfo.SharedData.IsInitialized && !AccInfo.SharedData.IsTradeSuspend) ? "断开 " : "";
                para.Add("AccountsInfo", accountWarnings);

                para.Add("PnLStartTime", Statistics.StartTime);
                para.Add("PnL", PnLManager.PnL);
                para.Add("TodayPnL", PnLManager.TodayPnL);

                para.Add("DailyHedgedLots", Statistics.DailyHedgePairLots);
                para.Add("DailyTPNumber", Statistics.DailyTPLots);
                para.Add("DailyAvgTPPoints", Statistics.DailyAvgDiffTP);
                para.Add("DailySetupNumber", Statistics.DailySetupLots);
                para.Add("DailyAvgDiffSetup", Statistics.DailyAvgDiffSetup);

                string stgyInfo = "";
                // The strategy range runs from the lowest entry spread among Direction -1 grids to
                // the highest among Direction 1 grids. An empty side shows 0.
                List<double> spreads1 = Grids.List.Where(g => g.Direction == -1).Select(g => g.EntrySpread).ToList();
                List<double> spreads2 = Grids.List.Where(g => g.Direction == 1).Select(g => g.EntrySpread).ToList();

                double minSpread = spreads1.Count > 0 ? spreads1.Min() : 0;
                double maxSpread = spreads2.Count > 0 ? spreads2.Max() : 0;
                priceformat = GTrader.FirstLegContract.Instrument.PriceFormat;
                stgyInfo = string.Format("[{0},{1}]", minSpread.ToString(priceformat), maxSpread.ToString(priceformat));
                para.Add("StgyInfo", stgyInfo);
                para.Add("StgyJson", GetStgyJson()); 
                DBUtility.Replace(DBUtility.GetConnectionString(TraderID.DBHost), "trading", "stgy_arbi_status", para);
            }
            catch (Exception ex)
            {
                Print("WriteStatusToDB Error:" + ex);
            }
        }

        public void WriteSettingToDB()
        {
            try
            {
                //保存Setting到数据库
                Dictionary<string, object> para = new Dictionary<string, object>();
                para.Add("EngineID", Environment.MachineName);
                para.Add("StrategyName", TraderID.StrategyName);
                para.Add("AccountID", AccountID);

                // Statistics is stored as XML, and both parameter objects are flattened to
                // name/value/type/category items.
                para.Add("Statistics", Utility.Obj2Xml(Statistics));

                List<PropertyItem> itemList = Obj2PropertyList(TraderParam);
                itemList.AddRange(Obj2PropertyList(PairParam));
                string xml = Utility.Obj2Xml(itemList);
                para.Add("ParamList", xml);

                DBUtility.Replace(DBUtility.GetConnectionString(TraderID.DBHost), "trading", "stgy_arbi_setting", para);
                para.Clear();
            }
            catch (Exception ex)
            {
                Print("WriteSettingToDB Error:" + ex);
            }
        }

        private string GetStgyJson()
        {
            // The JSON has a single "position" key holding the per-symbol net quantities.
            Dictionary<string, Dictionary<string, int>> para = new Dictionary<string, Dictionary<string, int>>();
           
            para["position"] = GetPositionInfoForStgyJson();
            return JsonHelper.SerializeObject2String(para);
        }

        public Dictionary<string, int> GetPositionInfoForStgyJson()
        {
           Dictionary<string, int> posInfo = new Dictionary<string, int>();//存储每个合约的净头寸
            foreach (ContractPnL pnl in PnLManager.ContractPnLs)
            {
                // Net quantity is LongQty minus ShortQty. A repeated symbol keeps the last value.
                posInfo[pnl.Symbol] = pnl.LongQty - pnl.ShortQty;
            }
            return posInfo;
        }

        /// <summary>
        /// Obj2PropertyList(TraderParam,PairParam),转化成List
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        private List<PropertyItem> Obj2PropertyList(Object instance)
        {

            // Lists every public property of the object with its current value, type name and
            // Category attribute text. A property without a Category gets "".
            if (instance == null)
                return null;
            List<PropertyItem> pList = new List<PropertyItem>();

            Type type = instance.GetType();
            string typeName = type.ToString();
            List<PropertyInfo> pinfos = type.GetProperties().ToList();
            List<string> pNames = pinfos.ConvertAll<string>(p => p.Name);
            List<object> pValues = pinfos.ConvertAll<object>(p => p.GetValue(instance, null));
            List<object> pCategory = pinfos.ConvertAll<object>(p => p.GetCustomAttributes(typeof(CategoryAttribute), false).FirstOrDefault());

            List<string> pCategoryName = pCategory.ConvertAll<string>(c => c == null ? "" : ((CategoryAttribute)c).Category);

            int i;
            int count = pNames.Count();
            for (i = 0; i < count; i++)
            {
                string name = pNames[i];
                object value = pValues.Count() > i ? pValues[i] : null;
                string category = pCategoryName[i];
                PropertyItem item = new PropertyItem(name, value, typeName, category);
                pList.Add(item);
            }
            return pList;
        }


        /// <summary>
        /// 将当日的Pair的信息写到数据库中。
        /// </summary>
        public void WriteDailyPairListToDB()
        {
            try
            {
                List<Pair> pairList = new List<Pair>();
                pairList.AddRange(Pairs.List);
                pairList.AddRange(Pairs.HistoryList);
                // Monday looks back 3 days to take in the weekend.
                double lookBackDays = Clock.Now.DayOfWeek == DayOfWeek.Monday ? -3 : -1;
                pairList = pairList.Where(p => p.NewTime > Clock.Now.AddDays(lookBackDays)).ToList();
                if (pairList.Count > 0 && Strategy.IsLiveMode == true)
                {
                    foreach (Pair p in pairList)
                    {
                        // Rows are written only for pairs in WaitTP, Filled or WaitSet, one
                        // DBUtility.Replace call per pair into stgy_arbi_pairs.
                        if (p.NewTime > Clock.Now.AddDays(lookBackDays) &&
                            (p.PairStatus == PairStatus.WaitTP || p.PairStatus == PairStatus.Filled || p.PairStatus == PairStatus.WaitSet))
                        {
                            Dictionary<string, object> para = new Dictionary<string, object>();
                            para.Add("EngineID", Environment.MachineName);
                            para.Add("StrategyName", TraderID.StrategyName);
                            para.Add("AccountID", p.AccountID);
                            para.Add("InstrumentTitle", TraderID.InstrumentTitle);
                            para.Add("StrategyStartTime", StrategyStartTime);
                            // 记录Pair方向,GridIndex,
                            para.Add("ID", p.ID);
                            para.Add("NewTime", p.NewTime);
                            para.Add("SetupTime", p.SetupTime);
                            para.Add("TPTime", p.TPTime);
                            para.Add("Symbol", p.Symbol);
                            para.Add("Side", p.Side.ToString());
                            para.Add("PairStatus", p.PairStatus.ToString());
                            para.Add("PairOffset", p.PairOffset.ToString());
                            para.Add("OpenPairID", p.OpenPairID);
                            para.Add("SpreadOnTrigger", p.SpreadOnTrigger);
                            para.Add("SpreadOnSend", p.SpreadOnSend);
                            para.Add("SpreadOnFill", p.SpreadOnFill);
                            para.Add("SpreadOnAdjust", p.SpreadOnAdjust);
                            para.Add("Lots", p.Lots);
                            para.Add("DiffSetup", p.DiffSetup);
                            para.Add("DiffTP", p.DiffTP);

                            DBUtility.Replace(DBUtility.GetConnectionString(TraderID.DBHost), "trading", "stgy_arbi_pairs", para);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Print("WriteDailyPairListToDB Error: " + ex);
            }
        }

        #endregion

        #region 辅助方法
        public string StatusToString(bool isTitle = false)
        {
            if (isTitle)
            {
                return "AccountID\tUnT\tOnC\tDis\tunHealthy\tAvail";
            }
            else
            {
                // Columns match the title line. "Yes!" flags an untradeable account, close-only,
                // trading disabled or a broken connection, and funds are shown in units of 10000
                // with a "w" suffix.
                return string.Join("\t", new string[] { AccountID.PadRight(10), AccInfo.IsUnTradeable ? "Yes!" : "No", AccInfo.IsOnlyClose ? "Yes!" : "No",
                AccInfo.IsTradeDisable ? "Yes!" : "No", 
                (!(AccInfo.SharedData.IsTradeConnected && AccInfo.SharedData.IsInitialized && !AccInfo.SharedData.IsTradeSuspend)) ? "Yes!" : "No",
                (AccInfo.SharedData.TradingAccount.Available / 10000).ToString("N0") + "w"
                });
            }
        }

        public string StatisticToString(bool isTitle = false)
        {
            if (isTitle)
            {
                return "AccountID\tLong\tShort\tNet\t[Total]\tSetup\tTP\tHedge\tdfSet\tdfTP[Daily]\tSetup\tTP\tHedge\tdfSet\tdfTP\t[PnL]\tDPnL\tPnL";
            }
            else
            {
                // Columns: net position from the grids, then total and daily statistics, then
                // today's PnL and total PnL. The bracketed markers separate the groups.
                return string.Join("\t", new object[] {AccountID.PadRight(10),  Grids.Position.LongLots, Grids.Position.ShortLots, Grids.Position.LongLots - Grids.Position.ShortLots,
                "[Total]",  Statistics.TotalSetupLots, Statistics.TotalTPLots, Statistics.TotalHedgePairLots, Statistics.TotalAvgDiffSetup.ToString("N2"), Statistics.TotalAvgDiffTP.ToString("N2"), 
               "[Daily]", Statistics.DailySetupLots, Statistics.DailyTPLots, Statistics.DailyHedgePairLots,Statistics.DailyAvgDiffSetup.ToString("N2"), Statistics.DailyAvgDiffTP.ToString("N2"), 
                "[PnL]",PnLManager.TodayPnL.ToString("N0"), PnLManager.PnL.ToString("N0")
                });
            }
        }

        public string TimeToString(bool isTitle = false)
        {
            if (isTitle)
            {
                return "Account\tOnTick\tTryOpen\tOpen\tTryClose\tClose\tFilled";
            }
            else
            {
                // Every column is minutes since the matching timestamp, or "NA" if it never
                // happened.
                return string.Join("\t", new string[] { AccountID, GetMinutesToNow(LastTryBuySellTime), GetMinutesToNow(LastTryOpenTime), GetMinutesToNow(LastOpenTime), GetMinutesToNow(LastTryCloseTime), GetMinutesToNow(LastCloseTime), GetMinutesToNow(LastFilledTime) });
            }
        }

        private String GetMinutesToNow(DateTime time)
        {
            if (time == DateTime.MinValue)
                return "NA";
            else
                return (Clock.Now - time).TotalMinutes.ToString("F1");
        }

        /// <summary>
        /// 检查Grid,Pairs和PnLManager的一致性
        /// </summary>
        /// <returns></returns>
        public bool IsGridHealthy(out string outputMsg, out Dictionary<int, string> gridErrorMsg, out Dictionary<int, string> pairErrorMsg)
        {
            // Cross-checks grids, pairs and PnL. gridErrorMsg is keyed by grid index and
            // pairErrorMsg by pair ID. An empty grid or any non-positive TP fails at once. The
            // other checks all run and add lines before the result is returned. An exception
            // returns false with outputMsg still "".
            outputMsg = "";
            gridErrorMsg = new Dictionary<int, string>();
            pairErrorMsg = new Dictionary<int, string>();

            try
            {
                bool result = true;
                StringBuilder sb = new StringBuilder();
                if (Grids.Count == 0)
                {
                    sb.AppendLine("Grid检查: Grid为空,需要LoadGrid或手动生成Grid");
                    result = false;
                    outputMsg = sb.ToString();
                    return false;
                }
                int nonPositiveTPCount = Grids.List.Where(g => g.TPPoints <= 0).Count();
                if (nonPositiveTPCount > 0)
                {
                    sb.AppendLine("Grid检查: 存在Grid的TPPoints为0或负值");
                    result = false;
                    outputMsg = sb.ToString();
                    return false;
                }

                // Any grid with pending open or close lots counts as unhealthy, so the check is
                // meant for quiet moments such as day close or re-enabling trading.
                List<Grid> pendingGrids = Grids.List.Where(grid => grid.OpenLongPendingLots != 0
                    || grid.OpenShortPendingLots != 0
                    || grid.CloseLongPendingLots != 0
                    || grid.CloseShortPendingLots != 0).ToList();
                if (pendingGrids.Count > 0)
                {
                    foreach (Grid pendingGrid in pendingGrids)
                    {
                        AppendGridErrorMsg(pendingGrid.Index, "Grid处于Pending状态", gridErrorMsg);
                    }
                    sb.AppendLine("Grid检查:有PendingGrid,PendingGrid已标黄");
                    result = false;
                }
                if (Grids.Position.OpenLongPendingLots > 0 || Grids.Position.OpenShortPendingLots > 0 || Grids.Position.CloseLongPendingLots > 0 || Grids.Position.CloseShortPendingLots > 0)
                {
                    sb.AppendLine("Grid检查:Grids.PairPosition中有PendingLots");
                    result = false;
                }

                // The summed per-grid long and short lots must equal the grids' position totals.
                int longLots = Grids.List.Select(grid => grid.LongLots).Sum();
                int shortLots = Grids.List.Select(grid => grid.ShortLots).Sum();
                if (longLots != Grids.Position.LongLots || shortLots != Grids.Position.ShortLots)
                {
                    sb.AppendLine("Grid检查: Grids.PairPosition和Grid中的Lots记录不一致");
                    result = false;
                }

                //没有Pending状态的Pair
                List<Pair> pendingPairs = Pairs.GetPendingPairs();
                if (pendingPairs.Count > 0)
                {
                    foreach (Pair pendingPair in pendingPairs)
                    {
                        AppendGridErrorMsg(pendingPair.ID, "Pair处于Pending状态", pairErrorMsg);
                    }
                    sb.AppendLine("Pairs检查:有PendingPair,总数=" + pendingPairs.Count + ",Grids=" + string.Join(",", pendingPairs.ConvertAll(p => p.GridIndex).Distinct()) + ",PendingPair已标黄");
                    result = false;
                }

                //pair和grid中的netlots一致
                int netLots = Pairs.GetNetLots();
                // Net lots from Pairs must match the grid position's long minus short.
                int gridNetLots = Grids.Position.LongLots - Grids.Position.ShortLots;
                if (gridNetLots != netLots)
                {
                    sb.AppendLine("Pairs检查:Pairs的netLots和Grids的netLots不等,LotsInGrids=" + gridNetLots + " LotsInPairs = " + netLots);
                    result = false;
                }

                //Pair和Grid的统计一致
                bool isGridError = false;
                foreach (Pair pair in Pairs)
                {
                    // Each waiting pair needs lots on its grid side. A zero count there flags the
                    // pair.
                    if (pair.PairStatus == PairStatus.WaitTP)
                    {
                        if (Grids[pair.GridIndex].LongLots == 0 && pair.Side == PositionSide.Long)
                        {
                            AppendGridErrorMsg(pair.ID, "Pair和Grid的Lots不一致", pairErrorMsg);
                            isGridError = true;
                        }
                        if (Grids[pair.GridIndex].ShortLots == 0 && pair.Side == PositionSide.Short)
                        {
                            AppendGridErrorMsg(pair.ID, "Pair和Grid的Lots不一致", pairErrorMsg);
                            isGridError = true;
                        }
                    }
                }

                foreach (Grid g in Grids)
                {
                    if (g.LongLots != 0)
                    {
                        // A grid's lots on each side must equal the total lots of its waiting
                        // pairs on that side. On a mismatch the grid and all those pairs are
                        // flagged.
                        var pairs = Pairs.GetPairsByGridIndex(g.Index, PositionSide.Long, PairStatus.WaitTP);
                        int pairLots = pairs.Select(pair => pair.Lots).Sum();
                        if (g.LongLots != pairLots)
                        {
                            foreach (Pair pair in pairs)
                            {
                                AppendGridErrorMsg(pair.ID, "Pair和Grid的Lots不一致", pairErrorMsg);
                            }
                            AppendGridErrorMsg(g.Index, "Pair和Grid的Lots不一致", gridErrorMsg);
                            isGridError = true;
                        }
                    }
                    if (g.ShortLots != 0)
                    {
                        var pairs = Pairs.GetPairsByGridIndex(g.Index, PositionSide.Short, PairStatus.WaitTP);
                        int pairLots = pairs.Select(pair => pair.Lots).Sum();
                        if (g.ShortLots != pairLots)
                        {
                            foreach (Pair pair in pairs)
                            {
                                AppendGridErrorMsg(pair.ID, "Pair和Grid的Lots不一致", pairErrorMsg);
                            }
                            AppendGridErrorMsg(g.Index, "Pair和Grid的Lots不一致", gridErrorMsg);
                            isGridError = true;
                        }
                    }
                }
                if (isGridError)
                {
                    sb.AppendLine("Pairs检查:Pair和Grid的Lots不一致,不一致的Pair和Grid已标黄");
                    result = false;
                }

                // Keys are copied first because the loop adds entries. A flagged closing pair also
                // flags its open pair.
                foreach (int pairID in pairErrorMsg.Keys.ToList())
                {
                    Pair pair = Pairs.GetItemByID(pairID);
                    if (pair.PairOffset == PairOffset.Close)
                    {
                        int openPairID = pair.OpenPairID;
                        if (!pairErrorMsg.ContainsKey(openPairID))
                        {
                            AppendGridErrorMsg(openPairID, "对应的平仓单有问题", pairErrorMsg);
                        }
                    }
                }

                //判断PnLManager中头寸和总头寸的一致性
                foreach (ContractPnL item in PnLManager.ContractPnLs)
                {
                    int netQty = item.LongQty - item.ShortQty;
                    var xLeg = Contracts[item.Symbol];
                    // Each contract's net quantity must equal net pair lots × LotsFactor ×
                    // Direction. Example: 3 lots, factor 2, direction -1 expects -6.
                    if (netLots * xLeg.LotsFactor * xLeg.Direction != netQty)
                    {
                        sb.AppendLine("PnLManager检查:PnLManager中Contract的netQty和Pair的Lots无法对应,Contract=" + item.Symbol + ",netQty=" + netQty + ",LotsInPairs=" + netLots + ",LotsFactor=" + xLeg.LotsFactor + ",Direction=" + xLeg.Direction);
                        result = false;
                    }
                }

                // The trailing line break from the last AppendLine is removed.
                outputMsg = sb.ToString().TrimEnd("\r\n".ToArray());
                return result;
            }
            catch (Exception ex)
            {
                Print("IsGridHealty Error:" + ex);
                return false;
            }
        }

        private void AppendGridErrorMsg(int index, string msg, Dictionary<int, string> dict)
        {
            // Several messages for the same key are joined with ';'.
            if (dict.ContainsKey(index))
            {
                dict[index] = dict[index] + ";" + msg;
            }
            else
            {
                dict[index] = msg;
            }
        }

        /// <summary>
        /// 按最小变动价位取整
        /// </summary>
        /// <param name="number"></param>
        /// <param name="ticksize"></param>
        /// <returns></returns>
        public double TickSizeRound(double number, double ticksize)
        {
            // Math.Round uses banker's rounding. Example: 101.3 with tick 0.5 gives 202.6 ticks,
            // rounded to 203, which is 101.5. An exact 2.5 ticks rounds to 2.
            return Math.Round(number / ticksize) * ticksize;
        }

        private List<Instrument> GetInstrumentList()
        {
            // Copies the strategy's instruments into a new list.
            List<Instrument> xIns = new List<Instrument>();
            foreach (Instrument instr in Strategy.Instruments)
            {
                xIns.Add(instr);
            }

            return xIns;
        }

        /// <summary>
        /// 取合约代码中数字前的品种部分
        /// </summary>
        /// <param name="instrumentID"></param>
        /// <returns></returns>
        public string GetInstrumentTitle(string instrumentID)
        {
            string strID = "0123456789";
            // Returns the text before the first digit, for example "ab123" gives "ab". With no
            // digit, or a digit first, the whole ID comes back.
            int index = instrumentID.IndexOfAny(strID.ToCharArray());
            if (index > 0)
            {
                return instrumentID.Remove(index);
            }
            else
            {
                return instrumentID;
            }
        }

        /// <summary>
        /// 输出调试信息
        /// </summary>
        /// <param name="msg"></param>
        /// 
        public void Print(string msg)
        {
            // Console line prefixed with the strategy clock, strategy name and account.
            Console.WriteLine(string.Format("{0} {1}[{2}]:{3}", Clock.Now, TraderID.StrategyName, AccountID, msg));
        }


        /// <summary>
        /// 发出异常信息
        /// </summary>
        /// <param name="msg">异常信息</param>
        /// <param name="errorLevel">异常级别</param>
        /// 
        private void EmitErrorMsg(string msg, ErrorLevelType errorLevel, string accountID)
        {
            // accountID must be numeric because it is parsed as an int. The queued message uses
            // the wall clock, not the strategy Clock.
            SharedData.ErrorMsgQueue.Enqueue(new ErrorMessage(DateTime.Now, int.Parse(accountID), Environment.MachineName, 
                TraderID.StrategyName, "Strategy", errorLevel, msg));
            ErrorMsgs.Add(DateTime.Now.ToString() + " [" + accountID +"] " + errorLevel.ToString() + " : " + msg);
            // Only Red and Yellow messages also go to the console.
            if (errorLevel == ErrorLevelType.Red || errorLevel == ErrorLevelType.Yellow)
            {
                Print("[" + accountID + "] " + errorLevel + " " + msg);
            }
        }

        /// <summary>
        /// Keys are never removed, so each key fires once for the object's lifetime. Callers add
        /// the date to a key to allow one message per day.
        /// </summary>
        private Dictionary<string, string> ErrorMessageDict = new Dictionary<string, string>();
        /// <summary>
        /// 同一个错误只输出一次
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="msg"></param>
        /// <param name="errorLevel"></param>
        /// <param name="accountID"></param>
        public void EmitErrorMsgOnce(string msgKey, string msg, ErrorLevelType errorLevel = ErrorLevelType.Yellow, string accountID = "0")
        {
            // The first message for a key is recorded and emitted, and later calls with the same
            // key are dropped.
            if (!ErrorMessageDict.ContainsKey(msgKey))
            {
                ErrorMessageDict.Add(msgKey, DateTime.Now.ToString());
                EmitErrorMsg(msg, errorLevel, accountID);
            }
        }

        #endregion
    }
}
