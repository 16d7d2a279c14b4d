/*
 * Connects a chat account to a websocket endpoint and keeps it logged in. The instance Login picks
 * the account's plugin credentials and opens the socket. CreateWebSocket wires up disconnection
 * alerts, re-login on reconnection, a timer-driven queue handler and message dispatch, then starts
 * the client and blocks until it connects or throws. Each reconnection calls the static Login,
 * which parses the stored session JSON into the shared Session and sends a login event followed by
 * a ping loop.
 */
using ChatManagerShared;
using Newtonsoft.Json;
using Serilog;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Reactive;
using System.Security.Authentication;
using System.Timers;
using Websocket.Client;
using Websocket.Client.Logging;
using static ChatManagerShared.ChatM;

namespace ChatShopeeCoId
{
    public partial class ShopeeCoId : ChatProvider
    {
        override public async Task Login()
        {
            List<ChatM.ListPlugins> plugins = ChatM.ListPlugin.Where(x => x.idAkun == account.Id.ToString()).ToList();
            // Proceeds only when exactly two plugin entries match this account; otherwise no
            // socket is created.
            if (plugins.Count == 2)
            {
                foreach (var plugin in plugins)
                {
                    // Credentials come only from the shopee.co.id entry, but every matched entry
                    // is logged.
                    if (plugin.pluginName == "shopee.co.id")
                    {
                        change_password = plugin.password;
                        email_username = plugin.email;
                        email_password = plugin.emailpass;
                    }
                    ConsoleAppLogHelper.AddAppLogsOut("Login Update Live Chat " + plugin.pluginName, $"Username: {plugin.email}");
                }
                CreateWebSocket(url_shopee);
            }
        }

        /// <summary>
        /// step records how far the sequence got so the error log shows where it stopped; for
        /// example, 4 means serialization finished but Send threw. If deserialization yields null,
        /// the previously stored Session is reused.
        /// </summary>
        public static async void Login(IWebsocketClient client, string shopeeSession)
        {
            int step = 0;
            try
            {
                var session = JsonConvert.DeserializeObject<ShopeeSession>(shopeeSession);
                if (session != null)
                {
                    Session = session;
                }
                step = 3;
                ShopeeChatLogin login = new ShopeeChatLogin()
                {
                    token = Session.p_token,
                    account_id = Session.user.uid,
                    app_id = "YOUR_APP_ID"
                };
                // Produces a JSON array of the form ["login", {...}]; the "42" prefix added on
                // send is the Socket.IO event-message framing.
                var payload = JsonConvert.SerializeObject(new object[]
                {
                    "login",
                    login
                });
                step = 4;
                client.Send("42" + payload);
                step = 5;
                // The ping loop runs in the background so Login returns without waiting on it.
                _ = Task.Run(() => StartSendingPing(client));
            }
            catch (Exception e)
            {
                Logger.Error($"Terjadi kesalahan {step}: {e.Message}");
            }
        }

        public void CreateWebSocket(string url_shopee)
        {
            client = new WebsocketClient(new Uri(url_shopee));
            client.ReconnectTimeout = TimeSpan.FromSeconds(100);

            client.DisconnectionHappened.Subscribe(async info =>
            {
                Logger.Warning("🚫 Disconnection {Mode}", info.Type);
                // The first disconnection always sends a session-expired notice, and later ones
                // send only when the last notice is over 5 minutes old: disconnects at 10:00 and
                // 10:03 give one notice, and a third at 10:06 gives another.
                if (expiredCount == 0)
                {
                    expiredCount += 1;
                    lastExpired = DateTime.Now;
                    Logger.Warning("🔎 Check Session Expired 1st Send");
                    ChatM.SendInfoSessionExpired(account: account);
                }
                else if (lastExpired.AddMinutes(5) < DateTime.Now)
                {
                    expiredCount += 1;
                    lastExpired = DateTime.Now;
                    Logger.Warning("🔎 Check Session Expired 2nd Send");
                    ChatM.SendInfoSessionExpired(account: account);
                }
                // Email alerts follow the same pattern with a 6-hour gap, tracked separately from
                // the notices above.
                if (emailCount == 0)
                {
                    emailCount += 1;
                    lastEmail = DateTime.Now;
                    EmailHelper.SendNotifSessionExpire(ChatM.CurrentUser.Email, ChatM.CurrentUser, account: account);
                }
                else if (lastEmail.AddHours(6) < DateTime.Now)
                {
                    emailCount += 1;
                    lastEmail = DateTime.Now;
                    EmailHelper.SendNotifSessionExpire(ChatM.CurrentUser.Email, ChatM.CurrentUser, account: account);
                }
            });
            client.ReconnectionHappened.Subscribe(info =>
            {
                Logger.Information("Reconnection happened, type: {Type}, Link: {Url}", info.Type, client.Url);
                // Runs on every reconnection event, re-sending login with the stored session data.
                Task.Run(() => { Login(client, chatSession.data); });
            });

            // isDone prevents overlapping runs, so a tick that fires while OnTimerAntrian is still
            // awaited is skipped, not queued.
            bool isDone = true;
            if (SesiTimer != null)
            {
                SesiTimer.Elapsed += async (sender, e) =>
                {
                    if (isDone)
                    {
                        isDone = false;
                        await OnTimerAntrian(sender, e);
                        isDone = true;
                    }
                };
            }

            // With null, the library does not schedule a timed reconnect after a connection error.
            client.ErrorReconnectTimeout = null;

            client.MessageReceived.Subscribe(msg =>
            {
                // Each message is handled on the thread pool so a slow handler does not hold up
                // the receive stream, which means handlers may run concurrently.
                _ = Task.Run(() => OnMessageReceived(msg, account)).ConfigureAwait(false);
            });
            client.StartOrFail().Wait();
        }
    }
}
