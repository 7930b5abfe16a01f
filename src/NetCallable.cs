/*
 * Builds one binary frame from a request, sends it over a new TCP connection and turns the
 * length-prefixed reply into a NetResponse. Call zips the body before writing its length, so the
 * length field counts the compressed bytes. The reply is unzipped only when the request asked for
 * a zipped reply. WriteInt and ReadInt use big-endian order, and ReadExactly loops until every
 * requested byte has arrived.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Sends one NetRequest over TCP and reads the reply.
/// Frame sent: code (2 bytes), flags (1 byte: 1 = body zipped, 2 = reply wanted zipped),
/// body length (4 bytes), body. Frame read: body length (4 bytes), body. Big-endian, UTF-8 JSON,
/// gzip where zipped. One connection per request.
/// </summary>
public class NetCallable
{
    public const int TIMEOUT_MS = 10000;

    public const byte FLAG_REQUEST_ZIP = 1;

    public const byte FLAG_RESPONSE_ZIP = 2;

    private NetRequest request_;

    public NetCallable(NetRequest request)
    {
        request_ = request;
    }

    public NetRequest GetRequest()
    {
        return request_;
    }

    /// <summary>
    /// Runs on a worker thread; throws on any network failure.
    /// </summary>
    public NetResponse Call()
    {
        Stopwatch watch = Stopwatch.StartNew();
        // A null body is sent as an empty body with length 0.
        byte[] body = Encoding.UTF8.GetBytes(request_.Body ?? string.Empty);
        if (request_.IsRequestZip())
        {
            body = Zip(body);
        }
        // Example: request and reply both zipped gives 1 | 2 = 3; neither gives 0.
        byte flags = (byte)((request_.IsRequestZip() ? FLAG_REQUEST_ZIP : 0) | (request_.IsResponseZip() ? FLAG_RESPONSE_ZIP : 0));

        using (TcpClient client = new TcpClient())
        {
            // A connect that takes longer than TIMEOUT_MS throws; the receive and send timeouts
            // set below only apply once connected.
            if (!client.ConnectAsync(request_.IP, request_.Port).Wait(TIMEOUT_MS))
            {
                throw new TimeoutException("connect " + request_.IP + ":" + request_.Port);
            }
            client.ReceiveTimeout = TIMEOUT_MS;
            client.SendTimeout = TIMEOUT_MS;
            NetworkStream stream = client.GetStream();

            MemoryStream frame = new MemoryStream();
            // Code is a short split high byte first, so 0x0102 goes out as 1 then 2.
            frame.WriteByte((byte)(request_.Code >> 8));
            frame.WriteByte((byte)request_.Code);
            frame.WriteByte(flags);
            // The length is taken after zipping, so it matches the bytes that follow.
            WriteInt(frame, body.Length);
            frame.Write(body, 0, body.Length);
            // The whole frame is assembled in memory so it goes out in one Write call.
            byte[] bytes = frame.ToArray();
            stream.Write(bytes, 0, bytes.Length);

            // The 4-byte length is read first, then exactly that many bytes; a connection that
            // closes early throws EndOfStreamException.
            byte[] reply = ReadExactly(stream, ReadInt(stream));
            if (request_.IsResponseZip())
            {
                reply = Unzip(reply);
            }

            NetResponse response = new NetResponse();
            response.Code = request_.Code;
            response.Body = Encoding.UTF8.GetString(reply);
            // The stopwatch started before zipping, so SpanTime also counts zipping, connecting
            // and unzipping.
            response.SpanTime = (int)watch.ElapsedMilliseconds;
            return response;
        }
    }

    public static byte[] Zip(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        // The GZipStream must be disposed before ToArray so its final block reaches output.
        using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
        {
            zip.Write(data, 0, data.Length);
        }
        return output.ToArray();
    }

    public static byte[] Unzip(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        {
            zip.CopyTo(output);
        }
        return output.ToArray();
    }

    private static void WriteInt(Stream stream, int value)
    {
        stream.WriteByte((byte)(value >> 24));
        stream.WriteByte((byte)(value >> 16));
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    private static int ReadInt(Stream stream)
    {
        byte[] b = ReadExactly(stream, 4);
        // Example: bytes 0, 0, 1, 0 give 256.
        return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
    }

    private static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            // Read may return fewer bytes than asked, and 0 means the peer closed.
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0)
            {
                throw new EndOfStreamException();
            }
            read += n;
        }
        return buffer;
    }
}
