using System;

namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// 省/市基础信息
	/// </summary>
	public class District
	{
		/// <summary>
		/// 省名
		/// </summary>
		public string ProvinceName;
		
		/// <summary>
		/// 市名
		/// </summary>
		public string CityName;

		/// <summary>
		/// 省编号
		/// </summary>
		public int ProvinceID;

		/// <summary>
		/// 市编号
		/// </summary>
		public int CityID;
						
		/// <summary>
		/// 邮政编码
		/// </summary>
		public int Zipcode;
		
		public District()
		{
			ProvinceName = "";
			CityName = "";
			ProvinceID = 0;
			CityID = 0;
			// Zipcode starts at 1 while the ids start at 0.
			Zipcode = 1; 
		}

		public override string ToString()
		{
			// Names are joined with no separator.
			return ProvinceName + CityName;
		}

		/// <summary>
		/// For these four cities the province name is itself the city, so it is returned in place
		/// of CityName. Matching is by substring.
		/// </summary>
		public string ToCity()
		{
			string[] citylist = "北京;天津;上海;重庆".Split(";".ToCharArray());
			for(int i=0;i<citylist.Length;i++)
			{
				if(ProvinceName.IndexOf(citylist[i])>=0)
					return ProvinceName;
			}
			return CityName;
		}
	}
}
