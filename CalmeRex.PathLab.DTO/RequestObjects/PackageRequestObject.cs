/*
 * Request carrying a Package or a list of packages. Its only constructor requires the API user,
 * key and caller IP and stores them through RequestObject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class PackageRequestObject : RequestObject
    {
        public PackageRequestObject(String apiUser, String apiKey, String ip)
            : base(apiUser, apiKey, ip)
        {

        }
        [DataMember]
        public Package Package { get; set; }
        [DataMember]
        public List<Package> Packages { get; set; }
    }
}
