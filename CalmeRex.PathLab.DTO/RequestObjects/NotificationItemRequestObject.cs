/*
 * Request for notification operations that holds a single NotificationItem or a list. Its only
 * constructor hands the API user, key and caller IP to RequestObject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class NotificationItemRequestObject : RequestObject
    {
        public NotificationItemRequestObject(String apiUser, String apiKey, String ip)
            : base(apiUser, apiKey, ip)
        {

        }
        [DataMember]
        public NotificationItem Notification { get; set; }
        [DataMember]
        public List<NotificationItem> Notifications { get; set; }
    }
}
