using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SpawnNameTests
{
    // Every class name that the code passes as a string to SpawnObj, InitEffect or AllocateWeapon
    // must be found by the game's own lookup (GameObj.GetGameClassAssembly().GetType(name, true)).
    [Fact]
    public void EveryClassNamedByStringIsInGameClassesDll()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "GameClasses")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Regex call = new Regex("(?:SpawnObj|InitEffect)\\s*\\(\\s*\"([^\"]*)\"|AllocateWeapon\\s*\\([^,]*,\\s*\"([^\"]*)\"");
        string[] names = Directory.GetFiles(dir, "*.cs", SearchOption.AllDirectories)
            .Where(f => !f.Contains("/tests/") && !f.Contains("/bin/") && !f.Contains("/obj/"))
            .SelectMany(f => call.Matches(File.ReadAllText(f)).Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value))
            .Distinct().ToArray();

        Assert.True(names.Length > 100);
        foreach (string name in names)
        {
            Assert.NotNull(GameObj.GetGameClassAssembly().GetType(name, true));
        }
    }
}
