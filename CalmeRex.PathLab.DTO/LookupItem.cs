/*
 * Serializable lookup-table entry with a code and description under the string LutID, default and
 * visibility flags, an Ordering number and a DateTime creation time. Lists of these are returned
 * through ResponseObject.LookupItems.
 */
using System;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class LookupItem
    {
        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public string LutID { get; set; }
        [DataMember]
        public string LutCode { get; set; }
        [DataMember]
        public string LutDescription { get; set; }
        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public bool IsDefault { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }
        [DataMember]
        public int Ordering { get; set; }
    }
}
