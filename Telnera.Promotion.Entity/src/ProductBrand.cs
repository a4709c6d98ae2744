namespace Telnera.Promotion.Entity
{
	/// <summary>
	/// Pairs one product class with one brand.
	/// </summary>
	public class ProductBrand
	{
		
		/// <summary>
		/// 分类
		/// </summary>
		public ProductClass Class;
		
		/// <summary>
		/// 品牌
		/// </summary>
		public Brand Brand;

		
	}
}
