/*
 * Tests for DataManager. System data is stored encrypted in sys.dat under the data folder of
 * MyDocumentDirectory and read back by the next manager; a file that won't decrypt gives an empty
 * store and a log entry. Items are looked up by name and type and frozen when the manager is
 * disposed. Other tests cover creating a missing configuration file, the one-second timer that
 * reaches both the manager and its ITimerItem items, the app name and version, and CustomVersion
 * parsing and comparison. Most tests use a short-lived manager from Ui.NewManager inside using, so
 * Dispose is what writes the data.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Common.Data;
using Common.Manager;
using Xunit;

namespace Common.Tests
{
    public class ManagerTests
    {
        static string DataFile(string name)
        {
            return Path.Combine(Ui.Manager.MyDocumentDirectory, "data", name);
        }

        [Fact]
        public void SystemDataIsSavedEncryptedAndReadBackByTheNextManager()
        {
            // A fresh GUID gives the plain-text search below a value that cannot appear in the
            // file by chance.
            string token = Guid.NewGuid().ToString();
            using (DataManager first = Ui.NewManager())
            {
                first.SystemData.Set("token", token);
                first.SystemData.Set("count", 3);
            }
            // Decodes the raw file as UTF-8 and requires that the token is absent, meaning it is
            // not stored as plain text.
            Assert.DoesNotContain(token, Encoding.UTF8.GetString(File.ReadAllBytes(DataFile("sys.dat"))));
            using (DataManager next = Ui.NewManager())
            {
                Assert.True(next.SystemData.IsContains("token"));
                Assert.Equal(token, next.SystemData.Get("token"));
                Assert.Equal(3, next.SystemData.Get<int>("count"));
                Assert.Null(next.SystemData.Get("missing"));
                // A missing key gives null from Get and the default 0 from Get<int>.
                Assert.Equal(0, next.SystemData.Get<int>("missing"));
            }
        }

        [Fact]
        public void ASysDatThatWillNotDecryptGivesAnEmptyStoreAndALogLine()
        {
            DataManager shared = Ui.Manager;
            string password = shared.CryptPassword;
            // The test relies on managers from Ui.NewManager taking the shared manager's
            // CryptPassword, so the writer encrypts with a different password.
            shared.CryptPassword = "another password";
            try
            {
                using (DataManager writer = Ui.NewManager())
                {
                    writer.SystemData.Set("token", "written with another password");
                }
            }
            finally
            {
                // Restored in finally so later managers, including the reader below, use the usual
                // password even if writing throws.
                shared.CryptPassword = password;
            }
            // The reader must add to the log when it fails to decrypt.
            int logLength = Ui.Log.Length;
            using (DataManager reader = Ui.NewManager())
            {
                Assert.False(reader.SystemData.IsContains("token"));
            }
            Assert.True(Ui.Log.Length > logLength);
        }

        class CountingItem : NonvolatileDataItem
        {
            public int Frozen;
            /// <summary>
            /// Counts calls and reports success, so the test can check that Freeze ran exactly
            /// once.
            /// </summary>
            public override bool Freeze() { Frozen++; return true; }
        }

        [Fact]
        public void ItemsAreFoundByNameAndTypeAndFrozenAtDispose()
        {
            CountingItem item = new CountingItem();
            using (DataManager manager = Ui.NewManager())
            {
                manager.AddItem("counting", item);
                Assert.Same(item, manager.DataItem("counting"));
                Assert.Same(item, manager.DataItem<CountingItem>());
                Assert.Same(item, manager.DataItem<CountingItem>("counting"));
                // The name matches but the type does not, so the lookup gives null.
                Assert.Null(manager.DataItem<SystemDataItem>("counting"));
                Assert.Same(manager.SystemData, manager.DataItem<SystemDataItem>());
                Assert.Equal(0, item.Frozen);
            }
            // Freeze ran once, during Dispose and not before.
            Assert.Equal(1, item.Frozen);
        }

        class ConfigManager : DataManager
        {
            protected override void CreateConfig(XmlElement root)
            {
                // Fills the new root when no configuration file exists.
                root.AppendChild(root.OwnerDocument.CreateElement("server")).InnerText = "localhost";
            }
        }

        [Fact]
        public void AMissingConfigIsCreatedThenReadAndAnExistingOneIsRead()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationConfig.xml");
            // Deleting the file forces the first LoadConfig down the create path.
            File.Delete(path);
            ConfigManager manager = new ConfigManager();
            manager.LoadConfig();
            Assert.True(File.Exists(path));
            Assert.Equal("localhost", manager.Config["server"].InnerText);

            // Loading again reads the edited file, not the value CreateConfig writes.
            File.WriteAllText(path, "<config><server>edited</server></config>");
            manager.LoadConfig();
            Assert.Equal("edited", manager.Config["server"].InnerText);
            File.Delete(path);
        }

        class TickingManager : DataManager
        {
            public int Ticks;
            /// <summary>
            /// Interlocked because timer callbacks run on another thread than the test.
            /// </summary>
            protected override void OnTimer(DateTime now) { Interlocked.Increment(ref Ticks); }
        }

        class TickingItem : DataItemBase, ITimerItem
        {
            public int Ticks;
            public void OnTimer(DateTime now) { Interlocked.Increment(ref Ticks); }
        }

        [Fact]
        public void TheTimerRunsEverySecondUntilStopped()
        {
            TickingManager manager = new TickingManager();
            TickingItem item = new TickingItem();
            manager.AddItem("ticking", item);
            manager.StartTimer();
            // Starting again replaces the timer rather than adding a second one.
            manager.StartTimer();
            // 3.5 seconds at one tick per second gives about 3 ticks; 2 to 4 allows for timing
            // jitter. A duplicate timer would push the count past 4.
            Thread.Sleep(3500);
            manager.StopTimer();
            // Leaves time for a callback already running when the timer stopped.
            Thread.Sleep(200);
            int ticks = item.Ticks;
            Assert.InRange(manager.Ticks, 2, 4);
            // Equal counts mean every tick reached both the manager and the item.
            Assert.Equal(manager.Ticks, ticks);
            Thread.Sleep(1500);
            // No ticks arrive after StopTimer.
            Assert.Equal(ticks, item.Ticks);
        }

        [Fact]
        public void AppInfoComesFromTheLibraryAssembly()
        {
            Assert.Equal("Common", Ui.Manager.AppName);
            // Only three version parts are expected in the string.
            Assert.Equal("1.0.0", Ui.Manager.AppVersion.ToString());
        }

        [Fact]
        public void VersionsParseMissingAndBadPartsAsZeroAndCompareByPart()
        {
            // A missing part becomes 0, and a non-numeric part such as x also becomes 0. A
            // four-part Version drops its fourth part.
            Assert.Equal("2.1.0", new DataManager.CustomVersion("2.1").ToString());
            Assert.Equal("2.0.3", new DataManager.CustomVersion("2.x.3").ToString());
            Assert.Equal("3.4.5", new DataManager.CustomVersion(new Version(3, 4, 5, 6)).ToString());
            // Parts compare as numbers, so 10 beats 9, unlike a string compare of "1.10" with
            // "1.9".
            Assert.True(new DataManager.CustomVersion("1.10.0").CompareTo(new DataManager.CustomVersion("1.9.9")) > 0);
            // An earlier part decides before any later part, so 1.99.99 is less than 2.0.0.
            Assert.True(new DataManager.CustomVersion("1.99.99").CompareTo(new DataManager.CustomVersion("2.0.0")) < 0);
            Assert.True(new DataManager.CustomVersion("2.0.3").CompareTo(new DataManager.CustomVersion("2.0.4")) < 0);
            // Because x parses as 0, "2.x.3" compares equal to "2.0.3".
            Assert.Equal(0, new DataManager.CustomVersion("2.x.3").CompareTo(new DataManager.CustomVersion("2.0.3")));
        }
    }
}
