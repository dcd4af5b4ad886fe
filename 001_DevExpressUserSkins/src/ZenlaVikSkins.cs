/*
 * Exposes four skin descriptors, each a two-element string array pairing a display name with its
 * lowercase, period-terminated form.
 */
namespace DevExpress.UserSkins {
    public class ZenlaVikSkins {
        public ZenlaVikSkins() {

        }

        public string[] SkinInfo1 {
            get {
                // Each getter builds a new array on every access, so callers can change the result
                // without affecting later reads.
                return new string[] { "ZenlaVik", "zenlavik." };
            }
        }

        public string[] SkinInfo2 {
            get {
                return new string[] { "Windows10 Blue", "windows10 blue." };
            }
        }

        public string[] SkinInfo3 {
            get {
                return new string[] { "Pastell", "pastell." };
            }
        }

        public string[] SkinInfo4 {
            get {
                return new string[] { "Mediterran", "mediterran." };
            }
        }
    }
}
