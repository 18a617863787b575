/*
 * Checks that CIniFile settings survive a write and read through one file on disk. String and
 * integer values read back, and keys and sections are listed in the order they were first written.
 * A 400-character value comes back whole. A section can be replaced by a block of pairs or
 * deleted, and the last test pins down what missing keys and null names give.
 */
using System;
using System.IO;
using Xunit;

// Every CIniFile reads and writes the one file, so each test starts from no file.
public class CIniFileTests
{
    private readonly CIniFile ini = new CIniFile();

    /// <summary>
    /// xUnit makes a new instance for each test, so this deletion runs before every test;
    /// File.Delete does nothing when the file is absent.
    /// </summary>
    public CIniFileTests()
    {
        File.Delete("c:\\test.ini");
    }

    [Fact]
    public void SettingsReadBackAsWritten()
    {
        // A successful write returns nonzero.
        Assert.NotEqual(0, ini.SetValue("net", "layers", "3"));
        ini.SetValue("net", "name", "xor");
        ini.SetValueInt("train", "epochs", 500);
        ini.SetValueInt("train", "rate", 2);

        Assert.Equal("xor", ini.GetValue("net", "name"));
        Assert.Equal(500, ini.GetValueInt("train", "epochs"));
        Assert.Equal(new[] { "3" }, ini.GetValues("net", "layers"));
        Assert.Equal(new[] { "layers", "name" }, ini.GetKeys("net"));
        Assert.Equal(new[] { "epochs", "rate" }, ini.GetKeys("train"));
        Assert.Equal(new[] { "net", "train" }, ini.GetSections());
    }

    [Fact]
    public void LongValueReadsWhole()
    {
        // Ten digits repeated 40 times give 400 characters.
        string value = string.Concat(System.Linq.Enumerable.Repeat("0123456789", 40));

        ini.SetValue("net", "long", value);

        Assert.Equal(value, ini.GetValue("net", "long"));
    }

    [Fact]
    public void SectionsAreReplacedAndDeleted()
    {
        ini.SetValue("net", "old", "1");
        ini.SetValue("train", "epochs", "500");

        // Each key=value pair ends in a null character; "old" is gone afterwards, so the block
        // replaces the section instead of merging into it.
        Assert.NotEqual(0, ini.SetSection("net", "a=1\0b=2\0"));
        Assert.Equal(new[] { "a", "b" }, ini.GetKeys("net"));
        Assert.Equal("2", ini.GetValue("net", "b"));

        Assert.NotEqual(0, ini.DeleteSection("net"));
        Assert.Equal(new[] { "train" }, ini.GetSections());
        Assert.Empty(ini.GetKeys("net"));
    }

    [Fact]
    public void MissingKeysAndNullNames()
    {
        ini.SetValue("net", "layers", "3");

        // A missing key reads as -1 through GetValueInt.
        Assert.Equal(-1, ini.GetValueInt("net", "missing"));
        Assert.Empty(ini.GetValues("net", "missing"));
        Assert.Throws<NullReferenceException>(() => ini.GetKeys(null));
        Assert.Throws<NullReferenceException>(() => ini.GetValue(null, "layers"));
    }
}
