namespace Common.Model
{
    public class VatModel : Models
    {
        public string VatCode { get; set; }

        /// <summary>
        /// The rate as a fraction: 0.22 is 22%.
        /// </summary>
        public double VatValue { get; set; }
    }
}
