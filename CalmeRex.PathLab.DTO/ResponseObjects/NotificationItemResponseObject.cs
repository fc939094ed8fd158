/*
 * Response returning one NotificationItem or a list, in addition to the ResponseCode,
 * ResponseMessage and LookupItems it inherits.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class NotificationItemResponseObject : ResponseObject
    {
        [DataMember]
        public NotificationItem Notification { get; set; }
        [DataMember]
        public List<NotificationItem> Notifications { get; set; }
    }
}
