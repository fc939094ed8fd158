/*
 * Common base of the request types, carrying the API user ID, the API key and the caller's IP
 * address.
 */
using System;
using System.Runtime.Serialization;

namespace CalmeRex.PathLab.DTO
{
    [DataContract]
    public class RequestObject
    {
        /// <summary>
        /// Leaves the credentials null. ServiceAPIRequestObject and UserRequestObject are built
        /// only through this constructor.
        /// </summary>
        public RequestObject()
        {

        }
        public RequestObject(String apiUser, String apiKey, String ip)
        {
            APIUserID = apiUser;
            APIKey = apiKey;
            IPAddress = ip;
        }

        [DataMember]
        public string APIUserID { get; set; }
        [DataMember]
        public string APIKey { get; set; }
        [DataMember]
        public string IPAddress { get; set; }
    }
}
