/*
 * Shape of one active user session record. Times are kept as strings, while the span, billed,
 * pending and pause amounts are doubles. createdById is nullable, and the other ids are plain
 * ints.
 */
namespace BraviBex.Model
{
    public class UserSessionsActive
    {
        public int id { get; set; }
        public int? createdById { get; set; }
        public string createdTime { get; set; }
        public int userId { get; set; }
        public int hostId { get; set; }
        public int state { get; set; }
        public double span { get; set; }
        public double billedSpan { get; set; }
        public string pendTime { get; set; }
        public double pendSpan { get; set; }
        public string endTime { get; set; }
        public int slot { get; set; }
        public double pendSpanTotal { get; set; }
        public double pauseSpan { get; set; }
        public double pauseSpanTotal { get; set; }
    }
}
