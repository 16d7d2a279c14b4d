using System.Net.Http.Json;
using ChatManagerShared;
using ChatService;
using Newtonsoft.Json;
using Xunit;

namespace ChatShopeeCoId.Tests;

[Collection("chat")]
public class ChatPluginTests(ChatHost host)
{
    private static void StopAndWait(ChatPlugin plugin, Account account)
    {
        plugin.Delete(JsonConvert.SerializeObject(account));
        ChatHost.Until(() => StandIn.Sockets.IsEmpty);
    }

    [Fact]
    public async Task BuyerAndOwnMessagesReachWebQueue()
    {
        var account = host.NewAccount();
        var plugin = host.Start(account);
        // Pushed with an empty type: the plug-in matches types against its own hidden strings.
        await host.Post("/inject", JsonContent.Create(new { from_id = ChatHost.Buyer, from_user_name = "buyer", type = "", text = "Halo" }));
        // Other reports are dropped while searching; matching on the body keeps this test clear of
        // earlier ones.
        var msg = host.NextWeb(m => m.Detail.Body == "Halo");
        Assert.Equal(ChatHost.Buyer.ToString(), msg.ToId);
        // The report's ToId is the buyer, and ProcessBy is the account's AccountId, for example
        // 9101.
        Assert.Equal(account.AccountId, msg.Detail.ProcessBy);

        // Typed by the seller elsewhere: reported as the account's sent chat, by both builders.
        await host.Post("/inject", JsonContent.Create(new { from_id = ChatHost.UserId, to_id = ChatHost.Buyer, type = "text", text = "Typed" }));
        // NextWeb fails after 15 seconds if a second matching report never comes.
        for (var i = 0; i < 2; i++)
        {
            var sent = host.NextWeb(m => m.Detail.Body == "Typed");
            Assert.Equal(("sentchat", ChatHost.Buyer, account.AccountId), (sent.Cmd, sent.Detail.ContactId, sent.Detail.ProcessBy));
        }

        // An image the seller sent elsewhere is not a link, in either report.
        var image = host.BaseUrl + "/images/a.png";
        await host.Post("/inject", JsonContent.Create(new { from_id = ChatHost.UserId, to_id = ChatHost.Buyer, type = "", url = image }));
        for (var i = 0; i < 2; i++)
            Assert.Equal(0, host.NextWeb(m => m.Detail.Body == image).Data.ShortLink);
        StopAndWait(plugin, account);
    }

    [Fact]
    public void LoginOpensNoSocketWithoutTwoPluginEntriesAndStartFailsWhenTheSocketIsRefused()
    {
        var account = host.NewAccount(plugins: 1);
        // With only one plug-in entry, nothing logs in; the fixed 1.5 s sleep gives a socket time
        // to appear if one were opened.
        host.Start(account, waitLogin: false);
        Thread.Sleep(1500);
        Assert.True(StandIn.Sockets.IsEmpty);

        var url = ChatM.Cfg.Shopee_WsUrl;
        // Nothing listens on port 1 locally, so the connection is refused and Start throws through
        // its blocking login.
        ChatM.Cfg.Shopee_WsUrl = "ws://127.0.0.1:1/socket";
        try
        {
            Assert.ThrowsAny<Exception>(() => host.Start(host.NewAccount(), waitLogin: false));
        }
        finally
        {
            // Restored because ChatM.Cfg is shared by every later test.
            ChatM.Cfg.Shopee_WsUrl = url;
        }
    }

    [Fact]
    public async Task RepliesAreSentAndReportedWithTheCrmId()
    {
        var account = host.NewAccount();
        // The count is taken before Start and compared after Delete, so only connections the
        // plug-in opened are counted.
        var connections = ChatHost.RabbitConnections();
        var plugin = host.Start(account);
        var buyer = ChatHost.Buyer.ToString();

        // The Campaign id is what NextWeb matches on. A null Subject in the report means no error.
        host.Reply(account, new RabbitMsg { ToId = buyer, Data = new Campaign { Id = 11 }, Detail = new CampaignResult { Id = 12, Body = "Stok ada" } });
        var text = host.NextWeb(m => m.Data.Id == 11);
        Assert.Equal(("Stok ada", buyer, null), (text.Detail.Body, text.ToId, text.Detail.Subject));

        var png = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1, 8, 0, 0, 0, 0, 58, 126, 155, 85, 0, 0, 0, 10, 73, 68, 65, 84, 120, 1, 99, 96, 0, 0, 0, 2, 0, 1, 115, 117, 1, 24, 0, 0, 0, 0, 73, 69, 78, 68, 174, 66, 96, 130 };
        var url = JsonConvert.DeserializeObject<ShopeeRsUploadImage>(await host.Post("/api/images", new ByteArrayContent(png), ChatHost.Token)).url;
        host.Reply(account, new RabbitMsg { ToId = buyer, Data = new Campaign { Id = 21, Attachment = url }, Detail = new CampaignResult { Id = 22, Body = "Ini fotonya" } });
        var caption = host.NextWeb(m => m.Data.Id == 21);
        Assert.Equal(("Ini fotonya", buyer, null), (caption.Detail.Body, caption.ToId, caption.Detail.Subject));

