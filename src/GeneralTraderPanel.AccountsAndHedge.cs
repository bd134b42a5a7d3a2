/*
 * Button and drop-down handlers for the trader panel form. They act on the current Trader's
 * sub-trader accounts and, for some buttons, on every trader in GeneralTrader.TraderDict: adding
 * and removing accounts, switching IsTradeDisable, saving logs and files, and repairing grids and
 * pairs from CSV files. They also merge pair lots, double the grid count, load lots settings from
 * the strategy's .param file and hedge pairs against each other. MergeLots and ManualHedgeBySpread
 * edit Pairs and Grids directly, so they first require the selected sub-trader to have
 * IsTradeDisable set and to pass IsGridHealthy. Results are reported through PrintPanelMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.Share;

namespace DrameTro.OQ.GSP {
    public partial class GeneralTraderPanel : Form {

        /// <summary>
        /// Reshapes each grid's open pairs so that each holds newLots, with the remainder on the
        /// last one. For every grid of the selected sub-trader, the grid's LongLots (then
        /// ShortLots) are handed out in chunks of newLots across its qualifying pairs in list
        /// order. Every touched pair gets the side's average SpreadOnAdjust. Pairs still left once
        /// the grid's lots are used up are marked Hedged.
        /// </summary>
        private void buttonMergeLots_Click(object sender, EventArgs e) {
           var subTrader = Trader.SubTraders[comboBoxSelectSubGrid.Text];
            // A null from the SubTraders indexer is treated as no valid account being selected.
            if (subTrader == null) {
                PrintPanelMsg("没有选择正确的SubTrader账号,不能MergeLots,请检查", true, true);
                return;
            }
            // Merging is allowed only while trading is switched off for this account, so no live
            // logic changes the pairs underneath.
            if (!subTrader.AccInfo.IsTradeDisable) {
                PrintPanelMsg("没有勾选IsTradeDisable,不能MergeLots,请检查", true, true);
                return;
            }
            var msg = "";
            Dictionary<int, string> resultGridIndex; Dictionary<int, string> resultSetupPairID;
            // Only the message is used from the health check; the two index dictionaries are
            // discarded here.
            if (!subTrader.IsGridHealthy(out msg, out resultGridIndex, out resultSetupPairID)) {
                PrintPanelMsg("检查Grid出错,不能MergeLots,请检查" + msg, true, true);
                return;
            }
            
            // Empty or non-numeric text is reported and nothing is merged.
            int newLots;
            if (!int.TryParse(textBoxMergeNewLots.Text, out newLots)) {
                PrintPanelMsg("MergeLots必须输入数字,请检查", true, true);
                return;
            }
            foreach (var grid in subTrader.Grids.List) {
                if (grid.LongLots > 0) {
                    int leaveLotsOnGrid = grid.LongLots;
                    // Only long pairs on this grid with positive Lots and status WaitTP,
                    // CloseSetupFilled or Rebase take part. The query is lazy, so Count, Average
                    // and the foreach each re-run it over Pairs.List.
                    var longPairs =
                        subTrader.Pairs.List.Where(
                            p => p.GridIndex == grid.Index && p.Side == OpenQuant.API.PositionSide.Long && p.Lots > 0 && 
                            (p.PairStatus == PairStatus.WaitTP || p.PairStatus == PairStatus.CloseSetupFilled || p.PairStatus == PairStatus.Rebase));
                    if (longPairs.Count() > 0) {
                        // The average is taken before any pair is changed, so every pair on this
                        // side gets the same value.
                        double avgSpread = longPairs.Average(p => p.SpreadOnAdjust);
                        foreach (var sPair in longPairs) {
                            // Example with LongLots=5 and newLots=2 over four pairs: the first
                            // gets 2 (3 left), the second gets 2 (1 left), the third gets 1 (0
                            // left) and the fourth is marked Hedged.
                            if (leaveLotsOnGrid >= newLots) {
                                sPair.Lots = newLots;
                                leaveLotsOnGrid -= sPair.Lots;
                                sPair.SpreadOnAdjust = avgSpread;
                            } else if (leaveLotsOnGrid < newLots && leaveLotsOnGrid > 0) {
                                sPair.Lots = leaveLotsOnGrid;
                                leaveLotsOnGrid -= sPair.Lots;
                                sPair.SpreadOnAdjust = avgSpread;
                            }else if (leaveLotsOnGrid == 0 ) {
                                sPair.PairStatus = PairStatus.Hedged;   
                            } else {
                                PrintPanelMsg("MergeLots Error：leaveLotsOnGrid<0", true, true); 
                            }
                        }
                    }
                }
                // The short side repeats the long-side logic using the grid's ShortLots and only
                // short pairs.
                if (grid.ShortLots > 0) {
                    int leaveLotsOnGrid = grid.ShortLots;
                    var shortPairs =
                        subTrader.Pairs.List.Where(
                            p => p.GridIndex == grid.Index && p.Side == OpenQuant.API.PositionSide.Short && p.Lots > 0 &&
                            (p.PairStatus == PairStatus.WaitTP || p.PairStatus == PairStatus.CloseSetupFilled || p.PairStatus == PairStatus.Rebase));
                    if (shortPairs.Count() > 0) {
                        double avgSpread = shortPairs.Average(p => p.SpreadOnAdjust);
                        foreach (var sPair in shortPairs) {
                            if (leaveLotsOnGrid >= newLots) {
                                sPair.Lots = newLots;
                                leaveLotsOnGrid -= sPair.Lots;
                                sPair.SpreadOnAdjust = avgSpread;
                            } else if (leaveLotsOnGrid < newLots && leaveLotsOnGrid > 0) {
                                sPair.Lots = leaveLotsOnGrid;
                                leaveLotsOnGrid -= sPair.Lots;
                                sPair.SpreadOnAdjust = avgSpread;
                            } else if (leaveLotsOnGrid == 0) {
                                sPair.PairStatus = PairStatus.Hedged;
                            } else {
                                PrintPanelMsg("MergeLots Error：leaveLotsOnGrid<0", true, true);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Prints the selected sub-trader's setup pairs: a count line, then the long list, then a
        /// separator and the short list. SortSetupPairs runs only after printing, so the printed
        /// order is the order the lists had before this call. Any exception is caught and printed
        /// to the panel.
        /// </summary>
        private void buttonPrintSetupPairs_Click(object sender, EventArgs e) {
            try {
                SubTrader subTrader = Trader.SubTraders[comboBoxSelectSubGrid.Text];
                if (subTrader == null) {
                    PrintPanelMsg("没有选择正确的SubTrader账号,不能PrintSetupPairs请检查", true, true);
                    return;
                }
                StringBuilder builder = new StringBuilder();
                //输出Long PairsList
                foreach (var sPair in subTrader.Pairs.SetupPairsLong) {
                    // The builder is empty only before the first long pair, so the header is
                    // written once. With no long pairs there is no header at all, because the
                    // separator is appended before the short pairs.
                    if (builder.Length == 0) {
                        //第一行不是pair而是header
                        builder.AppendLine(sPair.TitleToString());
                    }
                    builder.AppendLine(sPair.ToString());
                }
                builder.AppendLine("---");
                //输出Short PairsList
                foreach (var sPair in subTrader.Pairs.SetupPairsShort) {
                    builder.AppendLine(sPair.ToString());
                }
                PrintPanelMsg(string.Format("---SetupPairs:Long={0}升序,Short={1}降序---", subTrader.Pairs.SetupPairsLong.Count, subTrader.Pairs.SetupPairsShort.Count), true, true);
                PrintPanelMsg(builder.ToString(), true, true);
                // Sorting after output means a second click shows the sorted order.
                subTrader.Pairs.SortSetupPairs();
            }
            catch (Exception ex) {
                PrintPanelMsg("buttonPrintSetupPairs_Click Error:" + ex, true, true);
            }
        }

        /// <summary>
        /// Calls WriteSettingToDB on each sub-trader of the current Trader only, not on the other
        /// traders in TraderDict.
        /// </summary>
        private void buttonWriteSettingToFile_Click(object sender, EventArgs e) {
            foreach (var subTrader in Trader.SubTraders) {
                subTrader.WriteSettingToDB();
            }
        }

        /// <summary>
        /// Rebuilds the combo list on every drop-down. It holds the current sub-traders' IDs in
        /// GetSortedSubTraders order, followed by IDs from shared data whose strategy name, type
        /// and instrument match this trader. The second group is not filtered against the first, so
        /// an account that is already a sub-trader and also has matching shared data is listed
        /// twice.
        /// </summary>
        private void comboBoxAddOrDeleteAccount_DropDown(object sender, EventArgs e) {
            var accountIDs = new List<string>();
            accountIDs.AddRange(GetSortedSubTraders().ConvertAll(t => t.AccountID));
            //自己可添加的SubTrader都在SharedData中
            var sharedDatas = SharedData.GetAllSharedData().ToList();
            // All three TraderID fields must match; shared data of other strategies or instruments
            // is not offered.
            var tradersNotInGrid = sharedDatas.Where(sd =>
                sd.StrategyName == Trader.TraderID.StrategyName
                && sd.StrategyType == Trader.TraderID.StrategyType
                && sd.InstrumentFullSymbol == Trader.TraderID.InstrumentTitle).Select(sd => sd.AccountID).ToList();
            accountIDs.AddRange(tradersNotInGrid);
            comboBoxAddOrDeleteAccount.Items.Clear();
            comboBoxAddOrDeleteAccount.Items.AddRange(accountIDs.ToArray());
        }

        /// <summary>
        /// Adds the typed or selected account as a new sub-trader. This happens only if some shared
        /// data has that AccountID, no current sub-trader has it, and the user confirms. Its
        /// AccountInfo is taken from the strategy's .param file when that file exists and lists the
        /// account. Otherwise Initialize receives a null AccountInfo.
        /// </summary>
        private void buttonAddSubTrader_Click(object sender, EventArgs e) {
            string selectAccountID = comboBoxAddOrDeleteAccount.Text;
            List<SharedData> sharedDatas = SharedData.GetAllSharedData().ToList();

            // This check matches shared data by AccountID alone, without the strategy filter used
            // when filling the drop-down.
            if (sharedDatas.Exists(sd => sd.AccountID == selectAccountID) && !Trader.SubTraders.ToList().Exists(subt => subt.AccountID == selectAccountID)) {
                if (System.Windows.Forms.MessageBox.Show("添加账号" + selectAccountID + "?", "请确认", MessageBoxButtons.OKCancel) ==
                    DialogResult.OK) {
                    // The path is FilePath, a slash, then StrategyType_InstrumentTitle.param. For
                    // example, FilePath "X", type "T" and title "I" give "X/T_I.param".
                    string filePath = Trader.TraderID.FilePath + "/" + Trader.TraderID.StrategyType + "_" +
                                      Trader.TraderID.InstrumentTitle + ".param";
                    AccountInfo newAccountInfo = null;
                    //从GeneralTrader.param文件中获取该SubTrader的AccountInfo
                    if (System.IO.File.Exists(filePath)) {
                        var data = Utility.Xml2Obj<GeneralTraderData>(Utility.ReadFile(filePath));
                        // The first sub-trader entry with a matching AccountID wins; no match
                        // leaves newAccountInfo null.
                        newAccountInfo = data.SubTraders.SubTraders.Where(subt => subt.AccountID == selectAccountID).Select(subt => subt.AccInfo).FirstOrDefault();
                    }

                    // Cannot be null here because the outer Exists check already found this
                    // AccountID.
                    SharedData data2 = sharedDatas.Where(sd => sd.AccountID == selectAccountID).FirstOrDefault();
                    SubTrader newTrader = new SubTrader();
                    newTrader.Initialize(Trader, data2, newAccountInfo);
                    Trader.SubTraders.Add(newTrader);
                }
            }
        }

        /// <summary>
        /// Removes the sub-trader by AccountID after confirmation. Nothing happens if no current
        /// sub-trader has that ID.
        /// </summary>
        private void buttonDeleteSubTrader_Click(object sender, EventArgs e) {
            string selectAccountID = comboBoxAddOrDeleteAccount.Text;
            if (Trader.SubTraders.ToList().Exists(subt => subt.AccountID == selectAccountID)) {
                if (System.Windows.Forms.MessageBox.Show("移除账号" + selectAccountID + "?", "请确认", MessageBoxButtons.OKCancel) ==
                   DialogResult.OK) {
                    Trader.SubTraders.Remove(selectAccountID);
                }
            }
        }


        /// <summary>
        /// Clears IsTradeDisable on every sub-trader of the current Trader, then refreshes the
        /// account display. If the strategy is not started, the user is first offered to start it.
        /// Declining that still leads to the second confirmation, so accounts can be enabled while
        /// the strategy stays stopped.
        /// </summary>
        private void buttonEnableAllSubTrader_Click(object sender, EventArgs e) {
            if (!Trader.IsStarted) {
                if (System.Windows.Forms.MessageBox.Show("目前还未启动策略,是否启动策略?", "请确认", MessageBoxButtons.OKCancel) == DialogResult.OK) {
                    buttonStartStrategy_Click(sender, e);
                }
            }
            if (System.Windows.Forms.MessageBox.Show("启动所有账号,将取消所有SubTrader的IsTradeDisable\r\nAccountIDs=" + Trader.SubTraders.AccountIDs, "请确认", MessageBoxButtons.OKCancel) == DialogResult.OK) {
                foreach (var subTrader in Trader.SubTraders) {
                    subTrader.AccInfo.IsTradeDisable = false;
                }
                RefreshAccInfos();
            }
        }

        /// <summary>
        /// Creates a folder named from OpenQuant's Clock in yyMMdd_HHmmss form under FilePath/Log.
        /// A time of 09:05:07 gives a name ending in _090507. Every trader in TraderDict then saves
        /// its restore log into that one folder.
        /// </summary>
        private void buttonSavePairLog_Click(object sender, EventArgs e) {
            string saveDate = OpenQuant.API.Clock.Now.ToString("yyMMdd_HHmmss");
            string path = Trader.TraderID.FilePath + "/Log/" + saveDate;
            if (!System.IO.Directory.Exists(path)) {
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(path);
                dir.Create();
            }
            // All traders write into the folder built from the current trader's FilePath, not each
            // into its own path.
            foreach (var trader in GeneralTrader.TraderDict.Values) {
                trader.SaveRestoreLogToFile(path);
            }
        }

        private void buttonSortSubTraders_Click(object sender, EventArgs e) {
            Trader.SubTraders.Sort();
        }


        /// <summary>
        /// Calls SaveTraderFile(false, "") on every trader in TraderDict, not only the current one.
        /// </summary>
        private void buttonSaveAllTradeData_Click(object sender, EventArgs e) {
            foreach (var trader in GeneralTrader.TraderDict.Values) {
                trader.SaveTraderFile(false, "");
            }
        }

        /// <summary>
        /// The range string is passed unchanged to RefreshSubTraderData, which picks the accounts
        /// it covers.
        /// </summary>
        private void buttonRefreshAccount1_5_Click(object sender, EventArgs e) {
            RefreshSubTraderData("1-5");
        }
        private void buttonRefreshAccount6_10_Click(object sender, EventArgs e) {
            RefreshSubTraderData("6-10");
        }

        /// <summary>
        /// Clears history pairs for every sub-trader of the current Trader, passing true to
        /// ClearHistoryPair.
        /// </summary>
        private void buttonClearHistoryPair_Click(object sender, EventArgs e) {
            foreach (var subTrader in Trader.SubTraders) {
                subTrader.Pairs.ClearHistoryPair(true);
            }
        }

        /// <summary>
        /// Hedges pairs listed in a user-chosen CSV file. The first line is skipped as a header.
        /// Column 1 is the AccountID and column 2 the pair ID; column 0 is not read. Each found
        /// pair is set to HedgeReady and its grid is told that all of the pair's lots were hedged.
        /// A row with fewer than three fields, or a non-numeric ID, throws out of the handler after
        /// earlier rows have already been applied.
        /// </summary>
        private void buttonHedgeFromFile_Click(object sender, EventArgs e) {
            //选择需要Hedge的Pair文件
            var dialog = new OpenFileDialog();
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() == DialogResult.OK) {
                string strName = dialog.FileName;
                textBoxFixFileName.Text = strName;
                //新读入外部信号
                String[] lines = System.IO.File.ReadAllLines(strName);
                //从第二行开始，为交易信号
                for (int i = 1; i < lines.Length; i++) {
                    String[] items = lines[i].Split(',');
                    //AccountID,PairID
                    string accountID = items[1];
                    int pairID = int.Parse(items[2]);
                    //Hedge Pair
                    SubTrader subTrader = Trader.SubTraders[accountID];
                    // A row whose account or pair is unknown is reported and skipped; the other
                    // rows are still hedged.
                    var pair = subTrader == null ? null : subTrader.Pairs.GetItemByID(pairID);
                    if (pair == null) {
                        PrintPanelMsg("HedgePair不存在,AccountID=:" + accountID + " PairID" + pairID, true, true);
                        continue;
                    }
                    // The status is set before OnPairHedged, so the grid update sees the pair
                    // already as HedgeReady.
                    pair.PairStatus = PairStatus.HedgeReady;
                    subTrader.Grids.OnPairHedged(pair, pair.Lots);
                    PrintPanelMsg("HedgePair,AccountID=:" + accountID + " PairID" + pairID, true, true);
                }
            }
        }



        /// <summary>
        /// Applies grid settings from a user-chosen CSV file, skipping the header line. Columns 1
        /// to 5 are AccountID, direction, spread limit, grid index and lots limit. Only Direction
        /// and GridLotsLimit are written to the grid. The spread limit is only compared with the
        /// grid's EntrySpread for the printed SpreadAlign flag.
        /// </summary>
        private void buttonFixGridFromFile_Click(object sender, EventArgs e) {
            var dialog = new OpenFileDialog();
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() == DialogResult.OK) {
                string strName = dialog.FileName;
                textBoxFixFileName.Text = strName;
                //新读入外部信号
                String[] lines = System.IO.File.ReadAllLines(strName);
                //从第二行开始，为交易信号
                for (int i = 1; i < lines.Length; i++) {
                    String[] items = lines[i].Split(',');
                    //AccountID,Direction,SpreadLimint,GridIndex,GridLotsLimit
                    string accountID = items[1];
                    int direction = int.Parse(items[2]);
                    double spreadLimit = double.Parse(items[3]);
                    int gridIndex = int.Parse(items[4]);
                    int gridLotsLimit = int.Parse(items[5]);
                    SubTrader subTrader = Trader.SubTraders[accountID];
                    var grid = subTrader.Grids[gridIndex];
                    grid.Direction = direction;
                    grid.GridLotsLimit = gridLotsLimit;
                    // SpreadAlign is true when the two spreads differ by less than 0.01. For
                    // example, EntrySpread 12.5 and a file value of 12.505 give true.
                    PrintPanelMsg("FixGrid,AccountID=" + accountID + ",gridIndex=" + gridIndex + ",SpreadAlign=" + (Math.Abs(grid.EntrySpread - spreadLimit) < 0.01) + ",Direction=" + direction + ",LotsLimit=" + gridLotsLimit, true, true);
                }
            }
        }

        /// <summary>
        /// Sets IsTradeDisable on every sub-trader of every trader in TraderDict after one
        /// confirmation. Newly disabled accounts are reported on the panel. Accounts that were
        /// already disabled are only appended to GSP_log.log in that trader's FilePath, stamped
        /// with the system clock's DateTime.Now.
        /// </summary>
        private void buttonDisableAllStrategy_Click(object sender, EventArgs e) {
            if (System.Windows.Forms.MessageBox.Show("是否Disable所有策略", "", MessageBoxButtons.OKCancel) == DialogResult.OK) {
                foreach (var trader in GeneralTrader.TraderDict.Values) {
                    foreach (var subTrader in trader.SubTraders) {
                        if (!subTrader.AccInfo.IsTradeDisable) {
                            subTrader.AccInfo.IsTradeDisable = true;
                            PrintPanelMsg(trader.TraderID.StrategyName + " " + subTrader.AccountID + " 新设置为TradeDisable", true, true);
                        }
                        else {
                            var msg = trader.TraderID.StrategyName + " " + subTrader.AccountID + " 已经设置为TradeDisable";
                            var file = trader.TraderID.FilePath + "/GSP_log.log";
                            System.IO.File.AppendAllText(file, DateTime.Now + " " + msg + "\r\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs up filled setup pairs after a backup import and hedges each couple in every
        /// sub-trader of the current Trader. A pair qualifies when it is CloseSetupFilled with
        /// Setup offset and a non-zero OpenPairID. The pair fetched by that ID must also be
        /// CloseSetupFilled and Setup, carry the same OpenPairID, have equal Lots and be on the
        /// opposite side.
        /// </summary>
        private void buttonHedgeAfterImportPbak_Click(object sender, EventArgs e) {
            if (System.Windows.Forms.MessageBox.Show("导入落盘文件后,对Pair进行手动Hedge?", "", MessageBoxButtons.OKCancel) == DialogResult.OK) {
                foreach (var subTrader in Trader.SubTraders) {
                    //找出平仓Pair(OpeningOrder)与对应的开仓Pair(SetupFilled)
                    foreach (Pair pair in subTrader.Pairs.List) {
                        if (pair.PairStatus == PairStatus.CloseSetupFilled && pair.PairOffset == PairOffset.Setup && pair.OpenPairID != 0) {
                            Pair pair2 = subTrader.Pairs.GetItemByID(pair.OpenPairID);
                            if (pair2 != null && pair2.PairStatus == PairStatus.CloseSetupFilled && pair2.PairOffset == PairOffset.Setup && pair2.OpenPairID == pair.OpenPairID && pair2.Lots == pair.Lots && pair2.Side != pair.Side) {
                                // Both pairs become HedgeReady at once. When the loop later
                                // reaches the partner, it no longer passes the CloseSetupFilled
                                // test, so each couple is hedged only once.
                                pair.PairStatus = PairStatus.HedgeReady;
                                subTrader.Grids.OnPairHedged(pair, pair.Lots);
                                pair2.PairStatus = PairStatus.HedgeReady;
                                subTrader.Grids.OnPairHedged(pair2, pair2.Lots);
                                // Hedged points are always short fill minus long fill. A long pair
                                // filled at 10 with its partner short at 13 gives 3, and the
                                // reverse roles give 13-10=3 as well.
                                var spread = pair.Side == OpenQuant.API.PositionSide.Long ? pair2.SpreadOnFill - pair.SpreadOnFill : pair.SpreadOnFill - pair2.SpreadOnFill;
                                PrintPanelMsg("HedgePair,AccountID=" + subTrader.AccountID + ",newPairID=" + pair.ID + ",hedgePairID=" + pair2.ID + ",hedgedPoints=" + spread, true, true);
                            }

                        }
                    }
                }
            }
        }

        private void buttonRefreshStatistics_Click(object sender, EventArgs e) {
            RefreshStatistics();
        }

        /// <summary>
        /// Doubles every sub-trader's grid count while keeping each grid's state. It builds a new
        /// GridList with the same tick size, grid size and bench but twice GridLimitNumber, and
        /// copies Position. Every new grid's limits, direction and TP points are zeroed. Each old
        /// grid's settings and lots are then copied onto the matching new grid, and every pair's
        /// GridIndex is remapped through the old-to-new index table.
        /// </summary>
        private void buttonExtendGrids_Click(object sender, EventArgs e) {
            //扩张Grid_GSP1.0目前的Grid都在第一页,而且固定50格,导致目前SHFE和CFFEX的Grid不够大
            if (System.Windows.Forms.MessageBox.Show("将所有账号的GridLimitNumber数量扩展1倍,必须在Grid检查正确的状态下操作", "请确认", MessageBoxButtons.OKCancel) ==
                DialogResult.OK) {
                foreach (var subTrader in Trader.SubTraders) {
                    GridList newGridList = new GridList();
                    newGridList.CreateEmptyGrid(subTrader.Grids.SpreadTickSize, subTrader.Grids.GridLimitNumber * 2, subTrader.Grids.GridSizeTickNumber, subTrader.Grids.GridBench);
                    newGridList.Position = subTrader.Grids.Position;
                    foreach (var newGrid in newGridList.List) {
                        newGrid.GridLotsLimit = 0;
                        newGrid.Direction = 0;
                        newGrid.TPPoints = 0;
                    }
                    //扩充Grid并保存LongLots,ShortLots状态
                    var oldGridIndex2NewGridIndex = new Dictionary<int, int>();
                    foreach (var oldGrid in subTrader.Grids.List) {
                        //Grid的全局价格范围是一样的,不用修改,值修改了1-50的Grid
                        //由于不知道代码中使用GridIndex的方式,所以只有恢复原有的GridLots状态
                        var newGrid = newGridList.List.Where(
                            grid => ((oldGrid.Index % 2 == 0 && grid.EntrySpread == oldGrid.EntrySpread && grid.Index % 2 == 0)
                                || (oldGrid.Index % 2 == 1 && grid.EntrySpread == oldGrid.EntrySpread && grid.Index % 2 == 1))
                                && grid.EntrySpread == oldGrid.EntrySpread).FirstOrDefault();
                        // If no new grid matches, newGrid is null and this line throws.
                        // Sub-traders handled earlier in the loop keep their new grids.
                        oldGridIndex2NewGridIndex[oldGrid.Index] = newGrid.Index;
                        newGrid.GridLotsLimit = oldGrid.GridLotsLimit;
                        newGrid.Direction = oldGrid.Direction;
                        newGrid.TPPoints = oldGrid.TPPoints;
                        newGrid.LongLots = oldGrid.LongLots;
                        newGrid.ShortLots = oldGrid.ShortLots;
                    }
                    // The index table is already complete, so replacing Grids before remapping
                    // pairs does not affect the lookup.
                    subTrader.Grids = newGridList;   
                    //恢复Pair对应的GridIndex
                    foreach (var pair in subTrader.Pairs.List) {
                        // A pair whose GridIndex was not an old grid index makes the dictionary
                        // lookup throw.
                        var newIndex = oldGridIndex2NewGridIndex[pair.GridIndex];
                        pair.GridIndex = newIndex;
                    }
                }
            }
        }

        /// <summary>
        /// 载入默认参数文件并对比参数
        /// </summary>
        private void buttonCheckLotsWithAccountInfo_Click(object sender, EventArgs e) {
            // Delegates entirely to CheckDefaultParam, which loads the default parameter file and
            // compares it with current settings.
            CheckDefaultParam();
        }

        /// <summary>
        /// After confirmation, overwrites three AccountInfo fields of each current sub-trader with
        /// the values in the strategy's .param file. It then prints a per-account change report and
        /// refreshes the account display. A missing file or a missing account is reported in the
        /// same text, and nothing is changed for it.
        /// </summary>
        private void buttonLoadLotsFromAccountInfo_Click(object sender, EventArgs e) {
            var result = System.Windows.Forms.MessageBox.Show("从默认参数中载入Lots设置,是否载入?", "", MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation);
            if (result == DialogResult.OK) {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("====Load Lots from AccInfo====");
                string filePath = Trader.TraderID.FilePath + "/" + Trader.TraderID.StrategyType + "_" +
                                  Trader.TraderID.InstrumentTitle + ".param";
                if (System.IO.File.Exists(filePath)) {
                    var data = Utility.Xml2Obj<GeneralTraderData>(Utility.ReadFile(filePath));
                    var accountInfos = data.SubTraders.SubTraders.Select(trader => trader.AccInfo).ToList();
                    foreach (var subTrader in Trader.SubTraders) {
                        var originalInfo = subTrader.AccInfo;
                        // Accounts are matched by AccountID. Only MaxLotsTotal, MinAccAvailable
                        // and GridLotsLimit are copied, and each change is logged as old->new.
                        var newInfo = accountInfos.Where(info => info.AccountID == originalInfo.AccountID).FirstOrDefault();
                        if (newInfo != null) {
                            // If no field differs, the report line for the account is just its ID
                            // in brackets.
                            string msg = string.Format("[{0}]", subTrader.AccountID); 
                            if (subTrader.AccInfo.MaxLotsTotal != newInfo.MaxLotsTotal) {
                                msg += string.Format(" MaxLotsTotal:{0}->{1}", subTrader.AccInfo.MaxLotsTotal,
                                    newInfo.MaxLotsTotal);
                                subTrader.AccInfo.MaxLotsTotal = newInfo.MaxLotsTotal;
                            }
                            if (subTrader.AccInfo.MinAccAvailable != newInfo.MinAccAvailable) {
                                msg += string.Format(" MinAccAvailable:{0}->{1}", subTrader.AccInfo.MinAccAvailable,
                                    newInfo.MinAccAvailable);
                                subTrader.AccInfo.MinAccAvailable = newInfo.MinAccAvailable;
                            }
                            if (subTrader.AccInfo.GridLotsLimit != newInfo.GridLotsLimit) {
                                msg += string.Format(" GridLotsLimit:{0}->{1}", subTrader.AccInfo.GridLotsLimit,
                                    newInfo.GridLotsLimit);
                                subTrader.AccInfo.GridLotsLimit = newInfo.GridLotsLimit;
                            }
                            builder.AppendLine(msg);
                        }
                        else {
                            builder.AppendLine(string.Format("[{0}] 无默认参数",subTrader.AccountID));
                        }
                    }
                }
                else {
                    builder.AppendLine(string.Format("默认参数文件不存在:{0}", filePath));
                }
                PrintPanelMsg(builder.ToString(), true, true);
                RefreshAccInfos();
            }
        }

        private void buttonSaveDefaultParamFile_Click(object sender, EventArgs e) {
            SaveDefaultParam();
        }

        /// <summary>
        /// Hedges filled pairs of the side with fewer pairs against pairs of the other side by
        /// spread offset. Every CloseSetupFilled pair counts as in the market. The side with fewer
        /// such pairs, counted as pairs and not as lots, is "my" side; a tie picks Short. A hedge
        /// splits lots, updates grids and statistics, and re-checks grid health at the end.
        /// </summary>
        private void buttonManualHedgeBySpread_Click(object sender, EventArgs e) {
            try {
                var subTrader = Trader.SubTraders[comboBoxSelectSubGrid.Text];
                if (subTrader == null) {
                    PrintPanelMsg("没有选择正确的SubTrader账号,不能ManualHedge,请检查", true, true);
                    return;
                }

                int hedgeTickNum = 0;
                // The tick count sets how far below my pair's offset a counterpart's
                // SpreadOffsetToSetup may lie and still be accepted.
                if (!Int32.TryParse(textBoxManualHedgeBySpreadTickNum.Text, out hedgeTickNum)) {
                    MessageBox.Show("参数必须输入数字!");
                    return;
                }
                //检查IsTradeDisable状态
                if (!subTrader.AccInfo.IsTradeDisable) {
                    MessageBox.Show("IsTradeDisable状态下才能ManualHedge");
                    return;
                }
                //检查Grid状态
                var msg = "";
                Dictionary<int, string> resultGridIndex; Dictionary<int, string> resultSetupPairID;
                if (!subTrader.IsGridHealthy(out msg, out resultGridIndex, out resultSetupPairID)) {
                    MessageBox.Show("Grid检查通过才能ManualHedge");
                    return;
                }
                var allInMarketPairs = subTrader.Pairs.List.Where(p => p.PairStatus == PairStatus.CloseSetupFilled);
                // For example, 3 long and 5 short filled pairs make Long my side; 4 and 4 make it
                // Short.
                OpenQuant.API.PositionSide mySide = allInMarketPairs.Count(p => p.Side == OpenQuant.API.PositionSide.Long) < allInMarketPairs.Count(p => p.Side == OpenQuant.API.PositionSide.Short) ? OpenQuant.API.PositionSide.Long : OpenQuant.API.PositionSide.Short;
                int myDirection = mySide == OpenQuant.API.PositionSide.Long ? 1 : -1;
                //遍历我方所有已成交的平仓订单
                var mySidePairs = allInMarketPairs.Where(p => p.Side == mySide);
                //对方之产生平仓信号，开仓部分在不活跃账号中
                //如果设置订单将要产生的最小Spread
                var otherSidePairs = allInMarketPairs.Where(p => p.Side != mySide);
                // Ordering buffers my side's pairs once when the loop starts. Long pairs go from
                // highest fill spread down, short pairs from lowest up.
                mySidePairs = mySidePairs.OrderByDescending(p => (p.SpreadOnFill * myDirection));

                //Hedge掉所有的平仓订单
                int hedgedPairNum = 0;
                foreach (var myPair in mySidePairs) {
                    //得到对手的Pair
                    var otherPairs = otherSidePairs.Where(p => p.SpreadOffsetToSetup >= (myPair.SpreadOffsetToSetup - hedgeTickNum * subTrader.Grids.SpreadTickSize)).OrderBy(p => p.SpreadOffsetToSetup);
                    var otherPair = otherPairs.FirstOrDefault();
                    if (otherPair != null) {
                        int hedgeLots = 0; //本次Hedge的总数量
                        // The smaller Lots is hedged, and the larger pair stays CloseSetupFilled
                        // with the difference. For example, my 3 lots against other 5 hedge 3; my
                        // pair becomes HedgeReady and the other keeps 2 lots and can be matched
                        // again.
                        if (myPair.Lots < otherPair.Lots) {
                            hedgeLots = myPair.Lots;
                            myPair.PairStatus = PairStatus.HedgeReady;
                            otherPair.PairStatus = PairStatus.CloseSetupFilled;
                            otherPair.Lots = otherPair.Lots - hedgeLots;
                        } else if (myPair.Lots == otherPair.Lots) {
                            hedgeLots = myPair.Lots;
                            myPair.PairStatus = PairStatus.HedgeReady;
                            otherPair.PairStatus = PairStatus.HedgeReady;
                        } else {
                            hedgeLots = otherPair.Lots;
                            myPair.PairStatus = PairStatus.CloseSetupFilled;
                            otherPair.PairStatus = PairStatus.HedgeReady;
                            myPair.Lots = myPair.Lots - hedgeLots;
                        }
                        //更新Grid状态
                        subTrader.Grids.OnPairHedged(myPair, hedgeLots);
                        subTrader.Grids.OnPairHedged(otherPair, hedgeLots);
                        //更新统计数据
                        var hedgedSpread = (otherPair.SpreadOnFill - myPair.SpreadOnFill) * myDirection;
                        subTrader.Statistics.OnPairHedged(hedgedSpread, hedgeLots);
                        hedgedPairNum++;
                        PrintPanelMsg(string.Format("[{6}]#HedgePairBySpread hedgedSpread={0} hedgedLots={1} myPair:[{7}]{2}@{3} {8} {9} otherPair:[{10}]{4}@{5} {11} {12}",
                            hedgedSpread, hedgeLots, myPair.Side, myPair.SpreadOnAdjust, otherPair.Side, otherPair.SpreadOnAdjust, myPair.AccountID, myPair.ID, myPair.PairStatus, myPair.Lots, otherPair.ID, otherPair.PairStatus, otherPair.Lots), true, true);
                    }//otherPair不为null

                }
                PrintPanelMsg("HedgePairBySpread完成,总共HedgePair数量="  + hedgedPairNum, true, true);
                // Setup pairs are re-sorted after the hedges. A failed health check afterwards
                // only warns; the hedges stay applied.
                subTrader.Pairs.SortSetupPairs();

                if (!subTrader.IsGridHealthy(out msg, out resultGridIndex, out resultSetupPairID)) {
                    MessageBox.Show("Hedge结束,但当前CheckGrid出错,请检查");
                }


            }
            catch (Exception ex) {
                // Errors here go to Trader.Print instead of the panel message area.
                Trader.Print("ManualHedgePair Error: " + ex);
            }
        }

    }
}
