/*
 * Checks the tab-separated table reader and the key=value config reader on small inline texts,
 * then loads every shipped table from the Tables bundle. Read wraps a string as a UTF-8 TextAsset
 * for a UnityTabReader, and each table class's static Load takes such a reader.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Hotfix;
using Hotfix.TABLES;
using UnityEngine;
using Xunit;

public class TableTests
{
    static UnityTabReader Read(string text)
    {
        var reader = new UnityTabReader();
        reader.ReadFromTextAsset(new TextAsset(Encoding.UTF8.GetBytes(text)));
        return reader;
    }

    [Fact]
    public void TabReaderReadsRowsByColumnNameAndSkipsComments()
    {
        // The first line names the columns. The "#" line and the empty line are not records, so
        // two rows remain. Row 8's empty volume cell reads as 0, and its isShot "n" reads false
        // while "T" reads true.
        var tr = Read("id\taudio\tvolume\tisShot\n# a comment\n\n7\tbgm\t0.5\tT\n8\tclick\t\tn\n");
        Assert.Equal(2, tr.recordCount);
        Assert.Equal(7u, tr.GetItemUInt32(0, "id"));
        Assert.Equal("click", tr.GetString(1, "audio"));
        Assert.Equal(0.5f, tr.GetItemFloat(0, "volume"));
        Assert.Equal(0f, tr.GetItemFloat(1, "volume"));
        Assert.True(tr.GetItemBoolean(0, "isShot"));
        Assert.False(tr.GetItemBoolean(1, "isShot"));
        Assert.Null(tr.GetString(0, "missing"));
    }

    // A row with an empty int cell stops the table load, as CfgReader's int rule says.
    [Fact]
    public void TableWithABadRowFailsToLoad()
    {
        var header = File.ReadLines(Path.Combine(Game.Bundles, "Tables", "config_ad.txt")).First();
        // The header comes from the shipped file, so the columns match config_ad. The second row's
        // first cell is empty, and Load rejects the whole table.
        var tr = Read(header + "\n1\t1\t30\t120\t20\t300\t2\t0\t0\t0\tok\n\t2\t60\t180\t20\t0\t300\t0\t0\t0\tbad\n");
        Assert.Throws<FormatException>(() => config_ad.Load(tr));
    }

    [Fact]
    public void CfgReaderKeepsKeyValueLinesOnly()
    {
        var cfg = new UnityCfgReader();
        // Of the five lines only version and flag count: the "#" line, the line without "=" and
        // the line with two "=" are all dropped.
        cfg.ReadFromTextAsset(new TextAsset(Encoding.UTF8.GetBytes("#version=0\nversion=12\nbroken line\na=b=c\nflag=Y\n")));
        Assert.Equal(2, cfg.recordCount);
        Assert.Equal(12, cfg.GetItemInt32("version"));
        Assert.True(cfg.GetItemBoolean("flag"));
        var dup = new UnityCfgReader();
        Assert.Throws<ArgumentException>(() => dup.ReadFromTextAsset(new TextAsset(Encoding.UTF8.GetBytes("k=1\nk=2\n"))));
    }

    // Every shipped table loads the way ResourcesMgr.LoadTables does, with the rows the code indexes.
    [Fact]
    public void ShippedTablesLoad()
    {
        var data = Game.NewDataFolder();
        PlayerHost.Install(Game.Bundles, data);
        // The bundle's content starts after the byte offset given for "Tables", and a CRC of 0
        // skips the check.
        var request = AssetBundle.LoadFromFileAsync(Path.Combine(data, "Tables.ab"), 0, ResourcesMgr.OffsetEncyptLength("Tables"));
        Game.RunUntil(() => request.isDone, 1);
        var bundle = request.assetBundle;
        foreach (var file in Directory.GetFiles(Path.Combine(Game.Bundles, "Tables")))
        {
            var name = Path.GetFileNameWithoutExtension(file);
            var reader = new UnityTabReader();
            reader.ReadFromTextAsset(bundle.LoadAsset(name) as TextAsset);
            // Each file name is also a class in Hotfix.TABLES, whose static Load is called with
            // the reader through reflection.
            typeof(config_ad).Assembly.GetType("Hotfix.TABLES." + name).GetMethod("Load").Invoke(null, new object[] { reader });
        }
        bundle.Unload(true);
        Assert.Equal(21, Directory.GetFiles(Path.Combine(Game.Bundles, "Tables")).Length);
        Assert.Equal(Enumerable.Range(1, 6), config_ad.Tabs.Select(a => a.id));
        Assert.True(config_cards.Tabs.Length >= 38);
        Assert.Equal(7, config_sign.Tabs.Length);
        Assert.Equal(100u, (uint)config_turntable.Tabs.Sum(t => t.probability));
    }
}
