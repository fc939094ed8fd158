/*
 * Request carrying one Area or a list of areas, plus the credentials and caller IP passed to the
 * base class.
 */
using System;
using System.Collections.Generic;

namespace CalmeRex.PathLab.DTO
{
    public class AreaRequestObject : RequestObject
    {
        public AreaRequestObject(String apiUser, String apiKey, String ip) : base(apiUser, apiKey, ip)
        {

        }
        public Area Area { get; set; }
        public List<Area> AreaList { get; set; }
  }
}
