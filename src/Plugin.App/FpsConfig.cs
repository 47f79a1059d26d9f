namespace Plugin.App
{
    /// <summary>
    /// Настройки плагина
    /// </summary>
    public class FpsConfig
    {
        /// <summary>
        /// Доступно подтверждение оплаты в ручном режиме
        /// </summary>
        public bool ManualPayment { get; set; }

        /// <summary>
        /// Время жизни платежа, с
        /// </summary>
        public int PayLifetimeInSecond { get; set; }

        /// <summary>
        /// Адрес сервиса NewPay
        /// </summary>
        public string NewPayAddress { get; set; }
    }
}
