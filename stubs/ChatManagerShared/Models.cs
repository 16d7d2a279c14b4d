// Stand-in for the host program's shared library (ChatManagerShared): the account and the CRM's
// message shapes, with the members the plug-in uses.
namespace ChatManagerShared;

public class Account
{
    public long Id { get; set; }
    public string Name { get; set; }
    public long AccountId { get; set; }
    public string Phone { get; set; }
    public string PhoneNormal { get; set; }
    public int BotActive { get; set; }
    public string BotName { get; set; }
    public string BotEngine { get; set; }
    public string BotEndpoint { get; set; }
    public string BotChannel { get; set; }
    public string BotUsername { get; set; }
    public string BotPassword { get; set; }
    public string BotOptions { get; set; }
    public string Channel { get; set; }
}

public class Campaign
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Desc { get; set; }
    public int Status { get; set; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public long ChannelId { get; set; }
    public string ChannelNm { get; set; }
    public string AccountIds { get; set; }
    public string ListIds { get; set; }
    public string Tags { get; set; }
    public string Subject { get; set; }
    public int ShortLink { get; set; }
    public int BodyType { get; set; }
    public string Body { get; set; }
    public string BodyText { get; set; }
    public string BodyHtml { get; set; }
    public string Attachment { get; set; }
    public object DataExcel { get; set; }
    public string DataLookupBy { get; set; }
    public string ColumnExcel { get; set; }
}

public class CampaignResult
{
    public long Id { get; set; }
    public long CampaignId { get; set; }
    public long ContactId { get; set; }
    public string Subject { get; set; }
    public int BodyType { get; set; }
    public string Body { get; set; }
    public int Status { get; set; }
    public string Tags { get; set; }
    public int IsRead { get; set; }
    public DateTime? ReadDate { get; set; }
    public DateTime Created { get; set; }
    public DateTime? Sent { get; set; }
    public DateTime Up { get; set; }
    public long ProcessBy { get; set; }
    public string Note { get; set; }
}

public class CampaignContact
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public string ExtId { get; set; }
    public string Username { get; set; }
    public string AccesHash { get; set; }
}

public class RabbitMsg
{
    public long Id { get; set; }
    public long TenantId { get; set; }
    public string Secret { get; set; }
    public string Cmd { get; set; }
    public string Source { get; set; }
    public string SenderId { get; set; }
    public string SenderName { get; set; }
    public string ToId { get; set; }
    public string CvrId { get; set; }
    public string ToName { get; set; }
    public Campaign Data { get; set; }
    public CampaignResult Detail { get; set; }
    public DateTime Created { get; set; }
    public CampaignContact Contact { get; set; }
}
