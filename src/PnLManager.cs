/*
 * Tracks profit and loss per traded contract and rolls it up into portfolio totals. Initialize
 * creates one ContractPnL per instrument, and fills are then routed by symbol. UpdatePNLOnBar
 * pushes the latest quote and trade prices into every contract, and the PnL and Cost properties
 * sum the contracts on each read. DailyReset stores those sums as yesterday's baseline, which is
 * what TodayPnL subtracts. It can also snapshot net asset value and margin from the current
 * instrument prices.
 */
using OpenQuant.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DrameTro.OQ.GSP
{
    public class PnLManager
    {
        public DateTime DateTime;
        /// <summary>
        /// Holds one entry per instrument, matched by Symbol; every aggregate below loops over this
        /// list.
        /// </summary>
        public List<ContractPnL> ContractPnLs =new List<ContractPnL>();

        public double YesterDayPnL=0;

        public double YesterDayCost=0;

        public double TotalPnL=0;

        public double TotalCost=0;
        public double Nav = 0;
        public double Margin = 0;

        public PnLManager()
        {

        }
        /// <summary>
        /// 非OnStart周期，设置Instrument的PnLManager
        /// </summary>
        /// <param name="instruments">品种</param>
        public void Initialize(InstrumentList instruments)
        {
            foreach (Instrument instrument in instruments)
            {
                // Appends entries without clearing the list first, so each call adds another full
                // set.
                ContractPnLs.Add(new ContractPnL(instrument.Symbol,instrument.Description));
            }
        }

        public void UpdatePnLOnOrderFilled(Order order)
        {
            // LastQty is cast to int, so any fractional part of the fill size is dropped.
            UpdatePnLOnOrderFilled(order.Instrument,order.Offset,order.Side,(int)order.LastQty,order.LastPrice);
        }
        public void UpdatePnLOnOrderFilled(Instrument instrument, OrderOffsetType offset, OrderSide side, int orderQty, double orderLastPrice)
        {
            // The instrument's symbol must already have been added by Initialize; only the first
            // matching entry is updated.
            var contractPnL = this.ContractPnLs.Where(c => c.Symbol == instrument.Symbol).FirstOrDefault();
            contractPnL.UpdatePnLOnOrderFilled(instrument,offset, side, orderQty, orderLastPrice);
        }

        public void UpdatePNLOnBar(InstrumentList instruments)
        {
            foreach (ContractPnL contractPnL in this.ContractPnLs)
            {
                // Every tracked symbol must be present in the instruments list passed in.
                var instrument = instruments[contractPnL.Symbol];
                contractPnL.UpdatePNLOnQuote(instrument.Quote.Ask, instrument.Quote.Bid, instrument.Trade.Price, instrument.Factor);
            }
        }

        public void DailyReset(DateTime datetime,InstrumentList instruments=null)
        {
            // The baselines are read from the live sums before anything else changes, so TodayPnL
            // starts again from zero after the reset.
            this.YesterDayPnL = this.PnL;
            this.YesterDayCost= this.Cost;
            this.DateTime = datetime;

            this.TotalPnL = this.PnL;
            this.TotalCost= this.Cost;

            if (instruments != null)
            {
                // Nav and Margin are refreshed only when instruments are supplied; otherwise they
                // keep their previous values.
                this.Nav = this.GetNAV(instruments);
                this.Margin = this.GetMargin(instruments);
            }
        }

        public PnLManager Copy()
        {
            // The clone is shallow: the scalars are snapshotted, but the copy shares the same
            // ContractPnLs list and objects, so later fills show in both.
            return this.MemberwiseClone() as PnLManager;
        }

        public double GetNAV(InstrumentList instruments)
        {
            double nav = 0;
            foreach (ContractPnL contractPnL in this.ContractPnLs)
            {
                var instrument = instruments[contractPnL.Symbol];
                // Uses the net position, for example long 3, short 1, factor 10, price 200 gives
                // 2*10*200 = 4000; a net short position adds a negative amount.
                nav += (contractPnL.LongQty - contractPnL.ShortQty)*instrument.Factor*instrument.Trade.Price;
            }
            return nav;
        }
        public double GetMargin(InstrumentList instruments)
        {
            double longmargin = 0;
            double shortmargin = 0;
            foreach (ContractPnL contractPnL in this.ContractPnLs)
            {
                var instrument = instruments[contractPnL.Symbol];
                var qty = contractPnL.LongQty - contractPnL.ShortQty;
                // A zero net position falls into the short branch but adds nothing.
                if (qty > 0)
                {
                    longmargin += Math.Abs(qty) *instrument.Factor * instrument.Trade.Price* instrument.Margin;
                }
                else
                {
                    shortmargin += Math.Abs(qty) * instrument.Factor * instrument.Trade.Price * instrument.Margin;
                }
            }

            // Only the larger side is charged, for example long 5000 and short 3000 gives 5000.
            return Math.Max(longmargin, shortmargin);
        }

        [XmlIgnore]
        public double PnL
        {
            get
            {
                double pnl = 0;
                foreach (ContractPnL contractPnL in this.ContractPnLs)
                {
                    pnl += contractPnL.PnL;
                }

                return pnl;
            }
        }

        [XmlIgnore]
        public double Cost
        {
            get
            {
                double cost = 0;
                foreach (ContractPnL contractPnL in this.ContractPnLs)
                {
                    cost += contractPnL.Cost;
                }

                return cost;
            }
        }

        [XmlIgnore]
        public double TodayPnL
        {
            get
            {
                // For example, PnL of 1500 at the last reset and 1800 now gives 300.
                return PnL - YesterDayPnL;
            }
        }

        public double GetPnL2()
        {
            double pnl = 0;
            foreach (ContractPnL contractPnL in this.ContractPnLs)
            {
                // Totals each contract's Balance plus PositionValue rather than its PnL property.
                pnl += contractPnL.Balance + contractPnL.PositionValue;
            }
            return pnl;
        }
    }
}
