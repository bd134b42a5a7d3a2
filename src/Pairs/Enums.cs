namespace DrameTro.OQ.Pairs
{
    /// <summary>
    /// State of a pair. The names come from more than one generation of the library: the order
    /// state machine uses Created, Sending, NonWorking, WorkingPartialSent, Cancelling, WaitTP
    /// (filled), Cancelled, Closed and Error; the other names are kept for the files that still
    /// use them.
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
