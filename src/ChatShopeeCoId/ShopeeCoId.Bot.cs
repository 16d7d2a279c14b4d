/*
 * Builds or clears the account's chatbot according to its BotActive flag, keeping the same
 * instance in both Bot and Bot2 and logging whether initialisation succeeded.
 */
using ChatManagerShared;
using System;

namespace ChatShopeeCoId
{
    public partial class ShopeeCoId
    {
        private async void SetBot(Account account)
        {
            // Records the step reached so the catch log shows where a failure happened; it only
            // reaches 1 here.
            int indx = 0;
            try
            {
                indx = 1;

                if (account.BotActive == 1)
                {
                    Logger.Debug(Module1.SERT("", 70334038), account.Name);
                    Bot = new Chatbot(this, account.BotName, account.BotEngine, account.BotEndpoint, account.BotChannel, account.BotUsername, account.BotPassword, account.BotOptions, account.Channel);
                    RsApi<object> rsApi = await Bot.BotInit();

                    // Bot2 is set even when rsApi reports an error, because that error is returned
                    // rather than thrown.
                    Bot2 = Bot;
                    if (rsApi.IsError)
                    {
                        Logger.Error(Module1.SERT("", 371058526), account.Name, rsApi.ErrMsg);
                    }
                    else
                    {
                        Logger.Debug(Module1.SERT("", 682986525), account.Name, rsApi.Output);
                    }
                }
                else
                {
                    // Any BotActive value other than 1 clears both bot fields.
                    Bot = null;
                    Bot2 = null;
                    Logger.Debug(Module1.SERT("", 1984923369), account.Name);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, not rethrown; as the method is async void, callers
                // cannot await it or observe failures.
                Logger.Error($"{Module1.SERT("", 1692711092)}{indx}{Module1.SERT("\uEE29\uEE33", 2077879827)}{ex.Message}");
            }
        }
    }
}
