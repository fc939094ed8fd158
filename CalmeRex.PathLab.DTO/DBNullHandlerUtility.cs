/*
 * Reads typed columns from a SqlDataReader and replaces database NULL with a fallback value. Each
 * method checks IsDBNull at the given ordinal before it calls the matching typed getter.
 */
using System;
using System.Data.SqlClient;

namespace CalmeRex.PathLab.DTO
{
    public static class DBNullHandlerUtility
    {
        public static string GetSafeString(SqlDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal))
            {
                return reader.GetString(ordinal);
            }
            // A NULL column and a stored empty string both come back as string.Empty.
            return string.Empty;
        }

        public static byte GetSafeByte(SqlDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal))
            {
                return reader.GetByte(ordinal);
            }
            return 0;
        }

        public static Int16 GetSafeInt16(SqlDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal))
            {
                return reader.GetInt16(ordinal);
            }
            return 0;
        }

        /// <summary>
        /// NULL yields 0, so a stored 0 and a NULL cannot be told apart. The column must really be
        /// int, because GetInt32 does not convert other types.
        /// </summary>
        public static Int32 GetSafeInt32(SqlDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal))
            {
                return reader.GetInt32(ordinal);
            }
            return 0;
        }

        public static Int64 GetSafeInt64(SqlDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal))
            {
                return reader.GetInt64(ordinal);
            }
            return 0;
        }

        public static DateTime? GetSafeDateTime(SqlDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal))
            {
                return reader.GetDateTime(ordinal);
            }
            // Unlike the numeric getters, this one keeps NULL visible by returning a null
            // DateTime?.
            return null;
        }
    }
}
