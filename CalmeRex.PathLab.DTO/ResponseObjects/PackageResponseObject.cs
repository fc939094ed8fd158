/*
 * Response returning a Package or a list of packages, along with the inherited code and message.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class PackageResponseObject : ResponseObject
    {
        [DataMember]
        public Package Package { get; set; }
        [DataMember]
        public List<Package> Packages { get; set; }
    }
}
