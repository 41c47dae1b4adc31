/*
 * Registers Resource as a library resource designer whose id values are updated on first use.
 */
#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("SoldaVo.Droid.Resource", IsApplication=false)]

namespace SoldaVo.Droid
{


	public partial class Resource
	{

		/// <summary>
		/// A static constructor, so the update runs once before any Resource member is first read.
		/// </summary>
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
