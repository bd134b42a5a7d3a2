/*
 * Tracks, for one spread level of a grid, the lots held long and short and the lots still pending
 * in open and close orders on each side. Order events drive the counters in a fixed cycle:
 * OpenPair or ClosePair raises a pending count when an order is sent, OnPairFilled moves a filled
 * open from pending into held or takes a filled close out of both, OnPairCancelled only drops
 * pending, and OnPairHedged only drops held. Direction, GridLotsLimit and TPPoints are settings
 * that GridList assigns.
 */
using System;
using DrameTro.OQ.Pairs;
using OpenQuant.API;

namespace DrameTro.OQ.GSP
{
  [Serializable]
  /// <summary>GSP中的Grid对象，管理其持仓</summary>
  public class Grid
  {
    #region property

    private int _index;						    //Grid的序号
    private double _entrySpread;				//Grid的spread
    /// <summary>
    /// Values outside -1, 0 and 1 are not rejected here; GridList only assigns these three.
    /// </summary>
    private int _direction;					    //方向直接影响策略的下单动作,0是不下,1只能是买开,-1只能是卖开

    private int _gridLotsLimit;				//Grid的最大手数限制,超过了不下单，达到了就可以转为RGrid,高级参数
    private double _tpPoints;			    	//Grid收获的价差，低于了设置的值的时候，才下委托单,相应设置为默认值,GSP级别

    private int _longLots;						//Grid的持有多仓
    private int _shortLots;					  //Grid的持有空仓

    private int _openLongPendingLots;	  //Grid的开多挂单手数
    private int _openShortPendingLots;	//Grid的开空挂单手数

    private int _closeLongPendingLots;  //Grid的平多挂单手数
    private int _closeShortPendingLots; //Grid的平空挂单手数

    /// <summary>
    /// Raised by the number of lots in each filled close, not by one per fill: closing 3 long lots
    /// through a Short pair adds 3 here.
    /// </summary>
    private int _longPositionTPTimes;   //止损标记，多单止盈次数，当=2时不再while中下单
    private int _shortPositionTPTimes;  //止损标记，空单止盈次数，当=2时不再while中下单

    #endregion

    #region property

    /// <summary>Grid的序号</summary>
    public int Index
    {
      get { return _index; }
      set { _index = value; }
    }

    /// <summary>Grid的spread</summary>
    public double EntrySpread
    {
      get { return _entrySpread; }
      set { _entrySpread = value; }
    }

    /// <summary>方向直接影响策略的下单动作,0是不下,1只能是买开,-1只能是卖开</summary>
    public int Direction
    {
      get { return _direction; }
      set { _direction = value; }
    }

    //Grid的最大手数限制,超过了不下单，达到了就可以转为RGrid,高级参数
    public int GridLotsLimit
    {
      get { return _gridLotsLimit; }
      set { _gridLotsLimit = value; }
    }

    /// <summary>Grid收获的价差，低于了设置的值的时候，才下委托单相应,设置为默认值,GSP级别</summary>
    public double TPPoints
    {
      get { return _tpPoints; }
      set { _tpPoints = value; }
    }

    /// <summary>Grid的持有多仓</summary>
    public int LongLots
    {
      get { return _longLots; }
      set { _longLots = value; }
    }

    /// <summary>Grid的持有空仓</summary>
    public int ShortLots
    {
      get { return _shortLots; }
      set { _shortLots = value; }
    }

    /// <summary>Grid的开多挂单手数</summary>
    public int OpenLongPendingLots
    {
      get { return _openLongPendingLots; }
      set { _openLongPendingLots = value; }
    }

    /// <summary>Grid的开空挂单手数</summary>
    public int OpenShortPendingLots
    {
      get { return _openShortPendingLots; }
      set { _openShortPendingLots = value; }
    }

    /// <summary>Grid的平多挂单手数</summary>
    public int CloseLongPendingLots
    {
      get { return _closeLongPendingLots; }
      set { _closeLongPendingLots = value; }
    }

    /// <summary>Grid的平空挂单手数</summary>
    public int CloseShortPendingLots
    {
      get { return _closeShortPendingLots; }
      set { _closeShortPendingLots = value; }
    }

