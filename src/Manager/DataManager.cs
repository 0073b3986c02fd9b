/*
 * Keeps one process-wide manager that holds named data items, application info, the config XML and
 * a one-second timer. The first DataManager built becomes the instance GetInstance returns. The
 * constructor registers the main-form and system data items, and Dispose stops the timer, copies
 * window state into the form item, freezes every nonvolatile item and disposes every disposable
 * item. The timer raises OnTimer and then ITimerItem.OnTimer on each registered item, off the UI
 * thread.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Common.Data;
using Common.Dialog;
using Common.Forms;

namespace Common.Manager
{
	public class DataManager : IDisposable
	{
		/// <summary>
		/// Three-part version that parses partial strings, where a missing or non-numeric part
		/// stays 0: "2.5" becomes 2.5.0 and "3.x.1" becomes 3.0.1.
		/// </summary>
		public class CustomVersion : IComparable<CustomVersion>
		{
			protected int m_major;
			protected int m_minor;
			protected int m_build;

			public int Major { get { return m_major; } }
			public int Minor { get { return m_minor; } }
			public int Build { get { return m_build; } }

			protected CustomVersion()
			{ }
			public CustomVersion(Version version)
			{
				m_major = version.Major;
				m_minor = version.Minor;
				m_build = version.Build;
			}
			public CustomVersion(string version)
			{
				string[] versions = version.Split('.');
				int.TryParse(versions[0], out m_major);
				if (2 <= versions.Length)
				{
					int.TryParse(versions[1], out m_minor);
				}
				if (3 <= versions.Length)
				{
					int.TryParse(versions[2], out m_build);
				}
			}

			public override string ToString()
			{
				return $"{m_major}.{m_minor}.{m_build}";
			}

			public int CompareTo(CustomVersion other)
			{
				// Compares major, then minor, then build, so 1.10.0 sorts after 1.9.5.
				if (this.m_major != other.Major) return this.m_major.CompareTo(other.Major);
				if (this.m_minor != other.Minor) return this.m_minor.CompareTo(other.Minor);
				return this.m_build.CompareTo(other.Build);
			}
		}


		protected static DataManager m_manager;
		public static DataManager GetInstance()
		{
			return m_manager;
		}

		protected Dictionary<string, DataItemBase> m_dataitem = new Dictionary<string, DataItemBase>();

		protected Form m_mainform;
		public Form MainForm { get { return m_mainform; } set { m_mainform = value; } }

		protected string m_document_directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Application.CompanyName, Application.ProductName);
		protected string m_application_directory = AppDomain.CurrentDomain.BaseDirectory;

		protected XmlElement m_config;
		protected string m_app_name;
		protected CustomVersion m_app_version;

		protected System.Timers.Timer m_timer;

		protected string m_cryptpassword = "CRYPT_PASSWORD_PLACEHOLDER";
		protected string m_cryptsalt = "CRYPT_SALT_PLACEHOLDER";

		protected string m_application_link = "https://www.welvozo.example";


		public string AppName { get { return m_app_name; } }
		public CustomVersion AppVersion { get { return m_app_version; } }
		public string AppLink { get { return m_application_link; } }
		public XmlElement Config { set { m_config = value; } get { return m_config; } }
		public string MyDocumentDirectory { get { return m_document_directory; } }
		public string AppDirectory { get { return m_application_directory; } }
		public virtual string CryptPassword { set { m_cryptpassword = value; } get { return m_cryptpassword; } }
		public virtual string CryptSaltString { get { return m_cryptsalt; } }
		public SystemDataItem SystemData { get { return DataItem<SystemDataItem>("システムデータ管理"); } }


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DataManager()
		{
			// インスタンス保持
			if (m_manager == null)
			{
				// Only the first instance is kept, so a later DataManager never replaces the one
				// GetInstance returns.
				m_manager = this;
			}
			// アプリケーションの情報取得
			SetAppInfo();
			// 暗号化情報設定
			SetCryptInfo();
			// メインフォームデータ生成＆読み込み
			FormInfoItem formdatainfo = new FormInfoItem();
			// When Recycle reports false, the item gets fresh FormInfoData so LoadMainFormData
			// always has values to read.
			if (!formdatainfo.Recycle())
			{
				formdatainfo.Data = new FormInfoData();
			}
			this.AddItem("メインフォームデータ管理", formdatainfo);
			// システムデータ生成＆読み込み
			SystemDataItem systemdatainfo = new SystemDataItem();
			// The result of Recycle is not checked here, so the system item is registered whether
			// or not it reported success.
			systemdatainfo.Recycle();
			this.AddItem("システムデータ管理", systemdatainfo);
		}
		/// <summary>
		/// Timer ticks are stopped first, then window values are written into the form item before
		/// SaveAllData freezes items, so that item carries the current window state.
		/// </summary>
		public virtual void Dispose()
		{
			// タイマー停止
			this.StopTimer();
			// メインフォームデータ保存
			SaveMainFormData();
			// その他のデータ保存
			SaveAllData();
			// 全データ廃棄
			foreach (var item in m_dataitem)
			{
				// Only items that implement IDisposable are disposed, and they stay in the
				// dictionary afterwards.
				if (item.Value is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
		}
		/// <summary>
		/// アプリケーションの情報取得
		/// </summary>
		protected virtual void SetAppInfo()
		{
			// Product name comes from AssemblyProductAttribute and the version from the executing
			// assembly's name.
			m_app_name = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product;
			m_app_version = new CustomVersion(Assembly.GetExecutingAssembly().GetName().Version);
		}
		protected virtual void SetCryptInfo()
		{
		}
		/// <summary>
		/// データアイテム追加※この基底クラスが破棄される時、データアイテムも自動で破棄される
		/// </summary>
		public void AddItem(string itemname, DataItemBase dataitem)
		{
			// Dictionary.Add throws ArgumentException if the name is already registered.
			m_dataitem.Add(itemname, dataitem);
		}
		/// <summary>
		/// データアイテム取得
		/// </summary>
		public DataItemBase DataItem(string itemname)
		{
			// Throws KeyNotFoundException when no item has this name.
			return m_dataitem[itemname];
		}
		/// <summary>
		/// データアイテム取得
		/// </summary>
		public T DataItem<T>()
			where T : DataItemBase
		{
			// Returns the first item of type T in dictionary enumeration order, and throws
			// InvalidOperationException if none exists.
			return m_dataitem.Values.First((item) => item is T) as T;
		}
		/// <summary>
		/// データアイテム取得
		/// </summary>
		public T DataItem<T>(string itemname)
			where T : DataItemBase
		{
			// Returns null, not an exception, when the named item exists but is not a T.
			return m_dataitem[itemname] as T;
		}
		/// <summary>
		/// 全データ保存
		/// </summary>
		protected void SaveAllData()
		{
			foreach (var item in m_dataitem)
			{
				// Freeze is called only on NonvolatileDataItem entries, and other items are left
				// as they are.
				if (item.Value is NonvolatileDataItem dataitem)
				{
					dataitem.Freeze();
				}
			}
		}
		/// <summary>
		/// メインフォームデータ保存
		/// </summary>
		protected void SaveMainFormData()
		{
			// MainForm must be set before this runs, because every window value is read from it.
			FormInfoItem dataitem = this.DataItem("メインフォームデータ管理") as FormInfoItem;
			dataitem.WindowState = m_mainform.WindowState;
			switch (m_mainform.WindowState)
			{
				case FormWindowState.Normal:
					dataitem.Size = m_mainform.Size;
					dataitem.Location = m_mainform.Location;
					break;
				// When the form is maximized or minimized, RestoreBounds holds the normal-state
				// bounds, so restoring later brings back the last normal size and position.
				default:
					dataitem.Size = new Size(m_mainform.RestoreBounds.Width, m_mainform.RestoreBounds.Height);
					dataitem.Location = new Point(m_mainform.RestoreBounds.X, m_mainform.RestoreBounds.Y);
					break;
			}
		}
		/// <summary>
		/// メインフォームデータ読み込み
		/// </summary>
		public void LoadMainFormData()
		{
			// Size and Location are set before WindowState, so a form restored as maximized still
			// has normal bounds to return to.
			FormInfoItem data = this.DataItem("メインフォームデータ管理") as FormInfoItem;
			m_mainform.Size = data.Size;
			m_mainform.Location = data.Location;
			m_mainform.WindowState = data.WindowState;
		}
		/// <summary>
		/// 終了確認
		/// </summary>
		public bool CheckExit(IWin32Window owner)
		{
			using (var dialog = new YesNoDialog("アプリケーションを終了しますか？"))
			{
				// On OK, CloseFlg is set on the singleton's main form, which must be a BaseForm,
				// and true is returned. Any other result returns false.
				if (dialog.ShowDialog(owner) == DialogResult.OK)
				{
					(GetInstance().m_mainform as BaseForm).CloseFlg = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// configの読み込み
		/// </summary>
		public void LoadConfig()
		{
			XmlDocument doc = new XmlDocument();
			// When the config file is missing, one is written first with an XML declaration and a
			// "config" root that CreateConfig can fill.
			if (!System.IO.File.Exists(Path.Combine(m_application_directory, "ApplicationConfig.xml")))
			{
				XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
				XmlElement root = doc.CreateElement("config");
				this.CreateConfig(root);
				doc.AppendChild(declaration);
				doc.AppendChild(root);
				using (FileStream fs = new FileStream(Path.Combine(m_application_directory, "ApplicationConfig.xml"), FileMode.Create))
				{
					doc.Save(fs);
				}
			}
			// The file is always reloaded from disk, so m_config reflects the saved file even just
			// after creating it.
			using (FileStream fs = new FileStream(Path.Combine(m_application_directory, "ApplicationConfig.xml"), FileMode.Open))
			{
				doc.Load(fs);
			}
			m_config = doc.DocumentElement;
		}
		protected virtual void CreateConfig(XmlElement root)
		{
		}

		public virtual Stream GetResourceStream(string name) { return null; }
		public virtual Stream GetResourceStream(string name, bool inresourcedir) { return null; }

		public virtual Bitmap GetBitmapResource(string name) { return null; }
		public virtual Image GetBitmapResource(string name, Size size) { return null; }

		/// <summary>
		/// タイマー開始
		/// </summary>
		public void StartTimer()
		{
			// 既にタイマーが開始していたら止める
			if (m_timer != null)
			{
				// A running timer is disposed before a new one is made, so ticks never come from
				// two timers at once.
				m_timer.Dispose();
			}
			// 新規タイマー
			m_timer = new System.Timers.Timer(1000);
			m_timer.Elapsed += m_timer_Elapsed;
			m_timer.Start();
		}
		/// <summary>
		/// 毎秒実行イベント
		/// </summary>
		private void m_timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// One timestamp is shared by the manager's OnTimer and every item's OnTimer in the
			// same tick.
			var now = DateTime.Now;
			OnTimer(now);
			// 毎秒データ更新必要なデータ処理
			foreach (var item in m_dataitem)
			{
				if (item.Value is ITimerItem dataitem)
				{
					// Elapsed runs on a thread-pool thread, so each item is locked while it
					// updates, serializing with other code that locks the same item.
					lock (dataitem)
					{
						dataitem.OnTimer(now);
					}
				}
			}
		}
		protected virtual void OnTimer(DateTime now)
		{
		}
		/// <summary>
		/// タイマー終了
		/// </summary>
		public void StopTimer()
		{
			if (m_timer != null)
			{
				// The timer is only stopped, not disposed, and StartTimer disposes it when called
				// again.
				m_timer.Stop();
			}
		}
	}
}
