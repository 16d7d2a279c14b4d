using System.Net.Http.Headers;
using System.Text;
using ChatManagerShared;
using ChatService;
using Microsoft.AspNetCore.Builder;
using ChatShopeeCoId;
using Newtonsoft.Json;
using RabbitMQ.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChatShopeeCoId.Tests;

/// <summary>
/// Does the host's part for the tests: the chat-service stand-in on a free local port, the host's
/// settings pointing at it and at the RabbitMQ server that .ci/run starts, and the web queue.
/// </summary>
public sealed class ChatHost : IAsyncLifetime
{
    public const string Token = "test-token";
    public const long UserId = 5001;
    public const long Buyer = 7001;
    /// <summary>
    /// Starts at 100, so the first NewAccount gets Id 101 and AccountId 9101.
    /// </summary>
    private static long nextAccount = 100;
    private WebApplication standIn;
    private IConnection rabbit;
    private IModel channel;
    public string BaseUrl;
    public readonly HttpClient Http = new();

    public async Task InitializeAsync()
    {
        // Port 0 lets the system pick a free port; the session token and user id are passed as
        // configuration keys.
        standIn = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--Session:p_token", Token, "--Session:user:id", UserId.ToString() });
        await standIn.StartAsync();
        BaseUrl = standIn.Urls.First();
        ChatM.Cfg = new ChatM.Config
        {
            Rabbit_HostName = "127.0.0.1",
            Rabbit_Domain = "test",
            Shopee_WsUrl = BaseUrl.Replace("http", "ws") + "/socket",
            Shopee_ApiUrl = BaseUrl + "/api",
        };
        ChatM.Rabbit_UserName = ChatM.Rabbit_Password = "guest";
        ChatM.RabbitExpired = 600000;
        ChatM.Queue_Web = "web";
        ChatM.Queue_Account = "shopee-test";
        ChatM.CurrentUser = new ChatM.User { Email = "admin@example.com", TenantId = 7, Secret = "s" };
        rabbit = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest", VirtualHost = "///" }.CreateConnection();
        channel = rabbit.CreateModel();
        // web.test is Queue_Web + "." + Rabbit_Domain, the name the plug-in reports to. It is
        // declared with the same durability and TTL so the plug-in's own declare is accepted. The
        // purge drops reports left from an earlier run.
        channel.QueueDeclare("web.test", true, false, false, new Dictionary<string, object> { { "x-message-ttl", ChatM.RabbitExpired } });
        channel.QueuePurge("web.test");
    }

    public async Task DisposeAsync()
    {
        rabbit.Dispose();
        await standIn.StopAsync();
    }

    /// <summary>A new account in the host's list, with its two plug-in entries unless told fewer.</summary>
    public Account NewAccount(int plugins = 2)
    {
        // The field is read again after the increment; with tests run one at a time, Id 101 pairs
        // with AccountId 9101.
        var account = new Account { Id = Interlocked.Increment(ref nextAccount), Name = "Shop", AccountId = 9000 + nextAccount, Phone = "62811" };
        ChatM.Accounts.Add(account);
        // Take(2) adds both entries; Take(1) adds only "shopee.co.id", which the tests use to show
        // that login then opens no socket.
        ChatM.ListPlugin.AddRange(new[] { "shopee.co.id", "chat" }.Take(plugins)
            .Select(name => new ChatM.ListPlugins { idAkun = account.Id.ToString(), pluginName = name, email = "seller@example.com" }));
        return account;
    }

    /// <summary>Starts the account's plug-in as the host does and, unless told otherwise, waits for its login.</summary>
    public ChatPlugin Start(Account account, string token = Token, bool waitLogin = true)
    {
        var plugin = new ChatPlugin(account);
        // The uid and id are both UserId.
        var data = JsonConvert.SerializeObject(new ShopeeSession { p_token = token, user = new ShopeeSessionUser { uid = UserId, id = UserId } });
        plugin.Start(JsonConvert.SerializeObject(new ChatM.ChatSessions { account = account, data = data }));
        if (waitLogin)
            Until(() => StandIn.Sockets.Count == 1);
        return plugin;
    }

    /// <summary>
    /// Polls every 100 ms and fails the test once the given seconds have passed without done being
    /// true.
    /// </summary>
    public static void Until(Func<bool> done, int seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Thread.Sleep(100);
        }
    }

    /// <summary>The first message on the web queue that fits, passing over the others.</summary>
    public RabbitMsg NextWeb(Func<RabbitMsg, bool> fits)
    {
        RabbitMsg found = null;
        Until(() =>
        {
            // autoAck true removes every message read, including those that do not fit.
            var got = channel.BasicGet("web.test", true);
            var msg = got == null ? null : JsonConvert.DeserializeObject<RabbitMsg>(Encoding.UTF8.GetString(got.Body.ToArray()));
            // found is reset on each poll, so only a fitting message ends the wait.
            found = msg != null && fits(msg) ? msg : null;
            return found != null;
        });
        return found;
    }

    /// <summary>This process's open connections to RabbitMQ, from the system's socket tables.</summary>
    public static int RabbitConnections()
    {
        // Fd links look like "socket:[12345]"; [8..^1] strips "socket:[" and "]" to leave the
        // inode "12345".
        var mine = Directory.GetFiles("/proc/self/fd").Select(fd => new FileInfo(fd).LinkTarget)
            .Where(t => t?.StartsWith("socket:[") == true).Select(t => t[8..^1]).ToHashSet();
        // Columns: remote address:port in hex, state (01 is established), socket inode.
        return new[] { "/proc/net/tcp", "/proc/net/tcp6" }.SelectMany(File.ReadLines).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .Count(c => c[2].EndsWith($":{ChatM.Rabbit_Port:X4}") && c[3] == "01" && mine.Contains(c[9]));
    }

    public void Reply(Account account, RabbitMsg msg) =>
        channel.BasicPublish("", ChatM.Queue_Account + "." + account.Id, null, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(msg)));

    public async Task<string> Post(string path, HttpContent content, string token = null)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, BaseUrl + path) { Content = content };
        if (token != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        using var response = await Http.SendAsync(request);
        // A non-success status throws here and fails the calling test.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }
}

/// <summary>
/// xUnit creates one ChatHost for every class in this collection and disposes it after the last
/// one.
/// </summary>
[CollectionDefinition("chat")]
public class ChatCollection : ICollectionFixture<ChatHost>
{
}
