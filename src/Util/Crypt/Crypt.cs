/*
 * Creates a Rijndael cipher whose key and initialisation vector both come from one PBKDF2
 * derivation of the password with the DataManager salt. The same password and salt therefore
 * always give the same key and IV.
 */
using System.Security.Cryptography;
using System.Text;
using Common.Manager;

namespace Common.Util.Crypt
{
    /// <summary>
    /// 暗号化
    /// </summary>
    public static class Crypt
    {
        /// <summary>
        /// パスワードとDataManagerのソルトから鍵と初期化ベクタを生成したRijndaelManagedを作成する
        /// </summary>
        public static RijndaelManaged CreateRijndaelManaged(string password)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            using (Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(DataManager.GetInstance().CryptSaltString)))
            {
                // Successive GetBytes calls continue the same derived stream, so the IV is the
                // bytes that follow the key. With the default 256-bit key and 128-bit block that
                // is 32 bytes, then 16.
                rijndael.Key = deriveBytes.GetBytes(rijndael.KeySize / 8);
                rijndael.IV = deriveBytes.GetBytes(rijndael.BlockSize / 8);
            }
            return rijndael;
        }
    }
}
