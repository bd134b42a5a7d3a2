/*
 * Checks whether an order on a set of contracts stays within a daily opening limit per instrument
 * for CFFEX index futures. IsAllowedTrade passes the contracts to CalcPairCFFEXQuota. That method
 * asks CalcContractCFFEXQuota, leg by leg, how many lots would open new positions rather than
 * close ones held from earlier days, using the positions in SharedData. The lots are summed per
 * instrument title, added to the count already opened today and compared with
 * TraderParam.MAX_CFFEX_OPEN_QTY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;
using OpenQuant.API;
using DrameTro.OQ.Share;
namespace DrameTro.OQ.GSP
{
    public class QuotaManager
    {
        /// <summary>
        /// Kept out of XML serialization, like SubTrader; both are set by the constructor and read
        /// by the quota checks.
        /// </summary>
        [XmlIgnore]
        public TraderParam TraderParam { get; set; }
        [XmlIgnore]
        public SubTrader SubTrader { get; set; }
        public QuotaManager(SubTrader subTrader, TraderParam traderParam)
        {
            this.SubTrader = subTrader;
            this.TraderParam = traderParam;
        }


        //获取指定品种持仓
        //得到指定品种,指定属性的持仓信息
        public string GetPositionInfo(InstrumentPosition pos)
        {
            // Each side shows the total, then in parentheses the part not opened today; Long 5
            // with TodayLong 2 prints 多 5(3).
            return
                string.Format(" [{0}] 多 {1}({2}) 空 {3}({4}) ",pos.Symbol,pos.Long,(pos.Long-pos.TodayLong),pos.Short,(pos.Short - pos.TodayShort));
        }

        //得到账户中今天已持有的持仓数量,保存到dictionary1中
        public bool IsAllowedTrade(SharedData sd, List<Contract> contractList, PositionSide side, int lots,out string msg)
        {
            // Only the first contract decides whether the check runs: its exchange must be CFFEX
            // and its symbol must start with I. Every other order is allowed with a fixed message.
            // An empty contractList throws here.
            var leg1Contract = contractList.First();
            if (leg1Contract.Exchange == "CFFEX" && (leg1Contract.Symbol ?? "").StartsWith("I"))
            {
                //保存在pairTpSectionList中的(instrument,今天持仓+pending open的)数量  => dictionary1
                //计算可平掉的的股指数量  =>  dictionary2
                string positionInfo;
                var pairTpSectionList = CalcPairCFFEXQuota(sd, contractList, side, lots, out positionInfo);

                //计算当前账户已使用的股指额度
                var instrumentQuotaDictionary = new Dictionary<string, int>();
                foreach (var item in pairTpSectionList)
                {
                    //检查账户该品种当前额度

                    var instrumentTitle = this.SubTrader.GetInstrumentTitle(item.Item1);

                    // Several symbols can share one instrument title, so their lots are summed per
                    // title before the limit is tested.
                    if (instrumentQuotaDictionary.ContainsKey(instrumentTitle))
                    {
                        instrumentQuotaDictionary[instrumentTitle] += item.Item2;
                    }
                    else
                    {
                        instrumentQuotaDictionary[instrumentTitle] = item.Item2;
                    }
                }
                StringBuilder s = new StringBuilder();
                foreach (var key in instrumentQuotaDictionary.Keys)
                {
                    var quotaUsed = instrumentQuotaDictionary[key];
                    int dailyOpenedQty = 0;
                    sd.DailyOpenQtyCFFEX.TryGetValue(key, out dailyOpenedQty);
                    // A title missing from DailyOpenQtyCFFEX counts as 0 opened. With a limit of
                    // 20, 18 already opened and 3 more needed, the total is 21, so the trade is
                    // refused and msg names only that title. On success msg lists every title, one
                    // per line.
                    if ((dailyOpenedQty + quotaUsed) > TraderParam.MAX_CFFEX_OPEN_QTY)
                    {
                        msg = String.Format("{0}:(openQty:{1},quotaToUse:{2})", key, dailyOpenedQty,quotaUsed);
                        return false;
                    }
                    s.AppendLine(string.Format("{0}:(openQty:{1},quotaToUse:{2})", key, dailyOpenedQty, quotaUsed));

                }
                msg = s.ToString();
                return true;
            }
            else
            {
                msg = "Quota Allowed";
                return true;
            }

        }
    
        //保存在pairTpSectionList中的(instrument,今天持仓+pending open的)数量  => dictionary1
        //计算可平掉的的股指数量  =>  dictionary2
        private List<Tuple<string, int>> CalcPairCFFEXQuota(SharedData sd, List<Contract> contractList, PositionSide side, int lots,out string positionInfo)
        {
            var pairTpSectionList = new List<Tuple<string, int>>();
            positionInfo = "";
            //  净持仓手数净的减少
            int multiplier = side == PositionSide.Long ? 1 : -1;
            foreach (var contract in contractList)
            {
                int tpTotal = 0;
              
                // The pair side flips each leg's Direction. On Long a leg with Direction 1 buys.
                // On Short a leg with Direction -1 gives -1 * -1 = 1 and also buys. Any other
                // product sells.
                var orderSide = contract.Direction * multiplier == 1 ? OrderSide.Buy : OrderSide.Sell;
                InstrumentPosition instrumentPosition;
                // Positions are keyed by the symbol and "Speculation" joined with a hyphen. A leg
                // with no stored position counts its whole LotsFactor * lots as new opening.
                if (sd.InstrumentPositions.TryGetValue(string.Join("-", contract.Symbol, "Speculation"), out instrumentPosition))
                {   
                    positionInfo+= GetPositionInfo(instrumentPosition);
                    // CalcContractCFFEXQuota adjusts the object returned by Clone, not the entry
                    // read from sd.InstrumentPositions.
                    instrumentPosition = instrumentPosition.Clone();
                    tpTotal += CalcContractCFFEXQuota(instrumentPosition, orderSide, contract.LotsFactor * lots);
                }
                else
                {
                    tpTotal += contract.LotsFactor * lots;
                }
                pairTpSectionList.Add(new Tuple<string, int>(contract.Symbol, tpTotal));
            }
            return pairTpSectionList;
        }

        //返回需要使用的当日开仓数量
        private int CalcContractCFFEXQuota(InstrumentPosition pos, OrderSide orderSide, int orderQty)
        {
            OrderOffsetType openOffset;
            // An order needs no quota only if it can close earlier-day lots on the opposite side.
            // That side must hold lots, none opened today, and enough of them not already pending
            // close. Buying 3 with Short 5, TodayShort 0 and CloseShortPending 2 leaves 5 - 2 = 3,
            // so the order closes and returns 0. Buying 4 opens and returns 4.
            if (orderSide == OrderSide.Buy)
            {
                if (pos.Short > 0 && pos.TodayShort == 0 && (pos.Short - pos.CloseShortPending) >= orderQty)
                {
                    //平昨
                    openOffset = OrderOffsetType.Close;
                    pos.Short -= orderQty;
                    if (pos.TodayShort >= orderQty)
                        pos.TodayShort -= orderQty;
                }
                else
                {
                    openOffset = OrderOffsetType.Open;
                    pos.Long += orderQty;
                    pos.TodayLong += orderQty;
                }
            }
            else
            {

                if (pos.Long > 0 && pos.TodayLong == 0 && (pos.Long - pos.CloseLongPending) >= orderQty)
                {
                    //平昨
                    openOffset = OrderOffsetType.Close;
                    pos.Long -= orderQty;
                    if (pos.TodayLong >= orderQty)
                        pos.TodayLong -= orderQty;
                }
                else
                {
                    openOffset = OrderOffsetType.Open;
                    pos.Short += orderQty;
                    pos.TodayShort += orderQty;
                }
            }
            if (openOffset == OrderOffsetType.Open)
                return orderQty;
            else
                return 0;
        }


        /// <summary>
        /// Returns a warning once today's opened count for the title reaches MAX_CFFEX_OPEN_QTY
        /// minus ALERT_BEFORE_CFFEX_OPEN_QTY; with 20 and 5 the level is 15. Below that level, or
        /// when the title has no entry, it returns null.
        /// </summary>
        private string GetAlertAccountOpenQtyMsg(SharedData sharedData, string instrumentTitle)
        {
            //检查今天持仓数量
            string msg = null;
            int dailyOpenedQty;
            if (sharedData.DailyOpenQtyCFFEX.TryGetValue(instrumentTitle, out dailyOpenedQty))
            {
                int alertOpenedQty = TraderParam.MAX_CFFEX_OPEN_QTY - TraderParam.ALERT_BEFORE_CFFEX_OPEN_QTY;
                if (dailyOpenedQty >= alertOpenedQty)
                {
                    msg = string.Format("账户{0}品种{1}开仓数量为{2},达到或超过告警阈值{3}", new object[] { sharedData.AccountID, instrumentTitle, dailyOpenedQty, alertOpenedQty });
                }
            }
            return msg;
        }
    }

    
    
}
