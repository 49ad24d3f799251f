using System;
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SSGame;
using Xunit;
using Xunit.Abstractions;

public class EnemiesPart1Tests : IDisposable
{
    private LevelTests levelTests = new LevelTests();
    private static SSMain game { get { return LevelTests.game; } }
    private readonly ITestOutputHelper output;
    public EnemiesPart1Tests(ITestOutputHelper o) { output = o;
        ((GameFileMan)game.FileManAccess).LoadAudio("Kitty.xgs", "Wave Bank.xwb", "Sound Bank.xsb");
        game.debugSoundOn = true;
    }

    public void Dispose()
    {
        game.debugSoundOn = false;
        levelTests.Dispose();
    }

    static string F(object o, string n) { var f = o.GetType().GetField(n, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy); return f == null ? "" : n + "=" + f.GetValue(o); }
    [Theory]
                [InlineData("level2")][InlineData("level2more")][InlineData("level3")][InlineData("level4")][InlineData("egyptboss")][InlineData("level5")][InlineData("level6")]
                public void Probe(string level)
    {
        LevelTests.StartLevel(level);
        HeroObj hero = game.playerList[0];
        hero.PosSam = new Vector2(3900, 100);
        game.camInfo.Pos = -hero.PosSam;
        Action dump = () => GameObj.RecursiveCall(game.actionLevel.GameObjList, o => {
            if (o is Enemy || o is Spawner || o.GetType().Name.EndsWith("Helmet") || o.GetType().Name == "UselessMachine")
                if (!o.UpdateDead || o is Spawner)
                output.WriteLine($"{o.GetType().Name} id {o.id} pos {o.Pos} dead {o.IsDead()} upd {!o.UpdateDead} health {(o is Enemy ? ((Enemy)o).Health : 0)} state {(o is Enemy ? ((Enemy)o).CurrentState.ToString() : "")} {(o is Spawner ? ((Spawner)o).LastSpawned?.GetType().Name : "")} {F(o, "hasSight")} {F(o, "doAttack")} {F(o, "travelTime")} {F(o, "stateTime")} {F(o, "objToAttack")}");
        });
        dump();
        for (int k = 0; k < 6; k++)
        {
            game.camInfo.Pos = -hero.PosSam;
            LevelTests.LevelFrames(100);
            output.WriteLine($"--- hero {hero.PosSam} health {hero.Health} dead {hero.IsDead()}");
            dump();
            game.currentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.UnitX, 0, 1, HeroObj.controlConfig[0].buttonShoot);
        }
        game.currentGamePadStates[0] = new GamePadState();
    }
}
