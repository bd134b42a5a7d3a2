/*
 * Tracks trading pairs and keeps two side-specific waiting lists of filled opening pairs in WaitTP
 * status, each sorted by its take-profit spread. Fill events reach UpdatePairsOnFilled, which adds
 * an opening pair to its side's list or removes a closing pair's opening pair from it.
 * TryGetBestSetupPair and TryHedgeSetupPairs draw counterparts from the opposite side's list, and
 * hedging nets lots between a new opening pair and the chosen one. Both lists share
 * setupPairsLocker and are not serialized, so InitializeAfterDeserialize must run after loading.
 * GetPairsMap and GetPairsInfo build text summaries of the list or a subset.
 */
using System.Collections.Generic;
using OpenQuant.API;
using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;
using System;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Linq;
using System.Text;
using DrameTro.OQ.StrategyBase;
using DrameTro.OQ.Share;

namespace DrameTro.OQ.GSP
{
    /// <summary>
    /// XmlInclude registers PairBT and PairList with XmlSerializer so instances of those types can
    /// be written where a base type is declared.
    /// </summary>
    [XmlInclude(typeof(PairBT))]
    [XmlInclude(typeof(PairList))]
    public class MyPairList : PairList
    {
        public MyPairList()
        {
            ClearDoneOrderThreshold = int.MaxValue;
        }

        #region SetupPairs
        /// <summary>
        /// Ordering: long entries ascend by SpreadOnAdjust + TPPoints * SpreadTickSize and short
        /// entries descend by SpreadOnAdjust - TPPoints * SpreadTickSize; e.g. 10 + 3 * 0.5 gives a
        /// long key of 11.5.
        /// </summary>
        [XmlIgnore]
        public List<Pair> SetupPairsLong = new List<Pair>();
        [XmlIgnore]
        public List<Pair> SetupPairsShort = new List<Pair>();
        [XmlIgnore]
        public List<Pair> NewClosePairs = new List<Pair>();
        [XmlIgnore]
        public List<Pair> NewOpenPairs = new List<Pair>();
        /// <summary>
        /// Guards reads, removals and rebuilds of both SetupPairsLong and SetupPairsShort.
        /// </summary>
        private readonly object setupPairsLocker = new object();
        #endregion

        public void Import(Pair pair, bool isResetPairID)
        {
            // With reset, the next ID is issued: MaxID 7 gives the pair ID 8. Otherwise the pair's
            // own ID must be strictly above MaxID and becomes the new MaxID, so an equal ID
            // throws. Either way the pair goes straight into List and not into a waiting list.
            if (isResetPairID)
            {
                pair.ID = ++MaxID;
                this.List.Add(pair);
            }
            else
            {
                if (pair.ID > MaxID)
                {
                    MaxID = pair.ID;
                    this.List.Add(pair);
                }
                else
                    throw new Exception("导入的PairID比PairList中MaxID小,无法导入!!!");
            }
        }

        /// <summary>
        /// Groups by ascending GridIndex, one line per grid: a grid 2 holding 3 long lots and 1
        /// short lot gives "[2 - x] 3 | 1", where x is the first pair's SpreadOnTrigger. A null
        /// argument summarizes the whole List.
        /// </summary>
        public string GetPairsMap(List<Pair> pairsToGetInfo = null)
        {
            List<Pair> pairsToGet = pairsToGetInfo == null ? this.List : pairsToGetInfo;

            StringBuilder builder = new StringBuilder();
            var groups =
                from p in pairsToGet.OrderBy(p => p.GridIndex)
                group p by p.GridIndex;
            foreach (var group in groups)
            {
                builder.AppendLine("[" + group.Key + " - " + group.FirstOrDefault().SpreadOnTrigger + "] "
                    + group.Where(p => p.Side == PositionSide.Long).Sum(p => p.Lots)
                    + " | " + group.Where(p => p.Side == PositionSide.Short).Sum(p => p.Lots)
                    );
            }
            return builder.ToString();
        }

