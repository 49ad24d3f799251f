/*
 * Holds the hero state that outlives a single hero object: health and armor, eight quickselect gun
 * stacks, collected-gun flags, per-type ammo and experience, timed power-up counters and collected
 * power-up ids. There are two binary formats. SaveGameData and LoadGameData handle a mid-level
 * snapshot, and savePersistInternal and loadPersistInternal handle progress kept between levels.
 * Each load reads its fields in exactly the order its save writes them. backupWeaponsForCheats
 * sets the stacks, collected flags and gun index aside and sets usingCheatGuns; while that flag is
 * set, both save paths write the set-aside copies, and restoreNonCheatWeapons puts them back.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;



#endregion
public class HeroPersist
{
	/// <summary>
	/// Eight stacks, one per quickselect slot; the constructor and Reset put a stack in every slot,
	/// so other methods index them without null checks.
	/// </summary>
	public GunStack[] gunsQuickselect;
    /// <summary>
    /// Snapshot taken by backupWeaponsForCheats, holding the Clone result of each live stack.
    /// </summary>
    public GunStack[] gunsQuickselectCheatProtect;
    public static float tempInvincibleMax = 30000; //30 seconds
    public static float tempSpeedMaxTime = 30000; //30 seconds
    public bool jumppadAvailable = false;
    public float health = 100;
    public float healthMax = 100;
    public float armor = 0;
    public int gunStackerConnecterCount = 0;
    public List<int> collectedPowerups = new List<int>();
    public int currentGunIndex = -1;
    public int cheatProtectCurrentGunIndex = 0;
    /// <summary>
    /// One flag per gun slot across all types: 8 types times HeroObj.maxGunsPerType entries;
    /// gunsCollectedCount counts the true ones.
    /// </summary>
    public bool[] gunsCollected = new bool[8 * HeroObj.maxGunsPerType];
    public bool[] gunsCollectedCheatProtect = new bool[8 * HeroObj.maxGunsPerType];
    /// <summary>
    /// Gun type numbers, the same values as HeroGun.GUN_LIST (indices into gunAmmos).
    /// </summary>
    public const int WEAPON_MACHINEPISTOL = (int)HeroGun.GUN_LIST.MACHINEPISTOL, WEAPON_SHOTGUN = (int)HeroGun.GUN_LIST.SHOTGUN,
        WEAPON_TOMMYGUN = (int)HeroGun.GUN_LIST.TOMMYGUN, WEAPON_LASERGUN = (int)HeroGun.GUN_LIST.LASERGUN,
        WEAPON_ROCKETLAUNCHER = (int)HeroGun.GUN_LIST.ROCKETLAUNCHER, WEAPON_CHAINSAW = (int)HeroGun.GUN_LIST.CHAINSAW,
        WEAPON_GRENADELAUNCHER = (int)HeroGun.GUN_LIST.GRENADELAUNCHER, WEAPON_FLAMETHROWER = (int)HeroGun.GUN_LIST.FLAMETHROWER;
    /// <summary>
    /// One ammo record per gun type, indexed by the WEAPON_ constants; a full Reset also stamps
    /// each record's GunType with its index.
    /// </summary>
    public HeroAmmo[] gunAmmos = new HeroAmmo[] { new HeroAmmo(1), new HeroAmmo(100), new HeroAmmo(300), new HeroAmmo(400), new HeroAmmo(100), new HeroAmmo(1), new HeroAmmo(50), new HeroAmmo(200) };
    
    /// <summary>
    /// Per-type experience, indexed like gunAmmos; the constructor and a full Reset call reset() on
    /// each, and savePersistInternal stores each one's state.
    /// </summary>
    public Experience[] gunExperience = new Experience[] {new Experience(2000f), new Experience(10000f), new Experience(8000f), new Experience(10000f), new Experience(10000f), new Experience(3000f), new Experience(6000f), new Experience(2000f)};
    public bool usingCheatGuns = false;
    /// <summary>
    /// Per-type flags, saved and loaded only with the between-level data, not by the mid-level
    /// save.
    /// </summary>
    public bool[] goldGuns = new bool[8];
    public int BeatGameCount
	{
		get
		{
			return beatGameCount;
		}
		set
		{
			beatGameCount = value;
		}
	}
	protected int beatGameCount = 0;
	/// <summary>
	/// True once the game has been beaten at least once, that is, once beatGameCount is above zero.
	/// </summary>
	public bool hasBeatGame
	{
		get
		{
			return beatGameCount > 0;
		}
	}
	/// <summary>
	/// Remaining temporary invincibility, set to the full tempInvincibleMax by
	/// TempInvincibleTurnOn, zeroed by the constructor and a full Reset, and kept across a
	/// mid-level save.
	/// </summary>
	public float tempInvincible = 0;
    public float tempSpeedTime = 0;
    /// <summary>
    /// Fallback stacks that LoadGameData swaps in when a loaded set of stacks holds no active guns;
    /// stays null unless assigned.
    /// </summary>
    private GunStack[] stackInsurance = null;
	
    public void TempInvincibleTurnOn()
    {
        tempInvincible = tempInvincibleMax;
    }
    public void TempSpeedTurnOn()
    {
        tempSpeedTime = tempSpeedMaxTime;
    }
    public int levelDeaths = 0;
    public bool wasHurt = false;

    /// <summary>
    /// Builds eight empty stacks and clones each into the cheat-protect array, so the backup array
    /// holds a stack in every slot from the start.
    /// </summary>
    public HeroPersist()
	{
        health = 100;
        healthMax = 100;
        armor = 0;
        gunStackerConnecterCount = 0;
        jumppadAvailable = false;
        tempInvincible = 0;
        tempSpeedTime = 0;
		gunsQuickselect = new GunStack[8];
        gunsQuickselectCheatProtect = new GunStack[8];
		for (int i = 0; i < gunsQuickselect.Length; i++)
		{
			gunsQuickselect[i] = new GunStack();
            gunsQuickselectCheatProtect[i] = gunsQuickselect[i].Clone();
		}
		// Reallocated with the same size formula as the field initializer, so its length follows
		// the stack count of 8.
		gunsCollected = new bool[gunsQuickselect.Length * HeroObj.maxGunsPerType];
        for (int i = 0; i < gunExperience.Length; i++)
        {
            gunExperience[i].reset();
        }
    }

    public void HealthArmorReset()
    {
        health = 100;
        healthMax = 100;
        armor = 0;
    }

    /// <summary>
    /// With newCheck false, or with no stacks yet, wipes ammo, stacks, collected flags, power-ups,
    /// timers and experience for a fresh start; with newCheck true and stacks present, only
    /// usingCheatGuns is cleared. Health and armor are left to HealthArmorReset.
    /// </summary>
    public void Reset(bool newCheck)
    {
        if (gunsQuickselect == null || !newCheck)
        {
            gunStackerConnecterCount = 0;
            jumppadAvailable = false;
            tempInvincible = 0;
            tempSpeedTime = 0;
            for (int i = 0; i < gunAmmos.Length; i++)
            {
                // Max is put back to ClipSize before SetToFull, and GunType is restamped with the
                // index so each record matches its slot in gunAmmos.
                gunAmmos[i].Max = gunAmmos[i].ClipSize;
                gunAmmos[i].SetToFull();
                gunAmmos[i].GunType = i;
            }

            if (collectedPowerups != null)
            {
                collectedPowerups.Clear();
            }
            collectedPowerups = new List<int>();

            if (gunsQuickselect == null)
            {
                gunsQuickselect = new GunStack[8];
                for (int i = 0; i < gunsQuickselect.Length; i++)
                {
                    gunsQuickselect[i] = new GunStack();
                }               
            }
            else
            {
                // Each slot gets a new empty stack rather than being cleared in place.
                for (int i = 0; i < gunsQuickselect.Length; i++)
                {
                        gunsQuickselect[i] = null;
                        gunsQuickselect[i] = new GunStack();                    
                }
            }
            

            if (gunsCollected == null)
            {
                gunsCollected = new bool[gunsQuickselect.Length * HeroObj.maxGunsPerType];
            }
            else
            {
                for (int i = 0; i < gunsCollected.Length; i++)
                {
                    gunsCollected[i] = false;
                }
            }
            for (int i = 0; i < gunExperience.Length; i++)
            {
                gunExperience[i].reset();
            }
        }
        // Cleared on every call, whichever branch ran, without restoring the backed-up weapons.
        usingCheatGuns = false;

    }

    /// <summary>
    /// Call before handing out cheat weapons: stores the current gun index, a Clone of every stack
    /// and a copy of every collected flag, then sets usingCheatGuns so saves write this snapshot.
    /// </summary>
    public void backupWeaponsForCheats()
    {
        cheatProtectCurrentGunIndex = currentGunIndex;
        for (int i = 0; i < gunsQuickselect.Length; i++)
        {
            GunStack stack = gunsQuickselect[i];
            gunsQuickselectCheatProtect[i] = stack.Clone();
        }

        for (int i = 0; i < gunsCollected.Length; i++)
        {
            gunsCollectedCheatProtect[i] = gunsCollected[i];
        }
        usingCheatGuns = true;
    }

    /// <summary>
    /// Does nothing unless a backup is active. Clones the backup into the live array rather than
    /// handing over the backup objects themselves, then restores the flags and gun index and clears
    /// usingCheatGuns.
    /// </summary>
    public void restoreNonCheatWeapons()
    {
        if (gunsQuickselectCheatProtect == null || !usingCheatGuns)
            return;

        for (int i = 0; i < gunsQuickselectCheatProtect.Length; i++)
        {
            GunStack stack = gunsQuickselectCheatProtect[i];
            gunsQuickselect[i] = stack.Clone();
        }

        for (int i = 0; i < gunsCollected.Length; i++)
        {
            gunsCollected[i] = gunsCollectedCheatProtect[i];
        }
        usingCheatGuns = false;
        currentGunIndex = cheatProtectCurrentGunIndex;
    }

    /// <summary>
    /// Records the power-up's id once; a later pickup with the same id is ignored.
    /// </summary>
    public void registerPowerup(NewEquipPupBase newPup)
    {
        if (!collectedPowerups.Contains(newPup.PowerUpId))
        {
            collectedPowerups.Add(newPup.PowerUpId);
        }
     }

       /// <summary>
       /// Writes the mid-level snapshot; LoadGameData reads the same fields in this exact order, so
       /// any change must be made in both. The midGame argument is not used, because the HeroObj
       /// counters and the one-hit-kill mode are static.
       /// </summary>
       public void SaveGameData(System.IO.BinaryWriter fs, MidGame midGame)
	   {
        GameObj.write(fs, health);
        GameObj.write(fs, armor);
        GameObj.write(fs, currentGunIndex);
        for (int i = 0; i < gunAmmos.Length; i++)
        {
            GameObj.write(fs, gunAmmos[i].Amount);
        }
        {
            for (int i = 0; i < gunsQuickselect.Length; i++)
            {
                // While cheat guns are in use, the backed-up stack is written in place of the live
                // one, so the pre-cheat weapons are what get saved.
                if (usingCheatGuns && gunsQuickselectCheatProtect[i] != null)
                {
                    gunsQuickselectCheatProtect[i].QuickSave(fs);
                }
                else
                {
                    gunsQuickselect[i].QuickSave(fs);
                }
            }
        }
        GameObj.write(fs, tempInvincible);
        GameObj.write(fs, tempSpeedTime);
        GameObj.write(fs, HeroObj.gnarrCount);
        GameObj.write(fs, HeroObj.gnarrCeilCount);
        GameObj.write(fs, HeroObj.dinoSaveCount);
        GameObj.write(fs, MidGame.oneHitKillMode);
    }

    /// <summary>
    /// Reads the fields in the order SaveGameData wrote them, reusing temp and temp1 as scratch;
    /// the stacks are loaded in place into the existing GunStack objects.
    /// </summary>
    public void LoadGameData(System.IO.BinaryReader sr, MidGame midGame)
    {
        float temp = 0;

        GameObj.read(sr, ref temp);
        health = temp;
        GameObj.read(sr, ref temp);
        armor = temp;
        int temp1 = 0;
        GameObj.read(sr, ref temp1);
        currentGunIndex = temp1;
        for (int i = 0; i < gunAmmos.Length; i++)
        {
            GameObj.read(sr, ref temp1);
            gunAmmos[i].Amount = temp1;
        }
        int stackTotal = 0;
        {
            for (int i = 0; i < gunsQuickselect.Length; i++)
            {
                gunsQuickselect[i].QuickLoad(sr);
                stackTotal += gunsQuickselect[i].activeNum;
            }
        }
        // If the loaded stacks hold no active guns at all, the whole array is replaced by
        // stackInsurance when that is set.
        if (stackTotal < 1 && stackInsurance != null)
        {
            gunsQuickselect = stackInsurance;
        }

        GameObj.read(sr, ref temp);
        tempInvincible = temp;
        GameObj.read(sr, ref temp);
        tempSpeedTime = temp;
        GameObj.read(sr, ref HeroObj.gnarrCount);
        GameObj.read(sr, ref HeroObj.gnarrCeilCount);
        GameObj.read(sr, ref HeroObj.dinoSaveCount);
        GameObj.read(sr, ref MidGame.oneHitKillMode);
    }

    /// <summary>
    /// levelDeaths counts every death; the game-wide MidGame.totalDeaths counts only deaths outside
    /// challenge mode.
    /// </summary>
    public void registerDeath()
    {
        levelDeaths++;
        if (!MidGame.ChallengeMode)
            MidGame.totalDeaths++;
    }

    public void ensureStack()
    {
        int totalGuns = 0;
        for (int i = 0; i < gunsQuickselect.Length; i++)
        {
            totalGuns += gunsQuickselect[i].activeNum;
        }

        if (totalGuns < 1 && stackInsurance != null && stackInsurance[0] != null)
        {
        }
    }
	
	/// <summary>
	/// Writes the progress kept between levels; loadPersistInternal must read in the same order.
	/// Like SaveGameData, it writes the backed-up flags, stacks and gun index while cheats are
	/// active. All ammo Max values come before all Amount values, and the power-up list is written
	/// as a count followed by that many ids.
	/// </summary>
	public void savePersistInternal(System.IO.BinaryWriter fs, MidGame midGame)
	{
		GameObj.write(fs, healthMax);
		GameObj.write(fs, gunStackerConnecterCount);
		{
			for (int i = 0; i < gunsCollected.Length; i++)
			{
                if (!usingCheatGuns)
                {
				    GameObj.write(fs, gunsCollected[i]);
                }
                else
                {
                    GameObj.write(fs, gunsCollectedCheatProtect[i]);
                }
			}
			for (int i = 0; i < gunAmmos.Length; i++)
			{
				GameObj.write(fs, gunAmmos[i].Max);
			}
			for (int i = 0; i < gunAmmos.Length; i++)
			{
				GameObj.write(fs, gunAmmos[i].Amount);
			}
			for (int i = 0; i < gunsQuickselect.Length; i++)
			{
				if (usingCheatGuns && gunsQuickselectCheatProtect[i] != null)
                {
                    gunsQuickselectCheatProtect[i].QuickSave(fs);
                }
                else
                {
                    gunsQuickselect[i].QuickSave(fs);
                }
			}
            for (int i = 0; i < gunExperience.Length; i++)
            {
                gunExperience[i].saveState(fs);
            }

            for (int i = 0; i < goldGuns.Length; i++)
            {
                GameObj.write(fs, goldGuns[i]);
            }
        }

        GameObj.write(fs, jumppadAvailable);
        if (usingCheatGuns)
        {
            GameObj.write(fs, cheatProtectCurrentGunIndex);
        }
        else
        {
            GameObj.write(fs, currentGunIndex);
        }
		GameObj.write(fs, beatGameCount);
        GameObj.write(fs, MidGame.oneHitKillsPossible);
		GameObj.write(fs, collectedPowerups.Count);
		foreach (int id in collectedPowerups)
		{
			GameObj.write(fs, id);
		}
	}
	
	/// <summary>
	/// Mirrors savePersistInternal field by field. The collected-flag, ammo, stack, experience and
	/// gold-gun arrays are filled in place, so their sizes must match what was saved.
	/// </summary>
	public void loadPersistInternal(System.IO.BinaryReader sr, MidGame midGame)
	{
		float temp = 0;

		GameObj.read(sr, ref temp);
		healthMax = temp;
		// A stored maximum below 100 is raised to 100 and health is refilled. For example, a
		// stored 80 gives healthMax 100 and health 100, while a stored 150 is kept and health is
		// left as it was.
		if (healthMax < 100)
        {
            healthMax = 100;
            health = 100;
        }
		int temp1 = 0;
		GameObj.read(sr, ref temp1);
		gunStackerConnecterCount = temp1;
        bool temp2 = false;
		{
			for (int i = 0; i < gunsCollected.Length; i++)
			{
                GameObj.read(sr, ref temp2);
				gunsCollected[i] = temp2;
			}
			for (int i = 0; i < gunAmmos.Length; i++)
			{
				GameObj.read(sr, ref temp1);
				gunAmmos[i].Max = temp1;
			}
			for (int i = 0; i < gunAmmos.Length; i++)
			{
				GameObj.read(sr, ref temp1);
				gunAmmos[i].Amount = temp1;
			}
            GunStack[] stackCopy = new GunStack[gunsQuickselect.Length];
			for (int i = 0; i < gunsQuickselect.Length; i++)
			{
				gunsQuickselect[i].QuickLoad(sr);
                stackCopy[i] = gunsQuickselect[i].Clone();
			}
            for (int i = 0; i < gunExperience.Length; i++)
            {
                gunExperience[i].loadState(sr);
            }

            for (int i = 0; i < goldGuns.Length; i++)
            {
                GameObj.read(sr, ref goldGuns[i]);
            }
		}

		GameObj.read(sr, ref temp2);
        jumppadAvailable = temp2;
		GameObj.read(sr, ref temp1);
		currentGunIndex = temp1;
		GameObj.read(sr, ref temp1);
		beatGameCount = temp1;
        GameObj.read(sr, ref temp2);
        MidGame.oneHitKillsPossible = temp2;
		// Number of power-up ids that follow; the list is rebuilt from scratch, so it ends up
		// empty when the count is zero.
		int settings = 0;
		GameObj.read(sr, ref settings);
		collectedPowerups = new List<int>();
		for (int i = 0; i < settings; i++)
		{
			int id = 0;
			GameObj.read(sr, ref id);
			collectedPowerups.Add(id);
		}
	}

	/// <summary>
	/// Counts the true flags over the whole array, all gun types together.
	/// </summary>
	public int gunsCollectedCount()
	{
		int numCollected = 0;
		for (int i = 0; i < gunsCollected.Length; i++)
		{
			if (gunsCollected[i])
				numCollected++;
		}
		return numCollected;
	}
}
