namespace Telnera.Com.Log
{
	/// <summary>
	/// 供程序开发人员实现自己的中级log.
	/// </summary>
	public interface IMiddleLog
	{
		/// <summary>
		/// debug
		/// </summary>
		/// <param name="message"></param>
		void Debug(object message);

		/// <summary>
		/// classPointer is the calling object; Log passes it through unchanged, while log4net only
		/// gets its type name.
		/// </summary>
		void Debug(object classPointer,string message);
		void Error(object message);
		void Error(object classPointer,string message);

		/// <summary>
		/// 严重错误信息.
		/// </summary>
		/// <param name="message"></param>
		void Fatal(object message);

		/// <summary>
		/// Info
		/// </summary>
		/// <param name="message"></param>
		void Info(object message);
		void Info(object classPointer,string message);

		/// <summary>
		/// 警告.
		/// </summary>
		/// <param name="message"></param>
		void Warn(object message);
	}
}
