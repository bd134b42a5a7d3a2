/*
 * Event handlers for the trader panel's tool buttons. They cancel working orders, rescale each
 * account's lot limits, save and print pair lists, hedge a sub-trader's open pairs by lots, toggle
 * OnlyClose, reload trading-time tables and change the first-leg contract. The send/cancel test
 * spans three handlers that share the start flag and counters. The button arms it and subscribes
 * to quotes, each sampled quote sends one far-from-market buy order, and that order's New report
 * starts a delayed cancel. A stop request only clears the flag, and the quote handler unsubscribes
 * on its next call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using OpenQuant.API;
using OpenQuant.API.Plugins;
using DrameTro.OQ.Share;
using System.Threading;
using System.Data.SqlClient;
using System.Collections.Concurrent;
using DrameTro.OQ.Pairs;

namespace DrameTro.OQ.GSP
{
    #region 各个小工具
    public partial class GeneralTraderPanel : Form
    {
        #region 例.PrintOnPanel

        /// <summary>
        /// Delegate type for calling a named method on a control with a variable argument list and
        /// getting an object back.
        /// </summary>
        private delegate object CallMethodCallback(Control control, string method, params object[] args);

        #endregion

        #region 例.PrintOnGrid

        /// <summary>
        /// Holds one grid row for display: Index and EntrySpread are numeric, and every other field
        /// is kept as preformatted text.
        /// </summary>
        private class GridInfo
        {
            public int Index { get; set; }
            public double EntrySpread { get; set; }
            public string Direction { get; set; }
            public string GridLotsLimit { get; set; }
            public string TPPoints { get; set; }
            public string LongLots { get; set; }
            public string ShortLots { get; set; }
            public string PendingLost { get; set; }
        }

        #endregion

        #region 撤销所有未成交订单
        /// <summary>
        /// Walks every order of the strategy, not just one sub-trader's, and leaves filled,
        /// cancelled or rejected orders alone.
        /// </summary>
        private void buttonCancelAllOrder_Click(object sender, EventArgs e)
        {
            foreach (var o in this.Trader.Strategy.Orders)
            {
                // Orders still working (PendingNew, New or PartiallyFilled) are cancelled. The
                // cancel time is stamped first so anything reading LastCancelTime sees it when the
                // cancel goes out.
                if (o.Status == OrderStatus.New || o.Status == OrderStatus.PendingNew || o.Status == OrderStatus.PartiallyFilled)
                {
                    o.ExtraFields["LastCancelTime"] = Clock.Now;
                    o.Cancel();
                }
            }
        }
        #endregion

        #region 调整GridLotsLimit
        private void buttonAdjustGridLotsLimit_Click(object sender, EventArgs e)
        {
            double d = 0;
            // A zero divisor is refused together with non-numeric text, because the limit is
            // computed as Balance / divisor.
            if (!double.TryParse(this.textBoxAdjustGridLotsLimit.Text, out d) || d == 0)
            {
                PrintPanelMsg(String.Format("必须输入非零数字!!"), true, true);
                return;
            }
            if (MessageBox.Show(String.Format("根据各账号Balance,除数调整GridLotsLimit\r\nBalance请按上方Refesh按钮刷新,刷新后可以修改"), "请确认", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
            {
                // Balances are whatever AccInfo holds now, so they should be refreshed before this
                // runs, as the confirmation text says.
                var sts = this.GetSortedSubTraders();
                foreach (var t in sts)
                {
                    var acc = t.AccInfo;
                    // Limit = Balance / divisor, rounded to the nearest lot, e.g. 25,000 / 10,000
                    // = 2.5 → 2 (banker's rounding in Math.Round). A divisor of 0 is refused above.
                    var newLimit = (int)Math.Round(acc.Balance / d, 0);
                    PrintPanelMsg(string.Format("{0}\t{1}\t调整GridLotsLimit {2}->{3}", acc.AccountID, acc.Alias, acc.GridLotsLimit, newLimit), true, true);
                    acc.GridLotsLimit = newLimit;
                }
                RefreshAccInfos();
            }
        }
        #endregion

        #region 调整MaxLotsTotal
        /// <summary>
        /// Sets MaxLotsTotal = multiplier × the current GridLotsLimit, truncated toward zero, e.g.
        /// 2.5 × 3 = 7.5 → 7. Unlike the divisor above, zero is accepted, and running this after
        /// the GridLotsLimit adjustment uses the new limits.
        /// </summary>
        private void buttonAdjustMaxLotsTotal_Click(object sender, EventArgs e)
        {
            double d = 0;
            if (!double.TryParse(this.textBoxAdjustMaxLotsTotal.Text, out d))
            {
                PrintPanelMsg(String.Format("必须输入数字!!"), true, true);
                return;
            }
            if (MessageBox.Show(String.Format("根据各账号GridLotsLimit,乘数调整MaxLotsTotal"), "请确认", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
            {
                var sts = this.GetSortedSubTraders();
                foreach (var t in sts)
                {
                    var acc = t.AccInfo;
                    var newLimit = (int)(d * acc.GridLotsLimit);
                    PrintPanelMsg(string.Format("{0}\t{1}\t调整MaxLotsTotal {2}->{3}", acc.AccountID, acc.Alias, acc.MaxLotsTotal, newLimit), true, true);
                    acc.MaxLotsTotal = newLimit;
                }
                RefreshAccInfos();
            }
        }
        #endregion 
    }

    #endregion

    #region OQ管理
    public partial class GeneralTraderPanel : Form
    {
        #region .保存数据
        #region 保存
        /// <summary>
        /// 保存持仓明细
        /// </summary>
        private void buttonSavePairsToDB_Click(object sender, EventArgs e)
        {
            // Each sub-trader writes its own daily pair list; nothing here waits for or checks the
            // result.
            foreach (var t in this.Trader.SubTraders)
            {
                t.WriteDailyPairListToDB();
            }
        }
        #endregion
        #endregion
    }
    #endregion


    public partial class GeneralTraderPanel : Form
    {
        /// <summary>
        /// Prints the close pairs of all sub-traders first, then all open pairs, so the two lists
        /// appear as separate blocks.
        /// </summary>
        private void buttonNewClosePairs_Click(object sender, EventArgs e)
        {
            this.PrintPanelMsg("=====NewClosePairs=====", true, true);
            foreach (var t in this.Trader.SubTraders)
            {
                foreach (var p in t.Pairs.NewClosePairs)
                {
                    this.PrintPanelMsg(p.ToString(), true, true);
                }
            }

            this.PrintPanelMsg("=====NewOpenPairs=====", true, true);
            foreach (var t in this.Trader.SubTraders)
            {
                foreach (var p in t.Pairs.NewOpenPairs)
                {
                    this.PrintPanelMsg(p.ToString(), true, true);
                }
            }

        }

        private void buttonManualHedgeByLots_Click(object sender, EventArgs e)
        {
            //此方法根据持仓手数组对,手工对冲
            try
            {
                // The sub-trader is looked up by the account text chosen in the combo box; a null
                // result stops the hedge.
                SubTrader t = this.Trader.SubTraders[comboBoxSelectSubGrid.Text];
                if (t == null)
                {
                    PrintPanelMsg("没有选择正确的SubTrader账号,不能ManualHedge,请检查", true, true);
                    return;
                }
                // Preconditions, checked in order: no pending lots and equal long and short lots,
                // so the hedge leaves the grid flat.
                if (t.Grids.GetPendingLots() > 0 || t.Grids.Position.LongLots != t.Grids.Position.ShortLots)
                {
                    MessageBox.Show("Grid必须没有PendingLots且LongLots和ShortLots数量相等!");
                    return;
                }

                // The account must already have trading disabled, so no new orders compete with
                // the manual hedge.
                if (!t.AccInfo.IsTradeDisable)
                {
                    MessageBox.Show("IsTradeDisable状态下才能ManualHedge");
                    return;
                }

                string reason;
                Dictionary<int, string> badGrids,warningGrids;
                // The grid must pass the health check before any pair status changes.
                if (!t.IsGridHealthy(out reason,out badGrids,out warningGrids))
                {
                    MessageBox.Show("Grid检查通过才能ManualHedge");
                    return;
                }

                int hedgedPairCount = 0;
                //Hedge Pair
                var tempPairs = t.Pairs.List.Where(p => p.PairStatus == PairStatus.WaitTP && p.PairOffset == PairOffset.Open);

                // Each open pair still waiting for take-profit is marked HedgeByLots and its lots
                // are passed to Grids.OnPairHedged, so grid bookkeeping follows the status change.
                foreach (var p in tempPairs)
                {
                    p.PairStatus = PairStatus.HedgeByLots;     //Hedge后,状态变为HedgeByLots
                    t.Grids.OnPairHedged(p, p.Lots);
                    hedgedPairCount ++;
                    PrintPanelMsg(string.Format("[{0}]#HedgePairByLots ID={1} Side={2} Lots={3}", p.AccountID, p.ID, p.Side.ToString(), p.Lots), true, true);
                }

                this.PrintPanelMsg("HedgePairByLots完成,总共HedgePair数量=" + hedgedPairCount, true, true);

                // The setup-pair order is rebuilt after the status changes above.
                t.Pairs.SortSetupPairs();

                // The second health check only warns; the hedged statuses are not rolled back.
                if (!t.IsGridHealthy(out reason, out badGrids,out warningGrids))
                {
                    MessageBox.Show("Hedge结束,但当前CheckGrid出错,请检查");
                }
            }
            catch (Exception ex)
            {
                this.Trader.Print(@"ManualHedgePair Error: " + ex.ToString());
            }
        }

        private void buttonClearPanelMsg_Click(object sender, EventArgs e)
        {
            this.textBoxPanelMsg.Clear();
        }

        private void buttonOnlyCloseAll_Click(object sender, EventArgs e)
        {
            int total = this.Trader.SubTraders.Count;
            // Toggle rule: only when every account is OnlyClose does the button clear it.
            // Otherwise all are set true, e.g. 3 of 5 on → all 5 on.
            int onlyCloseCount = this.Trader.SubTraders.Where(t => t.AccInfo.IsOnlyClose).Count();
            if (onlyCloseCount == total)
            {
                if (MessageBox.Show("所有账号设为OnlyClose=false", "请确认", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (var t in this.Trader.SubTraders)
                    {
                        t.AccInfo.IsOnlyClose = false;
                    }
                }
            }
            else
            {
                if (MessageBox.Show("所有账号设为OnlyClose=true", "请确认", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (var t in this.Trader.SubTraders)
                    {
                        t.AccInfo.IsOnlyClose = true;
                    }
                }
            }
            RefreshAccInfos();
        }

        private void buttonTestWorkingOrderDic_Click(object sender, EventArgs e)
        {
        }

        private void tabControlMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The editor panel above is shown only while the editor tab is selected.
            if (this.tabControlMain.SelectedTab.Name == "tabPageEditor")
                this.splitContainerDown.Panel1Collapsed = false;
            else
                this.splitContainerDown.Panel1Collapsed = true;
        }

        private void buttonTestTradingTimeManager_Click(object sender, EventArgs e)
        {
            var manager = new TradingTimeManager();
            // Reads the config file from the trader's own file path and prints each loaded table,
            // followed by the active execution provider name.
            manager.LoadFromFile(this.Trader.TraderID.FilePath + "/TradingTimeManager.cfg");
            foreach (var table in manager.TradingTimeTables)
            {
                PrintPanelMsg(table.GetInfo(), true, true);
            }
            PrintPanelMsg(string.Format("Current ExecutionProvider.Name={0}", this.Trader.Strategy.ExecutionProvider.Name), true, true);
        }

        private void buttonLargeMemoryTest_Click(object sender, EventArgs e)
        {
            // Builds 1000 strings of 1000 concatenated pieces each and keeps them in
            // MemoryTestList so they stay referenced.
            for (int i = 0; i < 1000; i++)
            {
                string s = "";
                for (int j = 0; j < 1000; j++)
                {
                    s += "TestTestTestTestTestTestTestTestTestTestTestTestTestTestTest" + j;
                }
                this.MemoryTestList.Add(s);
            }
            PrintPanelMsg("Memory Added!", true, true);
        }

        #region 发撤单测试
        private void buttonSendCancelTest_Click(object sender, EventArgs e)
        {
            if (!isStartSendCancelTest)
            {
                if (MessageBox.Show("确定开始发撤单测试?", "返回值 确定1 取消2", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != System.Windows.Forms.DialogResult.OK)
                    return;
                isStartSendCancelTest = true;
                buttonSendCancelTest.Text = "SendCancel_停止";
                // Counters are reset on each start; the total is compared against quote ticks, not
                // orders sent.
                sendCancelTestTotalNumber = (int)numericUpDownSendCancelTest.Value;
                sendCancelTestOrderCount = 0;
                sendCancelTestTickCount = 0;
                var contract = this.Trader.Contracts[comboBoxSendCancelTestContract.Text];
                // Subscribes on every start, after dropping any subscription an earlier run left
                // on any contract, so the handler is attached once.
                foreach (Instrument instrument in this.Trader.Strategy.Instruments)
                {
                    instrument.NewQuote -= Instrument_NewQuote;
                }
                contract.Instrument.NewQuote += Instrument_NewQuote;
            }
            else
            {
                // Stopping only clears the flag and label; the quote handler unsubscribes itself
                // on its next call.
                isStartSendCancelTest = false;
                buttonSendCancelTest.Text = "SendCancel_开始";
            }
        }

        private void Instrument_NewQuote(object sender, Instrument.QuoteEventArgs args)
        {
            // Post-increment throttle: with interval 5 only ticks whose old count is 0, 5, 10… go
            // on, and all others return here.
            if (sendCancelTestTickCount++ % (int)numericUpDownSendCancelTestTickInterval.Value != 0)
                return;

            var contract = this.Trader.Contracts[comboBoxSendCancelTestContract.Text];
            // Stops on user request, an order rejection, or when the tick count reaches the total.
            // With total 100 and interval 5, ticks 0…95 send, so about 20 orders go out.
            if (!isStartSendCancelTest || this.Trader.Strategy.IsOrderRejected || sendCancelTestTickCount >= sendCancelTestTotalNumber)
            {
                // Unsubscribes from every contract, as the selection may have changed mid-test.
                foreach (Instrument instrument in this.Trader.Strategy.Instruments)
                {
                    instrument.NewQuote -= Instrument_NewQuote;
                }
                isStartSendCancelTest = false;
                buttonSendCancelTest.Text = "SendCancel_开始";
                return;
            }

            // Round-robin over sub-traders by sampled tick: interval 5 and 3 sub-traders give
            // count 6 → 1, 11 → 2, 16 → 0.
            var t = this.Trader.SubTraders[sendCancelTestTickCount / (int)numericUpDownSendCancelTestTickInterval.Value % this.Trader.SubTraders.Count];
            var accountID = t.AccountID;
            // An untradeable or provider-unhealthy account just skips its turn; the tick is
            // already counted.
            if (t.AccInfo.IsUnTradeable || !t.AccInfo.IsProviderHealthy)
                return;

            // Buys 50 ticks below the bid so the order rests unfilled until cancelled, e.g. bid
            // 3500 with tick 1 → 3450.
            double price = contract.Quote.Bid - contract.Instrument.TickSize * 50;
            // The order text carries the running count and account, so the test orders can be told
            // apart in reports.
            var newOrder = this.Trader.Strategy.GetNewOrder(contract.Instrument, OrderSide.Buy, 1, price, OrderOffsetType.Open, accountID, string.Format("SendCancelTest&count={0}&acc={1}", sendCancelTestOrderCount, accountID));
            // The report handler is attached before Send so the New acknowledgement is not missed.
            newOrder.ExecutionReport += newOrder_ExecutionReport;
            newOrder.Send();
            sendCancelTestOrderCount++;
            PrintPanelMsg(string.Format("SendCancelTest,order_count={0},acc={1},tick_count={2},total_number={3}", sendCancelTestOrderCount, accountID, sendCancelTestTickCount, sendCancelTestTotalNumber), true, true);
        }

        private void newOrder_ExecutionReport(Order order, ExecutionReport report)
        {
            // Only the New acknowledgement schedules a cancel. The delegate runs on a pool thread
            // and sleeps one second there, so the report thread is never blocked.
            if (report.Type == ExecutionReportType.New)
            {
                Action cancelAction = () =>
                {
                    Thread.Sleep(1000);
                    order.Cancel();
                };
                cancelAction.BeginInvoke(null, null);
            }
        }

        private void comboBoxSendCancelTestContract_DropDown(object sender, EventArgs e)
        {
            // The list is filled anew with the symbols on every drop-down.
            comboBoxSendCancelTestContract.Items.Clear();
            foreach (Instrument instrument in this.Trader.Strategy.Instruments)
            {
                comboBoxSendCancelTestContract.Items.Add(instrument.Symbol);
            }
        }
        #endregion

        private void buttonPrintRevisionLogs_Click(object sender, EventArgs e)
        {
            foreach (var log in this.Trader.TraderID.RevisionLogs)
            {
                PrintPanelMsg(log, true, true);
            }
        }

        private void buttonResetFirstLegContractIndex_Click(object sender, EventArgs e)
        {
            // The target contract comes from the index in TraderParam; if it is already the first
            // leg, nothing is asked or changed.
            var newFirstLegContract = this.Trader.Contracts[this.Trader.TraderParam.FirsetLegContactIndex];
            if (this.Trader.FirstLegContract == newFirstLegContract)
                return;

            string msg = string.Format("TraderParam.FirsetLegContactIndex修改为{0}\r\nFirstLegContract{1}=>{2}\r\n确定修改按OK,放弃按Cancel", this.Trader.TraderParam.FirsetLegContactIndex, this.Trader.FirstLegContract.Symbol, newFirstLegContract.Symbol);
            if (MessageBox.Show(msg, "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.OK)
            {
                // The contract is looked up again by the same index after confirmation, then the
                // new symbol is printed.
                this.Trader.FirstLegContract = this.Trader.Contracts[this.Trader.TraderParam.FirsetLegContactIndex];
                PrintPanelMsg("当前FristLegContract=" + this.Trader.FirstLegContract.Symbol, true, true);
            }
        }
    }
}
