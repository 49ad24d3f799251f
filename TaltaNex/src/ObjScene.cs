/*
 * An object scene owns four child groups, a skeleton, a quad mesh, a collision group and a text
 * group, which the constructor creates and attaches as children. Setting Pos, Angle, Scale, Tint
 * or Alpha stores the new value and then walks each group's node tree. Only nodes without a bind
 * joint receive the change, as a difference for most properties and as a ratio for scale, so bound
 * nodes keep following their joints. Save writes a header (version, iteration, camera, skin list)
 * and then the skeleton, mesh, verlet, collision and text sections, and Load reads them back in
 * that same order through LoadHeader. The editorInUse flag, set only by InitWithObjEditor, gates
 * the editor-only updating, drawing, camera handling and tool callbacks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Runtime.InteropServices;

public class ObjScene : Scene
{
    public float LoadedFileVersion { get { return loadedFileVersion; } }
    /// <summary>
    /// Load fills this from the stream header and stays at zero until then. Load compares it with
    /// fileVersion to set AnimNode.currentLoadVersionOld.
    /// </summary>
    private float loadedFileVersion = 0.00f;
    /// <summary>
    /// The constructor sets this to false and InitWithObjEditor sets it to true. It decides whether
    /// Update, UpdateSkelObjEditor and the EditorDraw overlays run, whether LoadHeader passes
    /// removeCamToo, whether LoadSkins sends names to the editor's skin tool, and whether Load
    /// fetches tool callbacks.
    /// </summary>
    private bool editorInUse = false;        
    ///////////////////////////

    public static Skeleton publicRefPose = null;
    /// <summary>
    /// This is a shared static game instance. Every new ObjScene copies it into editor in the
    /// constructor, and LoadSkeleton uses its skeleton byte array, so it must be assigned before
    /// any scene is built or loaded.
    /// </summary>
    public static LowGame publicGame = null;

    /// <summary>
    /// This is the backing store for the static CurrentContentMan, so every scene shares one value.
    /// </summary>
    static ContentManager currentContentMan = null;
    public static ContentManager CurrentContentMan
    {
        get { return currentContentMan; }
        set { currentContentMan = value; }            
    }

    // public static -- uses these values but doesn't change them.

    public static float borderTop = 100;
    /// <summary>
    /// With borderTop, this sets the size of the editor chrome in pixels. MouseInWorkScene treats
    /// only points right of it and below borderTop as the work area, and DrawBorderLeft uses it as
    /// the strip's full width.
    /// </summary>
    public static float borderLeft = 120;
    /// <summary>
    /// InitWithObjEditor uses this as the x position of the scene's tree box.
    /// </summary>
    public static float nodeBoxOffsetX = 25;
    public static float nodeBoxOffsetY = 50;

    /// <summary>
    /// Both DrawBorderTop and DrawBorderLeft draw with this dark grey. screenBoxColor colours the
    /// fixed 640 by 480 outline drawn in DebugDrawScreenBox.
    /// </summary>
    public static Vector3 borderColor = new Vector3(0.2f, 0.2f, 0.2f);
    public static Vector3 screenBoxColor = new Vector3(0.4f, 0.2f, 0.2f);

    /// <summary>
    /// Both default to full strength. The Tint and Alpha setters push only the difference from
    /// these values down to the nodes, so these start values act as the reference for those
    /// offsets.
    /// </summary>
    private Vector3 tint = Vector3.One;
    protected float alpha = 1.0f;

    /// <summary>
    /// This walks a first-child / next-sibling tree by recursing into StartChild and then Next, so
    /// the stack depth grows with both nesting and sibling count. Only nodes whose BindJoint is
    /// null are shifted by the offset. For example, moving from (10,0) to (15,5) adds (5,5) to each
    /// unbound node and leaves bound nodes alone.
    /// </summary>
    private void RecursiveNonBindUpdateSetPos(
                AnimNode node,
                Vector2 newVal,
                Vector2 oldVal)
    {
        if (node.BindJoint == null)
        {
            node.Pos += newVal - oldVal;
        }

        if (node.StartChild != null)
        {
            RecursiveNonBindUpdateSetPos(
                    node.StartChild,
                    newVal,
                    oldVal);
        }

        if (node.Next != null)
        {
            RecursiveNonBindUpdateSetPos(
                    node.Next,
                    newVal,
                    oldVal);
        }
    }

    /// <summary>
    /// Scale is applied as a per-component ratio by dividing out the old value and multiplying in
    /// the new one. For example, with an old value of (2,2), a new value of (4,1) and a node scale
    /// of (3,3), the node goes to (1.5,1.5) and then (6,1.5). An old component of zero makes the
    /// float division give infinity or NaN.
    /// </summary>
    private void RecursiveNonBindUpdateSetScale(
                AnimNode node,
                Vector2 newVal,
                Vector2 oldVal)
    {
        if (node.BindJoint == null)
        {
            node.Scale /= oldVal;
            node.Scale *= newVal;
        }

        if (node.StartChild != null)
        {
            RecursiveNonBindUpdateSetScale(
                    node.StartChild,
                    newVal,
                    oldVal);
        }

        if (node.Next != null)
        {
            RecursiveNonBindUpdateSetScale(
                    node.Next,
                    newVal,
                    oldVal);
        }
    }

    /// <summary>
    /// Each unbound node's own angle changes by the difference. Node positions are not rotated
    /// around the scene, and bound nodes are skipped.
    /// </summary>
    private void RecursiveNonBindUpdateSetAngle(
                AnimNode node,
                float newVal,
                float oldVal)
    {
        if (node.BindJoint == null)
        {
            node.Angle += newVal - oldVal;
        }

        if (node.StartChild != null)
        {
            RecursiveNonBindUpdateSetAngle(
                    node.StartChild,
                    newVal,
                    oldVal);
        }

        if (node.Next != null)
        {
            RecursiveNonBindUpdateSetAngle(
                    node.Next,
                    newVal,
                    oldVal);
        }
    }

    /// <summary>
    /// Each unbound node's tint shifts by the per-channel difference, so earlier per-node offsets
    /// survive. For example, going from (1,1,1) to (1,0.5,0.5) moves a node at (0.8,1,1) to
    /// (0.8,0.5,0.5).
    /// </summary>
    private void RecursiveNonBindUpdateSetTint(
                AnimNode node,
                Vector3 newVal,
                Vector3 oldVal)
    {
        if (node.BindJoint == null)
        {
            node.Tint += newVal - oldVal;
        }

        if (node.StartChild != null)
        {
            RecursiveNonBindUpdateSetTint(
                    node.StartChild,
                    newVal,
                    oldVal);
        }

        if (node.Next != null)
        {
            RecursiveNonBindUpdateSetTint(
                    node.Next,
                    newVal,
                    oldVal);
        }
    }

    /// <summary>
    /// Each unbound node's alpha changes by the difference, so values are relative rather than
    /// overwritten. Nothing here clamps the result to the 0..1 range.
    /// </summary>
    private void RecursiveNonBindUpdateSetAlpha(
                AnimNode node,
                float newVal,
                float oldVal)
    {
        if (node.BindJoint == null)
        {
            node.Alpha += newVal - oldVal;
        }

        if (node.StartChild != null)
        {
            RecursiveNonBindUpdateSetAlpha(
                    node.StartChild,
                    newVal,
                    oldVal);
        }

        if (node.Next != null)
        {
            RecursiveNonBindUpdateSetAlpha(
                    node.Next,
                    newVal,
                    oldVal);
        }
    }
    
    /// <summary>
    /// The old value is captured before assignment so that only the offset reaches the nodes. The
    /// skeleton is not walked here, so joints do not move; the mesh, collision and text trees are
    /// each walked when their start node exists.
    /// </summary>
    public override Vector2 Pos
    {
        get { return pos; }
        set
        {
            Vector2 oldVal = pos;

            pos = value;

            if (QuadMesh.QuadStart != null)
            {
                RecursiveNonBindUpdateSetPos(
                        QuadMesh.QuadStart,
                        pos,
                        oldVal);
            }

            if (CollNodes.CollStart != null)
            {
                RecursiveNonBindUpdateSetPos(
                        CollNodes.CollStart,
                        pos,
                        oldVal);
            }
            
            if (TextNodes.TextStart != null)
            {
                RecursiveNonBindUpdateSetPos(
                        TextNodes.TextStart,
                        pos,
                        oldVal);
            }
        }
    }

    /// <summary>
    /// This follows the same pattern as Pos. The angle difference goes to unbound mesh, collision
    /// and text nodes, and the skeleton is left untouched.
    /// </summary>
    public override float Angle
    {
        get { return angle; }
        set
        {
            float oldVal = angle;

            angle = value;

            if (QuadMesh.QuadStart != null)
            {
                RecursiveNonBindUpdateSetAngle(
                        QuadMesh.QuadStart,
                        angle,
                        oldVal);
            }

            if (CollNodes.CollStart != null)
            {
                RecursiveNonBindUpdateSetAngle(
                        CollNodes.CollStart,
                        angle,
                        oldVal);
            }
            
            if (TextNodes.TextStart != null)
            {
                RecursiveNonBindUpdateSetAngle(
                        TextNodes.TextStart,
                        angle,
                        oldVal);
            }
        }
    }

    /// <summary>
    /// Unbound nodes are rescaled by the ratio of the new scale to the old one, as
    /// RecursiveNonBindUpdateSetScale shows.
    /// </summary>
    public override Vector2 Scale
    {
        get { return scale; }
        set
        {
            Vector2 oldVal = scale;

            scale = value;

            if (QuadMesh.QuadStart != null)
            {
                RecursiveNonBindUpdateSetScale(
                        QuadMesh.QuadStart,
                        scale,
                        oldVal);
            }

            if (CollNodes.CollStart != null)
            {
                RecursiveNonBindUpdateSetScale(
                        CollNodes.CollStart,
                        scale,
                        oldVal);
            }
            
            if (TextNodes.TextStart != null)
            {
                RecursiveNonBindUpdateSetScale(
                        TextNodes.TextStart,
                        scale,
                        oldVal);
            }
        }
    }

    private float depth;

    /// <summary>
    /// Unlike Pos or Angle, this setter only stores the value and updates no child nodes. DepthY
    /// below behaves the same way.
    /// </summary>
    public float Depth
    {
        get { return depth; }
        set
        {
            float oldVal = depth;
            depth = value;                
        }
    }

    private float depthY;

    public float DepthY
    {
        get { return depthY; }
        set
        {
            float oldVal = depthY;
            depthY = value;
        }
    }

    /// <summary>
    /// In the editor, the root joint also receives the tint difference, subtracting the old value
    /// and adding the new. The mesh, collision and text trees then get the same difference on their
    /// unbound nodes.
    /// </summary>
    public override Vector3 Tint
    {
        get { return tint; }
        set
        {
            Vector3 oldVal = tint;

            tint = value;

            // This dereferences Skel, so it relies on the skeleton the constructor creates still
            // being assigned.
            if ( Skel.JointStart != null )
            {
                if ( LowGame.isEditor )
                {
                    // This skeleton tint is "persistant".
                    // This is not done with the mesh tint.

                    ( ( AnimNode ) Skel.JointStart ).Tint -= oldVal;
                    ( ( AnimNode ) Skel.JointStart ).Tint += tint;
                }
            }

            if (QuadMesh.QuadStart != null)
            {
                RecursiveNonBindUpdateSetTint(
                        QuadMesh.QuadStart,
                        tint,
                        oldVal);
            }

            if (CollNodes.CollStart != null)
            {
                RecursiveNonBindUpdateSetTint(
                        CollNodes.CollStart,
                        tint,
                        oldVal);
            }
            
            if (TextNodes.TextStart != null)
            {
                RecursiveNonBindUpdateSetTint(
                        TextNodes.TextStart,
                        tint,
                        oldVal);
            }
        }
    }

    /// <summary>
    /// Red, Green and Blue go through the Tint setter rather than the field, so a single-channel
    /// change also propagates to the nodes.
    /// </summary>
    public float Red
    {
        get { return tint.X; }
        set { Tint = new Vector3( value, tint.Y, tint.Z ); }
    }

    public float Green
    {
        get { return tint.Y; }
        set { Tint = new Vector3( tint.X, value, tint.Z ); }
    }

    public float Blue
    {
        get { return tint.Z; }
        set { Tint = new Vector3( tint.X, tint.Y, value ); }
    }

    /// <summary>
    /// This mirrors Tint. In the editor the root joint's alpha is shifted by the difference, and
    /// unbound nodes in the three other trees get the same difference.
    /// </summary>
    public override float Alpha
    {
        get { return alpha; }
        set
        {
            float oldVal = alpha;

            alpha = value;

            if ( Skel.JointStart != null )
            {
                if ( LowGame.isEditor )
                {
                    // This skeleton tint is "persistant".
                    // This is not done with the mesh tint.

                    ( ( AnimNode ) Skel.JointStart ).Alpha -= oldVal;
                    ( ( AnimNode ) Skel.JointStart ).Alpha += alpha;
                }
            }

            if (QuadMesh.QuadStart != null)
            {
                RecursiveNonBindUpdateSetAlpha(
                        QuadMesh.QuadStart,
                        alpha,
                        oldVal);
            }

            if (CollNodes.CollStart != null)
            {
                RecursiveNonBindUpdateSetAlpha(
                        CollNodes.CollStart,
                        alpha,
                        oldVal);
            }

            if (TextNodes.TextStart != null)
            {
                RecursiveNonBindUpdateSetAlpha(
                        TextNodes.TextStart,
                        alpha,
                        oldVal);
            }
        }
    }
            
    /// <summary>
    /// This property is write-only and affects only the quad mesh tree. Collision and text nodes
    /// keep their blend mode.
    /// </summary>
    public virtual Blend BlendMode
    {
        set
        {
            if ( QuadMesh.QuadStart != null )
            {
                Mesh.RecursiveSetBlendMode( QuadMesh.QuadStart, value );
            }
        }
    }
                    
    Skeleton skeleton;
    /// <summary>
    /// These setters only swap the field. The nodeBox chain built in InitWithObjEditor keeps
    /// linking whichever group boxes existed when it ran.
    /// </summary>
    public Skeleton Skel
    {
        get { return skeleton; }
        set { skeleton = value; }
    }
    
    Mesh mesh;
    public Mesh QuadMesh
    {
        get { return mesh; }
        set { mesh = value; }
    }
            
    CollGroup collGroup;
    public CollGroup CollNodes
    {
        get { return collGroup; }
        set { collGroup = value; }
    }

    TextGroup textGroup;
    public TextGroup TextNodes
    {
        get { return textGroup; }
        set { textGroup = value; }
    }
           
    /// <summary>
    /// fileVersion 0.40 is what Save writes and what Load compares a stream's version against.
    /// editor is taken from the static publicGame, while newEditor only goes to the base
    /// constructor.
    /// </summary>
    public ObjScene( LowGame newEditor, String nodeName ) : base( newEditor, nodeName )
    {
        Scene.oldfileVersion = 0.33f;
        fileVersion = 0.40f;

        //editor is now visible in the scene here.
        editor = publicGame;

        // The four groups are created before the Child assignments below, and every later accessor
        // and loader assumes they are non-null.
        skeleton = new Skeleton( "Skeleton" );
        mesh = new Mesh( "Mesh" );
        collGroup = new CollGroup( "Collision" );
        textGroup = new TextGroup( "Text" );

        Child = skeleton;
        Child = mesh;
        Child = collGroup;
        Child = textGroup;

        editorInUse = false;
    }
            
    /// <summary>
    /// Call this before Load when editing. It flips editorInUse, which switches Load to the editor
    /// path that uses tool callbacks and the skin tool. It also links the tree boxes as the scene's
    /// child followed by the mesh, collision and text siblings, in that display order.
    /// </summary>
    public void InitWithObjEditor()
    {            
        editorInUse = true;

        nodeBox.Child = skeleton.nodeBox;
        skeleton.nodeBox.Next = mesh.nodeBox;
        mesh.nodeBox.Next = collGroup.nodeBox;
        collGroup.nodeBox.Next = textGroup.nodeBox;

        nodeBox.Pos = new Vector2(nodeBoxOffsetX, borderTop);

        // Mouse capture is turned off for the scene box and the four group boxes.
        nodeBox.takeMouse = false;

        skeleton.nodeBox.takeMouse = false;
        mesh.nodeBox.takeMouse = false;
        textGroup.nodeBox.takeMouse = false;

        collGroup.nodeBox.takeMouse = false;
    }
    
    /// <summary>
    /// Source skins are appended to this scene's list, not swapped in, so a scene that already has
    /// skins ends up with a longer list. The skins are added before QuadMesh.Copy, so the texture
    /// list is filled when the mesh is copied.
    /// </summary>
    public void Copy(
        ObjScene source,
        ContentManager contentMan,
        int newThreadIndex )
    {
        foreach ( TextureFileName asset in source.textureFileList )
        {
            AddNewSkin( asset.fileName );
        }

        // The skeleton is copied with the caller's thread index. Verlet data is copied later,
        // after the mesh.
        Skel.CopySkel( source.Skel, newThreadIndex );

        QuadMesh.Copy(
            source.QuadMesh,
            editor.graphics,
            contentMan,
            editor.fileMan,
            editor.worldMatrix,
            editor.viewMatrix,
            editor.projectionMatrix );
        
        Skel.CopyVerlet(source.Skel);
        
        CollNodes.Copy(source.CollNodes);
        TextNodes.Copy( source.TextNodes );
    }
    

    /// <summary>
    /// This method and the hit-flag and collision-copy methods below forward directly to the
    /// collision group and hold no state of their own.
    /// </summary>
    public void OverrideHitFlags(
        int newHitFlags )
    {
        CollNodes.OverrideHitFlags( newHitFlags );
    }

    public void CopyCollNodes(
        ObjScene source )
    {
        CollNodes.Copy( source.CollNodes );
    }

    public void AddHitFlags(
        int newHitFlags )
    {
        CollNodes.AddHitFlags( newHitFlags );
    }

    public void RemoveHitFlags(
        int removeHitFlags )
    {
        CollNodes.RemoveHitFlags( removeHitFlags );
    }
   
    /// <summary>
    /// The search runs from the skeleton's root joint only. The result comes back through the ref
    /// parameter, so mesh, collision and text nodes are never matched.
    /// </summary>
    public override void FindJoint(
                int id,
                ref AnimNode joint)
    {
        AnimNode.RecursiveFindNodeById(
                Skel.JointStart,
                id,
                ref joint);
    }
    
    /// <summary>
    /// A skin's position in textureFileList is its index. SetSkin and DeleteSkin select skins by
    /// that position.
    /// </summary>
    public void AddNewSkin(
                String newPath)
    {
        TextureFileName asset = new TextureFileName( newPath );
        textureFileList.Add( asset );
    }

    /// <summary>
    /// The slot is chosen by position alone, and nothing happens if checkIndex is outside the list.
    /// For example, with three skins and checkIndex 2, the third entry is renamed and the mesh
    /// nodes using texture index 2 are pointed at newPath.
    /// </summary>
    public void SetSkin(
                string oldPath,
                string newPath,
                int checkIndex,
                ContentManager contentMan )
    {
        int index = 0;
        foreach ( TextureFileName asset in textureFileList )
        {
            if ( checkIndex == index )
            {
                asset.fileName = newPath;

                if ( QuadMesh.QuadStart != null )
                {
                    Mesh.RecursiveSetTexturePath(
                            QuadMesh.QuadStart,
                            editor,
                            newPath,
                            (int)index,
                            true,
                            false,
                            contentMan );
                }
                break;
            }
            ++index;
        }
    }

    /// <summary>
    /// The mesh nodes using this index have their texture path set to an empty string before the
    /// entry is removed. Any skins after it move down one position in the list.
    /// </summary>
    public void DeleteSkin(
                string delPath,
                int checkIndex,
                ContentManager contentMan )
    {
        int index = 0;
        foreach ( TextureFileName asset in textureFileList )
        {
            if ( checkIndex == index )
            {
                if ( QuadMesh.QuadStart != null )
                {
                    Mesh.RecursiveSetTexturePath(
                            QuadMesh.QuadStart,
                            editor,
                            "",
                            (int)index,
                            true,
                            false,
                            contentMan );
                }
                textureFileList.Remove( asset );
                // This break must follow Remove. Continuing a foreach over a List after modifying
                // it throws on the next step.
                break;
            }
            ++index;
        }
    }

    /// <summary>
    /// The static colorSquare is shared, so every property is set before each draw. HalfSize spans
    /// the full viewport width and the border height; for example, a 1280-wide viewport with
    /// borderTop 100 gives (640,50). This method also resets BEffect.drawnOnce.
    /// </summary>
    private void DrawBorderTop(
                GraphicsDeviceManager graphics )
    {
        BEffect.drawnOnce = false;

        LowGame.colorSquare.HalfSize = 
            new Vector2(
                    0.5f * graphics.GraphicsDevice.Viewport.Width,
                    0.5f * borderTop);

        LowGame.colorSquare.color = borderColor;
        LowGame.colorSquare.alpha = 1;
        LowGame.colorSquare.Pos = new Vector2( 0, 0 );
        LowGame.colorSquare.Draw(
                    graphics,
                    Vector2.Zero,
                    1.0f);
    }

    /// <summary>
    /// This reuses the shared square as a full-height strip. With borderLeft at 120 on a 720-high
    /// viewport, HalfSize is (60,360).
    /// </summary>
    private void DrawBorderLeft(
                GraphicsDeviceManager graphics )
    {
        LowGame.colorSquare.HalfSize =
            new Vector2(
                    0.5f * borderLeft,
                    0.5f * graphics.GraphicsDevice.Viewport.Height);

        LowGame.colorSquare.color = borderColor;
        LowGame.colorSquare.alpha = 1;
        LowGame.colorSquare.Pos = new Vector2( 0, 0 );
        LowGame.colorSquare.Draw(
                    graphics,
                    Vector2.Zero,
                    1.0f);
    }

    /// <summary>
    /// The method returns early outside the editor and while the animation tool is active. If the
    /// editor disallows verlet updates, the step becomes zero, so the tree still updates but the
    /// simulation does not advance.
    /// </summary>
    public void UpdateSkelObjEditor( FrameTime frameTime )
    {
        if ( editorInUse == false )
        {
            return;
        }

        if ( editor.AnimToolActive() == true )
        {
            // Never update during animation edit...

            return;
        }

        float step = frameTime.GetStep();
        {
            if ( editor != null )
            {
                if ( editor.AllowVerletUpdate() == false )
                {
                    step = 0.0f;
                }
            }
        }

        Skel.UpdateTreeEditor(
                0.0f,
                step,
                LowGame.editorThreadIndex );
    }

    /// <summary>
    /// Unlike UpdateSkelObjEditor, this method always passes the full frame step and checks no
    /// editor gates or flags.
    /// </summary>
    public void UpdateSkelLevelEditor(
                    FrameTime frameTime,
                    int jointStaticIndex)
    {
        float step = frameTime.GetStep();            

        Skel.UpdateTreeEditor(
                0.0f,
                step,
                LowGame.editorThreadIndex);
    }

    public void DrawPosCallback(AnimNode node)
    {
        Vector2 pos = node.Pos;
    }

    /// <summary>
    /// Nothing runs outside the editor. Tree-box input and scrolling happen only when the caller
    /// allows mouse input, after the recursive node update.
    /// </summary>
    public void Update(
                GameMouse gameMouse,
                GraphicsDeviceManager graphics,
                FrameTime frameTime,                    
                bool canUseMouseInput)
    {
        if ( editorInUse == true )
        {
            AnimNode.RecursiveUpdate(this, gameMouse, graphics, frameTime);

            if ( canUseMouseInput == true )
            {
                TBox.UpdateTTree( gameMouse, nodeBox );
                TBox.ScrollTBox( nodeBox, gameMouse, frameTime.GetStep() );
            }
        }
        else
        {
            // Should not call Scene::Update.
        }
    }
    
    /// <summary>
    /// Only the mesh and text are drawn in game. The skeleton and collision groups produce no game
    /// output here.
    /// </summary>
    public void GameDraw(
                    GraphicsDeviceManager graphics,
                    DebugDraw ddraw,
                    CamInfo camInfo )
    {
        mesh.Draw(graphics, camInfo);
        textGroup.Draw(graphics, camInfo);
    }

    /// <summary>
    /// The outline is a fixed 640 by 480 rectangle at the origin and does not depend on the
    /// viewport size.
    /// </summary>
    private void DebugDrawScreenBox( DebugDraw ddraw )
    {
        float height = 480;
        float width = 640;

        ddraw.DrawRect( Vector2.Zero, width, height, 0, screenBoxColor );
    }
    
    /// <summary>
    /// The mesh is drawn first, then text, then the editor overlays. Each DrawLineList is followed
    /// by ResetDraw, so the lines queued so far are flushed before the next batch starts. The left
    /// border, the tree box and finally the top border are drawn after the scene lines, so they
    /// land over them.
    /// </summary>
    public void EditorDraw( 
                GraphicsDeviceManager graphics,
                DebugDraw ddraw,
                CamInfo camInfo,
                bool allowDrawGrid,
                bool hideMenus )
    {
        // The sprite batch Begin and End here are paired under the same DRAW_IN_ORDER test, so the
        // mesh is drawn inside an immediate, non-premultiplied batch only when that flag is false.
        if ( LowGame.DRAW_IN_ORDER == false )
        {
            LowGame.spriteBatch.Begin( SpriteSortMode.Immediate, BlendState.NonPremultiplied );
        }
        {
            mesh.Draw( graphics, camInfo );
        
            if ( LowGame.DRAW_IN_ORDER == false )
            {
                LowGame.spriteBatch.End();
            }
        }

        textGroup.Draw( graphics, camInfo );

        if ( hideMenus == false )
        {
            if ( allowDrawGrid == true )
            {
                ddraw.DrawGrid( graphics, Vector2.Zero );

                DebugDrawScreenBox( ddraw );

                ddraw.DrawLineList(
                            graphics,
                            editor.viewMatrix,
                            editor.projectionMatrix,
                            camInfo.Pos,
                            camInfo.Zoom );

                ddraw.ResetDraw();
            }

            if ( editorInUse == true )
            {
                if ( editor.AllowJointLines() == true )
                {
                    skeleton.DebugDraw( ddraw, AnimNode.colorWireframe );
                    textGroup.DebugDraw( ddraw );
                }

                editor.HackDrawCurveToolLines();
                
                if (editor.AllowQuadLines() == true)
                {
                    mesh.DebugDraw(ddraw);                        
                }

                if ( editor.AllowCollLines() == true )
                {
                    collGroup.DebugDraw( ddraw );
                }

                ddraw.DrawLineList(
                            graphics,
                            editor.viewMatrix,
                            editor.projectionMatrix,
                            camInfo.Pos,
                            camInfo.Zoom);

                ddraw.ResetDraw();

                DrawBorderLeft(graphics);

                // The scroll range comes back in screen pixels. It is shifted by half the viewport
                // and Y is negated before being passed to DrawScreenRect.
                if ( TBox.InScrollRange( nodeBox, editor.gameMouse ) == true )
                {
                    Vector2 rightFarthest = Vector2.Zero;
                    Vector2 leftFarthest = Vector2.Zero;

                    TBox.GetScrollRange(
                                nodeBox,
                                editor.gameMouse,
                                ref rightFarthest,
                                ref leftFarthest);

                    ddraw.DrawScreenRect(
                        new Vector2(
                            rightFarthest.X - graphics.GraphicsDevice.Viewport.Width / 2,
                            -rightFarthest.Y - graphics.GraphicsDevice.Viewport.Height / 2 ),
                        leftFarthest.X,
                        leftFarthest.Y,
                        0,
                        TBox.scrollBoxOutlineColor);
                }

                ddraw.DrawLineList(
                        graphics,
                        editor.viewMatrix,
                        editor.projectionMatrix,
                        camInfo.Pos,
                        camInfo.Zoom);
                
                ddraw.ResetDraw();

                float x = nodeBox.Pos.X;
                float y = nodeBox.Pos.Y;

                // y is passed by ref, so DrawTTree can change it while laying out rows from the
                // tree box's position.
                TBox.DrawTTree(
                    graphics,
                    editor.gameMouse,
                    nodeBox,
                    x,
                    ref y);

                DrawBorderTop(graphics);
            }
        }
    }
            
    /// <summary>
    /// Only the collision group draws here; the drawSkel branch draws nothing.
    /// </summary>
    public void DebugDrawLevEditor(
                    DebugDraw ddraw,
                    bool drawSkel,
                    bool drawColl )
    {
        if ( drawSkel == true )
        {
        }

        if ( drawColl == true )
        {
            collGroup.DebugDrawLevEditor( ddraw );                
        }
    }

    private void CalcBoundingBox(
                Vector2 max,
                Vector2 min)
    {
        max.X = 100;
        max.Y = 100;

        min.X = -100;
        min.Y = -100;
    }

    /// <summary>
    /// Both tests are strict, so the border edges count as outside. With the defaults, (121,101)
    /// returns true and (120,300) returns false.
    /// </summary>
    public bool MouseInWorkScene(
                    GameMouse gameMouse,
                    GraphicsDeviceManager graphics )
    {
        if ( ( gameMouse.pos.Y > borderTop ) &&
                ( gameMouse.pos.X > borderLeft ) )
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Holding left shift keeps the earlier selection, so new picks add to it. The keyboard state
    /// is read directly at call time.
    /// </summary>
    public void ClearOldSelected()
    {
        bool shiftDown =
            Keyboard.GetState().IsKeyDown(
                Keys.LeftShift);

        if (shiftDown == false)
        {
            AnimNode.RecursiveClearOldSelected(this);
        }
    }
    
    /// <summary>
    /// RecursiveUnbind starts from the scene itself, so bound nodes in every group are released
    /// from delJoint. The verlet checks cover the joint itself and, when it has one, its first
    /// child.
    /// </summary>
    public void JointSoonDeleted(
                    Joint delJoint )
    {
        AnimNode.RecursiveUnbind( this, delJoint );
        Skel.CheckVerletUnbind(delJoint);

        if (delJoint.StartChild != null)
        {
            Skel.CheckVerletParentDelete((Joint)delJoint.StartChild);
        }
    }

    /// <summary>
    /// Each group then clears its deleted bindings through DeleteUnbind.
    /// </summary>
    public void JointDeleted( Joint delJoint )
    {
        QuadMesh.DeleteUnbind();
        collGroup.DeleteUnbind();
        textGroup.DeleteUnbind();
    }

    /// <summary>
    /// The write order must match LoadHeader and Load. LoadHeader always reads the iteration value
    /// and the skin list, so both are written in and out of the editor.
    /// </summary>
    public override void Save(
                FileStream fs )
    {
        // The version and iteration are written as text lines. LoadHeader reads them back with
        // ReadFloat and ReadInt, in that order.
        AnimNode.AddTextLine( fs, fileVersion.ToString() );

        AnimNode.AddTextLine( fs, editor.EasySaverIteration.ToString() );

        editor.camInfo.Save( fs );

        // The count comes before the names, so LoadSkins knows how many strings to read even when
        // it discards them.
        AnimNode.AddTextLine( fs, textureFileList.Count.ToString() );

        foreach ( TextureFileName asset in textureFileList )
        {
            AnimNode.AddTextLine( fs, asset.fileName );
        }

        // Load reads these sections in exactly this order. The verlet block sits between the mesh
        // and collision sections, not next to the skeleton.
        skeleton.Save( fs, fileVersion );
        mesh.Save( fs, fileVersion );
        skeleton.SaveVerlet(fs, fileVersion);            
        collGroup.Save( fs, fileVersion );
        textGroup.Save( fs, fileVersion );
    }

    /// <summary>
    /// The header is always consumed in full to keep the stream aligned. The camera is loaded with
    /// removeCamToo true only when a non-null scene is in the editor. With keepSkins false, the
    /// skin names are read but dropped, and scene is not touched.
    /// </summary>
    public static void LoadHeader(
                ByteArray sr,
                ref float loadFileVersion,
                ref int iterVal,
                ref CamInfo camInfo,
                ObjScene scene,
                bool keepSkins)
    {
        loadFileVersion = AnimNode.ReadFloat(sr);      
        iterVal = AnimNode.ReadInt(sr);

        bool removeCamToo = false;
        {
            if ( scene != null )
            {
                if ( scene.editorInUse == true )
                {
                    removeCamToo = true;
                }
            }
        }
        camInfo.Load( sr, removeCamToo );

        LoadSkins(sr, scene, keepSkins);
    }

    /// <summary>
    /// The whole file is read into the shared skeleton byte array. The header is parsed without
    /// keeping skins, and then only the skeleton section is loaded, with no tool callback. Closing
    /// the BinaryReader also closes the underlying FileStream.
    /// </summary>
    public static void LoadSkeleton(
                string fnamePath,
                ref Skeleton loadSkel,
                ObjScene scene,
                ContentManager contentMan)
    {
        FileStream fs = new FileStream(fnamePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        BinaryReader br = new BinaryReader(fs);
        ByteCounter.ReadByteArray(
            publicGame.GetSkelByteArray(),
            br,
            fnamePath);            

        float loadFileVersion = 0;
        int iterVal = 0;
        CamInfo camInfo = new CamInfo();

        LoadHeader(
            publicGame.GetSkelByteArray(),
            ref loadFileVersion,
            ref iterVal,
            ref camInfo,
            scene,
            false);

        loadSkel.Load(
                    publicGame.GetSkelByteArray(),
                    loadFileVersion,
                    null,
                    contentMan);
        br.Close();            
    }

    /// <summary>
    /// When keepValues is true, the existing list, and in the editor the skin tool's list, is
    /// replaced before reading. Names then go to the skin tool in the editor or straight to
    /// AddNewSkin otherwise. A count of zero reads nothing more.
    /// </summary>
    private static void LoadSkins(
                ByteArray sr,
                ObjScene scene,
                bool keepValues)
    {
        if (keepValues == true)
        {
            // Sometimes you just want to remove old skins...

            scene.textureFileList = new List<TextureFileName>();

            if ( scene.editorInUse == true )
            {
                scene.editor.SkinToolClearList();
            }
        }

        int count = AnimNode.ReadInt(sr);

        for (int i = 0; i < count; ++i)
        {
            String fname = AnimNode.ReadString(sr);

            if ( keepValues == true )
            {
                if ( scene.editorInUse == true )
                {
                    scene.editor.SkinToolAddNewSkin( fname );
                }
                else
                {
                    scene.AddNewSkin( fname );
                }
            }
        }
    }

    public override void Load(
                        ByteArray sr,
                        ContentManager contentMan)
    {
        // This static flag is reset on every load, so an older file loaded earlier does not mark
        // the next one. Only the editor path below sets it again.
        AnimNode.currentLoadVersionOld = false;

        TBox.ONCallback OnJointAdjust = null;
        TBox.ONCallback OnQuadAdjust = null;
        TBox.ONCallback OnCollAdjust = null;
        TBox.ONCallback OnTextAdjust = null;
        
        if ( editorInUse == true )
        {
            // The current iteration seeds the ref, and the value read from the file replaces it.
            // For example, a file saved with version 0.33 is below 0.40 and sets the old-version
            // flag.
            int iterVal = editor.EasySaverIteration;

            LoadHeader(
                    sr,
                    ref loadedFileVersion,
                    ref iterVal,
                    ref editor.camInfo,
                    this,
                    true);

            if ( loadedFileVersion < fileVersion )
            {
                AnimNode.currentLoadVersionOld = true;
            }

            editor.EasySaverIteration = iterVal;

            // These callbacks are passed to each group's loader. Outside the editor they stay
            // null.
            OnJointAdjust =
                editor.GetToolCallback( LowGame.TOOL_BOX.TOOL_BOX_JOINT );

            OnQuadAdjust =
                editor.GetToolCallback( LowGame.TOOL_BOX.TOOL_BOX_QUAD );

            OnCollAdjust =
                editor.GetToolCallback( LowGame.TOOL_BOX.TOOL_BOX_COLLISION );

            OnTextAdjust =
                editor.GetToolCallback( LowGame.TOOL_BOX.TOOL_BOX_TEXT );
        }
        else
        {    
            int iterVal = 0;

            LoadHeader(
                    sr,
                    ref loadedFileVersion,
                    ref iterVal,
                    ref editor.camInfo,
                    this,
                    true);                
        }

        // The sections are read in Save's order: skeleton, mesh, verlet, collision, text. Each one
        // receives the version read from the header.
        skeleton.Load(
                sr,
                loadedFileVersion,
                OnJointAdjust,
                contentMan);

        mesh.Load(
                sr,
                loadedFileVersion,
                OnQuadAdjust,
                contentMan);

        skeleton.LoadVerlet(sr, loadedFileVersion, contentMan);

        collGroup.Load(
                sr,
                loadedFileVersion,
                OnCollAdjust,
                contentMan);

        textGroup.Load(
                sr,
                loadedFileVersion,
                OnTextAdjust,
                contentMan);

        // After loading, the root joint is handed to NewNodeSelected.
        if ( editorInUse == true )
        {
            // Simulate a click on pervious node.

            editor.NewNodeSelected( skeleton.JointStart );
        }
    }
}
