/*
 * Request carrying one PathReportItem as Report or several as Reports. The constructor passes the
 * API user, key and caller IP straight to the RequestObject base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class PathReportItemRequestObject : RequestObject
    {
        public PathReportItemRequestObject(String apiUser, String apiKey, String ip)
            : base(apiUser, apiKey, ip)
        {

        }
        [DataMember]
        public PathReportItem Report { get; set; }
        [DataMember]
        public List<PathReportItem> Reports { get; set; }
    }
}
