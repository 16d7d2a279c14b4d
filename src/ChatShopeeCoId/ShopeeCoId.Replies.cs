/*
 * Outbound chat messages are read from a per-account RabbitMQ queue and sent to the Shopee chat
 * API. The consumer only parses each delivery into an in-memory queue, and a timer handler later
 * drains that queue and sends each message as text, image, or an image followed by text. Every
 * message send goes through PostMessageAPI, which adds a ShopeePsnRbt entry to ListPsnRbt before
 * posting. All HTTP calls share one static client and carry Session.p_token as a bearer token.
 */
using System.IO.Compression;
using ChatManagerShared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Serilog;
using Serilog.Events;
using SixLabors.ImageSharp;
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
		/// <summary>
		/// Any type other than the two image cases does nothing. A null accountId goes to the
		/// object overload of Convert.ToInt64, which turns it into 0.
		/// </summary>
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

		/// <summary>
		/// Buffers messages between the RabbitMQ delivery callback and the timer handler, which run
		/// on different threads, so a concurrent queue is used.
		/// </summary>
		private readonly System.Collections.Concurrent.ConcurrentQueue<RabbitMsg> antrian = new();
		private static readonly HttpClient http = new();

		private void ConsumeRabbit()
		{
			// The queue name is the configured account queue name, a dot, and this account's Id.
			var queue = ChatM.Queue_Account + "." + account.Id;
			rabbitConnection = RabbitFactory().CreateConnection();
			var channel = rabbitConnection.CreateModel();
			channel.QueueDeclare(queue, durable: true, exclusive: false, autoDelete: false, arguments: RabbitArgs());
			var consumer = new EventingBasicConsumer(channel);
			consumer.Received += (_, ea) =>
			{
				try
				{
					// A body that fails to parse is logged and dropped. Because deliveries are
					// auto-acknowledged, it is not redelivered.
					antrian.Enqueue(JsonConvert.DeserializeObject<RabbitMsg>(System.Text.Encoding.UTF8.GetString(ea.Body.ToArray())));
				}
				catch (Exception ex)
				{
					Logger.Error($"ConsumeRabbit {queue}: {ex.Message}");
				}
			};
			// With autoAck the broker removes each message on delivery, so anything still in
			// antrian when the process stops is not delivered again.
			channel.BasicConsume(queue, autoAck: true, consumer);
		}

		private async Task OnTimerAntrian(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Messages are sent one at a time until the queue is empty, so a slow send delays
			// every message after it.
			while (antrian.TryDequeue(out var msg))
			{
				var media = msg.Data?.Attachment;
				var caption = msg.Detail?.Body;
				try
				{
					// With no attachment, the message is sent as text. With an attachment and an
					// empty caption, only the image is sent. With both, the image is sent first
					// and then the caption.
					if (string.IsNullOrEmpty(media))
						await SendMessageTextPostAPI(long.Parse(msg.ToId), caption, msg.Data.Id, msg.Detail.Id, account.AccountId);
					else
						await SendMediaMessage(string.IsNullOrEmpty(caption) ? MessageType._IMAGE : MessageType._IMAGEWITHTEXT, msg.ToId, media, caption, msg.Data.Id, msg.Detail.Id, account.AccountId);
				}
				catch (Exception ex)
				{
					Logger.Error($"OnTimerAntrian {msg.Id}: {ex.Message}");
					// The flag marks a text message, and the payload is then the caption;
					// otherwise the payload is the attachment URL. A missing Data gives id 0.
					await SendMsgRabbit(msg.Data?.Id ?? 0, ex.Message, string.IsNullOrEmpty(media), string.IsNullOrEmpty(media) ? caption : media, account.AccountId, msg.ToId);
				}
			}
		}

		private async Task SendMessageTextPostAPI(long to, string text, long campaignId, long campaignResultId, long accountId)
		{
			var sent = await PostMessageAPI<ShopeeRsSendText>(campaignId, new ShopeeMsgText
			{
				request_id = Guid.NewGuid().ToString(),
				to_id = to,
				type = "text",
				content = new ShopeeMsgContentText { text = text },
				chat_send_option = new ShopeeMsgSendOption(),
				re_policy = new ShopeeMsgPolicy(),
			});
			Logger.Information("Sent text {Id} to {To} for campaign {CampaignId} result {CampaignResultId} of {AccountId}", sent.id, to, campaignId, campaignResultId, accountId);
		}

		private async Task SendMessageMediaPostAPI(long to, dynamic media, long campaignId, long campaignResultId, long accountId)
		{
			// media must be a URL string. The whole file is downloaded, and only its dimensions
			// are read for the message content.
			byte[] bytes = await http.GetByteArrayAsync((string)media);
			var info = Image.Identify(bytes);
			// The raw bytes are uploaded first, because the message has to reference the returned
			// url, hash, thumbnail and file server id.
			var upload = await PostAPI<ShopeeRsUploadImage>("/images", new ByteArrayContent(bytes));
			var sent = await PostMessageAPI<ShopeeRsSendImage>(campaignId, new ShopeeMsgImage
			{
				request_id = Guid.NewGuid().ToString(),
				to_id = to,
				type = "image",
				content = new ShopeeMsgContentImage
				{
					width = info.Width,
					height = info.Height,
					url_hash = upload.url_hash,
					url = upload.url,
					thumb_url = upload.thumbnail,
					thumb_width = upload.thumb_width,
					thumb_height = upload.thumb_height,
					file_server_id = upload.file_server_id,
				},
				chat_send_option = new ShopeeMsgSendOption(),
				re_policy = new ShopeeMsgPolicy(),
			});
			Logger.Information("Sent image {Id} to {To} for campaign {CampaignId} result {CampaignResultId} of {AccountId}", sent.id, to, campaignId, campaignResultId, accountId);
		}

		private async Task SendMessageImagePostAPI(long to, dynamic media, string caption, long campaignId, long campaignResultId, long accountId)
		{
			// If the image fails, the caption is not sent. If the caption fails after the image
			// succeeds, the whole message is reported as failed even though the image was
			// delivered.
			await SendMessageMediaPostAPI(to, media, campaignId, campaignResultId, accountId);
			await SendMessageTextPostAPI(to, caption, campaignId, campaignResultId, accountId);
		}

		/// <summary>
		/// Sends a message and remembers it so that its echo is reported with the CRM's id. It is
		/// remembered first, as the echo may come over the socket before the answer does.
		/// </summary>
		private async Task<T> PostMessageAPI<T>(long campaignId, object message)
		{
			var rabbit = new ShopeePsnRbt { IdAgent = Session.user.id, IdPesan = campaignId, dariCRM = true };
			ListPsnRbt.Add(rabbit);
			try
			{
				return await PostAPI<T>("/messages", AsJson(message));
			}
			catch
			{
				// Removing the entry means a failed post leaves nothing waiting for an echo that
				// will not arrive.
				ListPsnRbt.Remove(rabbit);
				throw;
			}
		}

		private static async Task<T> PostAPI<T>(string path, HttpContent content)
		{
			using var request = new HttpRequestMessage(HttpMethod.Post, ChatM.Cfg.Shopee_ApiUrl + path) { Content = content };
			request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Session.p_token);
			using var response = await http.SendAsync(request);
			// A non-success status throws here, and the error reaches OnTimerAntrian's catch.
			response.EnsureSuccessStatusCode();
			return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
		}

		private static StringContent AsJson(object body) => new(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
    }
}
