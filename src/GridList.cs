/*
 * Builds and runs a ladder of Grid levels spaced a fixed number of spread ticks apart, with the
 * highest EntrySpread at index 0, and keeps a PositionManager that totals every Grid's counters.
 * CreateEmptyGrid must run first to lay out the levels. The SetGrid methods then mark each level
 * short-only, idle or long-only through Direction, and TryGetEntryGrid maps a live spread to a
 * level. Order events are forwarded under a lock on List to both the level's Grid and Position, so
 * per-level and total counts move together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameTro.OQ.Pairs;
using OpenQuant.API;
using System.Collections;

namespace DrameTro.OQ.GSP
{
  /// <summary>管理Grid列表，处理跟Grid相关，但跟GSP相关的逻辑</summary>
  public class GridList
  {
    public List<Grid> List = new List<Grid>();
    public PositionManager Position = new PositionManager();

    /// <summary>
    /// Set by SetGridByBenchAndLineNumber before its range check, so it keeps the new bench even
    /// when that bench is rejected.
    /// </summary>
    public double	GridBench;
    public double SpreadTickSize;
    public int GridLimitNumber;
    public int GridSizeTickNumber;


    /// <summary>重新计算GridBench 目前是GridList里最后一个grid的上下两个，按direction区分</summary>
    /// <returns>重新计算后的值</returns>
    public double ReCalcGridBench()
    {
      // Short-only levels sit at the top and long-only levels at the bottom, so the lowest short
      // and the highest long bound the idle band; with a 1.0 step, shorts at 102 and longs at 98
      // give a bench of 100.
      var lowestShort = List.Where(grid => grid.Direction == -1).OrderBy(grid => grid.EntrySpread).FirstOrDefault();
      var highestLong = List.Where(grid => grid.Direction == 1).OrderByDescending(grid => grid.EntrySpread).FirstOrDefault();
      // If no level has that direction, the far end of the ladder is used instead; an empty List
      // throws here, so CreateEmptyGrid must have run.
      double low = lowestShort == null ? List[0].EntrySpread : lowestShort.EntrySpread;
      double up = highestLong == null ? List[List.Count - 1].EntrySpread : highestLong.EntrySpread;
      double gridBench = TickSizeRound((low + up) / 2, SpreadTickSize);
      return gridBench;
    }

    /// <summary>创建个EntrySpread是(gridBench + GridLimitNumber * GridSizeTickNumber * SpreadTickSize)为空的Grid List</summary>
    /// <param name="spreadTickSize">spreadTickSize</param>
    /// <param name="gridLimitNumber">gridLimitNumber</param>
    /// <param name="gridSizeTickNumber">gridSizeTickNumber</param>
    /// <param name="gridBench">gridBench</param>
    public void CreateEmptyGrid(double spreadTickSize, int gridLimitNumber, int gridSizeTickNumber, double gridBench)
    {
      try
      {
        SpreadTickSize = spreadTickSize;
        GridLimitNumber = gridLimitNumber;
        GridSizeTickNumber = gridSizeTickNumber;

        // One level at the bench plus GridLimitNumber levels on each side.
        int gridCount = GridLimitNumber * 2 + 1;

        // Worked example: bench 100, limit 2, and 5 ticks per level of 0.2 give a step of 1.0, a
        // top of 102, and levels 102, 101, 100, 99, 98.
        double startGridBench = TickSizeRound(gridBench + GridLimitNumber * GridSizeTickNumber * SpreadTickSize, SpreadTickSize);

        // Levels are appended, so a second call without clearing List extends the ladder rather
        // than replacing it.
        for (int i = 0; i < gridCount; ++i)
        {
          Grid grid = new Grid();
          grid.EntrySpread = TickSizeRound(startGridBench - i * SpreadTickSize * GridSizeTickNumber, SpreadTickSize);
          grid.Index = i;
          List.Add(grid);
        }
      }
      catch (Exception e)
      {
        Console.WriteLine(Clock.Now.ToString() + "SetupGrid Error: " + e);
      }
    }

    /// <summary>根据最新的offset,gridsize和line number,计算出新的Direction</summary>
    /// <param name="gridBench">已经是周期GridSizeTickNumber * SpreadTickSize倍数的gridBench</param>
    /// <param name="gridLineNumber">gridLineNumber</param>
    public void SetGridByBenchAndLineNumber(double gridBench, int gridLineNumber)
    {
      GridBench = gridBench;
      double gridUpBench = List[0].EntrySpread;
      double gridLowBench = List[List.Count-1].EntrySpread;
      // A bench outside the ladder only logs a message and leaves every Direction unchanged.
      if (gridBench > gridUpBench || gridBench < gridLowBench)
      {
        Console.WriteLine("SetGridBench:GridBench设置有误,超出Grid范围");
        return;
      }

      // Index of the level nearest the bench; on the ladder above with bench 100, (102 - 100) /
      // 1.0 gives index 2.
      int zeroBenchIndex = Convert.ToInt32(Math.Round((gridUpBench - gridBench) / (SpreadTickSize * GridSizeTickNumber)));

      // gridLineNumber counts the bench level itself, so 2 makes indices 1 to 3 idle, index 0
      // short-only (-1) and index 4 long-only (1), while 1 leaves only the bench level idle.
      int lowIndex = zeroBenchIndex - gridLineNumber + 1;
      int upIndex = zeroBenchIndex + gridLineNumber -1;

      int gridCount = List.Count;

      for (int i = 0; i < gridCount; ++i)
      {
        Grid grid = List[i];
        if (i >= lowIndex && i <= upIndex)
          grid.Direction = 0;
        else if (i >= 0 && i < lowIndex)
          grid.Direction = -1;
        else if (i < gridCount && i > upIndex)
          grid.Direction = 1;
      }
    }

    /// <summary>根据直接设置的方向，重新设置grid方向</summary>
    /// <param name="gridLowLine">此价差以下是Long grids</param>
    /// <param name="gridUpLine">此价差以上是Short grids</param>
    public void SetGridByUpAndLowLine(double gridLowLine, double gridUpLine)
    {
      try
      {
        for (int i = 0; i < List.Count; ++i)
        {
          // The low line is tested first, so when the lines overlap, a level that meets both tests
          // becomes long-only.
          if (List[i].EntrySpread <= gridLowLine)
            List[i].Direction = 1;
          else if (List[i].EntrySpread >= gridUpLine)
            List[i].Direction = -1;
          else
            List[i].Direction = 0;
        }
      }
      catch (Exception e)
      {
        Console.WriteLine(Clock.Now.ToString() + " MoveGridByNewBench Error: " + e);
      }
    }

    /// <summary>设置批量改参数,change Param of all grides</summary>
    /// <param name="gridLotsLimit"></param>
    /// <param name="tpPoints"></param>
    public void SetGridParam(int gridLotsLimit, int tpPoints)
    {
      foreach (Grid grid in List)
      {
        grid.GridLotsLimit = gridLotsLimit;
        grid.TPPoints = tpPoints;
      }
    }

    /// <summary>当前Grid里有没有持仓和挂单,就是无影响(包括影响止损)</summary>
    /// <returns></returns>
    public bool IsEmpty()
    {
      foreach (Grid grid in List)
      {
        // Take-profit counts are not checked, so the ladder can count as empty while those counts
        // are nonzero.
        if (grid.LongLots != 0 || grid.ShortLots != 0 ||
            grid.CloseLongPendingLots != 0 || grid.CloseShortPendingLots != 0 ||
            grid.OpenLongPendingLots != 0 || grid.OpenShortPendingLots != 0)
        {
          return false;
        }
      }
      return true;
    }

    #region IEnumerable Member

    /// <summary>
    /// Non-generic, so items come back as object and a foreach over a GridList needs Grid as its
    /// explicit element type.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      return List.GetEnumerator();
    }

    public Grid this[int index]
    {
      get
      {
        return List[index];
      }
    }

    public int Count
    {
      get
      {
        return List.Count;
      }
    }

    /// <summary>number调整到ticksize的倍数上来</summary>
    /// <param name="number">number</param>
    /// <param name="ticksize">ticksize</param>
    /// <returns></returns>
    public double TickSizeRound(double number, double ticksize)
    {
      // Math.Round rounds half to even by default: number 7 with tick 2 gives 3.5, rounded to 4,
      // so 8; number 5 gives 2.5, rounded to 2, so 4.
      number = Math.Round(number / ticksize) * ticksize;
      return number;
    }

    #endregion

    #region "Solo Mode"

    /// <summary>根据Spread和Side找到Grid</summary>
    /// <param name="spread">spread</param>
    /// <param name="side">side</param>
    /// <param name="isTwoEndsMode">isTwoEndsMode</param>
    /// <param name="leavesLots">剩余LotsLimit</param>
    /// <returns></returns>
    public Grid TryGetEntryGrid(double spread, PositionSide side, bool isTwoEndsMode, out int leavesLots)
    {
      int gridIndex = 0;
      Grid grid;
      if (side == PositionSide.Short)
      {
        // Short entries map to the nearest level at or below the spread. On the 102-to-98 ladder
        // with tick 0.2 and 5 ticks per level, spread 101.4 gives round(0.4 / 0.2) = 2, floor(2 /
        // 5) = 0, plus 1, so index 1 (101); spread 100.8 gives 5, then 1, plus 1, so index 2
        // (100).
        gridIndex = Convert.ToInt32(Math.Floor(Math.Round((List[0].EntrySpread - TickSizeRound(spread, SpreadTickSize) - SpreadTickSize) / SpreadTickSize) / GridSizeTickNumber)) + 1;
        // The bound assumes List holds exactly GridLimitNumber * 2 + 1 levels, as CreateEmptyGrid
        // lays them out.
        if (gridIndex >= 0 && gridIndex <= GridLimitNumber * 2)
        {
          grid = List[gridIndex];
          // Remaining room on this side; it is reported even when the level is then refused by
          // direction, and it is negative if held plus pending lots exceed the limit.
          leavesLots = grid.GridLotsLimit - (grid.ShortLots + grid.OpenShortPendingLots);
          // Outside two-ends mode, any level except a long-only one accepts a short; in two-ends
          // mode only short-only levels do.
          if (!isTwoEndsMode)
          {
            if (grid.Direction != 1)
              return grid;
            else
              return null;
          }
          else
          {
            if (grid.Direction == -1)
              return grid;
            else
              return null;
          }
        }
        else
        {
          leavesLots = 0;
          return null;
        }
      }
      else//Side == Long
      {
        // Long entries map to the nearest level at or above the spread: spread 101.4 gives
        // round(0.6 / 0.2) = 3, floor(3 / 5) = 0, so index 0 (102); spread 101 gives 5, then 1, so
        // index 1 (101).
        gridIndex = Convert.ToInt32(Math.Floor(Math.Round((List[0].EntrySpread - TickSizeRound(spread, SpreadTickSize)) / SpreadTickSize) / GridSizeTickNumber));
        if (gridIndex >= 0 && gridIndex <= GridLimitNumber * 2)
        {
          grid = List[gridIndex];
          leavesLots = grid.GridLotsLimit - (grid.LongLots + grid.OpenLongPendingLots);
          if (!isTwoEndsMode)
          {
            // Mirror of the short rule: only short-only levels are refused here, and two-ends mode
            // accepts only long-only levels.
            if (grid.Direction != -1)
              return grid;
            else
              return null;
          }
          else
          {
            if (grid.Direction == 1)
              return grid;
            else
              return null;
          }
        }
        else
        {
          leavesLots = 0;
          return null; 
        }
      }

    }


    /// <summary>成功发出买开或卖开在Grid里的处理,更新GridList.Position</summary>
    /// <param name="lots">lots</param>
    /// <param name="side">side</param>
    /// <param name="gridIndex">gridIndex</param>
    /// <param name="accountID">accountID</param>
    public void OpenPair(int lots, PositionSide side, int gridIndex, string accountID)
    {
      // Locking List makes the Grid and Position updates a single step for any other caller that
      // also locks List.
      lock (List)
      {
        List[gridIndex].OpenPair(lots, side);
        Position.OpenPair(lots, side);
      }
    }

    /// <summary>成功发出买平或卖平在Grid里的处理,更新GridList.Position</summary>
    /// <param name="lots">lots</param>
    /// <param name="side">side</param>
    /// <param name="gridIndex">gridIndex</param>
    /// <param name="accountID">accountID</param>
    public void ClosePair(int lots, PositionSide side, int gridIndex, string accountID)
    {
      lock (List)
      {
        List[gridIndex].ClosePair(lots, side);
        Position.ClosePair(lots, side);
      }
    }

    /// <summary>Pair成交时，更新Grid和GridList.Net</summary>
    /// <param name="pair">pair</param>
    public void OnPairFilled(DrameTro.OQ.Pairs.Pair pair)
    {
      lock (List)
      {
        List[pair.GridIndex].OnPairFilled(pair);
        Position.OnPairFilled(pair);
      }
    }

    /// <summary>Pair被对冲时，从Net里减去对冲的部分(把对应的持仓去掉)</summary>
    /// <param name="pair">pair</param>
    public void OnPairHedged(DrameTro.OQ.Pairs.Pair pair, int hedgedLots)
    {
      lock (List)
      {
        List[pair.GridIndex].OnPairHedged(pair, hedgedLots);
        Position.OnPairHedged(pair, hedgedLots);
      }
    }

    /// <summary>Pair撤单时，减去pair的pending lots</summary>
    /// <param name="pair">pair</param>
    public void OnPairCancelled(DrameTro.OQ.Pairs.Pair pair)
    {
      lock (List)
      {
        List[pair.GridIndex].OnPairCancelled(pair);
        Position.OnPairCancelled(pair);
      }
    }

    /// <summary>净多仓手数, LongLots + OpenLongPendingLots + CloseShortPendingLots - (ShortLots + OpenShortPendingLots + CloseLongPendingLots)</summary>
    /// <returns>净多仓手数</returns>
    public int GetNetLots()
    {
      // Pending short closes count toward the long side because they buy; with 3 long held, 1 open
      // long pending and 1 short held, the result is 3.
      return Position.LongLots 
          + Position.OpenLongPendingLots 
          + Position.CloseShortPendingLots
          - (Position.ShortLots 
          + Position.OpenShortPendingLots 
          + Position.CloseLongPendingLots);
    }

    /// <summary>有挂单的手数, OpenLongPendingLots + CloseShortPendingLots + OpenShortPendingLots + CloseLongPendingLots</summary>
    /// <returns>有挂单的手数</returns>
    public int GetPendingLots()
    {
      return Position.OpenLongPendingLots
          + Position.CloseShortPendingLots
          + Position.OpenShortPendingLots
          + Position.CloseLongPendingLots;
    }

    /// <summary>净多仓手数</summary>
    /// <returns>净多仓手数</returns>
    public int GetNetLongLots()
    {
      // Unlike GetNetLots, short-side pending orders are left out, so only held shorts offset the
      // long exposure.
      return Position.LongLots 
        + Position.OpenLongPendingLots 
        + Position.CloseShortPendingLots
        - Position.ShortLots;
    }

    /// <summary>净空仓手数</summary>
    /// <returns>净空仓手数</returns>
    public int GetNetShortLots()
    {
      return Position.ShortLots 
            + Position.OpenShortPendingLots 
            + Position.CloseLongPendingLots
            - Position.LongLots;
    }

    public IEnumerable<Grid> GetPendingGrids()
    {
      // Keeps any level with a nonzero pending counter; the query is lazy, so it reads List only
      // when enumerated and outside the lock.
      var nonEmptyGrids = List
        .Where(grid => !(grid.OpenLongPendingLots == 0 && grid.OpenShortPendingLots == 0 && grid.CloseLongPendingLots == 0) || grid.CloseShortPendingLots != 0);
      return nonEmptyGrids;
    }

    #endregion
  }

}
