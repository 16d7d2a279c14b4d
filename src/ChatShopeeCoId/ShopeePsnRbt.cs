namespace ChatShopeeCoId
{
    /// <summary>
    /// A message sent for the CRM whose echo is still awaited: the echo's from_id, the CRM's id of
    /// the message.
    /// </summary>
    public class ShopeePsnRbt
    {
        public long IdAgent { get; set; }
        public long IdPesan { get; set; }
        public bool dariCRM { get; set; }
    }
}
