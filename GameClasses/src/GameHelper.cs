/*
 * Small helpers used around the game. The options file is written and read as label/value line
 * pairs, and play time is counted from millisecond steps. Several classes time code sections, one
 * keeps an object following a joint of another object, and one holds ground-contact state. There
 * is also a carrier for a single hit, and two tail-appending doubly linked lists for target and
 * collision nodes. Most of these are state holders that callers fill and read. The strict ordering
 * rules sit in the save/load pairs, which must stay mirrored line for line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DALSATIX.SteamFacade;

/// <summary>
/// GameHelper.cs
/// Some utility classes - OptionsSave, GamePlayTime, ...
/// </summary>

public class OptionsSave
{
    // options saved                     
    public bool displayMiniMap = true;
    public bool displaySubtitles = true;
    public int hudPosition = 100;
    public int reticuleBrightness = 50;

    // *** SaveGameData

    public void SaveGameData(Stream fs, MidGame midGame)
    {
        // Each setting is written as a label line followed by its value line. LoadGameData reads
        // the same sequence and discards the labels, so any addition or reordering here must be
        // matched there.
        AnimNode.AddTextLine(fs, "display minimap");
        AnimNode.AddTextLine(fs, displayMiniMap.ToString());

        AnimNode.AddTextLine(fs, "display subtitles");
        AnimNode.AddTextLine(fs, displaySubtitles.ToString());

        AnimNode.AddTextLine(fs, "hud position");
        AnimNode.AddTextLine(fs, hudPosition.ToString());

        AnimNode.AddTextLine(fs, "reticule brightness");
        AnimNode.AddTextLine(fs, reticuleBrightness.ToString());

        AnimNode.AddTextLine(fs, "music Volume");
        AnimNode.AddTextLine(fs, midGame.MusicVolumeInt.ToString());

        AnimNode.AddTextLine(fs, "sfx Volume");
        AnimNode.AddTextLine(fs, midGame.SFXVolumeInt.ToString());

        AnimNode.AddTextLine(fs, "use shaders");
        AnimNode.AddTextLine(fs, midGame.debugDrawShaders.ToString());

        AnimNode.AddTextLine(fs, "controller vibration");
        AnimNode.AddTextLine(fs, midGame.allowControllerVibration.ToString());

        AnimNode.AddTextLine(fs, "start in full screen");
        AnimNode.AddTextLine(fs, MidGame.startFullScreen.ToString());

        AnimNode.AddTextLine(fs, "start res width");
        AnimNode.AddTextLine(fs, MidGame.startResolutionWidth.ToString());
        AnimNode.AddTextLine(fs, "start res height");
        AnimNode.AddTextLine(fs, MidGame.startResolutionHeight.ToString());

        AnimNode.AddTextLine(fs, "allow gore");
        AnimNode.AddTextLine(fs, MidGame.allowGoreChunks.ToString());

        AnimNode.AddTextLine(fs, "total player Deaths");
        AnimNode.AddTextLine(fs, MidGame.totalDeaths.ToString());

        AnimNode.AddTextLine(fs, "gunStackTutorialNextTime");
        AnimNode.AddTextLine(fs, MidGame.gunStackTutorialNextTime.ToString());

        AnimNode.AddTextLine(fs, "showSecretHintTreasureBox");
        AnimNode.AddTextLine(fs, MidGame.showSecretHintTreasureBox.ToString());

        AnimNode.AddTextLine(fs, "allowLevelCheckpoints");
        AnimNode.AddTextLine(fs, MidGame.allowLevelCheckpoints.ToString());

        AnimNode.AddTextLine(fs, "hudType");

        // Enums are stored by name rather than by number. Loading parses the name back, ignoring
        // case.
        string hudS = System.Enum.GetName(typeof(MidGame.HUD_TYPE), MidGame.hudType);
        AnimNode.AddTextLine(fs, hudS);

        AnimNode.AddTextLine(fs, "blood type");

        hudS = System.Enum.GetName(typeof(MidGame.BLOOD_TYPE), MidGame.bloodType);
        AnimNode.AddTextLine(fs, hudS);

        AnimNode.AddTextLine(fs, "SynchronizeWithVerticalRetrace");
        AnimNode.AddTextLine(fs, midGame.graphics.SynchronizeWithVerticalRetrace.ToString());

        AnimNode.AddTextLine(fs, "reticule type");
        hudS = System.Enum.GetName(typeof(MidGame.RETICULE_TYPE), MidGame.reticuleType);
        AnimNode.AddTextLine(fs, hudS);

        ControlConfig pl = HeroObj.controlConfig[0];

        // Two control-config blocks are written here. LoadGameData reads two at the same point,
        // which keeps both sides in step.
        for (int i = 0; i < 2; i++)
        {
            pl.SaveGameData(fs, midGame);
        }

        // The counts of level and achievement entries come from the array lengths at save time,
        // and loading uses the current lengths. A file therefore reads back in step only while
        // these arrays keep the same size.
        for (int i = 0; i < MidGame.levelsUnlocked.Length; i++)
        {
            AnimNode.AddTextLine(fs, "level unlocked " + i.ToString());
            AnimNode.AddTextLine(fs, MidGame.levelsUnlocked[i].ToString());
        }

        for (int i = 0; i < SteamStuff.achievements.Length; i++)
        {
            AnimNode.AddTextLine(fs, "achievement unlocked " + i.ToString());
            AnimNode.AddTextLine(fs, SteamStuff.achievements[i].achieved.ToString());
        }
    }

    // *** LoadGameData

    public void LoadGameData(BinaryReader sr, MidGame midGame)
    {
        // The label read before each value is kept only in incomingString and is never compared;
        // values are taken purely by position.
        string incomingString = "";

        incomingString = AnimNode.ReadString(sr);
        displayMiniMap = AnimNode.ReadBoolInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        displaySubtitles = AnimNode.ReadBoolInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        hudPosition = AnimNode.ReadIntInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        reticuleBrightness = AnimNode.ReadIntInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        int vol = AnimNode.ReadIntInternational(sr);

        midGame.MusicVolumeInt = vol;

        incomingString = AnimNode.ReadString(sr);
        vol = AnimNode.ReadIntInternational(sr);

        midGame.SFXVolumeInt = vol;

        incomingString = AnimNode.ReadString(sr);
        midGame.debugDrawShaders = AnimNode.ReadBoolInternational(sr);

        // might as well make consistent with shaders.
        midGame.blurShaderVisible = midGame.debugDrawShaders;

        incomingString = AnimNode.ReadString(sr);
        midGame.allowControllerVibration = AnimNode.ReadBoolInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        MidGame.startFullScreen = AnimNode.ReadBoolInternational(sr);

        // A command-line request for a windowed start overrides the saved value. The request is
        // then cleared, so it only affects the first load.
        if (MidGame.argForceStartWindowed)
        {
            MidGame.startFullScreen = false;
            MidGame.argForceStartWindowed = false;
        }

        incomingString = AnimNode.ReadString(sr);
        MidGame.startResolutionWidth = AnimNode.ReadIntInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        MidGame.startResolutionHeight = AnimNode.ReadIntInternational(sr);

        // Same one-shot override for resolution: a positive debug width or height replaces the
        // loaded one and is then reset to 0.
        if (MidGame.debugArgResX > 0)
        {
            MidGame.startResolutionWidth = MidGame.debugArgResX;
            MidGame.debugArgResX = 0;
        }

        if (MidGame.debugArgResY > 0)
        {
            MidGame.startResolutionHeight = MidGame.debugArgResY;
            MidGame.debugArgResY = 0;
        }

        incomingString = AnimNode.ReadString(sr);
        MidGame.allowGoreChunks = AnimNode.ReadBoolInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        MidGame.totalDeaths = AnimNode.ReadIntInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        MidGame.gunStackTutorialNextTime = AnimNode.ReadBoolInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        MidGame.showSecretHintTreasureBox = AnimNode.ReadBoolInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        MidGame.allowLevelCheckpoints = AnimNode.ReadBoolInternational(sr);

        // For enum settings, the first read is the label and the second is the stored name, which
        // Enum.Parse turns back into the value. A name missing from the enum makes Enum.Parse
        // throw.
        incomingString = AnimNode.ReadString(sr);
        incomingString = AnimNode.ReadString(sr);
        MidGame.hudType = (MidGame.HUD_TYPE)System.Enum.Parse(typeof(MidGame.HUD_TYPE), incomingString, true);

        incomingString = AnimNode.ReadString(sr);
        incomingString = AnimNode.ReadString(sr);
        MidGame.bloodType = (MidGame.BLOOD_TYPE)System.Enum.Parse(typeof(MidGame.BLOOD_TYPE), incomingString, true);

        incomingString = AnimNode.ReadString(sr);
        midGame.graphics.SynchronizeWithVerticalRetrace = AnimNode.ReadBoolInternational(sr);

        incomingString = AnimNode.ReadString(sr);
        incomingString = AnimNode.ReadString(sr);
        MidGame.reticuleType = (MidGame.RETICULE_TYPE)System.Enum.Parse(typeof(MidGame.RETICULE_TYPE), incomingString, true);

        ControlConfig pl = HeroObj.controlConfig[0];

        for (int i = 0; i < 2; i++)
        {
            pl.LoadGameData(sr, midGame);
        }

        for (int i = 0; i < MidGame.levelsUnlocked.Length; i++)
        {
            incomingString = AnimNode.ReadString(sr);
            MidGame.levelsUnlocked[i] = AnimNode.ReadBoolInternational(sr);
        }

        for (int i = 0; i < SteamStuff.achievements.Length; i++)
        {
            incomingString = AnimNode.ReadString(sr);
            SteamStuff.achievements[i].achieved = AnimNode.ReadBoolInternational(sr);
        }

        // Runs only after every saved achievement flag has been restored from the file.
        SteamLinkHook.SH.UpdateAchievementsFromSteam();
    }
}

// Game play time structure
// - Maintains hours, minutes and seconds integers

public class GamePlayTime
{                                             // display
    public int hours = 0;                     // :
    public int minutes = 0;                   // :
    public int seconds = 0;                   // ::

    private int milliseconds = 0;

    // *** Reset

    public void Reset()
    {
        hours = 0;
        minutes = 0;
        seconds = 0;
        milliseconds = 0;
    }

    // *** AddStep

    public void AddStep(int newStep)
    {
        // Milliseconds accumulate until they reach 1000, then reset to 0 rather than dropping by
        // 1000, and at most one second is added per call. Example: 990 plus a step of 33 gives
        // 1023, which becomes 0 with one second added; the extra 23 ms are dropped.
        milliseconds = milliseconds + newStep;

        if (milliseconds >= 1000) // max 1000ms per second reached
        {
            milliseconds = 0;
            AddSecond();
        }
    }

    // *** AddSecond

    private void AddSecond()
    {
        // Carries seconds into minutes and minutes into hours at 60; hours has no upper bound.
        seconds++;

        if (seconds == 60)
        {
            seconds = 0;
            minutes++;

            if (minutes == 60)
            {
                minutes = 0;
                hours++;
            }
        }
    }

    // *** Save

    public void Save(Stream fs, string saveTitle)
    {
        // Writes a title line, then hours, minutes and seconds. Milliseconds are not written, so a
        // save and load loses the sub-second part.
        AnimNode.AddTextLine(fs, saveTitle);
        AnimNode.AddTextLine(fs, hours.ToString());
        AnimNode.AddTextLine(fs, minutes.ToString());
        AnimNode.AddTextLine(fs, seconds.ToString());
    }

    // *** Load

    public void Load(BinaryReader sr)
    {
        string incomingString = "";

        // Reads and ignores the title line written by Save, then the three values in the order
        // written.
        incomingString = AnimNode.ReadString(sr);
        hours = AnimNode.ReadIntInternational(sr);
        minutes = AnimNode.ReadIntInternational(sr);
        seconds = AnimNode.ReadIntInternational(sr);
    }

    // *** GetDebugString

    public string GetDebugString()
    {
        return ("hours: " + hours.ToString() + "minutes: " + minutes.ToString() + "seconds: " + seconds.ToString()
            + "ms: " + milliseconds.ToString());
    }

    public string GetDisplayStringHours()
    {
        return (hours.ToString() + " : " + minutes.ToString() + " :: " + seconds.ToString());
    }

    /// <summary>
    /// Omits the hours field while it is zero; for example, 0 h 5 min 7 s shows as "5 :: 7".
    /// </summary>
    public string GetDisplayStringSeconds()
    {
        if (hours > 0)
            return GetDisplayStringHours();
        else
            return (minutes.ToString() + " :: " + seconds.ToString());

    }
}

// Profiler entry
public class Profiler
{
    private string name;
    private double elapsedTime;

    private System.Diagnostics.Stopwatch stopwatch;

    /// <summary>
    /// Every constructed profiler adds itself here, and ProfilerComponent walks this list to report
    /// each one.
    /// </summary>
    public static System.Collections.Generic.List<Profiler> AllProfilers =
        new System.Collections.Generic.List<Profiler>();

    public Profiler(string name)
    {
        this.name = name;
        AllProfilers.Add(this);
    }

    /// <summary>
    /// Each Start creates a fresh stopwatch, so Stop adds only the span since the most recent
    /// Start.
    /// </summary>
    public void Start()
    {
        stopwatch = Stopwatch.StartNew();
    }

    public void Stop()
    {
        // elapsedTime sums all Start/Stop spans, in seconds, until Print resets it.
        elapsedTime += stopwatch.Elapsed.TotalSeconds;
    }

    public void Print(double totalTime)
    {
        // Clears the accumulated time so the next reporting window starts from zero.
        elapsedTime = 0;
    }
}

// Profiler
public class ProfilerComponent : Microsoft.Xna.Framework.GameComponent
{
    private double totalTime;

    public ProfilerComponent(Microsoft.Xna.Framework.Game game)
        : base(game)
    {
    }

    /// <summary>
    /// Accumulates game time. Once at least 5 seconds have built up, it calls Print on every
    /// registered profiler, writes an empty trace line, and starts the window again from 0.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        totalTime += gameTime.ElapsedGameTime.TotalSeconds;

        if (totalTime >= 5.0)
        {
            foreach (Profiler entry in Profiler.AllProfilers)
                entry.Print(totalTime);

            System.Diagnostics.Trace.WriteLine(string.Empty);
            totalTime = 0;
        }
    }
}

/// <summary>
/// Meant for a using block: construction starts the profiler and Dispose stops it, so the block's
/// duration is added to that profiler's total.
/// </summary>
public struct ProfileMarker : IDisposable
{
    private Profiler profiler;

    public ProfileMarker(Profiler profiler)
    {
        this.profiler = profiler;
        profiler.Start();
    }

    public void Dispose()
    {
        profiler.Stop();
    }
}

/// <summary>
/// Measures time between Stop calls. The stopwatch is not reset here, so Stop takes the difference
/// of its running total from the previous Stop; for example, totals of 120 ms then 150 ms give
/// timeDiff 30. TempStop pauses the stopwatch without touching timeDiff or lastTime.
/// </summary>
public class ClockWatch
{
    protected Stopwatch watch = new Stopwatch();
    protected long lastTime = 0;
    public long timeDiff = 0;

    public ClockWatch()
    {
    }

    public void Start()
    {
        watch.Start();
    }

    public void TempStop()
    {
        watch.Stop();
    }

    public void Stop()
    {
        watch.Stop();
        timeDiff = watch.ElapsedMilliseconds - lastTime;
        lastTime = watch.ElapsedMilliseconds;
    }
}

/// <summary>
/// Keeps an owner attached to one joint of another object. Each Update returns how far the owner
/// should move to follow that joint's translation and rotation.
/// </summary>
public class AttachInfo
{
    public GameObj attachObj = null;
    private int attachJointId = -1; // -1 if none

    // these track how much collision is passed on from the move by the joints that they attach to
    private Vector2 oldAttachPos = Vector2.Zero; // used when attathching to joints, to clamp effect of rotational movemnet
    private Vector2 attachOffset = Vector2.Zero; // used when attathing to joints, to clamp effect of rotational movemnet
    private float oldAttachAngle = 0.0f;  // used when attathing to joints, to clamp effect of rotational movemnet

    /// <summary>
    /// Returns null when no joint is set, no object is attached, or the attached object is deleted.
    /// </summary>
    public Joint GetAttachJoint()
    {
        if ((attachJointId != -1) && (attachObj != null) && (!attachObj.Deleted))
            return attachObj.GetJoint(attachJointId);
        else
            return null;
    }

    public bool UseAttachPos()
    {
        if ((attachObj != null) && (!attachObj.Deleted) && (attachObj.AttachOverride == false))
            return true;
        else
            return false;
    }

    public bool NewAttachJointByDistance(Vector2 testPos, GameObj newObj, Vector2 attachOwnerPos)
    {
        Joint foundJoint = newObj.GetClosestJoint(testPos);

        if (foundJoint != null)
        {
            NewAttachJointId(foundJoint.id, newObj, attachOwnerPos);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Switching to a different object or joint resets the position and angle baselines to that
    /// joint's current values, so the next Update reports no jump from the switch itself. With
    /// joint -1 or no object, the baselines go to zero.
    /// </summary>
    public void NewAttachJointId(int newJointId, GameObj newObj, Vector2 attachOwnerPos)
    {
        bool newAttachJoint = false;

        if (newObj != attachObj)
        {
            attachObj = newObj;

            // the gameObj will be null in this case, so we need to make sure we don't
            // dereference that null object and potentially crash!!! 'attachObj!=null'!
            if ((attachObj == null) || (!attachObj.Deleted))
            {
                newAttachJoint = true;
            }
        }

        if ((newJointId != attachJointId) || (newAttachJoint == true))
        {
            attachJointId = newJointId;

            if ((attachJointId == -1) || (attachObj == null))
            {
                oldAttachPos = Vector2.Zero;
                oldAttachAngle = 0.0f;
            }
            else if (attachObj != null)
            {
                oldAttachPos = attachObj.GetJoint(attachJointId).DrawPos;
                oldAttachAngle = attachObj.GetJoint(attachJointId).drawInfo.angle;
            }
        }

        // calc new attach offset
        if (attachJointId != -1)
        {
            Joint foundJoint = attachObj.GetJoint(attachJointId);
            Vector2 attachPos = foundJoint.DrawPos;
            attachOffset = attachOwnerPos - attachPos;
            // Rotating by the negative joint angle stores the offset in the joint's own frame, so
            // Update can rotate it back by the old and new angles.
            attachOffset = MathHelp.RotateVector(attachOffset, -foundJoint.drawInfo.angle);
        }
    }

    /// <summary>
    /// Returns the joint's translation plus the rotation-induced shift since the last call.
    /// Example: a joint moving from (10,0) to (12,0) with an unchanged angle gives (2,0). If the
    /// attached object was deleted, the attachment is dropped and zero is returned.
    /// </summary>
    public Vector2 Update(FrameTime frameTime)
    {
        if ((attachJointId > -1) && (attachObj != null))
        {
            if ((attachObj.Deleted))
            {
                attachJointId = -1;
                attachObj = null;
                return Vector2.Zero;
            }
            else
            {
                Joint track = attachObj.GetJoint(attachJointId);
                Vector2 newAttachPos = track.DrawPos;
                float newAttachAngle = track.drawInfo.angle;

                //
                // first calc the difference in position, so that we can move along with the thing we are attached to
                //
                Vector2 returnAtMove = newAttachPos - oldAttachPos;

                //
                // next, calc the difference in offset due to rotational movement
                //
		        float dirMul = (attachObj.Scale.X < 0) ? -1.0f : 1.0f;

                // A negative X scale means the object is flipped, so the angles are negated before
                // rotating the stored offset. The difference between the offset at the new angle
                // and at the old angle is the shift caused by the joint turning.
                Vector2 newAttachOffset = MathHelp.RotateVector(attachOffset, dirMul*newAttachAngle);
                Vector2 oldAttachOffset = MathHelp.RotateVector(attachOffset, dirMul*oldAttachAngle);
                Vector2 rotateOffAdjust = (newAttachOffset - oldAttachOffset);

                // The baselines advance so that each call reports only the change since the
                // previous call.
                oldAttachPos = newAttachPos;
                oldAttachAngle = newAttachAngle;

                return returnAtMove + rotateOffAdjust;
            }
        }
        else
            return Vector2.Zero;
    }
}

public class GroundInfo
{
    // ground related state info
    private bool onGround = false;
    protected float groundTimer = 0.0f;
    public float oldGroundTimer = 0.0f;
    public int groundHitFlags = 0;
    public CollNode.HitMaterialEnum hitMaterial;
    public CollNode.HitMaterialEnum lastHitMaterial; // used for sound effects to know original material we got in contact with
    public GameObj groundObj = null;
    public Vector2 lastGroundPos = Vector2.Zero;
    public Vector2 lastGroundNormal = Vector2.UnitY;

    public bool OnGround
    {
        get { return onGround; }
        set { onGround = value; }
    }
    public float GroundTimer
    {
        get { return groundTimer; }
        // Setting the timer to exactly 0 first copies its previous value into oldGroundTimer, so
        // the length of the span just ended stays readable after the reset.
        set
        {
            if (value == 0.0f)
            {
                oldGroundTimer = groundTimer;
            }

            groundTimer = value;
        }
    }

    /// <summary>
    /// True only while on ground with the one-sided pass-through bit set in the contact flags.
    /// </summary>
    public bool OnJumpThrough()
    {
        if (onGround && ((groundHitFlags & CollNode.ONE_SIDED_PASSTHROUGH) != 0))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Cosmetic contacts count the same as enemy contacts here.
    /// </summary>
    public bool OnEnemy()
    {
        if (onGround
            && (((groundHitFlags & CollNode.ALL_ENEMY) != 0)
                || ((groundHitFlags & CollNode.COSMETIC) != 0)
                )
            )
            return true;
        else
            return false;
    }

    public void Clear()
    {
        groundObj = null;
        onGround = false;
        groundTimer = 0.0f;
        oldGroundTimer = 0.0f;
        groundHitFlags = 0;
        lastGroundPos = Vector2.Zero;
        lastGroundNormal = Vector2.UnitY;
    }

    public GroundInfo()
    {
        Clear();
    }

    /// <summary>
    /// After this call, oldGroundTimer holds the value from before this step's advance.
    /// </summary>
    public void Update(float timeStep)
    {
        oldGroundTimer = groundTimer;

        groundTimer += timeStep;
    }

    /// <summary>
    /// Writes five lines in a fixed order that loadState reads back. The ground object is stored by
    /// its id, with -1 meaning none.
    /// </summary>
    public void saveState(System.IO.BinaryWriter fs)
    {
        // OnGround
        AnimNode.AddTextLine(fs, onGround.ToString());

        // oldGroundTimer
        AnimNode.AddTextLine(fs, oldGroundTimer.ToString());

        // groundTimer
        AnimNode.AddTextLine(fs, groundTimer.ToString());

        // groundHitFlags
        AnimNode.AddTextLine(fs, groundHitFlags.ToString());

        // gameObj reference
        if (groundObj != null)
        {
            // gameobj exists
            AnimNode.AddTextLine(fs, groundObj.id.ToString());
        }
        else
        {
            // -1 means gameobj doesn't exist
            AnimNode.AddTextLine(fs, (-1).ToString());
        }
    }

    public void loadState(System.IO.BinaryReader rs, ActionLevel actionLevel)
    {
        // OnGround
        onGround = AnimNode.ReadBool(rs);

        // oldGroundTimer
        oldGroundTimer = AnimNode.ReadFloatInternational(rs);

        // groundTimer
        groundTimer = AnimNode.ReadFloatInternational(rs);

        // groundHitFlags
        groundHitFlags = AnimNode.ReadIntInternational(rs);

        // gameObj reference
        int groundObjId = AnimNode.ReadIntInternational(rs);

        // A saved id is resolved back to an object by searching the level; with -1, groundObj is
        // not assigned here.
        if (groundObjId != -1)
        {
            // have to find gameobj in level
            actionLevel.FindGameObj(groundObjId, ref groundObj);
        }
    }
}

/// <summary>
/// Describes one hit: the amount and style, where and on which collision node it landed, the object
/// dealing it, and the object credited as instigator.
/// </summary>
public class DamageInfo
{
    public enum Style : byte
    {
        POUNCE_CONTACT,
        CONTACT,
        HEAVY_CONTACT,
        BULLET,
        BEAM,
        EXPLOSION,
        HEAVY_EXPLOSION,
        FIRE,
        CHAINSAW,
        INSTANT_DEATH,
        BLUNT_KILL,
        BOMB,
        BURNING,
        KNOCKBACK,
        NO_DEATH_DROP,
        SLASH,
        STATIC
    };

    public Style style;
    public GameObj damager = null;
    public GameObj instigator = null;

    public Vector2 hitPos;
    public Vector2 hitNormal;
    public CollNode hitColl;

    public float amount = 0.0f;

    //constructors
    public DamageInfo()
    { }

    public void Setup(float newAmount, Vector2 newHitPos, Vector2 newHitNormal, CollNode newHitColl, Style newStyle, GameObj newDamager, GameObj newInstigator)
    {
        amount = newAmount;
        style = newStyle;
        damager = newDamager;
        hitPos = newHitPos;
        hitNormal = newHitNormal;
        hitColl = newHitColl;
        instigator = newInstigator;
    }

    /// <summary>
    /// Short form that passes the damager as its own instigator.
    /// </summary>
    public void Setup(float newAmount, Vector2 newHitPos, Vector2 newHitNormal, CollNode newHitColl, Style newStyle, GameObj newDamager)
    {
        Setup(newAmount, newHitPos, newHitNormal, newHitColl, newStyle, newDamager, newDamager);
    }
}

/// <summary>
/// Intrusive doubly linked list: nodes carry their own prev/next links, new nodes go on the tail,
/// and nodeCount tracks the length. A node should be in only one list at a time, since adding
/// overwrites its links.
/// </summary>
public class GameTargetList
{
    public GameTargetNode head;
    public GameTargetNode tail;
    public int nodeCount;

    static string assertTailNullStr = "Tail not null in GameTargetList.AddNode.";
    static string assertNodeCountStr = "NodeCount < 0 in GameTargetList.RemoveNode.";
    static string assertHeadStr = "Head null in GameTargetList.RemoveNode.";
    static string assertTailStr = "Tail null in GameTargetList.RemoveNode.";

    public GameTargetList()
    {
        head = null;
        tail = null;
        nodeCount = 0;
    }

    public void AddNode(GameTargetNode newNode)
    {
        if (head == null)
        {
            // An empty list must have both ends null. The assert is raised through the incoming
            // node's object.
            newNode.gameObj.ASSERT(tail == null, assertTailNullStr);

            head = newNode;
            tail = newNode;
            newNode.prev = null;
            newNode.next = null;
        }
        else
        {
            newNode.prev = tail;
            tail.next = newNode;
            tail = newNode;
        }

        nodeCount++;
    }

    /// <summary>
    /// The node must already be in this list. Removal relinks its neighbours, moves head or tail if
    /// needed, clears the node's own links and decrements the count.
    /// </summary>
    public void RemoveNode(GameTargetNode newNode)
    {
        newNode.gameObj.ASSERT(nodeCount > 0, assertNodeCountStr);
        newNode.gameObj.ASSERT(head != null, assertHeadStr);
        newNode.gameObj.ASSERT(tail != null, assertTailStr);

        if (newNode == head)
        {
            // Single-element case: head.next is null, so both ends become null and the list is
            // left empty.
            if (tail == head)
            {
                tail = head.next;
            }

            head = head.next;

            if (head != null)
            {
                head.prev = null;
            }
        }
        else if (newNode == tail)
        {
            tail = tail.prev;

            if (tail != null)
            {
                tail.next = null;
            }
        }
        else
        {
            if ((newNode.prev == null) ||
                (newNode.next == null)
                )
            {
                int error = 0;
                error++;
            }
            else
            {
                newNode.prev.next = newNode.next;
                newNode.next.prev = newNode.prev;
            }
        }

        newNode.next = null;
        newNode.prev = null;

        --nodeCount;
    }
}

public class GameTargetNode
{
    public GameTargetNode prev;
    public GameTargetNode next;
    public GameObj gameObj;
    public int jointId;
    public bool targetValid;

    public static float minTargetDot = 0.0f;

    private int targetWeight = 1;
    private int targetFlags = 0;
    private bool isThrowable = false;

    public int TargetWeight
    {
        get { return targetWeight; }
        set { targetWeight = value; }
    }
    public int TargetFlags
    {
        get { return targetFlags; }
        // The weight follows from the flags with a fixed priority: boss weak point (20) beats
        // swinging or pickup (1), which beats enemy shots (5), and anything else gets enemy (10).
        // For example, flags 64|2 give 1, not 5. Assigning flags therefore overwrites any weight
        // set directly.
        set 
        { 
            targetFlags = value;

				if( (targetFlags & (int)TARGET_FLAGS.BOSS_WEAK_POINT) != 0 )
				{
					targetWeight = (int) TARGET_WEIGHT.BOSS;
				}
				else if( (targetFlags & (int)TARGET_FLAGS.SWINGING) != 0 ||
					(targetFlags & (int)TARGET_FLAGS.PICKUP) != 0 )
				{
					targetWeight = (int) TARGET_WEIGHT.BASIC;
				}
				else if( (targetFlags & (int)TARGET_FLAGS.ENEMY_SHOTS) != 0 )
				{
					targetWeight = (int) TARGET_WEIGHT.ENEMY_SHOT;
				}
				else
				{
                  	targetWeight = (int) TARGET_WEIGHT.ENEMY;
				}
        }
    }
    public bool IsThrowable
    {
        get { return isThrowable; }
    }

    public enum TARGET_FLAGS
    {
        PUNCHING = 1,
        SWINGING = 2,
        BEST_DOT = 4,
        NO_DEAD = 8,
        PICKUP = 16,
        NO_PICKUPS = 32,
        ENEMY_SHOTS = 64,
        NO_ENEMY_SHOTS = 128,
        BOSS_WEAK_POINT = 256
    }

    public enum TARGET_WEIGHT
    {
        BASIC = 1,
        ENEMY_SHOT = 5,
        ENEMY = 10,
        BOSS = 20
    }

    public GameTargetNode( GameObj newObj, int newJointId )
    {
        prev = null;
        next = null;

        gameObj = newObj;
        isThrowable = false;
        jointId = newJointId;

        targetValid = true;

        // PUNCHING|BEST_DOT is 5, which has none of the weight-deciding bits, so a new node starts
        // at the ENEMY weight of 10.
        TargetFlags = (int) (TARGET_FLAGS.PUNCHING | TARGET_FLAGS.BEST_DOT);
    }

    /// <summary>
    /// Relies on jointId naming an existing joint on gameObj.
    /// </summary>
    public Vector2 GetTargetJointPos()
    {
        return gameObj.GetJoint( jointId ).DrawPos;
    }
}

/// <summary>
/// Same tail-appending doubly linked list as GameTargetList, for collision nodes, with the same add
/// and remove rules; here the count is private.
/// </summary>
public class GameCollList
{
    public GameCollNode head;
    public GameCollNode tail;
    private int nodeCount;

    static string assertTailNullStr = "Tail not null in GameCollList.AddNode.";
    static string assertNodeCountStr = "NodeCount < 0 in GameCollList.RemoveNode.";
    static string assertHeadStr = "Head null in GameCollList.RemoveNode.";
    static string assertTailStr = "Tail null in GameCollList.RemoveNode.";

    public GameCollList()
    {
        head = null;
        tail = null;
        nodeCount = 0;
    }

    public void AddNode(GameCollNode newNode)
    {
        if (head == null)
        {
            newNode.gameObj.ASSERT(tail == null, assertTailNullStr);

            head = newNode;
            tail = newNode;
            newNode.prev = null;
            newNode.next = null;
        }
        else
        {
            newNode.prev = tail;
            tail.next = newNode;
            tail = newNode;
        }

        nodeCount++;
    }

    public void RemoveNode(GameCollNode newNode)
    {
        newNode.gameObj.ASSERT(nodeCount > 0, assertNodeCountStr);
        newNode.gameObj.ASSERT(head != null, assertHeadStr);
        newNode.gameObj.ASSERT(tail != null, assertTailStr);

        if (newNode == head)
        {
            if (tail == head)
            {
                tail = head.next;
            }

            head = head.next;

            if (head != null)
            {
                head.prev = null;
            }
        }
        else if (newNode == tail)
        {
            tail = tail.prev;

            if (tail != null)
            {
                tail.next = null;
            }
        }
        else
        {
            if ((newNode.prev == null) ||
                (newNode.next == null)
                )
            {
                int error = 0;
                error++;
            }
            else
            {
                newNode.prev.next = newNode.next;
                newNode.next.prev = newNode.prev;
            }
        }

        newNode.next = null;
        newNode.prev = null;

        --nodeCount;
    }
}

/// <summary>
/// List node for GameCollList; it starts unlinked, and the list sets prev and next when it is
/// added.
/// </summary>
public class GameCollNode
{
    public GameCollNode prev;
    public GameCollNode next;
    public GameObj gameObj;

    public GameCollNode( GameObj newObj )
    {
        prev = null;
        next = null;

        gameObj = newObj;
    }
}
