using Common.Model;

namespace Common.Service.ServiceModel.TicketsTypes
{
    public class AddOrUpdateTicketsTypeResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public TicketsTypeModel TicketsType { get; set; }
    }
}
