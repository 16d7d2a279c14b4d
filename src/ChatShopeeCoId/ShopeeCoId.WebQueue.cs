/*
 * Builds RabbitMsg envelopes, each holding a Campaign, a CampaignResult and a CampaignContact, and
 * publishes them toward the web queue whose name joins ChatM.Queue_Web and the configured Rabbit
 * domain with a dot. SendMsgRabbit declares that queue and publishes to it itself, taking tenant
 * and secret from ChatM.CurrentUser. The dynamic SendWebMessage overload reads a nested response
 * shape and hands its envelope to SendRabbitWeb. The typed overload derives an attachment and an
 * HTML body, rebuilds that same nested shape and passes it to the dynamic overload, then builds
 * and sends a second envelope of its own, so one incoming message can reach SendRabbitWeb twice.
 * Both SendWebMessage overloads send tenant id 0 and an empty secret, and each method wraps its
 * work in a catch-all that logs the error instead of rethrowing it.
 */
using System.Net;
using System.Reactive.Linq;
using System.Text;
using ChatManagerShared;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RabbitMQ.Client;
using Serilog;
using Serilog.Extensions.Logging;
using Websocket.Client;

namespace ChatShopeeCoId;
public partial class ShopeeCoId
{
    /// <summary>
    /// Contains no await, so it runs to completion on the caller's thread. tipeText picks the
    /// result BodyType: 1 when true, 3 when false. errorMsg travels as the result Subject and 'to'
    /// as the envelope ToId. A new connection and channel are opened and disposed on every call.
    /// </summary>
    static async Task SendMsgRabbit(long msgId, string? errorMsg, bool tipeText, string message, long accountId, string to)
    {
        try
        {
            using var connection = RabbitFactory().CreateConnection();
            using var channel = connection.CreateModel();
            // Declaring the queue on each call means publishing works even before any consumer has
            // created it. RabbitMQ only accepts a redeclare whose durable, exclusive, autoDelete
            // and argument values match the existing queue, so these values and RabbitArgs() must
            // stay in step with every other place that declares this queue.
            channel.QueueDeclare(queue: ChatM.Queue_Web + "." + ChatM.Cfg.Rabbit_Domain,
                                 durable: true,
                                 exclusive: false,
                                 autoDelete: false,
                                 arguments: RabbitArgs());
            // sendObj starts as an empty RabbitMsg, so the publish below always has an object to
            // serialize, even when the block that fills it throws.
            var sendObj = new RabbitMsg();
            try
            {
                //Data
                var camp = new Campaign
                {
                    Id = msgId,
                    Name = null,
                    Desc = "",
                    Status = 0,
                    Start = DateTime.Now.ToUniversalTime(),
                    End = DateTime.Now.ToUniversalTime(),
                    ChannelId = (long)ChannelEnum.Shopee,
                    ChannelNm = "",
                    AccountIds = "ꜤꜦꜥꜢ",
                    ListIds = "",
                    Tags = "",
                    Subject = "",
                    ShortLink = 0,
                    BodyType = 0,
                    Body = "",
                    BodyText = "",
                    BodyHtml = "",
                    Attachment = "",
                    DataExcel = null,
                    DataLookupBy = null,
                    ColumnExcel = "",
                };
                var det = new CampaignResult()
                {
                    Id = 0,
                    CampaignId = 0,
                    ContactId = 0,
                    Subject = errorMsg,
                    BodyType = tipeText ? 1 : 3,
                    Body = message,
                    Status = 1,
                    Tags = "",
                    IsRead = 0,
                    ReadDate = null,
                    Created = DateTime.Now.ToUniversalTime(),
                    Sent = null,
                    Up = DateTime.Now.ToUniversalTime(),
                    ProcessBy = accountId,
                    Note = null,
                };
                var cont = new CampaignContact()
                {
                    Id = 0,
                    Name = null,
                    Phone = null,
                    Email = null,
                    ExtId = null,
                    Username = null,
                    AccesHash = null
                };
                // CurrentUser is dereferenced with the null-forgiving operator. If it is null, the
                // NullReferenceException is caught by the inner catch just below and publishing
                // still goes ahead.
                sendObj = new RabbitMsg()
                {
                    Id = IdGenerator2.NextId(),
                    TenantId = ChatM.CurrentUser!.TenantId,
                    Secret = ChatM.CurrentUser!.Secret,
                    Cmd = "",
                    Source = "",
                    SenderId = null,
                    SenderName = "",
                    ToId = to,
                    CvrId = null,
                    ToName = null,
                    Data = camp,
                    Detail = det,
                    Created = DateTime.Now.ToUniversalTime(),
                    Contact = cont,
                };
            }
            catch (Exception ex)
            {
                Logger.Error($"⬐⬣⬠⬠⬫⬶⬃⬡⬡⬭⬷⬬⬶⬄⬣⬫⬮⬧⬦⭢⬱⬶⬧⬲⭢{1}欘欂欘{ex.Message}", "【SendMsgRabb");
            }
            // An empty exchange name is RabbitMQ's default exchange, which routes by queue name.
            // The routing key must therefore equal the queue name declared above, or the message
            // is dropped.
            channel.BasicPublish(exchange: "",
                                 routingKey: ChatM.Queue_Web + "." + ChatM.Cfg.Rabbit_Domain,
                                 basicProperties: null,
                                 body: Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(sendObj)));
        }
        catch (Exception ex)
        {
            Logger.Error($"⬐⬣⬠⬠⬫⬶⬃⬡⬡⬭⬷⬬⬶⬄⬣⬫⬮⬧⬦⭢⬱⬶⬧⬲⭢{1}欘欂欘{ex.Message}", "【SendMsgRabb");
        }
    }

    /// <summary>
    /// Every member access on response is bound at run time. A missing member, a null along the
    /// path or a to_id or account_id that is not a decimal integer throws inside the try, and the
    /// catch logs the error together with the whole response, so nothing is published.
    /// </summary>
    private async Task SendWebMessage(dynamic response)
    {
        try
        {
            // These fixed values are what this overload always sends as TenantId and Secret.
            var tenantId = 0;
            var secret = "";
            var dataResult = response.data.data.result;

            //Data
            var camp = new Campaign
            {
                Id = IdGenerator2.NextId(),
                Name = null,
                Desc = "",
                Status = -4,
                Start = DateTime.Now.ToUniversalTime(),
                End = DateTime.Now.ToUniversalTime(),
                ChannelId = (long)ChannelEnum.Shopee,
                ChannelNm = "",
                AccountIds = "ꜤꜦꜥꜢ",
                ListIds = "",
                Tags = "",
                Subject = "",
                ShortLink = 0,
                BodyType = 0,
                Body = dataResult._data.body,
                BodyText = "",
                BodyHtml = "",
                Attachment = dataResult._data.content_url,
                DataExcel = null,
                DataLookupBy = null,
                ColumnExcel = "",
            };

            // Content types 1, 15 and 16 count as text. For those, the result body is the message
            // text; for all others it is content_url.
            var isText = dataResult._data.content_type == 1 || dataResult._data.content_type == 15 ||
                         dataResult._data.content_type == 16;
            var fileExtensions = new List<string> { "msg", "eml", "rar" };
            var att = "";
            try
            {
                var idxExt = dataResult._data.content_url.LastIndexOf(".");
                att = dataResult._data.content_url.Substring(idxExt);
                // A ".bin" file is renamed by searching the body text for "msg", then "eml", then
                // "rar". The first hit wins, and the comparison is case-sensitive.
                if (att.Equals(".bin"))
                {
                    if (dataResult._data.body.Contains(fileExtensions[0])) // "msg"
                    {
                        att = "." + fileExtensions[0];
                    }
                    else if (dataResult._data.body.Contains(fileExtensions[1])) // "eml"
                    {
                        att = "." + fileExtensions[1];
                    }
                    else if (dataResult._data.body.Contains(fileExtensions[2])) // "rar"
                    {
                        att = "." + fileExtensions[2];
                    }
                }
            }
            catch { }

            var imgExt = new List<string> { ".jpg", ".jpeg", ".png" };
            // From here on att is only used in the image test below. A ".msg" attachment becomes
            // the body text plus ".msg", which never matches an image extension.
            if (att.Equals(".msg"))
            {
                att = $"{dataResult._data.body}.msg";
            }
            // Non-text content whose extension is not ".jpg", ".jpeg" or ".png" gets ShortLink =
            // 1. The check ignores case, so ".PNG" counts as an image; an att left empty by a
            // failed parse gets ShortLink.
            if (!imgExt.Contains(att.ToLower()) && !isText)
            {
                camp.ShortLink = 1;
            }
            if (string.IsNullOrEmpty(camp.Body))
            {
                camp.Body = "";
            }
            var body = isText ? dataResult._data.body : dataResult._data.content_url;

            // Types 15 to 19, 120 and 111112 switch the campaign BodyType to 2. The typed
            // overload's list also includes 20.
            if (dataResult._data.content_type is 15 or 16 or 17 or 18 or 19 or 120 or 111112)
            {
                camp.BodyType = 2;
            }
            //Detail
            var det = new CampaignResult()
            {
                Id = IdGenerator2.NextId(),
                CampaignId = camp.Id,
                ContactId = long.Parse(dataResult.to_id),
                Subject = null,
                BodyType = isText ? -3 : -1,
                Body = body,
                Status = -3,
                Tags = "",
                IsRead = 0,
                ReadDate = null,
                Created = DateTime.Now.ToUniversalTime(),
                Sent = null,
                Up = DateTime.Now.ToUniversalTime(),
                ProcessBy = long.Parse(response.account.account_id),
                Note = null,
            };

            //Contact
            var cont = new CampaignContact()
            {
                Id = long.Parse(dataResult.to_id),
                Name = null,
                Phone = null,
                Email = null,
                ExtId = null,
                Username = null,
                AccesHash = null
            };
            // ToId is the raw to_id string, and the contact and result ids are parsed from that
            // same value. A non-numeric to_id therefore fails before this point.
            var sendObj = new RabbitMsg()
            {
                Id = IdGenerator2.NextId(),
                TenantId = tenantId,
                Secret = secret,
                Cmd = "sentchat",
                Source = "",
                SenderId = null,
                SenderName = "Receiver",
                ToId = dataResult.to_id,
                CvrId = null,
                ToName = null,
                Data = camp,
                Detail = det,
                Created = DateTime.Now.ToUniversalTime(),
                Contact = cont,
            };

            Console.WriteLine(JsonConvert.SerializeObject(new
            {
                Cmd = "sentchat",
                sendObj.Id,
                sendObj.TenantId,
                sendObj.Secret,
                accountId = response.account.account_id,
                accountPhone = response.account.phone,
                response
            }));
            SendRabbitWeb(sendObj, long.Parse(response.account.account_id));
        }
        catch (Exception e)
        {
            Logger.Error($"⬐⬣⬠⬠⬫⬶⬃⬡⬡⬭⬷⬬⬶⬄⬣⬫⬮⬧⬦⭢⬱⬶⬧⬲⭢{1}欘欂欘{e.Message}", "【SendWebMessa");
            Logger.Error($"⬐⬣⬠⬠⬫⬶⬃⬡⬡⬭⬷⬬⬶⬄"
                + JsonConvert.SerializeObject(new
                {
                    response,
                    stack = e.StackTrace
                }));
        }

    }

    /// <summary>
    /// A message becomes two envelopes. The first goes through the dynamic overload via a rebuilt
    /// response object; the second is assembled here with the rewritten body and attachment. An
    /// exception after the first send still leaves that first envelope published.
    /// </summary>
    private async Task SendWebMessage(ShopeeWsMessageContent message, Account account)
    {
        try
        {
            var tenantId = 0;
            var secret = "";

            var toId = message.to_id.ToString();
            var attach = "";

            // Text types get ".txt" as their attachment, while other types have their extension
            // taken from content.url. The else branch further down overwrites attach with the raw
            // url for every type except 17, 19 and 28, so the derived extension only survives for
            // those three.
            var isText = message.content_type == 1 || message.content_type == 15 ||
                         message.content_type == 16;
            var fileExtensions = new List<string> { "msg", "eml", "rar" };

            if (!isText)
            {
                try
                {
                    var idxExt = message.content.url.LastIndexOf(".");
                    attach = message.content.url.Substring(idxExt);
                    if (attach.Equals(".bin"))
                    {
                        if (message.content.text.Contains(fileExtensions[0])) // "msg"
                        {
                            attach = "." + fileExtensions[0];
                        }
                        else if (message.content.text.Contains(fileExtensions[1])) // "eml"
                        {
                            attach = "." + fileExtensions[1];
                        }
                        else if (message.content.text.Contains(fileExtensions[2])) // "rar"
                        {
                            attach = "." + fileExtensions[2];
                        }
                    }
                    else if (attach.Equals(".17"))
                    {
                        // For a ".17" url, the text is treated as a file path. For
                        // "C:\docs\a.pdf", LastIndexOf finds ":\" at index 1 and the substring
                        // from index 2 is "\docs\a.pdf".
                        if (message.content.text.Contains(":\\"))
                        {
                            var inx = message.content.text.LastIndexOf(":\\");
                            attach = message.content.text.Substring(inx+1);
                        }
                    }
                }
                catch { }
            }
            else
            {
                // This ".txt" is replaced by content.url in the else branch below unless the type
                // is 17, 19 or 28.
                attach = ".txt";
            }
            var imgExt = new List<string> { ".jpg", ".jpeg", ".png" };
            // The ".msg" override here is itself replaced when the type is 17, 19 or 28, because
            // those branches rewrite body.
            var body = isText ? message.content.text : message.content.url;
            if (attach.Equals(".msg"))
            {
                body = $"{message.content.text}.msg";
            }
            // Type 17 is rendered as an HTML block with the encoded text and a Download button.
            if (message.content_type is 17)
            {
                body = $@"<div class=""columns""><div class=""column is-three-quarters"">{WebUtility.HtmlEncode(message.content.text)}</div>
                <div class=""column is-one-quarter""><a class=""button is-light is-rounded is-small mt-5 mb-1
                hover:bg-neutral-200""> <i class=""material-icons-round animate__animated animate__fadeInDown""
                style=""font-size: 20px; margin-left: -5px;"">download</i> <span style=""padding: 10px;"">Download</span>
                </a></div></div>";
            }
            else if (message.content_type is 19)
            {
                // Type 19 text must contain "||". "Hello||World" renders as "Hello <br><br>
                // <i>World</i> <hr>". Without the separator, arrPesan[1] is out of range and the
                // outer catch drops the whole message before anything is sent.
                var arrPesan = message.content.text.Split("||");
                body = $@"{WebUtility.HtmlEncode(arrPesan[0])} <br><br> <i>{WebUtility.HtmlEncode(arrPesan[1])}</i> <hr>";
            }
            else if (message.content_type is 28)
            {
                // Type 28 keeps only the part after the first "||". It also needs at least one
                // separator, or indexing fails.
                var arrPesan = message.content.text.Split("||");
                body = $@"{arrPesan[1]}";
            }
            else
            {
                attach = message.content.url;
            }
            
            // Null text or url leaves body null. It is made empty so the Campaign and
            // CampaignResult never carry a null Body.
            if (body == null)
            {
                body = string.Empty;
            }
            // The member names and nesting mirror the path the dynamic overload reads:
            // account.account_id, data.data.result._data and result.to_id. Renaming any of them
            // makes that overload fail at run time. _data.body holds the original text, not the
            // rewritten body, and content_url holds attach.
            var response = new
            {
                account = new
                {
                    account_id = account.AccountId.ToString(),
                    phone = account.Phone,
                },
                data = new
                {
                    data = new
                    {
                        cmd = "receive_message",
                        result = new
                        {
                            _data = new
                            {
                                content_type = message.content_type,
                                content_url = attach,
                                body = message.content.text,
                            },
                            from_name = (string)null,
                            to_id = toId,
                            status = 1,
                            timestamp = 1666177624,
                            url = (string)null,
                            from_id = account.Phone,
                            channel_id = (long)ChannelEnum.Shopee,
                            name = $"+{account.Phone}",
                            timestamp_micro = 1666177624332017,
                            source = "device",
                            conversation_id = $"1504:1:{account.PhoneNormal}:{toId}",
                            type = 1,
                            id = message.id
                        },
                        user = toId,
                        ts = DateTime.Now.Ticks
                    },
                    type = "",
                    user = $"1504:1:{account.PhoneNormal}"
                },
                tenantId = tenantId,
                secret,
            };

            Console.WriteLine(JsonConvert.SerializeObject(new
            {
                cmd = "receive_message",
                response.tenantId,
                response.secret,
                accountId = account.AccountId,
                accountPhone = account.Phone,
                response,
            }));
            // The dynamic overload contains no await, so it finishes, including its own
            // SendRabbitWeb call, before this method continues.
            SendWebMessage(response);

            //Data
            var camp = new Campaign
            {
                Id = IdGenerator2.NextId(),
                Name = null,
                Desc = "",
                Status = -4,
                Start = DateTime.Now.ToUniversalTime(),
                End = DateTime.Now.ToUniversalTime(),
                ChannelId = (long)ChannelEnum.Shopee,
                ChannelNm = "",
                AccountIds = "ꜤꜦꜥꜢ",
                ListIds = "",
                Tags = "",
                Subject = "",
                ShortLink = 0,
                BodyType = 0,
                Body = body,
                BodyText = "",
                BodyHtml = "",
                Attachment = attach,
                DataExcel = null,
                DataLookupBy = null,
                ColumnExcel = "",
            };
            // This test uses EndsWith on the full attach value, so a url such as ".../x.jpg"
            // counts as an image. The dynamic overload instead compares an exact extension. For
            // text types the short-circuit skips the test.
            if (!isText && !imgExt.Any(x => attach.ToLower().EndsWith(x)))
            {
                camp.ShortLink = 1;
            }
            if (string.IsNullOrEmpty(camp.Body))
            {
                camp.Body = "";
            }
            // Same BodyType rule as the dynamic overload, with type 20 added.
            if (message.content_type is 15 or 16 or 17 or 18 or 19 or 20 or 120 or 111112)
            {
                camp.BodyType = 2;
            }
            //Detail
            var det = new CampaignResult()
            {
                Id = IdGenerator2.NextId(),
                CampaignId = camp.Id,
                ContactId = long.Parse(toId),
                Subject = null,
                BodyType = isText ? -3 : -1,
                Body = body,
                Status = -3,
                Tags = "",
                IsRead = 0,
                ReadDate = null,
                Created = DateTime.Now.ToUniversalTime(),
                Sent = null,
                Up = DateTime.Now.ToUniversalTime(),
                ProcessBy = account.AccountId,
                Note = null,
            };


            //Contact
            var cont = new CampaignContact()
            {
                Id = message.to_id,
                Name = null,
                Phone = null,
                Email = null,
                ExtId = null,
                Username = null,
                AccesHash = null
            };
            // Unlike the first envelope, this one carries the rewritten HTML body and the derived
            // attach value.
            var sendObj = new RabbitMsg()
            {
                Id = IdGenerator2.NextId(),
                TenantId = tenantId,
                Secret = secret,
                Cmd = "sentchat",
                Source = "",
                SenderId = null,
                SenderName = "Receiver",
                ToId = toId,
                CvrId = null,
                ToName = null,
                Data = camp,
                Detail = det,
                Created = DateTime.Now.ToUniversalTime(),
                Contact = cont,
            };

            Console.WriteLine(JsonConvert.SerializeObject(new
            {
                cmd = "sentchat",
                dataset = sendObj.Data,
                sendObj.Id,
                sendObj.TenantId,
                sendObj.Secret,
                accountId = account.AccountId,
                accountPhone = account.Phone,
                sendObj.Detail.Body,
            }));

            // SendRabbitWeb receives the numeric AccountId directly, whereas the dynamic overload
            // parses it back from the string it was given.
            SendRabbitWeb(sendObj, account.AccountId);
        }
        catch (Exception e)
        {
            Logger.Error($"⬐⬣⬠⬠⬫⬶⬃⬡⬡⬭⬷⬬⬶⬄⬣⬫⬮⬧⬦⭢⬱⬶⬧⬲⭢{1}欘欂欘{e.Message}", "【SendWebMessa");
            Logger.Error($"⬐⬣⬠⬠⬫⬶⬃⬡⬡⬭⬷⬬⬶⬄"
                + JsonConvert.SerializeObject(new
                {
                    message,
                    attachment = message.content.url,
                    stack = e.StackTrace
                }));
        }
    }
}
