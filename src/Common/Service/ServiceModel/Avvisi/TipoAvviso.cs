namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// What an alert is about: lots expiring, instalments and invoices due, receipts not closed,
    /// stock and promotions, the AI credit.
    /// </summary>
    public enum TipoAvviso
    {
        ScadenzaLotti,
        ScadenzaLottiStessoGiorno,
        LottiScaduti,
        LottiInArretrato,
        ScadenzaFatture,
        ScadenzaFattureStessoGiorno,
        FattureScadute,
        FattureInArretrato,
        AreeNonChiuse,
        AreeNonChiuseInArretrato,
        PromozioneSottoscorta,
        PromozioneFinisceMerce,
        PromozioneDaConfermare,
        PromozioneFinisce,
        CreditoAiQuasiFinito,
        ScadenzaOggi,
        ScadenzaIeri,
        ScadenzaTra,
        ScadenzaIncasso,
        RateIncassoOggi,
        RateIncassoScadute,
        RatePagamentoOggi,
        RatePagamentoScadute,
        RateRiba,
        SottoScortaFornitore,
        RiordinoTeorico,
        PromoPianificataInScadenza,
        PromoParagonabileFine
    }
}
