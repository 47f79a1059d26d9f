/*
 * Calls the NewPay REST service synchronously. Each public method builds a path relative to the
 * base address and hands it to Send, which attaches any JSON body, blocks until the reply arrives
 * and deserializes it. Unreachable service, cancellation and unreadable JSON give null, while
 * replies that carry an error code still reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using FpsRestClients.Models;
using Newtonsoft.Json;

namespace FpsRestClients
{
    /// <summary>
    /// Клиент REST-сервиса NewPay. Возвращает null, если сервис недоступен
    /// </summary>
    public class PaymentRestClient
    {
        #region .Ctor

        public PaymentRestClient(string baseAddress)
        {
            _httpClient = new HttpClient { BaseAddress = new Uri(baseAddress.TrimEnd('/') + "/") };
        }

        #endregion

        #region Fields

        private readonly HttpClient _httpClient;

        /// <summary>
        /// Отмена выполняемых запросов
        /// </summary>
        private CancellationTokenSource _cancellation = new CancellationTokenSource();

        #endregion

        #region Methods

        /// <summary>
        /// Создать платеж
        /// </summary>
        public FpsCreatePaymentResponse Create(decimal sum, List<OrderItem> items) =>
            Send<FpsCreatePaymentResponse>(HttpMethod.Post, "payments", new { sum, items });

        /// <summary>
        /// Проверить статус платежа
        /// </summary>
        public FpsCheckPaymentResponse CheckPayment(string saleToken) =>
            Send<FpsCheckPaymentResponse>(HttpMethod.Get, "payments/" + Uri.EscapeDataString(saleToken), null);

        /// <summary>
        /// Вернуть средства по платежу
        /// </summary>
        public FpsResponse Return(string saleToken) =>
            Send<FpsResponse>(HttpMethod.Post, $"payments/{Uri.EscapeDataString(saleToken)}/return", null);

        /// <summary>
        /// Прервать выполняемые запросы
        /// </summary>
        public void Cancel()
        {
            // A fresh source is swapped in before the old one is cancelled, so requests sent with
            // the old token stop and later requests are unaffected.
            Interlocked.Exchange(ref _cancellation, new CancellationTokenSource()).Cancel();
        }

        private T Send<T>(HttpMethod method, string path, object body) where T : class
        {
            var request = new HttpRequestMessage(method, path);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            try
            {
                using (var response = _httpClient.SendAsync(request, _cancellation.Token).GetAwaiter().GetResult())
                {
                    // The HTTP status is not checked, so a JSON error body is still deserialized
                    // and its code and text reach the caller.
                    return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is JsonException)
            {
                // OperationCanceledException also covers HttpClient's own timeout, so a slow reply
                // gives null as well.
                return null;
            }
        }

        #endregion
    }
}
