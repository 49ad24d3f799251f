/*
 * Builds the secrets browser: a column of level buttons, each of which opens a shared
 * SecretDetailMenu for that level's secrets. PostLoad fills the static secretStrNames table from
 * localized strings and creates a Secret and a SecretButton for every slot of that table. It then
 * groups the buttons per level in levelSecrets and stores the grouped total in
 * MidGame.totalSecrets. A SECRETS value indexes secretStrNames, secretButtons and secretsList
 * alike, and resetMenu reads unlock flags in per-level blocks of ten. resetMenu refreshes level
 * names and lays out the buttons, Update tracks the highlighted level and counts its unlocked
 * secrets, and Draw prints that count.
 */
namespace Game
{
    using GameClasses;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    [LevEditClass]
    public class SecretsMenu : NewMenu
    {
        private BackButton backButton;
        /// <summary>
        /// One button per slot of secretStrNames, indexed by SECRETS value. Slots with no enum
        /// entry still get a button but are never added to a level.
        /// </summary>
        public SecretButton[] secretButtons;
        /// <summary>
        /// Static and rebuilt by each PostLoad, indexed the same way as secretButtons; each Secret
        /// is constructed with its own index.
        /// </summary>
        public static Secret[] secretsList;
        /// <summary>
        /// For each level, the buttons of that level's secrets in ascending SECRETS order;
        /// resetMenu's counting depends on that order.
        /// </summary>
        public List<SecretButton>[] levelSecrets;
        public ButtonBase[] levelButtons;
        private SecretDetailMenu secretDetailMenu;
        public int highlightedLevel = -1;
        /// <summary>
        /// The level whose secrets Update counts and Draw reports. At -1, Update skips counting and
        /// Draw skips the text. Update overwrites it whenever the current button is a
        /// NewGameButton.
        /// </summary>
        public int currentLevelIndex = 0;
        /// <summary>
        /// Unlocked count for currentLevelIndex, recomputed from zero on every Update.
        /// </summary>
        private int unlocked = 0;
        public static int playerIndex = -1;
        public static int vn = 1;
        /// <summary>
        /// Indexed by SECRETS value: 180 slots cover values 0 to 179, and updateStringNames fills
        /// only the values that have names.
        /// </summary>
        public static string[] secretStrNames = new string[180];
        public static int levelIndex = 0;

        //DO NOT CHANGE THIS LIST.  Secrets have been encoded with their GetValue(ENUM) meaning.  This means reordering or deleting
        //entries in the list WILL break the save functionality.  You can shortcut by changing the text entries in updateStringNames()
        public enum SECRETS
        {//each level's secrets start at a multiple of 10, which makes it easier to search the array for the secrets of a level
            LEFT_ARMOR = 0,
            CLIMB_WALLS_HEALTH = 1,
            DUNE_SAND_WORM = 2,
            TRIPLE_DECKER_JUMPPAD = 3,
            USELESS_MACHINE = 4,

            SUNNY_BOSTON_CREME = 5,
            ROOFTOP_DEATHMATCH = 6,
            MONKEY_DASH = 7,
            SUPER_HIGH_STACKER = 8,
            /// <summary>
            /// resetMenu reads the unlock flag of a level's k-th secret at LevelIndex*10 + k. Each
            /// level's values must therefore run consecutively from its block start, in the order
            /// PostLoad adds them.
            /// </summary>
            SECRET_TUNNEL = 10,

            GUN_STASH = 11,
            DREAM_VAN = 12,
            FEMI_LOVE_CAVE = 13,
            LOOK_IN_ATTIC = 20,
            GOODIE_SHELF = 21,

            SKELETON_CLOSET = 22,
            DEATH_PIT_STASH = 30,
            TOP_SHELF = 31,
            SECRETS_EVERYWHERE = 32,
            BOSTON_CREME1 = 33,

            BEHIND_THE_WALLS_ARMOR = 40,
            TEMPLETONS_STASH = 41,
            WALL_JUMP_ARMOR = 42,
            TIPY_TOP_CONNECTOR = 43,
            PAYS_TO_LOOK_UP = 44,

            PRE_FIGHT_HEALTH = 50,
            XONA_SIGN = 60,
            DINO_HEAD_RIDE = 61,
            LIVING_UNDER_A_ROCK = 62,
            LEAD_DINO_FLAMETHROWER = 63,

