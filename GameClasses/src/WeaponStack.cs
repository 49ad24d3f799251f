/*
 * One column of a gun-stack menu, showing one of the hero's quickselect stacks. It has
 * GunStack.stackMax icon boxes stacked upward from offset, connectors between them, and one icon
 * for a gun that has been pushed out. Each frame, Update reads the hero's stack. While the button
 * has focus and the parent menu holds a gun (currentRetGun), Update tentatively inserts that gun
 * at the reticle slot. It first undoes the previous frame's insertion and brings back any gun that
 * insertion pushed out. A click either keeps the tentative insertion or lifts a gun out of the
 * stack, and losing focus undoes the insertion.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class WeaponStack : ButtonBase
{

private Texture2D bigBackground = null;


protected int stackNumber;

public static float boxHeight = 60;

protected GSGunIconBox[] stack;
protected GSConnector[] connectors;

protected int[] refStack;

protected int startIndex;

/// <summary>
/// The setter puts the icon just above the occupied entries, at offset.Y - (activeNum + 1) *
/// boxHeight. It only moves the icon once Update has set currentStack. Writing dGun directly skips
/// this icon refresh.
/// </summary>
protected int displacedGun
{
	get { return dGun; }
	set
	{
		dGun = value;
		displacedGunIcon.SetGunType( getGunType( dGun ) );
		
		if(this.currentStack != null) {
			displacedGunIcon.Pos = new Vector2( offset.X, offset.Y - (currentStack.activeNum + 1) * boxHeight );
		}
	}

}
protected int dGun = -1;

protected Vector2 dGunOffset;
protected GSGunIconBox displacedGunIcon;

public override Vector2 Offset
	{
		get { return offset; }
		set {
			base.Offset = value;
			offset = value;
			
			if(stack == null)
				return;
			
			// Box i is centred at offset.Y - (i + 1) * boxHeight. With boxHeight 60, box 0 is 60
			// above offset and box 1 is 120 above it. Connector i sits halfway between box i and
			// box i + 1. Before PostLoad the arrays are null, so the setter only stores the
			// offset.
			for(int i = 0; i < GunStack.stackMax; i ++) {
				stack[i].Pos = new Vector2( offset.X, offset.Y - (i + 1) * boxHeight );
			}
			displacedGunIcon.Pos = offset - dGunOffset;
			for(int i = 0; i < connectors.Length; i++) {
				connectors[i].Pos = new Vector2( offset.X, offset.Y - (i + 1.5f) * boxHeight );
			}
		}
}
	


public static WeaponStack buttonFactory(MenuBase newParent, int newStackNumber, Vector2 newOffset)
{
	WeaponStack button = (WeaponStack)SpawnObj( "WeaponStack",
	                                           newParent, newParent, Vector2.Zero, 0.0f, Vector2.One,
	                                           1, 1,
	                                           newParent.LevelAccess, newParent.Layer, AddStyle.DONT_ADD );
	
	button.setParent( newParent );
	button.Offset = newOffset;
	button.stackNumber = newStackNumber;
	button.onClick += button.doOnClick;
	return button;
}

public override bool cursorInBounds(Vector2 cPos)
{
	// The top limit uses boxHeight + 1 for each slot, so it reaches stackMax pixels beyond the
	// boxes.
	if(cPos.Y < offset.Y - GunStack.stackMax * (boxHeight + 1) )
		return false;
	if(cPos.Y > offset.Y)
		return false;
	if(cPos.X > offset.X + GunStackMenu.inventoryBoxWidth/2)
		return false;
	if(cPos.X < offset.X - GunStackMenu.inventoryBoxWidth/2)
		return false;
	return true;
}


public void doOnClick()
{
	HeroObj tempHero = GetHero();
	if(tempHero == null)
		return;
	GunStackMenu gunStackMenu = (GunStackMenu)parentMenu;
	// With no gun held, the click lifts a gun out of the stack. This only happens when the hero
	// owns more than one gun.
	if(gunStackMenu.currentRetGun == -1)
	{
		if(gunStackMenu.totalGuns > 1)
		{
			int gapSpot = getGunAtPos(gunStackMenu.retPos);
			PlaySound("gunSwitch");
			int[] gunArray = tempHero.HeroPersistAccess.gunsQuickselect[stackNumber].gunArray;
			// When the slot under the reticle is empty, the first index whose next slot is empty
			// is used instead. That is the last gun when the stack has no gaps.
			if(gunArray[gapSpot] == -1)
			{
				for(int i = 0; i < gunArray.Length - 1; i++) {
					if(gunArray[i + 1] == -1) {
						gapSpot = i;
						break;
					}
				}
			}
			if(gunArray[gapSpot] > -1)
			{
				int stackBack = 0;
				tempHero.RemoveFromGunStack(stackNumber, gapSpot, ref stackBack  );
				gunStackMenu.setCurrentGun( stackBack  );
				// cameFromHere stops the next Update from playing the shift-up animation for a gun
				// lifted from this same column.
				cameFromHere = true;
			}
		}
	}
	else
	{
		// Update has already added the held gun to the hero's stack. Clearing tempPlacement keeps
		// it there, because otherwise the next frame would remove it.
		if(tempPlacement != -1)
		{
			lastPlacedPos = stack[tempPlacement].Pos;
			stack[tempPlacement].Alpha = 1;
			tempPlacement = -1;
		}
		gunStackMenu.setCurrentGun( -1 );
		if(displacedGun != -1)
		{
			// The pushed-out gun is sent back to the inventory. Its icon animates from the
			// inventory button for its gun type.
			tempHero.gunsPossible[displacedGun].GunStackIndex = -1;
			displacedGunIcon.animateTo = true;
			displacedGunIcon.OldPos = gunStackMenu.InventoryButtons[getGunType(displacedGun)].Offset;
			dGun = -1;
		}
		
		if(tempHero.HeroPersistAccess.gunsQuickselect[stackNumber].activeNum == 6 && !MidGame.ChallengeMode )
		{
			MidGameAccess.unlockAchievement( DALSATIX.SteamFacade.ACH_INDEX.ACH_FULLY_STACKED );
		}
		
		PlaySound("ArmorXXL");
	}

}

private int getGunAtPos(Vector2 target)
{
	// The result is the box whose centre is nearest to target.Y. For example, with offset.Y 500,
	// boxHeight 60 and target.Y 380: (500 - 380 - 30) / 60 = 1.5, which floors to 1, the box
	// centred at 380. Negative results become 0.
	int returnNum = (int)Math.Floor( ((float)(offset.Y - target.Y - boxHeight/2 ) )/ boxHeight );
	if(returnNum < 0)
		returnNum = 0;
	if(returnNum > GunStack.stackMax)
		returnNum = GunStack.stackMax - 1;
	return returnNum;
}

private bool cameFromHere = false;

public override void onLooseFocus()
{
	GunStackMenu gunStackMenu = (GunStackMenu)parentMenu;
	for(int i = 0; i < stack.Length; i++) {
		stack[i].ShowName = false;
	}

	// This reverts the tentative insertion and puts back the gun it pushed out, so leaving the
	// column commits nothing.
	if(gunStackMenu.currentRetGun != -1)
	{
		base.onLooseFocus();
		if(tempPlacement != -1)
		{
			HeroObj tempHero = GetHero();
			if(tempHero == null)
				return;
			GunStack tempGunStack = tempHero.HeroPersistAccess.gunsQuickselect[stackNumber];
			int throwAway = -1;
			stack[tempPlacement].Alpha = 1;
			tempHero.RemoveFromGunStack( stackNumber, tempPlacement, ref throwAway );
			if(displacedGun != -1)
			{
				tempHero.AddToGunStack(stackNumber, displacedGun);
				displacedGun = -1;
			}
			updateStack();
			shiftDown( tempPlacement );
			tempPlacement = -1;

		}
	}
}

public override void PostLoad()
{
	stack = new GSGunIconBox[GunStack.stackMax];
	// The pushed-out gun's icon rests one box above the top slot.
	dGunOffset = new Vector2(0, boxHeight * (GunStack.stackMax + 1));
	refStack = new int[GunStack.stackMax];
	if(bigBackground == null) {
		bigBackground = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\quickselect_stackbox");
	}

	for(int i = 0; i < GunStack.stackMax; i++) {
		stack[i] = new GSGunIconBox();
		stack[i].LoadContent(MidGameAccess.Content, MidGameAccess);
		stack[i].LaunchInternal(this, Offset);
		stack[i].SetGunType(-1);
		stack[i].drawBackSeparate = true;
		refStack[i] = -1;
	}

	// There is one connector fewer than there are slots, one for each adjacent pair.
	connectors = new GSConnector[GunStack.stackMax - 1];
	for(int i = 0; i < connectors.Length; i++) {
		connectors[i] = new GSConnector();
		connectors[i].LoadContent(MidGameAccess.Content, MidGameAccess);
		connectors[i].LaunchInternal(this, Offset);
	}

	displacedGunIcon = new GSGunIconBox();
	displacedGunIcon.LoadContent(MidGameAccess.Content, MidGameAccess);
	displacedGunIcon.LaunchInternal(this, offset - dGunOffset);
	displacedGunIcon.SetGunType(-1);
	displacedGunIcon.Alpha = 0.5f;
	displacedGunIcon.hasBack = false;
}

private GunStack currentStack = null;
public override void Update(FrameTime frameTime, int newThreadIndex)
{
	HeroObj tempHero = GetHero();
	if(tempHero == null)
		return;
	// currentStack is refreshed each frame, and the displacedGun setter depends on it.
	currentStack = tempHero.HeroPersistAccess.gunsQuickselect[stackNumber];
		
	if(hasFocus) {
			
		// Hovering a non-empty stack that is not the active one makes it the hero's weapon and
		// moves the stack marker onto it.
		if(GetHero().CurrentGunIndex != stackNumber && currentStack.activeNum > 0) {
			((GunStackMenu)parentMenu).StackSelector.Pos =
				MenuBase.translateAboutCenter(offset, MidGameAccess);
			tempHero.SetWeapon( stackNumber, true);
		}

		GunStackMenu gunStackMenu = (GunStackMenu)parentMenu;
		Vector2 retPos = gunStackMenu.retPos;

		int gapSpot = getGunAtPos( retPos );
		int connectorsAvailable = gunStackMenu.connectorsAvailable;
		// Insertion depth is limited to the menu's connectorsAvailable plus activeNum - 1, then
		// kept within 0 to stackMax - 1. For example, with 1 connector available and 3 guns, the
		// limit is 1 + 2 = 3.
		int maxInsertionSpot = connectorsAvailable;

	
		if(this.currentStack.activeNum > 1)
			maxInsertionSpot += this.currentStack.activeNum - 1;
		if(maxInsertionSpot > GunStack.stackMax - 1)
			maxInsertionSpot = GunStack.stackMax - 1;
		if(maxInsertionSpot < 0)
			maxInsertionSpot = 0;

		if(gapSpot > maxInsertionSpot) {
			gapSpot = maxInsertionSpot;
		}
		// The highlighted slot stays on an occupied entry, the last gun at most, or slot 0 when
		// the stack is empty.
		if(this.currentStack.activeNum > 0) {
			if(gapSpot > this.currentStack.activeNum - 1) {
				gapSpot = this.currentStack.activeNum - 1;
			}
		}
		else {
			gapSpot = this.currentStack.activeNum;
		}
		if(gapSpot > stack.Length - 1) {
			gapSpot = stack.Length - 1;
		}
			
		gunStackMenu.gunSelector.setOffset( stack[gapSpot].Pos );
	
		for(int i = 0; i < stack.Length; i++) {
			if(i == gapSpot && gunStackMenu.currentRetGun == -1) {
				stack[i].ShowName = true;
			}
			else {
				stack[i].ShowName = false;
			}
		}

		// The slot is worked out again without the occupied-entry limit, because a held gun may go
		// one past the last gun.
		gapSpot = getGunAtPos( retPos );

		if(gunStackMenu.currentRetGun > -1) {

			int originalSpot = tempPlacement;
			int throwAway = -1;

			// Each frame starts from the committed stack. The previous tentative gun is removed
			// and the gun it pushed out is put back.
			if(tempPlacement != -1) {

				tempHero.RemoveFromGunStack( stackNumber, tempPlacement, ref throwAway );
				stack[tempPlacement].Alpha = 1;
				tempPlacement = -1;
			}
			if(displacedGun != -1) {
				tempHero.AddToGunStack(stackNumber, displacedGun);
				displacedGun = -1;
			}
				
			throwAway = -1;
			// If the slot below is empty or holds this same gun, the gun drops to the first such
			// slot, so it can't leave a gap.
			if(gapSpot > 0 && (currentStack.gunArray[gapSpot - 1] == -1
							|| currentStack.gunArray[gapSpot - 1] == gunStackMenu.currentRetGun) ) {
				for(int i = 0; i < GunStack.stackMax; i++) {
					if(currentStack.gunArray[i] == - 1 ||
						currentStack.gunArray[i] == gunStackMenu.currentRetGun ) {
						gapSpot = i;
							break;
					}
				}
			}
			if(gapSpot > maxInsertionSpot)
				gapSpot = maxInsertionSpot;
			tempHero.AddToGunStack( stackNumber, gapSpot, gunStackMenu.currentRetGun, ref throwAway );
			gunStackMenu.gunSelector.setOffset( stack[gapSpot].Pos );

			// If nothing was pushed out but the insertion made the stack longer than the limit,
			// the last gun is removed. It comes back in throwAway and becomes the displaced gun.
			if(throwAway == -1 && gapSpot < currentStack.gunArray.Length - 1) {
				if(currentStack.gunArray[gapSpot + 1] != -1 &&
							currentStack.activeNum - 1 > maxInsertionSpot) {
					tempHero.RemoveFromGunStack( stackNumber, currentStack.activeNum - 1,
						ref throwAway );
				}
			}

			stack[gapSpot].Alpha = 0.5f;
				
				
			updateStack();
				
			// A new insertion animates the boxes above it upward. Moving between slots swaps the
			// two boxes' animation start points.
			if(originalSpot == -1) {
				if(!cameFromHere) {
					shiftUp(gapSpot);
				}
				else {
					cameFromHere = false;
				}
			}
			else {
				if( originalSpot != gapSpot ) {
					stack[originalSpot].OldPos = stack[gapSpot].animPos();
					stack[gapSpot].OldPos = stack[originalSpot].Pos;
				}
			}
				
			if(throwAway != -1) {
				displacedGun = throwAway;
				displacedGunIcon.animateTo = false;
				// The pushed-out icon starts its animation from the top occupied box.
				displacedGunIcon.OldPos = stack[tempHero.HeroPersistAccess.gunsQuickselect[stackNumber].activeNum - 1].offset;
				tempHero.gunsPossible[displacedGun].GunStackIndex = stackNumber;
			}
				
			tempPlacement  = gapSpot;
		}
	}
	else {
		// Without focus, once the icon's animation finishes and its gun no longer matches dGun,
		// the displaced gun is cleared through the setter, which also updates the icon.
		if(displacedGunIcon.animTimer.isReady() &&
			displacedGunIcon.CurrentGun != dGun) {
				displacedGun = -1;
			}
	}
		
	updateStack();
	for(int i = 0; i < stack.Length; i ++) {
		stack[i].Update(frameTime, newThreadIndex);
	}
			
	displacedGunIcon.Update(frameTime, newThreadIndex);
		
	for(int i = 0; i < connectors.Length; i++) {
		connectors[i].Update(frameTime, newThreadIndex);
	}
	return; //end update

}

public Vector2 lastPlacedPos = Vector2.Zero;

private int tempPlacement = -1;

public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw,
							CamInfo camInfo)
{
	AdjustForCamera(menuScale, camInfo);
	
	// Without focus the background is half-grey and half-transparent. With focus it is opaque
	// white.
	Color backColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	if(hasFocus){
		backColor.A = 255;
		byte basicColor = 255;
		backColor.R = backColor.G = backColor.B = basicColor;
	}
	
	int backHeight = (int)((boxHeight * GunStack.stackMax )+ 1);
	LowGame.spriteBatch.Draw(bigBackground,
	                         new Rectangle( (int)(offset.X - GunStackMenu.inventoryBoxWidth / 2),
		                               (int)(offset.Y - backHeight - boxHeight/ 2),
		              (int)(GunStackMenu.inventoryBoxWidth + GunStackMenu.spaceBetweenBoxes), backHeight),  backColor);

	// All box backs are drawn before any icons, so no back covers a neighbouring icon.
	foreach(GSGunIconBox i in stack) {
		i.drawBack(LowGame.spriteBatch, camInfo);
	}
	foreach(GSGunIconBox i in stack) {
		i.Draw(LowGame.spriteBatch, camInfo);
	}

	String exclName = "";

	if(displacedGun != -1)
	{
		displacedGunIcon.Draw(LowGame.spriteBatch, camInfo);
		exclName = "!";

	}
	else {
		if(displacedGunIcon.CurrentGun != -1) {
			displacedGunIcon.Draw(LowGame.spriteBatch, camInfo);
		}
	}

	BitmapFont font = LowGame.fonts[4];
	// The sprite batch is restarted with default settings for the text and restarted again through
	// LowGame.SpriteBatchBegin before the connectors.
	LowGame.spriteBatch.End();
	LowGame.spriteBatch.Begin();
	float scaler2 = 1f;

	font.DrawStringShadowed(exclName, displacedGunIcon.Pos,
		new Color(0.8f, 1, 0.1f, 0), 0, scaler2);
	Color nameColor = new Color(0.8f, 0.8f, 0.8f, 0.2f);
	// The stack number is shown counting from 1. For the active stack its scale pulses between 1.0
	// and 1.4, as 1.2 + 0.2 * sin(4t).
	if(GetHero().CurrentGunIndex == stackNumber) {
		nameColor = new Color(0.9f, 1, 0, 0);
		font.DrawStringShadowed((stackNumber + 1).ToString(),
					new Vector2(offset.X + GunStackMenu.inventoryBoxWidth * .13f,
						offset.Y - boxHeight * 6.75f), nameColor, 0, 
					(1.2f + (float)Math.Sin(4 * MidGameAccess.FrameTimeAccess.totalSeconds) * 0.2f));
	}
	else {
		font.DrawStringShadowed((stackNumber + 1).ToString(),new Vector2(offset.X + GunStackMenu.inventoryBoxWidth * .13f,
				offset.Y - boxHeight*6.75f), nameColor, 0, 
				scaler2);
	}

	LowGame.spriteBatch.End();
	LowGame.SpriteBatchBegin();
	for(int i = 0; i < connectors.Length; i++) {
		// Connector i is drawn only when box i + 1 holds a gun, so it links only to occupied
		// slots.
		if(refStack[i+1] != -1) {
			connectors[i].Draw(LowGame.spriteBatch, camInfo);
		}
	}



	return;
}

public void drawNames(SpriteBatch batch, CamInfo camInfo)
{
	foreach(GSGunIconBox i in stack){
		i.drawName( LowGame.spriteBatch, camInfo );
	}
}

protected void shiftUp(int startingPos)
{
	// Each box above startingPos starts its animation from the resting position of the box below
	// it.
	for(int i = startingPos + 1; i < stack.Length; i++) {
		
		stack[i].OldPos = stack[i - 1].Pos;
	}
}

protected void shiftDown(int startingPos)
{
	// Each box from startingPos up starts its animation from the current animated position of the
	// box above it.
	for(int i = startingPos; i < stack.Length - 1; i++) {
		stack[i].OldPos = stack[i + 1].animPos();
	}
}

public override void resetValues()
{
}

public void unset()
{
	// This only forgets the tentative slot. The hero's stack keeps whatever Update inserted.
	tempPlacement = -1;
}

/// <summary>
/// Copies the hero's stack into the icons and into refStack, as gun types with -1 for empty slots.
/// Only the tentative slot is drawn at half alpha.
/// </summary>
public void updateStack()
{
	HeroObj tempHero = GetHero();
	if(tempHero == null)
		return;
	int[] gunStack = tempHero.HeroPersistAccess.gunsQuickselect[stackNumber].gunArray;
	for(int i = 0; i < GunStack.stackMax; i++) {
		if(gunStack[i] > -1) {
			stack[i].SetGunType( getGunType( gunStack[i] ) );
			refStack[i] = getGunType( gunStack[i] );
		}
		else {
			stack[i].SetGunType( -1 );
			refStack[i] = -1;
		}
		if(tempPlacement != -1 && tempPlacement == i) {
			stack[i].Alpha = 0.5f;
		}
		else {
			stack[i].Alpha = 1;
		}
	}
}

public static int getGunType(int j) 
{
	// Guns are grouped into blocks of maxGunsPerType. If that value were 3, gun index 7 would give
	// type 2.
	return (int)Math.Floor((float)j / (float)HeroObj.maxGunsPerType);
}

} //end class
