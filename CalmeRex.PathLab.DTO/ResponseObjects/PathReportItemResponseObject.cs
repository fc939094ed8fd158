/*
 * Response returning one PathReportItem as Report or several as Reports, plus the inherited status
 * fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class PathReportItemResponseObject : ResponseObject
    {
        [DataMember]
        public PathReportItem Report { get; set; }
        [DataMember]
        public List<PathReportItem> Reports { get; set; }
    }
}
