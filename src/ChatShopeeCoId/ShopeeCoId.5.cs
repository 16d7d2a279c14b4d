using System.IO.Compression;
using ChatManagerShared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriorityQueues;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Serilog;
using Serilog.Events;
using SixLabors.ImageSharp;
using WebSocket4Net.Local;
using static ChatManagerShared.SqlHelper;
using static ChatManagerShared.UtilityFunctions;
using static ChatManagerShared.ChatPlatformStatus;
using static ChatManagerShared.CacheHelper;
using static ChatManagerShared.ConfigHelper;
using ChatMessage = ChatManagerShared.ChatMessage;
using Websocket.Client;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Reactive.Linq;

namespace ChatShopeeCoId
{
	public partial class ShopeeCoId
	{
		private async Task SendMediaMessage(string tipe, string to, dynamic media, string caption, long campaignId, long campaignResultId, long? accountId)
		{
			switch (tipe)
			{
				case MessageType._IMAGE:
					await SendMessageMediaPostAPI(long.Parse(to), media, campaignId, campaignResultId, Convert.ToInt64(accountId)); // send media
					break;
				case MessageType._IMAGEWITHTEXT:
					await SendMessageImagePostAPI(long.Parse(to), media, caption, campaignId, campaignResultId, Convert.ToInt64(accountId)); // send image with caption
					break;
				default:
					break;
			}
		}
    }
}
