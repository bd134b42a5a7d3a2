using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OpenQuant.API;

namespace DrameTro.OQ.Pairs
{
    /// <summary>
    /// An account's pairs: List holds the live ones, HistoryList the done ones moved out by
    /// ClearDonePair. Enumerating the list (foreach (Pair p in list)) walks List. It does not
    /// implement IEnumerable, so XmlSerializer writes its properties, not just the pairs.
    /// </summary>
    public class PairList
    {
        private readonly object listLocker = new object();

        public PairList()
        {
            List = new List<Pair>();
            HistoryList = new List<Pair>();
            ClearDoneOrderThreshold = 1000;
        }

        public List<Pair> List { get; set; }

        public List<Pair> HistoryList { get; set; }

        /// <summary>The highest ID given so far.</summary>
        public int MaxID { get; set; }

        /// <summary>Add moves the done pairs to HistoryList once List holds more pairs than this.</summary>
        public int ClearDoneOrderThreshold { get; set; }

        /// <summary>Gives the pair the next ID and adds it.</summary>
        public virtual void Add(Pair pair)
        {
            lock (listLocker)
            {
                pair.ID = ++MaxID;
                List.Add(pair);
            }
            if (List.Count > ClearDoneOrderThreshold)
                ClearDonePair();
        }

        /// <summary>The pair with this ID in List, or null.</summary>
        public Pair GetItemByID(int id)
        {
            return List.FirstOrDefault(p => p.ID == id);
        }

        /// <summary>
        /// Works the pairs whose orders are still out: a pair whose first leg rests unfilled
        /// (NonWorking/New) is cancelled; a partly filled pair (WorkingPartialSent/WaitSet) has its
        /// working leg orders cancelled, which makes the pair resend them. Pairs whose status lock
        /// is taken are skipped.
        /// </summary>
        public void ProcessPendingPair()
        {
            foreach (Pair pair in List.ToList())
            {
                bool isNew = pair.PairStatus == PairStatus.NonWorking || pair.PairStatus == PairStatus.New;
                bool isWaitSet = pair.PairStatus == PairStatus.WorkingPartialSent || pair.PairStatus == PairStatus.WaitSet;
                if ((!isNew && !isWaitSet) || !pair.TryGetPairStatusLock())
                    continue;
                try
                {
                    if (isNew)
                        pair.CancelNew("ProcessPendingPair");
                    else
                        pair.CancelWaitSetup();
                }
                finally
                {
                    pair.ReleasePairStatusLock();
                }
            }
        }

        /// <summary>
        /// Moves the done pairs from List to HistoryList: Cancelled, Filling (hedged away), Filled
        /// (closing pairs and the open pairs they closed) and TPFilled. A Closed open pair stays
        /// until its closing pair fills, because a cancelled close gives it back; a rejected
        /// (Error) pair stays for the panel's repair tools.
        /// </summary>
        public void ClearDonePair()
        {
            lock (listLocker)
            {
                List<Pair> donePairs = List.Where(p => IsDonePair(p)).ToList();
                if (donePairs.Count == 0)
                    return;
                HistoryList.AddRange(donePairs);
                List = List.Except(donePairs).ToList();
            }
        }

        private bool IsDonePair(Pair pair)
        {
            switch (pair.PairStatus)
            {
                case PairStatus.Cancelled:
                case PairStatus.Filling:
                case PairStatus.TPFilled:
                case PairStatus.Filled:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Empties HistoryList, so that a saved trader file leaves the finished pairs out
        /// (GeneralTrader.SaveTraderFile); the callers pass StrategyLogEnable or true, and either way
        /// the history goes.
        /// </summary>
        public void ClearHistoryPair(bool isClearAll)
        {
            lock (listLocker)
            {
                HistoryList = new List<Pair>();
            }
        }

        /// <summary>Long lots minus short lots of the filled open pairs still held (WaitTP).</summary>
        public int GetNetLots()
        {
            return List.Where(p => p.PairOffset == PairOffset.Open && p.PairStatus == PairStatus.WaitTP)
                .Sum(p => p.Side == PositionSide.Long ? p.Lots : -p.Lots);
        }

        public List<Pair> GetPairsByGridIndex(int gridIndex, PositionSide side, PairStatus status)
        {
            return List.Where(p => p.GridIndex == gridIndex && p.Side == side && p.PairStatus == status).ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }
}
