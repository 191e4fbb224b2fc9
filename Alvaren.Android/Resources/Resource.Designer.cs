#pragma warning disable 1591

namespace Alvaren.Droid {
	
	
	public partial class Resource {
		
		public partial class Style {

            static Style()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style()
            {
            }
        }
        
        public class Xml {

            static Xml()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private  Xml() {
			}

            // aapt resource value: 0x7f070000
            public const int file_paths = 2131165184;
        }
    }
}
#pragma warning restore 1591
