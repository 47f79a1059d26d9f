namespace FpsRestClients.Models
{
    /// <summary>
    /// Код ошибки NewPay; прочие коды передаются числом
    /// </summary>
    public enum FpsResponseCodeError
    {
        /// <summary>
        /// Zero means no error. Other codes are cast from the number, e.g. (int)CodeError == 4.
        /// </summary>
        Undefined = 0
    }
}
