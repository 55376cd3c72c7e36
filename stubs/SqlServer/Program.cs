// Stand-in for SQL Server: a small TDS server on 127.0.0.1:1433 for the service's System.Data.SqlClient. It hands
// every statement to SQLite (Microsoft.Data.Sqlite) and serves only what the service sends: SQL batches, RPC calls of
// sp_executesql with int, nvarchar and datetime parameters, and results of INT, NVARCHAR, DATETIME and DECIMAL columns.
// At start it runs the service's schema (AirMonit.sql), then the SQL files named on its command line.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public static class Program
    {
        static readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x00 }; // Latin1_General_CI_AS

        public static void Main(string[] args)
        {
            Db.Open();
            // SQL Server's AVG of an INT column is an INT, truncated
            Db.CreateAggregate("AVG", (Sum: 0L, Count: 0L), ((long Sum, long Count) a, long value) => (a.Sum + value, a.Count + 1),
                a => a.Count == 0 ? (long?)null : a.Sum / a.Count);
            // These files reach SQLite untranslated, so they must be in SQL that SQLite accepts,
            // not T-SQL; only statements sent by the client get the CAST and DATEPART rewrites.
            foreach (string file in args.Prepend(Path.Combine(AppContext.BaseDirectory, "AirMonit.sql")))
                new SqliteCommand(File.ReadAllText(file), Db).ExecuteNonQuery();

            TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        (byte type, byte[] message) = Receive(stream);
                        byte[] reply;
                        try
                        {
                            reply = type switch
                            {
                                0x12 => PreLogin(),
                                0x10 => Login(),
                                0x01 => Run(Encoding.Unicode.GetString(message[BitConverter.ToInt32(message, 0)..]), new List<SqliteParameter>()),
                                0x03 => Rpc(message),
                                _ => throw new NotSupportedException("TDS message type " + type)
                            };
                        }
                        catch (Exception e)
                        {
                            BinaryWriter w = Writer();
                            Token(w, 0xAA, t =>
                            {
                                // Every failure, whatever its cause, is reported as error 50000
                                // with severity 16 and the exception's message, whereas SQL Server
                                // gives each error its own number, and the connection stays open.
                                t.Write(50000);
                                t.Write((byte)1);
                                t.Write((byte)16);
                                t.Write((ushort)e.Message.Length);
                                t.Write(Encoding.Unicode.GetBytes(e.Message));
                                Name(t, "");
                                Name(t, "");
                                t.Write(1);
                            });
                            Done(w, 0x02, 0);
                            reply = Bytes(w);
                        }
                        Send(stream, reply);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        // A message: its packets' data up to the one whose status says end of message.
        static (byte, byte[]) Receive(Stream stream)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(data);
                message.Write(data);
            } while ((header[1] & 1) == 0);
            return (header[0], message.ToArray());
        }

        static void Send(Stream stream, byte[] message)
        {
            int offset = 0;
            byte packet = 1;
            do
            {
                int size = Math.Min(4096 - 8, message.Length - offset);
                byte last = (byte)(offset + size == message.Length ? 1 : 0);
                stream.Write(new byte[] { 0x04, last, (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, packet++, 0 });
                stream.Write(message, offset, size);
                offset += size;
            } while (offset < message.Length);
        }

        // Encryption not supported: the client goes on without TLS.
        static byte[] PreLogin()
        {
            return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 };
        }

        // Any SQL login is taken.
        static byte[] Login()
        {
            BinaryWriter w = Writer();
            Token(w, 0xAD, t =>
            {
                t.Write((byte)1);
                t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                Name(t, "SQL Server stand-in");
                t.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            Token(w, 0xE3, t =>
            {
                t.Write((byte)7);
                t.Write((byte)Collation.Length);
                t.Write(Collation);
                t.Write((byte)0);
            });
            Done(w, 0, 0);
            return Bytes(w);
        }

        // sp_executesql: the statement, the parameters' declaration, then the parameters' values.
        static byte[] Rpc(byte[] message)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            r.ReadBytes(r.ReadInt32() - 4);
            // The procedure id and option flags are skipped unread, so every RPC request is run as
            // sp_executesql; SQL Server would run the procedure it names.
            r.ReadBytes(6);
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadByte();
                byte type = r.ReadByte();
                object value;
                switch (type)
                {
                    case 0x26:
                        r.ReadByte();
                        value = r.ReadByte() == 0 ? DBNull.Value : r.ReadInt32();
                        break;
                    case 0x6F:
                        r.ReadByte();
                        value = r.ReadByte() == 0 ? DBNull.Value : Epoch.AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() * 10 / 3.0);
                        break;
                    case 0xE7:
                        r.ReadBytes(7);
                        int length = r.ReadUInt16();
                        value = length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
                        break;
                    default:
                        throw new NotSupportedException("parameter type " + type);
                }
                parameters.Add(new SqliteParameter(name, value));
            }
            return Run((string)parameters[0].Value, parameters.Skip(2));
        }

        static byte[] Run(string sql, IEnumerable<SqliteParameter> parameters)
        {
            BinaryWriter w = Writer();
            lock (Db)
            {
                // SQL Server's CAST(x AS DATE) and DATEPART(hour, x)
                sql = Regex.Replace(sql, @"CAST\(([^()]+)\s+AS\s+DATE\s*\)", "date($1)", RegexOptions.IgnoreCase);
                using SqliteCommand cmd = new SqliteCommand(Regex.Replace(sql, @"DATEPART\(\s*hour\s*,\s*([^)]+)\)",
                    "CAST(strftime('%H', $1) AS INT)", RegexOptions.IgnoreCase), Db);
                cmd.Parameters.AddRange(parameters);
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                            Result(w, reader);
                    } while (reader.NextResult());
                    Done(w, reader.RecordsAffected < 0 ? 0 : 0x10, Math.Max(reader.RecordsAffected, 0));
                }
            }
            return Bytes(w);
        }

        // Column types: INT, DATETIME, DECIMAL as declared, else those of the first row's values, a text that is a day as
        // date() writes it (SQL Server's CAST(x AS DATE)) a DATETIME; NVARCHAR for the rest.
        static void Result(BinaryWriter w, SqliteDataReader reader)
        {
            List<object[]> rows = new List<object[]>();
            string[] names = null;
            while (reader.Read())
            {
                names ??= Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetDataTypeName(i).ToUpperInvariant())
                    .Select((name, i) => name == "TEXT" && Regex.IsMatch(reader.GetString(i), @"^\d{4}-\d{2}-\d{2}$") ? "DATETIME" : name).ToArray();
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            // With no rows, no type is known and every column is described as NVARCHAR, whereas
            // SQL Server would still report each column's declared type.
            names ??= Enumerable.Repeat("", reader.FieldCount).ToArray();
            // A column of any other type, such as REAL or FLOAT, is sent as NVARCHAR text, where
            // SQL Server would send a floating-point value.
            byte[] types = names.Select(name => name.StartsWith("INT") ? (byte)0x26 : name.StartsWith("DATETIME") ? (byte)0x6F
                : name.StartsWith("DECIMAL") ? (byte)0x6A : (byte)0xE7).ToArray();
            // a DECIMAL column's scale: the largest of its values' (SQLite keeps no declared precision)
            byte[] scales = Enumerable.Range(0, types.Length).Select(i => rows.Where(row => types[i] == 0x6A && !(row[i] is DBNull))
                .Select(row => new SqlDecimal(Convert.ToDecimal(row[i], CultureInfo.InvariantCulture)).Scale).DefaultIfEmpty().Max()).ToArray();

            w.Write((byte)0x81);
            w.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                w.Write(0);
                w.Write((ushort)1);
                w.Write(types[i]);
                if (types[i] == 0x26)
                    w.Write((byte)4);
                else if (types[i] == 0x6F)
                    w.Write((byte)8);
                else if (types[i] == 0x6A)
                    w.Write(new byte[] { 17, 38, scales[i] });
                else
                {
                    // Every text column is described as NVARCHAR(4000) with one fixed collation,
                    // whatever its declared length, unlike SQL Server.
                    w.Write((ushort)8000);
                    w.Write(Collation);
                }
                Name(w, reader.GetName(i));
            }

            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    if (row[i] is DBNull)
                        w.Write(types[i] == 0xE7 ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 });
                    else if (types[i] == 0x26)
                    {
                        w.Write((byte)4);
                        w.Write(Convert.ToInt32(row[i]));
                    }
                    else if (types[i] == 0x6F)
                    {
                        DateTime date = Convert.ToDateTime(row[i], CultureInfo.InvariantCulture);
                        w.Write((byte)8);
                        w.Write((date.Date - Epoch).Days);
                        w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    }
                    else if (types[i] == 0x6A)
                    {
                        SqlDecimal number = SqlDecimal.ConvertToPrecScale(Convert.ToDecimal(row[i], CultureInfo.InvariantCulture), 38, scales[i]);
                        w.Write((byte)17);
                        w.Write((byte)(number.IsPositive ? 1 : 0));
                        foreach (int part in number.Data)
                            w.Write(part);
                    }
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                        w.Write((ushort)text.Length);
                        w.Write(text);
                    }
                }
            }
            Done(w, 0x11, rows.Count);
        }

        static BinaryWriter Writer()
        {
            return new BinaryWriter(new MemoryStream());
        }

        static byte[] Bytes(BinaryWriter w)
        {
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            BinaryWriter t = Writer();
            body(t);
            w.Write(token);
            w.Write((ushort)t.BaseStream.Length);
            w.Write(Bytes(t));
        }

        static void Name(BinaryWriter w, string name)
        {
            w.Write((byte)name.Length);
            w.Write(Encoding.Unicode.GetBytes(name));
        }

        static void Done(BinaryWriter w, int status, long count)
        {
            w.Write((byte)0xFD);
            w.Write((ushort)status);
            w.Write((ushort)0);
            w.Write(count);
        }
    }
}
