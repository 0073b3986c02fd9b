/*
 * Stores a serializable object as an encrypted file under BaseDirectory, with a cipher stream
 * between the binary formatter and the file. The parameterless Save and Load read the password
 * from DataManager on each call, so both must see the same password for a saved file to be read
 * back.
 */
using System;
using Common.Util.Log;
using System.Runtime.Serialization.Formatters.Binary;
using Common.Util.Crypt;
using System.Security.Cryptography;
using System.IO;
using System.Xml.Serialization;
using Common.Util.Convert;
using Common.Manager;

namespace Common.Data
{
    /// <summary>
    ///不揮発性暗号化データアイテム
    /// </summary>
    public class NonvolatileCryptDataItem : NonvolatileDataItem
    {
        public NonvolatileCryptDataItem() : base() { }

        protected override bool Save(object data)
        {
            return Save(data, DataManager.GetInstance().CryptPassword);
        }

        protected virtual bool Save(object data, string password)
        {
            if (data == null) return false;

            try
            {
                // The using blocks are disposed in reverse order, so the CryptoStream closes first
                // and writes its final block before the file is closed.
                using (FileStream fs = new FileStream(Path.Combine(BaseDirectory, FileName), FileMode.Create))
                using (ICryptoTransform transform = Crypt.CreateRijndaelManaged(password).CreateEncryptor())
                using (CryptoStream cs = new CryptoStream(fs, transform, CryptoStreamMode.Write))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(cs, data);
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }

            return false;
        }

        protected override object Load()
        {
            return Load(DataManager.GetInstance().CryptPassword);
        }

        protected virtual object Load(string password)
        {
            // Unlike the base Load, a missing or unreadable file yields a plain object rather than
            // null, so callers must test the result's type.
            object data = new object();

            string fname = Path.Combine(BaseDirectory, FileName);
            try
            {
                // Returning here skips decryption entirely when nothing has been saved yet.
                if (!File.Exists(fname)) return data;

                using (FileStream fs = new FileStream(fname, FileMode.Open))
                using (ICryptoTransform transform = Crypt.CreateRijndaelManaged(password).CreateDecryptor())
                using (CryptoStream cs = new CryptoStream(fs, transform, CryptoStreamMode.Read))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    data = formatter.Deserialize(cs);
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }

            return data;
        }
    }
}
