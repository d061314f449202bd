using System;
using System.IO;

namespace VelreNex
{
	/// <summary>
	/// 日志: 每个名称每天一个文本文件, 位于程序目录下的 Log 文件夹.
	/// </summary>
	public class LogHelper
	{
		private static readonly LogHelper instance = new LogHelper();

		/// <summary>
		/// The receive thread and the send worker may log at once.
		/// </summary>
		private readonly object locker = new object();

		public static LogHelper Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// 追加一行带时间的日志; name 为串口名或Socket工具类型.
		/// </summary>
		public void Log( string message, string name )
		{
			lock ( locker )
			{
				string strLogPath = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Log" );
				Directory.CreateDirectory( strLogPath );
				// Only the last part of the name is used, so /dev/ttyUSB0 logs to ttyUSB0_....
				string strFile = Path.Combine( strLogPath, Path.GetFileName( name ) + "_" + DateTime.Now.ToString( "yyyyMMdd" ) + ".log" );
				File.AppendAllText( strFile, DateTime.Now.ToString( "[yyyy-MM-dd HH:mm:ss fff] " ) + message + Environment.NewLine );
			}
		}
	}
}
