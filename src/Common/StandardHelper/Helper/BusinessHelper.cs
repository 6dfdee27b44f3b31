using System;
using System.Linq;
using System.Net.Http;
using System.Numerics;
using System.Text.Json;
using System.Text.RegularExpressions;
using StandardHelper.Helper.DTO;

namespace StandardHelper.Helper
{
    /// <summary>
    /// Checks of the bank and tax data typed into the customer and supplier wizards.
    /// </summary>
    public static class BusinessHelper
    {
        /// <summary>
        /// The European Commission's VAT number check (VIES); {0} is the country code, {1} the number.
        /// </summary>
        private const string ViesUrl = "https://ec.europa.eu/taxation_customs/vies/rest-api/ms/{0}/vat/{1}";

        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>
        /// True when iban is a well-formed IBAN whose check digits are right (ISO 13616: the
        /// number, with its first four characters moved to the end and its letters turned into
        /// numbers, leaves 1 when divided by 97). Spaces are ignored.
        /// </summary>
        public static bool ValidateBankAccount(string iban)
        {
            if (string.IsNullOrWhiteSpace(iban))
                return false;

            string compact = iban.Replace(" ", string.Empty).ToUpperInvariant();
            if (!Regex.IsMatch(compact, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{11,30}$"))
                return false;

            string rearranged = compact.Substring(4) + compact.Substring(0, 4);
            string digits = string.Concat(rearranged.Select(c => char.IsLetter(c) ? (c - 'A' + 10).ToString() : c.ToString()));

            return BigInteger.Parse(digits) % 97 == 1;
        }

        /// <summary>
        /// Asks the European Commission's VAT number check (VIES) whether vatNumber is registered
        /// in the country countryCode ("IT"...), and returns the name and address registered with
        /// it. The address's last line, when it reads "postal code, city[, province]", fills
        /// PostalCode, City and Province; the lines before it fill Address.
        /// </summary>
        public static VatNumberCheckResult ValidateVatNumber(string vatNumber, string countryCode)
        {
            string number = vatNumber.Replace(" ", string.Empty).ToUpperInvariant();
            // A number typed with its country prefix is sent without it.
            if (number.StartsWith(countryCode.ToUpperInvariant()))
                number = number.Substring(countryCode.Length);

            string json = _http.GetStringAsync(string.Format(ViesUrl, Uri.EscapeDataString(countryCode.ToUpperInvariant()), Uri.EscapeDataString(number))).Result;

            using (JsonDocument document = JsonDocument.Parse(json))
            {
                JsonElement root = document.RootElement;
                VatNumberCheckResult result = new VatNumberCheckResult
                {
                    Valid = root.TryGetProperty("isValid", out JsonElement valid) && valid.ValueKind == JsonValueKind.True,
                };
                if (!result.Valid)
                    return result;

                result.Society = readText(root, "name");

                string[] lines = (readText(root, "address") ?? string.Empty)
                    .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                Match place = lines.Length > 1 ? Regex.Match(lines[lines.Length - 1], @"^(\d{4,5})\s+(.+?)(?:\s+([A-Z]{2}))?$") : Match.Empty;
                if (place.Success)
                {
                    result.Address = string.Join(" ", lines.Take(lines.Length - 1));
                    result.PostalCode = place.Groups[1].Value;
                    result.City = place.Groups[2].Value;
                    result.Province = place.Groups[3].Success ? place.Groups[3].Value : null;
                }
                else
                {
                    result.Address = string.Join(" ", lines);
                }

                return result;
            }
        }

        /// <summary>
        /// The text of a property, or null when it is missing or VIES hides it ("---").
        /// </summary>
        private static string readText(JsonElement root, string name)
        {
            if (!root.TryGetProperty(name, out JsonElement value) || value.ValueKind != JsonValueKind.String)
                return null;

            string text = value.GetString()?.Trim();
            return string.IsNullOrEmpty(text) || text == "---" ? null : text;
        }
    }
}
