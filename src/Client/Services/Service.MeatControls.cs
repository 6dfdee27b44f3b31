using Common.Model.Filter;
using Common.Model.View;
using Common.Service.ServiceModel.MeatControls;

namespace Client.Services
{
    public partial class Service
    {
        #region MeatControls

        /// <summary>
        /// The meat traceability records that match the filter (one page of them when the filter
        /// carries one), or null when the call fails.
        /// </summary>
        public ViewMeatControlModel[] GetViewMeatControls(ViewMeatControlFilter filter)
        {
            return post(new GetViewMeatControlsRequest(filter))?.ViewMeatControls;
        }

        /// <summary>
        /// How many meat traceability records match the filter; 0 when the call fails.
        /// </summary>
        public int GetViewMeatControlsCount(ViewMeatControlFilter filter)
        {
            return post(new GetViewMeatControlsCountRequest(filter))?.Count ?? 0;
        }

        #endregion MeatControls
    }
}
