// Stand-in for iiko Front, the point of sale that hosts the plug-in: it does the host's part and no more.
// It prints the host's messages, asks yes/no on the console, keeps the registered payment system,
// pays an order of a few lines through it and prints the outcome. The popup needs Windows (WPF).
using System;
using System.Collections.Generic;
using Plugin.App.Wpf;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.UI;

namespace IikoFront
{
    internal sealed class Program : IOperationService, IViewManager, IRestaurant, IPointOfSale, IPaymentItem, IDisposable
    {
        private IPaymentProcessor _paymentProcessor;

        [STAThread]
        private static void Main()
        {
            var host = new Program();
            using (new NewPayPlugin(host))
            {
                var coffee = new ProductItem { Amount = 2, Price = 150, Product = new Product { Name = "Капучино", Price = 150 } };
                var service = new ServiceItem { Price = 100, Service = new Product { Name = "Обслуживание" } };
                var order = new Order { Number = 1, OpenTime = DateTime.Now, Items = new IOrderRootItem[] { coffee, service } };
                var sum = coffee.Amount * coffee.Price + service.Price;
                try
                {
                    host._paymentProcessor.Pay(sum, order, host, host, host, host);
                    Console.WriteLine($"Заказ №{order.Number} оплачен: {sum}");
                }
                catch (PaymentActionCancelledException)
                {
                    Console.WriteLine($"Оплата заказа №{order.Number} отменена");
                }
            }
        }

        public string CompanyName => "Ресторан";

        public void AddErrorMessage(string message, string source, TimeSpan? timeout = null) =>
            Console.WriteLine($"[{source}] Ошибка: {message}");

        public void AddNotificationMessage(string message, string source, TimeSpan timeout) =>
            Console.WriteLine($"[{source}] {message}");

        public IRestaurant GetHostRestaurant() => this;

        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor)
        {
            _paymentProcessor = paymentProcessor;
            Console.WriteLine($"Зарегистрирован тип оплаты {paymentProcessor.PaymentSystemName}");
            return this;
        }

        public void Dispose() => _paymentProcessor = null;

        /// <summary>
        /// iiko Front asks through a dialog on its own screen. Here any answer other than y,
        /// including closed input, returns false.
        /// </summary>
        public bool ShowYesNoPopup(string title, string message)
        {
            Console.Write($"{title} {message} (y/n): ");
            return Console.ReadLine()?.Trim().ToLowerInvariant() == "y";
        }

        private sealed class Order : IOrder
        {
            public int Number { get; set; }

            public DateTime OpenTime { get; set; }

            public IReadOnlyList<IOrderRootItem> Items { get; set; }
        }

        private sealed class ProductItem : IOrderProductItem
        {
            public decimal Amount { get; set; }

            public decimal Price { get; set; }

            public IProduct Product { get; set; }
        }

        private sealed class ServiceItem : IOrderServiceItem
        {
            public decimal Price { get; set; }

            public IService Service { get; set; }
        }

        private sealed class Product : IProduct, IService
        {
            public string Name { get; set; }

            public decimal Price { get; set; }
        }
    }
}
