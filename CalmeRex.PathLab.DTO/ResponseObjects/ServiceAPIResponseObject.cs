/*
 * Response returning a ServiceAPI record with an IsValidCall flag.
 */
using System;

namespace CalmeRex.PathLab.DTO
{
    public class ServiceAPIResponseObject : ResponseObject
    {
        public Boolean IsValidCall { get; set; }
        public ServiceAPI ServiceAPI { get; set; }
        public ServiceAPIResponseObject() { }
    }
}
