using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.AccountingLeadgerEntry;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region AccountingLeadgerEntry

        /// <summary>
        /// The accounting ledger entries that match the filter (one page of them when the filter carries one); an
        /// empty array when the call fails.
        /// </summary>
        public AccountingLeadgerEntryModel[] GetAccountingLeadgerEntries(AccountingLeadgerEntryFilter filter)
        {
            return post(new GetAccountingLeadgerEntriesRequest(filter))?.AccountingLeadgerEntries ?? Array.Empty<AccountingLeadgerEntryModel>();
        }

        /// <summary>
        /// How many accounting ledger entries match the filter; 0 when the call fails.
        /// </summary>
        public int GetAccountingLeadgerEntriesCount(AccountingLeadgerEntryFilter filter)
        {
            return post(new GetAccountingLeadgerEntriesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The totals of the entries that match the filter; an answer whose Result is false when
        /// the call fails.
        /// </summary>
        public GetSummaryAccountingLegerEntryResponse GetSummaryAccountingLegerEntry(AccountingLeadgerEntryFilter filter)
        {
            return post(new GetSummaryAccountingLegerEntryRequest(filter)) ?? new GetSummaryAccountingLegerEntryResponse();
        }

        /// <summary>
        /// The payment ledger entries that match the filter (one page of them when the filter carries one); an
        /// empty array when the call fails.
        /// </summary>
        public PaymentsLeadgerEntryModel[] GetPaymentsLeadgerEntries(PaymentsLeadgerEntryFilter filter)
        {
            return post(new GetPaymentsLeadgerEntriesRequest(filter))?.PaymentsLeadgerEntries ?? Array.Empty<PaymentsLeadgerEntryModel>();
        }

        /// <summary>
        /// How many payment ledger entries match the filter; 0 when the call fails.
        /// </summary>
        public int GetPaymentsLeadgerEntriesCount(PaymentsLeadgerEntryFilter filter)
        {
            return post(new GetPaymentsLeadgerEntriesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The totals of the payment ledger entries that match the filter; an answer whose Result
        /// is false when the call fails.
        /// </summary>
        public GetSummaryPaymentsLegerEntryResponse GetSummaryPaymentsLegerEntry(PaymentsLeadgerEntryFilter filter)
        {
            return post(new GetSummaryPaymentsLegerEntryRequest(filter)) ?? new GetSummaryPaymentsLegerEntryResponse();
        }

        #endregion AccountingLeadgerEntry
    }
}
