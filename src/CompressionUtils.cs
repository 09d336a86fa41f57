using System.IO;
using System.Text;
using Ionic.Zlib;

/// <summary>
/// Gzip through Ionic.Zlib; text is UTF-8. Bad data throws ZlibException.
/// </summary>
public static class CompressionUtils
{
	/// <summary>
	/// Encodes text into buffer, growing it when too small, and returns the number of bytes used.
	/// </summary>
	public static int GetBytesBuffered(string text, ref byte[] buffer)
	{
		int size = Encoding.UTF8.GetByteCount(text);
		if (buffer == null || buffer.Length < size)
		{
			buffer = new byte[size];
		}
		return Encoding.UTF8.GetBytes(text, 0, text.Length, buffer, 0);
	}

	/// <summary>
	/// Compresses the first size bytes of data.
	/// </summary>
	public static byte[] CompressBinaryGzip(byte[] data, int size)
	{
		using (MemoryStream output = new MemoryStream())
		{
			using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress, true))
			{
				gzip.Write(data, 0, size);
			}
			return output.ToArray();
		}
	}

	public static string DecompressTextGzip(byte[] data)
	{
		using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}
}
