/*
 * Parses a raw IPv4 datagram. The constructor reads the header fields at their fixed byte offsets
 * into private fields, and read-only properties expose them. The bytes after the header are copied
 * into Data. The input must hold at least 20 bytes and at least the header length given by the IHL
 * nibble, or the indexing or the array size fails.
 */
using System;
using System.Net;

namespace VelreNex
{
	/// <summary>
	/// 解析一个IPv4数据报的报头; Data为报头之后的字节.
	/// </summary>
	public class ExIpPacket
	{
		private int version;
		private int headerLength;
		private Precedence precedence;
		private Delay delay;
		private Throughput throughput;
		private Reliability reliability;
		private int totalLength;
		private int identification;
		private int timeToLive;
		private Protocol protocol;
		private int checksum;
		private IPAddress sourceAddress;
		private IPAddress destinationAddress;
		private byte[] data;

		public ExIpPacket( byte[] paRaw )
		{
			// Version is the high nibble of byte 0, so 0x45 gives 4, and its low nibble 5 gives a
			// 20-byte header.
			version = paRaw[0] >> 4;
			// IHL counts 32-bit words.
			headerLength = ( paRaw[0] & 0x0F ) * 4;
			// Type of service: 3-bit precedence, then the delay, throughput and reliability bits.
			precedence = (Precedence)( paRaw[1] >> 5 );
			// Worked example for type of service 0xB4 (1011 0100): 0xB4 >> 5 is 5; 0x10 is set, so
			// low delay; 0x08 is clear, so normal throughput; 0x04 is set, so high reliability.
			delay = ( paRaw[1] & 0x10 ) != 0 ? Delay.LowDelay : Delay.NormalDelay;
			throughput = ( paRaw[1] & 0x08 ) != 0 ? Throughput.HighThroughput : Throughput.NormalThroughput;
			reliability = ( paRaw[1] & 0x04 ) != 0 ? Reliability.HighReliability : Reliability.NormalReliability;
			// Two-byte fields are big-endian, so 0x00, 0x1F gives 31.
			totalLength = paRaw[2] * 256 + paRaw[3];
			identification = paRaw[4] * 256 + paRaw[5];
			timeToLive = paRaw[8];
			// A protocol byte that the Protocol enum does not list becomes Other instead of an
			// unnamed enum value.
			protocol = Enum.IsDefined( typeof( Protocol ), (int)paRaw[9] ) ? (Protocol)paRaw[9] : Protocol.Other;
			checksum = paRaw[10] * 256 + paRaw[11];
			// Bytes 12 to 15 hold the source address and 16 to 19 the destination, already in
			// network order as IPAddress expects.
			sourceAddress = new IPAddress( new byte[] { paRaw[12], paRaw[13], paRaw[14], paRaw[15] } );
			destinationAddress = new IPAddress( new byte[] { paRaw[16], paRaw[17], paRaw[18], paRaw[19] } );
			// Data runs from the end of the header to the end of the array and is not cut to
			// TotalLength; a 31-byte array with a 20-byte header gives 11 bytes.
			data = new byte[paRaw.Length - headerLength];
			Buffer.BlockCopy( paRaw, headerLength, data, 0, data.Length );
		}

		public int Version { get { return version; } }
		public int HeaderLength { get { return headerLength; } }
		public Precedence Precedence { get { return precedence; } }
		public Delay Delay { get { return delay; } }
		public Throughput Throughput { get { return throughput; } }
		public Reliability Reliability { get { return reliability; } }
		public int TotalLength { get { return totalLength; } }
		public int Identification { get { return identification; } }
		public int TimeToLive { get { return timeToLive; } }
		public Protocol Protocol { get { return protocol; } }
		public int Checksum { get { return checksum; } }
		public IPAddress SourceAddress { get { return sourceAddress; } }
		public IPAddress DestinationAddress { get { return destinationAddress; } }
		public byte[] Data { get { return data; } }
	}
}
