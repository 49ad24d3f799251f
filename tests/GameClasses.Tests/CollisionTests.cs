/*
 * Tests the level's collision queries against small objects whose collision nodes are read from
 * text blocks. Each test makes a fresh Level through NewLevel, then places Obj instances whose
 * node rows are joined into one block, turned into bytes by Bytes and parsed by CollGroup.Load.
 * Each query writes into the shared hit record that Hit resets, and the assertions read its
 * position, normal, start-inside flag and hit node. The last test also saves a joint-bound node
 * and checks that the bytes equal the text it was loaded from.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

// Queries go the game's way: Level.LineCollFull / RectColl / ObjColl -> HitTestList ->
// GameObj.HitTest -> CollNode. The nodes are read from their draw-node block by CollGroup.Load,
// under a skeleton read by Skeleton.Load (root joint 1, joint 2 at (10,0)).
public class CollisionTests
{
    /// <summary>
    /// A test object built from node rows. One built with no rows serves as the caller of a query.
    /// </summary>
    class Obj : GameObj
    {
        public Obj(Level level, params object[][] nodes)
        {
            Initialize(level, Vector2.Zero, "CollTestObj");
            drawNode = new ObjScene(null, "CollTest");
            drawNode.Skel.Load(Bytes(2, 1, -1, "root", 0, 0, 0, 1, 1, 0, 0, 0, 0, 2, 1, "arm", 10, 0, 0, 1, 1, 0, 0, 0, 0), 0.4f, null, null);
            // The block opens with the node count, followed by each node's fields in row order.
            object[] block = { nodes.Length };
            foreach (object[] node in nodes)
            {
                block = Concat(block, node);
            }
            // Nodes are read after the skeleton, and the joint test binds one to joint 2 of that
            // skeleton.
            drawNode.CollNodes.Load(Bytes(block), 0.4f, null, null);
            Place(Vector2.Zero);
        }

        /// <summary>
        /// Moves the object and refreshes what queries read. The draw node is updated so bound
        /// nodes follow their joints, collision is switched on only when a node was loaded, and the
        /// extents are gathered anew. The tests call it after each move so that later queries meet
        /// the new position.
        /// </summary>
        public void Place(Vector2 newPos)
        {
            drawNode.Pos = newPos;
            drawNode.Update(null, null, null);
            updated = true;
            CollOn = drawNode.CollNodes.CollStart != null;
            GatherCollExtents(0);
        }
    }

    /// <summary>
    /// Joins two arrays into a new one, a before b. It builds the load block and the expected saved
    /// text.
    /// </summary>
    static object[] Concat(object[] a, object[] b)
    {
        object[] all = new object[a.Length + b.Length];
        a.CopyTo(all, 0);
        b.CopyTo(all, a.Length);
        return all;
    }

    // id, name, bound joint, style, flags, material, pos x y, angle, scale x y, half size x y,
    // radius, line end x y.
    static object[] Node(CollNode.Style style, int flags, float x, float y, float halfX, float halfY, float radius, float endX, float endY, int joint = -1)
    {
        // Every node gets angle 0, scale 1 by 1 and DIRT material; only the style, flags,
        // position, sizes, line end and joint vary.
        return new object[] { 3, "node", joint, (int)style, flags, (int)CollNode.HitMaterialEnum.DIRT, x, y, 0, 1, 1, halfX, halfY, radius, endX, endY };
    }

    /// <summary>
    /// Writes each value as a text line in the invariant culture, so floats keep a dot separator
    /// whatever the machine's locale. It then reads the stream back into a ByteArray.
    /// </summary>
    static ByteArray Bytes(params object[] values)
    {
        MemoryStream ms = new MemoryStream();
        foreach (object value in values)
        {
            AnimNode.AddTextLine(ms, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        // Rewound, or ReadByteArray would start reading at the end of the stream.
        ms.Position = 0;
        ByteArray bytes = new ByteArray();
        ByteCounter.ReadByteArray(bytes, new BinaryReader(ms), "coll");
        return bytes;
    }

    /// <summary>
    /// Sets debugDoColl and re-initialises CollSharedInfo's statics, which Hit reads, before making
    /// each test's level.
    /// </summary>
    static Level NewLevel()
    {
        MidGame.debugDoColl = true;
        CollSharedInfo.InitStatics();
        return new Level();
    }

    /// <summary>
    /// Each query writes into this one shared record, so it is reset before the next query.
    /// </summary>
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
        Obj caller = new Obj(level);
        new Obj(level, Node(CollNode.Style.RECTANGLE, CollNode.SOLID, 0, 0, 50, 10, 0, 0, 0));
        new Obj(level, Node(CollNode.Style.CIRCLE, CollNode.SOLID, 1000, 0, 0, 0, 20, 0, 0));
        new Obj(level, Node(CollNode.Style.LINE, CollNode.SOLID, 1950, 0, 0, 0, 0, 100, 0));

        CollHitGame hit = Hit();
        // The line runs from y 50 to y -50 and meets the rectangle's top at y 10 (half height 10
        // about y 0). That is 40 of its 100 length, so t is 0.4, and the normal points straight
        // up.
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(10, 50), new Vector2(10, -50), hit));
        Assert.Equal(new Vector2(10, 10), hit.pos);
        Assert.Equal(Vector2.UnitY, hit.normal);
        Assert.Equal(0.4f, hit.t, 4);

        hit = Hit();
        // Coming leftwards from x 1100, the line meets the circle of radius 20 at x 1000 at its
        // edge, x 1020, with the normal pointing back along +x.
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(1100, 0), new Vector2(900, 0), hit));
        Assert.Equal(new Vector2(1020, 0), hit.pos);
        Assert.Equal(Vector2.UnitX, hit.normal);

        // A line node faces left of its direction: met from behind, the start counts as inside.
        hit = Hit();
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(2000, -40), new Vector2(2000, 60), hit));
        // The line node spans x 1950 to 2050, so the upward query crosses it at x 2000, and the
        // normal points down toward the query's start.
        Assert.Equal(new Vector2(2000, 0), hit.pos);
        Assert.Equal(-Vector2.UnitY, hit.normal);
        Assert.True(hit.startInside);

        // Each x lies just past one shape: 70 beyond the rectangle's half width of 50, 1030 beyond
        // the circle's edge at 1020, and 2070 beyond the line's end at 2050. A miss leaves gameObj
        // null.
        foreach (float x in new float[] { 70, 1030, 2070 })
        {
            hit = Hit();
            Assert.False(level.LineCollFull(caller, CollNode.SOLID, new Vector2(x, 50), new Vector2(x, -50), hit));
            Assert.Null(hit.gameObj);
        }
    }

    [Fact]
    public void GroundUnderStandingObject()
    {
        Level level = NewLevel();
        Obj hero = new Obj(level);
        Obj ground = new Obj(level, Node(CollNode.Style.RECTANGLE, CollNode.SOLID, 0, -100, 500, 100, 0, 0, 0));

        // HeroObj's foot test: from where it stands down past its feet.
        CollHitGame hit = Hit();
        Assert.True(level.LineCollFull(hero, HeroObj.downCollFlags, new Vector2(30, 1), new Vector2(30, -20), hit));
        Assert.Same(ground, hit.HitObj);
        // The ground box is centred at y -100 with half height 100, so its top is at y 0, and the
        // foot line from y 1 stops there.
        Assert.Equal(new Vector2(30, 0), hit.pos);
        Assert.Equal(Vector2.UnitY, hit.normal);
        Assert.False(hit.startInside);
        Assert.NotEqual(0, hit.collNode.HitFlags & HeroObj.envCollFlags);

        // Sunk into the ground, the test starts inside it.
        hit = Hit();
        Assert.True(level.LineCollFull(hero, HeroObj.downCollFlags, new Vector2(30, -5), new Vector2(30, -20), hit));
        Assert.True(hit.startInside);
        // Started inside, the hit position is the start point itself, not the surface.
        Assert.Equal(new Vector2(30, -5), hit.pos);
    }

    [Fact]
    public void FlagFilterSkipsNodeWithoutTheFlag()
    {
        Level level = NewLevel();
        Obj caller = new Obj(level);
        new Obj(level,
            Node(CollNode.Style.LINE, CollNode.ONE_SIDED_PASSTHROUGH, -100, 50, 0, 0, 0, 200, 0),
            Node(CollNode.Style.LINE, CollNode.SOLID, -100, 0, 0, 0, 0, 200, 0));

        CollHitGame hit = Hit();
        // With both flags asked for, the passthrough line at y 50 is met first on the way down.
        // Asking only for SOLID skips it and reaches the solid line at y 0.
        Assert.True(level.LineCollFull(caller, CollNode.SOLID | CollNode.ONE_SIDED_PASSTHROUGH, new Vector2(0, 100), new Vector2(0, -10), hit));
        Assert.Equal(50, hit.pos.Y);

        hit = Hit();
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(0, 100), new Vector2(0, -10), hit));
        Assert.Equal(0, hit.pos.Y);
        Assert.Equal(CollNode.SOLID, hit.collNode.HitFlags);
    }

    [Fact]
    public void ObjCollTestsEachCallerNodeWithTheCallerFlags()
    {
        Level level = NewLevel();
        Obj enemy = new Obj(level,
            Node(CollNode.Style.CIRCLE, CollNode.SOLID, 40, 0, 0, 0, 5, 0, 0),
            Node(CollNode.Style.RECTANGLE, CollNode.ALL_ENEMY, 0, 0, 10, 10, 0, 0, 0));
        Obj hero = new Obj(level, Node(CollNode.Style.RECTANGLE, CollNode.ALL_HERO, 45, 0, 10, 10, 0, 0, 0));

        // The enemy's rectangle is not on the hero; its circle is, but lacks the caller flag.
        CollHitGame hit = Hit();
        Assert.False(level.ObjColl(enemy, CollNode.ALL_HERO, CollNode.ALL_ENEMY, hit));

        hero.Place(new Vector2(-30, 0));
        hit = Hit();
        // Placed at x -30, the hero's box centre moves from 45 to 15 and spans x 5 to 25. That
        // overlaps the enemy box's x -10 to 10.
        Assert.True(level.ObjColl(enemy, CollNode.ALL_HERO, CollNode.ALL_ENEMY, hit));
        Assert.Same(hero, hit.HitObj);
        Assert.Equal(CollNode.ALL_ENEMY, hit.callerCollNode.HitFlags);
        Assert.Equal(CollNode.ALL_HERO, hit.collNode.HitFlags);
    }

    [Fact]
    public void NodeBoundToJointMovesWithItAndSavesBack()
    {
        Level level = NewLevel();
        Obj caller = new Obj(level);
        object[] node = Node(CollNode.Style.CIRCLE, CollNode.SOLID, 5, 0, 0, 0, 4, 0, 0, 2);
        Obj arm = new Obj(level, node);

        // Joint 2 is 10 along the root; the node 5 further: (15,0), then (115,50) once moved.
        CollHitGame hit = Hit();
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(15, 20), new Vector2(15, -20), hit));
        // The circle of radius 4 centred at (15,0) has its top at y 4.
        Assert.Equal(new Vector2(15, 4), hit.pos);
        arm.Place(new Vector2(100, 50));
        hit = Hit();
        Assert.False(level.LineCollFull(caller, CollNode.SOLID, new Vector2(15, 20), new Vector2(15, -20), hit));
        Assert.True(level.LineCollFull(caller, CollNode.SOLID, new Vector2(115, 70), new Vector2(115, 30), hit));
        // Moved by (100,50), the circle's centre is at (115,50), so its top, y 54, is met by the
        // line coming down from y 70.
        Assert.Equal(new Vector2(115, 54), hit.pos);
        Assert.Equal(2, hit.collNode.BindJointId);

        // The saved block should equal the loaded text: a count of 1, then the node's own fields.
        string path = Path.GetTempFileName();
        using (FileStream fs = File.Create(path))
        {
            arm.DrawNode.CollNodes.Save(fs, 0.4f);
        }
        MemoryStream expected = new MemoryStream();
        foreach (object value in Concat(new object[] { 1 }, node))
        {
            AnimNode.AddTextLine(expected, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        Assert.Equal(expected.ToArray(), File.ReadAllBytes(path));
    }
}
