/*
 * Sends each log call to an optional custom IMiddleLog and to a log4net logger, both held in
 * static fields. Until Initialize succeeds, every logging method returns without output. When a
 * middle log is set, each method calls it before log4net, so an exception thrown by the middle log
 * skips the log4net write. The byte-array overloads turn bytes into hex text and pass it through
 * Debug(object).
 */
namespace Telnera.Com.Log
{
	/// <summary>
	/// log
	/// </summary>
	public class Log
	{
		/// <summary>
		/// Set only as the last step of Initialize, so if configuring throws it stays false and a
		/// later Initialize call tries again.
		/// </summary>
		static bool m_haveInitialize = false;
		//保存自定义的中间日志对象.
		private static IMiddleLog m_middleLog;

		//保存log4net的日志对象.
		private static log4net.ILog m_log;

		/// <summary>
		/// 初始化log，未初始化时不输出任何日志
		/// </summary>
		/// <param name="config"></param>
		public static void Initialize(ConfigParam config)
		{
			if (IsInitialize())
				return;

			m_middleLog = config.MiddleLog;

			System.IO.FileInfo file = new System.IO.FileInfo(config.Log4NetConfigFilePath);

			//读取Log4Net的资源文件
			log4net.Config.XmlConfigurator.Configure(file);

			//获取可以输出日志的 log对象
			m_log = log4net.LogManager.GetLogger(System.Configuration.ConfigurationSettings.AppSettings["loggerName"].ToString());
			m_haveInitialize = true;
		}
		/// <summary>
		/// debug
		/// </summary>
		/// <param name="message"></param>
		public static void Debug(object message)
		{

			if (!IsInitialize())
				return;	
			if (m_middleLog != null)
				m_middleLog.Debug(message);
			m_log.Debug(message);
		}

		public static void Error(object message)
		{
			if (!IsInitialize())
				return;		
			if (m_middleLog != null)
				m_middleLog.Error(message);
			m_log.Error(message);
		}

		/// <summary>
		/// 严重错误.
		/// </summary>
		/// <param name="message"></param>
		public static void Fatal(object message)
		{
			if (!IsInitialize())
				return;			
			if (m_middleLog != null)
				m_middleLog.Fatal(message);
			m_log.Fatal(message);
		}
		
		public static void Info(object message)
		{
			if (!IsInitialize())
				return ;	
			if (m_middleLog != null)
				m_middleLog.Info(message);
			
			m_log.Info(message);
		}

		public static void Info(object classPointer,string message)
		{
			if (!IsInitialize())
				return ;		
			if (m_middleLog!=null)
				m_middleLog.Info(classPointer,message);

			// Prefixes the full name of the runtime type, e.g. "[MyApp.Worker]   started".
			m_log.Info("["+classPointer.GetType().ToString()+"]   "+message);
		}

		public static void Debug(object classPointer,string message)
		{
			if (!IsInitialize())
				return ;	
			if (m_middleLog!=null)
				m_middleLog.Debug(classPointer,message);

			m_log.Debug("["+classPointer.GetType().ToString()+"]   "+message);
		}
		public static void Error(object classPointer,string message)
		{
			if (!IsInitialize())
				return ;			
			if (m_middleLog!=null)
				m_middleLog.Error(classPointer,message);

			m_log.Error("["+classPointer.GetType().ToString()+"]   "+message);
		}
		public static void Debug(string infoSort,byte[] data,int startIndex,int cnt)
		{
			string record="";
			for ( int i=startIndex; i< startIndex+cnt;i++)
			{
				// Each byte becomes hex right-aligned to width 3, e.g. 10 gives "  a" and 255
				// gives " ff"; an index past the array end throws.
				record+=string.Format("{0,3:x}",data[i]);
			}
			// The label is padded to 20 characters so the hex columns line up; the hex string is
			// built even before Initialize, since only Debug(object) checks it.
			Debug(infoSort.PadRight(20,' ')+record);

		}
		public static void Debug(string infoSort,byte[] data)
		{
			string record="";
			for ( int i=0; i<data.Length;i++)
			{
				record+=string.Format("{0,3:x}",data[i]);
			}
			Debug(infoSort.PadRight(20,' ')+record);

		}

		public static void Warn(object message)
		{
			if (!IsInitialize())
				return ;	
			if (m_middleLog != null)
				m_middleLog.Warn(message);
			m_log.Warn(message);
		}

		private static bool IsInitialize()
		{
			if(!m_haveInitialize)
				return false;
			else
				return true;
		}

	}

}
