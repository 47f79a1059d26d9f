namespace Plugin.App.Wpf.Enums
{
    /// <summary>
    /// Статус платежа в NewPay
    /// </summary>
    public enum FpsPaymentStatus
    {
        /// <summary>
        /// Same number that CheckPayment reports in Status right after creation.
        /// </summary>
        Created = 1
    }
}
