namespace FpsRestClients.Models
{
    /// <summary>
    /// Код ответа NewPay
    /// </summary>
    public enum FpsResponseCode
    {
        /// <summary>
        /// Zero is the enum default, so it is also what a missing code deserializes to.
        /// </summary>
        Success = 0,
        ServerError = 1
    }
}
