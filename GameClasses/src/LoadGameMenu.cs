/*
 * Builds an in-game load menu with two stacked buttons, one that switches to a quick-save loading
 * submenu and one that goes back. Initialize sets the drawing names and turns collision off.
 * PostLoad spawns the submenus with DONT_ADD and lays out the buttons, and TurnOn plays a cue when
 * the menu is turned on.
 */
using Microsoft.Xna.Framework;
using GameClasses;

[LevEditClass]
public class LoadGameMenu : MenuBase
{
    public static int playerIndex = -1;
    OptionsMenu optionsMenu;
    LoadQuickSaveMenu loadQuickSaveMenu;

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

        menuTitle = StringsMore.LoadGameMenuTitle;
        //Find these already, since they aren't necessarily spawned:
        optionsMenu = (OptionsMenu)GameObj.SpawnObj("GameClasses.OptionsMenu", this, this, Vector2.Zero, 0.0f, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);

        // Spawned with AddStyle.DONT_ADD like the options menu above, then given this menu as its
        // parentMenu.
        loadQuickSaveMenu = (LoadQuickSaveMenu)GameObj.SpawnObj("GameClasses.LoadQuickSaveMenu", this, this, Vector2.Zero, 0.0f, Vector2.One, 1, 1, LevelAccess, Layer, GameObj.AddStyle.DONT_ADD);
        loadQuickSaveMenu.parentMenu = this;

        // Each button sits 40 units below the previous one: quick saves at (0,0), back at (0,40).
        Vector2 offPos = Vector2.Zero;
        Vector2 offAdd = new Vector2(0.0f, 40.0f);
        ButtonBase addButton = null;

        buttonDescStartOff = new Vector2(buttonDescStartOff.X, 100.0f); //lower description so arrows don't get in the way

        // The quick-saves button has an empty description and switches to loadQuickSaveMenu.
        addButton = MenuChangeButton.buttonFactory(this, StringsMore.QuickSaves, "", offPos, loadQuickSaveMenu);
        addAndLinkButton(addButton);
        offPos += offAdd;


        addButton = BackButton.buttonFactory(this, StringsMore.BackButtonTitle, StringsMore.DescBack, offPos);
        addAndLinkButton(addButton);
        offPos += offAdd;
        
    }

    public void startGame()
    {
    }

    public override void TurnOn()
    {
        base.TurnOn();
        PlaySound("Armorpickup");
    }
}
