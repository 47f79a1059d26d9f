/*
 * Runs a NewPay payment for iiko Front. Pay opens the cashier's wait window on the
 * ViewController's own thread, then blocks until one of the model's callbacks settles a shared
 * TaskCompletionSource. A true result lets Pay return, which the host takes as paid, and false
 * becomes PaymentActionCancelledException.
 */
using System.Threading.Tasks;
using Plugin.App.Wpf.Models;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf
{
    /// <summary>
    /// Оплата через NewPay: окно ожидания оплаты у кассира и QR-код у гостя
    /// </summary>
    public class NewPayPaymentProcessor : IPaymentProcessor
    {
        #region Properties

        public string PaymentSystemKey => "NewPay";

        public string PaymentSystemName => "NewPay (СБП)";

        #endregion

        #region Methods

        /// <summary>
        /// Ожидает оплату; при отмене выбрасывает <see cref="PaymentActionCancelledException"/>
        /// </summary>
        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, IPointOfSale pointOfSale,
            IOperationService operations, IViewManager viewManager)
        {
            PluginContext.Logger.Information("Оплата заказа №{OrderNumber} на сумму {Sum}", order.Number, sum);
            var paid = new TaskCompletionSource<bool>();
            PluginContext.ViewController.Show(() =>
            {
                // The window is built inside this factory so that it belongs to the dispatcher
                // thread that shows it, since WPF objects can't be used from other threads.
                var viewModel = new WaitPaymentPopupViewModel { Window = new WaitPaymentPopupView() };
                // TrySetResult keeps only the first outcome, and later callbacks change nothing.
                // Only the outcome is recorded here; the price and sale token passed to the other
                // two callbacks are not read.
                viewModel.Model = new WaitPaymentPopupModel(order, sum, pointOfSale, operations, viewManager,
                    () => paid.TrySetResult(false),
                    (price, saleToken) => paid.TrySetResult(true),
                    (price, saleToken) => paid.TrySetResult(true))
                {
                    ViewModel = viewModel,
                    PaymentItem = paymentItem
                };
                viewModel.Window.DataContext = viewModel;
                return viewModel.Window;
            });
            if (!paid.Task.Result)
            {
                throw new PaymentActionCancelledException();
            }
        }

        #endregion
    }
}
