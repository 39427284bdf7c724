/*
 * Integration tests that drive DataAccessorHelper against a live PostgreSQL database and check the
 * counts, values and failure results it returns. xUnit builds a new instance for each test, so
 * every test gets its own helper and key, and every row it writes carries that key. Dispose runs
 * after each test and deletes by the key, removing roms before devices and operators, and plugin
 * versions before their categories, so that rows that point at others go first. Most tests start
 * from InsertDevicesWithRoms, so their expected counts assume one operator, two devices and two
 * roms. The last two tests pin the helper's failure values: null for reads and -1 for writes.
 */
namespace LSADataAccess.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xunit;

    /// <summary>
    /// DataAccessorHelper against the PostgreSQL database of App.config. Each test
    /// works on rows named after a fresh key, so rows already in the database do not matter.
    /// </summary>
    public class DataAccessorHelperTests : IDisposable
    {
        private readonly DataAccessorHelper helper = new DataAccessorHelper();
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. The result is used as ModelName,
        /// OperatorName or category Name, so every row a test writes can be found again and removed
        /// by it.
        /// </summary>
        private readonly string key = "test-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // Roms go first because they point at devices and operators. Roms are matched on
            // either column the key is written into.
            helper.Delete<rom>(r => r.ModelName == key || r.OperatorName == key);
            helper.Delete<device>(d => d.ModelName == key);
            helper.Delete<@operator>(o => o.OperatorName == key);
            // Categories are found by name, but their versions only carry the category's generated
            // ID. So the IDs are read first, and the versions are then deleted by membership in
            // that list.
            var categories = helper.Select<plugin_category>(c => c.Name == key).Select(c => (int?)c.CategoryID).ToList();
            helper.Delete<plugin_version>(v => categories.Contains(v.CategoryID));
            helper.Delete<plugin_category>(c => c.Name == key);
        }

        private device NewDevice(string hwCode)
        {
            // The fixed CreateDate has whole seconds, so the Select test can compare the
            // round-tripped value exactly.
            return new device { ModelName = key, HwCode = hwCode, CreateDate = new DateTime(2020, 1, 2, 3, 4, 5) };
        }

        private rom NewRom(string hwCode, string version)
        {
            return new rom { OperatorName = key, ModelName = key, HwCode = hwCode, Version = version, FileSize = 1024 };
        }

        /// <summary>
        /// One operator, devices H1 (two roms) and H2 (none).
        /// </summary>
        private void InsertDevicesWithRoms()
        {
            // Insert returns the number of rows it wrote: 1 for the single operator, and 2 for
            // each two-item list.
            Assert.Equal(1, helper.Insert(new @operator { OperatorName = key }));
            Assert.Equal(2, helper.Insert<device>(new List<device> { NewDevice("H1"), NewDevice("H2") }));
            Assert.Equal(2, helper.Insert<rom>(new List<rom> { NewRom("H1", "1.0"), NewRom("H1", "2.0") }));
        }

        [Fact]
        public void Select_WithAndWithoutCondition_ReturnsStoredRows()
        {
            InsertDevicesWithRoms();

            // This Select takes no condition; the result is narrowed to this test's devices only
            // afterwards.
            var all = helper.Select<device>().Where(d => d.ModelName == key).ToList();
            var matching = helper.Select<rom>(r => r.ModelName == key && r.Version == "2.0").ToList();

            // The query sets no order, so the hardware codes are sorted before they are compared
            // with H1, H2. Both devices share one CreateDate, so all[0] can be either device.
            Assert.Equal(new[] { "H1", "H2" }, all.Select(d => d.HwCode).OrderBy(h => h));
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), all[0].CreateDate);
            var stored = Assert.Single(matching);
            Assert.Equal(1024L, stored.FileSize);
            Assert.Equal(key, stored.OperatorName);
            // Without a condition, any stored row satisfies SelectSingle; the two devices just
            // inserted ensure there is one.
            Assert.NotNull(helper.SelectSingle<device>());
        }

        [Fact]
        public void Select_IncludeRoms_LoadsEachDevicesRoms()
        {
            InsertDevicesWithRoms();

            // Sorting puts H1 first, so devices[0] must hold both roms. devices[1] is H2, which
            // has none and must still be returned with an empty collection rather than dropped.
            var devices = helper.Select<device>(d => d.ModelName == key, "roms").OrderBy(d => d.HwCode).ToList();

            Assert.Equal(2, devices.Count);
            Assert.Equal(new[] { "1.0", "2.0" }, devices[0].roms.Select(r => r.Version).OrderBy(v => v));
            Assert.Empty(devices[1].roms);
        }

        [Fact]
        public void Select_IncludePluginVersion_LoadsEachCategorysVersions()
        {
            var category = new plugin_category { Name = key, PluginKey = Guid.NewGuid() };
            category.plugin_version.Add(new plugin_version { Version = "1.0.0", IsForce = true });
            category.plugin_version.Add(new plugin_version { Version = "1.1.0", IsForce = false });
            // The expected 3 is the category plus its two versions, all written by one Insert
            // through the navigation collection.
            Assert.Equal(3, helper.Insert(category));

            var loaded = Assert.Single(helper.Select<plugin_category>(c => c.Name == key, "plugin_version"));

            // Equality with the loaded row shows that Insert wrote the generated CategoryID back
            // into the inserted object. The next assertion shows the versions received the same
            // ID.
            Assert.Equal(category.CategoryID, loaded.CategoryID);
            Assert.Equal(category.PluginKey, loaded.PluginKey);
            Assert.Equal(new[] { "1.0.0", "1.1.0" }, loaded.plugin_version.Select(v => v.Version).OrderBy(v => v));
            Assert.All(loaded.plugin_version, v => Assert.Equal(category.CategoryID, v.CategoryID));
        }

        [Fact]
        public void SelectAndSelectSingle_WithIncludes_LoadTheNamedNavigations()
        {
            InsertDevicesWithRoms();

            // Both includes load the same device: only H1 has roms, so every rom's device is H1.
            var roms = helper.Select<rom>(r => r.ModelName == key, new[] { "device", "operator" }).ToList();
            var single = helper.SelectSingle<rom>(r => r.ModelName == key && r.Version == "1.0", new[] { "device", "operator" });
            var byPath = helper.SelectSingle<device>(d => d.ModelName == key && d.HwCode == "H1", "roms");
            var plain = helper.SelectSingle<device>(d => d.ModelName == key && d.HwCode == "H2");
            // An empty array of paths acts as no include, so both devices still come back.
            var noIncludes = helper.Select<device>(d => d.ModelName == key, new string[0]).ToList();

            Assert.Equal(2, roms.Count);
            Assert.All(roms, r => Assert.Equal("H1", r.device.HwCode));
            Assert.Equal("H1", single.device.HwCode);
            Assert.Equal(key, single.@operator.OperatorName);
            Assert.Equal(2, byPath.roms.Count);
            Assert.Equal("H2", plain.HwCode);
            Assert.Equal(2, noIncludes.Count);
        }

        [Fact]
        public void Insert_OneAndMany_StoresRowsAndReadsBackGeneratedKeys()
        {
            InsertDevicesWithRoms();
            var single = NewRom("H2", "3.0");

            Assert.Equal(1, helper.Insert(single));

            // ID starts unset and must be filled from the generated key. Three distinct IDs among
            // the key's roms show that each of the three inserts got its own key.
            Assert.True(single.ID > 0);
            var ids = helper.Select<rom>(r => r.ModelName == key).Select(r => r.ID).ToList();
            Assert.Equal(3, ids.Distinct().Count());
            Assert.Contains(single.ID, ids);
        }

        [Fact]
        public void Update_OneAndMany_WritesEveryColumn()
        {
            InsertDevicesWithRoms();
            var stored = helper.SelectSingle<rom>(r => r.ModelName == key && r.Version == "1.0");
            stored.Version = "1.5";
            // Setting FileSize to null checks that Update writes nulls too, not only changed
            // non-null values.
            stored.FileSize = null;
            var devices = helper.Select<device>(d => d.ModelName == key).ToList();
            devices.ForEach(d => d.Remark = "updated");

            Assert.Equal(1, helper.Update(stored));
            // Updating a list returns the count of rows written, here both devices.
            Assert.Equal(2, helper.Update<device>(devices));

            var reread = helper.SelectSingle<rom>(r => r.ID == stored.ID);
            Assert.Equal("1.5", reread.Version);
            Assert.Null(reread.FileSize);
            Assert.All(helper.Select<device>(d => d.ModelName == key), d => Assert.Equal("updated", d.Remark));
        }

        [Fact]
        public void Delete_OneManyAndByCondition_RemovesTheRows()
        {
            InsertDevicesWithRoms();
            var roms = helper.Select<rom>(r => r.ModelName == key).ToList();

            Assert.Equal(1, helper.Delete(roms[0]));
            Assert.Equal(1, helper.Delete<rom>(new List<rom> { roms[1] }));
            Assert.Equal(2, helper.Delete<device>(d => d.ModelName == key));
            // Once the devices are gone, the same condition matches nothing, and Delete reports 0;
            // -1 is kept for failures.
            Assert.Equal(0, helper.Delete<device>(d => d.ModelName == key));

            Assert.Empty(helper.Select<rom>(r => r.ModelName == key));
            Assert.Empty(helper.Select<device>(d => d.ModelName == key));
        }

        [Fact]
        public void IsExists_ByConditionAndByKey_TellsWhetherTheRowIsStored()
        {
            InsertDevicesWithRoms();

            // IsExists answers with 1 or 0 rather than a bool, and with -1 when the query fails,
            // as the last test shows.
            Assert.Equal(1, helper.IsExists<rom>(r => r.ModelName == key && r.Version == "2.0"));
            Assert.Equal(0, helper.IsExists<rom>(r => r.ModelName == key && r.Version == "9.9"));
            // Only ModelName and HwCode are set, so the lookup of a whole entity goes on those
            // values: H2 is stored, and H9 is not.
            Assert.Equal(1, helper.IsExists(new device { ModelName = key, HwCode = "H2" }));
            Assert.Equal(0, helper.IsExists(new device { ModelName = key, HwCode = "H9" }));
        }

        [Fact]
        public void Max_OfMatchingRows_ReturnsTheLargestValue()
        {
            InsertDevicesWithRoms();

            // Version is compared as a string, so "2.0" is the larger of "1.0" and "2.0". When no
            // row matches, the result is null rather than an exception.
            Assert.Equal("2.0", helper.Max<rom>(r => r.ModelName == key, r => r.Version));
            Assert.Null(helper.Max<rom>(r => r.ModelName == key && r.Version == "9.9", r => r.Version));
        }

        [Fact]
        public void Reads_WhenTheQueryFailsOrNothingMatches_ReturnNull()
        {
            InsertDevicesWithRoms();
            // A condition that throws makes the query fail inside the helper, which must swallow
            // the exception and return null.
            Func<device, bool> failing = d => { throw new InvalidOperationException(); };

            Assert.Null(helper.Select(failing));
            Assert.Null(helper.Select(failing, "roms"));
            Assert.Null(helper.Select(failing, new[] { "roms" }));
            Assert.Null(helper.SelectSingle(failing, new[] { "roms" }));
            // An Include path that names no navigation also gives null rather than an exception.
            Assert.Null(helper.Select<device>(d => d.ModelName == key, "noSuchPath"));
            Assert.Null(helper.SelectSingle<device>(d => d.ModelName == key && d.HwCode == "H9"));
            Assert.Null(helper.Max(failing, d => d.HwCode));
        }

        [Fact]
        public void Writes_WhenTheDatabaseRefusesOrTheRowIsGone_ReturnMinusOne()
        {
            InsertDevicesWithRoms();
            var gone = new device { ModelName = key, HwCode = "H9", CreateDate = DateTime.Now };

            // No device H9 exists for this rom to point at, so the database refuses the row.
            Assert.Equal(-1, helper.Insert(NewRom("H9", "1.0")));
            // Device H1 is already stored under this key, so the second copy is refused.
            Assert.Equal(-1, helper.Insert<device>(new List<device> { NewDevice("H1") }));
            // The device "gone" was never stored, so updating or deleting it, singly or in a list,
            // fails.
            Assert.Equal(-1, helper.Update(gone));
            Assert.Equal(-1, helper.Update<device>(new List<device> { gone }));
            Assert.Equal(-1, helper.Delete(gone));
            Assert.Equal(-1, helper.Delete<device>(new List<device> { gone }));
            // The delete fails here because both roms still point at device H1; after the roms
            // were deleted, the same call succeeded in the delete test.
            Assert.Equal(-1, helper.Delete<device>(d => d.ModelName == key));
            Assert.Equal(-1, helper.IsExists<device>(d => { throw new InvalidOperationException(); }));
            // Both devices are still stored after every refused write, including the failed delete
            // by condition.
            Assert.Equal(2, helper.Select<device>(d => d.ModelName == key).Count());
        }
    }
}