        /// <summary>
        /// MaxID is printed only for the whole List, since a subset's IDs need not reach it. The
        /// empty branch is needed because Min and Max throw on an empty sequence.
        /// </summary>
        public string GetPairsInfo(List<Pair> pairsToGetInfo = null)
        {
            List<Pair> pairsToGet = pairsToGetInfo == null ? this.List : pairsToGetInfo;
            string info = "";
            if (pairsToGet.Count > 0)
            {
                info += String.Format("Account={0},Pairs.Count={1},LongLots={2},ShortLots={3},Symbol={4},Status={5},ID={6}~{7},MaxID={8}",
                        string.Join("|", pairsToGet.ConvertAll<string>(p => p.AccountID).Distinct())
                        , pairsToGet.Count()
                        , pairsToGet.Where(p => p.Side == PositionSide.Long).Sum(p => p.Lots)
                        , pairsToGet.Where(p => p.Side == PositionSide.Short).Sum(p => p.Lots)
                        , string.Join("|", pairsToGet.ConvertAll<string>(p => p.Symbol).Distinct())
                        , string.Join("|", pairsToGet.ConvertAll<PairStatus>(p => p.PairStatus).Distinct())
                        , pairsToGet.Min(p => p.ID), pairsToGet.Max(p => p.ID)
                        , pairsToGetInfo == null ? MaxID.ToString() : "NA"
                        );
            }
            else
            {
                info += "Pairs.Count=0";
            }
            return info;
        }

        #region SetupPairs
        /// <summary>
        /// Pairs in these statuses are pruned whenever a waiting list is scanned or rebuilt.
        /// </summary>
        private bool IsPairNeedToRemoveFromSetup(Pair pair)
        {
            return pair.PairStatus == PairStatus.CancelSubmitted || pair.PairStatus == PairStatus.Rejected
                || pair.PairStatus == PairStatus.Filling;
        }

        /// <summary>
        /// A closing pair is served from the opposite side's waiting list. Walks in sorted order,
        /// drops pairs that are cancelling, rejected or filling, and stops at the first WaitTP
        /// one; pairs in any other status are skipped but kept.
        /// </summary>
        public Pair TryGetBestSetupPair(PositionSide closePairSide)
        {
            // A closing short is served from the long list and a closing long from the short list.
            List<Pair> setupPairs = (closePairSide == PositionSide.Short) ? SetupPairsLong : SetupPairsShort;
            if (setupPairs.Count == 0)
                return null;
            List<Pair> removedPairs = new List<Pair>();


            Pair bestPair = null;
            lock (setupPairsLocker)
            {
                #region 清除setupPairs中CancelSubmitted/Rejected/Filling状态的pair,找到第一个WaitTP的pair
                for (int i = 0; i < setupPairs.Count; i++)
                {
                    Pair pair = setupPairs[i];
                    if (pair.PairStatus == PairStatus.WaitTP)
                    {
                        // Returns null when the list is empty or no WaitTP pair comes before
                        // the end.
                        bestPair = pair;//一定能触发成交的pair,先发出去，防止cancel后不发该trigger的pair
                        break;
                    }
                    else if (IsPairNeedToRemoveFromSetup(pair))
                    {
                        removedPairs.Add(pair);
                    }
                }
                // Removal waits until after the loop so indices do not shift mid-scan; only stale
                // pairs ahead of the returned WaitTP pair are pruned.
                foreach (Pair pair in removedPairs)
                {
                    setupPairs.Remove(pair);
                }
                #endregion
            }
            return bestPair;
        }

        /// <summary>
        /// Picks, for the given account only, the WaitTP opposite pair with the lowest spread on
        /// the long side or the highest on the short side; null when none match.
        /// </summary>
        public Pair TryGetBestHedgePairByAccountID(PositionSide closePairSide, string accountID)
        {
            PositionSide oppositeSide = closePairSide == PositionSide.Long ? PositionSide.Short : PositionSide.Long;
            Pair bestBTPair;
            // This re-sorts by SpreadOnAdjust alone, not by the take-profit key the lists are
            // stored in.
            if (oppositeSide == PositionSide.Long)
            {
                lock (setupPairsLocker)
                {
                    bestBTPair = SetupPairsLong.Where(p => p.PairStatus == PairStatus.WaitTP && p.AccountID == accountID).OrderBy(p => p.SpreadOnAdjust).FirstOrDefault();
                }
            }
            else
            {
                lock (setupPairsLocker)
                {
                    bestBTPair = SetupPairsShort.Where(p => p.PairStatus == PairStatus.WaitTP && p.AccountID == accountID).OrderByDescending(p => p.SpreadOnAdjust).FirstOrDefault();
                }
            }
            return bestBTPair;
        }

