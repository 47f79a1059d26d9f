using System.Collections.Concurrent;
using Awesome.Iiko.ViewSession;
using FpsRestClients;
using Plugin.App.Models;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App
{
    /// <summary>
    /// Общие объекты плагина, заполняются при его запуске
    /// </summary>
    public static class PluginContext
    {
        public static FpsConfig FpsConfig { get; set; }

        public static ILogger Logger { get; set; }

        public static PaymentRestClient PaymentRestClient { get; set; }

        /// <summary>
        /// Окно кассира
        /// </summary>
        public static ViewController ViewController { get; set; }

        public static ViewController ViewControllerSecond { get; set; }

        public static IOperationService Operations { get; set; }

        /// <summary>
        /// Запросы к NewPay, поставленные в очередь
        /// </summary>
        public static ConcurrentQueue<NewPayRequest> NewPayRequestCacheQueue { get; set; }
    }
}
