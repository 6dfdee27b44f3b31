using Common.Model.Filter;
using Common.Model.View;
using ServiceStack;

namespace Common.Service.ServiceModel.MeatControls
{
    /// <summary>
    /// Asks for the meat traceability records that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetViewMeatControlsRequest : IReturn<GetViewMeatControlsResponse>
    {
        public GetViewMeatControlsRequest(ViewMeatControlFilter filter)
        {
            Filter = filter;
        }

        public ViewMeatControlFilter Filter { get; set; }
    }
}
