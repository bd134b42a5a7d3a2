/*
 * Tracks one contract's position, average entry prices, realized and mark-to-market profit,
 * commission and cash flow. A caller builds it with a symbol and a URL-style commission
 * description, then calls UpdatePnLOnOrderFilled for each fill, which adds commission and then
 * updates quantities, averages, realized profit and Balance. UpdatePNLOnQuote then revalues the
 * open quantities left by those fills at the latest bid and ask, recomputing PositionPnL, PnL and
 * PositionValue. The Category and Description attributes group the properties when they are shown
 * in a property grid.
 */
using System;
using OpenQuant.API;
using DrameTro.OQ.Common;

namespace DrameTro.OQ.GSP
{
    // define a data structure to record PnL of one contract
    public class ContractPnL
    {
        private string symbol;
        [System.ComponentModel.Category("1.ReadOnly"), System.ComponentModel.Description("Symbol")]
        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }

        private int longQty;
        [System.ComponentModel.Category("2.Position"), System.ComponentModel.Description("Long持仓")]
        public int LongQty
        {
            get { return longQty; }
            set { longQty = value; }
        }

        private int shortQty;
        [System.ComponentModel.Category("2.Position"), System.ComponentModel.Description("Short持仓")]
        public int ShortQty
        {
            get { return shortQty; }
            set { shortQty = value; }
        }

        /// <summary>
        /// Weighted average of long entry prices. It is not reset when LongQty reaches zero, but
        /// the next opening buy then averages with zero weight, e.g. (100*0 + 110*3)/(0+3) = 110,
        /// so the old value is replaced.
        /// </summary>
        private double longAvgPrice = 0;
        [System.ComponentModel.Category("2.Position"), System.ComponentModel.Description("Long持仓均价")]
        public double LongAvgPrice
        {
            get { return longAvgPrice; }
            set { longAvgPrice = value; }
        }

        private double shortAvgPrice = 0;
        [System.ComponentModel.Category("2.Position"), System.ComponentModel.Description("Short持仓均价")]
        public double ShortAvgPrice
        {
            get { return shortAvgPrice; }
            set { shortAvgPrice = value; }
        }

        /// <summary>
        /// Realized profit, accumulated only by fills that close a position.
        /// </summary>
        private double tpPnL = 0;
        [System.ComponentModel.Category("3.PnL"), System.ComponentModel.Description("平仓盈亏")]
        public double TPPnL
        {
            get { return tpPnL; }
            set { tpPnL = value; }
        }

        /// <summary>
        /// Recomputed from scratch on each quote rather than accumulated.
        /// </summary>
        private double positionPnL = 0;
        [System.ComponentModel.Category("3.PnL"), System.ComponentModel.Description("持仓盈亏")]
        public double PositionPnL
        {
            get { return positionPnL; }
            set { positionPnL = value; }
        }

        private double cost = 0;
        [System.ComponentModel.Category("3.PnL"), System.ComponentModel.Description("总手续费")]
        public double Cost
        {
            get { return cost; }
            set { cost = value; }
        }

        private double pnl = 0;
        [System.ComponentModel.Category("3.PnL"), System.ComponentModel.Description("总盈亏")]
        public double PnL
        {
            get { return pnl; }
            set { pnl = value; }
        }

        /// <summary>
        /// "ByMoney" (exact, case-sensitive match) charges by traded value; any other value,
        /// including null, charges a fixed amount per lot.
        /// </summary>
        private string commissionType;
        [System.ComponentModel.Category("4.Commission"), System.ComponentModel.Description("手续费类型")]
        public string CommissionType  // 手续费类型是固定的，或者按万/亿
        {
            get { return commissionType; }
            set { commissionType = value; }
        }

        private double commissionOpenRatio;
        [System.ComponentModel.Category("4.Commission"), System.ComponentModel.Description("开仓手续费")]
        public double CommissionOpenRatio
        {
            get { return commissionOpenRatio; }
            set { commissionOpenRatio = value; }
        }

