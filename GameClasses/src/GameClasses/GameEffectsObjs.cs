/*
 * Keeps level-wide pools of short-lived sprite effects and defines several trigger volumes.
 * FxSparkLists and FxDecalLists each own fixed arrays of 100 effect slots. PostLoad allocates the
 * arrays and preloads content for each effect class they host. Other code hands new effects in
 * through the NewFx methods, and Update and Draw walk the arrays up to a tracked extent.
 * LevelDestroy releases the preloaded content and the arrays and clears the static thisObj handle
 * that PostLoad set. The volumes poll PlayerInVolume each update to end the game, show a HUD
 * message or secret, or set the static action-music flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.IO;

namespace GameClasses
{
    [LevEditClass]
    public class FxSparkLists : GameObj
    {
        /// <summary>
        /// Slot count for every array here, and also the starting extent, so the first frames scan
        /// every slot.
        /// </summary>
        static int maxFx = 100;
        /// <summary>
        /// Extents passed by reference to SpriteGameObj.UpdateAll and raised by NewFxSparkInternal
        /// when an effect lands in a slot at or past them.
        /// </summary>
        int currentMaxFx = maxFx;
        int currentMaxFxAdditive = maxFx;

        /// <summary>
        /// Normal-blend and additive-blend slots, each null until PostLoad and again after
        /// LevelDestroy.
        /// </summary>
        FxObj[] spriteFxList = null;
        FxObj[] spriteFxAdditiveList = null;

        /// <summary>
        /// Static handle to the instance that last ran PostLoad, so effect code can reach the lists
        /// without holding a reference; null outside a loaded level.
        /// </summary>
        public static GameObj thisObj = null;

        public FxSparkLists()
        {
            drawNodeName = "fxsparklist";
        }

        public override void PostLoad()
        {
            base.PostLoad();

            A_U = true;

            // Lists of all spark and decal effects

            spriteFxList = new FxObj[maxFx];
            spriteFxAdditiveList = new FxObj[maxFx];

            // Each hosted effect class loads its shared content through the level's content
            // manager here, and LevelDestroy calls LevelDestroyStatic on the same classes, so a
            // class added to one list must be added to the other.
            ElectricSpawnSparks.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            DustPuff.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            SmokeTrail.PreLoad(level.midGame.LevelContentMan, MidGameAccess);            
            SparkNormal.PreLoad(level.midGame.LevelContentMan, MidGameAccess);            
            FireballFx.PreLoad(level.midGame.LevelContentMan, MidGameAccess);            
            BurnFire.PreLoad(level.midGame.LevelContentMan, MidGameAccess);                        
            BloodSpew.PreLoad(level.midGame.LevelContentMan, MidGameAccess);            
            BloodHit.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            SparkHit.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            BoneChunks.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            FlashObj.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            
            // Set last, so the static handle is published only once the arrays and content exist.
            thisObj = this;
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();

            ElectricSpawnSparks.LevelDestroyStatic();
            DustPuff.LevelDestroyStatic();
            SmokeTrail.LevelDestroyStatic();
            SparkNormal.LevelDestroyStatic();
            FireballFx.LevelDestroyStatic();
            BurnFire.LevelDestroyStatic();            
            BloodSpew.LevelDestroyStatic();
            BloodHit.LevelDestroyStatic();
            SparkHit.LevelDestroyStatic();
            BoneChunks.LevelDestroyStatic();
            FlashObj.LevelDestroyStatic();

            // NewFx calls rely on PostLoad having run and LevelDestroy not yet having nulled these
            // arrays.
            spriteFxAdditiveList = null;
            spriteFxList = null;

            thisObj = null;
        }

        // New FxSpark
        public bool NewFxSpark(FxObj newFx)
        {
            // Returns false when every slot holds a live effect, and the effect is then not
            // tracked here.
            return NewFxSparkInternal(newFx, spriteFxList, ref currentMaxFx);
        }

        public bool NewFxSparkAdditive(FxObj newFx)
        {
            return NewFxSparkInternal(newFx, spriteFxAdditiveList, ref currentMaxFxAdditive);
        }

        /// <summary>
        /// Places newFx in the first slot that is null or holds a deleted effect. The scan goes on
        /// past that slot and clears any later free slot that still holds a deleted effect with the
        /// same id, so a stale copy cannot linger. If the chosen slot is at or beyond max, max
        /// becomes index + 1: with max 3 and the first free slot at 5, max becomes 6. Returns
        /// whether a slot was found.
        /// </summary>
        private bool NewFxSparkInternal(FxObj newFx, FxObj[] fxList, ref int max)
        {            
            int NullFx = -1;

            if (newFx.Deleted)
                NullFx = -1;
                        
            // add new spark at empty location or at end of list
            for (int i = 0; i < fxList.Length; i++)
            {
                if (fxList[i] == null || fxList[i].Deleted)
                {
                    if (NullFx == -1)
                    {
                        NullFx = i;
                        fxList[i] = newFx;
                    }
                    else
                    {
                        if (fxList[i] != null && fxList[i].id == newFx.id)
                            fxList[i] = null;
                    }
                }
            }

            // adjust extent of fxlist
            if (NullFx >= max)
                max = NullFx + 1;

            return NullFx > -1;
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // The caller must already have begun LowGame.spriteBatch with normal blending, and
            // this list is drawn into that batch.
            SpriteGameObj.DrawAll(LowGame.spriteBatch, camInfo, spriteFxList, currentMaxFx);

            // Blend state is fixed per Begin, so the batch is ended and reopened with additive
            // blending for the second list. It is then ended and restarted through
            // LowGame.SpriteBatchBegin, so later objects draw with the usual settings.
            LowGame.spriteBatch.End();

            LowGame.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            SpriteGameObj.DrawAll(LowGame.spriteBatch, camInfo, spriteFxAdditiveList, currentMaxFxAdditive);

            LowGame.spriteBatch.End();

            LowGame.SpriteBatchBegin();
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);            

            CamInfo ci = CamAccess;

            // Only slots below each extent are updated, and the extent goes by reference, so
            // UpdateAll can change it.
            SpriteGameObj.UpdateAll(frameTime, ci, spriteFxList, ref currentMaxFx, newThreadIndex);

            SpriteGameObj.UpdateAll(frameTime, ci, spriteFxAdditiveList, ref currentMaxFxAdditive, newThreadIndex);
        }
    }

    /// <summary>
    /// Pools the decal classes preloaded below in one normal-blend array, using the same slot and
    /// extent scheme as FxSparkLists.
    /// </summary>
    [LevEditClass]
    public class FxDecalLists : GameObj
    {
        static int maxFx = 100;
        int currentMaxFx = maxFx;
        FxObj[] spriteFxList = null;

        public static GameObj thisObj = null;

        public FxDecalLists()
        {
            drawNodeName = "fxdecallist";
        }

        public override void PostLoad()
        {
            base.PostLoad();

            A_U = true;

            // Lists of all spark and decal effects
            spriteFxList = new FxObj[maxFx];

            // The PreLoad calls here and the LevelDestroyStatic calls must name the same classes.
            BulletHole.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            BlastDecal.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            BurnDecal.PreLoad(level.midGame.LevelContentMan, MidGameAccess);
            BloodDecal.PreLoad(level.midGame.LevelContentMan, MidGameAccess);

            thisObj = this;
        }

        public override void LevelDestroy()
        {
            base.LevelDestroy();

            BulletHole.LevelDestroyStatic();
            BlastDecal.LevelDestroyStatic();
            BurnDecal.LevelDestroyStatic();
            BloodDecal.LevelDestroyStatic();

            spriteFxList = null;

            thisObj = null;
        }

        /// <summary>
        /// Works like NewFxSparkInternal. The first null or deleted slot takes the decal, and later
        /// free slots holding a deleted effect with the same id are cleared. The extent grows to
        /// cover the slot, and false means all slots hold live decals.
        /// </summary>
        public bool NewFxDecal(FxObj newFx)
        {
            int NullFx = -1;

            if (newFx.Deleted)
                NullFx = -1;

            // add new decal at empty location or at end of list
            for (int i = 0; i < spriteFxList.Length; i++)
            {
                if (spriteFxList[i] == null || spriteFxList[i].Deleted)
                {
                    if (NullFx == -1)
                    {
                        NullFx = i;
                        spriteFxList[i] = newFx;
                    }
                    else
                    {
                        if (spriteFxList[i] != null && spriteFxList[i].id == newFx.id)
                            spriteFxList[i] = null;
                    }
                }
            }

            // adjust extent of fxlist
            if (NullFx >= currentMaxFx)
                currentMaxFx = NullFx + 1;

            return NullFx > -1;
        }

        public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // Draws into whatever sprite batch the caller has open; unlike the spark lists, it
            // leaves the batch state untouched.
            SpriteGameObj.DrawAll(LowGame.spriteBatch, camInfo, spriteFxList, currentMaxFx);
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

            CamInfo ci = CamAccess;

            SpriteGameObj.UpdateAll(frameTime, ci, spriteFxList, ref currentMaxFx, newThreadIndex);
        }
    }

    [LevEditClass]
	public class GameEndingVolume : Volume
	{
        private static Vector3 debugEndingVolColor = new Vector3(1.0f, 0.5f, 0.1f);

		public override void Update(FrameTime frameTime, int newThreadIndex)
		{
			base.Update(frameTime, newThreadIndex);

			// Sets triggered the first time the player is inside, and nothing in this class clears
			// it, so the check stops after that.
			if (!triggered)
			{
				if (PlayerInVolume(this, true, true))
				{

					triggered = true;
				}
			}
		}

        public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
        {
            // collNodeColor is static, so it is set just before drawing to give these collision
            // nodes the shared volume color; the extra point uses debugEndingVolColor to mark an
            // ending volume.
            CollNode.collNodeColor = Volume.debugVolColor;

            ((AnimNode)editorDrawNode.CollNodes).DebugDrawLevEditor(ddraw);
            ddraw.DrawPoint(((AnimNode)editorDrawNode).DrawPos, 10.0f, debugEndingVolColor);
        }
	}

    [LevEditClass]
	public class MessageVolume : Volume
	{
		enum STATES
		{
			IDLE = 0,
			TRIGGERED
		}
        private STATES currentState;
		protected float currentStateTime = 0.0f;
		public float CurrentStateTime
		{
			get { return currentStateTime; }
		}
		/// <summary>
		/// Assigning through this property restarts currentStateTime at zero.
		/// </summary>
		private STATES CurrentState
		{
			get { return currentState; }
			set { currentState = value; currentStateTime = 0.0f; }
		}

        protected int messageIndex = 0;
        [LevEditInt]
        public int MessageIndex
        {
            get { return messageIndex; }
            set { messageIndex = value; }
        }

		/// <summary>
		/// When true, TriggerOn leaves the state IDLE, so the volume keeps firing on each update
		/// while the player stays inside.
		/// </summary>
		protected bool stayOnDuringTouch = false;
        [LevEditBool]
        public bool StayOnDuringTouch
        {
            get { return stayOnDuringTouch; }
            set { stayOnDuringTouch = value; }
        }

        /// <summary>
        /// Editor link to another object whose active state gates this volume; -1 means none, and
        /// PostLoad resolves it into triggerObj.
        /// </summary>
        protected int triggerLink = -1;
        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }
        protected GameObj triggerObj = null;

        /// <summary>
        /// Inverts the gate: when true the volume works only while triggerObj is inactive,
        /// otherwise only while it is active.
        /// </summary>
        protected bool turnOffOnTrigger = false;
        [LevEditBool]
        public bool TurnOffOnTrigger
        {
            get { return turnOffOnTrigger; }
            set { turnOffOnTrigger = value; }
        }

        /// <summary>
        /// Index into SecretsMenu.secretsList; -1 makes this a plain message volume.
        /// </summary>
        private int indexNumber = -1;
        [LevEditInt]
        public int SecretIndex
        {
            get { return indexNumber; }
            set { indexNumber = value; }
        }
        private Secret secret = null;
        public Secret Secret
        {
            get { return secret; }
        }
        /// <summary>
        /// Makes sure a secret's name is shown once even if TriggerOn runs repeatedly.
        /// </summary>
        bool messageHit = false;

        public bool isSecret
        {
            get { if (secret != null) return true; else return false; }
        }

		public override void PostLoad()
		{
			base.PostLoad();

			triggerObj = ConnectObj(triggerLink);

            // If the current game was started with this secret's number, the hero starts at this
            // volume's position.
            if (indexNumber != -1)
            {
                secret = SecretsMenu.secretsList[indexNumber];
				if (MidGameAccess.SecretNumber == indexNumber)
				{
					MidGameAccess.HeroStartOverride = Pos;
				}
            }
		}

		public override void TriggerOn(int number)
		{
			// Acts only in IDLE, so once the state is TRIGGERED, later calls do nothing.
			if (currentState == STATES.IDLE)
			{
                if(!stayOnDuringTouch)
				    CurrentState = STATES.TRIGGERED;

                if (isSecret)
				{
                    // Unlocks the secret on first touch and then shows its name, while non-secret
                    // volumes show the messageIndex message every time they fire.
                    if (secret.isLocked)
                    {
                        secret.unlock();
                    }
					if(!messageHit)
					{
						HudObj.staticHud.DoHUDMessage(secret.Name, true, 0);
						messageHit = true;
					}
                }
                else
                {
                    HudObj.staticHud.DoHUDMessage(messageIndex, true);
                }
			}
		}

		public override void Update(FrameTime frameTime, int newThreadIndex)
		{
			base.Update(frameTime, newThreadIndex);

			// With no linked object the volume is always live.
			if (triggerObj != null)
			{
				if (turnOffOnTrigger)
				{
					if(triggerObj.isActive())
					{
						return;
					}
				}
				else
				{
					if (!triggerObj.isActive())
					{
						return;
					}
				}
			}

			if (currentState == STATES.IDLE)
			{
                if (isSecret)
                {
                    UpdateTreasureAroundDist();
                }

				if (PlayerInVolume(this, true, true))
				{
					TriggerOn(0);
				}
			}
		}

        /// <summary>
        /// Scores how close this secret is to the camera middle as (maxDist - minDist) / maxDist
        /// and keeps the largest score in the static MidGame.treasureAroundDist. With maxDist 1000
        /// and a distance of 250 the score is 0.75. At the edge of the update range it is 0, and
        /// farther away it goes negative.
        /// </summary>
        private void UpdateTreasureAroundDist()
        {
            float minDist = GameObj.DistToCameraMiddle(CamAccess.Pos, Pos, 0.0f, 1.0f);
            float maxDist = updateDist / GameObj.updateCamZoom;
            float secretDist = (maxDist - minDist) / maxDist;

            if (secretDist > MidGame.treasureAroundDist)
            {
                MidGame.treasureAroundDist = secretDist;
            }
        } 

		/// <summary>
		/// Writes the state, the state time, shared quickload data, then UpdateDead and Updated,
		/// and QuickLoad must read them back in this order.
		/// </summary>
		public override void QuickSave(BinaryWriter fs)
		{
			saveId(fs);
			int i = (int)currentState;
			AddTextLine(fs, i.ToString());
			AddTextLine(fs, currentStateTime.ToString());

            saveDataForQuickload(fs);

			AddTextLine(fs, UpdateDead.ToString());
			AddTextLine(fs, Updated.ToString());
		}

		public override void QuickLoad(BinaryReader sr)
		{
			base.QuickLoad(sr);

			// The CurrentState setter zeroes the timer, so the saved time is read after it for the
			// restored value to stick.
			CurrentState = (STATES)ReadIntInternational(sr);
			currentStateTime = ReadFloatInternational(sr);

            loadDataForQuickload(sr);

			UpdateDead = ReadBool(sr);
			Updated = ReadBool(sr);
		}
	}

    // Simple volume that turns off music for an action like powering a reactor or killing a boss
    [LevEditClass]
    public class MusicObjVolume : Volume
    {
		/// <summary>
		/// Static flag shared by every MusicObjVolume; the last one whose conditions pass sets it.
		/// </summary>
		public static bool actionMusicActive = true;

        protected int triggerLink = -1;
        [LevEditGameObjLink]
        public int TriggerLink
        {
            get { return triggerLink; }
            set { triggerLink = value; }
        }
        protected GameObj triggerObj = null;

        protected bool turnOnAction = false;
        [LevEditBool]
        public bool TurnOnAction
        {
            get { return turnOnAction; }
            set { turnOnAction = value; }
        }
        
        public bool active = false;

        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);
        }

        public override void PostLoad()
        {
            base.PostLoad();

            triggerObj = ConnectObj(triggerLink);
            
        }

        public override void activate()
        {
            base.activate();
        }

        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            base.Update(frameTime, newThreadIndex);

			// Nothing in this class sets triggered, so while the player stays inside, the flag is
			// assigned on every update.
			if (!triggered)
            {
                // Acts only when there is no linked object or the linked object is active.
                if (triggerObj == null || (triggerObj != null && triggerObj.isActive()))
                {
                    if (PlayerInVolume(this, true, true))
                    {
                        actionMusicActive = turnOnAction;
                    }
                }
            }
        }

		private static Vector3 debugMemColor = new Vector3(0.3f, 1, 0.5f);
		public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
		{
			// Sets the static collision color before drawing, so this class's nodes get their own
			// color.
			CollNode.collNodeColor = debugMemColor;

			((AnimNode)editorDrawNode.CollNodes).DebugDrawLevEditor(ddraw);
			ddraw.DrawPoint(((AnimNode)editorDrawNode).DrawPos, 20.0f, debugMemColor);
		}
    }
}