        host.Reply(account, new RabbitMsg { ToId = buyer, Data = new Campaign { Id = 31, Attachment = host.BaseUrl + "/images/none" }, Detail = new CampaignResult { Id = 32 } });
        var failed = host.NextWeb(m => m.Data.Id == 31);
        Assert.Contains("404", failed.Detail.Subject);
        StopAndWait(plugin, account);
        // The reports leave no connection to RabbitMQ open.
        ChatHost.Until(() => ChatHost.RabbitConnections() == connections);
    }

    [Fact]
    public void WrongTokenGivesOneSessionExpiredNoticeAndOneEmail()
    {
        var account = host.NewAccount();
        var plugin = host.Start(account, token: "wrong", waitLogin: false);
        Thread.Sleep(4000);
        // The stub queues are static and never cleared, so the predicates pick out this account
        // among entries from earlier tests; Single then demands exactly one.
        Assert.Single(ChatM.SessionExpiredSent, a => a.Id == account.Id);
        Assert.Single(EmailHelper.Sent, e => e.Account.Id == account.Id && e.Email == "admin@example.com");
        Assert.True(StandIn.Sockets.IsEmpty);
        plugin.Delete(JsonConvert.SerializeObject(account));
    }

    [Fact]
    public void StopAndDeleteCloseTheSocketAndActOnlyForKnownAccounts()
    {
        var account = host.NewAccount();
        var json = JsonConvert.SerializeObject(account);
        var plugin = host.Start(account);
        // With the account out of ChatM.Accounts, Stop and Delete leave the socket open, as the
        // 500 ms check shows.
        ChatM.Accounts.Remove(account);
        plugin.Stop(json);
        plugin.Delete(json);
        Thread.Sleep(500);
        Assert.Single(StandIn.Sockets);

        // Back in the list, the same JSON now reaches the session.
        ChatM.Accounts.Add(account);
        plugin.Stop(json);
        ChatHost.Until(() => StandIn.Sockets.IsEmpty);

        // Started again, Stop reaches the new session.
        plugin = host.Start(account);
        plugin.Stop(json);
        ChatHost.Until(() => StandIn.Sockets.IsEmpty);

        var other = host.NewAccount();
        plugin = host.Start(other);
        // The final Stop runs on a deleted plug-in and must not throw for the test to pass.
        plugin.Delete(JsonConvert.SerializeObject(other));
        ChatHost.Until(() => StandIn.Sockets.IsEmpty);
        plugin.Stop(JsonConvert.SerializeObject(other));
    }

    [Fact]
    public void UpdateBotMakesAndClearsTheBotAndNameIsTheAccountName()
    {
        var account = host.NewAccount();
        var json = JsonConvert.SerializeObject(account);
        var plugin = host.Start(account);
        Assert.Equal("Shop", plugin.Name());
        // lstShopee is keyed by the account Id as text and gives that account's ShopeeCoId.
        var session = ChatPlugin.lstShopee[account.Id.ToString()];

        account.BotActive = 1;
        account.BotName = "bot";
        account.BotEngine = "rules";
        account.BotEndpoint = "http://127.0.0.1:1";
        // With the account out of the list, UpdateBot leaves Bot null even though BotActive is 1.
        ChatM.Accounts.Remove(account);
        plugin.UpdateBot(json);
        Assert.Null(session.Bot);

        ChatM.Accounts.Add(account);
        // The stub bot only checks that engine and endpoint are set, so an endpoint nothing
        // listens on still yields a bot.
        plugin.UpdateBot(json);
        Assert.NotNull(session.Bot);
        account.BotActive = 0;
        plugin.UpdateBot(json);
        Assert.Null(session.Bot);
        StopAndWait(plugin, account);
    }

    [Fact]
    public void HelpersGiveKnownValues()
    {
        const string abc = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
        // Both give the SHA-256 of "abc" in hex: QuickHash in upper case, ComputeSha256Hash in
        // lower case.
        Assert.Equal(abc.ToUpperInvariant(), StringHelper.QuickHash("abc"));
        Assert.Equal(abc, StringHelper.ComputeSha256Hash("abc"));
        // 2020-01-01 UTC is 18262 days, or 1577836800 seconds, after the Unix epoch; times 1000
        // gives these milliseconds.
        Assert.Equal(1577836800000, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToJavaScriptMilliseconds());
    }
}
