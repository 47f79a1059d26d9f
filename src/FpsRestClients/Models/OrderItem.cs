namespace FpsRestClients.Models
{
    /// <summary>
    /// Позиция заказа, передаваемая в NewPay
    /// </summary>
    public class OrderItem
    {
        /// <summary>
        /// Sent in the Create request body under these property names.
        /// </summary>
        public string Title { get; set; }

        public decimal Amount { get; set; }

        public decimal Price { get; set; }
    }
}
