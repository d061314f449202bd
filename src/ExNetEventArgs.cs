/*
 * Event arguments that carry the ExSession an event concerns, set once at construction.
 */
using System;

namespace VelreNex
{
	/// <summary>
	/// 网络事件参数, 携带事件所属的会话.
	/// </summary>
	public class ExNetEventArgs : EventArgs
	{
		private ExSession exClient;

		public ExNetEventArgs( ExSession paClient )
		{
			exClient = paClient;
		}

		public ExSession Client
		{
			get { return exClient; }
		}
	}
}
