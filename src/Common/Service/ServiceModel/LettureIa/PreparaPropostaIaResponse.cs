using Common.Model;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// A proposal prepared by the server: a sell promotion, or one order per supplier.
    /// </summary>
    public class PreparaPropostaIaResponse : ResponseBase
    {
        public SellPromoModel Promozione { get; set; }

        public OrderModel[] Ordini { get; set; }
    }
}
