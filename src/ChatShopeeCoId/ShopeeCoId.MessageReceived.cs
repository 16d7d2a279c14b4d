/*
 * Handles each incoming websocket frame for one account, chosen by the frame's text. Frames that
 * start with one three-character constant carry a JSON array whose second element holds a chat
 * event. That event's inner JSON content is parsed and, depending on the sender and the content
 * type, passed to RabbitContact for messages from others or to RabbitAccount for messages sent by
 * the session user. Frames with another prefix are checked for a single-empty-element payload,
 * which leads to a session-expired notice, a rate-limited email and a five-minute pause. The
 * handler reads and changes shared state: client, Session, ListPsnRbt, emailCount and lastEmail.
 */
using ChatManagerShared;
using Serilog;
using Serilog.Debugging;
using System;
using System.Threading.Tasks;
using Websocket.Client;
using System.Linq;
using Newtonsoft.Json;
using ChatShopeeCoId;

namespace ChatShopeeCoId
{
    public partial class ShopeeCoId
    {
        /// <summary>
        /// Every exception inside is caught and logged, so the returned task never faults. Frames
        /// that match none of the branches are dropped without any action.
        /// </summary>
        private async Task OnMessageReceived(ResponseMessage message, Account account)
        {
            // step records how far parsing got, so the error log in the catch block shows where a
            // failure happened. For example, a failure while deserializing the event logs 14.
            var step = 0;
            try
            {
                step = 1;
                // Logs the whole message at Verbose level unless its text equals one of two
                // constants, which keeps those frames out of the verbose log.
                if (message.Text != Module1.SERT("牵", 170291783))
                    if (message.Text != Module1.SERT("뾄", 1797111735))
                        Logger.Verbose(Module1.SERT("", 623199967), message);

                step = 2;
                // A null or empty frame is skipped before any comparison or Substring call.
                if (!string.IsNullOrEmpty(message.Text))
                {
                    step = 3;
                    if (message.Text == Module1.SERT("搼", 1397122062))
                    {
                        // When the text equals one constant, a fixed constant is sent back at once
                        // on the shared client.
                        client.Send(Module1.SERT("覄", 1926269366));
                    }

                    step = 4;
                    // This length check guards the Substring(0, 3) calls below, which would throw
                    // on text of two characters or fewer.
                    if (message.Text.Length > 2)
                    {
                        step = 11;
                        if (message.Text.Substring(0, 3) == Module1.SERT("턓턕텼", 823185703))
                        {
                            step = 12;
                            // Removes the three-character constant from the text, then parses the
                            // remaining text as a JSON array.
                            var data = JsonConvert.DeserializeObject<object[]>(message.Text.Replace(Module1.SERT("뷓뷕붼", 1635827175), Module1.SERT("괐", 2035985739)));
                            if (data != null)
                            {
                                step = 13;
                                // Element 1 of the array is the event. An array with fewer than
                                // two elements throws here and ends in the catch with step 13.
                                var eventJson = data[1]?.ToString();
                                if (eventJson != null)
                                {
                                    step = 14;
                                    // The event is turned back into a JSON string and deserialized
                                    // into ShopeeWsMessage.
                                    var wsMessage = JsonConvert.DeserializeObject<ShopeeWsMessage>(eventJson);
                                    if (wsMessage != null)
                                    {
                                        step = 15;
                                        var messageContent = wsMessage.message_content;
                                        if (messageContent != null)
                                        {
                                            step = 16;
                                            // message_content is itself a JSON string, so the chat
                                            // payload goes through a second round of
                                            // deserialization.
                                            var pesan = JsonConvert.DeserializeObject<ShopeeWsMessageContent>(messageContent);
                                            if (pesan != null)
                                            {
                                                // Messages from any sender other than the session
                                                // user are forwarded with RabbitContact. Messages
                                                // sent by the session user go to RabbitAccount in
                                                // the branch below.
                                                if (pesan.from_id != Session.user.id)
                                                {
                                                    // Any type that is not listed below is ignored.
                                                    step = 18;
                                                    var type = pesan.type;
                                                    if (type == Module1.SERT("얄얕얈얄", 195114746))
                                                    {
                                                        // The debug line shows the sender name and the field
                                                        // that fits this type, such as text, url, vid,
                                                        // product_name or the sticker ids.
                                                        Logger.Debug($"{Module1.SERT("", 2118182556)}{pesan.from_user_name}{Module1.SERT("", 90962287)}{pesan.content?.text}");
                                                        await RabbitContact(pesan, account);
                                                    }
                                                    else if (type == Module1.SERT("", 105178276))
                                                    {
                                                        Logger.Debug($"{Module1.SERT("", 1388204868)}{pesan.from_user_name}{Module1.SERT("", 1004789584)}{pesan.content?.url}{Module1.SERT("∶", 1124606571)}");
                                                        await RabbitContact(pesan, account);
                                                    }
                                                    else if (type == Module1.SERT("ᢆᢄᢙᢒᢃᢕᢂ", 481690969))
                                                    {
                                                        Logger.Debug($"{Module1.SERT("", 493986613)}{pesan.from_user_name}{Module1.SERT("", 2027465377)}{pesan.content?.vid}{Module1.SERT("몫", 711244534)}");
                                                        await RabbitContact(pesan, account);
                                                    }
                                                    else if (type == Module1.SERT("ᢆᢄᢙᢒᢃᢕᢂ", 1593579766))
                                                    {
                                                        Logger.Debug($"{Module1.SERT("", 42809584)}{pesan.from_user_name}{Module1.SERT("（％（ｸｚｇｌ｝ｋ｜（ｳ", 1123942184)}{pesan.content?.product_name}{Module1.SERT("꺾", 1407954659)}");
                                                        await RabbitContact(pesan, account);
                                                    }
                                                    else if (type == Module1.SERT("ᓖᓑᓌᓆᓎᓀᓗ", 1602032805))
                                                    {
                                                        Logger.Debug($"{Module1.SERT("", 591878943)}{pesan.from_user_name}{Module1.SERT("ᦎᦋᦎᦓᦂ᧚᧞᧗ᦅᦂᦕᦔ᧘", 1597653880)}{pesan.content?.sticker_package_id}{Module1.SERT("ଘ", 294062903)}{pesan.content?.sticker_id}{Module1.SERT("", 795168811)}");
                                                        await RabbitContact(pesan, account);
                                                    }
                                                }
                                                else if (pesan.from_id == Session.user.id)
                                                {
                                                    step = 18;
                                                    var type = pesan.type;
                                                    if (type == Module1.SERT("얄얕얈얄", 1188349424))
                                                    {
                                                        // For outgoing messages the recipient name is logged
                                                        // instead of the sender name.
                                                        Logger.Debug($"{Module1.SERT("", 2132694042)}{pesan.to_user_name}{Module1.SERT("", 1127561239)}{pesan.content?.text}");
                                                        {
                                                            // Looks for a pending ListPsnRbt entry whose IdAgent
                                                            // equals the sender id. If one is found, its
                                                            // IdAgent, IdPesan and dariCRM go to RabbitAccount
                                                            // in place of the defaults.
                                                            var rabbit = ListPsnRbt.FirstOrDefault(x => x.IdAgent == pesan.from_id);
                                                            if (rabbit != null)
                                                            {
                                                                await RabbitAccount(pesan, account, rabbit.IdAgent, rabbit.IdPesan, rabbit.dariCRM);
                                                                // The entry is removed only after RabbitAccount
                                                                // finishes, so each entry is used for one outgoing
                                                                // message. When several entries share an IdAgent,
                                                                // they are used in list order. If RabbitAccount
                                                                // throws, the entry stays in the list.
                                                                ListPsnRbt.Remove(rabbit);
                                                            }
                                                            else
                                                            {
                                                                // With no matching entry, RabbitAccount gets a
                                                                // constant agent value, 0 and false.
                                                                await RabbitAccount(pesan, account, Module1.SERT("뙗", 1151055463), 0, false);
                                                            }
                                                        }
                                                    }
                                                    else if (type == Module1.SERT("", 1300032965))
                                                    {
                                                        Logger.Debug($"{Module1.SERT("", 1418877771)}{pesan.to_user_name}{Module1.SERT("", 942180547)}{pesan.content?.url}{Module1.SERT("⸺", 1182740071)}");
                                                        {
                                                            // This type goes through the same lookup-then-remove
                                                            // handling of ListPsnRbt as the branch above.
                                                            var rabbit = ListPsnRbt.FirstOrDefault(x => x.IdAgent == pesan.from_id);
                                                            if (rabbit != null)
                                                            {
                                                                await RabbitAccount(pesan, account, rabbit.IdAgent, rabbit.IdPesan, rabbit.dariCRM);
                                                                ListPsnRbt.Remove(rabbit);
                                                            }
                                                            else
                                                            {
                                                                await RabbitAccount(pesan, account, Module1.SERT("눕", 7057957), 0, false);
                                                            }
                                                        }
                                                    }
                                                    else if (type == Module1.SERT("ᢆᢄᢙᢒᢃᢕᢂ", 1379643881))
                                                    {
                                                        Logger.Debug($"{Module1.SERT("", 1005500151)}{pesan.to_user_name}{Module1.SERT("", 825333778)}{pesan.content?.vid}{Module1.SERT("ⶐ", 736308685)}");
                                                        // For this type and the ones after it, ListPsnRbt is
                                                        // never checked. The constant, 0 and false are
                                                        // always passed.
                                                        await RabbitAccount(pesan, account, Module1.SERT("ᦿ", 459938191), 0, false);
                                                    }
                                                    else if (type == Module1.SERT("ᓖᓑᓌᓆᓎᓀᓗ", 582113437))
                                                    {
                                                        Logger.Debug($"{Module1.SERT("", 444549131)}{pesan.to_user_name}{Module1.SERT("", 489223268)}{pesan.content?.product_name}{Module1.SERT("\uE06C", 402448433)}");
                                                        await RabbitAccount(pesan, account, Module1.SERT("겮", 649309342), 0, false);
                                                    }
                                                    else if (type == Module1.SERT("〶∲◲♅⋦≌〹〹◲", 1531720854))
                                                    {
                                                        Logger.Debug($"{Module1.SERT("", 1496057938)}{pesan.to_user_name}{Module1.SERT("ෑොෑජඅ\u0D98ඒකඔඃෑඪ\u0D99අඅඁං\u0DCBෞෞඕඔඞෟං\u0D99ඞඁඔඔගඞඓ\u0D98ඝඔෟඒඞගෞං\u0D99ඞඁඔඔෞං\u0D99ඞඁඔඔොංඅ\u0D98ඒකඔඃොඝ\u0D98ඇඔො\u0D98ඕෞඁඐඒකංෞ", 642190833)}{pesan.content?.sticker_package_id}{Module1.SERT("⽍", 29568866)}{pesan.content?.sticker_id}{Module1.SERT("ꧯꦞ꧗ꦁ꧟꧁꧈꧲", 1456318895)}");
                                                        await RabbitAccount(pesan, account, Module1.SERT("羑", 482443169), 0, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (message.Text.Substring(0, 3) == Module1.SERT("\uF30F\uF308\uF30B", 7336763))
                        {
                            // Removes the other three-character constant and parses the rest of
                            // the text as a JSON array.
                            var payload = JsonConvert.DeserializeObject<object[]>(message.Text.Replace(Module1.SERT("ేీృ", 624757875), ""));
                            if (payload != null)
                            {

                                // Only an array with exactly one element equal to an empty string
                                // takes this branch. Any other payload with this prefix is
                                // ignored.
                                if (payload.Length == 1
                                    && Equals(payload[0], ""))
                                {
                                    Logger.Warning(Module1.SERT("శ౯౯ౝ౩౯ౝాౠ", 968058837));

                                    // The session-expired notice is sent every time, whether or
                                    // not an email follows.
                                    ChatM.SendInfoSessionExpired(account);

                                    var sendEmail = false;
                                    // The very first occurrence always sends an email, because
                                    // emailCount is still 0.
                                    if (emailCount == 0)
                                        sendEmail = true;
                                    else
                                    {
                                        // After the first email, another one is sent only when
                                        // more than six hours have passed since lastEmail.
                                        // Example: if the last email was five hours ago, nextEmail
                                        // is still an hour in the future, so no email goes out.
                                        var nextEmail = lastEmail.AddHours(6);
                                        if (nextEmail < DateTime.Now)
                                            sendEmail = true;
                                    }

                                    if (sendEmail)
                                    {
                                        // The counter and timestamp are updated before the send,
                                        // so the six-hour window is counted from the attempt.
                                        emailCount += 1;
                                        lastEmail = DateTime.Now;
                                        // The email is addressed to the current user's Email, and
                                        // the user and account are passed along as well.
                                        EmailHelper.SendNotifSessionExpire(ChatM.CurrentUser.Email, ChatM.CurrentUser, account);
                                    }
                                    // The handler waits 300000 ms, which is five minutes, before
                                    // it returns. The wait is awaited inside the try block.
                                    await Task.Delay(300000);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the step number and the exception message are logged. The stack trace is
                // not recorded.
                Logger.Error($"{Module1.SERT("", 764819432)}{step}{Module1.SERT("\u0E72\u0E68", 2123697736)}{ex.Message}");
            }
        }
    }
}
