// Stand-in for the host program's shared library (ChatManagerShared): the host's settings and
// notices that the plug-in reads and calls. The host sets these; notices go to the log and are kept.
using System.Collections.Concurrent;
using Serilog;

namespace ChatManagerShared;

public static class ChatM
{
    public class ChatSessions
    {
        public Account account { get; set; }
        public string data { get; set; }
    }

    public class ListPlugins
    {
        public string idAkun { get; set; }
        public string pluginName { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string emailpass { get; set; }
    }

    public class Config
    {
        public string Rabbit_HostName { get; set; }
        public string Rabbit_Domain { get; set; }
        public string Shopee_WsUrl { get; set; }
        public string Shopee_ApiUrl { get; set; }
    }

    public class User
    {
        public string Email { get; set; }
        public long TenantId { get; set; }
        public string Secret { get; set; }
    }

    public static List<ListPlugins> ListPlugin = new();
    public static List<Account> Accounts = new();
    public static Config Cfg = new();
    public static int Rabbit_Port = 5672;
    public static string Rabbit_UserName;
    public static string Rabbit_Password;
    public static int RabbitExpired;
    public static string Queue_Web;
    public static string Queue_Account;
    public static User CurrentUser;

    public static readonly ConcurrentQueue<Account> SessionExpiredSent = new();

    public static void SendInfoSessionExpired(Account account)
    {
        Log.Warning("Session expired notice for account {Account}", account?.Name);
        SessionExpiredSent.Enqueue(account);
    }
}
