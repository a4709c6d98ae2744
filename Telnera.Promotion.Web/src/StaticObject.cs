/*
 * Holds one page-to-static-file job as StaticManager uses it: source URL, destination path, a
 * finished flag and a pass count that starts at 1.
 */
using System;

namespace Telnera.Promotion.Web
{
	/// <summary>
	/// StaticObject 的摘要说明。
	/// </summary>
	public class StaticObject
	{
		public string Source;
		public string Destination;
		public DateTime LastUpdateTime;
		public int Minutes = 60;
		public bool IsAtOnceFinished = false;
		public bool IsFinished = false;
		public bool StaticOnlyOnce = false;
		public bool HaveStart = false;
		public int StaticCount = 1;

		public StaticObject()
		{
		}
	}
}
