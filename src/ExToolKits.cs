/*
 * Declares the namespace's shared enums and delegate types: tool kinds, IP protocol numbers,
 * type-of-service settings, and the signatures for packet, status, network and message callbacks.
 */
using System.Drawing;

namespace VelreNex
{ 
	public enum ToolType {TCPServer, TCPClient, UDPServer, UDPClient, SerialPort};
	/// <summary>
	/// Values follow the IP protocol numbers, so TCP is 6 and UDP 17; Other is -1.
	/// </summary>
	public enum Protocol {GGP=3, ICMP=1, IDP=22, IGMP=2, IP=4, ND=77, Other=-1, PUP=12, TCP=6,UDP=17}
	public enum Throughput {NormalThroughput, HighThroughput}
	public enum Reliability {NormalReliability, HighReliability}
	public enum Delay{NormalDelay, LowDelay}
	public enum Precedence {Routine, Priority, Immediate, Flash, FlashOverride, CRITICECP, InternetworkControl, NetworkControl}
  	public delegate void NewPacketEventHandler(ExSocketMonitor pm, ExIpPacket p);
  	public delegate void StatusChangeHandler();
  	/// <summary>
  	/// ExTcpClient raises its connect, receive and server-disconnect events with this signature.
  	/// </summary>
  	public delegate void NetEvent(object sender, ExNetEventArgs e);
  	internal delegate void ShowMsgCallBack(string msg, Color color);
}
