// Stand-in for the host program's shared library (ChatManagerShared): the plug-in contract, the
// bot, ids, constants and notices that the plug-in calls. Notices go to the log and are kept.
using System.Collections.Concurrent;
using Serilog;

namespace ChatManagerShared;

public interface IPlugin
{
    string Name();
    void Start(string session);
    void Stop(string account);
    void Delete(string account);
    void UpdateBot(string account);
}

public abstract class ChatProvider
{
    public abstract Task Login();
}

public enum ChannelEnum : long
{
    Shopee = 1504,
}

public static class MessageType
{
    public const string _IMAGE = "image";
    public const string _IMAGEWITHTEXT = "imagewithtext";
}

public static class IdGenerator2
{
    private static long last;

    /// <summary>Increasing ids from the clock's ticks, never the same twice in one process.</summary>
    public static long NextId()
    {
        while (true)
        {
            var seen = Interlocked.Read(ref last);
            var next = Math.Max(seen + 1, DateTime.UtcNow.Ticks);
            if (Interlocked.CompareExchange(ref last, next, seen) == seen)
                return next;
        }
    }
}

public class RsApi<T>
{
    public bool IsError { get; set; }
    public string ErrMsg { get; set; }
    public T Output { get; set; }
}

/// <summary>Stand-in for the host's bot engine client: it only checks the settings it is given.</summary>
public class Chatbot
{
    private readonly object owner;
    private readonly string name, engine, endpoint, channel;

    public Chatbot(object owner, string name, string engine, string endpoint, string botChannel,
        string username, string password, string options, string channel)
    {
        this.owner = owner;
        this.name = name;
        this.engine = engine;
        this.endpoint = endpoint;
        this.channel = botChannel ?? channel;
    }

    public Task<RsApi<object>> BotInit()
    {
        if (string.IsNullOrEmpty(engine) || string.IsNullOrEmpty(endpoint))
            return Task.FromResult(new RsApi<object> { IsError = true, ErrMsg = $"bot {name} has no engine or endpoint" });
        Log.Information("Bot {Name} initialised on {Engine} at {Endpoint}", name, engine, endpoint);
        return Task.FromResult(new RsApi<object> { Output = $"{name} on {engine} at {endpoint} for {channel} ({owner.GetType().Name})" });
    }
}

public static class ConsoleAppLogHelper
{
    public static readonly ConcurrentQueue<string> Logs = new();

    public static void AddAppLogsOut(string title, string text)
    {
        Log.Information("{Title}: {Text}", title, text);
        Logs.Enqueue($"{title}: {text}");
    }
}

public static class EmailHelper
{
    public static readonly ConcurrentQueue<(string Email, Account Account)> Sent = new();

    public static void SendNotifSessionExpire(string email, ChatM.User user, Account account)
    {
        Log.Warning("Session expired e-mail to {Email} for account {Account}", email, account?.Name);
        Sent.Enqueue((email, account));
    }
}