            HIGH_ROCK_SURPRISE_FIGHT = 70,
            ROCK_HARD_PLACE_CONNECTOR = 71,
            HIGH_ALTITUDE_CONNECTOR = 72,
            PRE_FIGHT_ARMOR = 73,

            DARE_YOU_HEALTH = 80,
            DEM_BONES_HEALTH = 81,
            BEETLE_TUNNEL = 82,
            STAIRWAY_BONES = 83,
            PARALLAX_MONUMENT = 84,

            SYDNEY_TAR_PONDS = 90,
            LAND_BEFORE_TIME = 91,
            FLYING_HIGH_SHOTGUN = 92,
            CLIFF_SIDE_CONNECTOR = 93,

            UNDER_SPIKES_HEALTH = 100,
            FLOATING_TUBE_TOMMY = 101,
            OUTSIDE_TUBE_ARMOR = 102,
            CELESTIAL_CONNECTOR = 103,
            CONCEPTION_VAN = 104,

            BOSS_KILLER = 110,

            CHIMNEY_SWEEP_CONNECTOR = 120,
            UNDERGROUND_RESISTANCE_LAUNCHER = 121,
            REDLIGHT_DISTRICT = 122,
            CANNOLI = 123,

            STICK_STAIRS_CONNECTOR = 130,
            FLEA_RIDING_GUN = 131,
            HEAD_BACK_CONNECTOR = 132,

            HIGH_SCAFFOLD_CONNECTOR = 140,
            GAUNTLET_TOWER_CHAINSAW = 141,
            DEEP_DOWN_UNDER_LAUNCHER = 142,
            PHOENIX = 143,

            NOOK_CONNECTOR = 150,
            ROCK_TOWER_PISTOL = 151,
            DEJA_VU_ARMOR = 152,

            SHADOW_SHOTGUN = 160,
            UNDER_BUILDING_LASER = 161,

            LAST_PROBABLY_WEAPON = 170,

