/*
 * Checks ExIpPacket against a hand-built 31-byte UDP datagram with a 20-byte header and an 11-byte
 * payload. A second test checks that an unlisted protocol number maps to Other.
 */
using System.Net;
using Xunit;

namespace VelreNex.Tests
{
	public class ExIpPacketTests
	{
		static byte[] Packet(byte protocol)
		{
			// Layout of the bytes: 0x45 gives version 4 and IHL 5, 0x001F is a total length of 31,
			// 0x40 is a TTL of 64 and 0xABCD is the checksum. Eight more header bytes then precede
			// "abc".
			return new byte[]
			{
				0x45, 0xB4, 0x00, 0x1F, 0x12, 0x34, 0x40, 0x00, 0x40, protocol, 0xAB, 0xCD,
				10, 0, 0, 1, 192, 168, 1, 20,
				0x13, 0x88, 0x00, 0x35, 0x00, 0x0B, 0x00, 0x00, (byte)'a', (byte)'b', (byte)'c'
			};
		}

		[Fact]
		public void ParsesTheIpv4HeaderOfAUdpPacket()
		{
			var packet = new ExIpPacket(Packet(17));
			Assert.Equal(4, packet.Version);
			Assert.Equal(20, packet.HeaderLength);
			// Type of service 0xB4: precedence 5, low delay, normal throughput, high reliability.
			Assert.Equal(Precedence.CRITICECP, packet.Precedence);
			Assert.Equal(Delay.LowDelay, packet.Delay);
			Assert.Equal(Throughput.NormalThroughput, packet.Throughput);
			Assert.Equal(Reliability.HighReliability, packet.Reliability);
			Assert.Equal(31, packet.TotalLength);
			Assert.Equal(0x1234, packet.Identification);
			Assert.Equal(64, packet.TimeToLive);
			Assert.Equal(Protocol.UDP, packet.Protocol);
			Assert.Equal(0xABCD, packet.Checksum);
			Assert.Equal(IPAddress.Parse("10.0.0.1"), packet.SourceAddress);
			Assert.Equal(IPAddress.Parse("192.168.1.20"), packet.DestinationAddress);
			// 31 bytes minus the 20-byte header leaves 11, and index 10 is the last one, 'c'.
			Assert.Equal(11, packet.Data.Length);
			Assert.Equal((byte)'c', packet.Data[10]);
		}

		[Fact]
		public void AProtocolNumberTheEnumDoesNotListIsOther()
		{
			// 132 is not a member of Protocol.
			Assert.Equal(Protocol.Other, new ExIpPacket(Packet(132)).Protocol);
		}
	}
}
