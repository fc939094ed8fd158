/*
 * Data contract pairing an area's numeric ID and name with a district identifier held as a string.
 */
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class Area
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string DistrictID { get; set; }
        [DataMember]
        public string AreaName { get; set; }
    }
}
