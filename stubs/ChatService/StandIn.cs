// Stand-in for the chat service the plug-in talks to, written from what the plug-in sends and reads:
// the websocket it logs into (/socket), a call that plays the buyer (/inject) and the web API it
// sends through (/api/messages, /api/images). It learns the session's token and the seller's chat
// user id from the settings file (--settings) or from --Session:p_token and --Session:user:id.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ChatService;

public static class StandIn
{
    /// <summary>The logged-in sockets, each with the gate that keeps its sends one at a time.</summary>
    public static readonly ConcurrentDictionary<WebSocket, SemaphoreSlim> Sockets = new();
    private static readonly ConcurrentDictionary<string, byte[]> images = new();
    private static long lastId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000;

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["settings"] is { } settings)
            builder.Configuration.AddJsonFile(Path.GetFullPath(settings));
        var app = builder.Build();
        var token = app.Configuration["Session:p_token"];
        var userId = app.Configuration.GetValue<long>("Session:user:id");
        bool Authorized(HttpRequest request) => request.Headers.Authorization == "Bearer " + token;
        app.UseWebSockets();

        app.Map("/socket", async context =>
        {
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var gate = new SemaphoreSlim(1);
            var buffer = new byte[64 * 1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, context.RequestAborted);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    var frame = Encoding.UTF8.GetString(buffer, 0, result.Count);
                    if (frame == "2")
                        await Send(socket, gate, "3");
                    else if (frame.StartsWith("42") && JsonNode.Parse(frame[2..]) is JsonArray { Count: 2 } ev && (string)ev[0] == "login")
                    {
                        if ((string)ev[1]?["token"] != token)
                        {
                            app.Logger.LogWarning("Login refused for account {Account}", ev[1]?["account_id"]);
                            await socket.CloseOutputAsync(WebSocketCloseStatus.PolicyViolation, "invalid token", default);
                            return;
                        }
                        Sockets[socket] = gate;
                        app.Logger.LogInformation("Logged in account {Account}", ev[1]["account_id"]);
                    }
                }
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", default);
            }
            catch (Exception e) when (e is WebSocketException or OperationCanceledException)
            {
            }
            finally
            {
                if (Sockets.TryRemove(socket, out _))
                    app.Logger.LogInformation("Socket closed");
            }
        });

        // Plays the buyer: {"from_id", "from_user_name", "type", "text", "url"} pushed to the seller
        // (with "to_id" and the seller's own id as "from_id", a message the seller typed elsewhere).
        app.MapPost("/inject", async (HttpRequest request) =>
        {
            var input = (await JsonNode.ParseAsync(request.Body))!.AsObject();
            var msg = Message((long)input["from_id"], (long?)input["to_id"] ?? userId, (string)input["from_user_name"] ?? "", "",
                (string)input["type"] ?? "", (string)input["text"] ?? "", (string)input["url"]);
            await Push(msg);
            return Results.Text(msg.ToJsonString(), "application/json");
        });

        app.MapPost("/api/messages", async (HttpRequest request) =>
        {
            if (!Authorized(request))
                return Results.Unauthorized();
            var body = (await JsonNode.ParseAsync(request.Body))!.AsObject();
            var type = (string)body["type"];
            var content = body["content"]!.AsObject();
            var msg = Message(userId, (long)body["to_id"], "", "", type, (string)content["text"] ?? "", (string)content["url"] ?? "");
            // The service shows a sent message to its sender too, once the answer has gone out.
            request.HttpContext.Response.OnCompleted(() => Push(msg));
            var now = DateTimeOffset.UtcNow;
            return Results.Text(new JsonObject
            {
                ["id"] = (string)msg["id"],
                ["request_id"] = (string)body["request_id"],
                ["to_id"] = (long)body["to_id"],
                ["type"] = type,
                ["content"] = content.DeepClone(),
                ["conversation_id"] = $"{userId}-{body["to_id"]}",
                ["created_timestamp"] = now.ToUnixTimeSeconds(),
                ["created_at"] = now.ToString("o"),
            }.ToJsonString(), "application/json");
        });

        app.MapPost("/api/images", async (HttpRequest request) =>
        {
            if (!Authorized(request))
                return Results.Unauthorized();
            using var data = new MemoryStream();
            await request.Body.CopyToAsync(data);
            var bytes = data.ToArray();
            var hash = Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
            images[hash] = bytes;
            var url = $"{request.Scheme}://{request.Host}/images/{hash}";
            // The thumbnail is the image itself; its size is read from a PNG's header.
            var png = bytes.Length >= 24 && Encoding.ASCII.GetString(bytes, 1, 3) == "PNG";
            return Results.Json(new
            {
                url,
                thumbnail = url,
                thumbnail_hash = hash,
                url_hash = hash,
                thumb_width = png ? BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)) : 0,
                thumb_height = png ? BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20)) : 0,
            });
        });

        app.MapGet("/images/{hash}", (string hash) =>
            images.TryGetValue(hash, out var bytes) ? Results.File(bytes, "image/png") : Results.NotFound());
        return app;
    }

    private static JsonObject Message(long fromId, long toId, string fromName, string toName, string type, string text, string url) => new()
    {
        ["id"] = Interlocked.Increment(ref lastId).ToString(),
        ["from_id"] = fromId,
        ["to_id"] = toId,
        ["from_user_name"] = fromName,
        ["to_user_name"] = toName,
        ["type"] = type,
        ["content_type"] = text == "" ? 3 : 1,
        ["content"] = new JsonObject { ["text"] = text, ["url"] = url },
        ["created_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
    };

    private static Task Push(JsonObject msg)
    {
        var frame = "42" + new JsonArray("message", new JsonObject { ["message_content"] = msg.ToJsonString() }).ToJsonString();
        return Task.WhenAll(Sockets.Select(s => Send(s.Key, s.Value, frame)));
    }

    private static async Task Send(WebSocket socket, SemaphoreSlim gate, string text)
    {
        await gate.WaitAsync();
        try
        {
            await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, default);
        }
        finally
        {
            gate.Release();
        }
    }
}
