#pragma warning disable 1591

namespace Seldavex.Mobile {
	
	
	/// <summary>
	/// Gets the Id values for the custom types of this .apk
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f070000
			public const int authenticator = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int authenticatorBeta = 2131165185;
			
			// aapt resource value: 0x7f070002
			public const int authenticatordebug = 2131165186;
			
			// aapt resource value: 0x7f070003
			public const int authenticatornext = 2131165187;
			
			// aapt resource value: 0x7f070004
			public const int custom_overflow_menu_items = 2131165188;
			
			// aapt resource value: 0x7f070005
			public const int filepaths = 2131165189;
			
			// aapt resource value: 0x7f070006
			public const int network_security_config = 2131165190;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
