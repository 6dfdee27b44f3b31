/*
 * Carries the server's whole configuration as a flat set of get/set properties grouped by region,
 * with no logic, defaults or checks of its own, so any rule between fields lives in the code that
 * reads them. References to other records (price groups, warehouse, accounts, payments) are
 * nullable IDs, so each can be left unset. Several settings pair a switch with a path, type or
 * credentials.
 */
using System;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// The server's configuration: its type and defaults, the accounting accounts, the central
    /// warehouse (CeDi) link and its import files, the tills' sales import and variations, the
    /// company's data, electronic shelf labels, loyalty, payments, coupons and the restaurant's
    /// self-order limits.
    /// </summary>
    public class ServerConfigModel : Models
    {
        #region General

        /// <summary>
        /// Sets the kind of server; AddressHO and PriceGroupBO apply to a head-office server,
        /// though nothing here clears them for other kinds.
        /// </summary>
        public ServerType ServerType { get; set; }

        /// <summary>
        /// The head office's address, for a head-office (HO) server.
        /// </summary>
        public string AddressHO { get; set; }

        public long? DefaultPriceGroup { get; set; }

        /// <summary>
        /// The back-office price group of a head-office server.
        /// </summary>
        public long? PriceGroupBO { get; set; }

        public long? DefaultWarehouse { get; set; }

        /// <summary>
        /// How much a loyalty point is worth.
        /// </summary>
        public double? ValueForPoints { get; set; }

        public bool BreakdownBuyCosts { get; set; }

        public bool FattElettRefTicketInLine { get; set; }

        public bool AutoGenerationXmlCustomerInvoice { get; set; }

        /// <summary>
        /// Pairs with the flag above, but the model does not link them, so a directory can stay
        /// stored while generation is off.
        /// </summary>
        public string AutoGenerationXmlCustomerInvoiceDirectoryOut { get; set; }

        public bool AutoConfirmCustInvoiceFromCashBarrier { get; set; }

        #endregion General

        #region Accounting

        /// <summary>
        /// Nullable IDs of the supplier, customer, VAT and warehouse accounts; each can be left
        /// unset on its own.
        /// </summary>
        public long? SuppliersAccount { get; set; }

        public long? CustomersAccount { get; set; }

        public long? VatsAccount { get; set; }

        public long? WarehousesAccount { get; set; }

        #endregion Accounting

        #region CeDi

        /// <summary>
        /// Two independent switches: the model lets auto-import be on while sync is off, so any
        /// dependency must be checked where they are read.
        /// </summary>
        public bool CeDiSync { get; set; }

        public bool CeDiAutoImport { get; set; }

        public CeDiType CeDiType { get; set; }

        public string CeDiCode { get; set; }

        public long? CeDiPriceGroupId { get; set; }

        public long? CeDiSupplierId { get; set; }

        public string CeDiSendOrderCommandPath { get; set; }

        /// <summary>
        /// Each import below comes as a pair, a file path and a matching command path, six pairs in
        /// all from item variations to Rifatt.
        /// </summary>
        public string CeDiImportItemsVarFilePath { get; set; }

        public string CeDiImportItemsVarFileCommandPath { get; set; }

        public string CeDiImportItemsFilePath { get; set; }

        public string CeDiImportItemsFileCommandPath { get; set; }

        public string CeDiImportPromoFilePath { get; set; }

        public string CeDiImportPromoFileCommandPath { get; set; }

        public string CeDiImportDocumentsFilePath { get; set; }

        public string CeDiImportDocumentsFileCommandPath { get; set; }

        public string CeDiImportBarcodeFilePath { get; set; }

        public string CeDiImportBarcodeFileCommandPath { get; set; }

        public string CeDiImportRifattFilePath { get; set; }

        public string CeDiImportRifattFileCommandPath { get; set; }

        public bool AutoGenerationImportDocument { get; set; }

        public bool CeDiImportExternalBarcode { get; set; }

        public bool CeDiImportPlu { get; set; }

        #endregion CeDi

        #region Sales

        /// <summary>
        /// Sales import is driven by this switch together with SellImportType and SellImportPath;
        /// DailyClosingPath is a separate path kept beside them.
        /// </summary>
        public bool SellImport { get; set; }

        public SellImportType SellImportType { get; set; }

        public string SellImportPath { get; set; }

        public string DailyClosingPath { get; set; }

        public bool SellImportAutoConfirm { get; set; }

        public long? SellPriceGroup { get; set; }

        /// <summary>
        /// SellToFile pairs with SellFileDirectory the way the import switch pairs with its path.
        /// </summary>
        public bool SellToFile { get; set; }

        public string SellFileDirectory { get; set; }

        public bool AutoCloseSellDocument { get; set; }

        /// <summary>
        /// The three variation targets are plain strings; the model does not check that they exist
        /// or are well formed.
        /// </summary>
        public string SendVariationCashPath { get; set; }

        public string SendVariationBalancePath { get; set; }

        public string SendVariationRemoteCash { get; set; }

        #endregion Sales

        #region Society

        /// <summary>
        /// The company fields are free text with no format checks, so VAT code, IBAN and postal
        /// code are stored as given.
        /// </summary>
        public string SocietyName { get; set; }

        public string SocietyVatCode { get; set; }

        public string SocietyEmail { get; set; }

        public string SocietyFax { get; set; }

        public string SocietyTel { get; set; }

        public string SocietyIBAN { get; set; }

        public string SocietyCountry { get; set; }

        public string SocietyProvince { get; set; }

        public string SocietyCity { get; set; }

        public string SocietyAddress { get; set; }

        public string SocietyAddressNo { get; set; }

        public string SocietyPostalCode { get; set; }

        public string SocietySdiCodeTrasmission { get; set; }

        public string SocietySdiTrasmissionFormat { get; set; }

        /// <summary>
        /// The company's fiscal regime (a RegimeFiscale value) for the electronic invoices.
        /// </summary>
        public int _SocietySdiFiscalFormatInt { get; set; }

        #endregion Society

        #region Electronic prices and loyalty

        /// <summary>
        /// Each of the two services here is a switch plus its kind, address or endpoint, and user
        /// name and password strings.
        /// </summary>
        public bool ElectronicPriceEnabled { get; set; }

        public ElectronicPriceType ElectronicPriceType { get; set; }

        public string ElectronicPriceAddress { get; set; }

        public string ElectronicPriceUsername { get; set; }

        public string ElectronicPricePassword { get; set; }

        public bool FidelityEnabled { get; set; }

        public FidelityEngine FidelityEngine { get; set; }

        public string FidelityEndpoint { get; set; }

        public string FidelitySocietyCode { get; set; }

        public string FidelityUsername { get; set; }

        public string FidelityPassword { get; set; }

        #endregion Electronic prices and loyalty

        #region Payments

        /// <summary>
        /// Six nullable payment-type IDs, one per kind of payment; a null one has no default set.
        /// </summary>
        public long? DefaultPaymentCash { get; set; }

        public long? DefaultPaymentElectronic { get; set; }

        public long? DefaultPaymentFidelity { get; set; }

        public long? DefaultPaymentCredits { get; set; }

        public long? DefaultPaymentTicket { get; set; }

        public long? DefaultPaymentCoupon { get; set; }

        #endregion Payments

        #region Coupons

        /// <summary>
        /// Coupons carry two separate date ranges, CouponEnabledFrom/To and CouponValidityFrom/To,
        /// each end nullable; nothing here orders From before To.
        /// </summary>
        public bool EnabledCoupon { get; set; }

        public DateTime? CouponEnabledFrom { get; set; }

        public DateTime? CouponEnabledTo { get; set; }

        public bool OnlyOneCouponForTicket { get; set; }

        /// <summary>
        /// CouponLevel, CouponValue and CouponLevelToUse are nullable numbers with no bounds set by
        /// the model.
        /// </summary>
        public double? CouponLevel { get; set; }

        public double? CouponValue { get; set; }

        public DateTime? CouponValidityFrom { get; set; }

        public DateTime? CouponValidityTo { get; set; }

        public double? CouponLevelToUse { get; set; }

        public bool CouponAsDiscount { get; set; }

        public string CouponAdditionalText { get; set; }

        /// <summary>
        /// The In and Out groups mirror each other: a promo switch, a brand string and a department
        /// array.
        /// </summary>
        public bool CouponPromoIn { get; set; }

        public string CouponBrandIn { get; set; }

        /// <summary>
        /// The departments whose sales count toward a coupon.
        /// </summary>
        public long[] CouponDepartmentIn { get; set; }

        public bool CouponPromoOut { get; set; }

        /// <summary>
        /// Neither department array has an initialiser, so both are null on a new instance and need
        /// a null check before use.
        /// </summary>
        public string CouponBrandOut { get; set; }

        /// <summary>
        /// The departments a coupon can be spent in.
        /// </summary>
        public long[] CouponDepartmentOut { get; set; }

        #endregion Coupons

        #region Restaurant

        /// <summary>
        /// The three self-order limits are plain ints, so a new instance holds 0 and the model sets
        /// no lower bound.
        /// </summary>
        public int SelfOrderMaxDishesGlobal { get; set; }

        public int SelfOrderIntervalMinutesGlobal { get; set; }

        public int SelfOrderMaxPerItemPerCoverGlobal { get; set; }

        #endregion Restaurant
    }
}
