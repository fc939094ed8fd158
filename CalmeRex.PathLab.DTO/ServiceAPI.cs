/*
 * API credential record holding a user ID, a key, an IPAddress with a BypassIPCheck flag, a usage
 * count and limit, a creation time and an active flag.
 */
using System;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class ServiceAPI
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public String UserID { get; set; }
        [DataMember]
        public String APIKey { get; set; }
        [DataMember]
        public String IPAddress { get; set; }
        [DataMember]
        public Boolean BypassIPCheck { get; set; }
        /// <summary>
        /// Both counters are long, and no code here compares or increments them.
        /// </summary>
        [DataMember]
        public long UsageCount { get; set; }
        [DataMember]
        public long UsageLimit { get; set; }
        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public Boolean IsActive { get; set; }
    }
}
