namespace FpsRestClients.Models
{
    /// <summary>
    /// Ответ NewPay на проверку статуса платежа
    /// </summary>
    public class FpsCheckPaymentResponse : FpsResponse
    {
        /// <summary>
        /// Платеж оплачен
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// Kept as int, so status numbers outside any enum still deserialize.
        /// </summary>
        public int Status { get; set; }
    }
}
