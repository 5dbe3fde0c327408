// Stand-in for the objects and streams of pfapinet, the C# wrapper of the ProtocolFilters library
// (native, not available here). Written from the calls in PFNetFilterCS Filter.cs. A stream holds its bytes
// in memory, so the filter's own code reads and rewrites real data.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace pfapinet
{
    public enum EPF_Stream_Seek { STREAM_SEEK_SET, STREAM_SEEK_CUR, STREAM_SEEK_END }

    public enum PF_ObjectType
    {
        OT_NULL,
        OT_RAW_INCOMING,
        OT_RAW_OUTGOING,
        OT_HTTP_REQUEST,
        OT_HTTP_RESPONSE,
        OT_SMTP_MAIL_OUTGOING,
        OT_POP3_MAIL_INCOMING,
        OT_NNTP_ARTICLE,
        OT_NNTP_POST,
        OT_ICQ_REQUEST,
        OT_ICQ_RESPONSE,
        OT_ICQ_CHAT_MESSAGE_OUTGOING,
        OT_ICQ_CHAT_MESSAGE_INCOMING,
        OT_SSL_INVALID_SERVER_CERTIFICATE
    }

    public class PFStream
    {
        private List<byte> data = new List<byte>();
        private int position;

        public ulong size()
        {
            return (ulong)data.Count;
        }

        public ulong seek(long offset, EPF_Stream_Seek origin)
        {
            long from = origin == EPF_Stream_Seek.STREAM_SEEK_SET ? 0 : origin == EPF_Stream_Seek.STREAM_SEEK_CUR ? position : data.Count;
            position = (int)Math.Max(0, Math.Min(data.Count, from + offset));
            return (ulong)position;
        }

        public uint read(IntPtr buffer, uint length)
        {
            int count = (int)Math.Min(length, (uint)(data.Count - position));
            Marshal.Copy(data.GetRange(position, count).ToArray(), 0, buffer, count);
            position += count;
            return (uint)count;
        }

        public uint write(IntPtr buffer, uint length)
        {
            if (length == 0)
                return 0;
            byte[] bytes = new byte[length];
            Marshal.Copy(buffer, bytes, 0, (int)length);
            int overwrite = Math.Min(bytes.Length, data.Count - position);
            data.RemoveRange(position, overwrite);
            data.InsertRange(position, bytes);
            position += bytes.Length;
            return length;
        }

        /// <summary>Empties the stream.</summary>
        public void reset()
        {
            data.Clear();
            position = 0;
        }

        internal byte[] ToArray()
        {
            return data.ToArray();
        }

        internal PFStream Copy()
        {
            return new PFStream { data = new List<byte>(data) };
        }
    }

    public class PFObject
    {
        private PF_ObjectType type;
        private PFStream[] streams;
        private bool readOnly;

        public static PFObject create(PF_ObjectType type, int nStreams)
        {
            PFObject obj = new PFObject { type = type, streams = new PFStream[nStreams] };
            for (int i = 0; i < nStreams; i++)
                obj.streams[i] = new PFStream();
            return obj;
        }

        public PF_ObjectType getType()
        {
            return type;
        }

        public PFStream getStream(int index)
        {
            return index >= 0 && index < streams.Length ? streams[index] : null;
        }

        public bool isReadOnly()
        {
            return readOnly;
        }

        public void setReadOnly(bool value)
        {
            readOnly = value;
        }

        /// <summary>Moves the content into a new object; this one keeps its type with empty streams.</summary>
        public PFObject detach()
        {
            PFObject obj = new PFObject { type = type, streams = streams };
            streams = create(type, streams.Length).streams;
            return obj;
        }

        public void free()
        {
            foreach (PFStream stream in streams)
                stream.reset();
        }

        internal PFObject Copy()
        {
            PFObject obj = create(type, 0);
            obj.readOnly = readOnly;
            obj.streams = Array.ConvertAll(streams, s => s.Copy());
            return obj;
        }
    }
}