        /// <summary>
        /// Adding here does not touch the waiting lists; pairs enter them only through
        /// UpdatePairsOnFilled or InitializeAfterDeserialize.
        /// </summary>
        public override void Add(Pair pair)
        {
            base.Add(pair);
        }
        #endregion

        /// <summary>
        /// Rounds to the nearest tick multiple with Math.Round's default to-even midpoint rule:
        /// 1.26 with tick 0.5 gives 2.52, rounded to 3, giving 1.5. A tick of zero yields NaN, so
        /// the hedge distance test fails.
        /// </summary>
        double TickSizeRound(double number, double ticksize)
        {
            return Math.Round(number / ticksize) * ticksize;
        }

        /// <summary>
        /// Each insert re-filters and re-sorts the whole side list, also dropping stale statuses.
        /// There is no duplicate check, so adding the same pair twice leaves two entries.
        /// </summary>
        private void AddPairToSetupPairs(Pair pair)
        {
            if (pair.Side == PositionSide.Long)
            {
                lock (setupPairsLocker)
                {
                    SetupPairsLong.Add(pair);
                    // The list is rebuilt and reassigned under the waiting lists' own lock, so a
                    // removal that waits for it reads the new list.
                    this.SetupPairsLong = SetupPairsLong.Where(p => !IsPairNeedToRemoveFromSetup(p))
                        .OrderBy(p => p.SpreadOnAdjust + p.TPPoints * p.SpreadTickSize).ToList();
                }
            }
            else
            {
                lock (setupPairsLocker)
                {
                    SetupPairsShort.Add(pair);
                    this.SetupPairsShort = SetupPairsShort.Where(p => !IsPairNeedToRemoveFromSetup(p))
                        .OrderByDescending(p => p.SpreadOnAdjust - p.TPPoints * p.SpreadTickSize).ToList();
                }
            }
        }

        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing if the pair is absent.
        /// </summary>
        private void RemovePairFromSetupPairs(Pair pair)
        {
            lock (setupPairsLocker)
            {
                var setupPairs = pair.Side == PositionSide.Long ? SetupPairsLong : SetupPairsShort;
                setupPairs.Remove(pair);
            }
        }

        /// <summary>
        /// Only WaitTP pairs are handled: an opening one joins the waiting list, a closing one
        /// removes its opening pair from it.
        /// </summary>
        public void UpdatePairsOnFilled(Pair filledPair)
        {
            if (filledPair.PairStatus == PairStatus.WaitTP)
            {
                if (filledPair.PairOffset == PairOffset.Open)
                {
                    AddPairToSetupPairs(filledPair);
                }
                else
                {
                    // The linked OpenPair reference is preferred, with a lookup by OpenPairID as
                    // fallback.
                    Pair openPair = filledPair.OpenPair != null ? filledPair.OpenPair : this.GetItemByID(filledPair.OpenPairID);

                    RemovePairFromSetupPairs(openPair);
                }
            }
        }

        /// <summary>
        /// Re-applies the filter and sort after statuses or spreads change; each list is rebuilt
        /// under its own acquisition of the lock.
        /// </summary>
        public void SortSetupPairs()
        {
            #region Sort SetupPairsLong
            lock (setupPairsLocker)
            {
                SetupPairsLong = SetupPairsLong.Where(p => !IsPairNeedToRemoveFromSetup(p))
                    .OrderBy(p => p.SpreadOnAdjust + p.TPPoints * p.SpreadTickSize).ToList();
            }
            #endregion
            #region Sort SetupPairsShort
            lock (setupPairsLocker)
            {
                SetupPairsShort = SetupPairsShort.Where(p => !IsPairNeedToRemoveFromSetup(p))
                    .OrderByDescending(p => p.SpreadOnAdjust - p.TPPoints * p.SpreadTickSize).ToList();
            }
            #endregion
        }

        /// <summary>
        /// The waiting lists are not serialized, so they are rebuilt from WaitTP opening pairs
        /// after loading.
        /// </summary>
        public void InitializeAfterDeserialize()
        {
            // Each call appends the matching pairs again, since AddPairToSetupPairs does not check
            // for an existing entry.
            this.List.Where(pair => pair.PairStatus == PairStatus.WaitTP)
                .Where(pair => pair.PairOffset == PairOffset.Open)
                .ToList()
                .ForEach(pair => AddPairToSetupPairs(pair));
        }