        private double commissionCloseRatio;
        [System.ComponentModel.Category("4.Commission"), System.ComponentModel.Description("平仓手续费")]
        public double CommissionCloseRatio
        {
            get { return commissionCloseRatio; }
            set { commissionCloseRatio = value; }
        }

        private double commissionCloseTodayRatio;
        [System.ComponentModel.Category("4.Commission"), System.ComponentModel.Description("平今手续费")]
        public double CommissionCloseTodayRatio
        {
            get { return commissionCloseTodayRatio; }
            set { commissionCloseTodayRatio = value; }
        }

        private double balance = 0; // 保存现金收付变化
        public double Balance
        {
            get { return balance; }
            set { balance = value; }
        }

        /// <summary>
        /// Set only by UpdatePNLOnQuote, so it stays zero until the first quote arrives.
        /// </summary>
        private double positionValue = 0;
        public double PositionValue
        {
            get { return positionValue; }
            set { positionValue = value; }
        }


        /// <summary>
        /// Leaves CommissionType null and every ratio zero, so CalcCommission takes the per-lot
        /// branch and always returns 0.
        /// </summary>
        public ContractPnL()
        {    
        }

        public ContractPnL(string symbol, string commissionDescription)
        {
            Symbol = symbol;

            // Url2Collection splits the description into name/value pairs. A missing key or a
            // non-numeric value makes Double.Parse throw, and the catch then replaces everything,
            // including a type already read, with ByMoney and zero ratios.
            try
            {
                System.Collections.Specialized.NameValueCollection nvc = Utility.Url2Collection(commissionDescription);
                CommissionType = nvc["CommissionType"];
                CommissionOpenRatio = Double.Parse(nvc["OpenRatio"]);
                CommissionCloseRatio = Double.Parse(nvc["CloseRatio"]);
                CommissionCloseTodayRatio = Double.Parse(nvc["CloseTodayRatio"]);
            }
            catch
            {
                Console.WriteLine(DateTime.Now + " " + symbol + "ContractPnL初始化读取手续费设置出错,手续费将设置为0!");
                CommissionType = "ByMoney";
                CommissionOpenRatio = 0;
                CommissionCloseRatio = 0;
                CommissionCloseTodayRatio = 0;
            }         
        }

