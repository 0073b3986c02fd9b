/*
 * Converts objects to and from byte arrays with the binary formatter, for subclasses that keep
 * data in memory rather than in files. Failures are logged and turned into fallback values instead
 * of exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Common.Util.Log;

namespace Common.Data
{
    /// <summary>
    /// シリアライズのための基本クラス
    /// </summary>
    public class SerializeItem : DataItemBase
    {
        /// <summary>
        /// オブジェクトをバイナリ列に変換する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected virtual byte[] ToBytes(object data)
        {
            // Null input and a failed serialization both give null.
            if (data == null)
            {
                return null;
            }
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(ms, data);

                    return (ms.ToArray());
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }

            return null;
        }

        /// <summary>
        /// バイナリ列をオブジェクトに変換する
        /// </summary>
        /// <param name="bin"></param>
        /// <returns></returns>
        protected virtual object FromBytes(byte[] bin)
        {
            // On failure, including a null array that makes the MemoryStream constructor throw, a
            // bare object is returned, so callers check its type rather than test for null.
            object data = new object();

            try
            {
                using (MemoryStream ms = new MemoryStream(bin))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    data = formatter.Deserialize(ms);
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
