using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// Closes the day on the server (the tills' daily sales).
    /// </summary>
    public class DailyClosingRequest : IReturn<DailyClosingResponse>
    {
    }
}
