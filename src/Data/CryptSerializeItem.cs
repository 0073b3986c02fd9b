/*
 * Overrides SerializeItem's byte conversion so that data is binary-serialized through the
 * encryptor from Crypt.CreateRijndaelManaged on write, and read back through the matching
 * decryptor. Both directions use DataManager's CryptPassword unless a caller passes a password.
 * Failures are logged and returned as null rather than thrown, so a wrong password or corrupt
 * bytes show up as a null result.
 */
using Common.Manager;
using Common.Util.Crypt;
using Common.Util.Log;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
namespace Common.Data
{
    public class CryptSerializeItem : SerializeItem
    {
        public CryptSerializeItem()
        {
        }
        protected override byte[] ToBytes(object data)
        {
            return ToBytes(data, DataManager.GetInstance().CryptPassword);
        }
        /// <summary>
        /// A null input returns null without encrypting. The CryptoStream is disposed before
        /// ToArray is called, which flushes the final padded block into memoryStream; ToArray still
        /// works after the MemoryStream is closed.
        /// </summary>
        protected virtual byte[] ToBytes(object data, string password)
        {
            byte[] result;
            if (data == null)
            {
                result = null;
            }
            else
            {
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (ICryptoTransform cryptoTransform = Crypt.CreateRijndaelManaged(password).CreateEncryptor())
                        {
                            using (CryptoStream serializationStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                            {
                                new BinaryFormatter().Serialize(serializationStream, data);
                            }
                        }
                        return memoryStream.ToArray();
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(e);
                }
                result = null;
            }
            return result;
        }
        protected override object FromBytes(byte[] bin)
        {
            return FromBytes(bin, DataManager.GetInstance().CryptPassword);
        }
        /// <summary>
        /// bin must be the output of ToBytes made with the same password. A null array makes the
        /// MemoryStream constructor throw; that exception is caught and logged, so the result is
        /// null.
        /// </summary>
        protected virtual object FromBytes(byte[] bin, string password)
        {
            object result = null;
            try
            {
                using (MemoryStream memoryStream = new MemoryStream(bin))
                {
                    using (ICryptoTransform cryptoTransform = Crypt.CreateRijndaelManaged(password).CreateDecryptor())
                    {
                        using (CryptoStream serializationStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
                        {
                            result = new BinaryFormatter().Deserialize(serializationStream);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
            return result;
        }
    }
}
