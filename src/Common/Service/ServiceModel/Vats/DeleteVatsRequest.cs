using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Vats
{
    /// <summary>
    /// Deletes the VAT rates given.
    /// </summary>
    public class DeleteVatsRequest : IReturn<DeleteVatsResponse>
    {
        public DeleteVatsRequest(VatModel[] vats)
        {
            Vats = vats;
        }

        public VatModel[] Vats { get; set; }
    }
}
