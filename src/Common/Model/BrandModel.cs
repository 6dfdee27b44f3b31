namespace Common.Model
{
    /// <summary>
    /// A brand of the items. The statistics and scheduled reports group by its ID; the item
    /// wizards show and read its name as the combo's text.
    /// </summary>
    public class BrandModel : Models
    {
        public string Brand { get; set; }

        public override string ToString()
        {
            return Brand;
        }
    }
}
