using System.Xml.Serialization;
using OpenQuant.API;

namespace DrameTro.OQ.Pairs
{
    /// <summary>One contract's part of a pair: the quantity to trade and what has filled.</summary>
    public class Leg
    {
        // Fills of the leg's earlier (cancelled) orders, folded in when the order is replaced.
        internal double PreviousCumQty;
        internal double PreviousAvgPrice;

        public Leg()
        {
        }

        public Leg(Contract contract, double qty, string text)
        {
            Contract = contract;
            Qty = qty;
            Text = text;
        }

        public Contract Contract { get; set; }

        public ContractType ContractType
        {
            get { return Contract.ContractType; }
        }

        public string Symbol
        {
            get { return Contract.Symbol; }
        }

        public int Direction
        {
            get { return Contract.Direction; }
        }

        public double Qty { get; set; }

        /// <summary>Filled quantity over all the leg's orders.</summary>
        public double CumQty { get; set; }

        /// <summary>Average fill price over all the leg's orders.</summary>
        public double AvgPrice { get; set; }

        /// <summary>Price of the leg's first order.</summary>
        public double FirstPrice { get; set; }

        public string Text { get; set; }

        /// <summary>The leg's current order; a resend replaces it.</summary>
        [XmlIgnore]
        public Order Order { get; set; }
    }
}
