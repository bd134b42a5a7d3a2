/*
 * Manages how many lots each price grid may hold and moves open pairs between grids, and also
 * handles several maintenance buttons on the trader panel. MovePairsToGrid picks pairs on
 * over-limit grids outside an index band and hands each one to MovePair, which re-homes it and
 * shifts its lots between the two grids' long or short counters. SetLotsToGrid2 spreads a lot
 * budget over a band one unit of GridLotsLimit at a time. It balances that budget against the
 * combined limits of every sub-trader, which GetAllAccountGridLotsMap sums position by position,
 * so all sub-traders' grid lists are expected to share one layout where list position equals
 * Index. The button handlers loop over the sub-traders or call the trader directly.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using OpenQuant.API;
using DrameTro.OQ.StrategyBase;
using DrameTro.OQ.GSP;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.Common;
using DrameTro.OQ.Share;
using ErrorLevelType = DrameTro.OQ.Share.ErrorLevelType;
using System.Drawing.Text;
using System.Collections.Concurrent;

namespace DrameTro.OQ.GSP
{
    public partial class GeneralTraderPanel : Form
    {
        private void MovePairsToGrid(SubTrader subTrader, int upGridIndex, int lowGridIndex, PositionSide side)
        {
            // direction flips the sort keys below: longs are taken in ascending grid index and
            // ascending trigger spread, shorts in descending order of both.
            int direction = side == PositionSide.Long ? 1 : -1;
            // Source grids lie outside the target band: below upGridIndex for longs and above
            // lowGridIndex for shorts. Only grids holding lots above their GridLotsLimit are taken.
            List<Grid> moveOutGrids = subTrader.Grids.List.Where(g => (g.GetLots(side) > 0 && g.GetLots(side) > g.GridLotsLimit) && (side == PositionSide.Long ? (g.Index < upGridIndex) : (g.Index > lowGridIndex)))
                .OrderBy(g => direction * g.Index)
                .ToList();
            foreach (var moveOutGrid in moveOutGrids)
            {

                List<Pair> movePairs = subTrader.Pairs.List
                    .Where(p => p.GridIndex == moveOutGrid.Index && p.Side == side)//在Grid上的头寸
                    .OrderBy(p => direction * p.SpreadOnTrigger).ToList();

                foreach (var pairToMove in movePairs)
                {
                    // Stops once the grid is back within GridLotsLimit.
                    if (moveOutGrid.GetLots(side) <= moveOutGrid.GridLotsLimit)
                        break;

                    // Prefers a grid inside the band with no long or short lots, choosing the one
                    // whose EntrySpread is nearest the pair's trigger spread; if none exists and
                    // the source grid has no limit, any band grid is used instead; otherwise the
                    // pair stays where it is.
                    Grid moveInGrid = subTrader.Grids.List.Where(g => (g.LongLots == 0 && g.ShortLots == 0) && (side == PositionSide.Long ? (g.Index >= upGridIndex) : (g.Index <= lowGridIndex))).OrderBy(g => Math.Abs(g.EntrySpread - pairToMove.SpreadOnTrigger)).FirstOrDefault();
                    if (moveInGrid != null)
                    {
                        MovePair(pairToMove, moveOutGrid, moveInGrid, "Empty");
                    }
                    else if (moveOutGrid.GridLotsLimit == 0)
                    {
                        //如果该组不具有GridLotsLimit, MovePair
                        moveInGrid = subTrader.Grids.List.Where(g => (side == PositionSide.Long ? g.Index >= upGridIndex : g.Index <= lowGridIndex)).OrderBy(g => Math.Abs(g.EntrySpread - pairToMove.SpreadOnTrigger)).FirstOrDefault();
                        MovePair(pairToMove, moveOutGrid, moveInGrid, "Nearby");
                    }
                }
            }
        }

        /// <summary>
        /// Moves one pair between grids. It updates the pair's GridIndex and the matching long or
        /// short lot counter on both grids, then appends the move to the pair's Text and prints it.
        /// </summary>
        private void MovePair(Pair pair, Grid moveOutGrid, Grid moveInGrid, string reason = "")
        {
            // A move onto the same index would add and subtract the same lots, so returning early
            // only skips the history entry and the log line.
            if (moveOutGrid.Index == moveInGrid.Index)
                return;
            pair.GridIndex = moveInGrid.Index;
            if (pair.Side == PositionSide.Long)
            {
                moveInGrid.LongLots += pair.Lots;
                moveOutGrid.LongLots -= pair.Lots;
            }
            else
            {
                moveInGrid.ShortLots += pair.Lots;
                moveOutGrid.ShortLots -= pair.Lots;
            }

            pair.Text += string.Format("{0} MovePair:Grid{1}->Grid{2};", Clock.Now, moveOutGrid.Index, moveInGrid.Index);
            // diff is the distance in ticks from the trigger spread to the new grid's EntrySpread,
            // cut toward zero: trigger 105, entry 100, tick 2 gives 2.5, printed as 2.
            PrintPanelMsg(string.Format("[{0}]MovePair:grid{1}->{2},move:{3},pair:{4},side:{5},lots:{6},reason:{7},diff:{8}", pair.AccountID, moveOutGrid.Index, moveInGrid.Index, moveInGrid.Index - moveOutGrid.Index, pair.ID, pair.Side, pair.Lots, reason, (int)((pair.SpreadOnTrigger - moveInGrid.EntrySpread) / pair.SpreadTickSize)), true, true);
        }

        /// <summary>
        /// Only reports grids inside the band whose lots on the given side exceed their limit; it
        /// changes nothing.
        /// </summary>
        private void CheckOverSizeGrid(SubTrader subTrader, int upGridIndex, int lowGridIndex, PositionSide side)
        {
            List<Grid> overLotsGrids = subTrader.Grids.List.Where(g => g.Index >= upGridIndex && g.Index <= lowGridIndex && g.GetLots(side) > 0 && g.GetLots(side) > g.GridLotsLimit)
                .OrderBy(g => g.EntrySpread)
                .ToList();
            if (overLotsGrids.Count > 0)
            {
                PrintPanelMsg(string.Format("[{0}]存在Grid.Lots超过LotsLimit的情况,side:{1},grid.Index:{2}", subTrader.AccountID, side, string.Join(",", overLotsGrids.ConvertAll(g => g.Index))), true, true);
            }
        }

        /// <summary>
        /// Builds fresh Grid copies of the band, taken from the first sub-trader's grid list, and
        /// spreads lotsLimit single units over them at evenly spaced ideal positions.
        /// </summary>
        private List<Grid> GetIdealGridLotsMap(List<Grid> gridList, int upGridIndex, int lowGridIndex, int lotsLimit)
        {
            List<Grid> idealGridLotsMap = new List<Grid>();
            foreach (Grid grid in Trader.SubTraders[0].Grids.List)
            {
                if (grid.Index >= upGridIndex && grid.Index <= lowGridIndex)
                {
                    Grid newGrid = new Grid();
                    newGrid.Index = grid.Index;
                    newGrid.EntrySpread = grid.EntrySpread;
                    idealGridLotsMap.Add(newGrid);
                }
            }

            // Example: band 10..19 with lotsLimit 5 gives diffIndex 10/5 = 2, so the ideal
            // positions are 10, 12, 14, 16 and 18, each landing on the grid with the nearest
            // Index.
            double diffIndex = (lowGridIndex - upGridIndex + 1) / (lotsLimit * 1.0);
            for (int index = 0; index < lotsLimit; index++)
            {
                double idealIndex = upGridIndex + index * diffIndex;
                Grid grid = idealGridLotsMap.OrderBy(x => Math.Abs(idealIndex - x.Index)).FirstOrDefault();
                grid.GridLotsLimit += 1;
            }
            return idealGridLotsMap;
        }

        /// <summary>
        /// Adds lotsLimit units of GridLotsLimit to gridList inside the band. Method "0" places an
        /// evenly spaced pattern and shifts it to keep the combined peak low. Method "4" adds lots
        /// one at a time into gaps.
        /// </summary>
        private void SetLotsToGrid2(List<Grid> gridList, int upGridIndex, int lowGridIndex, int lotsLimit, string methodType = "0")
        {
            if (methodType == "0")
            {
                List<Grid> idealGridLotsMap = GetIdealGridLotsMap(gridList, upGridIndex, lowGridIndex, lotsLimit);
                List<Grid> filterIdealGridLotsMap = idealGridLotsMap.Where(g => g.GridLotsLimit > 0).ToList();
                // upOffset is zero or negative and lowOffset zero or positive, so every tried
                // shift keeps the pattern inside the band; a pattern at 10..18 in band 10..19
                // tries offsets 0 and 1.
                int upOffset = upGridIndex - filterIdealGridLotsMap.Min(g => g.Index);
                int lowOffset = lowGridIndex - filterIdealGridLotsMap.Max(g => g.Index);
                List<Tuple<int, int, double>> maxLotsAndOffsetMapList = new List<Tuple<int, int, double>>();
                for (int offset = upOffset; offset <= lowOffset; offset++)
                {
                    // Rebuilt for each offset because the loop below adds into these copies, and
                    // the trials must not accumulate.
                    List<Grid> allAccountGridLotsMap = GetAllAccountGridLotsMap(upGridIndex, lowGridIndex);
                    foreach (var grid in filterIdealGridLotsMap)
                    {
                        int gridIndexAfterOffset = grid.Index + offset;
                        var newGrid = allAccountGridLotsMap.Where(g => g.Index == gridIndexAfterOffset).FirstOrDefault();
                        newGrid.GridLotsLimit += grid.GridLotsLimit;
                    }
                    int maxLots = allAccountGridLotsMap.Max(g => g.GridLotsLimit);
                    // Absolute value of the pattern's mean distance from the band midpoint:
                    // pattern 10..18 in band 10..19 (midpoint 14.5) gives 0.5 at offset 0 and 0.5
                    // at offset 1.
                    double centreDistance = Math.Abs(filterIdealGridLotsMap.ConvertAll<double>(g => g.Index + offset - (upGridIndex + lowGridIndex) / 2.0).Average());
                    maxLotsAndOffsetMapList.Add(new Tuple<int, int, double>(offset, maxLots, centreDistance));
                }
                // Picks the offset with the lowest combined peak, then the one nearest the band
                // centre, then the smallest shift; in the 0.5 tie above with equal peaks, offset 0
                // wins.
                int lowestMaxLotsOffset = maxLotsAndOffsetMapList.OrderBy(t => t.Item2).ThenBy(t => t.Item3).ThenBy(t => Math.Abs(t.Item1)).FirstOrDefault().Item1;
                foreach (Grid grid in filterIdealGridLotsMap)
                {
                    int gridIndexAfterOffset = grid.Index + lowestMaxLotsOffset;
                    // Uses the shifted index as a list position, so gridList must be laid out with
                    // position equal to Index.
                    gridList[gridIndexAfterOffset].GridLotsLimit += grid.GridLotsLimit;
                }
            }
            else if (methodType == "4")
            {
                for (int index = 0; index < lotsLimit; index++)
                {
                    var rangeGrids = gridList.Where(g => g.Index >= upGridIndex && g.Index <= lowGridIndex).ToList();
                    // Grids at the band's lowest limit count as empty, so once every grid holds a
                    // lot the next round of lots starts again from upGridIndex.
                    var minLots = rangeGrids.Min(g => g.GridLotsLimit);
                    var unAllocatedGrids = rangeGrids.Where(g => g.GridLotsLimit == minLots).ToList();
                    var allocatedGrids = rangeGrids.Where(g => g.GridLotsLimit > minLots).ToList();

                    // Recomputed each round so the combined peak reflects lots added in earlier
                    // rounds.
                    var allAccountGridLotsMap = GetAllAccountGridLotsMap(upGridIndex, lowGridIndex);
                    var maxCumLots = allAccountGridLotsMap.Max(g => g.GridLotsLimit);
                    var maxCumLotsGridIndex = allAccountGridLotsMap.Where(g => g.GridLotsLimit == maxCumLots).Select(g => g.Index);

                    List<Grid> actualUnAllocatedGrids;
                    // Grids already at the combined peak are skipped, unless that would leave no
                    // candidate, in which case all lowest-limit grids stay eligible.
                    if (unAllocatedGrids.Count(g => !maxCumLotsGridIndex.Contains(g.Index)) > 0)
                    {
                        actualUnAllocatedGrids = unAllocatedGrids.Where(g => !maxCumLotsGridIndex.Contains(g.Index)).ToList();
                    }
                    else
                    {
                        actualUnAllocatedGrids = unAllocatedGrids;
                    }

                    Grid gridToAddLots;
                    if (allocatedGrids.Count == 0)
                    {
                        gridToAddLots = actualUnAllocatedGrids.OrderBy(_ => Math.Abs(_.Index - upGridIndex)).FirstOrDefault();
                    }
                    else
                    {
                        // Each later lot goes to the empty grid farthest from any allocated grid,
                        // which fills gaps evenly.
                        gridToAddLots = actualUnAllocatedGrids.OrderByDescending(_ => allocatedGrids.Min(a => Math.Abs(a.Index - _.Index))).FirstOrDefault();
                    }
                    // Trace with band 0..4, lotsLimit 3 and other sub-traders empty: the first lot
                    // goes to grid 0, the second to grid 4 (farthest from 0), the third to grid 2
                    // (two away from both).
                    gridToAddLots.GridLotsLimit += 1;
                }
            }
        }

        /// <summary>
        /// Returns copies of the band's grids whose GridLotsLimit is the sum over all sub-traders;
        /// the copies can be changed without touching any real grid.
        /// </summary>
        private List<Grid> GetAllAccountGridLotsMap(int upGridIndex, int lowGridIndex)
        {
            List<Grid> allAccountGridLotsMap = new List<Grid>();
            foreach (Grid g in Trader.SubTraders[0].Grids.List)
            {
                if (g.Index >= upGridIndex && g.Index <= lowGridIndex)
                {
                    Grid unionGrid = new Grid();
                    unionGrid.Index = g.Index;
                    unionGrid.EntrySpread = g.EntrySpread;
                    // Reads each sub-trader's grid at list position g.Index, which relies on every
                    // sub-trader sharing the first one's grid layout.
                    unionGrid.GridLotsLimit = Trader.SubTraders.ToList().Sum(s => s.Grids.List[g.Index].GridLotsLimit);
                    allAccountGridLotsMap.Add(unionGrid);
                }
            }
            return allAccountGridLotsMap;
        }

        /// <summary>
        /// Sets TPPoints on every pair whose GridIndex lies in the entered band, for the selected
        /// account or for all accounts, after a confirmation dialog that lists the affected pair
        /// IDs.
        /// </summary>
        private void buttonResetPairTPPoints_Click(object sender, EventArgs e)
        {
            if (comboBoxSelectSubGrid.SelectedItem == null) return;
            string selectedItem = comboBoxSelectSubGrid.SelectedItem.ToString();
            //选择账号
            string accountIDs;
            if (selectedItem == "All")
            {
                accountIDs = Trader.SubTraders.AccountIDs;
            }
            else
            {
                accountIDs = selectedItem;
            }
            //输入参数
            int upGridIndex, lowGridIndex;
            int tpPoints, gridInterval;
            // Fills the band limits and the TP value from the panel's input fields.
            ValidateSetGridPropertyInput(out upGridIndex, out lowGridIndex, out tpPoints, out gridInterval);
            // Both the "All" list and a single selection are handled as comma-separated account
            // IDs.
            List<string> accountIDList = accountIDs.Split(new char[] { ',' }).ToList();
            List<Pair> pairs = Trader.GetAllPairsInSubTraders()
                .Where(p => accountIDList.Contains(p.AccountID) && p.GridIndex >= upGridIndex && p.GridIndex <= lowGridIndex)
                .ToList();
            string pairIDs = string.Join(",", pairs.ConvertAll<int>(p => p.ID));
            //显示重设提示
            string message = "账号={0}\r\n属性={1}\t值={2}\tUpGridIndex={3}\tLowGridIndex={4}\tPairIDs={5}";
            message = string.Format(message, accountIDs, "PairTPPoints", tpPoints, upGridIndex, lowGridIndex, pairIDs);
            // Nothing is changed unless the user presses OK; the grids and pairs view is refreshed
            // only after the update.
            if (MessageBox.Show("设置PairTPPoints属性:\r\n" + message, "请确认", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                foreach (Pair p in pairs)
                {
                    p.TPPoints = tpPoints;
                    PrintPanelMsg(string.Format("设置Pair.TPPoints属性:Pair.ID={0},Pair.AccountID={1},Pair.GridIndex={2},Pair.TPPoints={3}", p.ID, p.AccountID, p.GridIndex, p.TPPoints), true, true);
                }
                RefreshGridsAndPairs(selectedItem);
            }
        }

        private void buttonClearDonePair_Click(object sender, EventArgs e)
        {
            foreach (SubTrader subTrader in Trader.SubTraders)
            {
                // Clearing runs on every sub-trader's pair list.
                subTrader.Pairs.ClearDonePair();
            }
        }

        private void buttonDailyResetStatistics_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("是否重置DailyStatistics?", "", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                foreach (SubTrader subTrader in Trader.SubTraders)
                {
                    // Resets the daily statistics of every sub-trader for the current shared
                    // trading day, only after confirmation.
                    subTrader.Statistics.DailyReset(SharedData.TradingDay);
                }
            }
        }

        private void buttonCheckContractPosWithProvider_Click(object sender, EventArgs e)
        {
            string errorMessage = "";
            // The error text is printed only when the strategy and account positions differ.
            bool isPositionMatched = Trader.CheckTraderPositionWithAccountPosition(out errorMessage);
            PrintPanelMsg("====策略和账户核对仓位,结果" + (isPositionMatched ? "正确" : "错误") + "====", true, true);
            if (!isPositionMatched)
                PrintPanelMsg(errorMessage, false, true);
        }

        private void buttonGarbageCollect_Click(object sender, EventArgs e)
        {
            // Forces an immediate full garbage collection.
            GC.Collect();
        }

        private void buttonSaveTraderFileToDB_Click(object sender, EventArgs e)
        {
        }

        private void buttonSaveQuoteAndTrade_Click(object sender, EventArgs e)
        {
            Trader.SaveQuotesAndTradesToFile(true);
        }

        private void buttonSendTestErrorMsg_Click(object sender, EventArgs e)
        {
            // Sends an Info-level message tagged with the first sub-trader's account.
            Trader.EmitErrorMsg("Test ErrorMsg, No action is need", ErrorLevelType.Info, Trader.SubTraders[0].AccountID);
        }

        private void buttonSaveOrderLog_Click(object sender, EventArgs e)
        {
            Trader.SaveOrderExLogToFile();
        }

        private void RefreshSubTraderData(string selectedItem)
        {
            // The recomputation runs first so the refreshes that follow read the updated grid and
            // pair data.
            ReCalcGridBenchAndSortSetupPairs();
            RefreshGridsAndPairs(selectedItem);
            RefreshStatistics();
            RefreshPnL(selectedItem);
            RefreshAccInfos();
        }

        /// <summary>
        /// Refreshes each account's displayed balance, scaled to units of ten thousand.
        /// </summary>
        private void UpdateFundBalance()
        {
            List<SubTrader> sortedSubTraders = GetSortedSubTraders();
            foreach (var subTrader in sortedSubTraders)
            {
                var accInfo = subTrader.AccInfo;
                int fundID = accInfo.SharedData.FundID;
                // A non-negative FundID takes the fund account's TodayEquity; otherwise the
                // trading account balance is used.
                if (fundID >= 0)
                {
                    FundAccount fundAccount = SharedData.GetFundAccount(fundID);
                    // Math.Round with no mode rounds halves to even: 1,234,567 becomes 123, and
                    // 1,225,000 becomes 122.
                    accInfo.Balance = Math.Round(fundAccount.TodayEquity / 10000.0, 0);
                }
                else
                {
                    accInfo.Balance = Math.Round(accInfo.SharedData.TradingAccount.Balance / 10000.0, 0);
                }

                PrintPanelMsg(string.Format("{0} {1} 刷新fundID={2} Balance={3}", accInfo.AccountID, accInfo.Alias, accInfo.SharedData.FundID, accInfo.Balance), true, true);
            }

        }

        private void buttonRefreshAccounts_Click(object sender, EventArgs e)
        {
            // Account info is refreshed before the balances are recalculated from it.
            RefreshAccInfos();
            UpdateFundBalance();
        }


    }
}
