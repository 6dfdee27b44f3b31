/*
 * Carries the meat traceability records the filter matched, one page when it carries one.
 */
using Common.Model.View;

namespace Common.Service.ServiceModel.MeatControls
{
    public class GetViewMeatControlsResponse : ResponseBase
    {
        public ViewMeatControlModel[] ViewMeatControls { get; set; }
    }
}