        /// <summary>
        /// Picks the ratio from the offset; any offset other than Open or Close uses the
        /// close-today ratio. ByMoney example: factor 10, instrument.Trade.Price 3000, ratio
        /// 0.0001, qty 2 gives 10*3000*0.0001*2 = 6. Per lot: ratio 5, qty 2 gives 10. The price
        /// comes from the instrument's last trade, not from the fill price.
        /// </summary>
        private double CalcCommission(Instrument instrument, OrderOffsetType offset, int orderQty)
        {
            double ret;
            double ratio;
            if (offset == OrderOffsetType.Open)
                ratio = CommissionOpenRatio;
            else if (offset == OrderOffsetType.Close)
                ratio = CommissionCloseRatio;
            else
                ratio = CommissionCloseTodayRatio;
            if (CommissionType == "ByMoney")
                ret = instrument.Factor * instrument.Trade.Price * ratio * orderQty;
            else
                ret = ratio * orderQty;
            return ret;
        }
        /// <summary>
        /// Updates quantities, average prices and realized profit by instrument type and side.
        /// Types other than stock, future or option skip the position update but still move Balance
        /// below.
        /// </summary>
        private void CalcPositionAndPnL(Instrument instrument, OrderOffsetType offset, OrderSide side, int orderQty, double orderLastPrice)
        {

            if (instrument.Type == InstrumentType.Stock)
            {
                // 股票只能做多，不能做空
                if (side == OrderSide.Buy)
                {
                    // increase long position
                    LongAvgPrice = (LongAvgPrice * LongQty + orderLastPrice * orderQty) / (LongQty + orderQty);
                    LongQty += orderQty;
                }
                else
                {
                    // Closing leaves LongAvgPrice unchanged, so the remaining lots keep their
                    // entry average. Example: long 5 at an average of 106, sell 2 at 112, factor 1
                    // adds 12 to TPPnL and leaves 3 at 106.
                    TPPnL += instrument.Factor * (orderLastPrice - LongAvgPrice) * orderQty;
                    LongQty -= orderQty;
                }

            }
            else if (instrument.Type == InstrumentType.Future || instrument.Type == InstrumentType.Option)
            {
                // long position
                if (side == OrderSide.Buy)
                {
                    // An open buy always opens long. Any other buy opens long only when it is larger
                    // than the whole short position; if it is not larger, the full quantity closes
                    // short, so a closing buy of 3 against a short of 5 leaves a short of 2.
                    if (offset == OrderOffsetType.Open || ShortQty - orderQty < 0)
                    {
                        // increase long position
                        LongAvgPrice = (LongAvgPrice * LongQty + orderLastPrice * orderQty) / (LongQty + orderQty);
                        LongQty += orderQty;
                    }
                    else // close short position, update TPPnL
                    {
                        // Short profit is the entry average minus the exit price: short average
                        // 3000, buy 1 at 2980, factor 10 adds 200.
                        TPPnL += instrument.Factor * (ShortAvgPrice - orderLastPrice) * orderQty;
                        ShortQty -= orderQty;
                    }
                }
                else // short position
                {
                    // This mirrors the buy branch. An open sell always opens short; any other sell
                    // that fits within LongQty only closes long, and a larger one opens short with
                    // the full quantity and leaves LongQty untouched.
                    if (offset == OrderOffsetType.Open || LongQty - orderQty < 0)
                    {
                        // increase short position
                        ShortAvgPrice = (ShortAvgPrice * ShortQty + orderLastPrice * orderQty) / (ShortQty + orderQty);
                        ShortQty += orderQty;
                    }
                    else // close long position, update TPPnL
                    {
                        TPPnL += instrument.Factor * (orderLastPrice - LongAvgPrice) * orderQty;
                        LongQty -= orderQty;
                    }
                }

            }

            // Cash moves by notional value on every fill regardless of offset: buys pay and sells
            // receive. Commission is kept in Cost, not here.
            if (side == OrderSide.Buy)
            {
                Balance -= orderQty * orderLastPrice * instrument.Factor;
            }
            else
            {
                Balance += orderQty * orderLastPrice * instrument.Factor;
            }
        }
        /// <summary>
        /// Commission is added before the position changes, and it is priced from instrument.Trade
        /// rather than orderLastPrice.
        /// </summary>
        public void UpdatePnLOnOrderFilled(Instrument instrument, OrderOffsetType offset, OrderSide side, int orderQty, double orderLastPrice)
        {
            Cost += CalcCommission(instrument, offset, orderQty);
            CalcPositionAndPnL(instrument, offset, side, orderQty, orderLastPrice);
        }
        /// <summary>
        /// Longs are valued at the bid and shorts at the ask, the prices at which each could be
        /// closed. The multiplier comes from the factor argument, not from an instrument. Example:
        /// long 2 at an average of 100, bid 105, factor 1 gives +10; short 1 at an average of 50,
        /// ask 48 gives +2, so PositionPnL is 12.
        /// </summary>
        public void UpdatePNLOnQuote(double ask, double bid, double trade, double factor)
        {
            PositionPnL = (bid - LongAvgPrice) * LongQty * factor + (ShortAvgPrice - ask) * ShortQty * factor;
            
            // Total is realized plus open profit minus all commission paid so far.
            PnL = TPPnL + PositionPnL - Cost;// attention: Balance is calculated on Order side. if using Balance to calc PnL, you will miscalculate it!, PnL =  balance + ..., or the cash will be calculated in accordance with both order side and balance

            // Net exposure: long notional at the bid minus short notional at the ask, so a net
            // short gives a negative value.
            PositionValue = LongQty * bid * factor -  ShortQty * ask * factor;

        }
    }
}
