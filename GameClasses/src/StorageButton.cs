/*
 * Draws a menu button like ButtonBase, then a second box 300 units to the right showing free
 * storage in megabytes, or "No Storage" when no valid device exists. Its factory gives the same
 * setup as ButtonBase's but spawns a StorageButton.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



[LevEditClass]
public class StorageButton : ButtonBase
{
    public MenuBase changeToMenu = null;

    

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);

    }


    public override void PostLoad()
    {
        base.PostLoad();

    }



    /// <summary>
    /// new hides the base factory, so a call made through ButtonBase still spawns a plain
    /// ButtonBase.
    /// </summary>
    static public new StorageButton buttonFactory(MenuBase newParent, string name, string newDesc, Vector2 newPos, BasicEvent newOnClick)
    {
        StorageButton newButton = (StorageButton)SpawnObj("StorageButton", newParent, newParent, Vector2.Zero, 0.0f, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, AddStyle.DONT_ADD);
        newButton.setParent(newParent);
        newButton.description = newDesc;
        newButton.onClick += newOnClick;
        newButton.offset = newPos;
        newButton.Pos = newPos;
        newButton.name = name;

        return newButton;
    }


    public override void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
    {
        string drawStr = name;


        string storageStr = "No Storage";


        if (MidGameAccess.StorageDeviceValid())
        {
            // Integer division truncates: 5,500,000 free bytes shows as 5 MB.
            long freebees = MidGameAccess.StorageDeviceAccess.FreeSpace / (1024 * 1024);

            storageStr = "Free Space: " + freebees.ToString() + " MB";

        }

        // Base Draw sets lastDrawPos, and the storage box is placed relative to it.
        base.Draw(graphics, ddraw, camInfo);

        // Base Draw reassigns lastDrawPos each frame, so this shift does not accumulate.
        lastDrawPos.X += 300;
      

        BitmapFont curFont = LowGame.fonts[4];

        // drawBack sizes the box from the static textboxWidth, so it must be measured for
        // storageStr first.
        textboxWidth = curFont.MeasureStringSizes(storageStr).X;



        // Nice box drawing
        drawBack(lastDrawPos, graphics, ddraw, camInfo, storageStr, parentMenu.Scale.X);



        // Ending and restarting the batch flushes the box so the text draws over it.
        LowGame.spriteBatch.End();
        LowGame.spriteBatch.Begin();


        // Draw the text on top of the box
        curFont.DrawStringShadowed(storageStr,
            lastDrawPos,
            Color.Yellow,
             0.0f,
            UniformScale);

        LowGame.spriteBatch.End();
        LowGame.SpriteBatchBegin();


    }





}
