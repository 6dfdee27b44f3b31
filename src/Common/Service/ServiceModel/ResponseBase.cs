namespace Common.Service.ServiceModel
{
    /// <summary>
    /// What every answer of the server carries: whether the request was carried out.
    /// </summary>
    public class ResponseBase
    {
        public bool Result { get; set; }
    }
}
