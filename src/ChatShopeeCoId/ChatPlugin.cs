/*
 * Routes one account's plugin calls to per-account ShopeeCoId sessions. Start parses the session
 * JSON, stores a fresh ShopeeCoId in the static lstShopee under the account Id string, then starts
 * it. Stop, Delete and UpdateBot parse an Account and act only when that Id exists in both
 * Accounts and lstShopee, then forward the call to the stored session. Because lstShopee is static
 * and shared by every ChatPlugin, Start must have run for an Id before the other calls do
 * anything.
 */
using ChatManagerShared;
using static ChatManagerShared.ChatM;
using Newtonsoft.Json;

namespace ChatShopeeCoId;

public class ChatPlugin : IPlugin
{
    
    /// <summary>
    /// Keyed by Id.ToString(), so the lookups must convert the Id the same way.
    /// </summary>
    public static Dictionary<string, ShopeeCoId> lstShopee = new();
    public readonly Account Account;
    /// <summary>
    /// Overwritten by each Stop, Delete or UpdateBot that finds a session, so it only holds the
    /// last one looked up.
    /// </summary>
    public ShopeeCoId _Shopee;

    public ChatPlugin(Account account)
    {
        Account = account;
    }

    public string Name()
    {
        return Account.Name;
    }

    public void Start(string session)
    {
        var n = new ShopeeCoId();
        // The new instance takes the Id's entry, so that Stop, Delete and UpdateBot reach the
        // session that runs.
        var akunFix = JsonConvert.DeserializeObject<ChatSessions>(session);
        lstShopee[akunFix.account.Id.ToString()] = n;

        // The session gets both the parsed account and the raw JSON string.
        n.Start(akunFix.account, session);
    }

    public void Stop(string akun)
    {
        var akunFix = JsonConvert.DeserializeObject<Account>(akun);
        if (akunFix is not null)
        {
            // Accounts comes through the static import of ChatM; the parsed account is used only
            // for its Id, and the matching Accounts entry is what gets forwarded.
            var fix = Accounts
                .Where(x => x.Id == akunFix.Id)
                .FirstOrDefault();
            if (fix is not null)
            {
                if (lstShopee.ContainsKey(akunFix.Id.ToString()))
                {
                    _Shopee = lstShopee[akunFix.Id.ToString()];
                    _Shopee.Stop(fix);
                }
            }
        }
    }

    public void Delete(string akun)
    {
        var akunFix = JsonConvert.DeserializeObject<Account>(akun);
        if (akunFix is not null)
        {
            var fix = Accounts
                .Where(x => x.Id == akunFix.Id)
                .FirstOrDefault();
            if (fix is not null)
            {
                if (lstShopee.ContainsKey(akunFix.Id.ToString()))
                {
                    _Shopee = lstShopee[akunFix.Id.ToString()];
                    _Shopee.Delete(fix);
                }
            }
        }
    }

    public void UpdateBot(string akun)
    {
        var akunFix = JsonConvert.DeserializeObject<Account>(akun);
        if (akunFix is not null)
        {
            var fix = Accounts
                .Where(x => x.Id == akunFix.Id)
                .FirstOrDefault();
            if (fix is not null)
            {
                if (lstShopee.ContainsKey(akunFix.Id.ToString()))
                {
                    _Shopee = lstShopee[akunFix.Id.ToString()];
                    _Shopee.UpdateBot(fix);
                }
            }
        }
    }
}
