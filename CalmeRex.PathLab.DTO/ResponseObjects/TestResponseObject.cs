/*
 * Response returning one Test or a list of tests, with the inherited status fields.
 */
using System.Collections.Generic;

namespace CalmeRex.PathLab.DTO
{
    public class TestResponseObject : ResponseObject
    {
        public Test Test { get; set; }
        public List<Test> Tests { get; set; }
        public TestResponseObject() { }
    }
}
