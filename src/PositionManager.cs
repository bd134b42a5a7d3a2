/*
 * Keeps running totals of held and pending lots for a whole grid ladder. It applies the same open,
 * close, fill, hedge and cancel transitions as a single Grid, but keeps no take-profit counts.
 * GridList calls each method here right after the matching Grid method inside its lock, which
 * keeps these totals equal to the sums over all levels. Setting the properties directly bypasses
 * that pairing.
 */
using OpenQuant.API;
using DrameTro.OQ.Pairs;

namespace DrameTro.OQ.GSP
{
  public class PositionManager
  {
    /// <summary>
    /// Each counter starts at zero and changes only through the methods below or the public
    /// setters.
    /// </summary>
    private int _longLots;					//Net的持有多仓
    private int _shortLots;					//Net的持有空仓
                                    
    private int _openLongPendingLots;	//Net的开多挂单手数
    private int _openShortPendingLots;//Net的开空挂单手数
                                      
    private int _closeLongPendingLots;//Net的平多挂单手数
    private int _closeShortPendingLots;//Net的平空挂单手数

    public PositionManager()
    {
    }

    /// <summary>所有Grid的LongLots之和</summary>
    public int LongLots
    {
      get { return _longLots; }
      set { _longLots = value; }
    }

    /// <summary>所有Grid的ShortLots之和</summary>
    public int ShortLots
    {
      get { return _shortLots; }
      set { _shortLots = value; }
    }

    /// <summary>所有Grid的OpenLongPendingLots之和</summary>
    public int OpenLongPendingLots
    {
      get { return _openLongPendingLots; }
      set { _openLongPendingLots = value; }
    }

    /// <summary>所有Grid的OpenShortPendingLots之和</summary>
    public int OpenShortPendingLots
    {
      get { return _openShortPendingLots; }
      set { _openShortPendingLots = value; }
    }

    /// <summary>所有Grid的CloseLongPendingLots之和</summary>
    public int CloseLongPendingLots
    {
      get { return _closeLongPendingLots; }
      set { _closeLongPendingLots = value; }
    }

    /// <summary>所有Grid的CloseShortPendingLots之和</summary>
    public int CloseShortPendingLots
    {
      get { return _closeShortPendingLots; }
      set { _closeShortPendingLots = value; }
    }

    /// <summary>Pair主动下单时调用，会修改Pending的Lots;this context is Net = GridList</summary>
    /// <param name="lots">lots</param>
    /// <param name="side">side</param>
    public void OpenPair(int lots, PositionSide side)
    {
      if (side == PositionSide.Long)
        OpenLongPendingLots += lots;
      else
        OpenShortPendingLots += lots;
    }

    /// <summary>ClosePair主动下单时调用，会修改Pending的Lots;this context is Net</summary>
    /// <param name="lots">lots</param>
    /// <param name="side">side</param>
    public void ClosePair(int lots, PositionSide side)
    {
      // A Long close buys back shorts, so it lands in CloseShortPendingLots; a Short close lands
      // in CloseLongPendingLots.
      if (side == PositionSide.Long)
        CloseShortPendingLots += lots;
      else
        CloseLongPendingLots += lots;
    }

    /// <summary>可以用来更新Grid的手数,不需要上层函数单独进行手数更新,this context is Net </summary>
    /// <param name="pair"></param>
    public void OnPairFilled(Pair pair)
    {
      // Example: after OpenPair(2, Long) and a 2-lot Long open fill, OpenLongPendingLots returns
      // to its earlier value and LongLots rises by 2.
      if (pair.Side == PositionSide.Long)
      {
        if (pair.PairOffset == PairOffset.Open)
        {
          OpenLongPendingLots -= pair.Lots;
          LongLots += pair.Lots;
        }
        else //Close
        {
          // A Long close fill reduces short holdings, clearing the counter that ClosePair raised.
          CloseShortPendingLots -= pair.Lots;
          ShortLots -= pair.Lots;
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
          CloseLongPendingLots -= pair.Lots;
          LongLots -= pair.Lots;
        }
      }
    }

    /// <summary>处理Pair的Hedge部分，this context is Net</summary>
    /// <param name="pair">pair</param>
    /// <param name="hedgedLots">hedgedLots</param>
    public void OnPairHedged(Pair pair, int hedgedLots)
    {
      // Hedging removes held lots only; pending counts stay as they are.
      if (pair.Side == PositionSide.Long)
      {
        LongLots -= hedgedLots;
      }
      else //Short
      {
        ShortLots -= hedgedLots;
      }
    }

    /// <summary>Pair撤单时，减去pair的pending lots, this context is Net</summary>
    /// <param name="pair">pair</param>
    public void OnPairCancelled(Pair pair)
    {
      // Cancelling reverses the pending increase with the same mapping as OpenPair and ClosePair
      // and leaves held lots alone.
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

  }
}
