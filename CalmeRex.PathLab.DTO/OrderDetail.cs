/*
 * One order line holding a Package reference, a Test reference, an IsPackage flag and the line's
 * own Amount.
 */
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class OrderDetail
    {
        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public Package Package { get; set; }
        [DataMember]
        public Test Test { get; set; }
        [DataMember]
        public bool IsPackage { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
    }
}
