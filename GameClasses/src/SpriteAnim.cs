using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameClasses;

public class SpriteAnim
{
	public const int defaultFramesPerSecond = 10;

	private int currentFrameValue = 0;
	private float timeAccumulator = 0;
	private bool playing = false;

	// how many milliseconds to draw a frame
	private float timePerFrame = 100;
	private float playSpeed = 1.0f;
	private float playSpeedAbs = 1.0f;

	// keeps track of the nested data structures in this class.
	private SpriteAnimShared sharedData;
	public SpriteAnimShared SharedData
	{
		get { return sharedData; }
	}

	// gets the current frame of animation to display
	public int CurrentFrame
	{
		get { return currentFrameValue; }
		set
		{
			// Only the top bound is checked, so negative values are accepted.
			if ( value > sharedData.NumFrames - 1 )
			{
				string errorMessage = string.Format( "{0} is an invalid value for CurrentFrame.  Valid values are from 0 to numFrames - 1 ({1})",
						value, sharedData.NumFrames - 1 );
				throw new ArgumentOutOfRangeException( "value", errorMessage );
			}
			else
			{
				currentFrameValue = value;
			}
		}
	}

	public int AnimIndex
	{
		get { return sharedData.AnimIndex; }
	}

	public int NumFrames
	{
		get { return sharedData.NumFrames; }
	}

	/// <summary>
	/// Create a new sprite animation object.
	/// </summary>
	/// <param name="newSharedData">The SpriteAnimShared object containing frame and texture data.</param>
	/// <param name="newAnimIndex">Index of this animation.</param>
	/// <param name="newLooping">Flag indicating whether animation should loop.</param>
	/// <param name="spriteSheet">The SpriteSheet object containing the animation frames.</param>
	/// <param name="frameWidth">Width of a single frame.</param>
	/// <param name="frameHeight">Height of a single frame.</param>
	public SpriteAnim( SpriteAnimShared newSharedData, int newAnimIndex,
										 bool newLooping, SpriteSheet spriteSheet,
										 int frameWidth, int frameHeight, int padding, int rowEnd, int columnEnd, Point startFrame, int frames,
										 float newTimePerFrame )
	{
		// if they pass in null data, then make new shared data.
		if ( newSharedData == null )
		{
			newSharedData = new SpriteAnimShared( newAnimIndex, newLooping,
										 spriteSheet, frameWidth, frameHeight, padding, rowEnd, columnEnd, startFrame, frames,
										 newTimePerFrame );
		}
		// When shared data is passed in, the frame layout arguments are ignored, but timePerFrame
		// is still taken from this call.
		sharedData = newSharedData;

		if ( sharedData == null )
		{
			throw new ArgumentNullException( "sharedData" );
		}

		timePerFrame = newTimePerFrame;
	}

	public void PlayAnim( float newPlaySpeed )
	{
		playing = true;
		playSpeed = newPlaySpeed;
		playSpeedAbs = Math.Abs( playSpeed );

		// A positive speed starts at frame 0, while zero or negative starts at the last frame. At
		// speed zero, Update never changes the frame.
		if ( playSpeed > 0 )
			currentFrameValue = 0;
		else
			currentFrameValue = sharedData.NumFrames - 1;
	}

	public void StopAnim()
	{
		playing = false;
	}

	public bool AnimDone()
	{
		return !playing;
	}

	/// <summary>
	/// advances the animation forward one frame, with wrapping
	/// </summary>
	public void IncrementAnimationFrame()
	{
		currentFrameValue++;
		if ( currentFrameValue >= sharedData.NumFrames )
		{
			if ( sharedData.Looping )
			{
				currentFrameValue = 0;
			}
			else
			{
				// A non-looping animation stops on its end frame, and AnimDone then reports true.
				currentFrameValue = sharedData.NumFrames - 1;
				playing = false;
			}
		}
	}

