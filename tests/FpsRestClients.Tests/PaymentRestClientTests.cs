/*
 * xUnit tests run PaymentRestClient against an in-memory NewPayServer that each test starts on a
 * free loopback port in the constructor and stops in Dispose. They cover the payment life cycle
 * from creation through paying to refund, refused requests whose error codes reach the caller,
 * null from an unreachable service, and Cancel ending a request that gets no answer.
 */
using System.Net;
using System.Net.Sockets;
using FpsRestClients;
using FpsRestClients.Models;
using NewPay;
using Xunit;

namespace FpsRestClients.Tests;

public sealed class PaymentRestClientTests : IDisposable
{
    readonly string _address = $"http://127.0.0.1:{FreePort()}/";
    readonly NewPayServer _server;
    readonly PaymentRestClient _client;

    public PaymentRestClientTests()
    {
        _server = new NewPayServer(_address);
        _server.Start();
        _client = new PaymentRestClient(_address);
    }

    public void Dispose() => _server.Stop();

    /// <summary>
    /// Binding to port 0 lets the OS pick a free port, which is released at once for the server or
    /// client to reuse.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static List<OrderItem> Items() => [new OrderItem { Title = "Капучино", Amount = 2, Price = 150 }];

    [Fact]
    public async Task PaymentIsCreatedPaidAndReturned()
    {
        var created = _client.Create(300, Items());
        Assert.Equal(FpsResponseCode.Success, created.Code);
        Assert.Contains(created.SaleToken, created.QrKey);

        var unpaid = _client.CheckPayment(created.SaleToken);
        Assert.False(unpaid.Result);
        Assert.Equal(1, unpaid.Status);

        // A second client plays the guest paying in the bank app.
        using (var guest = new HttpClient())
            (await guest.PostAsync($"{_address}payments/{created.SaleToken}/pay", null)).EnsureSuccessStatusCode();
        Assert.True(_client.CheckPayment(created.SaleToken).Result);

        // A successful reply has no codeError field, so it deserializes to Undefined, the enum's
        // zero.
        Assert.Equal(FpsResponseCodeError.Undefined, _client.Return(created.SaleToken).CodeError);
        Assert.Equal(3, _client.CheckPayment(created.SaleToken).Status);
        // The second refund finds the payment already returned and gets error code 4.
        Assert.Equal(4, (int)_client.Return(created.SaleToken).CodeError);
    }

    [Fact]
    public void RefusedCreateAndUnknownTokenReachTheCaller()
    {
        var zeroSum = _client.Create(0, Items());
        Assert.Equal(FpsResponseCode.ServerError, zeroSum.Code);
        Assert.Equal(1, (int)zeroSum.CodeError);
        Assert.False(string.IsNullOrEmpty(zeroSum.Error));
        Assert.Equal(2, (int)_client.Create(100, []).CodeError);

        Assert.Equal(FpsResponseCode.ServerError, _client.CheckPayment("unknown").Code);
        Assert.Equal(3, (int)_client.Return("unknown").CodeError);
    }

    [Fact]
    public void UnreachableNewPayGivesNull()
    {
        // No one listens on this port, so the connection is refused and each call returns null.
        var client = new PaymentRestClient($"http://127.0.0.1:{FreePort()}/");
        Assert.Null(client.Create(300, Items()));
        Assert.Null(client.CheckPayment("token"));
        Assert.Null(client.Return("token"));
    }

    [Fact]
    public async Task CancelAbortsRequestInFlight()
    {
        // This listener accepts connections but never answers, so the request hangs until Cancel.
        // The delay lets it start first.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        var client = new PaymentRestClient($"http://{silent.LocalEndpoint}/");
        var check = Task.Run(() => client.CheckPayment("token"));
        await Task.Delay(500);
        client.Cancel();
        // The ten-second bound makes the test fail rather than wait out HttpClient's own timeout.
        Assert.Null(await check.WaitAsync(TimeSpan.FromSeconds(10)));
        silent.Stop();
    }
}
