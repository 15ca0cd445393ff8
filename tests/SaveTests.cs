// Save protection (visit time and dated backups on pause, rollback when the clock
// went back) and posting crash logs and backups.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        /// <summary>
        /// All backups sit in one encrypted string joined by '$'. Each entry is a date, then '%',
        /// then the data.
        /// </summary>
        static string[] Backups() { return PlayerPrefsUtility.GetEncryptedString(RegistryManager.ProtectBackup).Split('$'); }

        /// <summary>
        /// Sets credits first so the entry built right after holds that count; the date is a label
        /// in front of the data.
        /// </summary>
        static string Backup(DateTime date, int credits)
        {
            PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Credits, credits);
            return date.ToString() + "%" + RegistryManager.backupAll();
        }

        [Fact]
        public void QuitSavesTheVisitAndABackupThatAClockSetBackRestores()
        {
            string prefs = Play.NewPrefs();
            // Quitting at Base saves the last visit and exactly one backup.
            Play.AtBase(prefs).Run("quit");
            Assert.NotEqual("", PlayerPrefsUtility.GetEncryptedString(RegistryManager.LastVisit));
            Assert.Single(Backups());

            Play.Prefs(prefs, () =>
            {
                // A last visit a day ahead means the clock now reads earlier than the last save.
                // The next start rolls back to the backup, returning credits from 99999 to 30000.
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.LastVisit, DateTime.Now.AddDays(1).ToString());
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Credits, 99999);
            });
            var s = Play.Start(prefs);
            Play.ThroughLoader(s);
            Assert.Contains("Credits: 30000", s.Show());
        }

        [Fact]
        public void ABackupRestoresItsIntsAndStringsWithTheirSeparators()
        {
            Play.Prefs(Play.NewPrefs(), () =>
            {
                string visit = DateTime.UtcNow.ToString();
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Iron, 123);
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.LastMineVisit, visit);
                // The weapons value holds ':', '/' and '&', and the visit holds date punctuation,
                // so the backup must carry these characters intact.
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.weapons, "0:2/1/1/1/&1:1/1/1/1/&");
                string backup = RegistryManager.backupAll();
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Iron, 7);
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.LastMineVisit, "x");
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.weapons, "");

                // changeData brings back the three values written before backupAll, undoing the
                // later changes.
                RegistryManager.changeData(backup);
                Assert.Equal(123, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Iron));
                Assert.Equal(visit, PlayerPrefsUtility.GetEncryptedString(RegistryManager.LastMineVisit));
                Assert.Equal("0:2/1/1/1/&1:1/1/1/1/&", PlayerPrefsUtility.GetEncryptedString(RegistryManager.weapons));
            });
        }

        [Fact]
        public void ARollbackLeavesTheFloatSavesAsTheyWere()
        {
            Play.Prefs(Play.NewPrefs(), () =>
            {
                PlayerPrefsUtility.SetEncryptedFloat(RegistryManager.IronMinersDPS, 0.35f);
                PlayerPrefsUtility.SetEncryptedFloat(RegistryManager.IronHealth, 2.5f);
                // Restoring a backup made at this instant must leave both float saves at their
                // exact values.
                RegistryManager.changeData(RegistryManager.backupAll());
                Assert.Equal(0.35f, PlayerPrefsUtility.GetEncryptedFloat(RegistryManager.IronMinersDPS));
                Assert.Equal(2.5f, PlayerPrefsUtility.GetEncryptedFloat(RegistryManager.IronHealth));
            });
        }

        [Fact]
        public void TheNewestTwentyBackupsAreKept()
        {
            Play.Prefs(Play.NewPrefs(), () =>
            {
                // Twenty-one backups with credits 0 to 20. The oldest is dropped, so the kept list
                // runs from credits 1 first to credits 20 last.
                for (int i = 0; i < 21; i++)
                {
                    PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Credits, i);
                    RegistryManager.protectBackup();
                }
                // Each entry's data after '%' is decrypted to read its credits.
                var kept = Backups().Select(b => Cryptography.Decrypt(b.Split('%')[1])).ToArray();
                Assert.Equal(20, kept.Length);
                Assert.Contains("Credits:1;", kept[0]);
                Assert.Contains("Credits:20;", kept[19]);
            });
        }

        [Theory]
        [InlineData(null, 9)]
        [InlineData(-1, 9)]
        [InlineData(1, 2)]
        public void OnlyAClockBeforeTheLastVisitRollsBackToTheNewestEarlierBackup(int? lastVisitDays, int credits)
        {
            // Backups dated two hours ago, one hour ago and one hour ahead hold credits 1, 2 and 3
            // against the current 9. With no last visit, or one a day earlier, nothing changes.
            // With a last visit a day ahead, the newest backup dated before now, from an hour ago,
            // restores credits 2.
            Play.Prefs(Play.NewPrefs(), () =>
            {
                var now = DateTime.Now;
                string backups = string.Join("$", Backup(now.AddHours(-2), 1), Backup(now.AddHours(-1), 2), Backup(now.AddHours(1), 3));
                PlayerPrefsUtility.SetEncryptedString(RegistryManager.ProtectBackup, backups);
                PlayerPrefsUtility.SetEncryptedInt(RegistryManager.Credits, 9);
                if (lastVisitDays.HasValue)
                    PlayerPrefsUtility.SetEncryptedString(RegistryManager.LastVisit, now.AddDays(lastVisitDays.Value).ToString());

                RegistryManager.checkTimeHack();
                Assert.Equal(credits, PlayerPrefsUtility.GetEncryptedInt(RegistryManager.Credits));
            });
        }

        [Fact]
        public void ALogAndABackupArePostedWithTheirFields()
        {
            Play.Start();
            // The log post carries the device model, the message and the trace, in that field
            // order.
            Connect.instance.sendLog("a", "b");
            var log = WWW.Requests.Single();
            Assert.Equal("https://logs.example/Games/ZalaziumProject/log.php", log.Key);
            Assert.Equal(new[] { "name", "log", "trace" }, log.Value.Keys);
            Assert.Equal(new[] { SystemInfo.deviceModel, "a", "b" }, log.Value.Values);

            string backup = RegistryManager.backupAll();
            // The backup post sends the backup text unchanged in its backup field, beside a key
            // field.
            Connect.instance.sendBackup(backup);
            var posted = WWW.Requests.Last();
            Assert.Equal("", posted.Key);
            Assert.Equal("YOUR_BACKUP_KEY", posted.Value["key"]);
            Assert.Equal(backup, posted.Value["backup"]);
        }
    }
}
