// Stand-in for Microsoft SQL Server, which can't be had here: a TDS listener on loopback that
// logs in any client (SQL login or Windows login) and carries out BACKUP DATABASE by writing a
// file at the path given; every other statement gets an error saying it is not run here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on loopback port " + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client.GetStream()).Run()) { IsBackground = true }.Start();
            }
        }
    }

    internal sealed class Session
    {
        private static readonly Regex Backup = new Regex(
            @"^\s*BACKUP\s+DATABASE\s+(@\w+|\[[^\]]+\]|\w+)\s+TO\s+DISK\s*=\s*(@\w+|N?'(?:[^']|'')*')\s*;?\s*$",
            RegexOptions.IgnoreCase);

        private readonly Stream stream;

        public Session(Stream stream)
        {
            this.stream = stream;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] data;
                while ((data = Receive(out type)) != null)
                {
                    byte[] reply;
                    try
                    {
                        reply = Reply(type, data);
                    }
                    catch (Exception exception)
                    {
                        // The reason goes back to the client as a TDS error, as a server's would.
                        reply = Failure(exception.Message, type == 0x03 ? (byte)0xFE : (byte)0xFD);
                    }
                    Send(reply);
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                stream.Dispose();
            }
        }

        private static byte[] Reply(byte type, byte[] data)
        {
            switch (type)
            {
                case 0x12:
                    // PRELOGIN: version 15.0, encryption not supported.
                    return new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2 };
                case 0x10:
                    return Login(data);
                case 0x01:
                    int start = BitConverter.ToInt32(data, 0);
                    return Execute(Encoding.Unicode.GetString(data, start, data.Length - start), null, 0xFD);
                case 0x03:
                    return Rpc(data);
                default:
                    throw new NotSupportedException("The SQL Server stand-in takes no TDS message of type " + type + ".");
            }
        }

        private byte[] Receive(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!Fill(header))
                {
                    return null;
                }
                type = header[0];
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        private bool Fill(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private void Send(byte[] body)
        {
            int length = body.Length + 8;
            byte[] packet = new byte[length];
            packet[0] = 0x04;
            packet[1] = 0x01;
            packet[2] = (byte)(length >> 8);
            packet[3] = (byte)length;
            packet[6] = 1;
            Buffer.BlockCopy(body, 0, packet, 8, body.Length);
            stream.Write(packet, 0, length);
        }

        private static byte[] Login(byte[] login)
        {
            // The credentials are taken as they come: a SQL login's name and password, or a
            // Windows login's SSPI token.
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            string packetSize = BitConverter.ToInt32(login, 8).ToString();
            MemoryStream tokens = new MemoryStream();
            Token(tokens, 0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0, 0, 4 });
                Text(w, "SQL Server stand-in");
                w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            Token(tokens, 0xE3, w => { w.Write((byte)1); Text(w, database.Length == 0 ? "master" : database); Text(w, "master"); });
            // SQL_Latin1_General_CP1_CI_AS, code page 1252.
            Token(tokens, 0xE3, w => { w.Write(new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 }); });
            Token(tokens, 0xE3, w => { w.Write((byte)4); Text(w, packetSize); Text(w, "4096"); });
            Done(tokens, 0xFD, 0);
            return tokens.ToArray();
        }

        private static byte[] Rpc(byte[] rpc)
        {
            int p = BitConverter.ToInt32(rpc, 0);
            int nameLength = BitConverter.ToUInt16(rpc, p);
            p += 2;
            bool executeSql = nameLength == 0xFFFF
                ? BitConverter.ToUInt16(rpc, p) == 10
                : Encoding.Unicode.GetString(rpc, p, nameLength * 2).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase);
            p += (nameLength == 0xFFFF ? 2 : nameLength * 2) + 2;
            string statement = null;
            Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int index = 0; executeSql && p < rpc.Length; index++)
            {
                string name = Encoding.Unicode.GetString(rpc, p + 1, rpc[p] * 2);
                p += rpc[p] * 2 + 2;
                string value = Value(rpc, ref p);
                if (index == 0)
                {
                    statement = value;
                }
                else if (index > 1)
                {
                    parameters[name] = value;
                }
            }
            // Only sp_executesql is taken here; SQL Server itself runs any procedure called by
            // RPC.
            return statement == null
                ? Failure("The SQL Server stand-in runs no procedure but sp_executesql.", 0xFE)
                : Execute(statement, parameters, 0xFE);
        }

        private static string Value(byte[] rpc, ref int p)
        {
            byte type = rpc[p];
            // Only nvarchar and varchar parameters are read; SQL Server accepts every parameter
            // type, so other types fail only in this stub.
            if (type != 0xE7 && type != 0xA7)
            {
                throw new NotSupportedException("The SQL Server stand-in takes no parameter of type 0x" + type.ToString("X2") + ".");
            }
            Encoding encoding = type == 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(1252);
            bool partLengthPrefixed = BitConverter.ToUInt16(rpc, p + 1) == 0xFFFF;
            p += 8;
            MemoryStream value = new MemoryStream();
            if (partLengthPrefixed)
            {
                if (BitConverter.ToInt64(rpc, p) == -1)
                {
                    p += 8;
                    return null;
                }
                p += 8;
                for (int chunk; (chunk = BitConverter.ToInt32(rpc, p)) != 0; p += chunk)
                {
                    p += 4;
                    value.Write(rpc, p, chunk);
                }
                p += 4;
            }
            else
            {
                int length = BitConverter.ToUInt16(rpc, p);
                p += 2;
                if (length == 0xFFFF)
                {
                    return null;
                }
                value.Write(rpc, p, length);
                p += length;
            }
            return encoding.GetString(value.ToArray());
        }

        private static byte[] Execute(string statement, Dictionary<string, string> parameters, byte done)
        {
            Match backup = Backup.Match(statement);
            if (!backup.Success)
            {
                return Failure("The SQL Server stand-in does not run this statement: " + statement.Trim(), done);
            }
            string database = Operand(backup.Groups[1].Value, parameters);
            string path = Operand(backup.Groups[2].Value, parameters);
            // This stub writes a one-line text file and replaces any file at the path; SQL Server
            // writes backup media and, by default, appends a backup set to an existing file.
            File.WriteAllText(path, "Backup of database " + database + " taken " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);
            MemoryStream tokens = new MemoryStream();
            Done(tokens, done, 0);
            return tokens.ToArray();
        }

        private static string Operand(string operand, Dictionary<string, string> parameters)
        {
            if (operand.StartsWith("@"))
            {
                string value;
                if (parameters == null || !parameters.TryGetValue(operand, out value))
                {
                    throw new ArgumentException("Must declare the scalar variable \"" + operand + "\".");
                }
                return value;
            }
            if (operand.EndsWith("'"))
            {
                return operand.Substring(operand.IndexOf('\'') + 1, operand.Length - operand.IndexOf('\'') - 2).Replace("''", "'");
            }
            return operand.Trim('[', ']');
        }

        private static byte[] Failure(string message, byte done)
        {
            MemoryStream tokens = new MemoryStream();
            Token(tokens, 0xAA, w =>
            {
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                Text(w, "SQL Server stand-in");
                Text(w, "");
                w.Write(1);
            });
            Done(tokens, done, 2);
            return tokens.ToArray();
        }

        private static void Token(MemoryStream tokens, byte type, Action<BinaryWriter> write)
        {
            MemoryStream body = new MemoryStream();
            write(new BinaryWriter(body));
            tokens.WriteByte(type);
            tokens.Write(BitConverter.GetBytes((ushort)body.Length), 0, 2);
            body.WriteTo(tokens);
        }

        private static void Text(BinaryWriter writer, string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void Done(MemoryStream tokens, byte type, ushort status)
        {
            tokens.WriteByte(type);
            tokens.Write(BitConverter.GetBytes(status), 0, 2);
            tokens.Write(new byte[10], 0, 10);
        }
    }
}
