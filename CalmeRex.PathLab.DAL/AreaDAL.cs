/*
 * Reads all areas of one district from the AREAS table and returns them in an AreaResponseObject
 * with ResponseCode 0. ClassSQL.DisplayData fills a DataTable and sets IsSuccess from its row
 * count, so the check must follow that call on the same clsql instance. A district with no areas
 * ends in a CustomException, not an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CalmeRex.PathLab.DTO;

namespace CalmeRex.PathLab.DAL
{
    public class AreaDAL
    {
        ClassSQL clsql = new ClassSQL();

        public AreaResponseObject GetAreaByDistrict(int districtID)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("SELECT ID, DISTRICTID, AREANAME FROM AREAS WITH(NOLOCK) WHERE DISTRICTID=@DID", clsql.Connection);
                cmd.Parameters.AddWithValue("@DID", districtID);
                DataTable dt = clsql.DisplayData(cmd);
                if (clsql.IsSuccess)
                {
                    List<Area> areas = (from dr in dt.AsEnumerable()
                                        select new Area
                                        {
                                            // DataRow finds columns by name without regard to case
                                            // when the name is unique, so "DistrictID" matches
                                            // DISTRICTID; DistrictID stays a string while ID
                                            // becomes an int.
                                            ID = Convert.ToInt32(dr["ID"]),
                                            DistrictID = Convert.ToString(dr["DistrictID"]),
                                            AreaName = Convert.ToString(dr["AreaName"])
                                        }).ToList();

                    return new AreaResponseObject
                    {
                        ResponseCode = 0,
                        ResponseMessage = "Success",
                        AreaList = areas
                    };
                }
                else
                {
                    throw new CustomException("No data found.");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
