/*
 * Saves a timestamped snapshot of the trader file, previews and imports filled pairs from an XML
 * export file or a line-based pbak backup, copies trader, pair and grid parameters from an export
 * file, and manually hedges lots between two grids of one sub-trader. The select-file handler
 * writes the chosen path into textBoxImportFileName, and the import and copy handlers read that
 * path back, so selecting a file normally comes first. Both import paths read the file again at
 * import time instead of reusing the previewed list. Export files are parsed as a list of named
 * property items, and each item's value is itself XML that is deserialized separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;
using DrameTro.OQ.StrategyBase;
using DrameTro.OQ.Share;


namespace DrameTro.OQ.GSP
{
    public partial class GeneralTraderPanel : Form
    {
        /// <summary>
        /// Writes the current trader file into a SnapShot subfolder of the trader's file path,
        /// creating the folder the first time. The file name is built from the strategy name and a
        /// local yyyyMMdd_HHmmss timestamp, so two snapshots taken within the same second get the
        /// same name.
        /// </summary>
        private void buttonSaveTraderFileSnapshot_Click(object sender, EventArgs e)
        {
            var snapShotPath = Trader.TraderID.FilePath + @"/SnapShot";
            if (!Directory.Exists(snapShotPath))
            {
                DirectoryInfo info = new DirectoryInfo(snapShotPath);
                info.Create();
            }
            var fName = snapShotPath + @"/SnapShot." + Trader.TraderID.StrategyName+@"."+DateTime.Now.ToString("yyyyMMdd_HHmmss")+".bak";
            Trader.SaveTraderFile(false, fName);
        }  

        /// <summary>
        /// Lets the user pick a file, with the extension filter chosen by the radio buttons, and
        /// previews its pairs in the grid view without changing the trader. For export files, the
        /// preview text also starts with the parameter and grid differences against the current
        /// configuration.
        /// </summary>
        private void buttonSelectImportFile_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter =
                    radioButtonImportExport.Checked ? "Pairs导出文件(*.export)|*.export" : "Pairs备份文件(*.pbak)|*.pbak";
                openFileDialog.RestoreDirectory = true;
                openFileDialog.FilterIndex = 1;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string fName = openFileDialog.FileName;
                    textBoxImportFileName.Text = fName;
                    List<Pair> pairs = null; 
                    if(radioButtonImportExport.Checked)
                    {
                        var diffStr = CompareConfigWithExportFile(fName);
                        pairs = ReadPairsFormExportFile(fName);
                        dataGridViewImportFile.DataSource = pairs;
                        diffStr += string.Format("准备导入Pairs:\r\n{0}",GetPairsInfo(pairs));
                        textBoxImportFileInfo.Text = diffStr;
                    }
                    else if (radioButtonImportPbak.Checked)
                    {
                        pairs = ReadPBakFile(fName);
                        // With the checkbox set, only pairs whose SetupTime is not earlier than
                        // the loaded trader file's last save time are kept; the import handler
                        // applies the same filter.
                        if (checkBoxImportFromLastSaveTime.Checked)
                        {
                            pairs = pairs.Where(p => p.SetupTime >= Trader.LoadedFileLastSaveTime).ToList();
                        }
                        dataGridViewImportFile.DataSource = pairs; 
                        string info = string.Format("准备导入Pairs:\r\n{0}", GetPairsInfo(pairs));
                        textBoxImportFileInfo.Text = info;
                    }
                    
                   
                }
            }
            catch (Exception ex)
            {
               // Errors go only to the console. A parse failure can therefore leave the new file
               // name showing next to the previous preview.
               Console.WriteLine("选择导入文件错误 error:"+ ex);
            }
        }
        /// <summary>
        /// Does nothing if the file in the text box is missing or the user cancels.
        /// ImportFilledPairsToTrader then asks for a second confirmation before any pair is added.
        /// </summary>
        private void buttonImportFile_Click(object sender, EventArgs e)
        {
            try
            {
                string fName = textBoxImportFileName.Text;
                if(File.Exists(fName) && MessageBox.Show("导入文件:"+fName,"确认",MessageBoxButtons.OKCancel)==DialogResult.OK)
                {
                    if (radioButtonImportExport.Checked)
                    {
                        var setupPairs = ReadPairsFormExportFile(fName);
                        // Only pairs from export files are moved to their nearest grid and passed
                        // with isResetPairID set to true; pbak pairs go through unchanged with
                        // false.
                        ResetPairGridIndex(setupPairs);
                        ImportFilledPairsToTrader(setupPairs,true);
                        // The count printed is the number of pairs read from the file, not the
                        // number the sub-traders accepted.
                        PrintPanelMsg(string.Format("Count={0},FileName={1}", setupPairs.Count, fName), true, true);
                    }
                    else if (radioButtonImportPbak.Checked)
                    {
                        var setupPairs = ReadPBakFile(fName); 
                        if(checkBoxImportFromLastSaveTime.Checked)
                        { 
                            setupPairs = setupPairs.Where(p => p.SetupTime >= Trader.LoadedFileLastSaveTime).ToList(); 
                        }
                        ImportFilledPairsToTrader(setupPairs, false);
                        PrintPanelMsg(string.Format("Count={0},FileName={1}", setupPairs.Count, fName),true, true); 
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("导入文件错误 error:" + ex);
                // Pairs are imported one at a time, so an exception partway through leaves the
                // earlier pairs already imported, which is what this message asks the user to
                // check.
                PrintPanelMsg("导入文件错误,此前的Pairs可能已导入,请检查 error:" + ex, true, true);
            }
        }
         
        /// <summary>
        /// For each pair, checks whether the grid at its stored GridIndex has an EntrySpread within
        /// one SpreadTickSize of the pair's SpreadOnTrigger; if not, the pair is moved to the grid
        /// with the nearest EntrySpread. Example: tick 1, SpreadOnTrigger 12, stored grid
        /// EntrySpread 10 gives a difference of 2, which is at least 1, so among grids at 10, 12
        /// and 14 the 12 grid's Index is assigned. A difference exactly equal to the tick also
        /// triggers the search, and on ties the first grid in list order wins.
        /// </summary>
        private void ResetPairGridIndex(List<Pair> setupPairs)
        {
            foreach (Pair p in setupPairs)
            {
                var Sub = Trader.SubTraders[p.AccountID];
                var grids = Sub.Grids;
                if (Math.Abs(grids[p.GridIndex].EntrySpread - p.SpreadOnTrigger) >= Trader.TraderParam.SpreadTickSize)
                {
                    var grid = grids.List.OrderBy(c => Math.Abs(c.EntrySpread - p.SpreadOnTrigger))
                        .FirstOrDefault();
                    if (grid != null)
                    {
                        this.PrintPanelMsg(string.Format("修正GridIndex,Pair.AccountID={0},Pair.ID={1},Grid={2}->{3},SpreadOnTrigger={4},Grid.EntrySpread={5}", p.AccountID, p.ID, p.GridIndex, grid.Index, p.SpreadOnTrigger,grid.EntrySpread),true,true);
                        p.GridIndex = grid.Index;
                    }
                }
            }
        }
        /// <summary>
        /// 导入文件
        /// </summary>
        private void ImportFilledPairsToTrader(List<Pair> setupPairs,bool isResetPairID)
        {
            // An empty list returns without showing the confirmation box.
            if (setupPairs.Count > 0)
            {
                if (MessageBox.Show("从选定文件导入Pairs", "导入确认", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    var execInfo = new StringBuilder();
                    execInfo.AppendLine("导入Pair:");
                    int errorCounter = 0;
                    foreach (var p in setupPairs)
                    {
                        // Each pair is routed to the sub-trader keyed by its own AccountID, so one
                        // file can feed several sub-traders.
                        SubTrader Sub = Trader.SubTraders[p.AccountID]; 
                        string info;
                        // A rejected pair only raises errorCounter and is logged with its info
                        // text; the loop still imports the pairs after it.
                        bool isImported = Sub.ImportFilledPair(p, isResetPairID, out info);
                        execInfo.AppendLine(p + " " + (isImported ? "正确" : "错误") + " " + info);
                        if (!isImported)
                            errorCounter++;
                    }
                    PrintPanelMsg(execInfo.ToString(), true, false);
                    PrintPanelMsg("导入错误Count=" + errorCounter, true,true);
                }
            }
        }
         
        /// <summary>
        /// Parses the file into property items, deserializes the value of the item named Pairs as a
        /// pair list, and keeps only open pairs in WaitTP status, ordered by ID.
        /// </summary>
        private List<Pair> ReadPairsFormExportFile(string fName)
        {
            var propertyItems = Utility.Xml2Obj<List<PropertyItem>>(Utility.ReadFile(fName));
            var pairsValue = propertyItems.Where(i => i.Name == "Pairs").FirstOrDefault().Value.ToString();
            var pairList = Utility.Xml2Obj<MyPairList>(pairsValue); 
            var lstPair = pairList.List.Where(p => p.PairOffset == PairOffset.Open && p.PairStatus==PairStatus.WaitTP).OrderBy(p=>p.ID).ToList(); 
            return lstPair;
        }

        /// <summary>
        /// Builds a text report of how the export file's TraderParam, PairParam and grid list
        /// differ from the current ones, without changing anything. Grids are compared against the
        /// sub-trader named by the file's AccountID item.
        /// </summary>
        private string CompareConfigWithExportFile(string fName)
        {
            var s = new StringBuilder();
            var propertyItems = Utility.Xml2Obj<List<PropertyItem>>(Utility.ReadFile(fName));
            var traderParamValue = propertyItems.Where(i => i.Name == "TraderParam").FirstOrDefault().Value.ToString();
            var traderParam = Utility.Xml2Obj<TraderParam>(traderParamValue);
            string diffStr = "";

            Trader.CompareParamProperties<TraderParam>(this.Trader.TraderParam, traderParam, out diffStr, null);
            s.AppendLine(diffStr);

            var pairParamValue = propertyItems.Where(i => i.Name == "PairParam").FirstOrDefault().Value.ToString();
            var pairParam = Utility.Xml2Obj<PairParam>(pairParamValue);

            Trader.CompareParamProperties<PairParam>(this.Trader.PairParam, pairParam, out diffStr, null);
            s.AppendLine(diffStr);

            s.AppendLine();
            
      
            var accountIDValue = propertyItems.Where(i => i.Name == "AccountID").FirstOrDefault().Value.ToString();
            var gListValue = propertyItems.Where(i => i.Name == "GridList").FirstOrDefault().Value.ToString();
            var gList = Utility.Xml2Obj<List<Grid>>(gListValue);
            var s1 = new StringBuilder();
            
                var gs = Trader.SubTraders[accountIDValue].Grids.List;
                if (gList.Count != gs.Count)
                {
                    s1.AppendLine("Grid.Count不一致, current=" + gs.Count + " import=" + gList.Count);
                }
                else
                {
                    int d = 0;
                    foreach (var g in gs)
                    {
                        var diff = "";
                        // Each current grid is matched with the imported grid at the list position
                        // equal to its Index.
                        var g1 = gList[g.Index];
                        if (g.EntrySpread != g1.EntrySpread)
                        {
                            diff += string.Format(" EntrySpread {0}<>{1} ", g.EntrySpread, g1.EntrySpread);
                        }
                        if (g.Direction != g1.Direction)
                        {
                            diff += string.Format(" Direction {0}<>{1} ", g.Direction, g1.Direction);
                        }
                        if (g.GridLotsLimit != g1.GridLotsLimit)
                        {
                            diff += string.Format(" GridLotsLimit {0}<>{1} ", g.GridLotsLimit, g1.GridLotsLimit);
                        }
                        if (g.TPPoints != g1.TPPoints)
                        {
                            diff += string.Format(" TPPoints {0}<>{1} ", g.TPPoints, g1.TPPoints);
                        }
                        if (diff != "")
                        {
                            s1.AppendLine("Grid[" + g.Index + "] " + diff);
                            d++;
                        }
                    }
                    // When every current grid differs, the per-grid lines are cleared and only the
                    // summary remains; for example, three grids that all differ produce just the
                    // line reporting 3.
                    if (d == gs.Count)
                    { 
                        s1.Clear();
                    }
                    s1.AppendLine("Grid共有" + d + "行不一致"); 
                }  
            s.AppendLine(s1.ToString());
            return s.ToString();
        }
      

        /// <summary>
        /// Copies parameter values from an export file into the live trader and returns a report.
        /// It acts only when the export-file option is selected, and returns an empty string when
        /// the file is missing, the box is not confirmed, or the pbak option is selected.
        /// </summary>
        private string CopyConfigFromExportFile(string fName)
        {
            // Only OK in the confirm box copies; Cancel or closing it skips. Grid values are
            // overwritten even when the current grids hold inventory.
            if (File.Exists(fName) && MessageBox.Show("从文件复制参数,注意如果当前Grid已有库存,请核对新旧Grid是否一致:" + fName, "确认", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                if (radioButtonImportExport.Checked)
                {
                    var s = new StringBuilder();
                    var propertyItems = Utility.Xml2Obj<List<PropertyItem>>(Utility.ReadFile(fName));
                    var accountIDValue = propertyItems.Where(i => i.Name == "AccountID").FirstOrDefault().Value.ToString();
                    var traderParamValue = propertyItems.Where(i => i.Name == "TraderParam").FirstOrDefault().Value.ToString();
                    var traderParam = Utility.Xml2Obj<TraderParam>(traderParamValue);

                    s.AppendLine(CopyParamProperties<TraderParam>(this.Trader.TraderParam, traderParam));
                    
                    var pairParamValue = propertyItems.Where(i => i.Name == "PairParam").FirstOrDefault().Value.ToString();
                    var pairParam = Utility.Xml2Obj<PairParam>(pairParamValue);

                    s.AppendLine(CopyParamProperties<PairParam>(this.Trader.PairParam, pairParam));
                     

                    var gListValue = propertyItems.Where(i => i.Name == "GridList").FirstOrDefault().Value.ToString();
                    var gList = Utility.Xml2Obj<List<Grid>>(gListValue);
                    var s1 = new StringBuilder();
                    s1.AppendLine();
                    var subTrader = Trader.SubTraders[accountIDValue];
                    var gs = subTrader.Grids.List;
                    // On a grid count mismatch no grid is changed, but TraderParam and PairParam
                    // have already been copied above.
                    if (gList.Count != gs.Count)
                    {
                        s1.AppendLine("["+subTrader.AccountID+ "]Grid.Count不一致, import=" + gList.Count +" current="+ gs.Count);
                    }
                    else
                    {
                        // Copies the same four fields the compare report checks, matching grids by
                        // Index used as list position; other grid state, such as lots, is left
                        // untouched.
                        foreach (var g in gs)
                        {
                            var g1 = gList[g.Index];
                            g.EntrySpread = g1.EntrySpread; 
                            g.Direction = g1.Direction;
                            g.GridLotsLimit = g1.GridLotsLimit;
                            g.TPPoints = g1.TPPoints;   
                        } 
                    }
                    s.AppendLine(s1.ToString()); 
                    return s.ToString();
                }
            }
            return string.Empty;
        }
        private void buttonCopyFromImport_Click(object sender, EventArgs e)
        {
            try
            {
                string fName = textBoxImportFileName.Text;
                var str = CopyConfigFromExportFile(fName);
                this.PrintPanelMsg(str, true, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine("导入文件错误 error:" + ex);
                // A later step can throw after TraderParam or PairParam has already been
                // overwritten, which is what this message warns about.
                PrintPanelMsg("从文件复制参数错误,此前的参数可能已复制,请检查 error:" + ex, true, true);
            }
        }
        /// <summary>
        /// 读取pbak文件
        /// </summary>
        private List<Pair> ReadPBakFile(string fName, int headerRows = 0)
        {
            List<Pair> ps = new List<Pair>();
            string[] lines = File.ReadAllLines(fName);
            int l = 0; 
            foreach (string str in lines)
            {
                if (l++ < headerRows) { continue; }
                var p = PairBT.Parse(str);
                p.SpreadTickSize = Trader.TraderParam.SpreadTickSize;
                p.SpreadOnTrigger = p.SpreadOnFill;
                p.SpreadOnSend = p.SpreadOnFill;  
                ps.Add(p);
            } 
            return ps.OrderBy(p => p.ID).ToList();
        }     

        /// <summary>
        /// Builds a one-line summary with the distinct accounts, symbols and statuses joined by
        /// "|", the long and short lot sums, and the ID range. The empty-list branch also keeps Min
        /// and Max from being called on an empty sequence, where they would throw.
        /// </summary>
        public String GetPairsInfo(List<Pair> pairs)
        {
            string info = "";
            if (pairs.Count > 0)
            {
                info += string.Format("Account={0},Pairs.Count={1},LongLots={2},ShortLots={3},Symbol={4},Status={5},ID={6}~{7}", 
                    string.Join("|", pairs.ConvertAll(p => p.AccountID).Distinct()),
                    pairs.Count, 
                    pairs.Where(p => p.Side == OpenQuant.API.PositionSide.Long).Sum(p => p.Lots),
                    pairs.Where(p => p.Side == OpenQuant.API.PositionSide.Short).Sum(p => p.Lots),
                    string.Join("|", pairs.ConvertAll(p => p.Symbol).Distinct()),
                    string.Join("|", pairs.ConvertAll(p => p.PairStatus).Distinct()),
                    pairs.Min(p => p.ID),
                    pairs.Max(p => p.ID));
            }
            else
            {
                info += "Pairs.Count=0";
            }
            return info;
        }
  
      
        /// <summary>
        /// Uses reflection over T's public properties to copy each value from defaultParam into
        /// currentParam when their ToString forms differ, and records each change as name, old
        /// value and new value. Properties that are null on either side are skipped, so a null
        /// never overwrites a value and a set value is never cleared.
        /// </summary>
        private string CopyParamProperties<T>(object currentParam,object defaultParam) 
        {
            var s = new StringBuilder();
            Type type = typeof(T);
            int counter = 0;
            foreach (var item in type.GetProperties())
            {
                var oldValue = item.GetValue(currentParam, null);
                var newValue = item.GetValue(defaultParam, null);
                if(oldValue!=null && newValue!=null && oldValue.ToString() != newValue.ToString())
                {
                    item.SetValue(currentParam, newValue, null);
                    s.AppendLine(item.Name + "\t" + oldValue + "->" + newValue);
                    counter++;
                } 
            }
            var str = new StringBuilder();
            if (counter > 0)
            {
                str.AppendLine(type.Name+ " 参数已修改\t当前值->默认值");
                str.Append(s.ToString());
            }
            else
            {
                str.Append(type.Name + " 参数和默认值完全一致,无需Copy");
            }
            return str.ToString();
        } 

        /// <summary>
        /// Offsets hedgeLots long lots on one grid against the same number of short lots on another
        /// grid of the selected sub-trader. It lowers the two grids' lots, the aggregate position,
        /// and the matching WaitTP pairs by that amount.
        /// </summary>
        private void buttonManualHedge_Click(object sender, EventArgs e)
        {
            try
            {
                var Sub = Trader.SubTraders[comboBoxSelectSubGrid.Text];
                if (Sub == null)
                {
                    PrintPanelMsg("没有选择正确的SubTrader账号,不能ManualHedge,请检查", true, true);
                    return;
                }
                int longGridIndex = 0;
                int shortGridIndex = 0;
                int hedgeLots = 0;
                if (!int.TryParse(textBoxHedgeLongGrid.Text, out longGridIndex) || !int.TryParse(textBoxHedgeShortGrid.Text, out shortGridIndex) || !int.TryParse(textBoxHedgePairLots.Text, out hedgeLots))
                {
                    MessageBox.Show("参数必须输入数字!");
                    return;
                }
                 
                // Continues only when the account's IsTradeDisable flag is true, so these
                // in-memory edits are made while trading is disabled.
                if (!Sub.AccInfo.IsTradeDisable)
                {
                    MessageBox.Show("IsTradeDisable状态下才能ManualHedge");
                    return;
                }
                string info; Dictionary<int, string> errLongGrid; Dictionary<int, string> errShortGrid;
                // The grid health check runs before and after the edit; the second check only
                // warns, because by then the changes are already applied.
                if (!Sub.IsGridHealthy(out info, out errLongGrid, out errShortGrid ))
                {
                    MessageBox.Show("Grid检查通过才能ManualHedge");
                    return;
                }
                // Both grids must hold at least hedgeLots on their side before anything is
                // subtracted, and hedgeLots must not be negative. This check keeps the grid lots
                // from going negative and from growing.
                if (hedgeLots < 0 || Sub.Grids[longGridIndex].LongLots < hedgeLots || Sub.Grids[shortGridIndex].ShortLots < hedgeLots)
                {
                    MessageBox.Show("指定的Grid上是否有足够Lots才能ManualHedge");
                    return;
                }
              
                var s = new StringBuilder();
                Sub.Grids[longGridIndex].LongLots -= hedgeLots;
                Sub.Grids[shortGridIndex].ShortLots -= hedgeLots;
                Sub.Grids.Position.LongLots -= hedgeLots;
                Sub.Grids.Position.ShortLots -= hedgeLots;
                s.AppendLine("");
                s.AppendLine("ManualHedge:对应Grid的Lots和PairPosition的Lots减少" + hedgeLots);
                int cancelOpenLots = 0;
                int cancelCloseLots = 0;
                // Pairs are consumed in Sub.Pairs order until each side reaches hedgeLots.
                // Example: hedgeLots 5 with long pairs of 3 and 4 lots on the long grid: the first
                // is taken whole (counter 3) and set to CancelingOpenOrder; for the second, 3+4
                // exceeds 5, so it loses 2 lots, keeps 2, and the counter reaches 5.
                foreach (Pair p in Sub.Pairs)
                {
                    if (p.GridIndex == longGridIndex && p.Side == OpenQuant.API.PositionSide.Long && p.PairStatus == PairStatus.WaitTP && cancelOpenLots < hedgeLots)
                    {
                        if (p.Lots + cancelOpenLots <= hedgeLots)
                        {
                            cancelOpenLots += p.Lots;
                            p.PairStatus = PairStatus.CancelingOpenOrder;
                            s.AppendLine("ManualHedge:Pair[" + p.ID + "]" + p.Side + "全部Hedge,变为Canceld");
                        }
                        else
                        {
                            var dif = hedgeLots - cancelOpenLots;
                            p.Lots -= dif;
                            cancelOpenLots = hedgeLots;
                            s.AppendLine("ManualHedge:Pair[" + p.ID + "]" + p.Side + "部分Hedge,Lots减少"+dif);
                        }
                    }

                    // The short side keeps its own counter, so a single pass can reduce long and
                    // short pairs independently.
                    if (p.GridIndex == shortGridIndex && p.Side == OpenQuant.API.PositionSide.Short && p.PairStatus == PairStatus.WaitTP && cancelCloseLots < hedgeLots)
                    {
                        if (p.Lots + cancelCloseLots <= hedgeLots)
                        {
                            cancelCloseLots += p.Lots;
                            p.PairStatus = PairStatus.CancelingOpenOrder;
                            s.AppendLine("ManualHedge:Pair[" + p.ID + "]" + p.Side + "全部Hedge,变为Canceld");
                        }
                        else
                        {
                            var dif = hedgeLots - cancelCloseLots;
                            p.Lots -= dif;
                            cancelCloseLots = hedgeLots;
                            s.AppendLine("ManualHedge:Pair[" + p.ID + "]" + p.Side + "部分Hedge,Lots减少" + dif);
                        } 
                    }
                }
                this.PrintPanelMsg(s.ToString(), true, true);
                if (!Sub.IsGridHealthy(out info, out errLongGrid, out errShortGrid))
                {
                    MessageBox.Show("Hedge结束,但当前CheckGrid出错,请检查");
                } 
            }
            catch (Exception ex)
            {
                // Errors are printed through the trader rather than the panel, and any lot or
                // status changes made before the exception stay in place.
                Trader.Print("ManualHedgePairByGrid Error: " + ex);
            } 
        }
    }
}
