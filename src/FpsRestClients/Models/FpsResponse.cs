/*
 * Fields that every NewPay reply shares: result code, error code and error text.
 */
namespace FpsRestClients.Models
{
    /// <summary>
    /// Ответ NewPay
    /// </summary>
    public class FpsResponse
    {
        public FpsResponseCode Code { get; set; }

        public FpsResponseCodeError CodeError { get; set; }

        public string Error { get; set; }
    }
}