            /// <summary>
            /// SECRET_COUNTER gets no string in updateStringNames and no level in PostLoad; array
            /// sizes come from secretStrNames.Length (180), not from this value.
            /// </summary>
            SECRET_COUNTER = 171
        };
        /// <summary>
        /// Static so it can be subscribed to MenuBase.doLanguageChange. It rewrites each named slot
        /// from the current string tables, so after a language switch the table holds the new
        /// language's text.
        /// </summary>
        public static void updateStringNames()
        {
            secretStrNames[(int)SECRETS.LEFT_ARMOR] = StringsMore.FoundSecretLeftArmor;
            secretStrNames[(int)SECRETS.CLIMB_WALLS_HEALTH] = StringsMore.FoundSecretClimbHealth;
            secretStrNames[(int)SECRETS.DUNE_SAND_WORM] = StringsMore.MessageSecretDuneWorm;
            secretStrNames[(int)SECRETS.TRIPLE_DECKER_JUMPPAD] = StringsMore.FoundTripleSecretPlace;
            secretStrNames[(int)SECRETS.USELESS_MACHINE] = StringsMore.FoundUselessMachine;
            secretStrNames[(int)SECRETS.SUNNY_BOSTON_CREME] = ExtraStrings.FoundSunnyBostonCreme;
            secretStrNames[(int)SECRETS.ROOFTOP_DEATHMATCH] = ExtraStrings.FoundRooftopRumble;
            secretStrNames[(int)SECRETS.MONKEY_DASH] = ExtraStrings.FoundMonkeyDash;
            secretStrNames[(int)SECRETS.SUPER_HIGH_STACKER] = StringsMore.FoundSecretSuperHighStacker;
            secretStrNames[(int)SECRETS.SECRET_TUNNEL] = StringsMore.FoundSecretTunnel;
            secretStrNames[(int)SECRETS.GUN_STASH] = StringsMore.FoundSecretGunStash;
            secretStrNames[(int)SECRETS.DREAM_VAN] = StringsMore.MessageSecretDreamVan;
            secretStrNames[(int)SECRETS.FEMI_LOVE_CAVE] = StringsMore.FoundFemiHealth;
            secretStrNames[(int)SECRETS.LOOK_IN_ATTIC] = StringsMore.FoundAtticConnector;
            secretStrNames[(int)SECRETS.GOODIE_SHELF] = StringsMore.FoundGoodieShelf;
            secretStrNames[(int)SECRETS.SKELETON_CLOSET] = StringsMore.FoundSkeletonCloset;
            secretStrNames[(int)SECRETS.DEATH_PIT_STASH] = StringsMore.FoundDeathPit;
            secretStrNames[(int)SECRETS.TOP_SHELF] = StringsMore.FoundTopShelfSecret;
            secretStrNames[(int)SECRETS.SECRETS_EVERYWHERE] = StringsMore.FoundSecretsEverywhere;
            secretStrNames[(int)SECRETS.BOSTON_CREME1] = StringsMore.FoundBostonCreme;
            secretStrNames[(int)SECRETS.BEHIND_THE_WALLS_ARMOR] = StringsMore.FoundBehindWallsArmor;
            secretStrNames[(int)SECRETS.TEMPLETONS_STASH] = StringsMore.FoundTempleton;
            secretStrNames[(int)SECRETS.WALL_JUMP_ARMOR] = StringsMore.FoundWallJumpArmor;
            secretStrNames[(int)SECRETS.TIPY_TOP_CONNECTOR] = StringsMore.FoundTippyTop;
            secretStrNames[(int)SECRETS.PAYS_TO_LOOK_UP] = StringsMore.FoundPaysToLookUp;
            secretStrNames[(int)SECRETS.PRE_FIGHT_HEALTH] = StringsMore.FoundSecretPreFightHealth;
            secretStrNames[(int)SECRETS.XONA_SIGN] = StringsMore.YouFoundXona;
            secretStrNames[(int)SECRETS.DINO_HEAD_RIDE] = StringsMore.FoundDinoHeadHop;
            secretStrNames[(int)SECRETS.LIVING_UNDER_A_ROCK] = StringsMore.FoundHealthUnderRock;
            secretStrNames[(int)SECRETS.LEAD_DINO_FLAMETHROWER] = StringsMore.FoundDinoLeadingHim;
            secretStrNames[(int)SECRETS.HIGH_ROCK_SURPRISE_FIGHT] = StringsMore.FoundHighRockSurprise;
            secretStrNames[(int)SECRETS.ROCK_HARD_PLACE_CONNECTOR] = StringsMore.FoundRockHardPlace;
            secretStrNames[(int)SECRETS.HIGH_ALTITUDE_CONNECTOR] = StringsMore.FoundHighAltitudeConnector;
            secretStrNames[(int)SECRETS.PRE_FIGHT_ARMOR] = StringsMore.FoundPreFightArmor;
            secretStrNames[(int)SECRETS.DARE_YOU_HEALTH] = StringsMore.FoundDareYouHealth;
            secretStrNames[(int)SECRETS.DEM_BONES_HEALTH] = StringsMore.FoundDemBones;
            secretStrNames[(int)SECRETS.BEETLE_TUNNEL] = StringsMore.FoundBeetleTunnel;
            secretStrNames[(int)SECRETS.STAIRWAY_BONES] = StringsMore.FoundStairwayBones;
            secretStrNames[(int)SECRETS.PARALLAX_MONUMENT] = StringsMore.FoundParallax;
            secretStrNames[(int)SECRETS.SYDNEY_TAR_PONDS] = StringsMore.FoundSydneyTarPonds;
            secretStrNames[(int)SECRETS.LAND_BEFORE_TIME] = StringsMore.MessagesSecretGraveTime;
            secretStrNames[(int)SECRETS.FLYING_HIGH_SHOTGUN] = StringsMore.FoundFlyingHighShotgun;
            secretStrNames[(int)SECRETS.CLIFF_SIDE_CONNECTOR] = StringsMore.FoundCliffsideConnector;
            secretStrNames[(int)SECRETS.UNDER_SPIKES_HEALTH] = StringsMore.FoundUnderSpikesHealth;
            secretStrNames[(int)SECRETS.FLOATING_TUBE_TOMMY] = StringsMore.FoundFloatingTubeTommy;
            secretStrNames[(int)SECRETS.OUTSIDE_TUBE_ARMOR] = StringsMore.FoundOutsideTubeArmor;
            secretStrNames[(int)SECRETS.CELESTIAL_CONNECTOR] = StringsMore.FoundCelestialConnector;
            secretStrNames[(int)SECRETS.CONCEPTION_VAN] = StringsMore.FoundConceptionVan;
            secretStrNames[(int)SECRETS.BOSS_KILLER] = StringsMore.FoundBossKiller;
            secretStrNames[(int)SECRETS.CHIMNEY_SWEEP_CONNECTOR] = StringsMore.FoundChimneySweep;
            secretStrNames[(int)SECRETS.UNDERGROUND_RESISTANCE_LAUNCHER] = StringsMore.FoundUndergroundResistance;
            secretStrNames[(int)SECRETS.REDLIGHT_DISTRICT] = StringsMore.FoundRedLightDistrict;
            secretStrNames[(int)SECRETS.CANNOLI] = StringsMore.FoundCannoli;
            secretStrNames[(int)SECRETS.STICK_STAIRS_CONNECTOR] = StringsMore.FoundStickStairsConnector;
            secretStrNames[(int)SECRETS.FLEA_RIDING_GUN] = StringsMore.FoundFleaRiding;
            secretStrNames[(int)SECRETS.HEAD_BACK_CONNECTOR] = StringsMore.FoundHeadBackConnector;
            secretStrNames[(int)SECRETS.HIGH_SCAFFOLD_CONNECTOR] = StringsMore.FoundHighScaffoldConnector;
            secretStrNames[(int)SECRETS.GAUNTLET_TOWER_CHAINSAW] = StringsMore.FoundGauntletTower;
            secretStrNames[(int)SECRETS.DEEP_DOWN_UNDER_LAUNCHER] = StringsMore.FoundDeepDownUnder;
            secretStrNames[(int)SECRETS.PHOENIX] = StringsMore.FoundPhoenixFishing;
            secretStrNames[(int)SECRETS.NOOK_CONNECTOR] = StringsMore.FoundRockNook;
            secretStrNames[(int)SECRETS.ROCK_TOWER_PISTOL] = StringsMore.FoundRockTower;
            secretStrNames[(int)SECRETS.DEJA_VU_ARMOR] = StringsMore.FoundDejavuArmor;
            secretStrNames[(int)SECRETS.SHADOW_SHOTGUN] = StringsMore.FoundShadowShotgun;
            secretStrNames[(int)SECRETS.UNDER_BUILDING_LASER] = StringsMore.FoundUnderBuildingLaser;
            secretStrNames[(int)SECRETS.LAST_PROBABLY_WEAPON] = StringsMore.FoundLastFlamethrower;
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            base.CollOn = false;
            this.drawNodeName = "menus\\ingame_title";
            this.gameplayName = "menus\\ingame_title";
            base.A_U = true;
        }

