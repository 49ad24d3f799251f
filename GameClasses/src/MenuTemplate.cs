/*
 * Builds a sample in-game menu. Initialize turns collision off and sets the title art for drawing
 * and gameplay. PostLoad spawns an options menu without adding it and stacks two buttons, one
 * linked to that menu and one back button. TurnOn plays a sound after the base behavior runs.
 */
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

//This is a template for custom object creation
[LevEditClass]
public class MenuTemplate : MenuBase
{
    public static int playerIndex = -1;
    private OptionsMenu optionsMenu;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        CollOn = false;

        drawNodeName = "menus\\ingame_title";
        gameplayName = "menus\\ingame_title";
        A_U = true;
    }

    public override void PostLoad()
    {
        base.PostLoad();
        optionsMenu = (OptionsMenu)GameObj.SpawnObj("GameClasses.OptionsMenu", this, this, Vector2.Zero, 0.0f, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
        Vector2 pos = Vector2.Zero;
        // Each button is placed 40 units below the previous one, so the first sits at (0, 0) and
        // the second at (0, 40).
        Vector2 offset = new Vector2(0, 40);
        ButtonBase button = null;

        button = MenuChangeButton.buttonFactory(this, "Item 1", "description", pos, optionsMenu);
        addAndLinkButton(button);
        pos += offset;

        button = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, pos);
        addAndLinkButton(button);
        pos += offset;
    }

    public void startGame()
    {
    }

    public override void TurnOn()
    {
        base.TurnOn();
        this.PlaySound("Armorpickup");
    }

}
