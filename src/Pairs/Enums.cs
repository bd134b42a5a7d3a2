namespace DrameTro.OQ.Pairs
{
    /// <summary>
    /// State of a pair. The order state machine (Pair, PairBT) uses Created, Sending, NonWorking,
    /// WorkingPartialSent, Cancelling, WaitTP (filled), Closed, Filled (closed out; in a backtest
    /// DONE_BY_DIVERGE_CONVERGE and DONE_BY_REV_DIVERGE_CONVERGE), Cancelled and Error; the pair
    /// lists and the panel's tools also use some of the other names.
    /// </summary>
    public enum PairStatus
    {
        New,
        PendingNew,
        Pending,
        PendingTP,
        PendingCancel,
        Sending,
        NonWorking,
        WorkingPartialSent,
        WorkingTP,
        WaitSet,
        WaitTP,
        Cancelling,
        CancelWaitSet,
        CancelWaitTP,
        CancelSubmitted,
        CancelingOpenOrder,
        Cancelled,
        Closed,
        Filled,
        Filling,
        PartiallyFilled,
        Submitted,
        Created,
        OffsetSubmitted,
        OffsetPartiallyFilled,
        OffsetFilling,
        OffsetRejected,
        Rejected,
        Error,
        TPFilled,
        Open,
        SetupFilled,
        CloseSetupFilled,
        Rebase,
        Hedged,
        HedgeReady,
        HedgeByLots,
        DONE_BY_DIVERGE_CONVERGE,
        DONE_BY_REV_DIVERGE_CONVERGE
    }

    public enum PairOffset
    {
        Open,
        Close,
        TP,
        Setup,
        OpenPair
    }

    /// <summary>Passive joins the leg's own side of the book; Active crosses to the other side.</summary>
    public enum OrderSendType
    {
        Active,
        Passive
    }

    public enum ContractType
    {
        StockA,
        StockB,
        StockC
    }
}
