/*
 * Integration tests of the Business and AdminUser data methods against a SQLite file built fresh
 * for this test class. DatabaseFixture is created once before the tests of DataTests: it deletes
 * the old tests.db and runs the install script and the first version script. All tests then share
 * that database. Each test therefore uses its own user names or new GUIDs, and most check totals
 * against each other rather than exact row counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TallaTor;
using TallaTor.Entity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A new database from the site's install script and 1.sql, through the stand-in that dbconfig.config names.
    /// </summary>
    public class DatabaseFixture
    {
        public DatabaseFixture()
        {
            // File.Delete does nothing when tests.db is missing, so a first run starts the same
            // way as later ones.
            string appData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
            File.Delete(Path.Combine(appData, "tests.db"));
            // The install script runs first, then 1.sql. Each ExecSQL must report success or the
            // fixture fails.
            Assert.True(Business.ExecSQL(File.ReadAllText(Path.Combine(appData, "install.sql"))));
            Assert.True(Business.ExecSQL(File.ReadAllText(Path.Combine(appData, "VersionSQL", "1.sql"))));
        }
    }

    public class DataTests : IClassFixture<DatabaseFixture>
    {
        private readonly TallaTor.DAL.AdminUser mAdminUser = new TallaTor.DAL.AdminUser();

        private static AdminUserInfo NewUser(string name, int status = 1)
        {
            // The stored password is HChange's hash of the name and "secret", so Login can be
            // checked with the same call. Status 0 is used below for an account that cannot log
            // in.
            return new AdminUserInfo { UserName = name, PassWord = HChange.GetUserPassWord(name, "secret"), NickName = "n " + name, EMail = name + "@x.com", Sex = 1, Status = status };
        }

        private static AdminUserInfo Find(string name)
        {
            int count = 0;
            List<AdminUserInfo> all = new List<AdminUserInfo>();
            // Pages through the list until every counted row is read. count is filled by the first
            // call, so with 20 rows page 1 gives 15, page 2 gives 5, and the loop stops at 20.
            for (int page = 1; all.Count == 0 || all.Count < count; page++)
            {
                all.AddRange(Business.GetAdminUserList(page, ref count));
            }
            return all.FirstOrDefault(u => u.UserName == name);
        }

        [Fact]
        public void AccountsAddExistsAndLogin()
        {
            Assert.Equal(1, Business.AddAdminUser(NewUser("alice")));
            // A second add with the same name gives -1.
            Assert.Equal(-1, Business.AddAdminUser(NewUser("alice")));
            Assert.True(mAdminUser.Exists("alice"));
            Assert.False(mAdminUser.Exists("nobody"));

            Assert.NotNull(mAdminUser.Login("alice", HChange.GetUserPassWord("alice", "secret")));
            Assert.Null(mAdminUser.Login("alice", HChange.GetUserPassWord("alice", "wrong")));
            Assert.NotEqual(HChange.GetUserPassWord("alice", "secret"), HChange.GetUserPassWord("bob", "secret"));
            // The hash ignores the case of the name but differs between names.
            Assert.Equal(HChange.GetUserPassWord("alice", "secret"), HChange.GetUserPassWord("ALICE", "secret"));

            Assert.Equal(1, Business.AddAdminUser(NewUser("locked", 0)));
            int status = 0;
            // A status-0 account gets no user back and status -1.
            Assert.Null(Business.Login("locked", HChange.GetUserPassWord("locked", "secret"), "g", ref status));
            Assert.Equal(-1, status);
        }

        [Fact]
        public void LoginStateCountsAndKeepsTheLastTime()
        {
            Business.AddAdminUser(NewUser("carol"));
            // The first login sets Count to 1 and LoginTime to now, and leaves LastTime at
            // DateTime.MinValue.
            Assert.True(mAdminUser.UpdateLoginState("carol", "code1", "10.0.0.1"));
            AdminUserInfo first = Find("carol");
            Assert.Equal(1, first.Count);
            Assert.Equal("code1", first.Code);
            Assert.Equal("10.0.0.1", first.LoginIp);
            Assert.True(first.LoginTime > DateTime.Now.AddMinutes(-5));
            Assert.Equal(DateTime.MinValue, first.LastTime);

            // A second login moves the previous LoginTime into LastTime and raises Count to 2.
            mAdminUser.UpdateLoginState("carol", "code2", "10.0.0.2");
            AdminUserInfo second = Business.GetAdminUserInfo(first.ID);
            Assert.Equal(2, second.Count);
            Assert.Equal(first.LoginTime, second.LastTime);
        }

        [Fact]
        public void AccountsPageWithTheTotalCount()
        {
            // Adding 17 users guarantees at least two pages of 15. Page 1 is newest first, so its
            // first ID is larger than its last.
            for (int i = 0; i < 17; i++) Business.AddAdminUser(NewUser("page" + i));
            int count = 0;
            List<AdminUserInfo> page1 = Business.GetAdminUserList(1, ref count);
            Assert.Equal(Business.GetAdminUserCount(), count);
            Assert.Equal(15, page1.Count);
            Assert.True(page1[0].ID > page1[14].ID);
            List<AdminUserInfo> page2 = Business.GetAdminUserList(2, ref count);
            // Page 2 holds the rest up to 15; a total of 17 gives min(15, 2) = 2. No ID appears on
            // both pages.
            Assert.Equal(Math.Min(15, count - 15), page2.Count);
            Assert.Empty(page1.Select(u => u.ID).Intersect(page2.Select(u => u.ID)));
        }

        [Fact]
        public void AccountsEditStatusAndDelete()
        {
            Business.AddAdminUser(NewUser("dave"));
            Business.AddAdminUser(NewUser("erin"));
            AdminUserInfo dave = Find("dave"), erin = Find("erin");
            string oldHash = dave.PassWord;

            // An empty password leaves the stored hash unchanged, while a non-empty one replaces
            // it.
            dave.NickName = "Dave"; dave.PassWord = "";
            Assert.True(Business.EditAdminUser(dave));
            Assert.Equal("Dave", Business.GetAdminUserInfo(dave.ID).NickName);
            Assert.Equal(oldHash, Business.GetAdminUserInfo(dave.ID).PassWord);
            dave.PassWord = HChange.GetUserPassWord("dave", "new");
            Assert.True(Business.EditAdminUser(dave));
            Assert.Equal(dave.PassWord, Business.GetAdminUserInfo(dave.ID).PassWord);

            string ids = dave.ID + "," + erin.ID;
            // Per the asserts, passing 1 leaves the listed accounts at status 0 and passing 0
            // leaves them at 1. An id list such as "1;DROP" is refused with false.
            Assert.True(Business.UpdateAdminUserStatus(ids, 1));
            Assert.Equal(0, Business.GetAdminUserInfo(erin.ID).Status);
            Assert.True(Business.UpdateAdminUserStatus(ids, 0));
            Assert.Equal(1, Business.GetAdminUserInfo(dave.ID).Status);
            Assert.False(Business.UpdateAdminUserStatus("1;DROP", 0));

            // Both ids go in one comma list. A non-numeric list gives false.
            Assert.True(Business.DeleteAdminUser(ids));
            Assert.Null(Business.GetAdminUserInfo(dave.ID));
            Assert.Null(Business.GetAdminUserInfo(erin.ID));
            Assert.False(Business.DeleteAdminUser("x"));
        }

        [Fact]
        public void ImageRecordsAddUpdateGetPageAndDelete()
        {
            string guid = Guid.NewGuid().ToString("N");
            Assert.True(Business.AddImage(new ImageInfo { GUID = guid, Name = "slot", Desc = "d", CutType = CutImageType.Cut_WH, Width = 30, Height = 10, Path = "a.jpg" }));
            ImageInfo stored = Business.GetImageInfo(guid);
            // The enum round-trips through the database, and the row can be read by GUID or by ID.
            Assert.Equal(CutImageType.Cut_WH, stored.CutType);
            Assert.Equal("a.jpg", Business.GetImageInfo(stored.ID).Path);

            stored.Path = "b.jpg"; stored.Desc = "e";
            Assert.True(Business.UpdateImage(stored));
            Assert.Equal("b.jpg", Business.GetImageInfo(guid).Path);

            string other = Guid.NewGuid().ToString("N");
            Business.AddImage(new ImageInfo { GUID = other, Name = "slot2", Path = "c.jpg" });
            int count = 0;
            List<ImageInfo> list = Business.GetImagesList(1, ref count);
            // The asserts expect every image to fit on page 1, with the newest first.
            Assert.Equal(list.Count, count);
            Assert.Equal(other, list[0].GUID);

            Assert.True(Business.DeleteImages(stored.ID + "," + Business.GetImageInfo(other).ID));
            Assert.Null(Business.GetImageInfo(guid));
            Assert.Null(Business.GetImageInfo(other));
        }

        [Fact]
        public void ViewIsCountedOncePerIpAndRowADay()
        {
            string guid = Guid.NewGuid().ToString("N");
            Business.AddImage(new ImageInfo { GUID = guid, Name = "count", Path = "x.jpg" });
            int id = Business.GetImageInfo(guid).ID;
            Business.SetCount("XY_Images", id, "1.1.1.1");
            Business.SetCount("XY_Images", id, "1.1.1.1");
            Business.SetCount("XY_Images", id, "2.2.2.2");
            Business.SetCount("XY_Images", id + 1000, "1.1.1.1");
            Assert.Equal(2, System.Framework.Converter.ConverterObjcet.ToInt(new DefaultDb().Scalar("SELECT [Count] FROM XY_Images WHERE ID = " + id)));
        }

        [Fact]
        public void SqlVersionReadInsertUpdateAndRun()
        {
            // A fresh database has no version row and gives -1. InsertSQLVersion makes it 0, and
            // UpdateVersion(1) makes it 1.
            Assert.Equal(-1, Business.GetSQLVersion());
            Business.InsertSQLVersion();
            Assert.Equal(0, Business.GetSQLVersion());
            Assert.True(Business.UpdateVersion(1));
            Assert.Equal(1, Business.GetSQLVersion());
            // ExecSQL runs a batch joined by ';' with a bracketed table name and gives true. It
            // gives false instead of throwing when a statement fails.
            Assert.True(Business.ExecSQL("CREATE TABLE [XY_Extra]([ID] INT NOT NULL); INSERT XY_Extra(ID) VALUES(1)"));
            Assert.False(Business.ExecSQL("SELECT * FROM [XY_Missing]"));
        }
    }
}
