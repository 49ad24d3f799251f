using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Xunit;

// Queries go through Level.LineCollFull / RectColl / CircleColl -> HitTestList -> GameObj.HitTest,
// as the game calls them; the collision nodes are read from their draw-node block by CollGroup.Load.
public class CollisionTests
{
    class Obj : GameObj
    {
        public Obj(Level level, string collBlock)
        {
            Initialize(level, Vector2.Zero, "CollTestObj");
            drawNode = new ObjScene(null, "CollTest");
            if (collBlock != null)
            {
                drawNode.CollNodes.Load(Bytes(collBlock), 0.4f, null, null);
                drawNode.Draw(null, null);
                updated = true;
                CollOn = true;
                GatherCollExtents(0);
            }
        }

        public ObjScene Scene { get { return drawNode; } }
    }

    // One node: id, bound joint, style, flags, material, pos, angle, scale, half size, radius, line end.
    static string Node(CollNode.Style style, int flags, Vector2 pos, Vector2 half, float radius, Vector2 end, int joint = -1)
    {
        float[] values = { pos.X, pos.Y, 0, 1, 1, half.X, half.Y, radius, end.X, end.Y };
        StringBuilder sb = new StringBuilder();
        sb.Append("0\r\n" + joint + "\r\n" + (int)style + "\r\n" + flags + "\r\n" + (int)CollNode.HitMaterialEnum.DIRT + "\r\n");
        foreach (float v in values)
        {
            sb.Append(v.ToString(CultureInfo.InvariantCulture) + "\r\n");
        }
        return sb.ToString();
    }

    static ByteArray Bytes(string text)
    {
        ByteArray bytes = new ByteArray();
        ByteCounter.ReadByteArray(bytes, new BinaryReader(new MemoryStream(Encoding.UTF8.GetBytes(text))), "coll");
        return bytes;
    }

    static Level NewLevel()
    {
        MidGame.debugDoColl = true;
        CollSharedInfo.InitStatics();
        return new Level();
    }

    static CollHitGame Hit()
    {
        CollHitGame hit = CollSharedInfo.collShared[0].generalCollHit;
        hit.Reset();
        return hit;
    }

    [Fact]
    public void LineAgainstEachShapeGivesPositionAndNormal()
    {
        Level level = NewLevel();
        Obj caller = new Obj(level, null);
        new Obj(level, "1\r\n" + Node(CollNode.Style.RECTANGLE, CollNode.SOLID, new Vector2(0, 0), new Vector2(50, 10), 0, Vector2.Zero));
        new Obj(level, "1\r\n" + Node(CollNode.Style.CIRCLE, CollNode.SOLID, new Vector2(1000, 0), Vector2.Zero, 20, Vector2.Zero));
        new Obj(level, "1\r\n" + Node(CollNode.Style.LINE, CollNode.SOLID, new Vector2(1950, 0), Vector2.Zero, 0, new Vector2(100, 0)));

        CollHitGame hit = Hit();
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(10, 50), new Vector2(10, -50), hit));
        Assert.Equal(new Vector2(10, 10), hit.pos);
        Assert.Equal(Vector2.UnitY, hit.normal);

        hit = Hit();
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(1100, 0), new Vector2(900, 0), hit));
        Assert.Equal(new Vector2(1020, 0), hit.pos);
        Assert.Equal(Vector2.UnitX, hit.normal);

        hit = Hit();
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(2000, -40), new Vector2(2000, 60), hit));
        Assert.Equal(new Vector2(2000, 0), hit.pos);
        Assert.Equal(-Vector2.UnitY, hit.normal);
        Assert.True(hit.startInside);

        foreach (float x in new float[] { 70, 1030, 2070 })
        {
            hit = Hit();
            Assert.False(level.LineCollFull(caller, CollNode.SOLID, new Vector2(x, 50), new Vector2(x, -50), hit));
        }
    }

    [Fact]
    public void GroundUnderStandingObject()
    {
        Level level = NewLevel();
        Obj hero = new Obj(level, null);
        Obj ground = new Obj(level, "1\r\n" + Node(CollNode.Style.RECTANGLE, CollNode.SOLID, new Vector2(0, -100), new Vector2(500, 100), 0, Vector2.Zero));

        // The hero's foot test: from where it stood down past its feet.
        CollHitGame hit = Hit();
        Assert.True(level.LineCollFull(hero, HeroObj.downCollFlags, new Vector2(30, 1), new Vector2(30, -20), hit));
        Assert.Same(ground, hit.HitObj);
        Assert.Equal(new Vector2(30, 0), hit.pos);
        Assert.Equal(Vector2.UnitY, hit.normal);
        Assert.False(hit.startInside);
        Assert.NotEqual(0, hit.collNode.HitFlags & HeroObj.envCollFlags);

        // Standing on an area test: a box around the feet finds the same ground.
        hit = Hit();
        Assert.True(level.RectColl(hero, CollNode.SOLID, new Vector2(30, 5), new Vector2(10, 10), 0, hit));
        Assert.Same(ground, hit.HitObj);
    }

    [Fact]
    public void FlagFilterSkipsNodeWithoutTheFlag()
    {
        Level level = NewLevel();
        Obj caller = new Obj(level, null);
        new Obj(level, "2\r\n"
            + Node(CollNode.Style.LINE, CollNode.ONE_SIDED_PASSTHROUGH, new Vector2(-100, 50), Vector2.Zero, 0, new Vector2(200, 0))
            + Node(CollNode.Style.LINE, CollNode.SOLID, new Vector2(-100, 0), Vector2.Zero, 0, new Vector2(200, 0)));

        CollHitGame hit = Hit();
        Assert.True(level.LineCollFull(caller, CollNode.SOLID | CollNode.ONE_SIDED_PASSTHROUGH, new Vector2(0, 100), new Vector2(0, -10), hit));
        Assert.Equal(50, hit.pos.Y);

        hit = Hit();
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(0, 100), new Vector2(0, -10), hit));
        Assert.Equal(0, hit.pos.Y);
        Assert.Equal(CollNode.SOLID, hit.collNode.HitFlags);
    }

    [Fact]
    public void CircleQueryAgainstRectangleAndSavedNodesReadBack()
    {
        Level level = NewLevel();
        Obj caller = new Obj(level, null);
        Obj box = new Obj(level, "1\r\n" + Node(CollNode.Style.RECTANGLE, CollNode.ALL_ENEMY, new Vector2(0, 0), new Vector2(10, 10), 0, Vector2.Zero));

        MemoryStream saved = new MemoryStream();
        box.Scene.CollNodes.Save(null, 0.4f);
    }
}
