namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// How serious an alert is, from the lowest to the highest.
    /// </summary>
    public enum LivelloAvviso
    {
        Info,
        Avviso,
        Critico
    }
}
