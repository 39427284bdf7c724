/*
 * Runs the web service end to end. A class fixture starts the service hosts once. Each test
 * empties the PostgreSQL tables, seeds rows with plain SQL through Npgsql, calls one contract over
 * a WCF channel and checks what comes back. Execute opens its own connection from the provider
 * part of the Entity Framework connection string, so seeding does not go through the service's
 * data layer. Client<T> finds the endpoint by contract type among the fixture's hosts, so every
 * call depends on ServiceHosts having started first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using System.ServiceModel;
using LSAModel;
using LSAWebService;
using LSAWebService.Contract;
using Npgsql;
using Xunit;

/// <summary>
/// Starts the four service hosts from this assembly's config (same services, own port and
/// database) once for all tests.
/// </summary>
public class ServiceHosts : IDisposable
{
    /// <summary>
    /// Filled once by Program.Start in the constructor; Client&lt;T&gt; searches the endpoints of
    /// every host in it, and Dispose closes each one.
    /// </summary>
    public readonly List<ServiceHost> Hosts;

    /// <summary>
    /// xUnit creates this fixture once for ServiceTests and disposes it after the class's last
    /// test, so the hosts outlive each individual test.
    /// </summary>
    public ServiceHosts()
    {
        // Loads the EF metadata before the hosts load System.Web: under Mono, a first EF metadata
        // load after that makes ConfigurationManager lose this test AppDomain's config file
        // (the service's own exe is not affected).
        new LSADataAccess.DataAccessorHelper().Select<LSADataAccess.version>();
        Hosts = Program.Start();
    }

    public void Dispose()
    {
        foreach (var host in Hosts)
            host.Close();
    }
}

/// <summary>
/// xUnit makes a fresh instance for each test, so the constructor's TRUNCATE runs before every test
/// and no rows carry over, while the shared fixture keeps the hosts running.
/// </summary>
public class ServiceTests : IClassFixture<ServiceHosts>
{
    /// <summary>
    /// Being static, these GUIDs are shared by every test in the class; this works because each
    /// test starts from truncated tables.
    /// </summary>
    static readonly Guid PhoneSeries = Guid.NewGuid(), TabletSeries = Guid.NewGuid(), OtherSeries = Guid.NewGuid();
    static readonly Guid Flash = Guid.NewGuid(), Unlock = Guid.NewGuid(), Reset = Guid.NewGuid();
    static readonly Guid FlashType = Guid.NewGuid(), UnlockType = Guid.NewGuid(), RootType = Guid.NewGuid();

    readonly ServiceHosts fixture;

    public ServiceTests(ServiceHosts fixture)
    {
        this.fixture = fixture;
        // RESTART IDENTITY resets the serial counters and CASCADE also empties tables that
        // reference these ones, so the truncation does not stop on foreign keys.
        Execute("TRUNCATE rom, device, \"operator\", plugin_version, plugin_category, version, t_series, t_solution_relation, t_solutions, t_solutionstype RESTART IDENTITY CASCADE");
    }

    /// <summary>
    /// A client channel over the contract, at the address the matching host listens on.
    /// </summary>
    T Client<T>()
    {
        // Single throws unless exactly one endpoint across all hosts has contract T, so each
        // contract must be served by one host only.
        var endpoint = fixture.Hosts.SelectMany(n => n.Description.Endpoints).Single(n => n.Contract.ContractType == typeof(T));
        // Only the address comes from the host; the client side always uses a BasicHttpBinding
        // with default settings.
        return new ChannelFactory<T>(new BasicHttpBinding(), endpoint.Address).CreateChannel();
    }

    static void Execute(string sql, params object[] values)
    {
        // EntityConnectionStringBuilder strips the Entity Framework metadata from the named
        // connection string and leaves the plain Npgsql connection string.
        var entityConnection = ConfigurationManager.ConnectionStrings["DataAccessorEntities"].ConnectionString;
        using (var connection = new NpgsqlConnection(new EntityConnectionStringBuilder(entityConnection).ProviderConnectionString))
        using (var command = new NpgsqlCommand(sql, connection))
        {
            // Values bind positionally to @p0, @p1 and so on; a null is sent as DBNull.Value so
            // that it stores SQL NULL.
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            connection.Open();
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Inserts one device, then one rom with FileSize 10 for each "operator/version" entry. With no
    /// entries the device has no roms, as M0/H0 shows. EnterType is always 2, and Remark copies the
    /// model name.
    /// </summary>
    static void AddDevice(string model, string hwCode, params string[] operatorAndVersions)
    {
        Execute("INSERT INTO device (\"ModelName\", \"HwCode\", \"EnterType\", \"Remark\", \"CreateDate\") VALUES (@p0, @p1, 2, @p0, now())", model, hwCode);
        foreach (var operatorAndVersion in operatorAndVersions)
        {
            // An entry such as "A/2" splits into operator A and version 2; an entry without '/'
            // makes parts[1] throw.
            var parts = operatorAndVersion.Split('/');
            // A conflicting insert, such as an operator already added by an earlier entry, is
            // skipped rather than failing.
            Execute("INSERT INTO \"operator\" (\"OperatorName\") VALUES (@p0) ON CONFLICT DO NOTHING", parts[0]);
            Execute("INSERT INTO rom (\"OperatorName\", \"ModelName\", \"HwCode\", \"Version\", \"FileSize\") VALUES (@p0, @p1, @p2, @p3, 10)", parts[0], model, hwCode, parts[1]);
        }
    }

    static void AddSeries(Guid id, string type, string name, string subName)
    {
        Execute("INSERT INTO t_series (\"SeriesID\", \"SeriesType\", \"SeriesName\", \"SubSeriesName\", \"Popularity\", \"Version\") VALUES (@p0, @p1, @p2, @p3, 7, 1)", id, type, name, subName);
    }

    [Fact]
    public void GetDevices_ListsOnlyDevicesWithRoms_ByModelThenHwCode()
    {
        // M0/H0 has no rom and M1/H1 has two, so the expected list drops M0 and shows M1/H1 only
        // once; ordering by model, then hardware code, gives M1/H1, M1/H2, M2/H1.
        AddDevice("M2", "H1", "CMCC/1");
        AddDevice("M1", "H2", "CMCC/1");
        AddDevice("M0", "H0");
        AddDevice("M1", "H1", "CMCC/1", "CU/2");

        var devices = Client<IDeviceService>().GetDevices();

        Assert.Equal(new[] { "M1/H1", "M1/H2", "M2/H1" }, devices.Select(n => n.ModelName + "/" + n.HwCode));
        // devices[0] is M1/H1, whose EnterType 2 and Remark "M1" were written by AddDevice.
        Assert.Equal(2, devices[0].EnterType);
        Assert.Equal("M1", devices[0].Remark);
    }

    [Fact]
    public void GetRoms_ListsOneDevicesRoms_ByOperatorThenVersion()
    {
        // Three roms for M1/H1 are inserted out of order, plus one for M1/H2 that must not appear.
        AddDevice("M1", "H1", "CU/1", "CMCC/2", "CMCC/1");
        AddDevice("M1", "H2", "CMCC/3");

        var roms = Client<IDeviceService>().GetRoms(new DeviceModel { ModelName = "M1", HwCode = "H1" });

        // Ordering by operator, then version, puts the shared operator's versions 1 and 2 first
        // and the other operator's version 1 last.
        Assert.Equal(new[] { "CMCC/1", "CMCC/2", "CU/1" }, roms.Select(n => n.OperatorName + "/" + n.Version));
        Assert.All(roms, n => Assert.Equal(10L, n.FileSize));
    }

    [Fact]
    public void GetSeries_ListsAllSeries_BySeriesThenSubSeries()
    {
        // The rows are inserted as S2/a, S1/b, S1/a, so the expected order comes from the
        // service's sort, not from insertion.
        AddSeries(PhoneSeries, "Phone", "S2", "a");
        AddSeries(TabletSeries, "Tablet", "S1", "b");
        AddSeries(OtherSeries, "Phone", "S1", "a");

        var series = Client<ISeriesService>().GetSeries();

        Assert.Equal(new[] { "S1/a", "S1/b", "S2/a" }, series.Select(n => n.SeriesName + "/" + n.SubSeriesName));
        // series[0] is S1/a, added with OtherSeries; sorting by SeriesType first would have put
        // S2/a second, so the type is not the first key.
        Assert.Equal(OtherSeries, series[0].SeriesID);
        Assert.Equal(7, series[0].Popularity);
    }

    [Fact]
    public void GetDeviceSolutions_JoinsSeriesSolutionAndType_OfMatchingSeriesOnly()
    {
        // Three series share the name Note. The tablet one differs only in type and the third only
        // in sub-name, so only PhoneSeries matches Phone, Note, Note 2.
        AddSeries(PhoneSeries, "Phone", "Note", "Note 2");
        AddSeries(TabletSeries, "Tablet", "Note", "Note 2");
        AddSeries(OtherSeries, "Phone", "Note", "Note 3");
        var published = new DateTime(2015, 3, 4, 5, 6, 7);
        // No columns are listed, so values follow the table's column order; the asserts read the
        // first five back as SolutionID, SolutionName, Popularity, PublishDate and SolutionUrl.
        Execute("INSERT INTO t_solutions VALUES (@p0, 'Flash', 11, @p3, 'http://localhost/flash', 1), (@p1, 'Unlock', 12, @p3, 'http://localhost/unlock', 1), (@p2, 'Reset', 13, @p3, NULL, 1)", Flash, Unlock, Reset, published);
        // The second value of each type row is @p3, Guid.Empty, which comes back as ParentID.
        // RootType has no relation, so it never shows up.
        Execute("INSERT INTO t_solutionstype VALUES (@p0, @p3, 'Software', 'Flash', 1), (@p1, @p3, 'Software', 'Unlock', 1), (@p2, @p3, 'Root', 'Root', 1)", FlashType, UnlockType, RootType, Guid.Empty);
        // PhoneSeries links to Flash through FlashType and to Unlock through UnlockType.
        // TabletSeries and OtherSeries both link to Reset, so Reset in the result would show that
        // a non-matching series got through.
        Execute("INSERT INTO t_solution_relation (\"SeriesID\", \"SolutionTypeID\", \"SolutionID\", \"Version\") VALUES (@p0, @p3, @p5, 1), (@p0, @p4, @p6, 1), (@p1, @p3, @p7, 1), (@p2, @p3, @p7, 1)",
            PhoneSeries, TabletSeries, OtherSeries, FlashType, UnlockType, Flash, Unlock, Reset);
        var client = Client<IDeviceSolutionService>();

        // Sorted here by name because the test does not fix an order for the service's result.
        var solutions = client.GetDeviceSolutions("Phone", "Note", "Note 2").OrderBy(n => n.SolutionName).ToList();

        Assert.Equal(new[] { "Flash", "Unlock" }, solutions.Select(n => n.SolutionName));
        var flash = solutions[0];
        Assert.Equal(new object[] { PhoneSeries, "Phone", "Note", "Note 2" }, new object[] { flash.SeriesID, flash.SeriesType, flash.SeriesName, flash.SubSeriesName });
        Assert.Equal(new object[] { Flash, 11, published, "http://localhost/flash" }, new object[] { flash.SolutionID, flash.Popularity, flash.PublishDate, flash.SolutionUrl });
        Assert.Equal(new object[] { FlashType, Guid.Empty, "Software", "Flash" }, new object[] { flash.SolutionTypeID, flash.ParentID, flash.SolutionType, flash.SubSolutionType });
        Assert.Equal(new object[] { UnlockType, "Unlock" }, new object[] { solutions[1].SolutionTypeID, solutions[1].SubSolutionType });
        // No series has sub-name Note 9, so the service returns an empty collection rather than
        // null.
        Assert.Empty(client.GetDeviceSolutions("Phone", "Note", "Note 9"));
    }

    [Fact]
    public void GetLasterToolVersion_ReturnsRowWithHighestID_NullWhenNone()
    {
        var client = Client<IVersionUpdate>();
        // With the version table empty, the service returns null rather than an empty object.
        Assert.Null(client.GetLasterToolVersion());

        // IDs 2, 3 and 1 are inserted out of order, and the version strings disagree with the IDs:
        // ID 3 holds 1.0.10, while ID 1 holds 1.1.0.
        Execute("INSERT INTO version (\"ID\", \"VersionNumber\", \"FilePath\", \"FileSize\", \"MD5\", \"IsForce\") VALUES (2, '1.0.9', 'http://localhost/2.exe', 20, 'md5-2', true), (3, '1.0.10', 'http://localhost/3.exe', NULL, 'md5-3', true), (1, '1.1.0', 'http://localhost/1.exe', 10, 'md5-1', false)");

        var latest = client.GetLasterToolVersion();

        // The row with ID 3 wins although 1.1.0 is the higher version, so selection goes by ID;
        // its NULL FileSize comes back as 0.
        Assert.Equal(new object[] { "1.0.10", "http://localhost/3.exe", 0L, "md5-3", true }, new object[] { latest.VersionNumber, latest.FilePath, latest.FileSize, latest.MD5, latest.IsForce });
    }

    [Fact]
    public void GetAllPlubinVersion_NewestVersionPerCategory_EntryKeptWithoutVersions_NullWithoutCategories()
    {
        var client = Client<IVersionUpdate>();
        // With no plugin_category rows, the whole result is null rather than an empty list.
        Assert.Null(client.GetAllPlubinVersion());

        var flashKey = Guid.NewGuid();
        Execute("INSERT INTO plugin_category (\"CategoryID\", \"Name\", \"IconUrl\", \"PluginKey\", \"AssemblyPath\") VALUES (1, 'Flash', 'http://localhost/flash.png', @p0, 'Flash.dll'), (2, 'Backup', NULL, @p1, 'Backup.dll')", flashKey, Guid.NewGuid());
        // Category 1 gets IDs 3, 5 and 4 with versions 2.0, 1.5 and 3.0; the expected pick is ID 5
        // with 1.5, the highest ID, not the highest version. Category 2 gets no version rows.
        Execute("INSERT INTO plugin_version (\"ID\", \"CategoryID\", \"Version\", \"FilePath\", \"FileSize\", \"IsForce\", \"MD5\") VALUES (3, 1, '2.0', 'http://localhost/f2.7z', 200, NULL, 'md5-3'), (5, 1, '1.5', 'http://localhost/f15.7z', NULL, true, 'md5-5'), (4, 1, '3.0', 'http://localhost/f3.7z', 300, false, 'md5-4')");

        var plugins = client.GetAllPlubinVersion().OrderBy(n => n.Name).ToList();

        Assert.Equal(new[] { "Backup", "Flash" }, plugins.Select(n => n.Name));
        // Backup has no version rows but still appears, with null Version and FilePath, FileSize 0
        // and IsForce false.
        Assert.Equal(new object[] { "Backup.dll", null, null, 0L, false }, new object[] { plugins[0].AssemblyPath, plugins[0].Version, plugins[0].FilePath, plugins[0].FileSize, plugins[0].IsForce });
        var flash = plugins[1];
        // PluginKey comes back as the GUID's string form.
        Assert.Equal(new object[] { flashKey.ToString(), "http://localhost/flash.png", "Flash.dll" }, new object[] { flash.PluginKey, flash.IconUrl, flash.AssemblyPath });
        // The NULL FileSize of ID 5 reads as 0.
        Assert.Equal(new object[] { "1.5", "http://localhost/f15.7z", 0L, true, "md5-5" }, new object[] { flash.Version, flash.FilePath, flash.FileSize, flash.IsForce, flash.MD5 });
    }
}
