/*
 * Record of one uploaded report file, holding its FilePath, the Order it belongs to and the upload
 * time as a string.
 */
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class PathReportItem
    {
        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public string FilePath { get; set; }
        [DataMember]
        public Order Order { get; set; }
        [DataMember]
        public string UploadedOn { get; set; }
    }
}
