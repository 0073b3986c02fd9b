/*
 * Persists an object to a file with the binary formatter, in a folder named by BaseDirectoryName
 * under the DataManager document directory. Subclasses supply FileName, override Freeze to write
 * their state through Save, and override Recycle to restore it through Load. Both default to doing
 * nothing and returning false. Errors are logged, never thrown, so the return values are the only
 * sign of failure.
 */
using System;
using Common.Manager;
using System.IO;
using Common.Util.Log;
using System.Runtime.Serialization.Formatters.Binary;

namespace Common.Data
{
    /// <summary>
    /// 不揮発データアイテム
    /// </summary>
    public class NonvolatileDataItem : SerializeItem
    {
        /// <summary>
        /// 保存用のディレクトリ
        /// </summary>
        public string BaseDirectoryName
        {
            get { return m_baseDirName; }
            set { m_baseDirName = value; }
        }
        protected string m_baseDirName = "data";

        public string BaseDirectory
        {
            get
            {
                // The path is rebuilt on every access, so a change to BaseDirectoryName takes
                // effect at once, and the folder is created if it is absent.
                string dir = Path.Combine(DataManager.GetInstance().MyDocumentDirectory, m_baseDirName);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return dir;
            }
        }

        /// <summary>
        /// 保存ファイル名
        /// </summary>
        public virtual string FileName
        {
            get { return string.Empty; }
            set { }
        }

        public NonvolatileDataItem() : base() { }

        /// <summary>
        /// データアイテムをファイルに書き出す
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected virtual bool Save(object data)
        {
            // Null is rejected before any file is opened, so an existing file is left untouched.
            if (data == null) return false;

            try
            {
                // FileMode.Create replaces any existing file of that name.
                using (FileStream fs = new FileStream(Path.Combine(BaseDirectory, FileName), FileMode.Create))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(fs, data);

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }

            return false;
        }

        /// <summary>
        /// データアイテムをファイルから読み込む
        /// </summary>
        /// <returns></returns>
        protected virtual object Load()
        {
            // A missing file and a failed read both return null. Save never writes null, so null
            // always means nothing was loaded.
            object data = null;

            string fname = Path.Combine(BaseDirectory, FileName);
            try
            {
                if (!File.Exists(fname)) return data;

                using (FileStream fs = new FileStream(fname, FileMode.Open))
                {
                BinaryFormatter formatter = new BinaryFormatter();
                    data = formatter.Deserialize(fs);
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }

            return data;
        }

        /// <summary>
        /// 最新状態をデータアイテムとして保存あるいは反映する
        /// </summary>
        /// <returns></returns>
        public virtual bool Freeze()
        {
            // In this base class nothing is persisted, and false tells the caller so.
            return false;
        }

        /// <summary>
        /// データアイテムを最新状態に反映する
        /// </summary>
        /// <returns></returns>
        public virtual bool Recycle()
        {
            return false;
        }
    }
}
