// SqlServer: a stand-in for SQL Server, which can't be had here. It is not SQL Server.
// It listens on 127.0.0.1, speaks the part of TDS 7.4 that Mono's System.Data.SqlClient uses, accepts any login,
// and hands the SQL, put from T-SQL into SQLite's dialect, to one in-memory SQLite database (Mono.Data.Sqlite).
// Stored procedures and table types from the scripts are kept here and run statement by statement.
// Usage: mono SqlServer.exe PORT schema.sql [data.sql ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace CalmeRex.PathLab.Stubs
{
    public class Program
    {
        /// <summary>
        /// All clients share this one in-memory database, so no data outlives the process, unlike
        /// SQL Server, which keeps it on disk.
        /// </summary>
        static readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        static readonly Dictionary<string, Procedure> procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, List<string[]>> tableTypes = new Dictionary<string, List<string[]>>(StringComparer.OrdinalIgnoreCase);
        static readonly byte[] collation = { 0x09, 0x04, 0xd0, 0x00, 0x34 };

        class Procedure
        {
            public List<string[]> Parameters = new List<string[]>(); // name, type, "OUTPUT" or ""
            public List<string> Statements;
        }

        class TypeInfo
        {
            public byte Type;
            public int Length;
            public byte Scale;
            public byte[] Raw;
            public List<TypeInfo> Columns;
        }

        public static void Main(string[] args)
        {
            db.Open();
            foreach (string script in args.Skip(1))
            {
                foreach (string batch in Regex.Split(File.ReadAllText(script), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length > 0)
                    {
                        Define(batch);
                    }
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SqlServer stand-in listening on 127.0.0.1," + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                // Each client gets its own thread, but requests then run one at a time under
                // lock(db), unlike SQL Server, which runs sessions concurrently.
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        // A script batch: a procedure or a table type is kept, anything else runs in SQLite.
        static void Define(string batch)
        {
            Match proc = Regex.Match(batch, @"^\s*CREATE\s+PROC(?:EDURE)?\s+(\w+)(.*?)\bAS\s+BEGIN\b(.*)\bEND\s*;?\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            Match type = Regex.Match(batch, @"^\s*CREATE\s+TYPE\s+(\w+)\s+AS\s+TABLE\s*\((.*)\)\s*;?\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (proc.Success)
            {
                Procedure p = new Procedure { Statements = SplitStatements(proc.Groups[3].Value) };
                foreach (Match m in Regex.Matches(proc.Groups[2].Value, @"@(\w+)\s+(\w+(?:\s*\([^)]*\))?)(?:\s+READONLY)?(\s+OUT(?:PUT)?)?", RegexOptions.IgnoreCase))
                {
                    p.Parameters.Add(new[] { m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Success ? "OUTPUT" : "" });
                }
                procedures[proc.Groups[1].Value] = p;
            }
            else if (type.Success)
            {
                tableTypes[type.Groups[1].Value] = Regex.Matches(type.Groups[2].Value, @"(\w+)\s+(\w+(?:\s*\([^)]*\))?)").Cast<Match>()
                    .Select(m => new[] { m.Groups[1].Value, m.Groups[2].Value }).ToList();
            }
            else
            {
                foreach (string statement in SplitStatements(batch))
                {
                    Run(statement, new Dictionary<string, object>());
                }
            }
        }

        static List<string> SplitStatements(string sql)
        {
            return Regex.Split(sql, @";(?=(?:[^']*'[^']*')*[^']*$)").Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        // T-SQL into SQLite's dialect, for the parts that the project's SQL uses.
        static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(?:BIG)?INT\s+IDENTITY\s*\([^)]*\)(?:\s+NOT\s+NULL)?\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
            // Unlike SQL Server's SCOPE_IDENTITY, which is limited to the current scope,
            // last_insert_rowid gives the last row inserted on the single shared connection,
            // whichever client inserted it.
            sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
            // RANDOM() gives an integer, unlike NEWID, which gives a uniqueidentifier; it works
            // for ORDER BY NEWID() but not where a GUID value is read.
            sql = Regex.Replace(sql, @"\bNEWID\s*\(\s*\)", "RANDOM()", RegexOptions.IgnoreCase);
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s+(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // TOP is rewritten only at the very start of a statement, unlike SQL Server, which
            // also takes it in subqueries.
            return top.Success ? "SELECT " + top.Groups[2].Value + " LIMIT " + top.Groups[1].Value : sql;
        }

        class Result
        {
            public List<string> Names = new List<string>();
            public List<string> Types = new List<string>();
            public List<object[]> Rows = new List<object[]>();
            public long Count;
        }

        static Result Run(string sql, Dictionary<string, object> variables)
        {
            using (SqliteCommand cmd = new SqliteCommand(Translate(sql), db))
            {
                foreach (KeyValuePair<string, object> v in variables)
                {
                    cmd.Parameters.AddWithValue("@" + v.Key, ToSqlite(v.Value));
                }
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    Result result = new Result();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        result.Names.Add(reader.GetName(i));
                        result.Types.Add(reader.GetDataTypeName(i).ToUpperInvariant());
                    }
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        result.Rows.Add(row);
                    }
                    result.Count = reader.FieldCount > 0 ? result.Rows.Count : reader.RecordsAffected;
                    for (int i = 0; i < result.Types.Count; i++)
                    {
                        result.Types[i] = TdsType(result.Types[i], result.Rows.Select(r => r[i]).FirstOrDefault(o => !(o is DBNull)));
                    }
                    return result;
                }
            }
        }

        static object ToSqlite(object value)
        {
            if (value is bool) return (bool)value ? 1L : 0L;
            // Decimals become doubles here, unlike SQL Server, which keeps decimal values exact.
            if (value is decimal) return (double)(decimal)value;
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return value ?? DBNull.Value;
        }

        // The result type of a column: from its declared type, or from its value where it has none.
        static string TdsType(string declared, object value)
        {
            if (declared.Contains("BIGINT")) return "bigint";
            if (declared.Contains("INT")) return "int";
            if (declared.Contains("BIT")) return "bit";
            if (declared.Contains("DECIMAL") || declared.Contains("NUMERIC") || declared.Contains("MONEY")) return "decimal";
            if (declared.Contains("DATE") || declared.Contains("TIME")) return "datetime";
            if (declared.Contains("FLOAT") || declared.Contains("REAL") || declared.Contains("DOUBLE")) return "float";
            if (declared.Length > 0) return "nvarchar";
            if (value is long || value is int) return "bigint";
            if (value is double) return "float";
            return "nvarchar";
        }

        static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                        if (type == 0x12)
                        {
                            w.Write(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xff,
                                0x0f, 0x00, 0x07, 0xd0, 0x00, 0x00, 0x02, 0x00, 0x00 });
                        }
                        else if (type == 0x10)
                        {
                            Login(w);
                        }
                        else if (type == 0x01 || type == 0x03)
                        {
                            lock (db)
                            {
                                Request(type, message, w);
                            }
                        }
                        else if (type == 0x06)
                        {
                            Done(w, 0xfd, 0x20, 0);
                        }
                        else
                        {
                            return;
                        }
                        WriteMessage(stream, reply.ToArray());
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFull(stream, header, 8)) return null;
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFull(stream, data, data.Length)) return null;
                message.Write(data, 0, data.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        static bool ReadFull(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0) return false;
            }
            return true;
        }

        static void WriteMessage(Stream stream, byte[] data)
        {
            byte packet = 1;
            for (int offset = 0; offset < data.Length || offset == 0; offset += 4088)
            {
                int length = Math.Min(4088, data.Length - offset);
                bool last = offset + length >= data.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 }, 0, 8);
                stream.Write(data, offset, length);
                if (last) break;
            }
        }

        /// <summary>
        /// Any login is accepted without checking the name or password, unlike SQL Server.
        /// </summary>
        static void Login(BinaryWriter w)
        {
            byte[] token = Token(t => { t.Write((byte)0x01); BVarChar(t, "PathLab"); BVarChar(t, "master"); });
            w.Write((byte)0xe3); w.Write((ushort)token.Length); w.Write(token);
            token = Token(t => { t.Write((byte)0x07); t.Write((byte)5); t.Write(collation); t.Write((byte)0); });
            w.Write((byte)0xe3); w.Write((ushort)token.Length); w.Write(token);
            token = Token(t => { t.Write((byte)0x01); t.Write(new byte[] { 0x74, 0, 0, 0x04 }); BVarChar(t, "SqlServer stand-in"); t.Write(new byte[] { 0x0f, 0, 0x07, 0xd0 }); });
            w.Write((byte)0xad); w.Write((ushort)token.Length); w.Write(token);
            Done(w, 0xfd, 0, 0);
        }

        static byte[] Token(Action<BinaryWriter> write)
        {
            MemoryStream m = new MemoryStream();
            write(new BinaryWriter(m, Encoding.Unicode));
            return m.ToArray();
        }

        static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        static void Done(BinaryWriter w, byte token, ushort status, long count)
        {
            w.Write(token); w.Write(status); w.Write((ushort)0); w.Write(count);
        }

        // A SQL batch, sp_executesql or a stored procedure.
        static void Request(byte type, byte[] message, BinaryWriter w)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            r.ReadBytes(r.ReadInt32() - 4);
            try
            {
                if (type == 0x01)
                {
                    RunStatements(Encoding.Unicode.GetString(r.ReadBytes(message.Length - (int)r.BaseStream.Position)), new Dictionary<string, object>(), w);
                    return;
                }
                ushort nameLength = r.ReadUInt16();
                string name = nameLength == 0xffff ? "#" + r.ReadUInt16() : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
                r.ReadUInt16();
                List<object[]> parameters = new List<object[]>(); // name, status, type, value
                while (r.BaseStream.Position < message.Length)
                {
                    string parameter = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2)).TrimStart('@');
                    byte status = r.ReadByte();
                    TypeInfo info = ReadTypeInfo(r);
                    parameters.Add(new object[] { parameter, status, info, ReadValue(r, info) });
                }
                if (name == "#10")
                {
                    RunStatements((string)parameters[0][3], parameters.Skip(2).ToDictionary(p => (string)p[0], p => p[3], StringComparer.OrdinalIgnoreCase), w);
                }
                else
                {
                    RunProcedure(name, parameters, w);
                }
            }
            catch (Exception ex)
            {
                byte[] token = Token(t =>
                {
                    t.Write(50000); t.Write((byte)1); t.Write((byte)16);
                    t.Write((ushort)ex.Message.Length); t.Write(Encoding.Unicode.GetBytes(ex.Message));
                    BVarChar(t, "SqlServer"); BVarChar(t, ""); t.Write(1);
                });
                w.Write((byte)0xaa); w.Write((ushort)token.Length); w.Write(token);
                Done(w, 0xfd, 0x02, 0);
            }
        }

        static void RunStatements(string sql, Dictionary<string, object> variables, BinaryWriter w)
        {
            List<string> statements = SplitStatements(sql);
            MemoryStream tokens = new MemoryStream();
            BinaryWriter t = new BinaryWriter(tokens, Encoding.Unicode);
            for (int i = 0; i < statements.Count; i++)
            {
                Result result = Run(statements[i], variables);
                WriteResult(t, result);
                Done(t, 0xfd, (ushort)(i < statements.Count - 1 ? 0x11 : 0x10), result.Count);
            }
            w.Write(tokens.ToArray());
        }

        static void RunProcedure(string name, List<object[]> parameters, BinaryWriter w)
        {
            Procedure procedure;
            if (!procedures.TryGetValue(name, out procedure))
            {
                throw new Exception("Could not find stored procedure '" + name + "'.");
            }
            Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string[] declared in procedure.Parameters)
            {
                object[] given = parameters.FirstOrDefault(p => string.Equals((string)p[0], declared[0], StringComparison.OrdinalIgnoreCase));
                object value = given == null ? null : given[3];
                if (value is List<object[]>)
                {
                    tables[declared[0]] = LoadTable(declared[0], declared[1], (List<object[]>)value);
                }
                else
                {
                    variables[declared[0]] = value;
                }
            }
            MemoryStream tokens = new MemoryStream();
            BinaryWriter t = new BinaryWriter(tokens, Encoding.Unicode);
            foreach (string body in procedure.Statements)
            {
                string statement = tables.Aggregate(body, (s, table) => Regex.Replace(s, "@" + table.Key + @"\b", table.Value, RegexOptions.IgnoreCase));
                Match declare = Regex.Match(statement, @"^DECLARE\s+@(\w+)", RegexOptions.IgnoreCase);
                Match set = Regex.Match(statement, @"^SET\s+@(\w+)\s*=\s*(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (declare.Success)
                {
                    // Any initializer is dropped and the variable starts as null, unlike SQL
                    // Server, where DECLARE @x INT = 5 sets it to 5.
                    variables[declare.Groups[1].Value] = null;
                }
                else if (set.Success)
                {
                    object value = Run("SELECT " + set.Groups[2].Value, variables).Rows[0][0];
                    variables[set.Groups[1].Value] = value is DBNull ? null : value;
                }
                else
                {
                    Result result = Run(statement, variables);
                    WriteResult(t, result);
                    Done(t, 0xff, 0x11, result.Count);
                }
            }
            t.Write((byte)0x79); t.Write(0);
            for (int i = 0; i < parameters.Count; i++)
            {
                if (((byte)parameters[i][1] & 0x01) == 0) continue;
                TypeInfo info = (TypeInfo)parameters[i][2];
                t.Write((byte)0xac); t.Write((ushort)i); BVarChar(t, "@" + parameters[i][0]); t.Write((byte)0x01);
                t.Write(0); t.Write((ushort)0x0001); t.Write(info.Raw);
                object value;
                variables.TryGetValue((string)parameters[i][0], out value);
                WriteValue(t, info.Type == 0x26 ? (info.Length == 8 ? "bigint" : "int") : info.Type == 0xa7 ? "varchar" : "nvarchar", value);
            }
            Done(t, 0xfe, 0, 0);
            w.Write(tokens.ToArray());
        }

        // A table-valued parameter as a temporary table, its values converted to the table type's column types.
        static string LoadTable(string name, string typeName, List<object[]> rows)
        {
            List<string[]> columns = tableTypes[typeName];
            string table = "temp.TVP_" + name;
            Run("DROP TABLE IF EXISTS " + table, new Dictionary<string, object>());
            Run("CREATE TABLE " + table + "(" + string.Join(", ", columns.Select(c => c[0] + " " + c[1])) + ")", new Dictionary<string, object>());
            string insert = "INSERT INTO " + table + " VALUES(" + string.Join(", ", columns.Select((c, i) => "@P" + i)) + ")";
            foreach (object[] row in rows)
            {
                Run(insert, columns.Select((c, i) => new { Key = "P" + i, Value = ToColumnType(row[i], c[1].ToUpperInvariant()) }).ToDictionary(p => p.Key, p => p.Value));
            }
            return table;
        }

        static object ToColumnType(object value, string type)
        {
            string s = value as string;
            if (s == null) return value;
            if (type.Contains("BIT")) return s == "1" || s.Equals("True", StringComparison.OrdinalIgnoreCase) ? 1L : 0L;
            if (type.Contains("INT")) return long.Parse(s, CultureInfo.InvariantCulture);
            if (type.Contains("DECIMAL") || type.Contains("NUMERIC") || type.Contains("FLOAT") || type.Contains("MONEY")) return double.Parse(s, CultureInfo.InvariantCulture);
            return s;
        }

        static TypeInfo ReadTypeInfo(BinaryReader r)
        {
            long start = r.BaseStream.Position;
            TypeInfo info = new TypeInfo { Type = r.ReadByte() };
            switch (info.Type)
            {
                case 0x26: case 0x68: case 0x6d: case 0x6f:
                    info.Length = r.ReadByte();
                    break;
                case 0x6a: case 0x6c:
                    info.Length = r.ReadByte(); r.ReadByte(); info.Scale = r.ReadByte();
                    break;
                case 0xe7: case 0xa7: case 0xef: case 0xaf:
                    info.Length = r.ReadUInt16(); r.ReadBytes(5);
                    break;
                case 0xf3:
                    r.ReadBytes(3);
                    info.Columns = new List<TypeInfo>();
                    for (int n = r.ReadUInt16(), i = 0; i < n; i++)
                    {
                        r.ReadBytes(6);
                        info.Columns.Add(ReadTypeInfo(r));
                        r.ReadBytes(r.ReadByte() * 2);
                    }
                    r.ReadByte();
                    break;
                default:
                    throw new NotSupportedException("Parameter type 0x" + info.Type.ToString("x2") + " is not supported.");
            }
            long end = r.BaseStream.Position;
            r.BaseStream.Position = start;
            info.Raw = r.ReadBytes((int)(end - start));
            return info;
        }

        static object ReadValue(BinaryReader r, TypeInfo info)
        {
            if (info.Type == 0xf3)
            {
                List<object[]> rows = new List<object[]>();
                while (r.ReadByte() == 0x01)
                {
                    rows.Add(info.Columns.Select(c => ReadValue(r, c)).ToArray());
                }
                return rows;
            }
            if (info.Type == 0xe7 || info.Type == 0xa7 || info.Type == 0xef || info.Type == 0xaf)
            {
                byte[] bytes;
                if (info.Length == 0xffff)
                {
                    if (r.ReadUInt64() == ulong.MaxValue) return null;
                    MemoryStream plp = new MemoryStream();
                    for (int chunk; (chunk = r.ReadInt32()) > 0;)
                    {
                        plp.Write(r.ReadBytes(chunk), 0, chunk);
                    }
                    bytes = plp.ToArray();
                }
                else
                {
                    ushort length = r.ReadUInt16();
                    if (length == 0xffff) return null;
                    bytes = r.ReadBytes(length);
                }
                return (info.Type == 0xa7 || info.Type == 0xaf ? Encoding.UTF8 : Encoding.Unicode).GetString(bytes);
            }
            int size = r.ReadByte();
            if (size == 0) return null;
            switch (info.Type)
            {
                case 0x26:
                    return size == 8 ? r.ReadInt64() : size == 4 ? r.ReadInt32() : size == 2 ? r.ReadInt16() : (long)r.ReadByte();
                case 0x68:
                    return r.ReadByte() != 0;
                case 0x6d:
                    return size == 8 ? r.ReadDouble() : r.ReadSingle();
                case 0x6f:
                    if (size == 4) return new DateTime(1900, 1, 1).AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
                    return new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() * 10 / 3.0));
                default:
                    bool positive = r.ReadByte() == 1;
                    byte[] magnitude = r.ReadBytes(size - 1);
                    decimal value = 0;
                    for (int i = magnitude.Length - 1; i >= 0; i--)
                    {
                        value = value * 256 + magnitude[i];
                    }
                    value /= (decimal)Math.Pow(10, info.Scale);
                    return positive ? value : -value;
            }
        }

        static void WriteResult(BinaryWriter t, Result result)
        {
            if (result.Names.Count == 0) return;
            t.Write((byte)0x81); t.Write((ushort)result.Names.Count);
            for (int i = 0; i < result.Names.Count; i++)
            {
                t.Write(0); t.Write((ushort)0x0001);
                switch (result.Types[i])
                {
                    case "int": t.Write(new byte[] { 0x26, 4 }); break;
                    case "bigint": t.Write(new byte[] { 0x26, 8 }); break;
                    case "bit": t.Write(new byte[] { 0x68, 1 }); break;
                    case "float": t.Write(new byte[] { 0x6d, 8 }); break;
                    case "decimal": t.Write(new byte[] { 0x6a, 17, 18, 2 }); break;
                    case "datetime": t.Write(new byte[] { 0x6f, 8 }); break;
                    default: t.Write(new byte[] { 0xe7, 0x40, 0x1f }); t.Write(collation); break;
                }
                BVarChar(t, result.Names[i]);
            }
            foreach (object[] row in result.Rows)
            {
                t.Write((byte)0xd1);
                for (int i = 0; i < row.Length; i++)
                {
                    WriteValue(t, result.Types[i], row[i]);
                }
            }
        }

        static void WriteValue(BinaryWriter t, string type, object value)
        {
            if (value == null || value is DBNull)
            {
                t.Write(type == "nvarchar" || type == "varchar" ? new byte[] { 0xff, 0xff } : new byte[] { 0 });
                return;
            }
            CultureInfo invariant = CultureInfo.InvariantCulture;
            switch (type)
            {
                case "int": t.Write((byte)4); t.Write(Convert.ToInt32(value, invariant)); break;
                case "bigint": t.Write((byte)8); t.Write(Convert.ToInt64(value, invariant)); break;
                case "bit": t.Write((byte)1); t.Write(Convert.ToBoolean(value, invariant)); break;
                case "float": t.Write((byte)8); t.Write(Convert.ToDouble(value, invariant)); break;
                case "decimal":
                    decimal d = Convert.ToDecimal(value, invariant);
                    t.Write((byte)17); t.Write((byte)(d < 0 ? 0 : 1));
                    // Every decimal is sent with scale 2, unlike SQL Server, which keeps the
                    // column's declared precision and scale; Math.Round rounds halves to even, so
                    // 12.345 gives 1234.5, then 1234, and arrives as 12.34.
                    t.Write((ulong)Math.Round(Math.Abs(d) * 100)); t.Write(0UL);
                    break;
                case "datetime":
                    DateTime dt = Convert.ToDateTime(value, invariant);
                    t.Write((byte)8); t.Write((dt.Date - new DateTime(1900, 1, 1)).Days); t.Write((uint)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                default:
                    byte[] bytes = (type == "varchar" ? Encoding.UTF8 : Encoding.Unicode).GetBytes(Convert.ToString(value, invariant));
                    t.Write((ushort)bytes.Length); t.Write(bytes);
                    break;
            }
        }
    }
}
