/*
 * Turns an encoded parameter string into query-string values, using a repeating-key XOR with
 * URL-encoding and Base64 layers. The constructor decodes once, and GetParam then looks up names
 * in the parsed collection.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace SchoolApp.includes
{
    class ASParam
    {
        protected NameValueCollection NVCQueryString;
        protected bool bParam = false;
        /// <summary>
        /// The argument must not be null. An empty string, or any decode or parse failure, leaves
        /// bParam false and the collection null.
        /// </summary>
        public ASParam(string sASParam)
        {
            if (sASParam.Length == 0)
            {
                return;
            }

            try
            {
                string Param = Decrypt(sASParam);
                NVCQueryString = System.Web.HttpUtility.ParseQueryString(Param);
                bParam = true;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Returns "" for an empty name or a missing name. If the constructor failed, the null
        /// collection throws inside the try, and the method also returns "".
        /// </summary>
        public string GetParam(string sParasSecTitle)
        {
            if (sParasSecTitle.Length == 0)
            {
                return "";
            }
            try
            {
                string sValue = NVCQueryString[sParasSecTitle];

                if (sValue == null)
                {
                    return "";
                }
                return sValue;
            }
            catch { }
            return "";
        }

        #region 加密、傳解密

        public static string Encrypt(string StrEncrypt)
        {
            string strkey = "YOUR_PARAM_KEY";
            return Encrypt(StrEncrypt, strkey);
        }
        /// <summary>
        /// Each character is XORed with the key character at i % key length; for example, with a
        /// 3-character key, index 3 reuses key character 0. The result is then URL-encoded and
        /// Base64-encoded with the default encoding.
        /// </summary>
        public static string Encrypt(string StrEncrypt, string strkey)
        {
            string Key = "";
            if (StrEncrypt.Length == 0)
            {
                Key = "";
            }

            for (int i = 0; i < StrEncrypt.Length; i++)
            {
                int c = StrEncrypt[i];

                Key += (char)(c ^ strkey[i % strkey.Length]);
            }
            Key = System.Web.HttpUtility.UrlEncode(Key);
            return Convert.ToBase64String(Encoding.Default.GetBytes(Key.Replace(" ", "+")));
        }

        public static string Decrypt(string StrDecrypt)
        {
            string strkey = "YOUR_PARAM_KEY";
            return Decrypt(StrDecrypt, strkey);
        }
        /// <summary>
        /// Reverses Encrypt: it Base64-decodes and URL-decodes, then applies the same XOR, because
        /// XOR with the same key character restores the original.
        /// </summary>
        public static string Decrypt(string StrDecrypt, string strkey)
        {
            string Key = "";

            StrDecrypt = Encoding.Default.GetString(Convert.FromBase64String(StrDecrypt.Replace("+", " ")));
            StrDecrypt = System.Web.HttpUtility.UrlDecode(StrDecrypt);
            if (StrDecrypt.Length == 0)
            {
                Key = "";
            }


            for (int i = 0; i < StrDecrypt.Length; i++)
            {
                int c = StrDecrypt[i];
                Key += (char)(c ^ strkey[i % strkey.Length]);
            }
            return Key;
        }

        #endregion 加密、傳解密
    }
}
