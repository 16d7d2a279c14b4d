/*
 * Runs one account's chat session from start to teardown. Start stores the account and the decoded
 * session, reads the websocket URL from the shared config, makes a one-second timer and the bot,
 * then blocks on the login. The timer and the queue consumer start only if the login left a
 * websocket client. Stop halts the timer, drops the RabbitMQ connection and closes the socket.
 * Delete does the same, then disposes the client and the timer and clears both fields. Web reports
 * each open their own short-lived connection to a durable queue named per domain, with a message
 * TTL taken from the settings.
 */
using System.Net.WebSockets;
using System.Text;
using ChatManagerShared;
using Newtonsoft.Json;
using RabbitMQ.Client;
using Serilog;
using Websocket.Client;

namespace ChatShopeeCoId
{
    public partial class ShopeeCoId
    {
        /// <summary>
        /// Read from Log.Logger on every use, so the logger the host configures after this type
        /// loads is still the one used.
        /// </summary>
        private static ILogger Logger => Log.Logger;
        /// <summary>
        /// Static, so every ShopeeCoId in the process shares this one value.
        /// </summary>
        public static ShopeeSession Session;

        private Account account;
        private ChatM.ChatSessions chatSession;
        private WebsocketClient client;
        private string url_shopee;
        private string change_password;
        private string email_username;
        private string email_password;
        private int expiredCount;
        private DateTime lastExpired;
        private int emailCount;
        private DateTime lastEmail;
        private System.Timers.Timer SesiTimer;
        internal Chatbot Bot;
        internal Chatbot Bot2;
        private readonly List<ShopeePsnRbt> ListPsnRbt = new();
        private IConnection rabbitConnection;

        public void Start(Account account, string session)
        {
            this.account = account;
            // The session string is a ChatM.ChatSessions in JSON: the account and, in data, the
            // session's own JSON as text.
            chatSession = JsonConvert.DeserializeObject<ChatM.ChatSessions>(session);
            url_shopee = ChatM.Cfg.Shopee_WsUrl;
            SesiTimer = new System.Timers.Timer(1000);
            SetBot(account);
            // Wait blocks the caller until the login ends; a fault in Login comes back here
            // wrapped in an AggregateException, so Start throws when the socket is refused.
            Login().Wait();
            // A null client means no socket was opened, so a session that never connected reads no
            // replies from the queue.
            if (client != null)
            {
                SesiTimer.Start();
                ConsumeRabbit();
            }
        }

        public void Stop(Account account)
        {
            // The timer stops first, then the RabbitMQ connection, so no further reply is taken
            // from the queue. Only after that is the socket closed. The null checks let Stop run
            // when Start never made these.
            SesiTimer?.Stop();
            rabbitConnection?.Dispose();
            rabbitConnection = null;
            // Waits until the close has completed.
            client?.Stop(WebSocketCloseStatus.NormalClosure, "stop").Wait();
            Logger.Information("Stopped {Account}", account.Name);
        }

        public void Delete(Account account)
        {
            // The client and timer fields are nulled after disposal, so later calls on this
            // instance find nothing to stop.
            Stop(account);
            client?.Dispose();
            client = null;
            SesiTimer?.Dispose();
            SesiTimer = null;
        }

        public void UpdateBot(Account account)
        {
            // Rebuilds the bot from the account passed in, by the same step Start takes.
            SetBot(account);
        }

        private static async Task StartSendingPing(IWebsocketClient client)
        {
            // The loop checks IsRunning only between waits, so a stopped client is noticed up to
            // 25 seconds late.
            while (client.IsRunning)
            {
                client.Send("2");
                await Task.Delay(TimeSpan.FromSeconds(25));
            }
        }

        private Task RabbitContact(ShopeeWsMessageContent pesan, Account account)
        {
            return SendMsgRabbit(pesan, 0, account, pesan.from_id);
        }

        private async Task RabbitAccount(ShopeeWsMessageContent pesan, Account account, object idAgent, long idPesan, bool dariCRM)
        {
            // True for a message the CRM asked to send: it is reported through the queue with the
            // CRM's message id and addressed to to_id. Anything else goes by the web path.
            if (dariCRM)
                await SendMsgRabbit(pesan, idPesan, account, pesan.to_id);
            else
                await SendWebMessage(pesan, account);
        }

        private static Task SendMsgRabbit(ShopeeWsMessageContent pesan, long msgId, Account account, long to)
        {
            // Text wins when it is non-empty; otherwise the url is sent with isText false. For
            // example, content {text: "", url: ".../a.png"} sends the url. A null content sends
            // null with isText false.
            var isText = !string.IsNullOrEmpty(pesan.content?.text);
            return SendMsgRabbit(msgId, null, isText, isText ? pesan.content.text : pesan.content?.url, account.AccountId, to.ToString());
        }

        private static void SendRabbitWeb(RabbitMsg sendObj, long accountId)
        {
            try
            {
                // A fresh connection and channel are made for each report and disposed at the end
                // of this block, so reports leave no connection open.
                using var connection = RabbitFactory().CreateConnection();
                using var channel = connection.CreateModel();
                var queue = ChatM.Queue_Web + "." + ChatM.Cfg.Rabbit_Domain;
                // RabbitMQ accepts a redeclare only with the same durability and TTL, which is why
                // the test host declares this queue with these same arguments.
                channel.QueueDeclare(queue, durable: true, exclusive: false, autoDelete: false, arguments: RabbitArgs());
                // The default exchange with the queue name as routing key delivers straight to
                // that queue.
                channel.BasicPublish(exchange: "", routingKey: queue, basicProperties: null,
                    body: Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(sendObj)));
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed: the report is lost, but the caller carries
                // on.
                Logger.Error($"SendRabbitWeb {accountId}: {e.Message}");
            }
        }

        /// <summary>
        /// A new factory is built on every call, so it picks up the current ChatM values. Automatic
        /// recovery reconnects connections that drop.
        /// </summary>
        private static ConnectionFactory RabbitFactory() => new()
        {
            HostName = ChatM.Cfg.Rabbit_HostName,
            Port = ChatM.Rabbit_Port,
            UserName = ChatM.Rabbit_UserName,
            Password = ChatM.Rabbit_Password,
            VirtualHost = "///",
            AutomaticRecoveryEnabled = true,
        };

        /// <summary>
        /// x-message-ttl is in milliseconds; the tests use 600000, ten minutes.
        /// </summary>
        private static Dictionary<string, object> RabbitArgs() => new() { { "x-message-ttl", ChatM.RabbitExpired } };
    }
}
