namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// The state of the send: whether to go on with the next step, whether the scales need an
    /// update, and the batch files that pass the variations to the tills and the scales.
    /// </summary>
    public class SendVariationsResponse : ResponseBase
    {
        public bool ContinueProcess { get; set; }

        public bool UpdateBalances { get; set; }

        public string VariationsCashBatchPath { get; set; }

        public string VariationsBalanceBatchPath { get; set; }
    }
}
