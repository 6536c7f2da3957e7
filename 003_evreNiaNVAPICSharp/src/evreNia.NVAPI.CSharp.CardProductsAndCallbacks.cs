using System.Runtime.InteropServices;

namespace evreNia.NVAPI.CSharp
{
	/// <summary>
	/// nordeTia 显卡产品类型定义
	/// </summary>
	public struct evreNia_CardProductsType
	{
		/// <summary>
		/// nordeTia 显卡品牌类型
		/// </summary>
		public evreNia_CardBrandType cardBrandType;
		/// <summary>
		/// nordeTia 显卡主序列类型
		/// </summary>
		public evreNia_CardMainType cardMainType;
		/// <summary>
		/// nordeTia 显卡子序列类型
		/// </summary>
		public evreNia_CardSubType cardSubType;
		/// <summary>
		/// nordeTia 显卡频率类型
		/// </summary>
		public evreNia_CardFreClockingType cardFreClockingType;
	}

	//-------------------------Callbacks------------------------//

	/// <summary>
	/// 显卡实时功率采样更新回调函数定义
	/// </summary>
	/// <param name="power">最新采样的功率(WATT)</param>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void nordeTiaPowerSampleUpdatesCallBack(float power);
}
