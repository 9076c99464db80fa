/*
 * Checks LocalDataHandler's file round trip in the data folder: saved data is not readable as
 * plain text, loads back with every field and disappears on delete, while empty files and unknown
 * types are refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Xunit;

public class LocalDataHandlerTests : GameTest
{
    [Fact]
    public void SavesEncryptedLoadsBackAndDeletes()
    {
        LocalDataHandler handler = new LocalDataHandler("worlds.dat");
        WorldsDataManager.WorldLevelData[] saved = { new WorldsDataManager.WorldLevelData(new LevelSequence.WorldLevel(LevelSequence.Worlds.RockyCaves, LevelSequence.Levels.LevelThree), 1200) };

        handler.SaveFile(saved);

        string path = Path.Combine(DataPath, "worlds.dat");
        // The world name must not appear in the raw bytes, so the file is not stored as readable
        // text.
        Assert.DoesNotContain("RockyCaves", Encoding.ASCII.GetString(File.ReadAllBytes(path)));
        WorldsDataManager.WorldLevelData[] loaded = handler.LoadFile<WorldsDataManager.WorldLevelData[]>();
        Assert.Equal(LevelSequence.Worlds.RockyCaves, loaded[0].World);
        Assert.Equal(LevelSequence.Levels.LevelThree, loaded[0].Level);
        Assert.Equal(1200, loaded[0].HighScore);

        handler.DeleteFile();
        Assert.False(File.Exists(path));
        // A file that no longer exists loads as null rather than throwing.
        Assert.Null(handler.LoadFile<WorldsDataManager.WorldLevelData[]>());
    }

    [Fact]
    public void EmptyFileLoadsAsNoData()
    {
        File.WriteAllBytes(Path.Combine(DataPath, "empty.dat"), new byte[0]);

        // A zero-length file also loads as null.
        Assert.Null(new LocalDataHandler("empty.dat").LoadFile<List<string>>());
    }

    [Fact]
    public void RefusesAFileHoldingAForeignType()
    {
        LocalDataHandler handler = new LocalDataHandler("foreign.dat");
        handler.SaveFile(new Dictionary<string, object> { { "key", new Uri("http://example.invalid/") } });

        // Saving a Uri inside an object dictionary succeeds, but loading it back throws
        // SerializationException.
        Assert.Throws<SerializationException>(() => handler.LoadFile<Dictionary<string, object>>());
    }
}
