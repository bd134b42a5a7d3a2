/*
 * Keeps the trader's contracts in a list and finds them by position or by symbol. A list loaded
 * from XML has no instruments, because Contract.Instrument is not serialized.
 * InitializeAfterDeserialize must therefore run before anything reads a contract's Quote.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OpenQuant.API;

namespace DrameTro.OQ.Pairs
{
    /// <summary>The trader's legs, in spread-formula order.</summary>
    public class ContractList : IEnumerable<Contract>
    {
        public ContractList()
        {
            List = new List<Contract>();
        }

        public List<Contract> List { get; set; }

        public int Count
        {
            get { return List.Count; }
        }

        public Contract this[int index]
        {
            get { return List[index]; }
        }

        /// <summary>The contract with this symbol, or null.</summary>
        public Contract this[string symbol]
        {
            // Symbols are compared exactly, and the first match wins. A later contract with the
            // same symbol is never returned by this indexer.
            get { return List.FirstOrDefault(c => c.Symbol == symbol); }
        }

        public void Add(Contract contract)
        {
            List.Add(contract);
        }

        /// <summary>Rebinds each contract loaded from XML to the running instrument of its symbol.</summary>
        public void InitializeAfterDeserialize(InstrumentList instruments)
        {
            foreach (Contract contract in List)
            {
                // Without this step the contract's Instrument would stay unset after loading, and
                // Quote would have nothing to read.
                contract.Instrument = instruments[contract.Symbol];
            }
        }

        public IEnumerator<Contract> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
