/*
 * A Windows Forms panel for one GeneralTrader. It shows and edits the trader's parameters, lets
 * the user inspect contracts, start or stop the strategy, and hand-edit grid lot limits across
 * accounts. The constructor binds the Trader and starts a repeating timer whose Elapsed handler
 * refreshes the window title, the account status label and, when the monitor tab is open, the
 * monitor text. Buttons call into Trader and SubTrader methods, usually after a MessageBox
 * confirmation, log through PrintPanelMsg, and then refresh the grid view. ClosePanel must clear
 * isManualClose before Close so that FormClosing skips its confirmation prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Timers;

using OpenQuant.API;
using DrameTro.OQ.Common;
using DrameTro.OQ.StrategyBase;
using DrameTro.OQ.Pairs;
using System.Collections.Concurrent;
namespace DrameTro.OQ.GSP
{
    public partial class GeneralTraderPanel : Form
    {
        #region private field
        private IContainer components = null;
        /// <summary>
        /// True by default, so a close started by the user asks for confirmation; ClosePanel sets
        /// it to false to close from code without the prompt.
        /// </summary>
        protected bool isManualClose = true;

        //Memory leak Test 
        private int testWorkingOrderDicCount = 0;
        private List<string> MemoryTestList = new List<string>();

        private bool isStartSendCancelTest = false;
        private int sendCancelTestTotalNumber = 0;
        private int sendCancelTestOrderCount = 0;
        private int sendCancelTestTickCount = 0;
        #endregion //private field


        #region Constructor

        public GeneralTraderPanel()
        {
            InitializeComponent();
        }

        //for cross-thread operation not valid:Control
        //http://stackoverflow.com/questions/10775367/cross-thread-operation-not-valid-control-textbox1-accessed-from-a-thread-othe
        public GeneralTraderPanel(GeneralTrader trader)
        {
            // The send/cancel test's quote handler still writes to controls from the quote thread,
            // so the cross-thread check is switched off for the whole process, not just this form.
            Control.CheckForIllegalCrossThreadCalls = false;
            //trader init within startegy -> new GeneralTraderPanel(this)
            Trader = trader;

            // Starts at 5000 ms; numericUpDownRefreshInterval_ValueChanged replaces this interval
            // later.
            timerAutoUpdateMsg = new System.Timers.Timer(5000); 
            timerAutoUpdateMsg.Elapsed += timerAutoUpdateMsg_Elapsed;
            // Once the form has a handle, Elapsed is raised on its UI thread.
            timerAutoUpdateMsg.SynchronizingObject = this;
            timerAutoUpdateMsg.AutoReset = true; //sets whether the timer should raise the Elapsed event each time the interval elapses or only after the first time
            timerAutoUpdateMsg.Enabled = true;
            
            // The designer controls are created only here, after the timer has been enabled; the
            // Elapsed handler writes to those controls, and its first tick is 5 seconds away.
            InitializeComponent();

            this.Text = Trader.TraderID.StrategyName;
            // Lists the contract symbols joined by underscores, e.g. two legs give "A_B", followed
            // by the version, start time and load-file flag on separate lines.
            labelVersion.Text = "合约:" + string.Join("_",Trader.Contracts.List.ConvertAll(c=>c.Symbol)) + "\r\n" +
                "Version:" + Trader.TraderID.Version + "\r\n" +
                 "StartTime:" + Trader.StrategyStartTime + "\r\n" +
                 "LoadFile:" + Trader.IsLoadFile;

            // The property grids are bound to the trader's live parameter objects, so edits made
            // in them change TraderParam and PairParam directly.
            this.propertyGridTraderParam.SelectedObject = trader.TraderParam;
            this.propertyGridPairParam.SelectedObject = trader.PairParam;
            this.textBoxRepeatGridNumber.Text = trader.TraderParam.GRID_SET_LOTS_REPEAT_PERIOD.ToString();


            // The combo is filled from the strategy's instruments, but the selection handler looks
            // the symbol up in Trader.Contracts, so both must use the same symbols.
            foreach (Instrument inst in trader.Strategy.Instruments)
            {
                this.comboBoxSelectContract.Items.Add(inst.Symbol);
            }

            splitContainerDown.Panel1Collapsed = true;
        }

        #endregion //Constructor

        #region Method: Event Handlers
        private void ArbiPanel_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Stops the timer before closing so that no tick runs against a closing form, and clears
        /// isManualClose so FormClosing lets the close through without asking.
        /// </summary>
        public virtual void ClosePanel()
        {
            this.isManualClose = false;
            this.timerAutoUpdateMsg.Enabled = false;
            this.Close();
        }
        private void ArbiPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user (isManualClose still true) shows the OK/Cancel box;
            // choosing Cancel sets e.Cancel and keeps the form open.
            if (isManualClose)
            {
                DialogResult res = MessageBox.Show("确定关闭", "返回值 确定1 取消2", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if (res == DialogResult.OK)
                {
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }

        }

        private void SaveDefaultParam()
        {
            var dr = System.Windows.Forms.MessageBox.Show("保存为品种默认参数将覆盖品种原有设置,包括TraderParam,PairParam和AccInfo,是否保存?", ""
                , System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning);
            if (dr == DialogResult.OK)
            {
                // Runs only after the user confirms the overwrite warning; the plain save button
                // calls SaveTraderFile with no argument instead.
                this.Trader.SaveTraderFile(true);
            }
        }
        /// <summary>
        /// Compares the live parameters with the default parameter file and prints one report to
        /// the panel: TraderParam, PairParam, then every sub-trader's AccInfo, followed by a
        /// one-line summary of the three results.
        /// </summary>
        private void CheckDefaultParam()
        {
            var defultfilepath = Trader.TraderID.FilePath + "/" + Trader.TraderID.StrategyType + "_" + Trader.TraderID.InstrumentTitle + ".param";

            // If no file exists at this path, the user gets a message box and nothing is printed
            // to the panel.
            if (!System.IO.File.Exists(defultfilepath))
            {
                System.Windows.Forms.MessageBox.Show("品种默认参数不存在,无法核对,默认参数文件:" + defultfilepath);
                return;
            }

            // The file is read as XML into a GeneralTraderData. In every comparison below, the
            // live value comes first and the value from the file second.
            var traderDataToCheck = Utility.Xml2Obj<GeneralTraderData>(Utility.ReadFile(defultfilepath));
            var paraToCheck = traderDataToCheck.TraderParam;
            var pairparaToCheck = traderDataToCheck.PairParam;
            
            StringBuilder msgSb = new StringBuilder();
            msgSb.AppendLine("===核对默认参数Part1:TraderParam and PairParam===");
            string msg = "";
            // CompareParamProperties returns whether the properties match and writes its report
            // into msg; msg is reused for each call, so it is appended right after each one.
            var checkTraderParamResult = Trader.CompareParamProperties<TraderParam>(this.Trader.TraderParam, paraToCheck, out msg);
            msgSb.AppendLine(msg);
            var checkPairParamResult = Trader.CompareParamProperties<PairParam>(this.Trader.PairParam, pairparaToCheck, out msg);
            msgSb.AppendLine(msg);

            msgSb.AppendLine("===核对默认参数Part2:AccInfo===");
            bool isAccInfoSame = true;
            // Saved AccInfos are matched to live sub-traders by AccountID. Only the first saved
            // entry with a given ID is used, and saved accounts that have no live sub-trader are
            // not reported.
            var savedAccInfos = traderDataToCheck.SubTraders.SubTraders.Select(t=>t.AccInfo).ToList();
            foreach (SubTrader t in Trader.SubTraders)
            {
                bool isSame = true;
                var accInfoRead = t.AccInfo;
                var accInfoToCheck = savedAccInfos.Where(info => info.AccountID == t.AccountID).FirstOrDefault();
                if (accInfoToCheck != null)
                {
                    // When a saved entry exists, only these eight AccountInfo properties are
                    // compared, passed to CompareParamProperties by name.
                    string[] simpleCheckList = { "IsOnlyClose", "NetSide", "MaxLotsTotal", "MaxLotsPerPair",
                                                   "TwoEndsMode","MinAccAvailable","GridLotsLimit","IsOnlyCloseLots"};
                    isSame = Trader.CompareParamProperties<AccountInfo>(accInfoRead, accInfoToCheck, out msg, simpleCheckList);
                    msgSb.AppendLine(string.Format("[{0}] 有AccInfo默认参数,{1}", t.AccountID, msg));

                }
                else
                {
                    // Without a saved entry, four account limits are checked against their
                    // TraderParam counterparts. Each mismatch adds a tab-separated line of name,
                    // live value and TraderParam value, e.g. "MaxLotsTotal 20 10".
                    msgSb.AppendLine(string.Format("[{0}] 无AccInfo默认参数,改为和TraderParam比较",t.AccountID));
                    if (accInfoRead.MaxLotsTotal != Trader.TraderParam.MAX_LOTS_TOTAL)
                    {
                        msgSb.AppendLine(string.Format("{0}\t{1}\t{2}", "MaxLotsTotal", accInfoRead.MaxLotsTotal, Trader.TraderParam.MAX_LOTS_TOTAL));
                        isSame = false;

                    }
                    if (accInfoRead.MaxLotsPerPair != Trader.TraderParam.MAX_LOTS_PER_PAIR)
                    {
                        msgSb.AppendLine(string.Format("{0}\t{1}\t{2}", "MaxLotsPerPair", accInfoRead.MaxLotsPerPair, Trader.TraderParam.MAX_LOTS_PER_PAIR));
                        isSame = false;
                    }
                    if (accInfoRead.TwoEndsMode != Trader.TraderParam.TWO_ENDS_MODE)
                    {
                        msgSb.AppendLine(string.Format("{0}\t{1}\t{2}", "TwoEndsMode", accInfoRead.TwoEndsMode, Trader.TraderParam.TWO_ENDS_MODE));
                        isSame = false;
                    }
                    if (accInfoRead.MinAccAvailable != Trader.TraderParam.MIN_ACCOUNT_AVAILABLE)
                    {
                        msgSb.AppendLine(string.Format("{0}\t{1}\t{2}", "MinAccAvailable", accInfoRead.MinAccAvailable, Trader.TraderParam.MIN_ACCOUNT_AVAILABLE));
                        isSame = false;

                    }
                }
                // Accumulated with AND, so one mismatched account makes the summary false; with no
                // sub-traders it stays true.
                isAccInfoSame &= isSame;
            }
            msgSb.AppendLine(string.Format("总结: TraderParam核对 {0} ,PairParam核对 {1} ,AccInfo核对 {2} ",
                checkTraderParamResult, checkPairParamResult, isAccInfoSame));
            this.PrintPanelMsg("\r\n" + msgSb.ToString());
        }

        private void buttonValidateParam_Click(object sender, EventArgs e)
        {
            CheckDefaultParam();
        }

        private void buttonSaveAsDefaultParam_Click(object sender, EventArgs e)
        {
            SaveDefaultParam();
        }

        /// <summary>
        /// The selected symbol picks the Contract shown in the property grid, and edits in that
        /// grid act on the Contract object itself.
        /// </summary>
        private void comboBoxSelectContract_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectVal = (string)comboBoxSelectContract.SelectedItem;
            Contract selectC = Trader.Contracts[selectVal];
            this.propertyGridContract.SelectedObject = selectC;

        }
        private void buttonSaveStrategyLog_Click(object sender, EventArgs e)
        {
            this.Trader.SaveStrategyLogToFile();

        }

        private void buttonCheckConfig_Click(object sender, EventArgs e)
        {

        }
        private void buttonStartStrategy_Click(object sender, EventArgs e)
        {
            // The start button is disabled only when StartStrategy reports success, so a failed
            // start can be retried. The refresh and position check below run in either case by
            // calling their click handlers directly.
            if (this.Trader.StartStrategy())
            {
                this.buttonStartStrategy.Enabled = false;
            }
            this.buttonRefreshGridsAndPairs_Click(sender, e);
            this.buttonCheckContractPosWithProvider_Click(sender, e);


            if (this.Trader.TraderParam.StopLossEnable)
            {
                PrintPanelMsg("当前启用了保护止损,StopLossSpread=" + this.Trader.TraderParam.StopLossSpread);
            }
            
        }
        private void buttonStopStrategy_Click(object sender, EventArgs e)
        {
            this.Trader.StopStrategy();
        }
        /// <summary>
        /// Calls ProcessPendingPair on every sub-trader's Pairs, one after another.
        /// </summary>
        private void buttonResendAllWaitSetupPair_Click(object sender, EventArgs e)
        {
            foreach (var subTrader in Trader.SubTraders)
            {
                subTrader.Pairs.ProcessPendingPair();
            }
        }
        private void buttonSaveTradeData_Click(object sender, EventArgs e)
        {
            this.Trader.SaveTraderFile();
        }
        /// <summary>
        /// SynchronizingObject makes this run on the form's UI thread, and AutoReset repeats it
        /// every interval. It is virtual, so a derived panel can replace the refresh.
        /// </summary>
        protected virtual void timerAutoUpdateMsg_Elapsed(object sender, ElapsedEventArgs e)
        {
            #region UpdateMonitorMsg
            try
            {
                // Before the strategy starts, only the title is set (name, contract count, account
                // IDs), and all status and monitor updates are skipped.
                if (!Trader.IsStarted)             
                {
                    this.Text = Trader.TraderID.StrategyName + "(" + Trader.Contracts.Count + ")  [" + this.Trader.SubTraders.AccountIDs + "] 未启动! ";
                    return;
                }
               
                // Setting Checked raises CheckedChanged only when the value changes, and that
                // handler writes the same value back to the strategy, so the two never loop.
                this.checkBoxIsOrderRejected.Checked = Trader.Strategy.IsOrderRejected;
                // True only when every sub-trader is disabled, and also true when there are none.
                // Setting the checkbox to true can fire its CheckedChanged handler, which then
                // finds nothing to disable and just refreshes the AccInfo view.
                bool isAllTradeDisable = true;
                foreach (var t in this.Trader.SubTraders)
                {
                    if (!t.AccInfo.IsTradeDisable)
                    {
                        isAllTradeDisable = false;
                        break;
                    }
                }
                this.checkBoxIsAllTradeDisable.Checked = isAllTradeDisable;

                string priceFormat = this.Trader.FirstLegContract.Instrument.PriceFormat;
                // The spread shown is the midpoint of the latest buy and sell spreads, e.g. 10 and
                // 12 give 11, formatted with the first leg's price format. It shows "NA" if either
                // series is empty, and the stop-loss shows "NA" unless enabled.
                string spreadStatus = string.Format("价差:{0} 止损:{1}", (Trader.BuySpread.Count > 0 && Trader.SellSpread.Count > 0 ? ((Trader.BuySpread.Last + Trader.SellSpread.Last) / 2).ToString(priceFormat) : "NA"), (Trader.TraderParam.StopLossEnable) ? Trader.TraderParam.StopLossSpread.ToString(priceFormat) : "NA");

                string accountStatus = "";
                int accountNumberTotal = Trader.SubTraders.Count;
                // Picks accounts flagged UnTradeable, TradeDisable or OnlyClose, ordered by alias.
                // The query is lazy, so Count() and ToList() each run the filter and sort again.
                var accountWithStatusChanged = Trader.SubTraders.Where(t => (t.AccInfo.IsUnTradeable || t.AccInfo.IsTradeDisable || t.AccInfo.IsOnlyClose)).OrderBy(t => t.AccInfo.Alias);
                if (accountWithStatusChanged.Count() > 0)
                {
                    // Each flagged account becomes "[ID" plus only its own flags and "]", e.g.
                    // "[A1 DIS ONC]".
                    accountStatus = string.Join(" ", accountWithStatusChanged.ToList().ConvertAll(t => "[" + t.AccountID + (t.AccInfo.IsUnTradeable ? " UNT" : "") + (t.AccInfo.IsTradeDisable ? " DIS" : "") + (t.AccInfo.IsOnlyClose ? " ONC" : "") + "]"));
                    this.labelAccountStatus.Text = string.Format("[存在{0}个账户状态需关注DIS/ONC/UNT][{1}]", accountWithStatusChanged.Count(), spreadStatus);
                    this.labelAccountStatus.ForeColor = Color.Red;
                }
                else
                {
                    accountStatus = string.Format("[所有{0}个账户状态正常][{1}]", accountNumberTotal, spreadStatus);
                    this.labelAccountStatus.Text = accountStatus;
                    this.labelAccountStatus.ForeColor = Color.Black;
                }

                // The title carries either the flagged-account list or the all-normal summary
                // built above.
                this.Text = string.Format("{0} ({1}腿) {2}", Trader.TraderID.StrategyName, Trader.Contracts.Count,accountStatus);

                // The monitor text is rebuilt only while the tab named "tabPageMonitor" is
                // selected.
                if (tabControlMain.SelectedTab.Name == "tabPageMonitor")
                {
                    UpdateMonitorMsg();
                }
            }
            catch(Exception ex)
            {
                // Exceptions are caught and printed so that one failed tick does not stop later
                // ticks.
                Trader.Print("timerAutoUpdateMsg_Elapsed Error: "+ex.ToString());
            }

            #endregion


        }

     
        /// <summary>
        /// Builds the whole monitor text in one StringBuilder and replaces the textbox content at
        /// once. Checkboxes turn the status, time, contract and order sections on or off; the error
        /// section is always included.
        /// </summary>
        private void UpdateMonitorMsg()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("----------" + Clock.Now + "------------");

            // Sorted once and reused by the status, statistic and time sections, so rows appear in
            // the same order in each.
            var sortedSubTraders = GetSortedSubTraders();
            if (checkBoxShowStatus.Checked)
            {

                sb.AppendLine("===GeneralTrader===");
                sb.AppendLine(Trader.GetTraderStatusInfo());

                sb.AppendLine("===SubTrader===");
                // The first sub-trader is called once with true ahead of the per-account rows, so
                // this section needs at least one sub-trader; the contracts section indexes
                // Contracts[0] the same way.
                sb.AppendLine(Trader.SubTraders[0].StatusToString(true));
                foreach (SubTrader t in sortedSubTraders)
                {
                    sb.AppendLine(t.StatusToString());
                }
                sb.AppendLine("-------");
                sb.AppendLine(Trader.SubTraders[0].StatisticToString(true));
                foreach (SubTrader t in sortedSubTraders)
                {
                    sb.AppendLine(t.StatisticToString());
                }
            }
            if (checkBoxShowTime.Checked)
            {
                sb.AppendLine("===TraderTime===");
                sb.AppendLine(Trader.SubTraders[0].TimeToString(true));
                foreach (SubTrader t in sortedSubTraders)
                {
                    sb.AppendLine(t.TimeToString());
                }
            }
            sb.AppendLine("===LastErrorMsgs===");
            sb.AppendLine(Trader.LastErrorMsgs);

            if (this.checkBoxShowContract.Checked)
            {
                sb.AppendLine("===Contracts===");
                sb.AppendLine(Trader.Contracts[0].TitleToString());
                foreach (Contract c in Trader.Contracts)
                {
                    sb.AppendLine(c.ToString());
                }
            }

            if (checkBoxShowOrderDic.Checked)
            {
                sb.AppendLine("===OrderDic===");

                foreach (Contract c in Trader.Contracts)
                {
                    sb.AppendLine("#" + c.Symbol);
                    sb.AppendLine(c.OrderDicToString());
                }



                sb.AppendLine("===WorkingOrder===");



                // Only the Order keys of the two working-order dictionaries are used, giving one
                // line per order: account, symbol, side, price, quantity and time.
                foreach (var v in HFStrategyBase.WorkingBuyOrderDic)
                {
                    Order O = v.Key;
                    sb.AppendLine(string.Format("{0} {1} {2} {3} {4} {5}", O.Account, O.Instrument.Symbol, O.Side, O.Price, O.Qty, O.DateTime));
                }

                foreach (var v in HFStrategyBase.WorkingSellOrderDic)
                {
                    Order O = v.Key;
                    sb.AppendLine(string.Format("{0} {1} {2} {3} {4} {5}", O.Account, O.Instrument.Symbol, O.Side, O.Price, O.Qty, O.DateTime));
                }
            }


            textBoxMonitorMsg.Text = sb.ToString();
        }
        private void checkBoxAutoUpdateMsg_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox starts and stops the refresh timer directly.
            timerAutoUpdateMsg.Enabled = checkBoxAutoUpdateMsg.Checked;
        }

        private void numericUpDownRefreshInterval_ValueChanged(object sender, EventArgs e)
        {
            // The control holds seconds, e.g. 3 becomes 3000 ms for the following ticks.
            timerAutoUpdateMsg.Interval = ((int)numericUpDownRefreshInterval.Value) * 1000;
        }

        private void checkBoxIsTradeDisable_CheckedChanged(object sender, EventArgs e)
        {

        }



        private void checkBoxIsOrderRejected_CheckedChanged(object sender, EventArgs e)
        {
            Trader.Strategy.IsOrderRejected = checkBoxIsOrderRejected.Checked;
        }

        /// <summary>
        /// Only checking the box acts; unchecking it leaves the accounts as they are. Each
        /// still-enabled sub-trader is disabled and logged, and the AccInfo view is refreshed even
        /// when nothing needed changing.
        /// </summary>
        private void checkBoxIsAllTradeDisable_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxIsAllTradeDisable.Checked)
            {
                var nonDisableTraders = Trader.SubTraders.Where(t => !t.AccInfo.IsTradeDisable).ToList();
                if (nonDisableTraders.Count > 0)
                {
                    foreach (var t in nonDisableTraders)
                    {
                        t.AccInfo.IsTradeDisable = true;
                        this.PrintPanelMsg(t.AccountID + "设置为TradeDisable");
                    }
                    this.PrintPanelMsg("已将所有账号设置为TradeDisable");
                }
                this.RefreshAccInfos();
            }
        }

        /// <summary>
        /// Runs the per-account grid health check first (its result is only logged), then
        /// recalculates benches and sorts the setup pairs, then compares contract positions.
        /// </summary>
        private void buttonCheckGrid_Click(object sender, EventArgs e)
        {
            PrintPanelMsg("====CheckGrid====");
            this.IsGridHealthyInEachSubTrader();
            this.ReCalcGridBenchAndSortSetupPairs(); 
            this.buttonCheckContractPosWithProvider_Click(sender,e); //all subTraders manager pairs together
        }

        private void ReCalcGridBenchAndSortSetupPairs()
        {
            foreach (var subTrader in this.Trader.SubTraders)
            {
                var oldGridBench = subTrader.Grids.GridBench;
                var newGridBench = subTrader.Grids.ReCalcGridBench();
                // The new bench is assigned and logged only when it differs, but setup pairs are
                // sorted for every sub-trader either way.
                if (oldGridBench != newGridBench)
                {
                    subTrader.Grids.GridBench = newGridBench;
                    PrintPanelMsg(string.Format("[{0}]重新设置GridBench={1}", subTrader.AccountID,newGridBench),hasTimeTag:false);
 
                }
                subTrader.Pairs.SortSetupPairs();
            }
        }
        /// <summary>
        /// Checks every sub-trader without stopping at the first failure, so all problems are
        /// printed. It returns true only if all pass; the wrong-position and wrong-price
        /// dictionaries are not used here.
        /// </summary>
        private bool IsGridHealthyInEachSubTrader()
        {
            bool isCheck = true;
            foreach (var subTrader in this.Trader.SubTraders)
            {
                string checkDetailMsg;
                Dictionary<int, string> wrongPosDic;
                Dictionary<int, string> wrongPrice;
                bool oneCheck = subTrader.IsGridHealthy(out checkDetailMsg, out wrongPosDic, out wrongPrice);
                if (!oneCheck)
                {
                    isCheck = false;
                    PrintPanelMsg("[" + subTrader.AccountID + "] Grid检查错误:\r\n" + checkDetailMsg,hasTimeTag:false);
                }
                else
                {
                    PrintPanelMsg("[" + subTrader.AccountID + "] Grid检查正确",hasTimeTag:false);
                }
            }
            return isCheck;
        }
        /// <summary>
        /// Adds a Clock.Now prefix and a CRLF suffix by default, and AppendText adds the message at
        /// the end of the log box.
        /// </summary>
        public void PrintPanelMsg(string msg,bool hasTimeTag = true,bool hasReturn = true)
        {
            if (hasTimeTag) msg = Clock.Now + " " + msg;
            if (hasReturn) msg += "\r\n";
            this.textBoxPanelMsg.AppendText(msg);
        }

        private bool ValidateSetGridPropertyInput(out int upGridIndex, out int lowGridIndex, out int gridValue,out int gridInterval)
        {
            // The outs are preset because && short-circuits: once one parse fails, the later
            // TryParse calls never run. When the method returns false, the values must not be
            // used.
            upGridIndex = 0;
            lowGridIndex = 0;
            gridValue = 0;
            gridInterval = 0;
  
            // Both indexes are bounded by the grid count of the first sub-trader only. This
            // assumes every account has the same number of grids and at least one sub-trader
            // exists. gridInterval must not be negative, since the grids are stepped modulo
            // gridInterval+1.
            return int.TryParse(this.textBoxResetGridUpGridIndex.Text, out upGridIndex) && int.TryParse(this.textBoxResetGridLowGridIndex.Text, out lowGridIndex) && int.TryParse(this.textBoxResetGridValue.Text, out gridValue) && int.TryParse(this.textBoxResetGridValueInterval.Text, out gridInterval)
                && upGridIndex >= 0 && upGridIndex <= lowGridIndex && lowGridIndex < Trader.SubTraders[0].Grids.List.Count && gridInterval >= 0;
        }
        /// <summary>
        /// Sets one integer grid property over an index range for the selected account or for all
        /// accounts, after showing the values for confirmation.
        /// </summary>
        private void SetGridProperty(string propertyName)
        {
            if (this.comboBoxSelectSubGrid.SelectedItem == null) return;
            string accounts;
            string selectedSubGrid = this.comboBoxSelectSubGrid.SelectedItem.ToString();
            // "All" expands to the sorted account IDs joined by commas, which are split again
            // below; any other selection is used as a single account ID.
            if (selectedSubGrid == "All")
            {
                var subTraders = GetSortedSubTraders();
                accounts = string.Join(",", subTraders.ConvertAll(t => t.AccountID));
            }
            else
            {
                accounts = selectedSubGrid;
            }

            int upGridIndex, lowGridIndex, gridValue,gridInterval;
            if(!ValidateSetGridPropertyInput(out upGridIndex, out lowGridIndex, out gridValue,out gridInterval))
            {
                MessageBox.Show("参数输入有误,请检查");
                return;
            }
            string msg = string.Format("账号={0}\r\n属性={1} 值={2} UpGridIndex={3} LowGridIndex={4} 间隔={5}", accounts, propertyName, gridValue, upGridIndex, lowGridIndex,gridInterval);
            var dr = System.Windows.Forms.MessageBox.Show("设置Grid属性:\r\n" + msg, "请确认", System.Windows.Forms.MessageBoxButtons.OKCancel);
            if (dr == DialogResult.OK)
            {
                int count = 0;

                foreach (string account in accounts.Split(','))
                {
                    SubTrader subTrader = Trader.SubTraders[account];
                    int tempCount = 0;
                    // The start index shifts by one for each account, wrapping at gridInterval+1.
                    // Example: up=2, low=7, interval=1 gives the first account 2, 4, 6, the second
                    // 3, 5, 7, and the third 2, 4, 6 again.
                    for (int i = upGridIndex + (count++) % (gridInterval+1) ; i <= lowGridIndex; i++)
                    {
                        // tempCount counts grids from this account's start, so every
                        // (gridInterval+1)-th grid is set; with an interval of 0, every grid from
                        // up to low is set for every account.
                        if (tempCount++ % (gridInterval + 1) == 0)
                        {
                            subTrader.Grids[i].SetPublicProperty(propertyName, gridValue);
                        }
                    }

                    PrintPanelMsg(string.Format("[{0}]设置Grid属性完成:{1}", account, msg));
                }
                // The grid view is refreshed for the same selection the user picked.
                this.RefreshGridsAndPairs(selectedSubGrid);
            }
        }

        private void buttonResetLotsLimit_Click(object sender, EventArgs e)
        {
            SetGridProperty("GridLotsLimit");
        }

        private void buttonResetTPPoints_Click(object sender, EventArgs e)
        {
            SetGridProperty("TPPoints");
        }

        private void buttonResetDirection_Click(object sender, EventArgs e)
        {
            SetGridProperty("Direction");
        }


        /// <summary>
        /// Sets every grid of every account to that account's full AccInfo.GridLotsLimit; the value
        /// is not divided among the grids. AccountIDs is split on commas to get the individual
        /// accounts.
        /// </summary>
        private void buttonResetAllLotsLimitByAccountInfo_Click(object sender, EventArgs e)
        {
            string accounts = Trader.SubTraders.AccountIDs;
            var dr = MessageBox.Show("将根据AccInfo.GridLotsLimit重设所有账户的GridLotsLimit", "请确认", MessageBoxButtons.OKCancel);
            if (dr == DialogResult.OK)
            {
                foreach (string account in accounts.Split(','))
                {
                    var subTrader = Trader.SubTraders[account];
                    int lotsPerGrid = subTrader.AccInfo.GridLotsLimit;
                    for (int i = 0; i < subTrader.Grids.Count; i++)
                    {
                        subTrader.Grids[i].SetPublicProperty("GridLotsLimit", lotsPerGrid);
                    }
                    PrintPanelMsg(string.Format("[{0}]所有GridLotsLimit={1}", account, lotsPerGrid));
                }
                this.RefreshGridsAndPairs("All");
            }
        }



        /// <summary>
        /// Distributes each account's AccInfo.GridLotsLimit once over the given range. Invalid
        /// input silently does nothing.
        /// </summary>
        private void buttonResetCertainLotsLimitByAccountInfo_Click(object sender, EventArgs e)
        {
            int upGridIndex = 0, lowGridIndex =0;
            // As in SetGridProperty, both indexes must lie within the first sub-trader's grids.
            if (int.TryParse(this.textBoxResetGridUpGridIndex.Text, out upGridIndex) && int.TryParse(this.textBoxResetGridLowGridIndex.Text, out lowGridIndex)
                && upGridIndex >= 0 && lowGridIndex < Trader.SubTraders[0].Grids.List.Count)
            {
                var dr = MessageBox.Show(string.Format("将根据AccInfo.GridLotsLimit重设指定区间的GridLotsLimit（单次）,GridLotsLimit将平均分配在指定区域\r\n upGrid:{0},lowGrid:{1}",upGridIndex,lowGridIndex), "请确认", MessageBoxButtons.OKCancel);
                if (dr == DialogResult.OK)
                {
                    SetAllAccountLotsToGrid(upGridIndex, lowGridIndex);
                    this.RefreshGridsAndPairs("All");
                }
            }
          
        }
        private void buttonResetCertainLotsLimitByAccountInfoRepeatly_Click(object sender, EventArgs e)
        {
            int upGridIndex = 0, lowGridIndex = 0,repeatPeriod = 0;
            if(int.TryParse(textBoxRepeatGridNumber.Text,out repeatPeriod))
            {
                   // The repeat period is stored into TraderParam whenever it parses, before the
                   // range checks and the confirmation.
                   Trader.TraderParam.GRID_SET_LOTS_REPEAT_PERIOD = repeatPeriod;
            }
            if (int.TryParse(this.textBoxResetGridUpGridIndex.Text, out upGridIndex) && int.TryParse(this.textBoxResetGridLowGridIndex.Text, out lowGridIndex) && int.TryParse(this.textBoxRepeatGridNumber.Text, out repeatPeriod) && repeatPeriod > 0
                && upGridIndex >= 0 && lowGridIndex < Trader.SubTraders[0].Grids.List.Count)
            {
                var dr = MessageBox.Show(string.Format("将根据AccInfo.GridLotsLimit重设指定区间的GridLotsLimit（重复）,GridLotsLimit将平均分配在指定区域\r\n upGrid:{0},lowGrid:{1},repeatPreiod:{2}", upGridIndex, lowGridIndex,repeatPeriod), "请确认", MessageBoxButtons.OKCancel);
                if (dr == DialogResult.OK)
                {
                    // Splits the range into consecutive blocks of repeatPeriod grids. Example:
                    // up=0, low=9, period=4 gives blocks 0-3 and 4-7; grids 8-9 are left out
                    // because 8+3 > 9.
                    for(int startGridIndex = upGridIndex;startGridIndex+repeatPeriod-1 <= lowGridIndex;startGridIndex+=repeatPeriod)
                    {
                        SetAllAccountLotsToGrid(startGridIndex, startGridIndex+repeatPeriod-1);
                    }
                    this.RefreshGridsAndPairs("All");
                }
            }
        }


        /// <summary>
        /// Works in phases that each cover every account before the next starts: zero the range,
        /// distribute lots, verify sums, move long and short pairs, then check for oversized grids.
        /// </summary>
        private void SetAllAccountLotsToGrid(int upGridIndex, int lowGridIndex)
        {
            PrintPanelMsg(string.Format("开始GridLots分配,upGridIndex:{0},lowGridIndex:{1}", upGridIndex, lowGridIndex));
            // The range is zeroed in every account before any account gets lots, so the += below
            // adds to clean values. Grids are matched here by their Index property.
            foreach (SubTrader subTrader in GetSortedSubTraders())
            {
                foreach (var g in subTrader.Grids.List)
                {
                    if (g.Index >= upGridIndex && g.Index <= lowGridIndex)
                    {
                        g.GridLotsLimit = 0;
                    }
                }
            }


            // Accounts are handled in ascending order of AccInfo.GridLotsLimit.
            var sortedSubTraders = Trader.SubTraders.OrderBy(t => t.AccInfo.GridLotsLimit).ToList(); ;
            foreach (SubTrader subTrader in sortedSubTraders)
            {

                // The number of grids in the range. Example: up=2, low=5 gives 4.
                int gridCount = lowGridIndex - upGridIndex + 1;
                int lotsPerGrid = 0;
                // An even share is given only when the limit exceeds the grid count. Example: 10
                // lots over 4 grids gives 2 each with remainder 2; 4 lots over 4 grids gives share
                // 0 and remainder 4.
                if (subTrader.AccInfo.GridLotsLimit > gridCount)
                {
                    lotsPerGrid = (int)Math.Floor((double)subTrader.AccInfo.GridLotsLimit / gridCount);//minimal lotsPerGrid = 1
                }
                int lotsRemainder = subTrader.AccInfo.GridLotsLimit - lotsPerGrid * gridCount;

             

                PrintPanelMsg(string.Format("SubTrader[{0}]{1} {2} {3}", subTrader.AccountID, subTrader.AccInfo.GridLotsLimit, lotsPerGrid, lotsRemainder));
                // The remainder goes to SetLotsToGrid2 before the even share is added.
                if (lotsRemainder > 0)
                {
                    SetLotsToGrid2(subTrader.Grids.List, upGridIndex, lowGridIndex, lotsRemainder, "0");
                }
                // Here grids are indexed by their position in the list, while the zeroing step
                // matched g.Index; both reach the same grids only when position equals Index.
                for (int i = upGridIndex; i <= lowGridIndex; i++)
                {
                    subTrader.Grids.List[i].GridLotsLimit += lotsPerGrid;
                }

         
            }
            // Sums the range for each account and compares it with AccInfo.GridLotsLimit. A
            // mismatch is only logged; nothing is reverted.
            foreach (SubTrader subTrader in GetSortedSubTraders())
            {
                var gridLotsSum = subTrader.Grids.List.Where(g => g.Index >= upGridIndex && g.Index <= lowGridIndex).Sum(g => g.GridLotsLimit);
                if (gridLotsSum != subTrader.AccInfo.GridLotsLimit)
                {
                    PrintPanelMsg(string.Format("[{0}]GridLots分配出现问题,upGridIndex:{1},lowGridIndex:{2},gridLotsSum:{3},accInfo.GridLotsLimit:{4}", subTrader.AccountID, upGridIndex, lowGridIndex, gridLotsSum, subTrader.AccInfo.GridLotsLimit));
                }
            }
            // Pairs are moved only after every account's lots are settled, long side before short
            // side.
            foreach (SubTrader subTrader in GetSortedSubTraders())
            {
                MovePairsToGrid(subTrader, upGridIndex, lowGridIndex, PositionSide.Long);
                MovePairsToGrid(subTrader, upGridIndex, lowGridIndex, PositionSide.Short);
               
            }
            // Oversized grids are checked only after all accounts have had their pairs moved.
            foreach (SubTrader subTrader in GetSortedSubTraders())
            {
                CheckOverSizeGrid(subTrader, upGridIndex, lowGridIndex, PositionSide.Long);
                CheckOverSizeGrid(subTrader, upGridIndex, lowGridIndex, PositionSide.Short);
            }

           
        }
        #endregion //Method: Event Handlers
    }
}
