/*
 * Response returning one Area or a list, alongside the inherited code, message and lookup items.
 */
using System.Collections.Generic;

namespace CalmeRex.PathLab.DTO
{
    public class AreaResponseObject : ResponseObject
    {
        public Area Area { get; set; }
        public List<Area> AreaList { get; set; }
        public AreaResponseObject()
        {

        }
    }
}
