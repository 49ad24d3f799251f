/*
 * Level-editor object classes for gameplay and menus. InventoryButton is one gun-type slot in the
 * gun stack menu: it counts the hero's collected guns of that type, draws an available/total
 * fraction, and on click either hands the held gun back or equips a free one. ShootSwitch trips
 * after repeated hits, and CheckpointGlow starts a quick save when a player walks into it. The
 * spawners fill class-wide enemy pools in PostLoad, revive pooled enemies in spawn, and tear the
 * pools down in LevelDestroy, so PostLoad must run before any spawn call.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Key = Microsoft.Xna.Framework.Input.Keys;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;

namespace CloudberryKingdom
{
    /// <summary>
    /// The menu slot for one gun type; gunType selects which block of the hero's gun slots it
    /// reads.
    /// </summary>
    [LevEditClass]
    public class InventoryButton : ButtonBase
    {
        /// <summary>
        /// UNAVAILABLE means no gun of this type is collected, AVAILABLE means at least one
        /// collected gun is free or currently held, and USED_UP means every collected gun of the
        /// type is placed in the stack.
        /// </summary>
        enum STATES { UNAVAILABLE, AVAILABLE, USED_UP }
        STATES currentState = STATES.UNAVAILABLE;
        /// <summary>
        /// The property has only a setter, and assigning it restyles the icon. AVAILABLE and
        /// UNAVAILABLE both leave the icon white at full alpha, while USED_UP fades it to 0.3; Draw
        /// skips UNAVAILABLE buttons entirely.
        /// </summary>
        STATES CurrentState
        {
            set
            {
                currentState = value;
                switch (currentState)
                {
                    case STATES.AVAILABLE:
                        gunIcon.ColorAccess = Color.White;
                        gunIcon.Alpha = 1;
                        break;
                    case STATES.UNAVAILABLE:
                        gunIcon.ColorAccess = Color.White;
                        gunIcon.Alpha = 1;
                        break;
                    case STATES.USED_UP:
                        gunIcon.ColorAccess = Color.White;
                        gunIcon.Alpha = .3f;
                        break;
                }
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        /// <summary>
        /// gunIcon is created here, not in Initialize, so Update, Draw and updateInStock all depend
        /// on PostLoad having run. MidGameAccess is cast to Game to reach its content manager.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();

            gunIcon = new GSGunIconBox();
            gunIcon.LoadContent(((Microsoft.Xna.Framework.Game)MidGameAccess).Content, MidGameAccess);
            gunIcon.LaunchInternal(this, Offset);
            gunIcon.hasAmmoBox = true;
        }

        protected int gunType;
        public MenuBase changeToMenu = null;
        GSGunIconBox gunIcon;
        /// <summary>
        /// The count text sits a quarter box width to the right and three quarters of a box height
        /// down; buttonFactory later rounds this and moves it up 12.
        /// </summary>
        public Vector2 countOffset = new Vector2(GunStackMenu.inventoryBoxWidth * .25f, WeaponStack.boxHeight * .75f);
        public Vector2 ammoOffset = new Vector2(GunStackMenu.inventoryBoxWidth * .25f, -WeaponStack.boxHeight * 0f);
        public float textSize = .4f;

        /// <summary>
        /// Spawns the button with DONT_ADD, parents it to the menu, stores its offset and gun type,
        /// and wires a click to giveGun.
        /// </summary>
        public static InventoryButton buttonFactory(MenuBase newParent, int newGunNum, Vector2 newOffset)
        {
            InventoryButton newButton = (InventoryButton)GameObj.SpawnObj("CloudberryKingdom.InventoryButton", newParent, newParent, Vector2.Zero, 0, Vector2.One,
                                                                           1, 1, newParent.LevelAccess, newParent.Layer, GameObj.AddStyle.DONT_ADD);
            
            // Set offset
            newButton.setParent(newParent);
            newButton.Offset = newOffset;
            newButton.gunType = newGunNum;

            // Click gives a gun
            newButton.onClick += newButton.giveGun;

            // The offset is rounded to whole units before the shift, so the text lands on whole
            // positions; for example, (10.3, 30.6) becomes (10, 19).
            newButton.countOffset = MathHelp.RoundVector2(newButton.countOffset) + new Vector2(0, -12);

            return newButton;
        }

        /// <summary>
        /// Both values are rebuilt by every updateInStock call, and Draw prints them as
        /// "available/total".
        /// </summary>
        public int totalGuns, gunsAvailable;
        /// <summary>
        /// Returns early, keeping the previous counts and state, when there is no hero or no
        /// collection array. Otherwise it walks the maxGunsPerType consecutive slots starting at
        /// GetGunPossibleIndex(gunType). A collected slot counts toward the total, and it also
        /// counts as available when it is not in the stack (GunStackIndex -1) or is the gun the
        /// menu currently holds. For example, with 3 collected guns, 2 of them stacked and one of
        /// those held, the result is 2/3 and the state becomes AVAILABLE.
        /// </summary>
        public void updateInStock()
        {
            HeroObj hero = GetHero();
            if (hero == null) return;
            if (hero.HeroPersistAccess.gunsCollected == null) return;


            totalGuns = 0; gunsAvailable = 0;

            gunIcon.SetGunType(gunType);
            
            // The guns of one type are assumed to occupy a contiguous run of gunsPossible and
            // gunsCollected indices.
            for (int i = 0; i < HeroObj.maxGunsPerType; i++)
            {
                int index = hero.GetGunPossibleIndex(gunType) + i;

                if (hero.HeroPersistAccess.gunsCollected[index])
                {
                    totalGuns++;

                    // Gun is in stock
                    if (hero.gunsPossible[index].GunStackIndex == -1 ||
                        ((GunStackMenu)parentMenu).currentRetGun == index)
                        gunsAvailable++;
                }
            }


            // A type with no collected guns is UNAVAILABLE even though it also has none available;
            // USED_UP needs at least one collected gun.
            if (totalGuns > 0)
            {
                if (gunsAvailable > 0)
                    CurrentState = STATES.AVAILABLE;
                else
                    CurrentState = STATES.USED_UP;
            }
            else
                CurrentState = STATES.UNAVAILABLE;
        }

        /// <summary>
        /// Hit test against a box centred on offset, inventoryBoxWidth wide and boxHeight tall.
        /// Points exactly on an edge count as inside because each rejection uses a strict
        /// comparison.
        /// </summary>
        public override bool cursorInBounds(Vector2 cPos)
        {
            if (cPos.Y < offset.Y - WeaponStack.boxHeight / 2f) return false;
            if (cPos.Y > offset.Y + WeaponStack.boxHeight / 2f) return false;
            if (cPos.X > offset.X + GunStackMenu.inventoryBoxWidth / 2f) return false;
            if (cPos.X < offset.X - GunStackMenu.inventoryBoxWidth / 2f) return false;

            return true;
        }

        /// <summary>
        /// When the menu holds a gun of this button's type, the click returns that gun to the
        /// inventory and stops without the switch sound. Otherwise it plays the sound and asks the
        /// menu to equip the first collected gun of the type that is not in the stack; if every
        /// collected gun is stacked, only the sound plays.
        /// </summary>
        public void giveGun()
        {
            HeroObj hero = GetHero();
            if (hero == null) return;
            if (hero.HeroPersistAccess.gunsCollected == null) return;


            GunStackMenu menu = (GunStackMenu)parentMenu;

            // Check for current gun
            if (menu.currentRetGun != -1)
            {
                // currentRetGun is a gun slot index, so it is converted to a type before being
                // compared with this button's gunType.
                int type = WeaponStack.getGunType(menu.currentRetGun);
                if (type == gunType)
                {
                    menu.returnGunToInventory();
                    return;
                }
            }

            PlaySound("gunSwitch");

            // Give the first collected gun of this type not in the stack
            for (int i = 0; i < HeroObj.maxGunsPerType; i++)
            {
                int index = hero.GetGunPossibleIndex(gunType) + i;

                if (hero.HeroPersistAccess.gunsCollected[index])
                {
                    if (hero.gunsPossible[index].GunStackIndex == -1)
                    {
                        ((GunStackMenu)parentMenu).setCurrentGun(hero.GetGunPossibleIndex(gunType) + i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Stock is recounted every frame so the fraction and the faded state follow changes made
        /// elsewhere in the menu. The gun name shows only while the button has focus and the menu
        /// is not holding a gun.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);
            
            gunIcon.SetGunType(gunType);
            updateInStock();
			
            // The hero is handed to the icon every frame before its update, because the hero can
            // be absent and is looked up fresh each time.
            gunIcon.Hero = GetHero();
            gunIcon.Update(frameTime, newThreadIndex);

            if (hasFocus && ((GunStackMenu)parentMenu).currentRetGun == -1)
                gunIcon.ShowName = true;
            else
                gunIcon.ShowName = false;
        }

        /// <summary>
        /// Draws nothing without a hero or for an UNAVAILABLE type. The sprite batch is ended and
        /// begun plainly for the fraction text, then reopened with LowGame.SpriteBatchBegin so
        /// later drawing continues in the game's batch.
        /// </summary>
        public override void Draw(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            gunIcon.Pos = offset;
            AdjustForCamera(1, camInfo);
            HeroObj hero = GetHero();
            if (hero == null) return;


            // Icon
            if (currentState != STATES.UNAVAILABLE)
            {
                gunIcon.Draw(LowGame.spriteBatch, camInfo);


                // Fraction
                BitmapFont font = LowGame.fonts[4];
                float TextScale = textSize / camInfo.Zoom;
                LowGame.spriteBatch.End();
                LowGame.spriteBatch.Begin();
                // For example, 2 free guns out of 3 collected draws "2/3".
                string str = gunsAvailable.ToString() + "/" + totalGuns;
                font.DrawStringShadowed(str, offset + countOffset, Color.Wheat, 0, textSize * 2);
                LowGame.spriteBatch.End();
                LowGame.SpriteBatchBegin();
            }
        }
    }

    [LevEditClass]
    public class EnvScroll : GameObj
    {
    }



    /// <summary>
    /// A switch that can be shot. It starts with 7 health, and each counted hit costs one health,
    /// throws a spark and nudges it sideways. Reaching zero health, or an external TriggerOn while
    /// IDLE, plays the switch sound, activates it, and enters SLIDE_UP; the next Update moves it to
    /// IDLE_UP with the OFF animation.
    /// </summary>
    [LevEditClass]
    public class ShootSwitch : Enemy
    {
        enum ANIMS { IDLE, OFF }
        enum STATES { IDLE, SLIDE_UP, IDLE_UP }
        STATES currentState;

        protected float currentStateTime = 0;
        public float CurrentStateTime { get { return currentStateTime; } }
        /// <summary>
        /// Every assignment zeroes currentStateTime. Entering IDLE also turns collision back on and
        /// plays the idle animation.
        /// </summary>
        STATES CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;
                currentStateTime = 0;
                switch (currentState)
                {
                    case STATES.IDLE:
                        CollOn = true;
                        PlayAnim((int)ANIMS.IDLE, AnimBlend.defaultBlendTime, 1.0f);
                        break;

                    // SLIDE_UP has no setup of its own and lasts exactly one Update before Update
                    // moves it on to IDLE_UP.
                    case STATES.SLIDE_UP:
                        break;

                    case STATES.IDLE_UP:
                        PlayAnim((int)ANIMS.OFF, AnimBlend.defaultBlendTime, 1.0f);
                        break;
                }
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "environment\\shootswitchmain";
            gameplayName = "environment\\shootswitchmain";
            // No regular music
            changesMusic = false;
        }

        public override void PostLoad()
        {
            base.PostLoad();
            CollOn = true;
            CurrentState = STATES.IDLE;
            // Health is set after the state, so any assignment to CurrentState here does not touch
            // it.
            healthMax = 7;
            health = healthMax;
            forceAnimUpdate = true;
        }

        /// <summary>
        /// Sideways nudge per hit, multiplied by scale.X so a mirrored switch moves the other way;
        /// at scale.X 1, seven hits move it 70 units.
        /// </summary>
        private float slideDistX = 10;

        /// <summary>
        /// Works only from IDLE, so repeated triggers or later hits after the switch has flipped do
        /// nothing.
        /// </summary>
        public override void TriggerOn(int number)
        {
            if (currentState == STATES.IDLE)
            {
                PlaySound("Switch");
                CurrentState = STATES.SLIDE_UP;
                activate();
            }
        }

        public override bool DamageHit(DamageInfo damage)
        {
	        // Any positive amount removes exactly one health, no matter how large. Once health
	        // reaches zero, further hits return false.
	        if (damage.amount > 0 && health > 0)
            {
                health--;

                // Spark!
                DustPuff.LaunchGroupSpread(1, MidGameAccess, FxSparkLists.thisObj, Pos, .6f, -Vector2.UnitY, Vector2.One, 1, 1, true, Color.White);

                // Shift a little
                Pos = new Vector2(pos.X + scale.X * slideDistX, pos.Y);


                // Die
                if (health <= 0)
                {
                    // At zero health the switch triggers itself just as an external TriggerOn
                    // would.
                    if (currentState == STATES.IDLE)
                        TriggerOn(0);
                }

                return true;
            }
	        else
                return false;
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case STATES.SLIDE_UP:
                    CurrentState = STATES.IDLE_UP;
                    break;
            }

            // Collision extents are gathered every frame because hits move Pos.
            GatherCollExtents(newThreadIndex);
        }

        /// <summary>
        /// The fields are written in the order state, state time, base quickload data, health,
        /// UpdateDead, Updated; QuickLoad must read them back in the same order.
        /// </summary>
        public override void QuickSave(System.IO.BinaryWriter fs)
        {
            saveId(fs);

            // Save main data
            int dumInt;
            dumInt = (int)currentState;
            AddTextLine(fs, dumInt.ToString());
            AddTextLine(fs, currentStateTime.ToString());
            saveDataForQuickload(fs);
            AddTextLine(fs, health.ToString());
            AddTextLine(fs, UpdateDead.ToString());
            AddTextLine(fs, Updated.ToString());
        }
        public override void QuickLoad(System.IO.BinaryReader sr)
        {
            // Assigning through the property reruns the state's entry work (animation, collision)
            // and zeroes the time, so the saved time has to be restored after it.
            CurrentState = (STATES)ReadIntInternational(sr);
            currentStateTime = ReadFloatInternational(sr);
            loadDataForQuickload(sr);
            Health = ReadFloatInternational(sr);
            UpdateDead = ReadBool(sr);
            Updated = ReadBool(sr);
        }
    }


    /// <summary>
    /// A checkpoint volume that is active only when MidGame.allowLevelCheckpoints is set. While
    /// IDLE it periodically launches a glow puff, and the first time a player is inside it outside
    /// a movie, it starts a quick save and activates. TRIGGERED does nothing, so both the save and
    /// the activation happen once.
    /// </summary>
    [LevEditClass]
    public class CheckpointGlow : Volume
    {
        
        public CheckpointGlow(){ }
        
        enum STATES { IDLE, TRIGGERED }
        STATES currentState;
        /// <summary>
        /// The base animation speed. PostLoad adds up to 15% at random so that neighbouring glows
        /// fall out of step; for example, a random draw of 0.5 gives 1.075.
        /// </summary>
        static float playSpeed = 1.0f;
        protected float currentStateTime = 0;
        public float CurrentStateTime { get { return currentStateTime; } }
        STATES CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;
                currentStateTime = 0;
            }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "";
            gameplayName = "effects\\checkpointglow";
        }

        protected float randSpeedAdd = .15f;
        
        public override void PostLoad()
        {
            base.PostLoad();
            float randSpeed = playSpeed * randSpeedAdd * (float)level.Rand.NextDouble();
            PlayAnim(0, 0, playSpeed + randSpeed);
            RandomizeAnimFrameHalf();

            GatherCollExtents(LowGame.loadingThreadIndex);
        }

        /// <summary>
        /// Paces the glow puffs; it is reset after each puff so the puffs repeat.
        /// </summary>
        DelayTimer splashTimer = new DelayTimer(70);
        
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            switch (currentState)
            {
                case STATES.IDLE:
                    if (MidGame.allowLevelCheckpoints)
                    {
                        splashTimer.update(frameTime.GetStep());
                        if (splashTimer.isReady())
                        {
                            splashTimer.reset();
                            DustPuff.LaunchCheckpointGlow(MidGameAccess, this, Pos, Vector2.UnitY, new Vector2(.8f, .8f), 1);
                        }

                        // The quick save is started before the state changes; after the switch to
                        // TRIGGERED, this branch is never reached again.
                        if (!MidGame.MoviePlaying && PlayerInVolume(this, true, true))
                        {
                            // Call start
                            MidGameAccess.QuickSaveGameDataStart();

                            CurrentState = STATES.TRIGGERED;
                            activate();
                        }
                    }
                    break;

                case STATES.TRIGGERED:
                    break;
            }
        }

        public override void Draw(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // Hidden whenever checkpoints are off, matching Update, which also acts only then.
            if (MidGame.allowLevelCheckpoints)
                base.Draw(graphics, ddraw, camInfo);
        }

        /// <summary>
        /// Writes state, state time, triggered and everTriggered in that order, which QuickLoad
        /// reads back after base.QuickLoad.
        /// </summary>
        public override void QuickSave(System.IO.BinaryWriter fs)
        {
            saveId(fs);

            // Save main data
            int dumInt;
            dumInt = (int)currentState;
            AddTextLine(fs, dumInt.ToString());
            AddTextLine(fs, currentStateTime.ToString());
            AddTextLine(fs, triggered.ToString());
            AddTextLine(fs, everTriggered.ToString());
        }
        public override void QuickLoad(System.IO.BinaryReader sr)
        {
            base.QuickLoad(sr);
            CurrentState = (STATES)ReadIntInternational(sr);
            currentStateTime = ReadFloatInternational(sr);
            triggered = ReadBoolInternational(sr);
            everTriggered = ReadBoolInternational(sr);
        }
    }



    /// <summary>
    /// Spawns one of five soldier kinds chosen by SoldierType. It can pass an attack target, attach
    /// info and an attack delay to each spawned soldier.
    /// </summary>
    [LevEditClass]
    public class SpawnerSoldier : Spawner
    {
        /// <summary>
        /// MAX is an alias of FEMIKAZE (4) and serves as the upper bound for SoldierType.
        /// </summary>
        enum SOLDIER_TYPE { ROCKETER, FIRECRACKER, BOMBER, KAMIKAZE, FEMIKAZE, MAX = FEMIKAZE }
        int soldierType = (int)SOLDIER_TYPE.ROCKETER;
        [LevEditInt]
        public int SoldierType
        {
            get { return soldierType; }
            // Out-of-range values are clamped rather than rejected; for example, 7 becomes 4 and
            // -2 becomes 0.
            set
            {
                int input = value;
                if (input < 0) input = 0;
                if (input > (int)SOLDIER_TYPE.MAX) input = (int)SOLDIER_TYPE.MAX;
                soldierType = input;
            }
        }

        /// <summary>
        /// -1 means no special attack target is linked.
        /// </summary>
        int attackObjLink = -1;
        [LevEditGameObjLink]
        public int AttackObjLink
        {
            get { return attackObjLink; }
            set { attackObjLink = value; }
        }

        bool useAttachInfo = false;
        [LevEditBool]
        public bool UseAttachInfo
        {
            get { return useAttachInfo; }
            set { useAttachInfo = value; }
        }

        /// <summary>
        /// Defaults to SoldierBase.checkAttackTime and is applied only to the SoldierBase branch in
        /// spawn, not to Kamikaze or Femikaze.
        /// </summary>
        float attackDelayMS = SoldierBase.checkAttackTime;
        [LevEditFloat]
        public float AttackDelayMS
        {
            get { return attackDelayMS; }
            set { attackDelayMS = value; }
        }

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "monsters\\spawner_soldier";
        }
        public override void PostLoad()
        {
            base.PostLoad();
            // All five pools are created whatever SoldierType is set to, so the type can be
            // changed later without creating a new pool.
            RocketerSoldier.SpawnObjList(this, Layer);
            BomberSoldier.SpawnObjList(this, Layer);
            FirecrackerSoldier.SpawnObjList(this, Layer);
            Femikaze.SpawnObjList(this, Layer);
            Kamikaze.SpawnObjList(this, Layer);
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            RocketerSoldier.destroyObjList();
            FirecrackerSoldier.destroyObjList();
            BomberSoldier.destroyObjList();
            Kamikaze.destroyObjList();
            Femikaze.destroyObjList();
        }

        /// <summary>
        /// Takes a free object from the chosen pool, revives it at spawnPos, and runs the shared
        /// spawn setup. When GetNew yields null, no setup happens and lastSpawned becomes null.
        /// </summary>
        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj newObj = null;
            ManyList newList = null;
    
            switch (soldierType)
            {
                case (int)SOLDIER_TYPE.FEMIKAZE:
                    newList = Femikaze.ObjListAccess;
                    newObj = Femikaze.ObjListAccess.GetNew();
                    break;

                case (int)SOLDIER_TYPE.KAMIKAZE:
                    newList = Kamikaze.ObjListAccess;
                    newObj = Kamikaze.ObjListAccess.GetNew();
                    break;

                case (int)SOLDIER_TYPE.BOMBER:
                    newList = BomberSoldier.ObjListAccess;
                    newObj = BomberSoldier.ObjListAccess.GetNew();
                    break;

                case (int)SOLDIER_TYPE.FIRECRACKER:
                    newList = FirecrackerSoldier.ObjListAccess;
                    newObj = FirecrackerSoldier.ObjListAccess.GetNew();
                    break;

                // Any type not matched above, which means ROCKETER after clamping, falls back to
                // the rocketer pool.
                default:
                    newList = RocketerSoldier.ObjListAccess;
                    newObj = RocketerSoldier.ObjListAccess.GetNew();
                    break;
            }
         
            // Revive
            if (newObj != null)
            {
                // Kamikaze and Femikaze are revived through their own types; only the remaining
                // soldiers also receive the attach-info and attack-delay settings.
                if (newObj is Kamikaze)
                {
                    ((Kamikaze)newObj).SpawnInGameplay(newList, spawnPos, Vector2.Zero, newThreadIndex);
                }
                else if (newObj is Femikaze)
                {
                    ((Femikaze)newObj).SpawnInGameplay(newList, spawnPos, Vector2.Zero, newThreadIndex);
                }
                else
                {
                    ((SoldierBase)newObj).SpawnInGameplay(newList, spawnPos, Vector2.Zero, newThreadIndex);
                    ((SoldierBase)newObj).UseAttachInfo = useAttachInfo;
                    ((SoldierBase)newObj).AttackDelayMS = attackDelayMS;
                }

                BaseSpawnSetup((Enemy)newObj, this);

                //  Special attack obj
                if (attackObjLink != -1)
                {
                    // The link is resolved again on every spawn. When it finds no object, the
                    // soldier is left without a special target.
                    GameObj attackObj = ConnectObj(attackObjLink);
                    if (attackObj != null)
                    {
                        ((Enemy)newObj).ObjToAttack = attackObj;
                        switch (soldierType)
                        {
                            case (int)SOLDIER_TYPE.FEMIKAZE:
                                ((Femikaze)newObj).SpecialAttackObjLink = attackObj.id;
                                break;

                            case (int)SOLDIER_TYPE.KAMIKAZE:
                                ((Kamikaze)newObj).SpecialAttackObjLink = attackObj.id;
                                break;

                            default:
                                ((SoldierBase)newObj).SpecialAttackObjLink = attackObj.id;
                                break;
                        }
                    }
                }
            }

            lastSpawned = newObj;
        }

    }


    /// <summary>
    /// Revives scarabs from a class-wide pool and copies the flying, fly-by-special and fly-range
    /// settings onto each one after SpawnInGameplay.
    /// </summary>
    [LevEditClass]
    public class SpawnerScarab : Spawner
    {
        protected bool flying = false;
        protected bool flyBySpecial = false;
        /// <summary>
        /// -1 means no fly range object is linked; it is passed as-is to SetFlyRangeLink.
        /// </summary>
        protected int flyRangeLink = -1;

        [LevEditBool]
        public bool Flying
        {
            get { return flying; }
            set { flying = value; }
        }
        
        [LevEditBool]
        public bool FlyBySpecial
        {
            get { return flyBySpecial; }
            set { flyBySpecial = value; }
        }

        [LevEditGameObjLink]
        public int FlyRangeLink
        {
            get { return flyRangeLink; }
            set { flyRangeLink = value; }
        }



        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "monsters\\spawner_scarab";
        }

        public override void PostLoad()
        {
            base.PostLoad();
            Scarab.SpawnObjList(this, Layer);
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();
            Scarab.destroyObjList();
        }

        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj newObj = null;
            ManyList newList = null;

            newList = Scarab.ObjListAccess;
            newObj = Scarab.ObjListAccess.GetNew();


            // Revive
            if (newObj != null)
            {
                ((Scarab)newObj).SpawnInGameplay(newList, spawnPos, Vector2.Zero, newThreadIndex);
                ((Scarab)newObj).Flying = flying;
                ((Scarab)newObj).FlyBySpecial = flyBySpecial;
                ((Scarab)newObj).SetFlyRangeLink(flyRangeLink);
                BaseSpawnSetup((Enemy)newObj, this);
            }

            lastSpawned = newObj;
        }
    }


    [LevEditClass]
    public class SpawnerChimputee : Spawner
    {
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
            drawNodeName = "monsters\\spawner_chimputee";
        }

        public override void PostLoad()
        {
            base.PostLoad();
            Chimputee.SpawnObjList(this, Layer);
        }

        
        public override void LevelDestroy()
        {
            base.LevelDestroy();
            Chimputee.destroyObjList();
        }

        /// <summary>
        /// Passes the chimputee pool and objCheck to Enemy.DieAllPurgeVolume so that work is
        /// applied to pooled chimputees.
        /// </summary>
        public static void DieAllPurgeVolume(GameObj objCheck)
        {
            Enemy.DieAllPurgeVolume(Chimputee.ObjListAccess, objCheck);
        }

        public override void spawn(int newThreadIndex, Vector2 spawnPos)
        {
            GameObj newObj = null;
            ManyList newList = null;

            newList = Chimputee.ObjListAccess;
            newObj = Chimputee.ObjListAccess.GetNew();


            // Revive
            if (newObj != null)
            {
                ((Chimputee)newObj).SpawnInGameplay(newList, spawnPos, Vector2.Zero, newThreadIndex, DoIntro);
                BaseSpawnSetup((Enemy)newObj, this);
            }

            lastSpawned = newObj;
        }
    }
}
