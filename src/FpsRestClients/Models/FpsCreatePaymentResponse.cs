namespace FpsRestClients.Models
{
    /// <summary>
    /// Ответ NewPay на создание платежа
    /// </summary>
    public class FpsCreatePaymentResponse : FpsResponse
    {
        /// <summary>
        /// Identifies the payment for CheckPayment and Return.
        /// </summary>
        public string SaleToken { get; set; }

        public string QrKey { get; set; }
    }
}
