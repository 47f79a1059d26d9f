/*
 * Holds what the guest's payment window shows: fixed order and price text, a PNG QR code built
 * once from the payment link, and a message and QR visibility that raise PropertyChanged.
 * ShowGratitude and ShowCancel move the window to its final state by hiding the code and replacing
 * the message.
 */
using System;
using System.Windows;
using QRCoder;

namespace Plugin.App.Wpf.Models
{
    /// <summary>
    /// Окно оплаты для гостя: QR-код, затем благодарность или отмена
    /// </summary>
    public class GuestPaymentPopupModel : BaseModel
    {
        #region .Ctor

        public GuestPaymentPopupModel(string companyName, int orderNumber, DateTime openTime, decimal price, string qrLink)
        {
            CompanyName = companyName;
            OrderText = $"Заказ №{orderNumber} от {openTime:dd.MM.yyyy HH:mm}";
            // N2 follows the current culture, so under ru-RU the price 1234.5 is shown as "1
            // 234,50".
            PriceText = $"К оплате: {price:N2} ₽";
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(qrLink, QRCodeGenerator.ECCLevel.Q))
            {
                // Error correction level Q restores about a quarter of damaged codewords, and
                // GetGraphic(20) draws each module 20 pixels wide.
                QrCode = new PngByteQRCode(data).GetGraphic(20);
            }
            Message = "Отсканируйте QR-код в приложении банка";
        }

        #endregion

        #region Fields

        private Visibility _qrCodeVisibility = Visibility.Visible;

        private string _message;

        #endregion

        #region Properties

        public string CompanyName { get; }

        public string OrderText { get; }

        public string PriceText { get; }

        /// <summary>
        /// QR-код ссылки на оплату, PNG
        /// </summary>
        public byte[] QrCode { get; }

        public Visibility QrCodeVisibility
        {
            get => _qrCodeVisibility;
            set
            {
                _qrCodeVisibility = value;
                // The event is raised on every set, even when the value does not change.
                OnPropertyChanged(nameof(QrCodeVisibility));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        #endregion

        #region Methods

        public void ShowGratitude()
        {
            QrCodeVisibility = Visibility.Collapsed;
            Message = "Спасибо! Оплата прошла успешно";
        }

        public void ShowCancel()
        {
            QrCodeVisibility = Visibility.Collapsed;
            Message = "Оплата отменена";
        }

        #endregion
    }
}
