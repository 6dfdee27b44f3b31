namespace StandardHelper.Helper.DTO
{
    /// <summary>
    /// What the VAT number check found: whether the number is valid and, when it is, the company
    /// name and the address registered with it.
    /// </summary>
    public class VatNumberCheckResult
    {
        public bool Valid { get; set; }

        public string Society { get; set; }

        public string Address { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string Province { get; set; }
    }
}
