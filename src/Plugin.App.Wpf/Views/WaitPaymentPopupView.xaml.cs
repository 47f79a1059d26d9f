/*
 * Code-behind of the cashier's wait window. Each button forwards its click to the model reached
 * through DataContext, which must hold a WaitPaymentPopupViewModel with its Model set before the
 * first click.
 */
using System.Windows;
using Plugin.App.Wpf.Models;
using Plugin.App.Wpf.ViewModels;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Окно кассира на время ожидания оплаты
    /// </summary>
    public partial class WaitPaymentPopupView : Window
    {
        public WaitPaymentPopupView()
        {
            InitializeComponent();
        }

        private WaitPaymentPopupModel Model => ((WaitPaymentPopupViewModel)DataContext).Model;

        private void OnCheckPaymentClick(object sender, RoutedEventArgs e) => Model.OnCheckPayment();

        private void OnOfflinePaymentClick(object sender, RoutedEventArgs e) => Model.OnOfflinePaymentCompleted();

        private void OnPaymentCancelClick(object sender, RoutedEventArgs e) => Model.OnPaymentCancel();
    }
}
