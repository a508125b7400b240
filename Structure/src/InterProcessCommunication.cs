/*
 * Builds, parses and transports a length-prefixed binary message format over a local Windows named
 * pipe. PipeHelper's CreatePart overloads each encode one part, BuildLampMessage concatenates
 * parts for a lamp record, and CreateHeader prepends a 48-byte header. PipeServer runs a listener
 * thread that creates one pipe instance per connecting client, plus a read thread per client. Each
 * read thread resynchronises on the header preamble, reassembles every whole message and raises
 * MessageReceived with the client's id. Handlers can decode the bytes with GetHeader and GetParts,
 * then read values through GetString, GetDouble or GetInt using the offsets stored in each Part.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Structure
{
    /// <summary>
    /// Static helpers whose writers and readers share one part layout: total length, name block,
    /// number, value length, value bytes, sub-part count, then the sub-parts themselves.
    /// </summary>
    public class PipeHelper
    {
        /// <summary>
        /// Walks the top-level parts that follow the 48-byte header, so a message assembled by Read
        /// or BuildLampMessage can be passed in directly. Each Part records offsets into message
        /// rather than copies of its value; pass ValueStartIndex and ValueLength to the Get
        /// readers.
        /// </summary>
        public static List<Part> GetParts(byte[] message)
        {
            UnicodeEncoding uc = new UnicodeEncoding();
            List<Part> parts = new List<Part>();

            // Total length including the header, as written by CreateHeader; bytes beyond it are
            // ignored.
            int messageLength = BitConverter.ToInt32(message, 16);

            int startIndex = 48;

            // Stops once four or fewer bytes remain before the stored total; the header's part
            // count is not consulted.
            while (startIndex + 4 < messageLength)
            {
                // Covers the whole part, including this field and all nested sub-parts, so it is
                // the step to the next part.
                int partLength = BitConverter.ToInt32(message, startIndex);
                if (partLength <= 0)
                    throw new InvalidDataException("Invalid part length.");

                Part part = new Part();

                // The name block begins with its own length (4 + 2 × chars), then a char count;
                // subtracting 4 and starting at offset 12 skips both fields. For "CRI" the stored
                // value is 10, giving 6 UTF-16 name bytes.
                int partNameLength = BitConverter.ToInt32(message, startIndex + 4) - 4;
                if (partNameLength < 0)
                    throw new InvalidDataException("Invalid part name length.");
                int subPartCount = BitConverter.ToInt32(message, startIndex + 8);
                // Worked offsets for a part named "CRI": name at +12..+17, number at +18, value
                // length at +22, value at +26.
                part.ValueStartIndex = startIndex + 12 + partNameLength + 4 + 4; // + 4 VM
                part.Number = BitConverter.ToInt32(message, startIndex + 12 + partNameLength);
                part.PartName = uc.GetString(message, startIndex + 12, partNameLength);
                part.StartIndex = startIndex;
                part.PartLength = partLength;
                part.ValueLength = BitConverter.ToInt32(message, startIndex + 12 + partNameLength + 4);
                if (part.ValueLength < 0)
                    throw new InvalidDataException("Invalid value length.");
                // The int at ValueStartIndex + ValueLength holds the sub-part count, and the
                // sub-parts begin right after it.
                part.StartIndexSubParts = part.ValueStartIndex + part.ValueLength + 4;
                // Nested parts are parsed in place; their bytes lie inside partLength, so the
                // outer loop steps over them.
                part.SubParts = GetSubParts(message, part);

                parts.Add(part);

                // Advancing by the stored length rather than by the parsed offsets works for every
                // value type.
                startIndex += partLength;
            }

            return parts;
        }

        /// <summary>
        /// Reads exactly the sub-part count stored after the parent's value and lays the sub-parts
        /// back to back from StartIndexSubParts. Each one is parsed with the top-level layout and
        /// may recurse further. A count of zero returns an empty list.
        /// </summary>
        private static List<Part> GetSubParts(byte[] message, Part part)
        {
            List<Part> subParts = new List<Part>();
            UnicodeEncoding uc = new UnicodeEncoding();

            int currentStartIndexSubPart = part.StartIndexSubParts; // + 4 VM
            int subPartCount = BitConverter.ToInt32(message, part.ValueStartIndex + part.ValueLength);

            for (int i = 0; i < subPartCount; i++)
            {
                Part subPart = new Part();

                subPart.StartIndex = currentStartIndexSubPart;
                subPart.PartLength = BitConverter.ToInt32(message, currentStartIndexSubPart);
                if (subPart.PartLength <= 0)
                    throw new InvalidDataException("Invalid part length.");

                int subPartNameLength = BitConverter.ToInt32(message, subPart.StartIndex + 4) - 4;
                if (subPartNameLength < 0)
                    throw new InvalidDataException("Invalid part name length.");

                subPart.PartName = uc.GetString(message, subPart.StartIndex + 12, subPartNameLength);
                subPart.Number = BitConverter.ToInt32(message, subPart.StartIndex + 12 + subPartNameLength);
                subPart.ValueStartIndex = subPart.StartIndex + 12 + subPartNameLength + 4 + 4; // + 4 VM 
                subPart.ValueLength = BitConverter.ToInt32(message, subPart.StartIndex + 12 + subPartNameLength + 4);
                if (subPart.ValueLength < 0)
                    throw new InvalidDataException("Invalid value length.");
                subPart.StartIndexSubParts = subPart.ValueStartIndex + subPart.ValueLength + 4; // + 4 VM

                subPart.SubParts = GetSubParts(message, subPart);

                // Moves to the next sibling, past this sub-part and everything nested inside it.
                currentStartIndexSubPart += subPart.PartLength;

                subParts.Add(subPart);
            }

            return subParts;
        }

        /// <summary>
        /// For values written by the string CreatePart overload. It skips the leading 4-byte char
        /// count and decodes the remaining valueLength − 4 bytes as UTF-16; for "Lamp" the value
        /// length is 12, leaving 8 bytes, which decode to four characters.
        /// </summary>
        public static string GetString(byte[] message, int valueStartIndex, int valueLength)
        {
            UnicodeEncoding uc = new UnicodeEncoding();

            return uc.GetString(message, valueStartIndex + 4, valueLength - 4);
        }

        /// <summary>
        /// Reads eight bytes at the given offset; in a double[] part, element i sits at
        /// ValueStartIndex + 8 × i.
        /// </summary>
        public static double GetDouble(byte[] message, int valueStartIndex)
        {
            return BitConverter.ToDouble(message, valueStartIndex);
        }

        /// <summary>
        /// Uses the machine byte order, matching BitConverter.GetBytes on the writing side.
        /// </summary>
        public static int GetInt(byte[] message, int valueStartIndex)
        {
            return BitConverter.ToInt32(message, valueStartIndex);
        }

        /// <summary>
        /// Encodes a string as a 4-byte character count followed by its UTF-16 bytes, so "Lamp"
        /// becomes 4 + 8 = 12 bytes. The count is in characters, not bytes.
        /// </summary>
        private static byte[] GetStringBytes(string input)
        {
            UnicodeEncoding uc = new UnicodeEncoding();
            List<byte> bytes = new List<byte>(uc.GetBytes(input));
            bytes.InsertRange(0, BitConverter.GetBytes(input.Length));

            return bytes.ToArray();
        }

        /// <summary>
        /// Prefixes the encoded name with that encoding's byte count, producing the name block
        /// GetParts reads. For "CRI" this gives 10, then 3, then six name bytes.
        /// </summary>
        private static byte[] GetPartNameBytes(string input)
        {
            List<byte> bytes = new List<byte>(GetStringBytes(input));
            bytes.InsertRange(0, BitConverter.GetBytes(bytes.Count));

            return bytes.ToArray();
        }

        /// <summary>
        /// String-valued part without sub-parts; the value is stored as char count plus UTF-16
        /// bytes and read back with GetString.
        /// </summary>
        static public byte[] CreatePart(string partName, int number, string value)
        {
            List<byte> part = new List<byte>(GetPartNameBytes(partName));

            part.AddRange(BitConverter.GetBytes(number));

            byte[] valueBytes = GetStringBytes(value);
            part.AddRange(BitConverter.GetBytes(valueBytes.Length));
            part.AddRange(valueBytes);
            // A zero sub-part count, so GetSubParts returns an empty list for this part.
            part.AddRange(BitConverter.GetBytes(0));
            // Inserted last so it covers everything appended above. For "Entity" with value
            // "Lamp": 20 name + 4 number + 4 length + 12 value + 4 count = 44, stored as 48.
            part.InsertRange(0, BitConverter.GetBytes(part.Count + 4));  // + 4 VM

            return part.ToArray();
        }

        /// <summary>
        /// Same as the string overload, but nests already-built part arrays after the value. Their
        /// number becomes the sub-part count and their bytes are copied unchanged.
        /// </summary>
        static public byte[] CreatePart(string partName, int number, string value, List<byte[]> parts)
        {
            List<byte> part = new List<byte>(GetPartNameBytes(partName));

            part.AddRange(BitConverter.GetBytes(number));

            byte[] valueBytes = GetStringBytes(value);
            part.AddRange(BitConverter.GetBytes(valueBytes.Length));
            part.AddRange(valueBytes);

            // A null list is written as zero sub-parts, the same result as the overload without
            // parts.
            if (parts != null)
            {
                part.AddRange(BitConverter.GetBytes(parts.Count));
                foreach (byte[] b in parts)
                {
                    part.AddRange(b);
                }
            }
            else
            {
                part.AddRange(BitConverter.GetBytes(0));
            }
            part.InsertRange(0, BitConverter.GetBytes(part.Count + 4)); // + 4 VM

            return part.ToArray();
        }

        /// <summary>
        /// Double value: ValueLength is 8 and GetDouble reads it back.
        /// </summary>
        static public byte[] CreatePart(string partName, int number, double value)
        {
            List<byte> part = new List<byte>(GetPartNameBytes(partName));

            part.AddRange(BitConverter.GetBytes(number));

            byte[] valueBytes = BitConverter.GetBytes(value);
            part.AddRange(BitConverter.GetBytes(valueBytes.Length));
            part.AddRange(valueBytes);
            part.AddRange(BitConverter.GetBytes(0));
            part.InsertRange(0, BitConverter.GetBytes(part.Count + 4));  // + 4 VM

            return part.ToArray();
        }

        /// <summary>
        /// Raw consecutive doubles with no element count; the length field alone (count × 8) gives
        /// the number of elements, e.g. 24 bytes for three.
        /// </summary>
        static public byte[] CreatePart(string partName, int number, double[] value)
        {
            List<byte> part = new List<byte>(GetPartNameBytes(partName));

            part.AddRange(BitConverter.GetBytes(number));

            part.AddRange(BitConverter.GetBytes(value.Length * sizeof(double)));

            for (int i = 0; i < value.Length; i++)
            {
                part.AddRange(BitConverter.GetBytes(value[i]));
            }

            part.AddRange(BitConverter.GetBytes(0));
            part.InsertRange(0, BitConverter.GetBytes(part.Count + 4)); // + 4 VM

            return part.ToArray();
        }

        /// <summary>
        /// Int value: ValueLength is 4 and GetInt reads it back.
        /// </summary>
        static public byte[] CreatePart(string partName, int number, int value)
        {
            List<byte> part = new List<byte>(GetPartNameBytes(partName));

            part.AddRange(BitConverter.GetBytes(number));

            byte[] valueBytes = BitConverter.GetBytes(value);
            part.AddRange(BitConverter.GetBytes(valueBytes.Length));
            part.AddRange(valueBytes);
            part.AddRange(BitConverter.GetBytes(0));
            part.InsertRange(0, BitConverter.GetBytes(part.Count + 4));  // + 4 VM

            return part.ToArray();
        }

        /// <summary>
        /// Copies the bytes unchanged after their byte count.
        /// </summary>
        static public byte[] CreatePart(string partName, int number, byte[] value)
        {
            List<byte> part = new List<byte>(GetPartNameBytes(partName));

            part.AddRange(BitConverter.GetBytes(number));

            part.AddRange(BitConverter.GetBytes(value.Length));
            part.AddRange(value);
            part.AddRange(BitConverter.GetBytes(0));
            part.InsertRange(0, BitConverter.GetBytes(part.Count + 4));  // + 4 VM

            return part.ToArray();
        }

        /// <summary>
        /// Splits the first 48 bytes into fields at fixed offsets, copying the preamble and
        /// checksum into new arrays. Throws if message is shorter than the header.
        /// </summary>
        static public Header GetHeader(byte[] message)
        {
            List<byte> bytes = new List<byte>(message);

            return new Header()
            {
                Preamble = bytes.GetRange(0, 16).ToArray(),
                MessageLength = BitConverter.ToInt32(message, 16),
                Type = BitConverter.ToInt32(message, 20),
                Version = BitConverter.ToInt32(message, 24),
                CheckSum = bytes.GetRange(28, 16).ToArray(),
                PartCount = BitConverter.ToInt32(message, 44)
            };
        }

        /// <summary>
        /// Only the body's length is used, not its contents; the result goes in front of the body.
        /// </summary>
        static public byte[] CreateHeader(byte[] messageBody, int messageType, int partCount)
        {
            // The same 16 preamble bytes Read scans for to find the start of a message.
            List<byte> header = new List<byte>(48) { 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0xFF, 0xFF, 0xFF, 0xFF };
            // The total includes the 48 header bytes, matching what GetParts and Read expect.
            header.AddRange(BitConverter.GetBytes(messageBody.Length + 48));
            header.AddRange(BitConverter.GetBytes(messageType));
            header.AddRange(BitConverter.GetBytes(1));
            // Two zero longs fill the 16-byte checksum field at offsets 28–43.
            header.AddRange(BitConverter.GetBytes((long)0));
            header.AddRange(BitConverter.GetBytes((long)0));
            header.AddRange(BitConverter.GetBytes(partCount));

            return header.ToArray();
        }

        /// <summary>
        /// Serialises a lamp as message type 2000 as a fixed sequence of top-level parts. Extra
        /// Name and Description parts follow for each translation key, and one LampMF part is added
        /// per maintenance entry. The header's part count equals the number of parts appended.
        /// </summary>
        static public byte[] BuildLampMessage(LampGeometry lamp)
        {
            // Incremented after every appended part so the header count matches the body.
            int partCount = 0;

            List<byte> body = new List<byte>(CreatePart("Entity", 0, "Lamp"));
            partCount++;

            body.AddRange(CreatePart("EntityVersion", 0, 1));
            partCount++;

            // Number 0 carries GetName(0); each translation follows as another "Name" part whose
            // number is the translation key.
            body.AddRange(CreatePart("Name", 0, lamp.GetName(0)));
            partCount++;
            if (lamp.Name != null && lamp.Name.Translations != null)
            {
                foreach (int i in lamp.Name.Translations.Keys)
                {
                    body.AddRange(CreatePart("Name", i, lamp.GetName(i)));
                    partCount++;
                }
            }

            body.AddRange(CreatePart("Description", 0, lamp.GetDescription(0)));
            partCount++;
            if (lamp.Description != null && lamp.Description.Translations != null)
            {
                foreach (int i in lamp.Description.Translations.Keys)
                {
                    body.AddRange(CreatePart("Description", i, lamp.GetDescription(i)));
                    partCount++;
                }
            }


            // The CreatePart overload used for these fields follows from the compile-time types of
            // the lamp properties.
            body.AddRange(CreatePart("GTIN", 0, lamp.EanGtin));
            partCount++;

            body.AddRange(CreatePart("ILCOS", 0, lamp.LampData.ILCOS));
            partCount++;

            body.AddRange(CreatePart("CRI", 0, lamp.LampData.ColorIndex));
            partCount++;

            body.AddRange(CreatePart("Manufacturer", 0, lamp.LampData.Manufacturer));
            partCount++;

            body.AddRange(CreatePart("LifeTime", 0, lamp.LampData.LifeTime));
            partCount++;

            // LampMF parts are numbered 0, 1, 2… in list order. Each carries three doubles, which
            // GetDouble reads at offsets 0, 8 and 16 from ValueStartIndex.
            if (lamp.LampMFs != null)
            {
                int count = 0;
                foreach (LampMF mf in lamp.LampMFs)
                {
                    body.AddRange(CreatePart("LampMF", count, new double[] { mf.BurningTime, mf.LumenMaintenanceFactor, mf.SurvivalFactor }));
                    count++;
                    partCount++;
                }
            }

            body.AddRange(CreatePart("Power", 0, lamp.LampData.Power));
            partCount++;

            body.AddRange(CreatePart("Voltage", 0, lamp.LampData.Voltage));
            partCount++;

            body.AddRange(CreatePart("Flux", 0, lamp.LampData.Flux));
            partCount++;

            body.AddRange(CreatePart("Socket", 0, lamp.LampData.SocketType));
            partCount++;

            // The header is built after the body so its length and part count are final, then
            // inserted in front.
            byte[] header = CreateHeader(body.ToArray(), 2000, partCount);
            body.InsertRange(0, header);

            return body.ToArray();
        }
    }

    /// <summary>
    /// Offsets and lengths of one parsed part inside the message array; the value stays in the
    /// array and is read through PipeHelper's Get methods.
    /// </summary>
    public class Part
    {
        public string PartName { get; set; }

        public int Number { get; set; }

        public int StartIndex { get; set; }

        public int ValueStartIndex { get; set; }

        public int PartLength { get; set; }

        public int StartIndexSubParts { get; set; }

        public List<Part> SubParts { get; set; }

        public int ValueLength { get; set; }
    }

    /// <summary>
    /// Fields of the 48-byte header as split by GetHeader.
    /// </summary>
    public class Header
    {
        public byte[] Preamble { get; set; }

        public int MessageLength { get; set; }

        public int Type { get; set; }

        public int Version { get; set; }

        public byte[] CheckSum { get; set; }

        public int PartCount { get; set; }
    }

    /// <summary>
    /// Start launches a listener that hands each client to its own read thread, and SendMessage
    /// writes to all clients or to one. Stop closes client streams and wakes the listener by
    /// connecting to itself.
    /// </summary>
    public class PipeServer
    {
        // see winbase.h
        private const uint DUPLEX = 0x00000003;
        /// <summary>
        /// Needed because Read wraps the handle in a FileStream opened for asynchronous I/O.
        /// </summary>
        private const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        /// <summary>
        /// Used as the whole pipe mode, so the other mode bits are zero: byte-type pipe, byte read
        /// mode and blocking wait, with remote clients refused.
        /// </summary>
        private const uint PIPE_REJECT_REMOTE_CLIENTS = 0x00000008;

        // size of the message header
        private const int HeaderSize = 48;

        /// <summary>
        /// Returns an invalid handle on failure; SetLastError preserves the Win32 error for
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern SafeFileHandle CreateNamedPipe(
           string pipeName,
           uint dwOpenMode,
           uint dwPipeMode,
           uint nMaxInstances,
           uint nOutBufferSize,
           uint nInBufferSize,
           uint nDefaultTimeOut,
           IntPtr lpSecurityAttributes);

        /// <summary>
        /// Returns nonzero once a client has connected; called without an overlapped structure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int ConnectNamedPipe(
           SafeFileHandle hNamedPipe,
           IntPtr lpOverlapped);

        // buffer size
        private const int BufferSize = 4096;

        // guid, handle & stream object of the connected clients
        internal class Client
        {
            /// <summary>
            /// Random id assigned on connect, passed to MessageReceived and matched by the targeted
            /// SendMessage overloads.
            /// </summary>
            public string Guid;
            public SafeFileHandle Handle;
            /// <summary>
            /// Set by Read on the client's own thread, so it stays null until that thread starts.
            /// </summary>
            public FileStream Stream;
        }

        /// <summary>
        /// Shared by the listener, each read thread and SendMessage callers; code that enumerates
        /// or changes it locks on the list.
        /// </summary>
        private List<Client> _clients;
        private Thread _listenThread;

        private string _pipeName;

        public PipeServer()
        {
            _clients = new List<Client>();
        }

        /// <summary>
        /// Refused while running because the listener creates every new pipe instance under the
        /// current name.
        /// </summary>
        public string PipeName
        {
            get { return _pipeName; }
            set
            {
                if (Running)
                    throw new InvalidOperationException("Do not change the pipe name while the server is running!");

                _pipeName = value;
            }
        }

        private bool _stop = false;

        /// <summary>
        /// Set by Start after the listener thread starts, and cleared at the end of Stop.
        /// </summary>
        public bool Running { get; private set; }

        /// <summary>
        /// Raised on the client's read thread for each complete message, including its rebuilt
        /// header; handlers for different clients can run at the same time.
        /// </summary>
        public event MessageReceivedHandler MessageReceived;

        /// <summary>
        /// Clears the stop flag before the listener begins, so its loop runs.
        /// </summary>
        public void Start()
        {
            this._stop = false;
            _listenThread = new Thread(ListenForClients);
            _listenThread.Start();
            Running = true;
        }

        /// <summary>
        /// Order matters: setting _stop first lets the listener exit after its next connection, and
        /// closing streams makes pending reads throw so read threads end. The temporary connection
        /// then unblocks ConnectNamedPipe.
        /// </summary>
        public void Stop()
        {
            if (!Running)
                return;

            this._stop = true;

            // close the connected clients so their read threads end
            lock (_clients)
            {
                foreach (Client c in _clients)
                {
                    if (c.Stream != null)
                    {
                        c.Stream.Close();
                        c.Handle.Close();
                    }
                }
            }

            // connect a client to ourself to be able to close the thread
            PipeClient temporyClient = new PipeClient();
            // Connecting under the same name completes the listener's blocked ConnectNamedPipe,
            // after which its loop checks _stop and exits.
            temporyClient.PipeName = _pipeName;
            temporyClient.Connect();
            temporyClient.Disconnect();

            // A fresh list replaces the old one; read threads that are still ending remove their
            // entries from the old list.
            _clients = new List<Client>();
            Running = false;
        }

        /// <summary>
        /// Each iteration creates a pipe instance, blocks until a client connects, registers the
        /// client and starts its read thread. A max-instances value of 255 means unlimited
        /// instances. The method returns silently if CreateNamedPipe fails, and a failed connect
        /// moves on to a fresh instance.
        /// </summary>
        private void ListenForClients()
        {
            while (!this._stop)
            {
                // create the named pipe
                SafeFileHandle clientHandle = CreateNamedPipe(
                   _pipeName,
                   DUPLEX | FILE_FLAG_OVERLAPPED,
                   PIPE_REJECT_REMOTE_CLIENTS,
                   255,
                   BufferSize,
                   BufferSize,
                   0,
                   IntPtr.Zero);

                // could not create named pipe
                if (clientHandle.IsInvalid)
                    return;

                // wait for a client to connect
                int success = ConnectNamedPipe(clientHandle, IntPtr.Zero);

                // could not connect client
                if (success == 0)
                    continue;

                Client client = new Client()
                {
                    Handle = clientHandle,
                    Guid = System.Guid.NewGuid().ToString()
                };

                lock (_clients)
                    this._clients.Add(client);

                // read the incoming message
                Thread readThread = new Thread(Read);
                // A dedicated thread per client keeps one slow client from delaying others.
                readThread.Start(client);
            }
        }

        /// <summary>
        /// Reads framed messages until any exception occurs, such as a closed stream, end of stream
        /// or a bad length, then closes and unregisters the client. The 20 bytes consumed for
        /// framing are written back, so each array keeps the layout GetHeader and GetParts expect.
        /// </summary>
        private void Read(object clientObj)
        {
            Client client = (Client)clientObj;
            // Passing true for isAsync matches the FILE_FLAG_OVERLAPPED flag the handle was
            // created with.
            client.Stream = new FileStream(client.Handle, FileAccess.ReadWrite, BufferSize, true);

            while (true)
            {
                byte[] message;
                try
                {
                    BinaryReader br = new BinaryReader(client.Stream);

                    // Die ersten 16 Byte aus dem ByteArray auslesen
                    bool startFlag = false; ;
                    while (startFlag == false)
                    {
                        // The four checks are the 0x55 and 0xFF preamble bytes read as int32s. The
                        // && chain stops at the first mismatch, and the next attempt resumes after
                        // the ints already consumed.
                        if (br.ReadInt32() == 1431655765 && br.ReadInt32() == 1431655765 && br.ReadInt32() == 1431655765 && br.ReadInt32() == -1)
                        {
                            startFlag = true;
                        }
                    }

                    // Total length including the header; a value below 48 cannot hold a header and
                    // ends this client.
                    int messageLength = br.ReadInt32();
                    if (messageLength < HeaderSize)
                        throw new InvalidDataException("Invalid message length.");

                    using (MemoryStream messageStream = new MemoryStream())
                    {
                        messageStream.Write(new byte[] { 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0x55, 0xFF, 0xFF, 0xFF, 0xFF }, 0, 16);
                        messageStream.Write(BitConverter.GetBytes(messageLength), 0, 4);

                        byte[] buffer = new byte[BufferSize];
                        // Preamble and length (20 bytes) are already consumed; a length of 86, for
                        // example, leaves 66 to read.
                        int remaining = messageLength - 20;
                        while (remaining > 0)
                        {
                            // Loops in chunks of at most BufferSize because a single read may
                            // return fewer bytes than requested.
                            int read = br.Read(buffer, 0, Math.Min(buffer.Length, remaining));
                            if (read == 0)
                                throw new EndOfStreamException();

                            messageStream.Write(buffer, 0, read);
                            remaining -= read;
                        }

                        message = messageStream.ToArray();
                    }
                }
                catch
                {
                    // Any failure, including a stream closed by Stop, ends this client's loop and
                    // falls through to cleanup.
                    break;
                }


                // Delivered on this thread, so the next message is not read until the handler
                // returns.
                if (MessageReceived != null)
                {
                    MessageReceived(client.Guid, message);
                }
            }

            client.Stream.Close();
            client.Handle.Close();

            // remove this client from our client list
            lock (_clients)
                _clients.Remove(client);
        }

        /// <summary>
        /// Sends the text's UTF-16 bytes to every client without header framing; writing under the
        /// list lock serialises sends with connects and disconnects.
        /// </summary>
        public void SendMessage(string message)
        {
            lock (_clients)
            {
                UnicodeEncoding ue = new UnicodeEncoding();
                byte[] resultBytes = ue.GetBytes(message);

                foreach (Client c in _clients)
                {
                    c.Stream.Write(resultBytes, 0, resultBytes.Length);
                    c.Stream.Flush();
                }
            }
        }

        /// <summary>
        /// Writes the bytes unchanged to every connected client, for example a message from
        /// BuildLampMessage.
        /// </summary>
        public void SendMessage(byte[] message)
        {
            lock (_clients)
            {
                byte[] resultBytes = message;

                foreach (Client c in _clients)
                {
                    c.Stream.Write(resultBytes, 0, resultBytes.Length);
                    c.Stream.Flush();
                }
            }
        }

        /// <summary>
        /// Only the first client with a matching Guid receives the text; an unknown Guid sends
        /// nothing.
        /// </summary>
        public void SendMessage(string message, string clientGuid)
        {
            lock (_clients)
            {
                UnicodeEncoding ue = new UnicodeEncoding();
                byte[] resultBytes = ue.GetBytes(message);

                foreach (Client c in _clients)
                {
                    if (c.Guid == clientGuid)
                    {
                        c.Stream.Write(resultBytes, 0, resultBytes.Length);
                        c.Stream.Flush();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first client with a matching Guid receives the bytes; an unknown Guid sends
        /// nothing.
        /// </summary>
        public void SendMessage(byte[] message, string clientGuid)
        {
            lock (_clients)
            {
                byte[] resultBytes = message;

                foreach (Client c in _clients)
                {
                    if (c.Guid == clientGuid)
                    {
                        c.Stream.Write(resultBytes, 0, resultBytes.Length);
                        c.Stream.Flush();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Receives the sender's Guid and the complete message bytes, header included.
        /// </summary>
        public delegate void MessageReceivedHandler(string clientGuid, byte[] message);
    }
}