        public override void resetMenu()
        {
            base.resetMenu();
            // Both name lists are refreshed before the loop, which reads
            // ChooseLevelMenu.cosmeticNames.
            ChooseLevelMenu.updateNameList();
            NewGameMenu.updateNameList();
            NewGameButton i;
            Color j, n;
            int p, t;
            foreach (ButtonBase e in levelButtons)
            {
                i = (NewGameButton)e;
                j = Color.Wheat;
                n = Color.Red;
                p = 0;
                // t starts at this level's block of SECRETS values: a level with index 2 and three
                // buttons reads flags 20, 21 and 22. t advances once per list entry.
                t = i.LevelIndex * 10;
                foreach (SecretButton s in levelSecrets[i.LevelIndex])
                {//this isn't that efficient, but ehhh.  It works
                    // p counts entries whose flag in secretsUnlocked is set; null entries are not
                    // counted but still advance t.
                    if (s != null && base.MidGameAccess.secretsUnlocked[t])
                    {
                        p++;
                    }
                    t++;
                }
                // When every secret of the level is unlocked, the goldenrod pair is chosen instead
                // of wheat and red. A level with no secrets counts as complete, since 0 equals 0.
                if (p == levelSecrets[i.LevelIndex].Count)
                {//completed
                    j = Color.Goldenrod;
                    n = Color.DarkGoldenrod;
                }
                // The button text is reset from cosmeticNames on every menu reset.
                i.setName(ChooseLevelMenu.cosmeticNames[i.LevelIndex]);
            }
            this.buttonPosStartPerc = new Vector2(0.25f, 0.05f);
            Vector2 start = Vector2.Zero;
            // Rows are 35 units apart, tightened to 30 when the viewport is shorter than the
            // default height; at exactly the default height neither adjustment applies.
            Vector2 offsetUsed = new Vector2(0.0f, 35.0f);
            if (base.MidGameAccess.GraphicsDevice.Viewport.Height < MidGame.defaultResolutionHeight)
            {
                offsetUsed = new Vector2(0.0f, 30.0f);
            }
            // Taller viewports shift the whole column by the full viewHeightAdd here, while
            // PostLoad used three quarters of it, so positions after a reset differ from those
            // PostLoad set.
            if (base.MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
            {
                start = start + HudObj.viewHeightAdd;
            }
            // Buttons are placed in levelButtons order, each one row below the previous, and the
            // back button takes the row after the last level.
            for (int ind = 0; ind < this.levelButtons.Length; ++ind)
            {
                ButtonBase b = this.levelButtons[ind];
                b.Offset = start;
                start = start + offsetUsed;
            }
            addAndLinkButton(this.backButton);
            this.backButton.Offset = start;
        }

        public override void PostLoad()
        {
            //load strings
            this.menuTitle = StringsMore.Secrets;
            base.PostLoad();
            this.PlayAnim(0, 0f, 0.6f);
            this.CurrentState = MenuBase.STATES.INACTIVE;
            this.extraTitleOffset = new Vector2(0f, -200f);
            // The detail menu must exist before the secret buttons below, which are parented to it
            // and bound to its loadSecret; creating that delegate from a null reference would
            // throw.
            this.secretDetailMenu = (SecretDetailMenu)GameObj.SpawnObj("GameClasses.SecretDetailMenu", this, this, Vector2.Zero, 0f, Vector2.One, 1, 1, this.LevelAccess, this.Layer, GameObj.AddStyle.DONT_ADD);
            base.addSubMenu(this.secretDetailMenu);
            this.buttonPosStartPerc = new Vector2(0.25f, 0.05f);
            Vector2 buttonStart = Vector2.Zero;
            Vector2 offset = new Vector2(0f, 35f);
            // On viewports taller than the default, the first button is shifted by three quarters
            // of HudObj.viewHeightAdd.
            if (base.MidGameAccess.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
            {
                buttonStart += (HudObj.viewHeightAdd * 0.75f);
            }

            updateStringNames();
            // Both secret arrays are sized from secretStrNames (180 slots), and both level arrays
            // from NewGameMenu.levelStrNames, one entry per level.
            this.secretButtons = new SecretButton[SecretsMenu.secretStrNames.Length];
            SecretsMenu.secretsList = new Secret[SecretsMenu.secretStrNames.Length];
            this.levelSecrets = new List<SecretButton>[NewGameMenu.levelStrNames.Length];
            this.levelButtons = new ButtonBase[NewGameMenu.levelStrNames.Length];
            for (int i = 0; i < NewGameMenu.levelStrNames.Length; i++)
            {
                this.levelSecrets[i] = new List<SecretButton>();
                // Each level button opens its secrets through gotoLevelDetails and takes its
                // locked state from NewGameMenu.isLocked; buttons are spaced by offset and added
                // and linked in order.
                this.levelButtons[i] = NewGameButton.buttonFactory(this, NewGameMenu.levelStrNames[i], buttonStart, i, new NewGameButton.startGame(this.gotoLevelDetails), new NewGameButton.isLocked(NewGameMenu.isLocked));
                buttonStart += offset;
                this.addAndLinkButton(this.levelButtons[i]);
            }

            for (int i = 0; i < this.secretButtons.Length; i++)
            {
                // Secret i and button i share index i, the SECRETS value. Every secret button
                // starts at the position after the last level button and opens its secret via
                // secretDetailMenu.loadSecret.
                SecretsMenu.secretsList[i] = new Secret(i, MidGameAccess);
                this.secretButtons[i] = SecretButton.buttonFactory(secretDetailMenu, buttonStart, SecretsMenu.secretsList[i], new NewGameButton.startGame(this.secretDetailMenu.loadSecret));
            }

            // Each level's list receives its secrets in ascending SECRETS order. Because resetMenu
            // pairs list position k with flag LevelIndex*10 + k, a new secret belongs here at its
            // numeric place within its level's block.
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.LEFT_ARMOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.CLIMB_WALLS_HEALTH]);
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.DUNE_SAND_WORM]);
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.TRIPLE_DECKER_JUMPPAD]);
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.USELESS_MACHINE]);
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.SUNNY_BOSTON_CREME]);
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.ROOFTOP_DEATHMATCH]);
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.MONKEY_DASH]);
            levelSecrets[(int)NewGameMenu.LEVELS.TUTORIAL].Add(this.secretButtons[(int)SECRETS.SUPER_HIGH_STACKER]);

            levelSecrets[(int)NewGameMenu.LEVELS.LABORATORY].Add(this.secretButtons[(int)SECRETS.SECRET_TUNNEL]);
            levelSecrets[(int)NewGameMenu.LEVELS.LABORATORY].Add(this.secretButtons[(int)SECRETS.GUN_STASH]);
            levelSecrets[(int)NewGameMenu.LEVELS.LABORATORY].Add(this.secretButtons[(int)SECRETS.DREAM_VAN]);
            levelSecrets[(int)NewGameMenu.LEVELS.LABORATORY].Add(this.secretButtons[(int)SECRETS.FEMI_LOVE_CAVE]);

            levelSecrets[(int)NewGameMenu.LEVELS.ROOFTOPS].Add(this.secretButtons[(int)SECRETS.LOOK_IN_ATTIC]);
            levelSecrets[(int)NewGameMenu.LEVELS.ROOFTOPS].Add(this.secretButtons[(int)SECRETS.GOODIE_SHELF]);
            levelSecrets[(int)NewGameMenu.LEVELS.ROOFTOPS].Add(this.secretButtons[(int)SECRETS.SKELETON_CLOSET]);

            levelSecrets[(int)NewGameMenu.LEVELS.SEWERS].Add(this.secretButtons[(int)SECRETS.DEATH_PIT_STASH]);
            levelSecrets[(int)NewGameMenu.LEVELS.SEWERS].Add(this.secretButtons[(int)SECRETS.TOP_SHELF]);
            levelSecrets[(int)NewGameMenu.LEVELS.SEWERS].Add(this.secretButtons[(int)SECRETS.SECRETS_EVERYWHERE]);
            levelSecrets[(int)NewGameMenu.LEVELS.SEWERS].Add(this.secretButtons[(int)SECRETS.BOSTON_CREME1]);

            levelSecrets[(int)NewGameMenu.LEVELS.CITY].Add(this.secretButtons[(int)SECRETS.BEHIND_THE_WALLS_ARMOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.CITY].Add(this.secretButtons[(int)SECRETS.TEMPLETONS_STASH]);
            levelSecrets[(int)NewGameMenu.LEVELS.CITY].Add(this.secretButtons[(int)SECRETS.WALL_JUMP_ARMOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.CITY].Add(this.secretButtons[(int)SECRETS.TIPY_TOP_CONNECTOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.CITY].Add(this.secretButtons[(int)SECRETS.PAYS_TO_LOOK_UP]);

            levelSecrets[(int)NewGameMenu.LEVELS.DINO_CHASE].Add(this.secretButtons[(int)SECRETS.PRE_FIGHT_HEALTH]);

            levelSecrets[(int)NewGameMenu.LEVELS.CAVES].Add(this.secretButtons[(int)SECRETS.XONA_SIGN]);
            levelSecrets[(int)NewGameMenu.LEVELS.CAVES].Add(this.secretButtons[(int)SECRETS.DINO_HEAD_RIDE]);
            levelSecrets[(int)NewGameMenu.LEVELS.CAVES].Add(this.secretButtons[(int)SECRETS.LIVING_UNDER_A_ROCK]);
            levelSecrets[(int)NewGameMenu.LEVELS.CAVES].Add(this.secretButtons[(int)SECRETS.LEAD_DINO_FLAMETHROWER]);

            levelSecrets[(int)NewGameMenu.LEVELS.DEVILLAIR].Add(this.secretButtons[(int)SECRETS.HIGH_ROCK_SURPRISE_FIGHT]);
            levelSecrets[(int)NewGameMenu.LEVELS.DEVILLAIR].Add(this.secretButtons[(int)SECRETS.ROCK_HARD_PLACE_CONNECTOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.DEVILLAIR].Add(this.secretButtons[(int)SECRETS.HIGH_ALTITUDE_CONNECTOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.DEVILLAIR].Add(this.secretButtons[(int)SECRETS.PRE_FIGHT_ARMOR]);

            levelSecrets[(int)NewGameMenu.LEVELS.TOWERING_SPIRES].Add(this.secretButtons[(int)SECRETS.DARE_YOU_HEALTH]);
            levelSecrets[(int)NewGameMenu.LEVELS.TOWERING_SPIRES].Add(this.secretButtons[(int)SECRETS.DEM_BONES_HEALTH]);
            levelSecrets[(int)NewGameMenu.LEVELS.TOWERING_SPIRES].Add(this.secretButtons[(int)SECRETS.BEETLE_TUNNEL]);
            levelSecrets[(int)NewGameMenu.LEVELS.TOWERING_SPIRES].Add(this.secretButtons[(int)SECRETS.STAIRWAY_BONES]);
            levelSecrets[(int)NewGameMenu.LEVELS.TOWERING_SPIRES].Add(this.secretButtons[(int)SECRETS.PARALLAX_MONUMENT]);

            levelSecrets[(int)NewGameMenu.LEVELS.HIGHRISE].Add(this.secretButtons[(int)SECRETS.SYDNEY_TAR_PONDS]);
            levelSecrets[(int)NewGameMenu.LEVELS.HIGHRISE].Add(this.secretButtons[(int)SECRETS.LAND_BEFORE_TIME]);
            levelSecrets[(int)NewGameMenu.LEVELS.HIGHRISE].Add(this.secretButtons[(int)SECRETS.FLYING_HIGH_SHOTGUN]);
            levelSecrets[(int)NewGameMenu.LEVELS.HIGHRISE].Add(this.secretButtons[(int)SECRETS.CLIFF_SIDE_CONNECTOR]);

            levelSecrets[(int)NewGameMenu.LEVELS.PUMPING_STATION].Add(this.secretButtons[(int)SECRETS.UNDER_SPIKES_HEALTH]);
            levelSecrets[(int)NewGameMenu.LEVELS.PUMPING_STATION].Add(this.secretButtons[(int)SECRETS.FLOATING_TUBE_TOMMY]);
            levelSecrets[(int)NewGameMenu.LEVELS.PUMPING_STATION].Add(this.secretButtons[(int)SECRETS.OUTSIDE_TUBE_ARMOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.PUMPING_STATION].Add(this.secretButtons[(int)SECRETS.CELESTIAL_CONNECTOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.PUMPING_STATION].Add(this.secretButtons[(int)SECRETS.CONCEPTION_VAN]);

            levelSecrets[(int)NewGameMenu.LEVELS.BARRANCA].Add(this.secretButtons[(int)SECRETS.BOSS_KILLER]);

            levelSecrets[(int)NewGameMenu.LEVELS.CATACOMBS].Add(this.secretButtons[(int)SECRETS.CHIMNEY_SWEEP_CONNECTOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.CATACOMBS].Add(this.secretButtons[(int)SECRETS.UNDERGROUND_RESISTANCE_LAUNCHER]);
            levelSecrets[(int)NewGameMenu.LEVELS.CATACOMBS].Add(this.secretButtons[(int)SECRETS.REDLIGHT_DISTRICT]);
            levelSecrets[(int)NewGameMenu.LEVELS.CATACOMBS].Add(this.secretButtons[(int)SECRETS.CANNOLI]);

            levelSecrets[(int)NewGameMenu.LEVELS.BATTLEGROUND].Add(this.secretButtons[(int)SECRETS.STICK_STAIRS_CONNECTOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.BATTLEGROUND].Add(this.secretButtons[(int)SECRETS.FLEA_RIDING_GUN]);
            levelSecrets[(int)NewGameMenu.LEVELS.BATTLEGROUND].Add(this.secretButtons[(int)SECRETS.HEAD_BACK_CONNECTOR]);

            levelSecrets[(int)NewGameMenu.LEVELS.SKYWAY].Add(this.secretButtons[(int)SECRETS.HIGH_SCAFFOLD_CONNECTOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.SKYWAY].Add(this.secretButtons[(int)SECRETS.GAUNTLET_TOWER_CHAINSAW]);
            levelSecrets[(int)NewGameMenu.LEVELS.SKYWAY].Add(this.secretButtons[(int)SECRETS.DEEP_DOWN_UNDER_LAUNCHER]);
            levelSecrets[(int)NewGameMenu.LEVELS.SKYWAY].Add(this.secretButtons[(int)SECRETS.PHOENIX]);

            levelSecrets[(int)NewGameMenu.LEVELS.GREWTHORP].Add(this.secretButtons[(int)SECRETS.NOOK_CONNECTOR]);
            levelSecrets[(int)NewGameMenu.LEVELS.GREWTHORP].Add(this.secretButtons[(int)SECRETS.ROCK_TOWER_PISTOL]);
            levelSecrets[(int)NewGameMenu.LEVELS.GREWTHORP].Add(this.secretButtons[(int)SECRETS.DEJA_VU_ARMOR]);

            levelSecrets[(int)NewGameMenu.LEVELS.CHOPPING_MALL].Add(this.secretButtons[(int)SECRETS.SHADOW_SHOTGUN]);
            levelSecrets[(int)NewGameMenu.LEVELS.CHOPPING_MALL].Add(this.secretButtons[(int)SECRETS.UNDER_BUILDING_LASER]);

            levelSecrets[(int)NewGameMenu.LEVELS.WAREHOUSE].Add(this.secretButtons[(int)SECRETS.LAST_PROBABLY_WEAPON]);

            // totalSecrets counts only the secrets assigned to a level, not all 180 slots.
            int sum = 0;
            for (int i = 0; i < levelSecrets.Length; i++)
            {
                sum += levelSecrets[i].Count;
            }
            MidGame.totalSecrets = sum;

            // The back button is created after the level loop so it starts below the last level;
            // resetMenu is where it is added and linked.
            backButton = BackButton.buttonFactory(this, "Back", StringsMore.DescBack, buttonStart);

            buttonStart = buttonStart + offset;
            // Subscribes the static name refresh to language changes.
            MenuBase.doLanguageChange += SecretsMenu.updateStringNames;
        }

        public void gotoLevelDetails(int newLevelIndex)
        {
            // Locked levels are ignored; otherwise the shared detail menu is pointed at the level
            // before it is opened.
            if (!NewGameMenu.isLocked(newLevelIndex))
            {
                this.secretDetailMenu.setCurrentLevelIndex(newLevelIndex);
                this.gotoSubMenu(this.secretDetailMenu);
            }
        }

        public override void TurnOn()
        {
            base.TurnOn();
            // Plays the Armorpickup sound each time the menu is turned on.
            PlaySound("Armorpickup");
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);
            // The count is drawn only while ACTIVE and with a level chosen; the base menu draws in
            // every state.
            if (currentState != STATES.ACTIVE ||
                currentLevelIndex == -1)
            {
                return;
            }

            // Ends the batch the base draw filled, flushing its sprites, and begins a new one for
            // the count text. The second End/Begin pair flushes the text and leaves a batch open
            // for later draws.
            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();
            BitmapFont f = LowGame.fonts[4];
            Vector2 pos = this.menuSpaceOffset - MenuBase.MenuSpaceCamera;
            // The text is placed at the menu position translated about the centre and scaled by
            // UniformScale and zoom, then moved by extraTitleOffset, which is (0, -200) from
            // PostLoad.
            titleOff = MenuBase.translateAboutCenter((this.menuSpaceOffset - MenuBase.MenuSpaceCamera) * base.UniformScale * camInfo.Zoom, base.MidGameAccess) + extraTitleOffset;
            // Reads, for example, "3/5" followed by the localized suffix when three of the level's
            // five secrets are unlocked.
            f.DrawString(unlocked.ToString() + "/" + levelSecrets[currentLevelIndex].Count.ToString() + StringsMore.SecretsFound, titleOff, Color.White);
            LowGame.spriteBatch.End();
            LowGame.SpriteBatchBegin();
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            // Highlighting a level button switches currentLevelIndex to its level; any other
            // button, such as Back, leaves the last level in place.
            if (currentButton is NewGameButton)
            {
                currentLevelIndex = ((NewGameButton)currentButton).LevelIndex;
            }
            // Rebuilt from each Secret's isLocked flag, not from secretsUnlocked as in resetMenu.
            unlocked = 0;
            if (currentLevelIndex > -1)
            {
                // Entries are dereferenced without a null check, so each list must hold only real
                // buttons.
                foreach (SecretButton e in levelSecrets[currentLevelIndex])
                {
                    if (!e.Secret.isLocked)
                    {
                        unlocked++;
                    }
                }
            }
        }

    }
}
