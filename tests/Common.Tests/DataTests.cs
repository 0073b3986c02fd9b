/*
 * Checks the data layer. It covers files written by plain and encrypted nonvolatile items, byte
 * serialisation with and without encryption, and logging of unreadable bytes and of messages. It
 * also covers the keyed cache with its callbacks, ageing, size limit and saved file, daily and
 * interval timers, and whole-day date ranges. Tests that use the data classes first evaluate
 * Ui.Manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Common.Data;
using Common.Util.Log;
using Xunit;

namespace Common.Tests
{
    public class DataTests
    {
        class NoteItem : NonvolatileDataItem
        {
            public string Text;
            /// <summary>
            /// The setter is empty, so every instance uses the same file name.
            /// </summary>
            public override string FileName { get { return "note.dat"; } set { } }
            public override bool Freeze() { return Save(Text); }
            /// <summary>
            /// Recycle succeeds only when Load returns a string, so a missing file gives false.
            /// </summary>
            public override bool Recycle() { Text = Load() as string; return Text != null; }
        }

        class SecretItem : NonvolatileCryptDataItem
        {
            public string Text;
            public override string FileName { get { return "secret.dat"; } set { } }
            public override bool Freeze() { return Save(Text); }
            public override bool Recycle() { Text = Load() as string; return Text != null; }
        }

        [Fact]
        public void NonvolatileItemsSaveToTheDataFolderAndLoadBack()
        {
            Ui.Manager.ToString();
            string text = "メモ " + Guid.NewGuid();
            NoteItem note = new NoteItem { Text = text };
            SecretItem secret = new SecretItem { Text = text };
            // Each file is deleted first so that Recycle on a fresh item fails. The later
            // successes then prove that Freeze has just written the files.
            File.Delete(Path.Combine(note.BaseDirectory, "note.dat"));
            Assert.False(new NoteItem().Recycle());
            File.Delete(Path.Combine(secret.BaseDirectory, "secret.dat"));
            Assert.False(new SecretItem().Recycle());

            Assert.True(note.Freeze());
            Assert.True(secret.Freeze());
            // The plain file holds the text as readable UTF-8 and the encrypted file does not. The
            // Guid makes the text unique to this run.
            Assert.Contains(text, Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(note.BaseDirectory, "note.dat"))));
            Assert.DoesNotContain(text, Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(secret.BaseDirectory, "secret.dat"))));
            NoteItem noteAgain = new NoteItem();
            SecretItem secretAgain = new SecretItem();
            Assert.True(noteAgain.Recycle());
            Assert.True(secretAgain.Recycle());
            Assert.Equal(text, noteAgain.Text);
            Assert.Equal(text, secretAgain.Text);
        }

        class Bytes : SerializeItem
        {
            public byte[] To(object data) { return ToBytes(data); }
            public object From(byte[] bin) { return FromBytes(bin); }
        }

        class CryptBytes : CryptSerializeItem
        {
            public byte[] To(object data) { return ToBytes(data); }
            public object From(byte[] bin) { return FromBytes(bin); }
        }

        [Fact]
        public void ObjectsTurnIntoBytesAndBackPlainOrEncrypted()
        {
            Ui.Manager.ToString();
            List<string> data = new List<string> { "一", "two" };
            Bytes plain = new Bytes();
            CryptBytes crypt = new CryptBytes();
            byte[] plainBytes = plain.To(data);
            byte[] cryptBytes = crypt.To(data);
            Assert.Contains("two", Encoding.UTF8.GetString(plainBytes));
            Assert.DoesNotContain("two", Encoding.UTF8.GetString(cryptBytes));
            Assert.Equal(data, plain.From(plainBytes));
            Assert.Equal(data, crypt.From(cryptBytes));
            // A null object serialises to null in both classes.
            Assert.Null(plain.To(null));
            Assert.Null(crypt.To(null));
        }

        [Fact]
        public void BytesThatAreNoObjectAreLogged()
        {
            int logLength = Ui.Log.Length;
            // Three bytes that are no serialised object. The plain reader returns a bare object
            // and the encrypted reader returns null. Each failure adds to Ui.Log, which is checked
            // by its growing length.
            object plain = new Bytes().From(new byte[] { 1, 2, 3 });
            Assert.Equal(typeof(object), plain.GetType());
            Assert.True(Ui.Log.Length > logLength);
            logLength = Ui.Log.Length;
            Assert.Null(new CryptBytes().From(new byte[] { 1, 2, 3 }));
            Assert.True(Ui.Log.Length > logLength);
        }

        [Fact]
        public void LinesGoToTheDaysLogFile()
        {
            string message = "テスト " + Guid.NewGuid();
            string error = "例外 " + Guid.NewGuid();
            Logger.Log(message, Logger.LogType.System);
            Logger.Log(new InvalidOperationException(error));
            string[] lines = Ui.Log.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            string messageLine = Array.Find(lines, line => line.Contains(message));
            // Both lines must begin with date and time, and the type name appears before the
            // message, as Logger.Log formats them.
            Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2} .*System.* " + message + "$", messageLine);
            Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2} .*InvalidOperationException: " + error, Array.Find(lines, line => line.Contains(error)));
        }

        [Serializable]
        public class Entry
        {
            public string Value;
        }

        [Fact]
        public void CacheCallsBackOnlyWhenMissingForcedOrToldToUpdate()
        {
            Ui.Manager.ToString();
            CacheInfo<Entry> cache = new CacheInfo<Entry>();
            List<string> updated = new List<string>();
            cache.CacheUpdated += (key, data) => updated.Add(key + "=" + data.Value);
            int calls = 0;
            // Each load call numbers itself and appends its first argument, so a value shows which
            // call produced it; v2b is the second call with "b".
            CacheInfo<Entry>.CachedDelegate load = args => new Entry { Value = "v" + (++calls) + args[0] };

            // "k" is missing, so it loads v1a. It is then present, so the argument "b" is ignored.
            // The true flag forces v2b. A check returning false keeps v2b, while a check that sees
            // "stale" reloads v3c. CacheUpdated fires once per load.
            Assert.Equal("v1a", cache.AddOrGet("k", load, "a").Value);
            Assert.Equal("v1a", cache.AddOrGet("k", load, "b").Value);
            Assert.Equal("v2b", cache.AddOrGet("k", true, load, "b").Value);
            Assert.Equal("v2b", cache.AddOrGet("k", args => false, new object[0], load, "c").Value);
            Assert.Equal("v3c", cache.AddOrGet("k", args => (string)args[0] == "stale", new object[] { "stale" }, load, "c").Value);
            Assert.Equal(new[] { "k=v1a", "k=v2b", "k=v3c" }, updated);
            // An absent key gives an Entry whose Value is null instead of throwing.
            Assert.Null(cache["missing"].Value);
        }

        class FastCache : CacheInfo<Entry>
        {
            public FastCache(double limitSize, TimeSpan limitTime) : base(limitSize, limitTime)
            {
                // Interval is set before StartTimer, so the timer starts with the short period.
                Interval = 100;
                StartTimer();
            }
        }

        [Fact]
        public void EntriesPastTheAgeOrSizeLimitGoOnTheTimer()
        {
            Ui.Manager.ToString();
            using (FastCache aging = new FastCache(double.PositiveInfinity, TimeSpan.FromMilliseconds(300)))
            {
                aging["old"] = new Entry();
                Thread.Sleep(800);
                // With no size limit, an entry older than its 300 ms age limit is gone after 800
                // ms.
                Assert.False(aging.Contains("old"));
            }
            using (FastCache sized = new FastCache(1, TimeSpan.MaxValue))
            {
                sized["first"] = new Entry();
                Thread.Sleep(20);
                sized["second"] = new Entry();
                Thread.Sleep(150);
                // With a size limit of 1, the timer drops the earlier entry and keeps the newer
                // one.
                Assert.False(sized.Contains("first"));
                Assert.True(sized.Contains("second"));
            }
        }

        [Fact]
        public void ANamedCacheIsSavedAtDisposeAndLoadedByTheNextOne()
        {
            Ui.Manager.ToString();
            string value = Guid.NewGuid().ToString();
            using (CacheInfo<Entry> cache = new CacheInfo<Entry>("test.cache"))
            {
                // Disposing the named cache at the end of the block writes it out. A new instance
                // with the same name reads it back.
                cache["key"] = new Entry { Value = value };
            }
            using (CacheInfo<Entry> next = new CacheInfo<Entry>("test.cache"))
            {
                Assert.Equal(value, next["key"].Value);
            }
        }

        [Fact]
        public void ADailyTimeIsDueOnceAndAClockTurnedBackSetsItAgain()
        {
            DateTime day = new DateTime(2026, 2, 14);
            TimerInfo timer = new TimerInfo(new TimeSpan(9, 30, 0));
            // The due time is 9:30. 8:00 is before it. 10:00 is past it and is due once, which
            // moves the next time to the following day, so 11:00 is not due.
            Assert.False(timer.CheckTime(day.AddHours(8)));
            Assert.True(timer.CheckTime(day.AddHours(10)));
            Assert.False(timer.CheckTime(day.AddHours(11)));
            Assert.Contains("次回定時処理時刻を 2026/02/15 09:30:00 に設定しました。", Ui.Log);

            // Going back from 11:00 to 9:00 is logged as a clock turned back and resets the due
            // time to that day, so 9:30 is due again.
            Assert.False(timer.CheckTime(day.AddHours(9)));
            Assert.Contains("時刻が戻されました。[2026/02/14 11:00:00] -> [2026/02/14 09:00:00]", Ui.Log);
            Assert.True(timer.CheckTime(day.AddHours(9.5)));
        }

        [Fact]
        public void AnIntervalIsDueOnceItHasPassed()
        {
            DateTime start = new DateTime(2026, 2, 14, 10, 0, 0);
            IntervalTimerInfo timer = new IntervalTimerInfo(TimeSpan.FromMinutes(15));
            // The first check only starts counting. The timer is due at 15 minutes, and the next
            // interval counts from there, so 29 minutes is not due and 30 is.
            Assert.False(timer.CheckTime(start));
            Assert.False(timer.CheckTime(start.AddMinutes(14)));
            Assert.True(timer.CheckTime(start.AddMinutes(15)));
            Assert.False(timer.CheckTime(start.AddMinutes(29)));
            Assert.True(timer.CheckTime(start.AddMinutes(30)));
        }

        [Fact]
        public void ARangeCoversWholeDays()
        {
            // The start is cut to midnight and the end runs to the last millisecond of its day, so
            // 13:00 on the first and 8:00 on the 28th cover the whole month. The next day's
            // midnight falls outside.
            RangeDateTime range = new RangeDateTime(new DateTime(2026, 2, 1, 13, 0, 0), new DateTime(2026, 2, 28, 8, 0, 0));
            Assert.Equal(new DateTime(2026, 2, 1), range.StartDate);
            Assert.Equal(new DateTime(2026, 3, 1).AddMilliseconds(-1), range.EndDate);
            Assert.True(range.IsWithinRange(new DateTime(2026, 2, 14)));
            Assert.False(range.IsWithinRange(new DateTime(2026, 3, 1)));
            // A default range ends at DateTime.MaxValue and still includes it.
            Assert.Equal(DateTime.MaxValue, new RangeDateTime().EndDate);
            Assert.True(new RangeDateTime().IsWithinRange(DateTime.MaxValue));
        }
    }
}
