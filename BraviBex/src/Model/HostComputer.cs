/*
 * Shape of one host computer record with hostname, MAC address, number, name and state. The group,
 * icon, creator and modifier ids are nullable, and the created and modified times are stored as
 * strings.
 */
namespace BraviBex.Model
{
    public class HostComputer
    {
        public string hostname { get; set; }
        public string macAddress { get; set; }
        public int number { get; set; }
        public string name { get; set; }
        public int? hostGroupId { get; set; }
        public int state { get; set; }
        public int? iconId { get; set; }
        public bool isDeleted { get; set; }
        public int? modifiedById { get; set; }
        public string modifiedTime { get; set; }
        public int? createdById { get; set; }
        public string createdTime { get; set; }
        public int id { get; set; }
    }
}
