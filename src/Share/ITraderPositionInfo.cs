using System.Collections.Generic;

namespace DrameTro.OQ.Share
{
    /// <summary>
    /// A trader registered in SharedData.TraderPositionDict reports its accounts and positions
    /// through this interface, so positions can be checked against the accounts.
    /// </summary>
    public interface ITraderPositionInfo
    {
        List<string> GetAccountIDInTrader();

        List<PositionInfo> GetPositionInfoInTrader();
    }
}
