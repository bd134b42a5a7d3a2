// Stand-in of the OpenQuant platform's API (OpenQuant.API.dll), written for this project.
namespace OpenQuant.API
{
    public enum StrategyMode { Simulation, Paper, Live }

    public enum OrderType { Market, Limit }

    public enum OrderSide { Buy, Sell }

    public enum OrderStatus { PendingNew, New, PartiallyFilled, Filled, Cancelled, Rejected, PendingCancel }

    public enum ExecutionReportType { New, PartiallyFilled, Filled, Cancelled, Rejected }

    /// <summary>CTP open/close flag of an order.</summary>
    public enum OrderOffsetType { Open, Close, CloseToday, OpenPair }

    public enum TimeInForce { GTC, FOK }

    public enum PositionSide { Long, Short }

    public enum InstrumentType { Stock, Future, Option }
}
