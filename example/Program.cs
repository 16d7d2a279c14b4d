// The example start: does the host program's part for the account in settings.json and no more.
// Input lines Name, Stop, Delete and UpdateBot (which turns the account's bot on or off) call the plug-in.
using ChatManagerShared;
using ChatShopeeCoId;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

// Debug level, so the plug-in's debug lines show on the console too.
Log.Logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Console().CreateLogger();
// The first command-line argument names the settings file; without one, settings.json beside the
// binary is read.
var settings = JObject.Parse(File.ReadAllText(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json")));
ChatM.Cfg = settings["Cfg"].ToObject<ChatM.Config>();
ChatM.Rabbit_Port = (int)settings["Rabbit_Port"];
ChatM.Rabbit_UserName = (string)settings["Rabbit_UserName"];
ChatM.Rabbit_Password = (string)settings["Rabbit_Password"];
ChatM.RabbitExpired = (int)settings["RabbitExpired"];
ChatM.Queue_Web = (string)settings["Queue_Web"];
ChatM.Queue_Account = (string)settings["Queue_Account"];
ChatM.CurrentUser = settings["CurrentUser"].ToObject<ChatM.User>();
ChatM.Accounts = settings["Accounts"].ToObject<List<Account>>();
ChatM.ListPlugin = settings["ListPlugin"].ToObject<List<ChatM.ListPlugins>>();

// Only the first account is run; an empty Accounts list throws here.
var account = ChatM.Accounts[0];
var plugin = new ChatPlugin(account);
// The settings' Session object is passed as compact JSON text in data, the shape Start decodes.
plugin.Start(JsonConvert.SerializeObject(new ChatM.ChatSessions { account = account, data = settings["Session"].ToString(Formatting.None) }));
Log.Information("Started {Account}; replies are read from queue {Queue}", plugin.Name(), ChatM.Queue_Account + "." + account.Id);

var accountJson = JsonConvert.SerializeObject(account);
// Runs until input ends, when ReadLine returns null. Lines that match no case are ignored.
while (Console.ReadLine() is { } line)
{
    switch (line.Trim())
    {
        case "Name": Log.Information("Name: {Name}", plugin.Name()); break;
        case "Stop": plugin.Stop(accountJson); break;
        case "Delete": plugin.Delete(accountJson); break;
        // The flip (0 to 1, 1 to 0) is made on the account object that ChatM.Accounts holds;
        // accountJson is not rebuilt.
        case "UpdateBot": account.BotActive = 1 - account.BotActive; plugin.UpdateBot(accountJson); break;
    }
}
Log.CloseAndFlush();
