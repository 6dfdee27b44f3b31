using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Nations;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region Nations

        /// <summary>
        /// The nations that match the filter; an empty array when the call fails.
        /// </summary>
        public NationModel[] GetNations(NationsFilter filter)
        {
            return post(new GetNationsRequest(filter))?.Nations ?? Array.Empty<NationModel>();
        }

        /// <summary>
        /// The places of the postal code in the filter, or null when the call fails.
        /// </summary>
        public CapTableModel[] GetCaps(CapTableFilter filter)
        {
            return post(new GetCapsRequest(filter))?.Caps;
        }

        #endregion Nations
    }
}
