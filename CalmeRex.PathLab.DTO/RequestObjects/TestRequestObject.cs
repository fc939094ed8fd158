/*
 * Request carrying one Test or a list of tests. Its constructor forwards the API user, key and
 * caller IP to RequestObject.
 */
using System;
using System.Collections.Generic;

namespace CalmeRex.PathLab.DTO
{
    public class TestRequestObject : RequestObject
    {
        public TestRequestObject(String apiUser, String apiKey, String ip) : base(apiUser, apiKey, ip)
        {

        }
        public Test Test { get; set; }
        public List<Test> Tests { get; set; }
    }
}
