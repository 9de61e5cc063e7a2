#pragma warning disable 1591

namespace LinphoneXamarin.Android {
	
	
	/// <summary>Helper classes that expose any resources in this assembly.</summary>
	public partial class Resource {
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
