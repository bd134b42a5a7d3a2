/*
 * Runs one spread-trading strategy over two to four OpenQuant instruments and fans its work out to
 * one sub-trader per account. Initialize builds the parameters, contracts and sub-traders, either
 * from a saved backup or from a shared default parameter file. It registers the trader in two
 * static registries, picks the first-leg and latest contracts, and starts the panel and, in live
 * mode, two timers; it must run before any event handler. OnQuote turns quotes into buy and sell
 * spreads and dispatches by trading-time status, while order callbacks update contract and PnL
 * state. A 15-second scheduler does per-minute work, timed backups, position reconciliation
 * against account positions and the daily close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Collections.Specialized;
using System.Timers;
using System.Web;
using OpenQuant.API;
using DrameTro.OQ.StrategyBase;
using DrameTro.OQ.Common;
using DrameTro.OQ.Share;
using DrameTro.OQ.Pairs;
using ErrorLevelType = DrameTro.OQ.Share.ErrorLevelType;

namespace DrameTro.OQ.GSP
{
    /// <summary>
    /// Implements ITraderPositionInfo so that CheckTraderPositionWithAccountPosition can read
    /// expected positions and account IDs from every trader registered in
    /// SharedData.TraderPositionDict, this one included.
    /// </summary>
    public class GeneralTrader : ITraderPositionInfo
    {
        /// <summary>
        /// Static registry keyed by TraderID.StrategyName. Initialize adds with Dictionary.Add, so
        /// a second trader with the same name throws there, and OnStrategyStop empties the whole
        /// dictionary.
        /// </summary>
        public static Dictionary<string, GeneralTrader> TraderDict = new Dictionary<string, GeneralTrader>();
        /// <summary>
        /// The host OpenQuant strategy; it supplies the instruments, run mode, quote and trade
        /// history, orders and the execution provider used throughout.
        /// </summary>
        public HFStrategyBase Strategy;
        public TraderID TraderID = new TraderID();
        /// <summary>
        /// TraderParam, PairParam, Statistics and Contracts are either deserialized from the .bak
        /// file or built fresh in Initialize; every handler assumes they are set.
        /// </summary>
        public TraderParam TraderParam;
        public PairParam PairParam;
        public Statistics Statistics;
        /// <summary>
        /// Contract list in instrument order; index 0 gives the tick size checked at start, and
        /// FirsetLegContactIndex picks the first leg from it.
        /// </summary>
        public ContractList Contracts;

        /// <summary>
        /// Created either on a dedicated UI thread (live and paper) or as a modal dialog
        /// (back-test); null when the back-test panel is skipped.
        /// </summary>
        private GeneralTraderPanel Panel;

        /// <summary>
        /// Taken from the simulation-aware Clock when the trader is constructed; it names
        /// strategy-log and tick-dump files and gives the live log tag its minute count.
        /// </summary>
        public DateTime StrategyStartTime = Clock.Now;
        /// <summary>
        /// Set only when Initialize restores from a .bak file; it then holds the save time recorded
        /// in that file.
        /// </summary>
        public DateTime LoadedFileLastSaveTime = DateTime.MinValue;

        /// <summary>
        /// Contract with the highest TickSequence. With IsOnlyTradeOnLatestContract, only quotes of
        /// its instrument drive spread and tick processing, and OnBar reacts only to its bars.
        /// </summary>
        public Contract LatestContract;
        /// <summary>
        /// Clock time of the last quote that went through tick processing; shown by
        /// GetTraderStatusInfo.
        /// </summary>
        private DateTime LastOnTickTime=DateTime.MinValue;
        /// <summary>
        /// One point is appended to each series on every CalSpread call; their Last values are the
        /// previous spreads that CheckFakeTick compares against.
        /// </summary>
        public TimeSeries BuySpread;
        public TimeSeries SellSpread;
        /// <summary>
        /// Most recent spreads from CalSpread, kept as plain values beside the series.
        /// </summary>
        public double LastBuySpread;
        public double LastSellSpread;
        /// <summary>
        /// Quote of the first leg at the previous CalSpread, kept so CheckFakeTick can split a
        /// spread move into the first leg's share and the rest.
        /// </summary>
        public Quote LastFirstLegQuote;
        public Quote LastLatestContractQuote;

        /// <summary>
        /// Gate for OnQuote and OnBar: set by StartStrategy in live and paper, set at once in
        /// back-test, cleared by StopStrategy.
        /// </summary>
        public bool IsStarted = false;
        /// <summary>
        /// Records whether Initialize restored from the .bak file rather than starting fresh.
        /// </summary>
        public bool IsLoadFile = false;

        /// <summary>
        /// Both timers exist only in live mode; OnStrategyStop disables and disposes them when they
        /// are not null.
        /// </summary>
        private System.Timers.Timer timerScheduler;
        private System.Timers.Timer timerStatusCheck;

        /// <summary>
        /// Loaded from TradingTimeManager.cfg in Initialize; its status decides which branch
        /// OnQuote runs.
        /// </summary>
        public TradingTimeManager TradingTimeManager = new TradingTimeManager();
        /// <summary>
        /// Last minute in which timerScheduler_Elapsed did its work; with the timer firing every 15
        /// seconds it keeps the per-minute work to one run per clock minute.
        /// </summary>
        private DateTime timerSchedulerLastElapsedMinute = DateTime.MinValue;

        /// <summary>
        /// Counts status-check timer ticks; increased on each elapsed event.
        /// </summary>
        private long timerStatusCheckCount = 0;
        /// <summary>
        /// Recomputed by CalSpread only when FakeTickThreshold is above zero and a previous spread
        /// and first-leg quote exist; otherwise they keep their last values.
        /// </summary>
        public bool IsBuySpreadFakeTick = false;
        public bool IsSellSpreadFakeTick = false;
        /// <summary>
        /// Set from TraderParam.FirsetLegContactIndex; this leg is priced passively in
        /// GetSpreadByFirstLegContract and is the reference leg in CheckFakeTick.
        /// </summary>
        public Contract FirstLegContract = null;
        /// <summary>
        /// Appended to by EmitErrorMsg, cleared at the daily close; LastErrorMsgs shows the newest
        /// three.
        /// </summary>
        public List<string> ErrorMsgs = new List<string>();
        /// <summary>
        /// One sub-trader per account; replaced in Initialize by the deserialized or newly
        /// initialized manager.
        /// </summary>
        public SubTraderManager SubTraders = new SubTraderManager();
        /// <summary>
        /// Query-string style settings for back-test runs; only its "grid" key is read in
        /// Initialize.
        /// </summary>
        public string BackTestParam = "";
        /// <summary>
        /// Zero-based order in which this trader was added to TraderDict.
        /// </summary>
        private int TraderIndex = 0;
        /// <summary>
        /// Lines written out and emptied by SaveOrderFilledLog.
        /// </summary>
        private List<string> OrderFilledLogs = new List<string>();
        /// <summary>
        /// Rotating start index for OnTickProcess so the first account served changes from tick to
        /// tick.
        /// </summary>
        private int AccountRoundOffset = 0;
        /// <summary>
        /// Wall-clock time (DateTime.Now, not Clock.Now) of the last tick dump; the lower bound
        /// when SaveQuotesAndTradesToFile runs in incremental mode.
        /// </summary>
        private DateTime LastSaveQuotesAndTradesTime = DateTime.Now;
        public GeneralTrader()
        {

        }

        #region Trader操作入口

        /// <summary>
        /// The order of steps matters: the trader ID comes first because file names and registry
        /// keys derive from it, contracts and parameters must exist before the first-leg and latest
        /// contracts are chosen, and the spread series must exist before the panel or any quote can
        /// use them.
        /// </summary>
        public void Initialize(HFStrategyBase strategy, string strategyTitle, string filePath, bool isLoadFile, bool isShowPanel = true,string backTestParam = "")
        {
            IsLoadFile = isLoadFile;
            Strategy = strategy;
            BackTestParam = backTestParam;

            //初始化strategyName
            this.InitializeTraderID(strategyTitle, filePath, strategy.Instruments);
            // The host strategy receives the derived strategy name, which is the same key used in
            // both registries below.
            strategy.InitializeStrategies(this.TraderID.StrategyName);
            // Dictionary.Add throws if a trader with this strategy name is already registered, so
            // each strategy name can be registered once until OnStrategyStop clears the
            // registries.
            GeneralTrader.TraderDict.Add(this.TraderID.StrategyName,this);
            SharedData.TraderPositionDict.Add(this.TraderID.StrategyName, this);
            // Zero-based registration order; the third trader registered gets index 2.
            this.TraderIndex = GeneralTrader.TraderDict.Count - 1;
 
            this.Print("启动参数:LOAD_GRID=" + isLoadFile);

            // Restore branch: the whole trader state comes from <FilePath>/<StrategyName>.bak. If
            // that file is missing, a message box is shown and Initialize returns before the first
            // leg, trading time, spread series, panel and timers are set up.
            if (isLoadFile) //载入文件
            {
                string fileName = this.TraderID.FilePath + "/" + this.TraderID.StrategyName + ".bak";
                if (!File.Exists(fileName))
                {
                    System.Windows.Forms.MessageBox.Show("载入备份文件不存在,无法启动,FileName=" + fileName);
                    return;
                }
                var traderData = Utility.Xml2Obj<GeneralTraderData>(Utility.ReadFile(fileName));
                this.TraderParam = traderData.TraderParam;
                this.PairParam = traderData.PairParam;
                this.Statistics = traderData.Statistics;
                this.Contracts = traderData.Contracts;
                // After deserialization the contracts are handed the running strategy's
                // instruments and the sub-traders get this trader and the shared account data,
                // which the XML itself cannot carry.
                this.Contracts.InitializeAfterDeserialize(Strategy.Instruments);
                this.SubTraders = traderData.SubTraders;
                this.SubTraders.InitializeAfterDeserialize(this, SharedData.GetAllSharedData().ToList());
                this.LoadedFileLastSaveTime = traderData.LastSaveTime;

                
               
                this.Print("载入备份文件完成,FileName=" + fileName + ",LastSaveTime=" + traderData.LastSaveTime);
            }
            else//新建
            {

                // Fresh-start branch: any existing .bak is first copied into a SnapShot folder, so
                // a later save over the .bak does not lose the previous run's state.
                string snapshotDir = this.TraderID.FilePath + "/SnapShot";
                if (!Directory.Exists(snapshotDir))
                {
                    DirectoryInfo snapshotInfo = new DirectoryInfo(snapshotDir);
                    snapshotInfo.Create();
                }
                string bakLogFile = this.TraderID.FilePath + "/" + this.TraderID.StrategyName + ".bak";
                if (File.Exists(bakLogFile))
                {
                    // Snapshot name is SnapShot.<StrategyName>.<yyyyMMdd_HHmmss>.bak with the
                    // current wall-clock time, so repeated fresh starts keep separate copies.
                    string snapshotFile = snapshotDir + "/SnapShot." + this.TraderID.StrategyName + "." + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bak";
                    File.Copy(bakLogFile, snapshotFile,true);
                }
         
                // Default parameter file shared by all traders with the same strategy type and
                // product set: a title "GSP_1" on rb2405 and rb2410 gives StrategyType "GSP",
                // InstrumentTitle "rb" and file "GSP_rb.param".
                string fileName = this.TraderID.FilePath + "/" + this.TraderID.StrategyType + "_" + this.TraderID.InstrumentTitle + ".param";
                // Account settings taken from the default file's sub-traders; stays empty when the
                // file is missing and is passed to SubTraders.Initialize below.
                List<AccountInfo> tempAccs = new List<AccountInfo>();
                if (!File.Exists(fileName))
                {
                    // Without a default file, parameters use their constructors' defaults and the
                    // contracts come from InitializeContracts alone.
                    System.Windows.Forms.MessageBox.Show("载入DefaultParamFile出错,文件不存在,根据默认值构造Param,FileName=" + fileName);
                    this.TraderParam = new TraderParam();
                    this.PairParam = new PairParam();
                    this.InitializeContracts();
                }
                else
                {
                    var traderData = Utility.Xml2Obj<GeneralTraderData>(Utility.ReadFile(fileName));
                    this.TraderParam = traderData.TraderParam;
                    // Stop-loss is switched off on every fresh start from the default file,
                    // whatever the file says.
                    this.TraderParam.StopLossEnable = false;
                    this.PairParam = traderData.PairParam;

                    // Only each saved sub-trader's AccInfo is reused; the grids and pairs of the
                    // default file are not carried over here.
                    tempAccs = traderData.SubTraders.SubTraders.Select(t => t.AccInfo).ToList();

                    //为Conracts初始化
                    this.InitializeContracts();
                    //使用Data.Contracts中的相关参数初始化Contracts,Product一致则copy
                    if (this.Contracts.Count <= 3)
                    {
                        // Per-contract settings are copied only when there are at most three
                        // contracts. If the default file spans several products, each contract
                        // copies the first default contract of the same product; with a single
                        // product they are copied by position, and only when both lists have the
                        // same length.
                        var products = traderData.Contracts.List.ConvertAll<string>(c => c.Product).Distinct();
                        StringBuilder sb = new StringBuilder();
                        if (products.Count() > 1)
                        {
                            foreach (var contract in this.Contracts)
                            {
                                // With FirstOrDefault, two current contracts of the same product
                                // both copy the first default contract of that product; a product
                                // absent from the default file keeps its InitializeContracts
                                // values.
                                var c = traderData.Contracts.List.Where(contract1 => contract1.Product == contract.Product).FirstOrDefault();
                                if (c != null)
                                {
                                    contract.CopyValueFrom(c);
                                    sb.AppendLine(string.Format("{0}从默认参数中copy:SpreadFactor={1},LotsFactor={2},Direction={3}", contract.Symbol, contract.SpreadFactor, contract.LotsFactor, contract.Direction));
                                }
                            }
                        }
                        else
                        {
                            // Single-product case: with rb2405 and rb2410 in both lists, index 0
                            // copies from default index 0 and index 1 from index 1; a length
                            // mismatch copies nothing.
                            if (traderData.Contracts.Count == this.Contracts.Count)
                            {
                                for (int n = 0; n < this.Contracts.Count; n++)
                                {
                                    Contract contract = this.Contracts[n];
                                    this.Contracts[n].CopyValueFrom(traderData.Contracts[n]);
                                    sb.AppendLine(string.Format("{0}从默认参数中copy:SpreadFactor={1},LotsFactor={2},Direction={3}", contract.Symbol, contract.SpreadFactor, contract.LotsFactor, contract.Direction));
                                }
                            }
                        }
                        // Position, cost and PnL fields are zeroed after the copy so the fresh
                        // trader starts flat, and PnLStartTime restarts at Clock.Now.
                        this.ResetContractPNL();
                        if (sb.Length > 0)
                        {
                            this.Print(this.TraderID.StrategyName + "初始化Contracts:\r\n" + sb.ToString());
                        }
                    }
                    else
                    {
                        // With four contracts the InitializeContracts directions and factors stay
                        // as they are.
                        this.Print(this.TraderID.StrategyName + ",超过3个Contract,不进行Contract初始化");
                    }
                    this.Print("载入DefaultParamFile完成,FileName=" + fileName + ",LastSaveTime=" + traderData.LastSaveTime);
                }
                // Statistics always start empty on a fresh start; only the restore branch keeps
                // earlier statistics.
                this.Statistics = new Statistics();

                // The first contract's tick size is the reference; a mismatch with SpreadTickSize
                // only shows a warning and start-up continues.
                double instTickSize = this.Contracts[0].Instrument.TickSize;
                if (this.TraderParam.SpreadTickSize != instTickSize)
                {
                    string msg = "{0} SpreadTickSize设置可能有误请检查,TraderParam.SpreadTickSize={1}, {2} Ticksize={3}";
                    System.Windows.Forms.MessageBox.Show(string.Format(msg, this.TraderID.StrategyName, this.TraderParam.SpreadTickSize, Contracts[0].Instrument.Symbol, instTickSize));
                }
                // Live: sub-traders are created from all shared account data plus the account
                // settings read from the default file.
                if (Strategy.IsLiveMode)
                {
                    this.SubTraders = new SubTraderManager();
                    this.SubTraders.Initialize(this, SharedData.GetAllSharedData().ToList(), tempAccs);
                }
                else
                {
                    //回测字符的ctpspi账户currentValue为空
                    SharedData SD = SharedData.GetSharedData("CTPFutureProvider", "888");
                    // Back-test: the sub-trader keyed "888" must exist after Initialize, since it
                    // is indexed directly and forced to allow opening trades whatever the default
                    // file held.
                    this.SubTraders = new SubTraderManager();
                    this.SubTraders.Initialize(this, SharedData.GetAllSharedData().ToList(), tempAccs);
                    this.SubTraders["888"].AccInfo.IsTradeDisable = false;
                    this.SubTraders["888"].AccInfo.IsOnlyClose = false;

                    //gridParam从参数设置过来
                    if (backTestParam != "")
                    {
                        // backTestParam is parsed as a URL query string, so "a=1&grid=X" yields
                        // grid "X"; without a grid key the grid settings stay unchanged.
                        NameValueCollection query = HttpUtility.ParseQueryString(backTestParam);
                        string grid = query["grid"];
                        if (grid != null)
                        {
                            this.SubTraders["888"].ResetGridByParam(grid);
                            this.Print("ResetGridByParam:" + backTestParam);
                        }

                    }
                }


            }
            
            // Needs Contracts and TraderParam, so it runs after both branches; it assigns
            // TickSequence values when none are set yet.
            InitializeFirstAndLatestContract();

            // Trading sessions come from a config file in FilePath; the instrument chosen by the
            // manager is reduced to its product title (letters before the first digit) together
            // with its exchange.
            this.TradingTimeManager.LoadFromFile(this.TraderID.FilePath + "/TradingTimeManager.cfg");
            var tradingTimeInstrument = this.TradingTimeManager.SelectTradingTimeInstrument(this.GetInstrumentList());
            var result = this.TradingTimeManager.InitializeTimeSetting(GetInstrumentTitle(tradingTimeInstrument.Symbol),tradingTimeInstrument.Exchange);
            this.Print("TimeSettingManager初始化完成,tradingTimeInstrument=" + tradingTimeInstrument.Symbol + ",result=" + result);


            // Buy spread is drawn red and sell spread blue, both on pad 2 of the strategy chart.
            this.BuySpread = new TimeSeries("BuySpread", Color.Red);
            this.SellSpread = new TimeSeries("SellSpread",Color.Blue);
            this.Strategy.Draw(this.BuySpread, 2);
            this.Strategy.Draw(this.SellSpread, 2);

            // Live and paper: the panel runs its own message loop on a separate STA thread so
            // Initialize returns without blocking the strategy thread; as a background thread it
            // does not keep the process alive.
            if (Strategy.IsLiveMode || Strategy.IsPaperMode)
            {
                Thread uiThread = new Thread(() =>
                {
                    Panel = new GeneralTraderPanel(this);
                    Application.Run(Panel);
                });
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.IsBackground = true;
                uiThread.Start();
           

            }
            else//回测状态下弹出Panel修改设置
            {
                // Back-test: the modal panel blocks until closed so settings can be edited before
                // the run; then trading is enabled and IsStarted is set without a call to
                // StartStrategy.
                if(isShowPanel)
                {
                    Panel = new GeneralTraderPanel(this);
                    Panel.ShowDialog();
                }
                Strategy.IsTradeDisable = false;
                this.IsStarted = true;
                this.Print("当前为回测模式");
            }


            // Timers exist only in live mode, each with AutoReset and its handler passed through a
            // named ActionQueue wrapper: the scheduler every 15 seconds, the status check every 2
            // seconds.
            if (Strategy.IsLiveMode)
            {
                this.timerScheduler = new System.Timers.Timer();
                this.timerScheduler.Elapsed += ActionQueue.Get("timerScheduler").Wrap(timerScheduler_Elapsed);
                this.timerScheduler.AutoReset = true;
                this.timerScheduler.Interval = 15000;
                this.timerScheduler.Enabled = true;

                this.timerStatusCheck = new System.Timers.Timer();
                this.timerStatusCheck.Elapsed += ActionQueue.Get("timerStatusCheck").Wrap(timerStatusCheck_Elapsed);
                this.timerStatusCheck.AutoReset = true;
                this.timerStatusCheck.Interval = 2 * 1000;
                this.timerStatusCheck.Enabled = true;
            }


        }

        /// <summary>
        /// Builds the identity that names every file and registry key. StrategyName is appended to
        /// whatever TraderID already holds: title, "_", the second instrument's symbol and, with
        /// more than two instruments, "_" and the count. For title "GSP_1" and rb2405, rb2410,
        /// hc2410 the appended text is "GSP_1_rb2410_3".
        /// </summary>
        private void InitializeTraderID(string strategyTitle, string filePath, InstrumentList instruments)
        {
            this.TraderID.StrategyTitle = strategyTitle;
            // StrategyType is the title up to the first underscore: "GSP_1" gives "GSP", and a
            // title with no underscore is used whole.
            this.TraderID.StrategyType = strategyTitle.Split('_')[0];
            this.TraderID.StrategyName += strategyTitle;

            var tmpInstList = GetInstrumentList();
            // Index 1 is read directly, so the strategy needs at least two instruments for the
            // name to be built.
            this.TraderID.StrategyName += "_" + tmpInstList[1].Symbol;
            if (tmpInstList.Count > 2)
            {
                this.TraderID.StrategyName += "_" + tmpInstList.Count;
            }

            // The dictionary acts as a set of product titles, so each product appears once:
            // rb2405, rb2410 and hc2410 give InstrumentTitle "rb_hc".
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (Instrument inst in instruments)
            {
                string instTitle = this.GetInstrumentTitle(inst.Symbol);
                if (!dict.ContainsKey(instTitle))
                {
                    dict.Add(instTitle, instTitle);
                }
            }
            this.TraderID.InstrumentTitle = string.Join("_", dict.Values);

            this.TraderID.FilePath = filePath;
            // The database host is copied from SharedData at start so the ID carries it with the
            // rest of the identity.
            this.TraderID.DBHost = SharedData.DBHost;

        }


        /// <summary>
        /// Builds default contracts from the instrument count. Three instruments give directions
        /// +1, -1, +1 with spread factors 1, 2, 1, so spread = A - 2B + C; two give A - B; four
        /// give directions +1, -1, -1, +1 and a message showing the formula. Any other count shows
        /// an error and returns false with Contracts left empty.
        /// </summary>
        private bool InitializeContracts()
        {
 
            this.Contracts = new ContractList();
            List<Instrument> instList = this.GetInstrumentList();
            if (instList.Count == 3)//非对称ETF 数量保持不变
            {
                //设置合约方向
                this.Contracts.Add(new Contract(instList[0], 1, ContractType.StockA, 1));
                this.Contracts.Add(new Contract(instList[1], -1, ContractType.StockB, 2));
                this.Contracts.Add(new Contract(instList[2], 1, ContractType.StockC, 1));
                this.Contracts[0].SpreadFactor = 1;
                this.Contracts[1].SpreadFactor = 2;
                this.Contracts[2].SpreadFactor = 1;
                
            }
            else if (instList.Count == 2)// ETF期货
            {
                this.Contracts.Add(new Contract(instList[0], 1, ContractType.StockA, 1));
                this.Contracts.Add(new Contract(instList[1], -1, ContractType.StockB, 1));
                this.Contracts[0].SpreadFactor = 1;
                this.Contracts[1].SpreadFactor = 1;
            }
            else if(instList.Count==4)
            {
                this.Contracts.Add(new Contract(instList[0], 1, ContractType.StockA, 1));
                this.Contracts.Add(new Contract(instList[1], -1, ContractType.StockB, 1));
                this.Contracts.Add(new Contract(instList[2], -1, ContractType.StockC, 1));
                this.Contracts.Add(new Contract(instList[3], 1, ContractType.StockB, 1));
                string spreadFormat = "";
                // The formula text puts "+" only before positive terms after the first; negative
                // terms carry their own sign. With factors 1 on A, B, C, D and directions +1, -1,
                // -1, +1 it reads "Spread=1*A-1*B-1*C+1*D".
                foreach (var c in this.Contracts)
                {
                    var factor =  c.SpreadFactor * c.Direction;
                    if(factor > 0 && spreadFormat.Length >0)
                    {
                        spreadFormat += "+" + factor.ToString("N0") + "*" + c.Symbol;
                    }else
                    {
                        spreadFormat += factor.ToString("N0") + "*" + c.Symbol;
                    }
                }
                spreadFormat = "Spread=" + spreadFormat;
                MessageBox.Show(this.TraderID.StrategyName + "共4个合约,请检查合约参数设置\r\n价差公式初始化为:" + spreadFormat);
            }
            else
            {
                MessageBox.Show(this.TraderID.StrategyName + "合约数量添加不对,请检查");
                return false;
            }
            return true;
          

        }


        /// <summary>
        /// 初始化LatestContract与FirstLegContract
        /// </summary>
        private bool InitializeFirstAndLatestContract()
        {

            //初始化FirstLegContract是相关参数
            this.FirstLegContract = this.Contracts[this.TraderParam.FirsetLegContactIndex];

            // A nonzero TickSequence on any contract means sequences were already set, for example
            // by a restored or copied contract, and are kept.
            bool hasTickSeq = false;
            foreach (var contract in Contracts)
            {
                if (contract.TickSequence != 0)
                {
                    hasTickSeq = true;
                    break;
                }
            }
            // The highest sequence wins; OrderByDescending keeps list order for ties, so the
            // earliest of the tied contracts is chosen.
            if (hasTickSeq)
            {
                //初始化LatestContract
                this.LatestContract = this.Contracts.List.OrderByDescending(c => c.TickSequence).FirstOrDefault();

            }
            else //初始化TickSequence与LatestContract
            {
                // Otherwise sequences 1..n are assigned in list order, so with two contracts they
                // become 1 and 2 and the last contract becomes LatestContract.
                int iSeq = 1;
                foreach (var c in this.Contracts)
                {
                    c.TickSequence = iSeq++;

                }
                this.LatestContract =  this.Contracts[this.Contracts.Count -1] ;
            }
            // False is returned only when no latest contract could be chosen; Initialize does not
            // check the result.
            if (this.LatestContract == null)
            {
                this.Print("InitializeContracts:" + "  ERROR" + "   OnQuoteContract=null");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only flips IsStarted; in live and paper modes quotes and bars are ignored until this is
        /// called.
        /// </summary>
        public bool StartStrategy()
        {
            this.IsStarted = true;
            return true;

        }

        /// <summary>
        /// Asks for confirmation first; Cancel leaves everything running.
        /// </summary>
        public void StopStrategy()
        {
            DialogResult result = MessageBox.Show("将立刻退出策略运行,数据文件Grid/Pairs/Contracts都不会被保存!!!","提示",MessageBoxButtons.OKCancel);
            if(result == System.Windows.Forms.DialogResult.OK)
            {
                // IsStarted is cleared before the strategy stops, so OnStrategyStop skips its save
                // step and neither the .bak nor the back-test files are written, as the prompt
                // warns.
                IsStarted = false;
                Strategy.StopStrategy();
            }
           
        }

        /// <summary>
        /// Zeroes each contract's cost, average prices, quantities and PnL figures and restarts
        /// PnLStartTime at Clock.Now.
        /// </summary>
        public void ResetContractPNL()
        {
            foreach (var contract in this.Contracts)
            {
                contract.Cost = 0;
                contract.LongAvgPrice = 0;
                contract.LongQty = 0;
                contract.ShortAvgPrice = 0;
                contract.ShortQty = 0;
                contract.PnL = 0;
                contract.TPPnL = 0;
                contract.PositionPnL = 0;
                contract.PnLStartTime = Clock.Now;
            }
           
        }

        /// <summary>
        /// Flags a spread jump that the first leg's own quote does not explain. spreadMove is the
        /// favourable move for the side; the first leg's share is subtracted; the tick counts as
        /// fake when the move exceeds SpreadTickSize * FakeTickThreshold and the remainder is
        /// positive and over 80% of the move.
        /// </summary>
        private bool CheckFakeTick(int pairDirection, double newSpread, double oldSpread, Quote newFirstLegQuote, Quote oldFirstLegQuote)
        {
            // For the buy side (direction 1) a falling spread gives a positive move; for the sell
            // side (direction -1) a rising one does.
            double spreadMove = pairDirection * (oldSpread - newSpread);
            // legSide picks which side of the first leg's book this spread uses: Ask when the pair
            // direction and the leg direction agree, Bid when they do not.
            int legSide = pairDirection * this.FirstLegContract.Direction;
            double newFirstLegPrice = legSide == 1 ? newFirstLegQuote.Ask : newFirstLegQuote.Bid;
            double oldFirstLegPrice = legSide == 1 ? oldFirstLegQuote.Ask : oldFirstLegQuote.Bid;
            // First leg's share of the move in spread units, scaled by its SpreadFactor, with the
            // same sign convention as spreadMove.
            double spreadMoveByHedgeLegQuote = legSide * (oldFirstLegPrice - newFirstLegPrice) * FirstLegContract.SpreadFactor;
            // The remainder is the part of the move that came from the other legs.
            double remain = spreadMove - spreadMoveByHedgeLegQuote;
            double spreadThreshold = this.TraderParam.SpreadTickSize * this.TraderParam.FakeTickThreshold;
            // Example: buy side, first leg direction 1 and factor 1, spread 10 to 7 gives a move
            // of 3; first-leg ask 100 to 99.5 explains 0.5; remainder 2.5 is 83% of 3; with tick 1
            // and threshold 2, 3 > 2, so the result is true.
            if (spreadMove > spreadThreshold && (remain > 0) && (remain / spreadMove) > 0.8)
            {
                if (this.TraderParam.IsPrintDebugInfo)
                {
                    this.Print("CheckFakeTick result=true,direction=" + pairDirection + ",spreadMove=" + spreadMove + ",spreadMoveByHedgeLegQuote=" + remain
                            + ",newSpread=" + newSpread + ",oldSpread=" + oldSpread + ",newQuote=" + newFirstLegQuote.DateTime.ToString("HH:mm:ss.fff") + "|" + newFirstLegQuote.Ask + "|" + newFirstLegQuote.Bid
                            + ",oldQuote=" + oldFirstLegQuote.DateTime.ToString("HH:mm:ss.fff") + "|" + oldFirstLegQuote.Ask + "|" + oldFirstLegQuote.Bid);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exceptions are printed and swallowed, so one failing quote does not stop later quotes
        /// from being handled.
        /// </summary>
        public void OnQuote(OpenQuant.API.Strategy strategy, OpenQuant.API.Quote quote)
        {
            try
            {
                // Nothing happens before the sending instrument has at least 10 stored quotes or
                // before the trader is started.
                if (strategy.Quotes.Count < 10 || !this.IsStarted)
                    return;

                // The day-open check runs before the status dispatch so day-open work is done
                // ahead of the first regular tick.
                if (this.TradingTimeManager.IsDayOpenTick(Clock.Now))
                {
                    DayOpenProcess();
                }

                Strategy.TradingTimeStatus = TradingTimeManager.GetTradingTimeStatus(Clock.Now);
                if (Strategy.TradingTimeStatus == TradingTimeStatus.Normal)
                {
                    // With IsOnlyTradeOnLatestContract, only quotes of the latest contract's
                    // instrument compute spreads and reach the sub-traders; otherwise every
                    // instrument's quote does.
                    if ((this.TraderParam.IsOnlyTradeOnLatestContract && strategy.Instrument == this.LatestContract.Instrument)
                       || (!this.TraderParam.IsOnlyTradeOnLatestContract))
                    {
                        CalSpread();
                        this.OnTickProcess(strategy.Instrument);
                        this.LastOnTickTime = Clock.Now;
                    }

                }
                else if (Strategy.TradingTimeStatus == TradingTimeStatus.DayEnd)
                {
                    // At day end and night end the spread is still recorded, and the end
                    // processing runs on every quote received while that status lasts.
                    CalSpread();
                    DayEndProcess();
                }
                else if (Strategy.TradingTimeStatus == TradingTimeStatus.NightEnd)
                {
                    CalSpread();
                    NightEndProcess();
                }
                else if (Strategy.TradingTimeStatus == TradingTimeStatus.Break)
                {   //上下午休息
                    // During breaks, pending pairs are processed only in the 30 seconds before
                    // 11:30:00 and before 10:15:00 (start excluded, end included); 11:29:45
                    // qualifies, 11:29:30 does not.
                    if ((Clock.Now.TimeOfDay > TimeSpan.Parse("11:29:30") && Clock.Now.TimeOfDay <= TimeSpan.Parse("11:30:00"))
                    || (Clock.Now.TimeOfDay > TimeSpan.Parse("10:14:30") && Clock.Now.TimeOfDay <= TimeSpan.Parse("10:15:00")))
                    {
                        foreach (var subTrader in this.SubTraders)
                        {
                            // Only accounts that allow trading and whose provider reports healthy
                            // get their pending pairs processed.
                            if (!subTrader.AccInfo.IsTradeDisable && subTrader.AccInfo.IsProviderHealthy)
                            {
                                subTrader.Pairs.ProcessPendingPair();
                            }

                        }
                    }

                }

            }
            catch (Exception e)
            {
                this.Print("OnQuote Error:" + e);
            }
        }

        /// <summary>
        /// CheckFakeTick reads BuySpread.Last, SellSpread.Last and LastFirstLegQuote as the
        /// previous values, so it must run before these are overwritten below.
        /// </summary>
        private void CalSpread()
        {
            // Buy spread uses the Long pricing and sell spread the Short pricing of
            // GetSpreadByFirstLegContract from the current quotes.
            this.LastBuySpread = GetSpreadByFirstLegContract(this.FirstLegContract, this.Contracts.List, PositionSide.Long);
            this.LastSellSpread = GetSpreadByFirstLegContract(FirstLegContract, Contracts.List, PositionSide.Short);
            // On the first call the series are empty and no previous first-leg quote exists, so no
            // fake-tick check is made.
            if (this.TraderParam.FakeTickThreshold > 0 && (this.BuySpread.Count > 0 && LastFirstLegQuote != null))
            {
                // Buy side is checked with direction 1 and sell side with direction -1, both
                // against the same previous first-leg quote.
                this.IsBuySpreadFakeTick = CheckFakeTick(1, this.LastBuySpread, this.BuySpread.Last, this.FirstLegContract.Quote, this.LastFirstLegQuote);
                this.IsSellSpreadFakeTick = CheckFakeTick(-1, this.LastSellSpread, this.SellSpread.Last, this.FirstLegContract.Quote, this.LastFirstLegQuote);
            }
            // The stored quotes and the series points become the reference for the next CalSpread
            // call.
            this.LastFirstLegQuote = this.FirstLegContract.Quote;
            this.LastLatestContractQuote = this.LatestContract.Quote;
            this.BuySpread.Add(Clock.Now, this.LastBuySpread);
            this.SellSpread.Add(Clock.Now, this.LastSellSpread);

            // Statistics receive every computed spread pair, including those flagged as fake.
            this.Statistics.OnQuote(this.LastBuySpread, this.LastSellSpread);
        }

        /// <summary>
        /// Bars reach the sub-traders only for the latest contract's instrument, while started, in
        /// normal trading time and with more than 10 stored quotes.
        /// </summary>
        public void OnBar(OpenQuant.API.Strategy strategy, OpenQuant.API.Bar bar)
        {

            try
            {
                if (strategy.Instrument == this.LatestContract.Instrument && this.IsStarted && Strategy.TradingTimeStatus == TradingTimeStatus.Normal
                     && strategy.Quotes.Count > 10)
                {
                    foreach (SubTrader subTrader in this.SubTraders)
                    {
                        subTrader.OnBar(strategy, bar);
                    }
                }

            }
            catch (Exception e)
            {
                this.Print("OnBar Error: " + e);
            }
        }

        /// <summary>
        /// Teardown runs only for the call whose instrument equals the host strategy's instrument.
        /// </summary>
        public void OnStrategyStop(OpenQuant.API.Strategy strategy)
        {
            try
            {
                if (strategy.Instrument == Strategy.Instrument)
                {
                    if (IsStarted)
                    {
                        // Saving happens only if the trader was started: live and paper write the
                        // .bak, simulation writes the back-test CSV files.
                        if (!Strategy.IsSimMode)
                        {
                            this.SaveTraderFile(false);
                        }
                        else
                        {
                            this.SaveBackTestLogToFile();
                        }
                    }
                    // Timers are stopped before disposal so no elapsed handler starts while the
                    // trader is torn down.
                    if (this.timerScheduler != null)
                    {
                        this.timerScheduler.Enabled = false;
                        this.timerScheduler.Dispose();
                    }

                    if (this.timerStatusCheck != null)
                    {
                        this.timerStatusCheck.Enabled = false;
                        this.timerStatusCheck.Dispose();
                    }
                    if (this.Panel != null)
                    {
                        // Live and paper: the panel belongs to its own UI thread, so it is closed
                        // and disposed there, not raced from this thread.
                        if (this.Panel.InvokeRequired)
                            this.Panel.Invoke(new Action(this.Panel.ClosePanel));
                        // In back-test the modal dialog has already returned, so InvokeRequired is
                        // false and ClosePanel runs here unless the form is already disposed.
                        if (this.Panel.IsDisposed != true)
                            this.Panel.ClosePanel();
                        this.Panel.Dispose();
                    }
                    // Working orders are cleared after saving, so the save step still sees them.
                    Strategy.ClearWorkingOrderDic();

                    //移除Trader
                    GeneralTrader.TraderDict.Clear();
                    // Both registries are emptied completely, removing every registered trader and
                    // not only this one.
                    DrameTro.OQ.Share.SharedData.TraderPositionDict.Clear();

                    // Statistics is nulled before the sub-traders are notified, so their stop code
                    // must not read this trader's Statistics.
                    this.Statistics = null;
                    foreach (var subTrader in SubTraders)
                    {
                        subTrader.OnStrategyStop(strategy);
                    }

                }

            }
            catch (Exception e)
            {
                this.Print("OnStrategyStop Error: " + e);
            }
        }

        /// <summary>
        /// A fill updates the contract's order dictionary, then the PnL of the sub-trader keyed by
        /// the order's account. An unknown symbol or account throws and is only printed.
        /// </summary>
        public void OnOrderFilled(OpenQuant.API.Strategy strategy, OpenQuant.API.Order order)
        {

            try
            {
                Contract contract = this.Contracts[order.Instrument.Symbol];
                contract.UpdateOrderDic(order);

                SubTrader subTrader = this.SubTraders[order.Account];
                subTrader.PnLManager.UpdatePnLOnOrderFilled(order);


            }
            catch (Exception e)
            {
                this.Print("OnOrderFilled Error Order.Text=" + (order != null ? order.Text : "Null") + " Error: " + e);
            }

        }

        /// <summary>
        /// Partial fills follow the same path as full fills, so PnL is updated on each partial
        /// execution.
        /// </summary>
        public void OnOrderPartiallyFilled(OpenQuant.API.Strategy strategy, OpenQuant.API.Order order)
        {


            try
            {
                Contract contract = this.Contracts[order.Instrument.Symbol];
                contract.UpdateOrderDic(order); // 放在增加账户金额之前,是为了数据持久保存

                SubTrader subTrader = this.SubTraders[order.Account];
                subTrader.PnLManager.UpdatePnLOnOrderFilled(order);


            }
            catch (Exception e)
            {
                this.Print("OnOrderPartiallyFilled Error Order.Text=" + (order != null ? order.Text : "Null") + " Error: " + e);
            }
        }

        /// <summary>
        /// A new order is recorded on its contract and in the strategy's working-order dictionary.
        /// </summary>
        public void OnNewOrder(OpenQuant.API.Strategy strategy, OpenQuant.API.Order order)
        {
            try
            {
                Contract contract = this.Contracts[order.Instrument.Symbol];
                contract.UpdateOrderDic(order);

                Strategy.UpdateWorkingOrderDic(order);
            }
            catch (Exception e)
            {
                this.Print("OnNewOrder Order.Text=" + order.Text + " Error: " + e);
            }

        }

        /// <summary>
        /// Done orders update only the strategy's working-order dictionary; the contract's order
        /// dictionary is not touched here.
        /// </summary>
        public void OnOrderDone(OpenQuant.API.Strategy strategy, OpenQuant.API.Order order)
        {
            try
            {
                Strategy.UpdateWorkingOrderDic(order);
            }
            catch (Exception e)
            {
                this.Print("OnOrderDone Order.Text=" + order.Text + " Error: " + e);
            }
        }

        /// <summary>
        /// Cancellation updates only the contract's order dictionary.
        /// </summary>
        public void OnOrderCancelled(OpenQuant.API.Strategy strategy, OpenQuant.API.Order order)
        {

            try
            {
                Contract contract = this.Contracts[order.Instrument.Symbol];
                contract.UpdateOrderDic(order);
            }
            catch (Exception e)
            {
                this.Print("OnOrderCancelled Order.Text=" + order.Text + " Error: " + e);
            }

        }
        public void OnOrderRejected(OpenQuant.API.Strategy strategy, OpenQuant.API.Order order)
        {
            try
            {
                Contract contract = this.Contracts[order.Instrument.Symbol];
                contract.UpdateOrderDic(order);

                // Sets the strategy-wide rejection flag; nothing in this class resets it.
                Strategy.IsOrderRejected = true;
            }
            catch (Exception e)
            {
                this.Print("OnOrderRejected Order.Text=" + order.Text + " Error: " + e);
            }
        }

        /// <summary>
        /// Provider errors are ignored here.
        /// </summary>
        public void OnError(OpenQuant.API.Strategy strategy, OpenQuant.API.ProviderError error)
        {

        }


        /// <summary>
        /// Spread = SpreadOffset + sum of price * SpreadFactor * Direction. For Long, other legs
        /// use Ask when Direction is 1 and Bid otherwise; Short swaps this. The first leg uses the
        /// opposite side moved SkipPointPassive ticks inward.
        /// </summary>
        public double GetSpreadByFirstLegContract(Contract firstLegContract, List<Contract> contracts, PositionSide pairSide)
        {
            double spread = this.TraderParam.SpreadOffset;
            foreach (var contract in contracts)
            {
                if (contract == firstLegContract)
                {
                    // Example: first leg A (dir +1, bid 100, ask 101, skip 1, tick 1) and B (dir
                    // -1, bid 90, ask 91), offset 0. Long: A 100+1=101, B -90, spread 11. Short: A
                    // 101-1=100, B -91, spread 9.
                    double offset = contract.SkipPointPassive * contract.TickSize;
                    if (pairSide == PositionSide.Long)
                        spread += (contract.Direction == 1 ? (contract.Quote.Bid + offset) : (contract.Quote.Ask - offset)) * contract.SpreadFactor * contract.Direction;
                    else
                        spread += (contract.Direction == 1 ? (contract.Quote.Ask - offset) : (contract.Quote.Bid + offset)) * contract.SpreadFactor * contract.Direction;
                }
                else
                {
                    if (pairSide == PositionSide.Long)
                        spread += (contract.Direction == 1 ? contract.Quote.Ask : contract.Quote.Bid) * contract.SpreadFactor * contract.Direction;
                    else
                        spread += (contract.Direction == 1 ? contract.Quote.Bid : contract.Quote.Ask) * contract.SpreadFactor * contract.Direction;

                }
               
            }
            return spread;


        }

        /// <summary>
        /// Hands the tick to every sub-trader once, starting at a rotating index so no account is
        /// always served first. Example: with 3 accounts and AccountRoundOffset 5, the order is 2,
        /// 0, 1.
        /// </summary>
        private void OnTickProcess(Instrument instrument)
        {
            // Each sub-trader gets the tick once per call, in an order rotated by
            // AccountRoundOffset.
            int count = this.SubTraders.Count;
            for(int i = 0; i < count ;i++)
            {
                int accIndex = (this.AccountRoundOffset + i) % count;
                SubTrader subTrader = this.SubTraders[accIndex];
                subTrader.OnTickProcess(instrument);
            }
            // Advances once per processed tick so the next call starts at the next account.
            this.AccountRoundOffset ++ ;
            
        }

        /// <summary>
        /// Forwards the day-open event to every sub-trader in list order.
        /// </summary>
        private void DayOpenProcess()
        {
            foreach (var subTrader in this.SubTraders)
            {
                subTrader.DayOpenProcess();

            }
        }

        /// <summary>
        /// Called from OnQuote on every quote during DayEnd status, so each sub-trader's
        /// DayEndProcess can run many times per day.
        /// </summary>
        private void DayEndProcess()
        {
            foreach (var subTrader in this.SubTraders)
            {
                subTrader.DayEndProcess();
            }
        }

        /// <summary>
        /// Same pattern as DayEndProcess, during NightEnd status.
        /// </summary>
        private void NightEndProcess()
        {
            foreach (var subTrader in this.SubTraders)
            {
                subTrader.NightEndProcess();
            }
        }



        #endregion

        #region 关键数据获取

        /// <summary>
        /// Concatenates the current pairs (not the history lists) of every sub-trader, in
        /// sub-trader order.
        /// </summary>
        public List<Pair> GetAllPairsInSubTraders()
        {
            List<Pair> allpairs = new List<Pair>();
            foreach (var t in this.SubTraders)
            {
                allpairs.AddRange(t.Pairs.List);
            }
            return allpairs;
        }

        #endregion

        #region Trader功能和工具方法

        /// <summary>
        /// Done and history pairs are pruned before serializing, so the file omits them; the
        /// pruning changes the live lists even if writing then fails. isDefaultParamFile targets
        /// the shared .param file that fresh starts read; otherwise fileName, or the .bak when it
        /// is empty.
        /// </summary>
        public bool SaveTraderFile(bool isDefaultParamFile = false,string fileName = "")
        {
            try
            {
                foreach (var t in this.SubTraders)
                {
                    t.Pairs.ClearDonePair();
                    t.Pairs.ClearHistoryPair(TraderParam.StrategyLogEnable);
                }
              
                // Parameters, contracts, statistics and sub-traders are written together as one
                // GeneralTraderData, the same type both Initialize branches read back.
                GeneralTraderData gtd = new GeneralTraderData();
                gtd.TraderParam = this.TraderParam;
                gtd.PairParam = this.PairParam;
                gtd.Contracts = this.Contracts;
                gtd.Statistics = this.Statistics;
                gtd.SubTraders = this.SubTraders;
                if (isDefaultParamFile)
                {
                    fileName = this.TraderID.FilePath + "/" + this.TraderID.StrategyType + "_" + this.TraderID.InstrumentTitle + ".param";
                }
                else
                {
                    if (fileName == "")
                        fileName = this.TraderID.FilePath + "/" + this.TraderID.StrategyName + ".bak";
                }
                gtd.ToXMLFile(fileName);
                this.Print("保存数据文件,FileName=" + fileName);
                return true;

            }
            catch (Exception e)
            {
                // A failed save is reported through the shared error queue under the first
                // sub-trader's account and returns false.
                this.EmitErrorMsg("保存数据文件出错,可能是内存过大,Error=" + e.Message, ErrorLevelType.ERROR, this.SubTraders[0].AccountID);
                this.Print("SaveTraderFile Error: " + e);
                return false;
            }

        }

        /// <summary>
        /// Reloads only TraderParam and PairParam from the shared .param file. A missing file
        /// resets both to defaults and returns false; an exception prints to the console, returns
        /// false and leaves both fields unchanged.
        /// </summary>
        private bool LoadDefaultParamFile()
        {
            try
            {
                //Copy默认参数
                this.Print("载入DefaultParamFile");

                string fileName = this.TraderID.FilePath + "/" + this.TraderID.StrategyType + "_" + this.TraderID.InstrumentTitle + ".param";
                if (!File.Exists(fileName))
                {
                    this.Print("载入DefaultParamFile出错,文件不存在,根据默认值构造Param");
                    this.TraderParam = new TraderParam();
                    this.PairParam = new PairParam();
                    return false;
                }
                var traderData = Utility.Xml2Obj<GeneralTraderData>(Utility.ReadFile(fileName));
                this.TraderParam = traderData.TraderParam;
                this.PairParam = traderData.PairParam;

                this.Print("载入DefaultParamFile完成");

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(Clock.Now.ToString() + " LoadDataFromFile Error: " + e);
                return false;

            }

        }

        /// <summary>
        /// Writes a .slog file with instruments, quotes and trades, plus spreads and this
        /// strategy's orders enriched with pair data. Spreads, orders and the file itself are
        /// produced only if some instrument quoted within the last 24 hours.
        /// </summary>
        public void SaveStrategyLogToFile()
        {
            try
            {
                bool quotesValid = false;//quotes是否有效
                StrategyLogManager log = new StrategyLogManager();
                foreach (Instrument inst in Strategy.Instruments)
                {
                    // One instrument with a quote less than 24 hours old is enough; quotes and
                    // trades of every instrument are added regardless.
                    quotesValid = quotesValid || (Clock.Now - inst.Quote.DateTime) < TimeSpan.FromHours(24);
                    log.AddInstrument(inst);
                    log.AddQuotes(inst.Symbol, Strategy.GetQuotes(inst), true);
                    log.AddTrades(inst.Symbol, Strategy.GetTrades(inst), true);

                }

                if (quotesValid)
                {
                    log.AddTicks("Spread", this.BuySpread, this.SellSpread, true);
                    log.AddInstrument("Spread", this.TraderParam.SpreadTickSize);
                }

                // Orders are matched against current pairs first and history pairs second.
                List<Pair> allPairs = this.GetAllPairsInSubTraders();
                List<Pair> allHistoryPairs = new List<Pair>();
                foreach (var subTrader in this.SubTraders)
                {
                    allHistoryPairs.AddRange(subTrader.Pairs.HistoryList);
                }

                if (quotesValid)
                {
                    foreach (var order in Strategy.Orders)
                    {
                        // Only orders from 20:00 of the previous day onward are logged; at 15:20
                        // that covers the evening session before it and the current day.
                        if (order.DateTime > Clock.Now.Date.AddDays(-1).AddHours(20))
                        {
                            // order.Text is parsed as URL-encoded fields; "name" selects this
                            // strategy's orders and "Pair" gives the pair ID.
                            var fields = Utility.Url2Collection(order.Text);
                            // The try sits inside the loop, so an order with missing or
                            // non-numeric fields is skipped and the rest are still logged.
                            try
                            {
                                string name = fields["name"];
                                if (name == this.TraderID.StrategyName)
                                {
                                    string pairID = fields["Pair"];
                                    string accountID = order.Account;
                                    // Lookup key is account ID, "_", pair ID, which keeps pairs
                                    // with the same ID in different accounts apart.
                                    string lookup = accountID + "_" + pairID;
                                    var ol = log.AddOrder(order, lookup);
                                    
                                    var pair = allPairs.Where(item => item.ID == Convert.ToInt32(pairID) && item.AccountID == accountID).FirstOrDefault();
                                    if (pair == null)
                                    {
                                        pair = allHistoryPairs.Where(item => item.ID == Convert.ToInt32(pairID) && item.AccountID == accountID).FirstOrDefault();
                                    }
                                     
                                    
                                    if (pair != null)
                                    {
                                        // The matched pair's properties become the order's fields,
                                        // and its log lines, joined by CRLF, become the order
                                        // text.
                                        ol.Fields = Utility.Obj2Dictionary(pair);
                                        if (pair.Logs != null && pair.Logs.Count > 0)
                                            ol.Text = string.Join("\r\n", pair.Logs.ToArray());
                                    }

                                }
                            }
                            catch (Exception e)
                            {
                                this.Print("WriteStrategyLog解析order字段出错:" + e);
                            }
                        }

                    }

                    string logPath = this.TraderID.FilePath + "/Log";
                    if (!Directory.Exists(logPath))
                    {
                        DirectoryInfo info = new DirectoryInfo(logPath);
                        info.Create();
                    }
                    // Live files are tagged with whole minutes since start, 125.4 minutes giving
                    // "125m"; other modes use "sim".
                    string logTag = this.Strategy.IsLiveMode ? (Clock.Now-this.StrategyStartTime).TotalMinutes.ToString("F0")+"m": "sim";
                    string fileName = logPath + "/" + this.TraderID.StrategyName + this.StrategyStartTime.ToString("_yyMMdd_HHmmss_") + logTag + ".slog";
                    log.WriteLogFile(fileName);

                }

                // A collection is forced after the log object goes out of scope, since it holds
                // copies of all ticks.
                GC.Collect();
            }
            catch (OutOfMemoryException)
            {
                // Out-of-memory is reported as a warning through the error queue instead of being
                // printed.
                this.EmitErrorMsg("OutOfMemoryException,Method=WriteStrategyLog,Engine=" + Environment.MachineName, ErrorLevelType.WARNING, this.SubTraders[0].AccountID);

            }
            catch (Exception e)
            {
                Print("写StrategyLog出错，错误信息：" + e);
            }

        }

        /// <summary>
        /// Compares public properties of T between two objects by their ToString text, so 0.5 and
        /// 0.50 as doubles match. A whitelist limits the check to the named properties. Returns
        /// true only with no differences, and builds a tab-separated report headed by T's name.
        /// </summary>
        public bool CompareParamProperties<T>(object currentParam, object defaultParam,out string compareResultMsg, string[] propertieWhiteList = null)
        {
            StringBuilder sb = new StringBuilder();
            Type type = typeof(T);
            int diffCount = 0;
            foreach (PropertyInfo pi in type.GetProperties())
            {
                if (propertieWhiteList != null)
                {
                    var nameList = new List<string>(propertieWhiteList);
                    if (!nameList.Contains(pi.Name))
                        continue;
                }
                      
                var pCurrent = pi.GetValue(currentParam, null);
                var pDefault = pi.GetValue(defaultParam, null);
                // A difference is recorded when both values are set and their text differs, or
                // when either one is null.
                if (pCurrent != null && pDefault != null && pCurrent.ToString() != pDefault.ToString())
                {
                    sb.AppendLine(pi.Name + "\t" + pCurrent + "\t" + pDefault);
                    diffCount++;
                }
                else if (pCurrent == null)
                {
                    sb.AppendLine(pi.Name + "\t" + "Null" + "\t" + pDefault);
                    diffCount++;
                }
                else if(pDefault == null)
                {
                    sb.AppendLine(pi.Name + "\t" + pCurrent +"\t"+"Null");
                    diffCount++;
                }
            }
            StringBuilder sb2 = new StringBuilder();
            if (diffCount > 0)
            {
                sb2.AppendLine("#"+type.Name+" 参数不一致:(参数名\t当前值\t默认值)");
                sb2.Append(sb.ToString());
            }
            else
            {
                sb2.Append("#" + type.Name + " 参数和默认值完全一致");
            }
            // Trailing CR and LF characters are trimmed so the report does not end in an empty
            // line.
            compareResultMsg = sb2.ToString().TrimEnd("\r\n".ToArray());
            return diffCount == 0;
        }



        /// <summary>
        /// Dumps each instrument's quotes and trades to CSV files in a new folder under Log,
        /// archives that folder in the background and deletes it afterwards. Incremental mode keeps
        /// only records at or after LastSaveQuotesAndTradesTime and names the span from that time
        /// instead of from strategy start.
        /// </summary>
        public void SaveQuotesAndTradesToFile( bool isSaveFromLastTime =false)
        {

            try
            {
                string logPath = this.TraderID.FilePath + "/Log";
                if (!Directory.Exists(logPath))
                {
                    DirectoryInfo info = new DirectoryInfo(logPath);
                    info.Create();
                }

               

                // Tag format is yyMMdd-HHmm_yyMMdd-HHmm: from the last dump or strategy start, to
                // now.
                string timeTag = isSaveFromLastTime? this.LastSaveQuotesAndTradesTime.ToString("yyMMdd-HHmm") + "_" + DateTime.Now.ToString("yyMMdd-HHmm"):this.StrategyStartTime.ToString("yyMMdd-HHmm") + "_" + DateTime.Now.ToString("yyMMdd-HHmm");
                string dataFileDirectory = logPath + "/" +this.TraderID.StrategyName+"_Ticks_" + timeTag;

                Directory.CreateDirectory(dataFileDirectory);

                foreach (Instrument instrument in Strategy.Instruments)
                {
                    //输出Quote
                    QuoteSeries quotes = Strategy.GetQuotes(instrument);
                    if (quotes.Count > 0)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine("Time,Ask,AskSize,Bid,BidSize");
                        int len = quotes.Count;
                        for (int i = 0; i < len; i++)
                        {
                            var quote = quotes[i];
                            // In incremental mode, records stamped exactly at the previous dump
                            // time are written again.
                            if(isSaveFromLastTime == false || quote.DateTime >= this.LastSaveQuotesAndTradesTime)
                            {
                                sb.AppendLine(quote.DateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff") + "," + quote.Ask + "," + quote.AskSize + "," + quote.Bid + "," + quote.BidSize);
                            }
                        }

                        string quoteFileName = dataFileDirectory + "/Quotes_" + instrument.Symbol +"_"+ timeTag + ".csv";
                        // Files are opened in append mode, so a repeated tag within the same
                        // minute adds to the existing file.
                        Utility.WriteFile(quoteFileName, sb.ToString(), FileMode.Append);
                    }

                    //输出Trade
                    TradeSeries trades = Strategy.GetTrades(instrument);
                    if (trades.Count > 0)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine("Time,Price,Size");
                        int len = trades.Count;
                        for (int i = 0; i < len; i++)
                        {
                            var trade = trades[i];
                            if (isSaveFromLastTime == false || trade.DateTime >= this.LastSaveQuotesAndTradesTime)
                            {
                                sb.AppendLine(trade.DateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff") + "," + trade.Price + "," + trade.Size);
                            }
                        }

                        string tradeFileName = dataFileDirectory + "/Trades_" + instrument.Symbol + "_" + timeTag + ".csv";
                        Utility.WriteFile(tradeFileName, sb.ToString(), FileMode.Append);
                    }


                }
                // Archiving runs on a delegate thread so the caller does not wait for the
                // archiver; the folder is deleted once the archive has been written.
                new Action(() =>
                {
                    this.RAR(dataFileDirectory, logPath, this.TraderID.StrategyName + "_Ticks_" + timeTag + ".rar", true);
                }).BeginInvoke(null, null);
                // The next incremental dump starts from this wall-clock time, set before the
                // background archive finishes.
                this.LastSaveQuotesAndTradesTime = DateTime.Now;
                GC.Collect();



            }
            catch (Exception e)
            {
                this.Print("SaveQuotesAndTradesToFile Error:" + e);
            }
        }


        /// <summary>
        /// Writes four tab-separated snapshots into logPath with one shared timestamp: pairs sorted
        /// by account then ID, every grid, each account's grid position and each account's info,
        /// each with a header row.
        /// </summary>
        public void SaveRestoreLogToFile(string logPath)
        {
            try
            {
                string timeStamp = Clock.Now.ToString("yyMMdd_HHmmss");

               List<string> pairLogs = new List<string>();
                var pairs = this.GetAllPairsInSubTraders().OrderBy(p=>p.AccountID).ThenBy(p=>p.ID).ToList();
                // With no pairs the pair log still gets created, empty.
                if (pairs.Count > 0)
                {
                    pairLogs.Add(pairs[0].TitleToString());

                    //输出详细Pairs状态
                    foreach (var pair in pairs)
                    {
                        pairLogs.Add(pair.ToString());
                    }
                }
                File.AppendAllLines(logPath + "/" + this.TraderID.StrategyName + "_PairLog_" + timeStamp + ".log", pairLogs);
                
                pairLogs.Clear();
                // Header rows come from the first sub-trader and its first grid, so both must
                // exist; otherwise the exception is printed after the pair log has already been
                // written.
                pairLogs.Add("Account\t" + this.SubTraders[0].Grids.List[0].GetPropertiesName());
                foreach (var subTrader in this.SubTraders)
                {
                  
                    foreach (var grid in subTrader.Grids.List)
                    {
                        pairLogs.Add(subTrader.AccountID + "\t" + grid.GetPropertiesValue());
                    }
                }
                File.AppendAllLines(logPath + "/" + this.TraderID.StrategyName + "_GridLog_" + timeStamp + ".log", pairLogs);

               
                pairLogs.Clear();
                pairLogs.Add("Account\t" + this.SubTraders[0].Grids.Position.GetPropertiesName());
                foreach (var subTrader in this.SubTraders)
                {
                    pairLogs.Add(subTrader.AccountID + "\t" + subTrader.Grids.Position.GetPropertiesValue());
                }
                File.AppendAllLines(logPath + "/" + this.TraderID.StrategyName + "_PositionLog_" + timeStamp + ".log", pairLogs);

               
                pairLogs.Clear();
                pairLogs.Add(this.SubTraders[0].AccInfo.GetPropertiesName());
                foreach (var subTrader in this.SubTraders)
                {
                    pairLogs.Add(subTrader.AccInfo.GetPropertiesValue());
                }
                File.AppendAllLines(logPath + "/" + this.TraderID.StrategyName + "_AccountInfoLog_" + timeStamp + ".log", pairLogs);

                pairLogs.Clear();

              
            }
            catch (Exception e)
            {
                Print("SaveRestoreLogToFile Error: " + e);
            }
        }

        /// <summary>
        /// Flushes buffered lines to StrategyTitle_OrderFilledLog_&lt;yyyyMMddHHmmss&gt;.csv and
        /// empties the buffer. There is no try here, so IO errors reach the caller and leave the
        /// buffer uncleared.
        /// </summary>
        public void SaveOrderFilledLog()
        {
            string timeStamp = Clock.Now.ToString("yyyyMMddHHmmss");
            string logPath = this.TraderID.FilePath + "/Log";
            if (!Directory.Exists(logPath))
            {
                DirectoryInfo info = new DirectoryInfo(logPath);
                info.Create();
            }
            File.AppendAllLines(logPath + "/" + this.TraderID.StrategyTitle + "_OrderFilledLog_" + timeStamp + ".csv", this.OrderFilledLogs);
            this.OrderFilledLogs.Clear();
        }

        /// <summary>
        /// Writes the order CSV and execution-report CSV when orders exist, then prunes the Log
        /// folder whether or not anything was written.
        /// </summary>
        public void SaveOrderExLogToFile()
        {
            try
            {
                string timeStamp = Clock.Now.ToString("yyyyMMddHHmmss");
                string logPath = this.TraderID.FilePath + "/Log";
                if (!Directory.Exists(logPath))
                {
                    DirectoryInfo info = new DirectoryInfo(logPath);
                    info.Create();
                }

                if (Strategy.Orders.Count > 0)
                {
                    Utility.WriteFile(logPath + "/" + this.TraderID.StrategyTitle + "_OrderLog_" + timeStamp + ".csv",
                           GetOrderListLog(Strategy.Orders), FileMode.Append);
                    Utility.WriteFile(logPath + "/" + this.TraderID.StrategyTitle + "_ExReportLog_" + timeStamp + ".csv",
                            GetOrderExReportLog(Strategy.Orders), FileMode.Append);
                }

                this.DeleteOutdateLog();


            }
            catch (OutOfMemoryException)
            {
                this.EmitErrorMsg("OutOfMemoryException,Method=SaveOrderExLogToFile,Engine=" + Environment.MachineName, ErrorLevelType.WARNING, this.SubTraders[0].AccountID);
            }
            catch (Exception e)
            {
                this.Print("SaveOrderExLogToFile Error:" + e);
            }

        }


        /// <summary>
        /// One CSV row per order; the hash code is the key shared with GetOrderExReportLog. Extra
        /// fields become key=value pairs joined by "&amp;", so {a:1, b:2} gives "a=1&amp;b=2", or
        /// "NA" when there are none.
        /// </summary>
        private string GetOrderListLog(OrderList orderList)
        {
            StringBuilder sb = new StringBuilder();
            string csvHeader = "HashCode,DateTime,Symbol,Side,Type,TimeInForce,Qty,CumQty,LeavesQty,AvgPrice,Price,Status,OrderID,Account,Text,ExtraFields";
            sb.AppendLine(csvHeader);
            foreach (Order m in orderList)
            {
                string extStr = "";
                if (m.ExtraFields.Count > 0)
                {
                    string[] strings = (from p in m.ExtraFields.ToList()
                                        select p.Key + "=" + p.Value).ToArray();
                    extStr = string.Join("&", strings);
                }
                else
                {
                    extStr = "NA";
                }

                string content = string.Join(",", new object[] { m.GetHashCode(), m.DateTime.ToString("yyyyMMdd HH:mm:ss.fff"), m.Instrument.Symbol, m.Side, m.Type, m.TimeInForce, m.Qty, m.CumQty, m.LeavesQty, m.AvgPrice
                    , m.Price, m.Status, m.OrderID, m.Account, m.Text, extStr});

                sb.AppendLine(content);
            }
            return sb.ToString();
        }

        /// <summary>
        /// One row per execution report, keyed by its order's hash code so rows can be joined to
        /// the order log of the same run.
        /// </summary>
        private string GetOrderExReportLog(OrderList orderList)
        {
            StringBuilder sb = new StringBuilder();
            string csvHeader = "HashCode,TransactTime,OrderStatus,ReportStatus,OrderQty,CumQty,LeavesQty,LastQty,LastPx,AvgPx,Text";
            sb.AppendLine(csvHeader);
            foreach (Order m in orderList)
            {
                foreach (ExecutionReport exR in m.ExecutionReports)
                {
                    // Reports are kept only when their non-public "message" field, read by
                    // reflection, is set.
                    if (GetPrivateField<object>(exR, "message") != null)
                    {
                        string content = string.Join(",", new object[] { m.GetHashCode(), exR.DateTime.ToString("yyyyMMdd HH:mm:ss.fff"), m.Status, exR.OrderStatus, exR.Qty, exR.CumQty, exR.LeavesQty, exR.LastQty, exR.LastPrice, exR.AvgPrice
                            , exR.Text});

                        sb.AppendLine(content);
                    }
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Deletes top-level entries in the Log folder whose last write is more than 7 days old; a
        /// subdirectory is judged by its own write time and deleted with its contents.
        /// </summary>
        private void DeleteOutdateLog()
        {
            try
            {
                string logPath = this.TraderID.FilePath + "/Log";
                if (Directory.Exists(logPath))
                {
                    DirectoryInfo info = new DirectoryInfo(logPath);
                    DirectoryInfo[] subInfo = info.GetDirectories();
                    foreach (DirectoryInfo di in subInfo)
                    {
                        // A single try covers all deletions, so the first failure stops pruning of
                        // the remaining entries.
                        if (DateTime.Now - di.LastWriteTime > TimeSpan.FromDays(7))
                        {
                            Directory.Delete(di.FullName, true);
                        }
                    }

                    FileInfo[] files = info.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        if (DateTime.Now - file.LastWriteTime > TimeSpan.FromDays(7))
                        {
                            File.Delete(file.FullName);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                this.Print("DeleteOutdateLog Error:" + e);
            }
        }

        /// <summary>
        /// Back-test output uses the first sub-trader only: a pairs CSV, a one-row statistics CSV
        /// and the PnL history.
        /// </summary>
        private void SaveBackTestLogToFile()
        {
            string logPath = this.TraderID.FilePath + "/BackTest";
            if (!Directory.Exists(logPath))
            {
                DirectoryInfo info = new DirectoryInfo(logPath);
                info.Create();
            }

            var subTrader = this.SubTraders[0];
            if (subTrader.Pairs.List.Count > 0)
            {
                List<string> pairsInfo = new List<string>();
                // Tabs become commas and every "ID" in the title row becomes "id", including
                // inside longer column names.
                pairsInfo.Add(subTrader.Pairs.List[0].TitleToString().Replace('\t', ',').Replace("ID", "id"));
                foreach (var pair in subTrader.Pairs.List)
                {
                    // Only pairs finished by converging after diverging, or its reverse form, are
                    // written.
                    if (pair.PairStatus == PairStatus.DONE_BY_DIVERGE_CONVERGE || pair.PairStatus == PairStatus.DONE_BY_REV_DIVERGE_CONVERGE)
                        pairsInfo.Add(pair.ToString().Replace('\t', ','));
                }
                File.WriteAllLines(logPath + "/" + this.TraderID.StrategyName + ".pairs.csv", pairsInfo.ToArray());

            }

            //输出strategyStatistics
            var statis = subTrader.Statistics;
            // Net lots = long minus short grid lots; for example 5 long and 3 short give 2.
            int netLots = subTrader.Grids.Position.LongLots - subTrader.Grids.Position.ShortLots;
            // Average adjusted spread of DONE_BY_DIVERGE_CONVERGE pairs, computed only when net
            // lots are nonzero; DefaultIfEmpty yields 0 instead of throwing when no such pair
            // exists.
            double avgSpread = Math.Abs(netLots) > 0 ?subTrader.Pairs.List.Where(p => p.PairStatus == PairStatus.DONE_BY_DIVERGE_CONVERGE).Select(p => p.SpreadOnAdjust).DefaultIfEmpty(0).Average():0;
            double endingBuySpread = 0, endingSellSpread = 0;
            DateTime endingTime = DateTime.MinValue;
            // Ending spreads are medians of the last 30 points and need more than 40 points; with
            // 100 points that is indices 70 to 99. Otherwise they stay 0 and the time stays
            // DateTime.MinValue.
            if (this.BuySpread.Count > 40 && this.SellSpread.Count > 40)
            {
                endingBuySpread = this.BuySpread.GetMedian(this.BuySpread.Count - 30, this.BuySpread.Count - 1);
                endingSellSpread = this.SellSpread.GetMedian(this.SellSpread.Count - 30, this.SellSpread.Count - 1);
                endingTime = this.BuySpread.GetDateTime(this.BuySpread.Count -1);
            }
           

            // The TotalDiffTP column is filled from statis.TotalTPPoints.
            string title = "StrategyName,PNL,TotalSetupLots,TotalTPLots,TotalDiffSetup,TotalDiffTP,TotalCancelAskBid,TotalCancelSpread,NetLots,PosAvgSpread,EndingBuySpread,EndingSellSpread,EndingTime";
            string content = string.Join(",", new object[] {subTrader.TraderID.StrategyName
                                                                    ,subTrader.PnLManager.PnL
                                                                    ,statis.TotalSetupLots
                                                                    ,statis.TotalTPLots
                                                                    ,statis.TotalDiffSetup
                                                                    ,statis.TotalTPPoints
                                                                    ,statis.TotalCancelAskBid
                                                                    ,statis.TotalCancelSpread
                                                                    ,netLots
                                                                    ,avgSpread
                                                                    ,endingBuySpread
                                                                    ,endingSellSpread
                                                                    ,endingTime});
            

            File.WriteAllText(logPath + "/" + this.TraderID.StrategyName + ".statistics.csv",title+"\r\n"+content);

            //输出pnlManager
            var pnlList = this.SubTraders[0].PnLManagerList;
            List<string> pnlManagerLog = new List<string>();
            pnlManagerLog.Add("DateTime,PnL,Cost,NAV,Margin");
            foreach (var pm in pnlList)
            {
                // One row per PnL snapshot: time, total PnL, total cost, NAV and margin.
                pnlManagerLog.Add(string.Join(",",pm.DateTime,pm.TotalPnL,pm.TotalCost,pm.Nav,pm.Margin));
            }
            File.WriteAllLines(logPath + "/" + this.TraderID.StrategyName + ".pnl_history.csv", pnlManagerLog.ToArray());

        }

        /// <summary>
        /// Every 2 seconds in live mode, each sub-trader runs its ExecuteCommand; errors are
        /// printed and the timer keeps running.
        /// </summary>
        private void timerStatusCheck_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                this.timerStatusCheckCount++;
                foreach (var subTrader in SubTraders)
                {
                    subTrader.ExecuteCommand();
                }

            }
            catch (Exception ex)
            {
                this.Print("timerStatusCheck_Elapsed Error:" + ex);
            }
        }

        private void timerScheduler_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The timer fires about four times a minute; at 10:00:05, :20, :35 and :50 only
                // the first call gets through, because all four fall in minute 600 of the day.
                if (!isAtSameMinuteOfDay(DateTime.Now, this.timerSchedulerLastElapsedMinute))
                {
                    this.timerSchedulerLastElapsedMinute = DateTime.Now;

                    // Each sub-trader gets OnMinute once per wall-clock minute.
                    foreach (var subTrader in this.SubTraders)
                    {
                        subTrader.OnMinute();
                    }

                    // The .bak is saved at 02:05, 11:35, 15:05 and 15:20 on a delegate thread so
                    // this handler does not wait for the file write.
                    if (isAtSameMinuteOfDay(DateTime.Now, "02:05:00")
                        || isAtSameMinuteOfDay(DateTime.Now, "11:35:00")
                        || isAtSameMinuteOfDay(DateTime.Now, "15:05:00")
                        || isAtSameMinuteOfDay(DateTime.Now, "15:20:00"))
                    {
                        new Action(() =>
                        {
                            this.SaveTraderFile(false);
                        }).BeginInvoke(null, null);
                    }

                    //数据核对，每个交易日，都对仓位数据进行核对CheckTraderPositionWithAccountPosition
                    if (isAtSameMinuteOfDay(DateTime.Now, "08:59:00") || isAtSameMinuteOfDay(DateTime.Now, "11:50:00")
                        || isAtSameMinuteOfDay(DateTime.Now, "15:15:00") || isAtSameMinuteOfDay(DateTime.Now, "20:59:00"))
                    {
                        // Reconciliation runs at 08:59, 11:50, 15:15 and 20:59, on weekdays only
                        // and only when the execution provider has this name and is connected.
                        if (Strategy.ExecutionProvider.Name == "MetaProvider" && Strategy.ExecutionProvider.IsConnected && DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday)
                        {
                            string positionCheckMsg;
                            // An error is raised only when the check fails; a matching check stays
                            // silent.
                            var check = this.CheckTraderPositionWithAccountPosition(out  positionCheckMsg);
                            if (!check)
                            {
                                this.EmitErrorMsg("策略和账户核对仓位,结果" + (check ? "正确" : "错误") + ":" + positionCheckMsg, ErrorLevelType.ERROR, this.SubTraders[0].AccountID);
                            }
                        }

                    }


                    // The daily close step. It writes the strategy log, clears the shown errors and
                    // the stored ticks, and then lets each account close its day.
                    if (isAtSameMinuteOfDay(DateTime.Now, "15:20:00") && DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday)
                    {

                        // The strategy log is written only when StrategyLogEnable is set, and
                        // before the ticks are cleared, since it reads them.
                        if (this.TraderParam.StrategyLogEnable)
                        {
                            this.SaveStrategyLogToFile();
                        }

                        // Error messages shown in the panel start empty for each trading day.
                        this.ErrorMsgs.Clear();

                        //每天Clear Tick
                        foreach (Contract c in this.Contracts)
                        {
                            // Ticks are dropped only after the strategy log has been written.
                            c.Instrument.ClearQuotesAndTrades();
                        }

                        // Each account closes its day after the ticks are cleared.
                        foreach (var subTrader in this.SubTraders)
                        {
                            subTrader.OnDayClose();
                        }

                        GC.Collect();

                    }

                }


            }
            catch (Exception ex)
            {
                this.Print("timerScheduler_Elapsed Error:" + ex);
            }
        }

        /// <summary>
        /// Compares only the minute of the day and ignores the date: 15:20:59 floors to minute 920,
        /// the same as 15:20:00.
        /// </summary>
        private bool isAtSameMinuteOfDay(DateTime time1, DateTime time2)
        {
            return Math.Floor(time1.TimeOfDay.TotalMinutes) == Math.Floor(time2.TimeOfDay.TotalMinutes);
        }

        /// <summary>
        /// Same check against a time-of-day string parsed with TimeSpan.Parse, such as "15:20:00".
        /// </summary>
        private bool isAtSameMinuteOfDay(DateTime time1, string strTimespan2)
        {
            return Math.Floor(time1.TimeOfDay.TotalMinutes) == Math.Floor(TimeSpan.Parse(strTimespan2).TotalMinutes);
        }

        /// <summary>
        /// Builds the panel's status text: the spread formula with the first leg, the latest buy
        /// and sell spreads to three decimals or "NA" before any quote, the stop-loss spread when
        /// enabled, and the trading status with the last tick time.
        /// </summary>
        public string GetTraderStatusInfo()
        {

            StringBuilder sb = new StringBuilder();
            string spreadFormat = "";
            foreach (var c in this.Contracts)
            {
                var factor = c.SpreadFactor * c.Direction;
                if (factor > 0 && spreadFormat.Length > 0)
                {
                    spreadFormat += "+" + factor.ToString("N0") + "*" + c.Symbol;
                }
                else
                {
                    spreadFormat += factor.ToString("N0") + "*" + c.Symbol;
                }
            }
            spreadFormat = "Spread=" + spreadFormat + "\t" + "FirstLeg=" + this.FirstLegContract.Symbol;
            sb.AppendLine(spreadFormat);
            sb.AppendLine("#BuySpread = " + (this.BuySpread.Count > 0 ? this.BuySpread.Last.ToString("F3"):"NA") + " \t\t"
                + "SellSpread = " + (this.SellSpread.Count > 0 ? this.SellSpread.Last.ToString("F3"):"NA"));
            if (TraderParam.StopLossEnable)
                sb.AppendLine("#止损价差=" + TraderParam.StopLossSpread);
            sb.AppendLine(String.Join("\t", new string[] { "TradingTime="+Strategy.TradingTimeStatus,"LastOnTick="+LastOnTickTime}));
            return sb.ToString();
        }

        #endregion

        #region ITraderPositionInfo实现

        /// <summary>
        /// Returns each sub-trader's account ID in sub-trader order, duplicates included.
        /// </summary>
        List<string> ITraderPositionInfo.GetAccountIDInTrader()
        {
            List<string> accIDs = new List<string>();
            foreach (var subTrader in this.SubTraders)
            {
                accIDs.Add(subTrader.AccountID);
            }
            return accIDs;
        }

        /// <summary>
        /// Expected position per account and per contract, derived from grid lots: LongLots and
        /// ShortLots times LotsFactor, with sides swapped for direction -1. Example: long 2, short
        /// 0, factor 3, direction -1 gives LongQty 0 and ShortQty 6.
        /// </summary>
        List<PositionInfo> ITraderPositionInfo.GetPositionInfoInTrader()
        {
            var positionInfoList = new List<PositionInfo>();
            foreach (var subTrader in this.SubTraders)
            {
                foreach (var c in subTrader.Contracts)
                {
                    var posInfo = new PositionInfo();
                    posInfo.AccountID = subTrader.AccountID;
                    posInfo.EngineID = Environment.MachineName;
                    posInfo.StrategyName = this.TraderID.StrategyName;
                    posInfo.Symbol = c.Symbol;
                    if (c.Direction == 1)
                    {
                        posInfo.LongQty = subTrader.Grids.Position.LongLots * c.LotsFactor;
                        posInfo.ShortQty = subTrader.Grids.Position.ShortLots * c.LotsFactor;
                    }
                    else
                    {
                        posInfo.LongQty = subTrader.Grids.Position.ShortLots * c.LotsFactor;
                        posInfo.ShortQty = subTrader.Grids.Position.LongLots * c.LotsFactor;
                    }

                    positionInfoList.Add(posInfo);
                }



            }
            return positionInfoList;
        }

        /// <summary>
        /// Reconciles the positions of all registered traders, not only this one, against account
        /// positions from the shared data, and builds a report of mismatches. Returns false on any
        /// mismatch or on an exception, whose text becomes the message.
        /// </summary>
        public bool CheckTraderPositionWithAccountPosition(out string msg)
        {
            try
            {
                bool ret = true;
                var sb = new StringBuilder();

                List<PositionInfo> posListInTrader = new List<PositionInfo>();
                foreach (var p in SharedData.TraderPositionDict.Values)
                {
                    var trader = p as ITraderPositionInfo;
                    posListInTrader.AddRange(trader.GetPositionInfoInTrader());
                }
                // Only symbols that some trader holds are compared, sorted so the report lists
                // them in order.
                var symbolsInTrader = posListInTrader.ConvertAll<string>(p => p.Symbol).Distinct().ToList();
                symbolsInTrader.Sort();

                List<string> accIDsInTrader = new List<string>();
                foreach (var p in SharedData.TraderPositionDict.Values)
                {
                    var trader = p as ITraderPositionInfo;
                    accIDsInTrader.AddRange(trader.GetAccountIDInTrader());
                }
                accIDsInTrader = accIDsInTrader.Distinct().ToList();

                //从账户中抽取仓位比较
                List<PositionInfo> posListInAccount = new List<PositionInfo>();
                // Account positions are taken only for accounts that some trader uses and symbols
                // that some trader trades.
                foreach (var shareData in SharedData.GetAllSharedData())
                {
                    if (accIDsInTrader.Contains(shareData.AccountID))
                    {
                        foreach (var pos in shareData.InstrumentPositions.Values)
                        {
                            if (symbolsInTrader.Contains(pos.Symbol))
                            {
                                PositionInfo posInAccount = new PositionInfo();
                                posInAccount.AccountID = shareData.AccountID;
                                posInAccount.EngineID = Environment.MachineName;
                                posInAccount.StrategyName = "";
                                posInAccount.Symbol = pos.Symbol;
                                posInAccount.LongQty = Convert.ToInt32(pos.Long);
                                posInAccount.ShortQty = Convert.ToInt32(pos.Short);
                                posListInAccount.Add(posInAccount);

                            }

                        }
                    }
                }

                posListInAccount = posListInAccount.OrderBy(p => p.AccountID).ThenBy(p => p.Symbol).ToList();

                foreach (var posInAccount in posListInAccount)
                {
                    // Example: account long 5 and short 2 gives net 3; traders summing to 4 long
                    // and 0 short give net 4, so the report shows Diff = 4 - 3 = 1.
                    var netLotInAccount = posInAccount.LongQty - posInAccount.ShortQty;
                    var traderPositions = posListInTrader.Where(p => p.AccountID == posInAccount.AccountID && p.Symbol == posInAccount.Symbol);
                    // A nonzero account position with no trader entry is reported with "NA"; a
                    // zero position with no entry sums to 0 and passes.
                    if (netLotInAccount != 0 && traderPositions.FirstOrDefault() == null)
                    {
                        ret = false;
                        sb.AppendLine(string.Format("#{0},{1},仓位有误,QtyInAccount={2},QtyInTrader={3},Diff={4},", posInAccount.AccountID, posInAccount.Symbol
                            , netLotInAccount, "NA", "NA"));
                    }
                    else
                    {
                        var netLotInTrader = traderPositions.Sum(p => p.LongQty) - traderPositions.Sum(p => p.ShortQty);
                        if (netLotInAccount != netLotInTrader)
                        {
                            ret = false;
                            sb.AppendLine(string.Format("#{0},{1},仓位有误,QtyInAccount={2},QtyInTrader={3},Diff={4}", posInAccount.AccountID, posInAccount.Symbol
                           , netLotInAccount, netLotInTrader, netLotInTrader - netLotInAccount));
                        }
                     
                    }
                }

                // Second pass: a nonzero trader position with no matching account row is reported
                // as missing from that account.
                foreach (var symbol in symbolsInTrader)
                {
                    foreach (var accountID in accIDsInTrader)
                    {
                        var traderPositions = posListInTrader.Where(p => p.Symbol == symbol && p.AccountID == accountID);
                        if (traderPositions.Count() > 0)
                        {
                            var netLotInTrader = traderPositions.Sum(p => p.LongQty - p.ShortQty);
                            var accountPositions = posListInAccount.Where(p => p.Symbol == symbol && p.AccountID == accountID);
                            if (netLotInTrader != 0 && accountPositions.Count() == 0)
                            {
                                ret = false;
                                sb.AppendLine(string.Format("#{0}在Account[{1}]中不存在,在Trader中总仓位为{2}", symbol, accountID, netLotInTrader));
                            }
                        }
                    }
                }
                if(!ret)
                {
                    sb.Append(string.Format("SymbolsInTrader:{0}", string.Join(",", symbolsInTrader.ToArray())));
                    // The explanation says Diff is the lots to order in the account to match the
                    // traders: positive means long, negative means short.
                    sb.Append("diff的含义:假定Trader中仓位已经调整正确且CheckGrid正确后,在账户中需要下单冲正的手数,正值代表long,负值代表short");
                }
                msg = sb.ToString();
                return ret;

            }
            catch (Exception e)
            {
                msg = "CheckTraderPositionWithAccountPosition Error:" + e;
                return false;
            }


        }

        /// <summary>
        /// Joins messages per index with ";": adding "a" then "b" for index 2 gives "a;b".
        /// </summary>
        private void AppendGridErrorMsg(int index, string msg, Dictionary<int, string> dict)
        {
            if (dict.ContainsKey(index))
            {
                dict[index] = dict[index] + ";" + msg;
            }
            else
            {
                dict[index] = msg;
            }
        }

        #endregion



        #region 工具方法





        /// <summary>
        /// Rounds to the nearest multiple of ticksize: 10.37 with 0.2 gives 51.85 ticks, rounded to
        /// 52, which is about 10.4. Math.Round breaks exact halves toward the even multiple.
        /// </summary>
        public double TickSizeRound(double number, double ticksize)
        {
            return Math.Round(number / ticksize) * ticksize;
        }

        /// <summary>
        /// Copies Strategy.Instruments in enumeration order; InitializeContracts and
        /// InitializeTraderID rely on that order.
        /// </summary>
        public List<Instrument> GetInstrumentList()
        {
            List<Instrument> instList = new List<Instrument>();
            foreach (Instrument inst in Strategy.Instruments)
            {
                instList.Add(inst);
            }
            return instList;
        }

        /// <summary>
        /// Product title is the text before the first digit: "rb2405" gives "rb". A symbol with no
        /// digit, or one starting with a digit like "510050", is returned whole.
        /// </summary>
        public string GetInstrumentTitle(string instrumentID)
        {
            var digits = "0123456789";
            int index = instrumentID.IndexOfAny(digits.ToCharArray());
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
        /// Writes to the console, prefixed with Clock time and strategy name.
        /// </summary>
        public void Print(string msg)
        {
            StringBuilder prefix = new StringBuilder();
            prefix.Append(Clock.Now + " " + this.TraderID.StrategyName +":");
            prefix.Append(msg);
            Console.WriteLine(prefix.ToString());
        }

        /// <summary>
        /// Returns up to the three newest messages, newest first, one per line; empty when there
        /// are none.
        /// </summary>
        public string LastErrorMsgs
        {
            get
            {
                int showNum = 3;
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < showNum; i++)
                {
                    if (this.ErrorMsgs.Count - 1 - i < 0)
                        break;
                    sb.AppendLine(this.ErrorMsgs[this.ErrorMsgs.Count - 1 - i]);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// accountID must be numeric text, since int.Parse runs before either record is made. Each
        /// message goes both to the shared error queue and to this trader's list.
        /// </summary>
        public void EmitErrorMsg(string msg, ErrorLevelType errorLevel, string accountID)
        {
            SharedData.ErrorMsgQueue.Enqueue(new ErrorMessage(DateTime.Now, int.Parse(accountID), Environment.MachineName, this.TraderID.StrategyName, "Strategy", errorLevel, msg));
            ErrorMsgs.Add(DateTime.Now.ToString() + " [" + accountID + "] " + errorLevel + " : " +  msg);
        }

        /// <summary>
        /// Adds the folder at path to archive rarName through the external archiver, run hidden in
        /// rarPath; returns true once the process has exited, and can delete the source folder
        /// afterwards.
        /// </summary>
        public bool RAR(string path, string rarPath, string rarName, bool isDelOrignialPath = false)
        {
            bool ret = false;
            try
            {
                // Creates the source folder if it is missing, so the archiver and the later delete
                // both find it.
                Directory.CreateDirectory(path);

                string arguments;
                // The source path is made absolute because the process starts in rarPath; a
                // relative rarName is therefore placed in rarPath.
                string sourcePath = "\"" + Path.GetFullPath(path) + "\"";
                //参数格式：rar a -ep1 -r e:\dir e:\dir 即把文件目录压缩到指定目录的压缩文件中，如d:\ddd下的所有文件压缩到d:\abcd\ddd.rar中
                //a是指添加到压缩文件里
                //-ep1是相对路径
                //-r递归下级目录
                arguments = string.Format("a {0} {1} -ep1 -o+ -inul -r -ibck", "\"" + rarName + "\"", sourcePath);

                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = "WinRAR.exe";
                psi.Arguments = arguments;
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                psi.WorkingDirectory = rarPath;

                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo = psi;
                p.Start();
                p.WaitForExit();
                if (p.HasExited == true)
                {
                    ret = true;
                }
                p.Close();

                // The source folder is deleted only after the process has exited.
                if (isDelOrignialPath)
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    di.Delete(true);

                }


            }
            catch (Exception e)
            {
                throw e;
            }
            return ret;

        }

        /// <summary>
        /// Extracts rarName into path through the same external archiver, run hidden in rarPath,
        /// and returns true once the process has exited.
        /// </summary>
        public bool UnRAR(string path, string rarPath, string rarName)
        {
            bool ret = false;
            try
            {
                Directory.CreateDirectory(path);

                string arguments;
                //x是直接解压缩[-y]是在解压缩时用[-y]参数，所有的询问动作都自动回答为[是]而继续工作
                //如：UnRAR x d:\ddd\ddd.rar e:\dir\
                arguments = string.Format("x {0} {1} -y", "\"" + rarName + "\"", "\"" + path + "\"");

                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();

                psi.FileName = "WinRAR.exe";
                psi.Arguments = arguments;
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                psi.WorkingDirectory = rarPath;

                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo = psi;
                p.Start();
                p.WaitForExit();
                if (p.HasExited == true)
                {
                    ret = true;
                }
                p.Close();
            }
            catch (Exception e)
            {
                throw e;
            }

            return ret;

        }

        /// <summary>
        /// Reads a non-public instance field by name via reflection; Type.GetField searches only
        /// the runtime type, so private fields of base classes are not found.
        /// </summary>
        public static T GetPrivateField<T>(object instance, string fieldname)
        {
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            Type type = instance.GetType();
            FieldInfo field = type.GetField(fieldname, bindingFlags);
            return (T)field.GetValue(instance);
        }

        /// <summary>
        /// Returns 1 when a contract's ask is within CLOSE_TO_LIMIT_TICKNUMBER ticks of its upper
        /// limit, -1 when its bid is that close to the lower limit, and 0 otherwise. Contracts are
        /// checked in list order and the first hit decides, with the upper limit tested first.
        /// </summary>
        public int CalCloseToLimitStatus()
        {
            foreach (Contract contract in this.Contracts)
            {
                var inst = contract.Instrument;
                var distance = contract.Instrument.TickSize * this.TraderParam.CLOSE_TO_LIMIT_TICKNUMBER;
                // Only quotes whose tick is a MyTick carry limit prices; contracts with any other
                // tick type are skipped.
                var myTick = inst.Quote.Tick as MyTick;
                if (myTick != null)
                {
                    // Example: tick 1 with a 3-tick setting gives distance 3; upper limit 4000 and
                    // ask 3997 leave a 3-point gap, 3 <= 3, so the method returns 1.
                    if ((myTick.UpperLimitPrice - inst.Quote.Ask) <= distance)
                    {
                        return 1;
                    }
                    if ((inst.Quote.Bid - myTick.LowerLimitPrice) <= distance)
                    {
                        return -1;
                    }
                }

            }
            return 0;

        }

        #endregion
    }

}
