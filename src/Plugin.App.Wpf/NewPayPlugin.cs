/*
 * Starts the plug-in when iiko Front creates it. It loads FpsConfig.json from the assembly's
 * folder, opens a log file that rolls daily, and fills PluginContext with the REST client, two
 * window controllers and an empty request queue. Only then does it register the NewPay processor,
 * whose Pay relies on that context.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Awesome.Iiko.ViewSession;
using FpsRestClients;
using Newtonsoft.Json;
using Plugin.App.Models;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Wpf
{
    /// <summary>
    /// Плагин оплаты NewPay, создается iiko Front
    /// </summary>
    public sealed class NewPayPlugin : IFrontPlugin
    {
        #region .Ctor

        public NewPayPlugin(IOperationService operations)
        {
            var folder = Path.GetDirectoryName(typeof(NewPayPlugin).Assembly.Location);
            // A missing or unreadable file throws here, so the plug-in fails to start. An empty
            // file gives a null config, which then throws when the client reads its address.
            PluginContext.FpsConfig = JsonConvert.DeserializeObject<FpsConfig>(File.ReadAllText(Path.Combine(folder, "FpsConfig.json")));
            PluginContext.Logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(folder, "Logs", "FpsPlugin.log"), rollingInterval: RollingInterval.Day)
                .CreateLogger();
            PluginContext.PaymentRestClient = new PaymentRestClient(PluginContext.FpsConfig.NewPayAddress);
            PluginContext.ViewController = new ViewController();
            PluginContext.ViewControllerSecond = new ViewController();
            PluginContext.NewPayRequestCacheQueue = new ConcurrentQueue<NewPayRequest>();
            PluginContext.Operations = operations;
            _paymentSystemRegistration = operations.RegisterPaymentSystem(new NewPayPaymentProcessor());
            PluginContext.Logger.Information("Плагин NewPay запущен, адрес NewPay {Address}", PluginContext.FpsConfig.NewPayAddress);
        }

        #endregion

        #region Fields

        private readonly IDisposable _paymentSystemRegistration;

        #endregion

        public void Dispose()
        {
            // Only the registration is released; PluginContext keeps its objects.
            _paymentSystemRegistration.Dispose();
        }
    }
}
