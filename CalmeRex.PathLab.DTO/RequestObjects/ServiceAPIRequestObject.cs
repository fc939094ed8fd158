/*
 * Request carrying a ServiceAPI record and an IsValidCall flag.
 */
using System;

namespace CalmeRex.PathLab.DTO
{
    public class ServiceAPIRequestObject : RequestObject
    {
        public Boolean IsValidCall { get; set; }
        public ServiceAPI ServiceAPI { get; set; }
    }
}
