/*
 * Fills the panel's tables and its info label for one account, for an account range or for all
 * accounts. It also provides the manual repair actions for pairs left Rejected, Error, WaitSet or
 * WorkingPartialSent. The selection combo box supplies the item that is shown: a purely numeric
 * item is read as an account ID, and any other item as "All" or as a 1-based range over the
 * sub-traders sorted by alias. The rejected-pairs grid is shared. The rejected and pending buttons
 * bind a List<Pair> to it, and the WaitSet recovery reads that list back by row index. Each repair
 * first books P&L through RecoverPnLManager and then moves the pair's status and grid state,
 * printing the hedge or top-up orders the operator must send by hand.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;

using OpenQuant.API;
using DrameTro.OQ.StrategyBase;
using DrameTro.OQ.Share;
using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;
using System.Text;

namespace DrameTro.OQ.GSP
{
	public partial class GeneralTraderPanel : Form
	{
        /// <summary>
        /// Rebinds the grid, position-manager and pair tables and rewrites labelGridInfo for the
        /// chosen item. A numeric item shows one account's own grids. Any other item builds one
        /// summary row per grid level, whose cells list each selected account's value in turn. It
        /// then scrolls the grid table near the lowest grid level that still has a working pair.
        /// Any exception is printed to the panel instead of being thrown.
        /// </summary>
        private void RefreshGridsAndPairs(string selectedItem) 
		{
            try
            {

                List<Pair> pairs = new List<Pair>();
                // Only an all-digit string counts as an account ID. So "40" selects account 40,
                // while "All" and "20-40" fall through to the multi-account branch.
                if (new Regex(@"^\d+$").IsMatch(selectedItem))
                {
                    //子账户网格情况
                    string accountID = selectedItem;
                    SubTrader subTrader = Trader.SubTraders[accountID];

                    //dataGridViewGrid
                    dataGridViewGrid.DataSource = null;
                    dataGridViewGrid.DataSource = subTrader.Grids.List;
                    // Starts the view about eight rows above the middle grid level: 40 rows give
                    // 40/2-8 = 12, and fewer than 18 rows give 0.
                    dataGridViewGrid.FirstDisplayedScrollingRowIndex = Math.Max(0, dataGridViewGrid.RowCount / 2 - 8);

                    //dataGridViewPositionManager
                    List<PositionManager> pms = new List<PositionManager>();
                    // The table binds to a collection, so the single account's position manager is
                    // wrapped in a one-element list.
                    pms.Add(subTrader.Grids.Position);
                    dataGridViewPositionManagers.DataSource = null;
                    dataGridViewPositionManagers.DataSource = pms;
                    // The only bound row is labelled "[accountID]alias", the same header format
                    // the multi-account branch uses.
                    dataGridViewPositionManagers.Rows[0].HeaderCell.Value = "["+ accountID + "]" + subTrader.AccInfo.Alias;

                    //dataGridViewPair
                    pairs = subTrader.Pairs.List.OrderBy(pair => pair.GridIndex).ToList();
                    // Binding null first makes the grid rebuild its rows and columns from the new
                    // list, even when the same list object is bound again.
                    dataGridViewPair.DataSource = null;
                    dataGridViewPair.DataSource = pairs;

                    //labelGridInfo
                    labelGridInfo.Text = "Account:" + selectedItem + " Alias:" + subTrader.AccInfo.Alias + "\r\n" +
                                            "Grids.Count=" + subTrader.Grids.List.Count + 
                                            " Grid_Bench=" + subTrader.Grids.GridBench.ToString("F2") +
                                            " Pairs=" + pairs.Count;

                }
                else
                {
                    //多账户汇总情况   STs = "ALL"/"20-40"/40
                    int fromIndex, toIndex;
                    if (selectedItem.Contains("-"))
                    {
                        // The range "a-b" is 1-based and inclusive and is turned into 0-based
                        // positions: "11-40" gives 10..39. A non-numeric part throws, and the
                        // outer catch prints the error.
                        fromIndex = int.Parse(selectedItem.Split('-')[0]) - 1;
                        toIndex = int.Parse(selectedItem.Split('-')[1]) - 1;
                    }
                    else
                    {
                        // "All", or any other non-numeric text without a dash, covers every
                        // sub-trader.
                        fromIndex = 0; toIndex = Trader.SubTraders.Count - 1;
                    }

                    // Range positions index this alias-sorted list, not account IDs. This is the
                    // same order the combo box and the statistics table use.
                    List<SubTrader> subTraders = GetSortedSubTraders();
                    
                    List<SubTrader> subTradersSelected = new List<SubTrader>();
                    for (int idx = fromIndex; idx <= toIndex; idx++)
                    {
                        // Positions past the end are skipped. With 30 sub-traders, "20-40" takes
                        // positions 19..29. A range whose start is above its end selects nothing.
                        if (idx < subTraders.Count) {
                            SubTrader subTrader = subTraders[idx];
                            subTradersSelected.Add(subTrader);
                        }
                    }

                    //dataGridViewGrid
                    List<GridInfo> grids = new List<GridInfo>();
                    // Grid levels are taken from the first alias-sorted sub-trader, and each
                    // selected account is then looked up by the same Index. Every selected account
                    // must therefore have each of those levels.
                    foreach (Grid primaryGrid in subTraders[0].Grids.List)   //第一个账户标准灰度
                    {
                        GridInfo grid = new GridInfo();
                        grids.Add(grid);
                        grid.Index = primaryGrid.Index;
                        grid.EntrySpread = primaryGrid.EntrySpread;

                        List<Grid> gridsTemp = new List<Grid>();
                        foreach (SubTrader subTrader in subTradersSelected)
                        {
                            gridsTemp.Add(subTrader.Grids[primaryGrid.Index]);
                        }
                        // Each column becomes a space-separated string with one value per selected
                        // account, in alias order. Three accounts with directions 1, -1 and 0 give
                        // "1 -1 0".
                        grid.Direction = string.Join(" ", gridsTemp.ConvertAll<int>(grd => grd.Direction));
                        grid.GridLotsLimit = string.Join(" ", gridsTemp.ConvertAll<int>(grd => grd.GridLotsLimit));
                        grid.TPPoints = string.Join(" ", gridsTemp.ConvertAll<double>(grd => grd.TPPoints));
                        grid.LongLots = string.Join(" ", gridsTemp.ConvertAll<int>(grd => grd.LongLots));
                        grid.ShortLots = string.Join(" ", gridsTemp.ConvertAll<int>(grd => grd.ShortLots));
                        // Sums an account's four pending counts for this level: open long, open
                        // short, close long and close short.
                        grid.PendingLost = string.Join(" ", gridsTemp.ConvertAll<int>(grd => grd.OpenLongPendingLots + grd.OpenShortPendingLots + grd.CloseLongPendingLots + grd.CloseShortPendingLots));

                    }

                    dataGridViewGrid.DataSource = null;
                    dataGridViewGrid.DataSource = grids;

                    //dataGridViewPositionManager
                    List<PositionManager> pms = new List<PositionManager>();
                    foreach (SubTrader subTrader in subTradersSelected)
                    {
                        pms.Add(subTrader.Grids.Position);
                    }
                    dataGridViewPositionManagers.DataSource = null;
                    dataGridViewPositionManagers.DataSource = pms;
                    int j = 0;
                    foreach (SubTrader subTrader in subTradersSelected)
                    {
                        // Row j belongs to subTradersSelected[j], because pms was filled in that
                        // same order before binding.
                        dataGridViewPositionManagers.Rows[j++].HeaderCell.Value = "[" + subTrader.AccountID + "]" + subTrader.AccInfo.Alias;
                    }

                    //dataGridViewPair
                    List<string> selectedAccountIDs = subTradersSelected.ConvertAll<string>(t => t.AccountID);
                    List<string> aliases = subTradersSelected.ConvertAll<string>(t => t.AccInfo.Alias);

                    // Collects the pairs of every sub-trader, keeps those of the selected accounts
                    // and orders them by grid level.
                    pairs = Trader.GetAllPairsInSubTraders().Where(pair => selectedAccountIDs.Contains(pair.AccountID)).OrderBy(pair => pair.GridIndex).ToList();
                    dataGridViewPair.DataSource = null;
                    dataGridViewPair.DataSource = pairs;

                    //labelGridInfo
                    labelGridInfo.Text = "Accounts:" + string.Join(",", selectedAccountIDs) + "\r\n" +
                                            "GridsCount=" + Trader.SubTraders[0].Grids.List.Count +
                                            " Pairs=" + pairs.Count;
                }

                // Keeps the first two columns visible while the wide per-account columns are
                // scrolled sideways.
                dataGridViewGrid.Columns[0].Frozen = true;
                dataGridViewGrid.Columns[1].Frozen = true;

                dataGridViewGrid.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
                dataGridViewPair.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
                dataGridViewPositionManagers.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.LightGray;

                // A pair counts as working unless it is Cancelled or TPFilled.
                List<Pair> workingPairs = pairs.Where(p => p.PairStatus != PairStatus.Cancelled && p.PairStatus != PairStatus.TPFilled).ToList();
                int displayRow = Math.Max(0, dataGridViewGrid.RowCount / 2 - 8);
                if (workingPairs.Count > 0)
                {
                    // Scrolls to one row above the lowest working grid level: GridIndex 5 gives
                    // row 4, and GridIndex 1 or 0 still gives row 1. With no working pair, the
                    // middle-based row is kept.
                    displayRow = Math.Max(1, workingPairs.Min(p => p.GridIndex) - 1);
                    labelGridInfo.Text += " WorkingPairs=" + workingPairs.Count +
                                            " Long=" + workingPairs.Count(p => p.Side == PositionSide.Long) +
                                            " Short=" + workingPairs.Count(p => p.Side == PositionSide.Short);
                }
                dataGridViewGrid.FirstDisplayedScrollingRowIndex = displayRow;  
            }
            catch (Exception ex)
            {
                PrintPanelMsg("RefreshGridsAndPairs Error:" + ex, true, true);
            }
        }
        
        /// <summary>
        /// Binds one Statistics row per sub-trader in alias order and labels each row
        /// "[accountID]".
        /// </summary>
        private void RefreshStatistics()
        {
            //总体情况
            List<Statistics> statisticsList = new List<Statistics>();
            List<SubTrader> subTraders = GetSortedSubTraders();
            foreach (SubTrader subTrader in subTraders)
            {
                statisticsList.Add(subTrader.Statistics);
            }

            dataGridViewStatistics.DataSource = null;
            dataGridViewStatistics.DataSource = statisticsList;
            
            //调整账户标题
            int j = 0;
            foreach (SubTrader subTrader in subTraders)
            {
                // Row j matches subTraders[j], because the bound list was built from that list in
                // order.
                dataGridViewStatistics.Rows[j++].HeaderCell.Value = "[" + subTrader.AccountID + "]";
            }
        }

        private void RefreshPnL(string selectedItem)
        {
            // Only a single numeric account shows per-contract P&L. "All" and ranges clear the
            // table.
            if (new Regex(@"^\d+$").IsMatch(selectedItem))
            {
                //子账户盈亏情况
                string accountID = selectedItem;
                SubTrader subTrader = Trader.SubTraders[accountID];

                dataGridViewAccountContractPnL.DataSource = null;
                dataGridViewAccountContractPnL.DataSource = subTrader.PnLManager.ContractPnLs;

            }
            else
            {
                dataGridViewAccountContractPnL.DataSource = null;
            }
        }

        //按别名排序的子账户
        private List<SubTrader> GetSortedSubTraders()
        {
            // LINQ's OrderBy is stable, so sub-traders with equal aliases keep their order in
            // Trader.SubTraders.
            return Trader.SubTraders.OrderBy(t => t.AccInfo.Alias).ToList();
        }

        private void RefreshAccInfos()
        {
            //总体情况
            List<AccountInfo> accInfos = GetSortedSubTraders().ConvertAll<AccountInfo>(t => t.AccInfo);
            // Binds the alias-sorted AccountInfo objects without clearing the old binding first,
            // then freezes the first two columns.
            dataGridViewSubTraderAccInfo.DataSource = accInfos;

            dataGridViewSubTraderAccInfo.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
            dataGridViewSubTraderAccInfo.Columns[0].Frozen = true;
            dataGridViewSubTraderAccInfo.Columns[1].Frozen = true;
        }

        //刷新Grids和Pairs
        //all
        //11-40
        //11
        private void buttonRefreshGridsAndPairs_Click(object sender, EventArgs e)
        {
            // With nothing selected, the list is filled and its first item is picked. That item is
            // "All" when there is more than one sub-trader, otherwise the only account ID.
            if (comboBoxSelectSubGrid.SelectedItem == null)
            {
                comboBoxSelectSubGrid_DropDown(sender, e);
                comboBoxSelectSubGrid.SelectedIndex = 0;
            }
            RefreshSubTraderData(comboBoxSelectSubGrid.SelectedItem.ToString());
        }

        private void comboBoxSelectSubGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null after the drop-down handler clears the items, and the handler
            // skips the refresh in that case.
            if (comboBoxSelectSubGrid.SelectedItem != null)
            {
                RefreshSubTraderData(comboBoxSelectSubGrid.SelectedItem.ToString());
            }
        }

        private void comboBoxSelectSubGrid_DropDown(object sender, EventArgs e)
        {
            // The list is rebuilt on every drop-down so it matches the current sub-traders.
            // Clearing it also drops the current selection.
            comboBoxSelectSubGrid.Items.Clear();
            // "All" is offered only when it would differ from a single account.
            if (Trader.SubTraders.Count > 1)
            {
                comboBoxSelectSubGrid.Items.Add("All");
            }
            foreach (SubTrader subTrader in GetSortedSubTraders())
            {
                comboBoxSelectSubGrid.Items.Add(subTrader.AccountID);
            }
        }

        //手动运行
        private void buttonPreSetupPairs_Click(object sender, EventArgs e)
        {
			if (comboBoxSelectSubGrid.SelectedItem == null) return;
			
			string selectedItem = comboBoxSelectSubGrid.SelectedItem.ToString();
            // Only a single numeric account can be pre-set. "All" and ranges do nothing here.
            if (new Regex(@"^\d+$").IsMatch(selectedItem))
            {
                if (MessageBox.Show(string.Format("在账号{0}上PreSetupPairs?", selectedItem), "", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    Trader.SubTraders[selectedItem].PreSetupPairs();
                }
            }
        }

        //整理Pairs
        private void buttonConvertNewToRejected_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == MessageBox.Show("将所有New/PendNew的Pair设置为Rejected?", "", MessageBoxButtons.OKCancel))
            {
                // Only New, PendingNew and NonWorking pairs are changed, and only their status is
                // set. No grid or P&L data is touched.
                IEnumerable<Pair> pairs = Trader.GetAllPairsInSubTraders().Where(p => p.PairStatus == PairStatus.New || p.PairStatus == PairStatus.PendingNew || p.PairStatus == PairStatus.NonWorking);
                foreach (Pair pair in pairs)
                {
                    pair.PairStatus = PairStatus.Rejected;
                }
            }
        }

        //已拒绝Pairs
        private void buttonRefreshRejectedPairs_Click(object sender, EventArgs e)
        {
            try
            {
                // Lists the Rejected and Error pairs and splits them by the filled quantity summed
                // over all legs. Zero means nothing filled (yellow). Above zero means some leg
                // filled and needs a hand-made hedge (pink). Pairs with null legs fall in neither
                // group and stay white.
                List<Pair> rejectedPairs = Trader.GetAllPairsInSubTraders().Where(p => p.PairStatus == PairStatus.Rejected || p.PairStatus == PairStatus.Error).ToList();
                dataGridViewRejectedPairs.DataSource = rejectedPairs;
                List<Pair> rejectedPairsFirstLegRejected = rejectedPairs.Where(p => p.Legs != null && p.Legs.Sum(l => l.CumQty) == 0).ToList();
                List<Pair> rejectedPairsLastLegFilled = rejectedPairs.Where(p => p.Legs != null && p.Legs.Sum(l => l.CumQty) > 0).ToList();
                PrintPanelMsg(string.Format("RejectedPair共{0}个,其中第一腿RejectedPair{1}个(黄色),对冲腿RejectedPair{2}个(红色)",
                                        rejectedPairs.Count, rejectedPairsFirstLegRejected.Count, rejectedPairsLastLegFilled.Count)
                              , true, true);

                int row = 0;
                foreach (Pair pair in rejectedPairs)
                {
                    // Rows are matched by position, because the grid was just bound to this same
                    // list.
                    DataGridViewRow dataGridViewRow = dataGridViewRejectedPairs.Rows[row];
                    if (rejectedPairsFirstLegRejected.Contains(pair))
                    {
                        dataGridViewRow.DefaultCellStyle.BackColor = System.Drawing.Color.Yellow;   //第一腿未成交Pair,黄色
                    }
                    else if (rejectedPairsLastLegFilled.Contains(pair))
                    {
                        dataGridViewRow.DefaultCellStyle.BackColor = System.Drawing.Color.LightPink; //对冲腿被拒绝Pair,红色
                    }
                    else
                    {
                        dataGridViewRow.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                    }
                    row++;
                }

                //需要手动做对冲平仓单的情况
                StringBuilder sb = new StringBuilder();
                // The key is "accountID_symbol" and the value is the net filled quantity: buy
                // fills add, sell fills subtract.
                Dictionary<string, int> manualOp = new Dictionary<string, int>();
                foreach (Pair pair in rejectedPairsLastLegFilled)
                {
                    foreach (Leg leg in pair.Legs)
                    {
                        if (leg.Order != null && leg.CumQty > 0)
                        {
                            string key = pair.AccountID + "_" + leg.Contract.Symbol;
                            // For example, in one account a filled Buy of 3 and a filled Sell of 1
                            // on the same symbol net to +2.
                            int value = (int)leg.CumQty * (leg.Order.Side == OrderSide.Buy?1:-1);
                            if (!manualOp.ContainsKey(key)) manualOp.Add(key, 0);
                            manualOp[key] += value;


                            sb.AppendLine(string.Format("FilledOrder in RejctedPair:Pair.ID={0},Symbol={1},Qty={2}",
                                         pair.ID, key, leg.CumQty));
                        }
                    }
                }
                if (manualOp.Count > 0)
                {
                    PrintPanelMsg(sb.ToString(), true, true);

                    PrintPanelMsg("以上Order需要手动调整平仓,平仓方案建议如下:",true, true);
                    foreach(KeyValuePair<string,int> kvp in manualOp)
                    {
                            // A positive net is closed with a Sell and a negative net with a Buy:
                            // +2 gives Sell 2, and -3 gives Buy 3. A net of zero prints Buy with
                            // quantity 0.
                            OrderSide side = kvp.Value > 0 ? OrderSide.Sell : OrderSide.Buy;
                            int qty = Math.Abs(kvp.Value);
                            PrintPanelMsg(string.Format("Account_Symbol={0},平仓方向={1},数量={2}",
                                         kvp.Key, side, qty), true, true);
                    }
                    PrintPanelMsg("手动平仓完成后,确认无净头寸后可使用\"恢复数据\"按钮恢复Grid和Contract信息", true, true);
                }
            }
            catch (Exception ex)
            {
                Trader.Print("buttonRefreshRejectedPairs_Click Error" + ex);
            }
        }

        //恢复Grid信息到拒绝Pair前(根据PnLManager.OnOrderFilled方法的反向逆推回去)
        private void buttonRecoverGridsAfterManualClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Meant for use after the operator has flattened positions by hand. Each Rejected
                // or Error pair gets P&L entries that offset its filled legs and is then moved to
                // Cancelled. No dialog is shown when there are no such pairs.
                List<Pair> rejectedPairs = Trader.GetAllPairsInSubTraders().Where(p => p.PairStatus == PairStatus.Rejected || p.PairStatus == PairStatus.Error).ToList();
                if (rejectedPairs.Count > 0 && MessageBox.Show("请确认是否将Rejected的Pairs置为Cancel,如有Leg实际成交,需手动对冲回滚\r\n" + GetPendingPairsInfo(rejectedPairs), "请确认", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    foreach (Pair pair in rejectedPairs)
                    {
                            PrintPanelMsg(string.Format("Rejected->Cancel:Pair.ID={0},Account={1}", pair.ID, pair.AccountID), true, true);
                            // P&L is rebuilt before the status change. RecoverPairToCancel acts
                            // only while the pair is still Rejected or Error.
                            RecoverPnLManager(pair);
                            RecoverPairToCancel(pair);
                    }
                }
            }
            catch (Exception ex)
            {
                Trader.Print("buttonRecoverGridsAfterManualClose_Click Error" + ex);
            }
        }

        //将选中的WaitSet状态Pairs补足并恢复为成交(使用方式是选中RejectedPairs的行后)
        private void buttonRecoverWaitSet_Click(object sender, EventArgs e)
        {
            // The cast relies on the grid holding a List<Pair>, which both binding buttons here
            // provide. A selected row's Index is its position in that list.
            List<Pair> rejectedPairs = (List<Pair>)dataGridViewRejectedPairs.DataSource;
            List<Pair> selectedPairs = new List<Pair>();
            foreach (DataGridViewRow rowSelected in dataGridViewRejectedPairs.SelectedRows)
            {
                selectedPairs.Add(rejectedPairs[rowSelected.Index]);
            }
            // Only selected pairs in WaitSet or WorkingPartialSent are recovered. Other selected
            // rows are ignored.
            List<Pair> waitSetRejectedPairs = selectedPairs.Where(p => p.PairStatus == PairStatus.WaitSet || p.PairStatus == PairStatus.WorkingPartialSent).ToList();
            if (waitSetRejectedPairs.Count > 0 && MessageBox.Show("请确认是否将选中的Pairs置为Setup,如有Leg实际成交不足,需手动补足\r\n" + GetPendingPairsInfo(waitSetRejectedPairs), "请确认", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                foreach (Pair pair in waitSetRejectedPairs)
                {
                    // false selects top-up mode: each leg's unfilled remainder is booked as filled
                    // instead of hedging what did fill.
                    RecoverPnLManager(pair, false);
                    RecoverPairToSetupOrTP(pair);
                }
            }
        }

        //获取可能含有未成交腿的Pair信息
        private string GetPendingPairsInfo(List<Pair> pendingPairs)
        {
            // Builds the confirmation text: one line per pair with unfilled legs, giving the side
            // of each such leg, then a summary of how many pairs were given and how many of them
            // have unfilled legs.
            StringBuilder sb = new StringBuilder();
            int pairCount = 0;
            foreach (Pair pair in pendingPairs)
            {
                // A leg is pending when its filled quantity is below its ordered quantity. A pair
                // with null legs has none.
                List<Leg> pendingLegs = (pair.Legs ?? new List<Leg>()).Where(l => l.CumQty < l.Qty).ToList();
                if (pendingLegs.Count > 0)
                {
                    int pairDirection = pair.Side == PositionSide.Long ? 1 : -1;
                    pairCount++;
                    
                    // A leg buys when its direction agrees with the pair's side. For example, a
                    // Short pair (-1) with leg Direction 1 gives -1, so the leg is a Sell.
                    sb.AppendLine(string.Format("Pair[{0}] Legs:{1}", pair.ID, string.Join(",", pendingLegs.ConvertAll<string>(l => pairDirection * l.Direction > 0 ? "Buy" : "Sell"))));
                }
            }
            sb.AppendLine(string.Format("待处理Pair共{0}个,包含未全成腿的Pair共{1}个", pendingPairs.Count, pairCount));
            return sb.ToString();
        }

        //将WaitSet的Pair恢复为成交后状态(与Status状态机一致,需要优化可以从Pair状态机修改)
        private void RecoverPairToSetupOrTP(Pair pair)
        {
            // Moves a WaitSet or WorkingPartialSent pair to the state it would have after a full
            // fill. Any other status is refused with a panel message.
            SubTrader subTrader = Trader.SubTraders[pair.AccountID];
            if (pair.PairStatus == PairStatus.WaitSet || pair.PairStatus == PairStatus.WorkingPartialSent)
            {
                // Opening pairs (OpenPair or Open) wait for take-profit. Their adjust and fill
                // spreads are pinned to the trigger spread, so no new quote is made.
                if (pair.PairOffset == PairOffset.OpenPair || pair.PairOffset == PairOffset.Open)
                {
                    pair.PairStatus = PairStatus.WaitTP;
                    pair.SpreadOnAdjust = pair.SpreadOnTrigger;  //不重新报价
                    pair.SpreadOnFill = pair.SpreadOnTrigger;
                }
                else
                {
                    // A closing pair counts as a filled take-profit, and its opening pair is
                    // closed with it.
                    pair.PairStatus = PairStatus.TPFilled;

                    //open - tp
                    Pair openPair = pair.OpenPair != null ? pair.OpenPair : subTrader.Pairs.GetItemByID(pair.OpenPairID);
                    if (openPair != null)
                    {
                        openPair.PairStatus = PairStatus.TPFilled;
                    }
                }
                // The grids and the pair list are told of the fill only after the statuses are
                // set, so they see the final state.
                subTrader.Grids.OnPairFilled(pair);
                subTrader.Pairs.UpdatePairsOnFilled(pair);
            }
            else
            {
                PrintPanelMsg(string.Format("Pair{0}不是WaitSet状态,无法Recover!!!", pair.ID), true, true);
            }
        }

        //恢复Pair到Cancel(与Status状态机一致,需要优化可以从Pair状态机修改)
        private void RecoverPairToCancel(Pair pair)
        {
            // Moves a Rejected or Error pair to Cancelled and tells the grids. Any other status is
            // refused with a panel message.
            SubTrader subTrader = Trader.SubTraders[pair.AccountID];
            if (pair.PairStatus == PairStatus.Rejected || pair.PairStatus == PairStatus.Error)
            {
                // Only PairOffset.OpenPair takes this branch. Every other offset, including Open,
                // is handled as a closing pair.
                if (pair.PairOffset == PairOffset.OpenPair)
                {
                    pair.PairStatus = PairStatus.Cancelled;
                }
                else
                {
                    // Cancelling a closing pair returns its opening pair to WaitTP, because
                    // that position is still open.
                    pair.PairStatus = PairStatus.Cancelled;

                    //open - cancel
                    Pair openPair = pair.OpenPair != null ? pair.OpenPair : subTrader.Pairs.GetItemByID(pair.OpenPairID);
                    if (openPair != null)
                    {
                        openPair.PairStatus = PairStatus.WaitTP;
                    }
                }
                subTrader.Grids.OnPairCancelled(pair);
            }
            else
            {
                PrintPanelMsg(string.Format("Pair{0}不是Rejected状态,无法Recover!!!", pair.ID), true, true);
            }
        }

        //恢复PnLManager信息
        //isHedgeFilledQty == true,对冲为0;isHedgeFilledQty == false补足至全成
        private void RecoverPnLManager(Pair pair, bool isHedgeFilledQty = true)
        {
            // Books P&L for a pair's legs, leg by leg, at the contract's last trade price. A pair
            // with null legs books nothing. Hedge mode books the opposite of what each leg filled.
            // Top-up mode books each leg's unfilled remainder in the leg's own direction. Each
            // booking is also printed as the order the operator must send.
            SubTrader subTrader = Trader.SubTraders[pair.AccountID];
            foreach (Leg leg in pair.Legs ?? new List<Leg>())
            {
                if (isHedgeFilledQty)
                {
                    if (leg.CumQty > 0)
                    {
                        int pairDirection = pair.Side == PositionSide.Long ? 1 : -1;
                        // The hedge is the opposite of the leg's own side. A Long pair with leg
                        // Direction 1 and CumQty 2 gives 1, so it books Sell 2.
                        OrderSide side = pairDirection * leg.Direction < 0 ? OrderSide.Buy : OrderSide.Sell;
                        int qty = (int)leg.CumQty;
                        Contract contract = Trader.Contracts[leg.Symbol];
                        // The offset passed is always OrderOffsetType.OpenPair, whichever way the
                        // booking goes.
                        subTrader.PnLManager.UpdatePnLOnOrderFilled(contract.Instrument, OrderOffsetType.OpenPair, side, qty, contract.Instrument.Trade.Price);
                        PrintPanelMsg(string.Format("RecoverPnLManager,需将已成交腿对冲为零:Pair.ID={0},Account={1},需发对冲单:Symbol={2},Side={3},Qty={4}",
                                      pair.ID, pair.AccountID, contract.Symbol, side, qty), true, true);
                    }
                }
                else
                {
                    //需要补足到总数
                    if (leg.Qty > leg.CumQty)
                    {
                        int pairDirection = pair.Side == PositionSide.Long ? 1 : -1;
                        // For example, a Long pair with leg Direction -1, Qty 5 and CumQty 3 gives
                        // -1, so it books Sell 2.
                        OrderSide side = pairDirection * leg.Direction > 0 ? OrderSide.Buy : OrderSide.Sell;//Leg和Pair同方向为Buy
                        int qty = (int)(leg.Qty - leg.CumQty);
                        Contract contract = Trader.Contracts[leg.Symbol];
                        subTrader.PnLManager.UpdatePnLOnOrderFilled(contract.Instrument, OrderOffsetType.OpenPair, side, qty, contract.Instrument.Trade.Price);
                        PrintPanelMsg(string.Format("RecoverPnLManager,需将部分成交腿补足:Pair.ID={0},Account={1},需发补足单:Symbol={2},Side={3},Qty={4}",
                                      pair.ID, pair.AccountID, contract.Symbol, side, qty), true, true);
                    }
                }
            }
        }

        //正在处理未完成的Pairs情况
        private void buttonRefreshPendingPairs_Click(object sender, EventArgs e)
        {
            List<Pair> pendingPairs = new List<Pair>();
                // Lists every pair in an unfinished or failed status in the rejected-pairs grid.
                // Because WaitSet and WorkingPartialSent pairs are included, buttonRecoverWaitSet
                // can act on rows selected from this view.
                pendingPairs = Trader.GetAllPairsInSubTraders().Where(pair => pair.PairStatus == PairStatus.WaitSet 
                                                                  || pair.PairStatus == PairStatus.PendingTP
                                                                  || pair.PairStatus == PairStatus.PendingCancel
                                                                  || pair.PairStatus == PairStatus.New
                                                                  || pair.PairStatus == PairStatus.Pending
                                                                  || pair.PairStatus == PairStatus.PendingNew
                                                                  || pair.PairStatus == PairStatus.NonWorking || pair.PairStatus == PairStatus.WorkingPartialSent || pair.PairStatus == PairStatus.Error
                                                                  || pair.PairStatus == PairStatus.Rejected).ToList();
            dataGridViewRejectedPairs.DataSource = pendingPairs;
        }

        //显示Pairs实时状态
        private void buttonShowPairsInfo_Click(object sender, EventArgs e)
        {
            PrintPanelMsg("===PairsInfo===", true, true);
            // Prints each sub-trader's GetPairsInfo(null) text under an "[accountID]" header, in
            // Trader.SubTraders order.
            foreach (SubTrader subTrader in Trader.SubTraders)
            {
                PrintPanelMsg("[" + subTrader.AccountID + "]", true, true);
                PrintPanelMsg(subTrader.Pairs.GetPairsInfo(null), true, true);
            }
        }

        //显示统一使用的TraderFile
        private void buttonShowTraderFileInfo_Click(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Calls the public method named by method on control, marshalling to the form's thread
		/// when needed. Returns the method's result, or null when the form or control is disposed
		/// or when Invoke fails.
		/// </summary>
		protected object CallMethod(Control control, String method, params object[] args)
		{
			if(control.InvokeRequired)
			{
				// Off the UI thread, CallMethod re-enters itself through this delegate on the
				// form's thread, where InvokeRequired is false.
				CallMethodCallback temp = CallMethod;
				
				if(!IsDisposed && !control.IsDisposed)
				{
					object o = null;
					// Any exception from the marshalled call is swallowed, so the caller gets null
					// instead.
					try{
						o = this.Invoke(temp, new object[] {control, method, args});
					}catch{/* unable to invoke */}
					
					return o;
				}
				else
					return null;
			}
			else
			{
				Type type = control.GetType();
				
				// The name must match exactly one public method of the control's runtime type.
				// GetMethod throws when it is overloaded and returns null when it is absent.
				MethodInfo methodinfo = type.GetMethod(method);
				
				return methodinfo.Invoke(control, args);
			}
		}
	}
}
