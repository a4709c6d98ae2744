/*
 * Carries the settings for Log.Initialize: an optional middle log, an async flag and the log4net
 * config path.
 */
namespace Telnera.Com.Log
{
	public class ConfigParam 
	{
		/// <summary>
		/// 当前正在使用的中级日志系统
		/// </summary>
		public IMiddleLog MiddleLog;

		//是否开启异步日志输出
		public bool IsAsyncLog = false;
		//log4net的配置文件路径,如果没有设置,使用默认的log4net.config文件.
		public string Log4NetConfigFilePath="log4net.config";

	}
}
