/*
 * Holds a DataRowCollection together with a DateTime stamp for its last update.
 */
using System;
using System.Data;

namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 保存在内存缓存中的数据
	/// </summary>
	public class MemoryDataRowCollection
	{
		
		public DataRowCollection DRC;
		
		public DateTime UpdateTime;
	}
}
