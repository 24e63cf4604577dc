/*
 * Shape of one guest session record. guest_id is nullable, the start and stop dates are strings,
 * and flags such as normal_stop are ints.
 */
namespace BraviBex.Model
{
    public class GuestSessionsResponse
    {
        public int id { get; set; }
        public int? guest_id { get; set; }
        public string date_start { get; set; }
        public string date_stop { get; set; }
        public string UUID { get; set; }
        public int normal_stop { get; set; }
        public int expand { get; set; }
        public int create_by_rezerv { get; set; }
        public int packet { get; set; }
    }
}
