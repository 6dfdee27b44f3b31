using ServiceStack;

namespace Common.Service.ServiceModel.Orders
{
    /// <summary>
    /// Takes the next code of the orders numeration.
    /// </summary>
    public class GetOrderCodeRequest : IReturn<GetOrderCodeResponse>
    {
    }
}