    /// <summary>止损标记，多单止盈次数，当=2时不再while中下单</summary>
    public int LongPositionTPTimes
    {
      get { return _longPositionTPTimes; }
      set { _longPositionTPTimes = value; }
    }

    /// <summary>止损标记，空单止盈次数，当=2时不再while中下单</summary>
    public int ShortPositionTPTimes
    {
      get { return _shortPositionTPTimes; }
      set { _shortPositionTPTimes = value; }
    }
    #endregion


    #region public method

    /// <summary>Pair主动下单时调用，会修改Pending的Lots
    ///          此时策略还可以继续发单</summary>
    /// <param name="lots">lots</param>
    /// <param name="side">side</param>
    public void OpenPair(int lots, PositionSide side)
    {
      if (side == PositionSide.Long)
        OpenLongPendingLots += lots;
      else
        OpenShortPendingLots += lots;
    }

    /// <summary>Pair平时调用，会修改买平的Lots</summary>
    /// <param name="lots">lots</param>
    /// <param name="side">side</param>
    public void ClosePair(int lots, PositionSide side)
    {
      // Side is the pair's trade direction, so a Long close buys back shorts and counts against
      // CloseShortPendingLots, while a Short close sells out longs.
      if (side == PositionSide.Long)
        CloseShortPendingLots += lots;
      else
        CloseLongPendingLots += lots;
    }

    /// <summary>可以用来更新Grid的手数,不需要上层函数单独进行手数更新 </summary>
    /// <param name="pair"></param>
    public void OnPairFilled(Pair pair)
    {
      // Each branch subtracts the filled lots from the pending counter raised by the earlier
      // OpenPair or ClosePair with the same side and offset, so the two calls must be paired with
      // equal lots.
      if (pair.Side == PositionSide.Long)
      {
        if (pair.PairOffset == PairOffset.Open)
        {
          OpenLongPendingLots -= pair.Lots;
          LongLots += pair.Lots;
        }
        else //Close
        {
          // A Long close fill removes short holdings and adds the closed lots to the short side's
          // take-profit count.
          CloseShortPendingLots -= pair.Lots;
          ShortLots -= pair.Lots;
          ShortPositionTPTimes += pair.Lots;
        }
      }
      else //Short
      {
        if (pair.PairOffset == PairOffset.Open)
        {
          OpenShortPendingLots -= pair.Lots;
          ShortLots += pair.Lots;
        }
        else //Close
        {
          // Mirror case: a Short close fill sells out longs and adds to the long side's
          // take-profit count.
          CloseLongPendingLots -= pair.Lots;
          LongLots -= pair.Lots;
          LongPositionTPTimes += pair.Lots;
        }
      }
    }

    /// <summary>处理Pair的Hedge部分</summary>
    /// <param name="pair">pair</param>
    /// <param name="hedgedLots">hedgedLots</param>
    public void OnPairHedged(Pair pair, int hedgedLots)
    {
      // Only held lots shrink; pending counters and take-profit counts are left as they are.
      if (pair.Side == PositionSide.Long)
      {
        LongLots -= hedgedLots;
      }
      else //Short
      {
        ShortLots -= hedgedLots;
      }
    }

    /// <summary>Pair撤单时，减去pair的pending lots</summary>
    /// <param name="pair">pair</param>
    public void OnPairCancelled(Pair pair)
    {
      // A cancel undoes exactly what OpenPair or ClosePair added, using the same side-to-counter
      // mapping; held lots are untouched.
      if (pair.Side == PositionSide.Long)
      {
        if (pair.PairOffset == PairOffset.Open)
        {
          OpenLongPendingLots -= pair.Lots;
        }
        else //Close
        {
          CloseShortPendingLots -= pair.Lots;
        }
      }
      else //Short
      {
        if (pair.PairOffset == PairOffset.Open)
        {
          OpenShortPendingLots -= pair.Lots;
        }
        else //Close
        {
          CloseLongPendingLots -= pair.Lots;
        }
      }
    }

    /// <summary>根据方向取得对应方向的lots</summary>
    /// <param name="side">PositionSide.Long或者PositionSide.Short</param>
    /// <returns>对应方向的lots</returns>
    public int GetLots(PositionSide side)
    {
      // Any side other than Long returns ShortLots.
      if (side == PositionSide.Long) return this.LongLots;
      else return this.ShortLots;
    }
    #endregion
  }
}
