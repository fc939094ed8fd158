/*
 * Base response with ResponseCode, ResponseMessage and LookupItems. A new instance starts with
 * code 0 and a null message and list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class ResponseObject
    {
        public ResponseObject()
        {

        }
        [DataMember]
        public int ResponseCode { get; set; }
        [DataMember]
        public string ResponseMessage { get; set; }
        [DataMember]
        public List<LookupItem> LookupItems { get; set; }
    }
}
