/*
 * Creates the guest's payment window over the working area of a secondary monitor. Its typed
 * DataContext wraps the model that builds the QR code from the payment link.
 */
using System;
using System.Windows;
using Awesome.Iiko.ViewSession.Helpers;
using Plugin.App.Wpf.Models;
using Plugin.App.Wpf.ViewModels;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Окно оплаты для гостя на втором мониторе
    /// </summary>
    public partial class GuestPaymentPopupView : Window
    {
        public GuestPaymentPopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This property hides the base one rather than overriding it. Code holding a Window
        /// reference bypasses it, and reading it throws InvalidCastException if another type was
        /// set.
        /// </summary>
        public new GuestPaymentPopupViewModel DataContext
        {
            get => (GuestPaymentPopupViewModel)base.DataContext;
            set => base.DataContext = value;
        }

        /// <summary>
        /// Создать окно на втором мониторе с QR-кодом ссылки на оплату
        /// </summary>
        public static GuestPaymentPopupView Generator(string companyName, int orderNumber, DateTime openTime,
            decimal price, string qrLink)
        {
            // With only the primary monitor, GetScreen returns null and this line throws
            // NullReferenceException.
            var area = ScreenHelper.GetScreen(item => !item.Primary).WorkingArea;
            return new GuestPaymentPopupView
            {
                Left = area.Left,
                Top = area.Top,
                Width = area.Width,
                Height = area.Height,
                DataContext = new GuestPaymentPopupViewModel
                {
                    Model = new GuestPaymentPopupModel(companyName, orderNumber, openTime, price, qrLink)
                }
            };
        }
    }
}
