/*
 * Emits a line of bug-carpet particles from this emitter toward a linked target object. After a
 * load or quick-load it resolves the link and fills the path with evenly spaced particles, giving
 * each less life the farther along it starts. spawn then adds one new particle at the emitter each
 * time it is called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
	[LevEditClass]
	public class BugCarpetStart:FxEmitter
	{
		protected int targetLink = -1;
		
		[LevEditGameObjLink]
		public int TargetLink
		{
			get { return targetLink; }
			set { targetLink = value; }
		}
		
		protected GameObj targetObj = null;
		protected bool facingLeft = false;
		
		[LevEditBool]
		public bool FacingLeft
		{
			get { return facingLeft; }
			set { facingLeft = value; }
		}
		
		public override void PostLoad()
		{
			base.PostLoad();
			// targetObj must be resolved before PopulateParticles runs, because that method reads
			// targetObj.Pos.
			targetObj = ConnectObj(targetLink);
			PopulateParticles();
		}
		
		private void PopulateParticles()
		{
			Vector2 centerToEdge = targetObj.Pos-Pos;
			float distance = centerToEdge.Length();
			Vector2 direction = centerToEdge;
			direction.Normalize();
			// Particles are spaced timeBetweenSpawnsMS*ParticleSpeedStart apart. With distance
			// 300, a spawn time of 100 and speed 0.5 the spacing is 50, so count is 6.
			int count = (int)(distance/((float)timeBetweenSpawnsMS*ParticleSpeedStart));
			Vector2 pos = Pos;
			
			float life = distance/ParticleSpeedStart;
			for(int i = 0;i<count;i++)
			{
				BugCarpetFx fx = BugCarpetFx.Launch(MidGameAccess, this, this.pos, targetObj.Pos, new Vector2(.6f,.6f),ParticleSpeedStart,new Color(Tint), facingLeft, U_D);
				if(fx!=null)
				{
					fx.Pos = pos;
					// Particles farther along get less life, so they end near the target. With
					// life 600 and count 6, particle 3 gets 600-300=300.
					fx.LifeTime = life-((float)i/(float)count)*life;
				}
				pos += direction*timeBetweenSpawnsMS*ParticleSpeedStart;
			}
		}
		
		public override bool spawn(int newThreadIndex, Vector2 spawnPos)
		{
			BugCarpetFx.Launch(MidGameAccess, this, pos, targetObj.Pos, new Vector2(.6f,.6f),ParticleSpeedStart,new Color(Tint),facingLeft, U_D);
			return true;
		}
		
		public override void QuickLoad(System.IO.BinaryReader fs)
		{
			base.QuickLoad(fs);
			PopulateParticles();
		}
		
	}
}
