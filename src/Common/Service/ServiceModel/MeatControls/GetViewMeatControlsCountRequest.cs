using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.MeatControls
{
    /// <summary>
    /// Asks how many meat traceability records match the filter (its page is not applied).
    /// </summary>
    public class GetViewMeatControlsCountRequest : IReturn<GetViewMeatControlsCountResponse>
    {
        public GetViewMeatControlsCountRequest(ViewMeatControlFilter filter)
        {
            Filter = filter;
        }

        public ViewMeatControlFilter Filter { get; set; }
    }
}
