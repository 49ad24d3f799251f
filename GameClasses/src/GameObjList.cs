/*
 * The root layer of a level. It holds the chain of top-level layers, adds objects at the chain's
 * end or next to a chosen object, and passes draw, debug draw and quick save through the chain
 * recursively. It also loads all of a level's layers from the byte stream. It resets the object id
 * counter in Initialize and restores both id counters from the stream in Load.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


public class GameObjList : GameLayer
{
    public GameObj ObjStart
    {
        get
        {
            return StartChild;
        }
        // When the chain is empty, the value goes through the Child property; otherwise only the
        // startChild field is replaced.
        set
        {
            if (startChild == null)
            {
                Child = value;
            }
            else
            {
                startChild = value;
            }
        }
    }

    public override void Initialize(Level newLevel, Vector2 startPos, String objName)
    {
        base.Initialize(newLevel, startPos, objName);

        // Resets the shared object id counter for the new level.
        LowObj.objIdNum = 0;

        alwaysUpdate = true;
        Updated = true;
    }

    public GameObj AddObj(GameObj newObj, Level newLevel, GameLayer newLayer)
    {
        newObj.LevelAccess = newLevel;

        if (ObjStart == null)
        {
            ObjStart = newObj;
            return newObj;
        }

        GameObj result = null;

        // Finds the end of the chain; the new object takes that end object's layer, or the start
        // object's layer when no end is found.
        result = RecursiveFindNextEnd(ObjStart);

        if (result != null)
        {
            result.SetNextDirect(newObj);
            newObj.Layer = result.Layer;
        }
        else
        {
            ObjStart.SetNextDirect(newObj);
            newObj.Layer = ObjStart.Layer;
        }

        return newObj;
    }

    public GameObj AddObjSpecific(GameObj selectedObj, GameObj newObj, Level newLevel, GameLayer newLayer,
    	bool addBefore)
    {
        //Check if this is supposed to insert into a layer.
        if (selectedObj != null && selectedObj.IsGameLayer)
        {
            // Selecting a layer means inserting relative to its first child; for an empty layer,
            // StartChild is null and the object becomes newLayer's first child in the branch
            // below.
            return AddObjSpecific(selectedObj.StartChild, newObj, newLevel, newLayer, addBefore);
        }

        if (selectedObj != null)
        {
            if (addBefore)
            {
                selectedObj.Insert(newObj);
            }
            else
            {
                // Adding after an object means inserting before its next object, or linking at the
                // tail when there is no next object.
                if (selectedObj.Next != null)
                {
                    selectedObj.Next.Insert(newObj);
                }
                else
                {
                    selectedObj.SetNextDirect(newObj);
                }
            }
            newObj.Layer = newLayer;
        }
        else
        {
            newLayer.Child = newObj;
            newObj.Layer = newLayer;
        }

        newObj.LevelAccess = newLevel;

        return newObj;
    }


    public override void DebugDraw(DebugDraw ddraw)
    {
        if (ObjStart != null)
        {
            RecurseDebugDraw(ObjStart, ddraw);
        }
    }


    public void GameDraw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        if (ObjStart != null)
        {
            RecurseDraw(ObjStart, graphics, ddraw, camInfo);
        }
    }


    public void GameQuickSave(BinaryWriter fs)
    {
        if (ObjStart != null)
        {
            RecursiveQuickSave(ObjStart, fs, new QuickSaveCallback(RecursiveQuickSave));
        }
    }


    public static GameLayer LoadLayer(Assembly gameClassAss, Level newLevel, MidGame midGame, ByteArray sr,
    	float version, ContentManager contentMan)
    {
        GameLayer layer = GameLayer.SpawnLayer(newLevel);

        layer.Load(gameClassAss, midGame, sr, version, contentMan);

        return layer;
    }


    #region Level Edit related functions

    public void Load(Assembly gameClassAss, MidGame midGame, ByteArray sr, float version,
    	ContentManager contentMan)
    {
        // Restores both id counters before any layer is built, so objects and layers created from
        // here on get ids above the saved ones; GameLayer.Load may raise the layer counter
        // further.
        LowObj.objIdNum = LowObj.ReadInt(sr);
        GameLayer.layerIdNum = LowObj.ReadInt(sr);

        //Get Layer
        string layerType;

        int numLayers = LowObj.ReadInt(sr);
        // objLoadMax is set to the layer count, and objLoadCount to the index of each layer as it
        // is loaded.
        MidGame.objLoadMax = numLayers;
        ObjStart = null;

        if (numLayers > 0)
        {
            layerType = AnimNode.ReadString(sr);

            // Every top-level entry must be an edit layer, and the layers are chained through
            // SetNextDirect in the order they appear in the stream.
            ASSERT(layerType == GameLayer.editLayerTypeString, "bad type");
            ObjStart = LoadLayer(gameClassAss, level, midGame, sr, version, contentMan);

            GameObj lastLayer = ObjStart;

            for (int i = 1; i < numLayers; i++)
            {
                layerType = AnimNode.ReadString(sr);

                ASSERT(layerType == GameLayer.editLayerTypeString, "bad type");
                GameObj newLayer = LoadLayer(gameClassAss, level, midGame, sr, version, contentMan);
                lastLayer.SetNextDirect(newLayer);
                lastLayer = newLayer;

                MidGame.objLoadCount = i;
            }
        }
    }
    #endregion
}