	public void DecrementAnimationFrame()
	{
		currentFrameValue--;
		if ( currentFrameValue < 0 )
		{
			if ( sharedData.Looping )
			{
				currentFrameValue = sharedData.NumFrames - 1;
			}
			else
			{
				currentFrameValue = 0;
				playing = false;
			}
		}
	}

	/// <summary>
	/// Advances the time position of this animation.
	/// </summary>
	public void Update( FrameTime frameTime )
	{
		if ( playing )
		{
			// Speed scales the time per frame. At 2.0 with 100 per frame, a step of 16 adds 32, so
			// a new frame comes about every 3.1 steps.
			timeAccumulator += playSpeedAbs * frameTime.GetStep();

			// don't instantly play through multiple frames if lag occurs
			if ( timeAccumulator > timePerFrame )
			{
				if ( playSpeed > 0.0f )
				{
					IncrementAnimationFrame();
				}
				else if ( playSpeed < 0.0f )
				{
					DecrementAnimationFrame();
				}

				timeAccumulator -= timePerFrame;
			}
		}
	}

	static Vector2 MoveInCircle( FrameTime frameTime, float speed )
	{
		double time = frameTime.totalSeconds * speed;

		float X = (float)Math.Cos( time );
		float Y = (float)Math.Sin( time );
		return new Vector2( X, Y );
	}

	public void DrawRefract( GraphicsDeviceManager graphics, SpriteBatch spriteBatch, Vector2 pos, float rotation, 
													 Vector2 origin, Vector2 scale, Color color, FrameTime frameTime )
	{
		SharedData.DrawRefract(graphics, CurrentFrame, spriteBatch, pos, rotation, origin, scale, color, frameTime );
	}

	/// <summary>
	/// Draws a single frame of this animation.
	/// </summary>
	public void Draw( SpriteBatch batch, Vector2 pos, float rotation,
										Vector2 origin, Vector2 scale, Color color, BlendState blendMode )
	{
		sharedData.Draw( batch, CurrentFrame, pos, rotation, origin, scale, color, blendMode );
	}

	public void DrawAdditive( SpriteBatch batch, Vector2 pos, float rotation, Vector2 origin,
			 		Vector2 scale, Color color )
	{
		sharedData.Draw( batch, CurrentFrame, pos, rotation, origin, scale, color, BlendState.Additive );
	}

	public void Draw( SpriteBatch batch, Vector2 pos, float rotation,
										Vector2 origin, Vector2 scale, Color color )
	{
		sharedData.Draw( batch, CurrentFrame, pos, rotation, origin, scale, color );
	}

	public void Draw( SpriteBatch batch, Rectangle destRect, float rotation, Vector2 origin, Color color )
	{
		sharedData.Draw( batch, CurrentFrame, destRect, rotation, origin, color, BlendState.AlphaBlend );
	}

	public void Draw( SpriteBatch batch, Vector2 pos, float rotation,
										Vector2 origin, Vector2 scale, Color color, SpriteEffects spriteEffects )
	{
		sharedData.Draw( batch, CurrentFrame, pos, rotation, origin, scale, color, spriteEffects );
	}

	public void DrawOfs( SpriteBatch batch, Vector2 pos, float rotation,
										Vector2 origin, Vector2 scale, Color color, int animOfs )
	{
		// Adds an offset that wraps within the frame count, so the same animation can be drawn out
		// of step. A negative offset large enough to give a negative sum would give a negative
		// index.
		int useFrame = ( CurrentFrame + animOfs ) % NumFrames;
			sharedData.Draw( batch, useFrame, pos, rotation, origin, scale, color );
	}

	public void DrawNoBeginEnd( SpriteBatch batch, Vector2 pos, float rotation,
										Vector2 origin, Vector2 scale, Color color )
	{
			sharedData.DrawNoBeginEnd( batch, CurrentFrame, pos, rotation, origin, scale, color );
	}

	public static float defaultTimePerFrame = 100.0f;
}
