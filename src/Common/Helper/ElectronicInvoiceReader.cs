/*
 * Turns an invoice file into an ElectronicInvoiceFile. Read takes the bytes, and xmlText finds the
 * XML either directly or inside a CMS signed envelope (binary or base64 text), which XDocument
 * then parses. The header's seller goes through readSupplier, and each body goes through
 * readInvoice, which hands every detail line to readLine. All lookups go through child, children
 * and text, which accept a null parent, so a missing section gives null fields or empty lists
 * rather than an exception. number and date turn missing or unparsable text into null, which
 * callers replace with 0 where the target is not nullable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Xml.Linq;

namespace Common.Helper
{
    /// <summary>
    /// Reads an electronic invoice file (the FatturaPA XML, plain or signed as .p7m): the seller of
    /// the header and, for each body, the document data, the lines, the packing slips referred
    /// to, the VAT summaries and the IBAN of the payment. Elements are matched by their local
    /// names, so the namespace prefix the sender used does not matter. Numbers use the file's
    /// dot decimal separator; dates are yyyy-MM-dd.
    /// </summary>
    public static class ElectronicInvoiceReader
    {
        /// <summary>
        /// Throws when the file is neither an XML invoice nor a signed envelope holding one.
        /// </summary>
        public static ElectronicInvoiceFile Read(string path)
        {
            // The whole file is read into memory. A parse error, bad base64 text or bytes that are
            // not a CMS message surface here as an exception from the call.
            XDocument document = XDocument.Parse(xmlText(File.ReadAllBytes(path)));
            XElement root = document.Root;
            // Only the local name is compared, so the root is accepted under any namespace or
            // prefix.
            if (root == null || root.Name.LocalName != "FatturaElettronica")
                throw new InvalidDataException("The file is not an electronic invoice.");

            // A missing header or seller does not throw: readSupplier then gets null and returns a
            // supplier whose fields are null and whose Name is the empty string.
            ElectronicInvoiceFile file = new ElectronicInvoiceFile
            {
                Supplier = readSupplier(child(child(root, "FatturaElettronicaHeader"), "CedentePrestatore")),
            };
            // One invoice per body, in document order; a file without a body element gives an
            // empty Invoices list.
            foreach (XElement body in children(root, "FatturaElettronicaBody"))
                file.Invoices.Add(readInvoice(body));
            return file;
        }

        #region Envelope

        /// <summary>
        /// The XML text of the file: as it is, or the content of its signed envelope (binary or
        /// base64).
        /// </summary>
        private static string xmlText(byte[] content)
        {
            // Plain XML is recognised by its first non-blank byte being '<', after an optional
            // UTF-8 byte order mark.
            if (startsWithXml(content))
                return decode(content);

            byte[] envelope = content;
            // Encoding.ASCII turns every byte above 127 into '?', which fails the test below, so a
            // binary envelope goes to SignedCms as it is. Only text made of base64 characters and
            // whitespace is decoded first.
            string ascii = Encoding.ASCII.GetString(content).Trim();
            if (ascii.Length > 0 && ascii.All(c => char.IsLetterOrDigit(c) || c == '+' || c == '/' || c == '=' || char.IsWhiteSpace(c)))
                envelope = Convert.FromBase64String(ascii);

            SignedCms signed = new SignedCms();
            // Decode throws a CryptographicException when the bytes are not a CMS message; the
            // embedded content is then read as text, like plain XML.
            signed.Decode(envelope);
            return decode(signed.ContentInfo.Content);
        }

        private static bool startsWithXml(byte[] content)
        {
            int i = 0;
            // Example: bytes EF BB BF 0D 0A 3C set i to 3, skip CR and LF to reach i = 5, and find
            // '<'. An empty array returns false and takes the envelope path.
            if (content.Length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF)
                i = 3;
            while (i < content.Length && char.IsWhiteSpace((char)content[i]))
                i++;
            return i < content.Length && content[i] == '<';
        }

        private static string decode(byte[] content)
        {
            // UTF-8 is the default; the reader switches to another encoding only when a byte order
            // mark names one.
            using (StreamReader reader = new StreamReader(new MemoryStream(content), Encoding.UTF8, true))
            {
                // A leading U+FEFF still in the text is removed, so XDocument.Parse sees the
                // declaration or the root first.
                return reader.ReadToEnd().TrimStart('\uFEFF');
            }
        }

        #endregion Envelope

        #region Header

        private static ElectronicInvoiceSupplier readSupplier(XElement seller)
        {
            XElement data = child(seller, "DatiAnagrafici");
            XElement vatId = child(data, "IdFiscaleIVA");
            XElement registry = child(data, "Anagrafica");
            XElement office = child(seller, "Sede");
            XElement contacts = child(seller, "Contatti");

            string name = text(registry, "Denominazione");
            // Denominazione wins; otherwise Nome and Cognome are joined with a space, skipping
            // missing ones. If neither is present, the result is the empty string.
            if (string.IsNullOrEmpty(name))
                name = string.Join(" ", new[] { text(registry, "Nome"), text(registry, "Cognome") }.Where(w => !string.IsNullOrEmpty(w)));

            string street = text(office, "Indirizzo");
            string number = text(office, "NumeroCivico");
            // The house number is appended after a space only when present, e.g. Indirizzo "Via
            // Roma" and NumeroCivico "5" give "Via Roma 5".
            return new ElectronicInvoiceSupplier
            {
                Name = name,
                VatCountry = text(vatId, "IdPaese"),
                VatNumber = text(vatId, "IdCodice"),
                FiscalCode = text(data, "CodiceFiscale"),
                Address = string.IsNullOrEmpty(number) ? street : street + " " + number,
                PostalCode = text(office, "CAP"),
                City = text(office, "Comune"),
                Province = text(office, "Provincia"),
                Country = text(office, "Nazione"),
                Email = text(contacts, "Email"),
                Phone = text(contacts, "Telefono"),
            };
        }

        #endregion Header

        #region Body

        private static ElectronicInvoice readInvoice(XElement body)
        {
            XElement general = child(body, "DatiGenerali");
            XElement documentData = child(general, "DatiGeneraliDocumento");
            XElement goods = child(body, "DatiBeniServizi");

            // Total stays null when missing or unparsable. Iban is the first non-empty IBAN across
            // all payment blocks and their details, in document order, or null when there is none.
            ElectronicInvoice invoice = new ElectronicInvoice
            {
                DocumentType = text(documentData, "TipoDocumento"),
                Number = text(documentData, "Numero"),
                Date = date(text(documentData, "Data")),
                Total = number(text(documentData, "ImportoTotaleDocumento")),
                Iban = children(body, "DatiPagamento")
                    .SelectMany(s => children(s, "DettaglioPagamento"))
                    .Select(s => text(s, "IBAN"))
                    .FirstOrDefault(f => !string.IsNullOrEmpty(f)),
            };

            foreach (XElement ddt in children(general, "DatiDDT"))
            {
                ElectronicInvoiceDdt packingSlip = new ElectronicInvoiceDdt
                {
                    Number = text(ddt, "NumeroDDT"),
                    Date = date(text(ddt, "DataDDT")),
                };
                // Each referenced line number is parsed like any number and truncated to int, e.g.
                // "3.0" gives 3; text that does not parse gives 0.
                packingSlip.LineNumbers.AddRange(children(ddt, "RiferimentoNumeroLinea")
                    .Select(s => (int)(number(s.Value) ?? 0)));
                invoice.Ddts.Add(packingSlip);
            }

            foreach (XElement line in children(goods, "DettaglioLinee"))
                invoice.Lines.Add(readLine(line));

            foreach (XElement summary in children(goods, "DatiRiepilogo"))
            {
                // The summary's fields are not nullable, so missing amounts read as 0.
                invoice.VatSummaries.Add(new ElectronicInvoiceVatSummary
                {
                    VatRate = number(text(summary, "AliquotaIVA")) ?? 0,
                    Taxable = number(text(summary, "ImponibileImporto")) ?? 0,
                    Tax = number(text(summary, "Imposta")) ?? 0,
                });
            }
            return invoice;
        }

        private static ElectronicInvoiceLine readLine(XElement element)
        {
            // Quantity stays null when absent, while line number, prices and rate fall back to 0.
            ElectronicInvoiceLine line = new ElectronicInvoiceLine
            {
                LineNumber = (int)(number(text(element, "NumeroLinea")) ?? 0),
                ServiceType = text(element, "TipoCessionePrestazione"),
                Description = text(element, "Descrizione"),
                Quantity = number(text(element, "Quantita")),
                UM = text(element, "UnitaMisura"),
                UnitPrice = number(text(element, "PrezzoUnitario")) ?? 0,
                TotalPrice = number(text(element, "PrezzoTotale")) ?? 0,
                VatRate = number(text(element, "AliquotaIVA")) ?? 0,
            };

            foreach (XElement code in children(element, "CodiceArticolo"))
                line.Codes.Add(new ElectronicInvoiceCode { Type = text(code, "CodiceTipo"), Value = text(code, "CodiceValore") });

            foreach (XElement discount in children(element, "ScontoMaggiorazione"))
            {
                // Only Tipo "MG" marks an increase; any other or missing Tipo counts as a
                // discount. Percent and Amount stay null when absent.
                line.Discounts.Add(new ElectronicInvoiceDiscount
                {
                    Increase = text(discount, "Tipo") == "MG",
                    Percent = number(text(discount, "Percentuale")),
                    Amount = number(text(discount, "Importo")),
                });
            }

            // Collects distinct lot texts in order of appearance, to pick Lot and to detect
            // MixedLots.
            List<string> lots = new List<string>();
            foreach (XElement other in children(element, "AltriDatiGestionali"))
            {
                // TipoDato is upper-cased and matched by prefix, so "Lotto" and "LOTTO" both match
                // LOTT. A missing TipoDato becomes "" and matches neither branch.
                string kind = (text(other, "TipoDato") ?? "").ToUpperInvariant();
                if (kind.StartsWith("LOTT"))
                {
                    string lot = text(other, "RiferimentoTesto");
                    if (!string.IsNullOrEmpty(lot) && !lots.Contains(lot))
                        lots.Add(lot);
                    // A lot's date fills Expiration only while nothing has set it yet, so an
                    // earlier date is kept.
                    line.Expiration ??= date(text(other, "RiferimentoData"));
                }
                else if (kind.StartsWith("SCAD"))
                {
                    // An SCAD entry overrides any lot date. It tries RiferimentoData, then
                    // RiferimentoTesto as yyyy-MM-dd, and keeps the current value if neither
                    // parses. Among several SCAD entries, the last one that parses wins.
                    line.Expiration = date(text(other, "RiferimentoData")) ?? date(text(other, "RiferimentoTesto")) ?? line.Expiration;
                }
            }
            // Example: lot texts "A", "A", "B" give Lot "A" and MixedLots true; no lot at all
            // gives null and false.
            line.Lot = lots.FirstOrDefault();
            line.MixedLots = lots.Count > 1;
            return line;
        }

        #endregion Body

        #region Values

        private static XElement child(XElement parent, string name)
        {
            // The first match is found by local name only. A null parent gives null, which lets
            // lookups chain through missing elements.
            return parent?.Elements().FirstOrDefault(f => f.Name.LocalName == name);
        }

        private static IEnumerable<XElement> children(XElement parent, string name)
        {
            // A null parent gives an empty sequence, so the callers' foreach loops simply skip
            // missing sections.
            return parent?.Elements().Where(w => w.Name.LocalName == name) ?? Enumerable.Empty<XElement>();
        }

        private static string text(XElement parent, string name)
        {
            // The text is trimmed. A missing element gives null, while an empty element gives "".
            return child(parent, name)?.Value.Trim();
        }

        private static double? number(string value)
        {
            // Invariant culture with Float style accepts a sign, a dot decimal and an exponent,
            // but no thousands separator. Null, empty or "1,5" give null.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : null;
        }

        private static DateTime? date(string value)
        {
            // Exact yyyy-MM-dd only; a value with a time part or any other layout gives null.
            return DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result) ? result : null;
        }

        #endregion Values
    }
}
