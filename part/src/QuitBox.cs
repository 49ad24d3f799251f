/*
 * A "Really Quit?" box with Accept and Cancel boxes stacked below it. Start clears both choices
 * and shows the box. Update passes the mouse to both children and hides the box once Cancel is on.
 * Callers read Accepted or Cancelled to act on the choice.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class QuitBox: TBox
{
    /// <summary>
    /// This is the vertical gap between the title and Accept, and between Accept and Cancel.
    /// </summary>
    static float subY = 30;
    TBox acceptBox;
    TBox cancelBox;


    public bool Accepted
    {
        get {
            if(acceptBox.ON)
            { return true; }
            else return false; }
    }
    public bool Cancelled
    {
        get{
            if (cancelBox.ON)
            { return true; }
            else return false;
        }
    }

    public QuitBox(Vector2 newPos, Vector3 newColor, BitmapFont newFont, BitmapFont subFont, BEffect newSquare)
        :base("Really Quit?", newPos, newColor, newFont,newSquare)
    {
        acceptBox = new TBox("Accept", Vector2.Zero, buttonColor, subFont, newSquare);
        cancelBox = new TBox("Cancel", Vector2.Zero, buttonColor, subFont, newSquare);

        Child = acceptBox;
        cancelBox.Parent = this;
    }

    public void Start()
    {
        acceptBox.ON = false;
        cancelBox.ON = false;
        this.ON = true;
    }

    public void End()
    {
        this.ON = false;
    }

    public override bool Update(GameMouse gameMouse)
    {
        base.Update(gameMouse);

        acceptBox.Update(gameMouse);
        cancelBox.Update(gameMouse);

        if (cancelBox.ON)
        {
            End();
        }

        // This always returns false, whatever was clicked.
        return false;
    }

    public override void Draw(GraphicsDeviceManager graphics, GameMouse gameMouse)
    {
        base.Draw(graphics, gameMouse);

        // Child positions are set only here, each frame from Pos, so until the first Draw they sit
        // at Vector2.Zero from the constructor.
        acceptBox.Pos = new Vector2(Pos.X, Pos.Y + subY);
        acceptBox.Draw(graphics, gameMouse);

        cancelBox.Pos = new Vector2(acceptBox.Pos.X, acceptBox.Pos.Y + subY);
        cancelBox.Draw(graphics, gameMouse);

    }

}
