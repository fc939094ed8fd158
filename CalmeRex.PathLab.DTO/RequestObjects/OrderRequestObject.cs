/*
 * Request holding one Order or a list of orders. Its only constructor forwards the API user, key
 * and caller IP to RequestObject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class OrderRequestObject : RequestObject
    {
        public OrderRequestObject(String apiUser, String apiKey, String ip)
            : base(apiUser, apiKey, ip)
        {

        }

        [DataMember]
        public Order Order { get; set; }

        [DataMember]
        public List<Order> Orders { get; set; }
    }
}
