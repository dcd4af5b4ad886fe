/*
 * Turns a GUID into a short URL-safe Base64 token and back, swapping "/" and "+" for "-" and "_"
 * and dropping the padding.
 */
using System;

namespace ZallaFen
{
    public class GuidHelper
    {
        public static Guid NewGuid()
        {
            return Guid.NewGuid();
        }

        public static string Base64Id(Guid id)
        {
            return Convert.ToBase64String(id.ToByteArray());
        }

        // 22 vs 24 chars  
        public static string UrlFriendlyGuid(Guid id)
        {
            return ToStringFromGuid(id);
        }

        public static string ToStringFromGuid(Guid id)
        {
            return Base64Id(id).Replace("/", "-").Replace("+", "_").Replace("=", string.Empty);
        }

        public static Guid ToGuidFromString(string id)
        {
            // Adds back the two "=" that 16 bytes always pad to, so the input must be the
            // 22-character form.
            var base64Image = Convert.FromBase64String(id.Replace("-", "/").Replace("_", "+") + "==");
            return new Guid(base64Image);
        }
    }
}
