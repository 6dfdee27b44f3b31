using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.TicketsTypes;

namespace Client.Services
{
    public partial class Service
    {
        #region TicketsTypes

        /// <summary>
        /// The ticket types that match the filter (one page of them when the filter carries one),
        /// or null when the call fails.
        /// </summary>
        public TicketsTypeModel[] GetTicketsTypes(TicketsTypeFilter filter)
        {
            return post(new GetTicketsTypesRequest(filter))?.TicketsTypes;
        }

        /// <summary>
        /// How many ticket types match the filter; 0 when the call fails.
        /// </summary>
        public int GetTicketsTypesCount(TicketsTypeFilter filter)
        {
            return post(new GetTicketsTypesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteTicketsTypes(TicketsTypeModel[] ticketsTypes)
        {
            return post(new DeleteTicketsTypesRequest(ticketsTypes)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public TicketsTypeModel AddOrUpdateTicketsType(TicketsTypeModel ticketsType)
        {
            return post(new AddOrUpdateTicketsTypeRequest(ticketsType))?.TicketsType;
        }

        #endregion TicketsTypes
    }
}
