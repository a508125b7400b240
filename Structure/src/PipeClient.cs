/*
 * Connects to an existing named pipe through the Win32 CreateFile call and exchanges raw bytes
 * over it. Connect opens the handle for overlapped read and write, wraps it in an asynchronous
 * FileStream and starts a background thread running Read. Read scans for a 16-byte marker, reads a
 * size and a payload, and raises MessageReceived with the header rebuilt in front of the payload.
 * SendMessage writes bytes straight to the same stream without adding any framing, and Disconnect
 * cancels the token and closes the stream and the handle, which ends the read loop.
 */
namespace Structure
{
    using System;
    using System.IO;

    public class PipeClient
    {
		/// <summary>
		/// Win32 access, creation-disposition and flag values passed to CreateFile in Connect.
		/// </summary>
		private const uint GenericRead = 2147483648;
		private const uint GenericWrite = 1073741824;
		private const uint OpenExisting = 3;
		private const uint FileFlagOverlapped = 1073741824;
		private const int BufferSize = 4096;

		private Microsoft.Win32.SafeHandles.SafeFileHandle _handle;

		private string _pipeName;

		private System.Threading.Thread _readThread;

		private FileStream _stream;

		private System.Threading.CancellationTokenSource _cancellationTokenSource;

		private System.Threading.CancellationToken _cancellationToken;



		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
		private static extern Microsoft.Win32.SafeHandles.SafeFileHandle CreateFile(string pipeName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplate);



		public bool Connected { get; private set; }

		public string PipeName
		{
			get
			{
				return _pipeName;
			}

			// The pipe name can only be changed while no connection is open.
			set
			{
				if (!Connected)
				{
					_pipeName = value;
				}
				else
				{
					throw new InvalidOperationException("Do not change the pipe name while connected to a server.");
				}
			}
		}



		/// <summary>
		/// Handlers run on the background read thread, not on the thread that called Connect.
		/// </summary>
		public delegate void MessageReceivedHandler(byte[] message);
		public event MessageReceivedHandler MessageReceived;



		/// <summary>
		/// A failure to open the pipe leaves Connected false without throwing; share mode 0
		/// requests exclusive access to the handle.
		/// </summary>
		public void Connect()
		{
			this._handle = PipeClient.CreateFile(this._pipeName, PipeClient.GenericRead | PipeClient.GenericWrite, 0, IntPtr.Zero, PipeClient.OpenExisting, PipeClient.FileFlagOverlapped, IntPtr.Zero);
			if (this._handle.IsInvalid)
			{
				this.Connected = false;
			}
			else
			{
				// isAsync is true to match the overlapped flag the handle was opened with.
				this._stream = new FileStream(this._handle, FileAccess.ReadWrite, PipeClient.BufferSize, true);
				this.Connected = true;
				this._cancellationTokenSource = new System.Threading.CancellationTokenSource();
				this._cancellationToken = this._cancellationTokenSource.Token;
				this._readThread = new System.Threading.Thread(this.Read);
				this._readThread.Start();
			}
		}

		public void Disconnect()
		{
			this.Connected = false;
			this._cancellationTokenSource?.Cancel();
			this._stream?.Close();
			this._handle?.Close();
		}

		public void Read()
		{
			// Local copies mean that a Disconnect followed by a new Connect does not move this
			// loop onto the new stream.
			var stream = this._stream;
			var handle = this._handle;
			var cancellationToken = this._cancellationToken;
			while (!cancellationToken.IsCancellationRequested)
			{
				byte[] sizedArray;
				try
				{
					var r = new BinaryReader(stream);
					var success = false;
					// The loop reads one int at a time until the marker value is followed by the
					// three expected words; on any mismatch the words read so far are consumed and
					// the scan goes on from the next int.
					do
					{
						var frame = r.ReadInt32();
						if ((frame == 1431655765) && (r.ReadInt32() == 1431655765) && (r.ReadInt32() == 1431655765) && (r.ReadInt32() == -1))
						{
							success = true;
						}
					}
					while (!success);

					// msgSize counts the 20-byte header as well, and a value below 20 ends the
					// loop; for example, msgSize 9000 means 8980 payload bytes, read in chunks of
					// 4096, 4096 and 788.
					var msgSize = r.ReadInt32();
					if (msgSize < 20)
					{
						break;
					}

					var testBuffer = PipeClient.ReadPayload(r, msgSize - 20);
					// The array is sized from the bytes actually read, which can be fewer than
					// msgSize minus 20 if the stream ends early.
					sizedArray = new byte[20 + testBuffer.Length];
					// Bytes 0 to 15 recreate the marker words consumed by the scan, and the size
					// goes in at offset 16.
					sizedArray[0] = 85;
					sizedArray[1] = 85;
					sizedArray[2] = 85;
					sizedArray[3] = 85;
					sizedArray[4] = 85;
					sizedArray[5] = 85;
					sizedArray[6] = 85;
					sizedArray[7] = 85;
					sizedArray[8] = 85;
					sizedArray[9] = 85;
					sizedArray[10] = 85;
					sizedArray[11] = 85;
					sizedArray[12] = 255;
					sizedArray[13] = 255;
					sizedArray[14] = 255;
					sizedArray[15] = 255;
					BitConverter.GetBytes(msgSize).CopyTo(sizedArray, 16);
					testBuffer.CopyTo(sizedArray, 20);
				}
				catch
				{
					break;
				}

				if (this.MessageReceived != null)
				{
					this.MessageReceived(sizedArray);
				}
			}
			// Connected is cleared only if the fields still hold this loop's stream, so a newer
			// connection is not marked as closed.
			if (this._stream == stream)
			{
				this.Connected = false;
			}
			stream.Close();
			handle.Close();
		}

		/// <summary>
		/// Stops early when ReadBytes returns nothing, so the result can be shorter than count.
		/// </summary>
		private static byte[] ReadPayload(BinaryReader reader, int count)
		{
			using (var payload = new MemoryStream())
			{
				var remaining = count;
				while (remaining > 0)
				{
					var chunk = reader.ReadBytes(Math.Min(remaining, PipeClient.BufferSize));
					if (chunk.Length == 0)
					{
						break;
					}

					payload.Write(chunk, 0, chunk.Length);
					remaining -= chunk.Length;
				}

				return payload.ToArray();
			}
		}

		/// <summary>
		/// UnicodeEncoding produces UTF-16 little-endian bytes without a byte order mark and
		/// without any length prefix; calling this before a successful Connect throws, because
		/// _stream is still null.
		/// </summary>
		public void SendMessage(string message)
		{
			var unicode = new System.Text.UnicodeEncoding();
			var buffer = unicode.GetBytes(message);
			this._stream.Write(buffer, 0, buffer.Length);
			this._stream.Flush();
		}

		/// <summary>
		/// The bytes are written unchanged, so any framing is up to the caller.
		/// </summary>
		public void SendMessage(byte[] message)
		{
			byte[] rawMessage = message;
			this._stream.Write(rawMessage, 0, rawMessage.Length);
			this._stream.Flush();
		}
	}
}
