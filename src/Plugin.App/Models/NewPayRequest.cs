using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Запрос к NewPay
    /// </summary>
    public class NewPayRequest
    {
        /// <summary>
        /// SaleToken names the payment the queued request applies to.
        /// </summary>
        public NewPayRequestType Type { get; set; }

        public string SaleToken { get; set; }
    }
}
