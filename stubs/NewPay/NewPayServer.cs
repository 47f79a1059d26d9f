// Stand-in for the NewPay payment service (Faster Payments System payments by QR code), which can't be
// had here. An HttpListener on the address given as the argument; payments are kept in memory.
// POST payments/{token}/pay stands for the guest paying in the bank app.
using System.Net;
using System.Text.Json;

namespace NewPay;

public class NewPayServer
{
    enum Status { Created = 1, Paid = 2, Returned = 3 }

    record Item(string Title, decimal Amount, decimal Price);

    record CreateRequest(decimal Sum, List<Item>? Items);

    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    readonly Dictionary<string, Status> _payments = new();

    readonly HttpListener _listener = new();

    public NewPayServer(string prefix) => _listener.Prefixes.Add(prefix);

    public static void Main(string[] args)
    {
        new NewPayServer(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/").Start();
        Console.WriteLine("NewPay stand-in is listening; Ctrl+C stops it");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(Listen);
    }

    public void Stop() => _listener.Close();

    async Task Listen()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            var answer = JsonSerializer.SerializeToUtf8Bytes(Answer(context.Request), Json);
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(answer);
            context.Response.Close();
        }
    }

    object Answer(HttpListenerRequest request)
    {
        var path = request.Url!.AbsolutePath.Trim('/').Split('/');
        if (request.HttpMethod == "POST" && path is ["payments"])
        {
            var create = JsonSerializer.Deserialize<CreateRequest>(request.InputStream, Json)!;
            if (create.Sum <= 0) return Error(1, "Сумма платежа должна быть больше нуля");
            if (create.Items is not { Count: > 0 }) return Error(2, "В платеже нет позиций");
            var token = Guid.NewGuid().ToString("N");
            _payments[token] = Status.Created;
            Console.WriteLine($"Payment {token} created: {create.Sum}");
            return new { code = 0, saleToken = token, qrKey = $"{request.Url.GetLeftPart(UriPartial.Authority)}/qr/{token}" };
        }
        if (path.Length is 2 or 3 && path[0] == "payments" && _payments.TryGetValue(path[1], out var status))
        {
            switch (request.HttpMethod, path.Length == 3 ? path[2] : "")
            {
                case ("GET", ""):
                    return new { code = 0, result = status == Status.Paid, status = (int)status };
                case ("POST", "pay") when status == Status.Created:
                case ("POST", "return") when status is Status.Created or Status.Paid:
                    _payments[path[1]] = path[2] == "pay" ? Status.Paid : Status.Returned;
                    return new { code = 0 };
            }
            return Error(4, $"Операция недоступна для платежа в статусе {status}");
        }
        return Error(3, "Платеж не найден");
    }

    static object Error(int codeError, string error) => new { code = 1, codeError, error };
}
