/*
 * Data contract for a message tied to a name and a mobile number, with CreatedOn held as text
 * rather than a DateTime.
 */
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class NotificationItem
    {
        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Mobile { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string CreatedOn { get; set; }
    }
}
