/*
 * Carries how many meat traceability records matched the filter, ignoring its page.
 */
namespace Common.Service.ServiceModel.MeatControls
{
    public class GetViewMeatControlsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
