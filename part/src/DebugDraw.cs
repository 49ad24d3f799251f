/*
 * Queues 2D line segments and renders them as stretched, rotated sprites through a shared
 * SpriteBatch. The shape helpers (angles, diamonds, circles, rectangles, arcs and a recursive
 * grid) break each outline into segments and pass them to DrawLineInternal. DrawLineInternal
 * appends the endpoint pairs, a colour and a transform flag to parallel fixed-size arrays.
 * DrawLineList later maps each queued point to viewport pixels, applying camera pan and zoom only
 * where the flag asks for it, and draws consecutive pairs. InitPoints must run before anything is
 * queued, and ResetDraw empties the queue between batches.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


public class DebugDraw
{
	/// <summary>
	/// Both fields are static, so every DebugDraw instance shares the batch and whichever texture
	/// InitPoints loaded last; each segment is this texture scaled by the segment's length.
	/// </summary>
	private static SpriteBatch spriteBatch;
    private static Texture2D lineTexture;

    /// <summary>
    /// These are parallel arrays indexed by queue slot, holding a position, an RGB colour and a
    /// transform flag for each endpoint. Slots 2k and 2k+1 form segment k, and only the first
    /// currentPoints slots are live.
    /// </summary>
    VertexPositionColorTexture[] points;
    Vector3[] colors;
    int[] screenSpace;
    int maxPoints = 7000;
    int currentPoints = 0;

    /// <summary>
    /// Call this to create the VertexPositionColorTextures needed to draw lines
    /// </summary>
    public void InitPoints(GraphicsDeviceManager graphics, ContentManager content)
    {
        // The arrays stay null until this runs, so it must come before any Draw call. The
        // placeholder positions and white colours are overwritten as segments are queued.
        spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
        lineTexture = content.Load<Texture2D>("white_rect1");

        points = new VertexPositionColorTexture[maxPoints];
        colors = new Vector3[maxPoints];
        screenSpace = new int[maxPoints];

        for (int i = 0; i < maxPoints; i++)
        {
            points[i] = new VertexPositionColorTexture(new Vector3(1.0f * i, 0, 0), Color.White, default(Vector2));
            colors[i] = new Vector3(1.0f, 1.0f, 1.0f);
            screenSpace[i] = 0;
        }
    }

    /// <summary>
    /// Used to set up the line list indices
    /// </summary>
    public void InitLineList(GraphicsDeviceManager graphics)
    {
        short[] lineListIndices = new short[2 * maxPoints];

        for (int i = 0; i < maxPoints - 1; i++)
        {
            lineListIndices[i] = (short)(i);
        }

    }

    /// <summary>
    /// This only rewinds the count. Old array contents remain, but they are ignored because queuing
    /// and drawing look only at the first currentPoints slots.
    /// </summary>
    public void ResetDraw()
    {
        currentPoints = 0;
    }

    // Draw user primitives!
    public void DrawLineList( GraphicsDeviceManager graphics,Matrix viewMatrix, Matrix projectionMatrix,Vector2 camPos,float camZoom)
    {
        //Update
		Vector3 diff;
		float dist=0;
		float angle = 0;
		float cScale = 1;
		// Fewer than two points means there is no complete segment. Positions are converted in
		// place to pixels: flag bit 1 adds camPos, bit 2 multiplies by camZoom, then the origin
		// moves to the viewport centre and Y is flipped so Y points up. For example, point (10,20)
		// with flags 3, camPos (5,5), zoom 2 and an 800x600 viewport becomes (15,25), then
		// (30,50), then pixel (430,250). Because stored values are overwritten, each queued batch
		// is drawn once, and ResetDraw plus re-queuing precede the next call.
		if (currentPoints > 1)
		{
			for (int i = 0; i < currentPoints ; i++)
			{
				if ((screenSpace[i] & 1) > 0)
				{
					points[i].Position.X += camPos.X;
					points[i].Position.Y += camPos.Y;
				}
				if ((screenSpace[i] & 2) > 0)
				{
					points[i].Position.X *= camZoom*cScale;
					points[i].Position.Y *= camZoom*cScale;
				}

				// Width / 2 is integer division, so an odd width puts the centre half a pixel
				// left.
				points[i].Position.X += graphics.GraphicsDevice.Viewport.Width / 2;
				
				points[i].Position.Y = -points[i].Position.Y + graphics.GraphicsDevice.Viewport.Height / 2;
				
			}

			// Half the point count is the segment count, and j walks the even slot that starts
			// each segment. The count is always even because DrawLineInternal adds points two at a
			// time.
			int diffPoints = (int)(0.5f * (float)currentPoints);
			int j = 0;

			spriteBatch.Begin();
			for (int i = 0; i < diffPoints ; i++)
			{
				// Direction is taken in the XY plane only, since every queued point has Z set to
				// zero.
				diff = new Vector3(points[j+1].Position.X - points[j].Position.X, points[j+1].Position.Y - points[j].Position.Y, 0);
				diff.Normalize();

				dist = Vector3.Distance(points[j].Position, points[j+1].Position);
				angle = (float)Math.Atan2(diff.Y,diff.X);

				// The sprite is placed at the segment start, rotated about its top-left corner by
				// the segment angle, and scaled by the pixel length along X and 1 along Y, so it
				// runs along the segment.
				spriteBatch.Draw(lineTexture, new Vector2(points[j].Position.X,points[j].Position.Y), null, new Color(colors[j]), angle,Vector2.Zero,new Vector2(dist,1),SpriteEffects.None, 0);
				j += 2;
			}
			spriteBatch.End();
        }
        
    }


    #region Solid Shape Drawing


    public void DrawLineInternal(Vector2 start, Vector2 end, Vector3 drawColor,int screen)
    {
        // Appends one segment as two slots that share a colour and a flag. Since currentPoints is
        // always even, the last accepted pair fills slots 6996 and 6997; after that every further
        // segment is skipped without notice, giving at most 3499 segments per batch. The screen
        // argument is the bit mask DrawLineInternal's caller chooses: the public wrappers pass 3
        // for world lines and 0 for screen lines.
        if (currentPoints < maxPoints - 2)
        {
            points[currentPoints].Position.X = start.X;
            points[currentPoints].Position.Y = start.Y;
            points[currentPoints].Position.Z = 0; 

            colors[currentPoints] = drawColor;
            screenSpace[currentPoints] = screen;
            currentPoints++;

            points[currentPoints].Position.X = end.X;
            points[currentPoints].Position.Y = end.Y;
            points[currentPoints].Position.Z = 0; 

            colors[currentPoints] = drawColor;
            screenSpace[currentPoints] = screen;
            currentPoints++;
        }
    }
    public void DrawAngle(Vector2 start,float ang,float scale, Vector3 drawColor)
    {
		// The end lies at start plus scale*100 times the vector that MathHelp.AngToVector returns
		// for ang.
		Vector2 end = scale * 100f * MathHelp.AngToVector(ang) + start; 

		DrawLineInternal(start,end, drawColor,3);
    }
    public void DrawLine(Vector2 start, Vector2 end, Vector3 drawColor)
    {
        DrawLineInternal(start, end, drawColor,3);
    }
    public void DrawScreenLine(Vector2 start, Vector2 end, Vector3 drawColor)
    {
        DrawLineInternal(start, end, drawColor,0);
    }

    public void DrawPointInternal(Vector2 start, float radius, Vector3 drawColor,int screen)
    {
        // Outlines a diamond whose four corners sit radius away along the axes, queuing four
        // segments (eight slots).
        Vector2 top =new Vector2(start.X,start.Y+radius);
        Vector2 right =new Vector2(start.X+radius,start.Y);
        Vector2 bottom = new Vector2(start.X,start.Y-radius);
        Vector2 left = new Vector2(start.X-radius,start.Y);

        DrawLineInternal(top, right, drawColor,screen);
        DrawLineInternal(right, bottom, drawColor,screen);
        DrawLineInternal(bottom, left, drawColor,screen);
        DrawLineInternal(left, top, drawColor,screen);
    }
    public void DrawPoint(Vector2 start, float radius, Vector3 drawColor)
    {
        DrawPointInternal(start,radius, drawColor,3);
    }
    public void DrawNormal(Vector2 start, Vector2 normal, float len,Vector3 drawColor)
    {
		// The tip is start + normal*len, so the length of normal also scales the line; a radius-3
		// diamond in world units marks the tip.
		normal *= len;
		normal += start;         
		DrawLine(start,normal,drawColor);
		DrawPoint(normal, 3, drawColor);
    }
    public void DrawScreenPoint(Vector2 start, float radius, Vector3 drawColor)
    {
        DrawPointInternal(start, radius, drawColor,0);
    }

    public void DrawCircleInternal(Vector2 start, float radius, Vector3 drawColor,int screen)
    {
        // Sixteen chords approximate the circle. X uses Sin and Y uses Cos, so angles run from +Y
        // toward +X: with start (0,0) and radius 10 the first vertex is (0,10), and the next,
        // after delta of 22.5 degrees, is about (3.83,9.24). The loop queues 15 chords and the
        // closing call adds the 16th, for 32 slots in all.
        int numberOfSides = 16;
       
        // Constants used for line drawing
        float delta = (float)(2 * Math.PI) / (float)numberOfSides;
        
        Vector2 firstPoint = start + new Vector2(radius * (float)Math.Sin(0), radius * (float)Math.Cos(0));
        Vector2 currentPoint = firstPoint;
        
		for (int i = 1; i < numberOfSides; i++)
        {
            Vector2 nextPoint = start + new Vector2(radius * (float)Math.Sin(delta*i), radius * (float)Math.Cos(delta*i));
            DrawLineInternal(currentPoint,nextPoint, drawColor,screen);
            
            currentPoint = nextPoint;
        }
        
        DrawLineInternal(currentPoint,firstPoint, drawColor,screen);
    }
    public void DrawCircle(Vector2 start, float radius, Vector3 drawColor)
    {
        DrawCircleInternal(start,radius,drawColor,3);
    }
    public void DrawScreenCircle(Vector2 start, float radius, Vector3 drawColor)
    {
        DrawCircleInternal(start, radius, drawColor,0);
    }

    public void DrawRectInternal(Vector2 start, float xHalfSize, float yHalfSize,float angle, Vector3 drawColor,int screen)
    {

        // Constants used for line drawing
		float widthRatio = (float)Math.Atan2(yHalfSize,xHalfSize);
		// Corners are points at distance hyp (half the diagonal) from start, with angles measured
		// from +Y toward +X. widthRatio and heightRatio add up to 90 degrees, and stepping
		// alternately by twice each visits the corners in order. With angle 0 and half sizes 2 and
		// 1, the corners are (2,1), (2,-1), (-2,-1) and (-2,1) around start. Subtracting angle
		// turns the rectangle counter-clockwise in Y-up coordinates.
		float heightRatio =(float)Math.Atan2(xHalfSize,yHalfSize);
		float currentAngle = heightRatio - angle;
		float hyp = (float)Math.Sqrt(xHalfSize * xHalfSize + yHalfSize * yHalfSize);

		Vector2 firstPoint = new Vector2(start.X + hyp * (float)Math.Sin(currentAngle), start.Y + hyp * (float)Math.Cos(currentAngle));
		currentAngle += 2 * widthRatio;
		
        Vector2 secondPoint = new Vector2(start.X + hyp * (float)Math.Sin(currentAngle), start.Y + hyp * (float)Math.Cos(currentAngle));
		currentAngle += 2 * heightRatio;

        Vector2 thirdPoint = new Vector2(start.X + hyp * (float)Math.Sin(currentAngle), start.Y + hyp * (float)Math.Cos(currentAngle));
		currentAngle += 2 * widthRatio;
		
        Vector2 fourthPoint = new Vector2(start.X + hyp * (float)Math.Sin(currentAngle), start.Y + hyp * (float)Math.Cos(currentAngle));
	


		DrawLineInternal(firstPoint,secondPoint, drawColor,screen);
		DrawLineInternal(secondPoint, thirdPoint, drawColor,screen);
		DrawLineInternal(thirdPoint, fourthPoint, drawColor,screen);
		DrawLineInternal(fourthPoint,firstPoint, drawColor,screen);
    }

    public void DrawRectInternal(Vector2 start, Vector2 endPos, Vector3 drawColor, int screen)
    {
        // Draws an axis-aligned outline from two opposite corners. The corners are visited in
        // order, so each side is one segment whichever corner is given first.
        Vector2 firstPoint = new Vector2(start.X,start.Y);
		Vector2 secondPoint = new Vector2(endPos.X, start.Y);
		Vector2 thirdPoint = new Vector2(endPos.X, endPos.Y);
		Vector2 fourthPoint = new Vector2(start.X, endPos.Y);

        DrawLineInternal(firstPoint, secondPoint, drawColor, screen);
        DrawLineInternal(secondPoint, thirdPoint, drawColor, screen);
        DrawLineInternal(thirdPoint, fourthPoint, drawColor, screen);
        DrawLineInternal(fourthPoint, firstPoint, drawColor, screen);
    }
    public void DrawQuadOutline(Vector2[] pointList, Vector3 drawColor)
    {
        DrawQuadOutlineInternal(pointList,drawColor,3);
    }
    public void DrawScreenQuadOutline(Vector2[] pointList, Vector3 drawColor)
    {
        DrawQuadOutlineInternal(pointList, drawColor,0);
    }
    private void DrawQuadOutlineInternal(Vector2[] pointList,  Vector3 drawColor, int screen)
    {
        // Outlines a square of half-size 10 around pointList[0], so the array needs at least one
        // element.
        DrawRectInternal(pointList[0],10,10,0,drawColor,screen);
        
    }
    public void DrawRect(Vector2 start, float xHalfSize, float yHalfSize,float angle, Vector3 drawColor)
    {
        DrawRectInternal(start,xHalfSize,yHalfSize,angle, drawColor,3);
    }

    public void DrawRect(Vector2 start, Vector2 endPos, Vector3 drawColor)
    {
        DrawRectInternal(start, endPos, drawColor, 3);
    }

    public void DrawScreenRect(Vector2 start, float xHalfSize, float yHalfSize,float angle, Vector3 drawColor)
    {
        DrawRectInternal(start,xHalfSize,yHalfSize,angle, drawColor,0);
    }


    public void DrawScreenRect(Vector2 start, Vector2 endPos, Vector3 drawColor)
    {
        DrawRectInternal(start, endPos, drawColor, 0);
    }

	/// <summary>
	/// These are shared by all instances. Recursion continues only while the step exceeds
	/// gridMinSize, so the final line spacing ends above gridMinSize and at most twice it.
	/// </summary>
	public static float gridMinSize = 50;
    public static Vector3 gridColor = new Vector3(0.15f, 0.15f, 0.15f);
	public static Vector3 gridMainColor = new Vector3(0.3f, 0.3f, 0.3f);
    public static Vector3 originColor = new Vector3(0.4f, 0.4f, 0.4f);

    private void RecursiveDrawGridHoriz(float gwidth, float startH, float heightAmount, Vector2 ofs)
    {
        if (heightAmount > gridMinSize)
        {

            DrawLine(new Vector2(-gwidth, startH) + ofs, new Vector2(gwidth, startH) + ofs, gridColor);


            RecursiveDrawGridHoriz(gwidth, startH + heightAmount / 2.0f, heightAmount / 2.0f, ofs);
            RecursiveDrawGridHoriz(gwidth, startH - heightAmount / 2.0f, heightAmount / 2.0f, ofs);
        }

    }
    /// <summary>
    /// This is the same subdivision along X. For example, gwidth 1600 stops at a step of 100,
    /// because 50 is not greater than gridMinSize.
    /// </summary>
    private void RecursiveDrawGridVert(float gheight, float startW, float widthAmount, Vector2 ofs)
    {
        if (widthAmount > gridMinSize)
        {

            DrawLine(new Vector2(startW, -gheight) + ofs, new Vector2(startW, gheight) + ofs, gridColor);


            RecursiveDrawGridVert(gheight, startW + widthAmount / 2.0f, widthAmount / 2.0f, ofs);
            RecursiveDrawGridVert(gheight, startW - widthAmount / 2.0f, widthAmount / 2.0f, ofs);
        }

    }
    public void DrawGrid(GraphicsDeviceManager graphics, Vector2 ofs)
    {

        // The grid extends twice the viewport size each way from ofs. All lines go through
        // DrawLine with the world flag, so they pan and zoom with the camera.
        float gheight = 2f*(float)(graphics.GraphicsDevice.Viewport.Height);
        float gwidth = 2f * (float)(graphics.GraphicsDevice.Viewport.Width);

        RecursiveDrawGridHoriz(gwidth, 0, gheight, ofs);
        RecursiveDrawGridVert(gheight, 0, gwidth, ofs);

        // Axes through the untranslated origin are queued first in originColor, then the axes
        // through ofs in gridMainColor. When ofs is zero the two pairs coincide and the
        // gridMainColor lines are drawn later.
        DrawLine(new Vector2(-gwidth, 0), new Vector2(gwidth, 0), originColor);
        DrawLine(new Vector2(0, -gheight), new Vector2(0, gheight), originColor);

		DrawLine(new Vector2(-gwidth, 0) + ofs, new Vector2(gwidth, 0) + ofs, gridMainColor);
		DrawLine(new Vector2(0, -gheight) + ofs, new Vector2(0, gheight) + ofs, gridMainColor);
    }

    public void DrawArc(Vector2 point, double startAng, double endAng, float radius, Vector3 drawColor)
    {
        // After MathHelp.ConvertAngle, an end below the start gets a full turn added, so the sweep
        // always runs in the increasing-angle direction. For example, start 3π/2 and end π/2
        // become a sweep of π. Here X uses Cos and Y uses Sin, unlike the circle helper.
        startAng = MathHelp.ConvertAngle(startAng);
        endAng = MathHelp.ConvertAngle(endAng);
        if (endAng < startAng)
        {
            endAng += 2 * Math.PI;
        }

        double arcAng = endAng - startAng;

        // Sweeps over half a turn get 16 chords and others get 8; exactly π counts as 8. A quarter
        // turn gives 8 steps of π/16.
        float nrPoints = arcAng > Math.PI ? 16 : 8;

        double currAng = startAng;

        double angleChange = arcAng / nrPoints;

        Vector2 prev = new Vector2((float)(radius * Math.Cos(currAng)) + point.X, (float)(radius * Math.Sin(currAng)) + point.Y);

        currAng += angleChange;

        // This radius to the first arc point, together with the radius from the last point after
        // the loop, closes the outline into a pie-slice shape.
        DrawLine(point, prev, drawColor);

        // The loop draws nrPoints chords. The final vertex, at startAng + nrPoints·step,
        // lands on endAng and is joined back to the centre.
        for (int i = 1; i <= nrPoints; i++)
        {
            Vector2 curr = new Vector2((float)(radius * Math.Cos(currAng)) + point.X, (float)(radius * Math.Sin(currAng)) + point.Y);
            DrawLine(prev, curr, drawColor);
            prev = curr;
            currAng += angleChange;
        }

        DrawLine(point, prev, drawColor);

    }

    #endregion

}