        /// <summary>
        /// Pairs in any status other than those listed, such as WaitTP or a finished Filled, are not
        /// returned.
        /// </summary>
        public List<Pair> GetPendingPairs()
        {
            var pendingPairs = this.List.Where(pair => pair.PairStatus == PairStatus.PartiallyFilled
                || pair.PairStatus == PairStatus.OffsetSubmitted
                || pair.PairStatus == PairStatus.OffsetPartiallyFilled
                || pair.PairStatus == PairStatus.Created
                || pair.PairStatus == PairStatus.OffsetFilling
                || pair.PairStatus == PairStatus.Sending || pair.PairStatus == PairStatus.NonWorking || pair.PairStatus == PairStatus.WorkingPartialSent || pair.PairStatus == PairStatus.Cancelling
                || pair.PairStatus == PairStatus.OffsetRejected);
            // ToList returns a snapshot, so later status changes do not alter the returned list.
            return pendingPairs.ToList();
        }

        public bool TryHedgeSetupPairs(Pair newPair, int hedgeTickNum, out Pair hedgedPair, out int hedgedLots)
        {

            // The sign makes the distance test side-aware: a long new pair needs the opposite
            // pair's spread above its own, a short one below.
            int newPairDirection = newPair.Side == PositionSide.Long ? 1 : -1;

            Pair bestHedgePair = TryGetBestHedgePairByAccountID(newPair.Side, newPair.AccountID);
            // Example: new long at 100, best short at 102, tick 0.5, hedgeTickNum 3; 1 * (102 -
            // 100) = 2 rounds to 2, which is at least 1.5, so hedging is allowed.
            bool isFarEnoughToHedge = bestHedgePair != null
                    && TickSizeRound(newPairDirection * (bestHedgePair.SpreadOnAdjust - newPair.SpreadOnAdjust), bestHedgePair.SpreadTickSize)
                        >= hedgeTickNum * bestHedgePair.SpreadTickSize;

            // Through short-circuiting, the status lock on the opposite pair is requested last,
            // only once every other condition holds; it is released after the lots are adjusted.
            if (newPair.PairStatus == PairStatus.WaitTP && newPair.PairOffset == PairOffset.Open
                && isFarEnoughToHedge
                && bestHedgePair.TryGetPairStatusLock()
                )
            {
                hedgedLots = 0;
                // Equal lots: both pairs become Filling and the opposite pair leaves the waiting
                // list.
                if (bestHedgePair.Lots == newPair.Lots)
                {
                    hedgedLots = bestHedgePair.Lots;
                    newPair.PairStatus = PairStatus.Filling;
                    bestHedgePair.PairStatus = PairStatus.Filling;
                    RemovePairFromSetupPairs(bestHedgePair);
                }
                else if (bestHedgePair.Lots > newPair.Lots)
                {//层级1，或其它层级，bestPair的lots比newPair的lots大
                    // With 5 lots against 2, 2 are hedged and the opposite pair keeps 3 lots and
                    // its place in the waiting list.
                    hedgedLots = newPair.Lots;
                    newPair.PairStatus = PairStatus.Filling;
                    bestHedgePair.Lots -= hedgedLots;
                }
                else
                {//层级2，或其它层级，bestPair的lots比newPair的lots小
                    // With 2 lots against 5, the new pair keeps 3 lots and its status, and it is
                    // not added to any waiting list here.
                    hedgedLots = bestHedgePair.Lots;
                    newPair.Lots -= hedgedLots;
                    bestHedgePair.PairStatus = PairStatus.Filling;
                    RemovePairFromSetupPairs(bestHedgePair);
                }
                bestHedgePair.ReleasePairStatusLock();
                hedgedPair = bestHedgePair;
                // Each pair's OpenPairID now points at the other, recording the match in both
                // directions.
                newPair.OpenPairID = hedgedPair.ID;
                hedgedPair.OpenPairID = newPair.ID;
                return true;
            }
            else
            {
                // Out parameters must be assigned on every path, so the no-hedge case returns null
                // and zero.
                hedgedPair = null;
                hedgedLots = 0;
                return false;
            }
        }
    }
}
