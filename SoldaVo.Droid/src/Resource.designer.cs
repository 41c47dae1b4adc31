#pragma warning disable 1591

namespace SoldaVo.Droid {
	
	
	/// <summary>
	/// Class containing all references to resources in Resources.xml.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		
		public partial class Drawable {
			
			// aapt resource value: 0x7F010000
			public static int gs1_datamatrix_36 = 2130771968;
			
			// aapt resource value: 0x7F010001
			public static int Soldavo_powiekszone_s_64 = 2130771969;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7F020000
			public static int Tabbar = 2130837504;
			
			// aapt resource value: 0x7F020001
			public static int Toolbar = 2130837505;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7F030000
			public static int MainTheme = 2130903040;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}

#pragma warning restore 1591
