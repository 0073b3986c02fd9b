/*
 * Keeps named values in a dictionary and persists the whole dictionary as one encrypted file,
 * sys.dat by default. Freeze writes it out, and Recycle replaces the in-memory dictionary with the
 * file's contents, so values set since the last Freeze are lost if Recycle runs first.
 */
using System.Collections.Generic;
using Common.Manager;
using Common.Util.Log;
using System.Runtime.Serialization.Formatters.Binary;

namespace Common.Data
{
    /// <summary>
    /// システムに必要な比較的薄いデータを格納したデータアイテム
    /// 暗号化してファイルに読み出す
    /// </summary>
    public class SystemDataItem : NonvolatileCryptDataItem
    {
        /// <summary>
        /// 保存ファイル名
        /// </summary>
        public override string FileName
        {
            get { return m_filename; }
            set { m_filename = value; }
        }

        //各種データ
        protected Dictionary<string, object> m_data = new Dictionary<string, object>();

        protected string m_filename = "sys.dat";

        public SystemDataItem() : base() { }

        /// <summary>
        /// 指定した名称のデータを持っているかどうか
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsContains(string name)
        {
            return m_data.ContainsKey(name);
        }

        /// <summary>
        /// 指定した名称でオブジェクトを設定する
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        public void Set(string name, object data)
        {
            // Assigning through the indexer adds a new name or overwrites an existing one, so a
            // duplicate name never throws.
            m_data[name] = data;
        }

        /// <summary>
        /// 指定した名称のオブジェクトを取得する
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object Get(string name)
        {
            if (m_data.ContainsKey(name))
            {
                return m_data[name];
            }
            return null;
        }

        /// <summary>
        /// 指定した名称のオブジェクトを取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public T Get<T>(string name)
        {
            if (m_data.ContainsKey(name))
            {
                // A stored value of another type throws InvalidCastException. An absent name gives
                // default(T), such as 0 for int.
                return (T)m_data[name];
            }

            return default(T);
        }


        public override bool Freeze()
        {
            return Save(m_data);
        }

        public override bool Recycle()
        {
            // A missing file makes Load return a bare object, so the as-cast yields null, the
            // dictionary is reset to empty, and false is returned.
            m_data = Load() as Dictionary<string, object>;
            if (m_data == null)
            {
                m_data = new Dictionary<string, object>();
                return false;
            }

            return true;
        }
    }

}
