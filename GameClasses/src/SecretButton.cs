/*
 * Menu button tied to one Secret. The static factory spawns it under a parent menu without adding
 * it, then copies in the position, the secret's name and a start-game callback, and routes clicks
 * to loadSecret. While the secret is locked, clicks do nothing and the label shows the locked
 * text. Otherwise the click passes the secret's index number to the callback.
 */
using GameClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

[LevEditClass]
public class SecretButton : NewGameButton
{
    private Secret secret = null;

    public override void Initialize(Level newLevel, Vector2 startPos, string objName)
    {
        base.Initialize(newLevel, startPos, objName);
        
    }


    public override void PostLoad()
    {
        base.PostLoad();
    }

    public Secret Secret
    {
        get { return secret; }
    }

    public static SecretButton buttonFactory(MenuBase newParent, Vector2 newPos, Secret newSecret, startGame newStartGameMethod)
    {
        SecretButton returnButton = (SecretButton)(SpawnObj("SecretButton", newParent, newParent, Vector2.Zero, 0.0f, Vector2.One, 1, 1, newParent.LevelAccess, newParent.Layer, GameObj.AddStyle.DONT_ADD));
        returnButton.setParent(newParent);
        // Both offset and Pos start at newPos.
        returnButton.offset = newPos;
        returnButton.Pos = newPos;
        returnButton.name = newSecret.Name;
        returnButton.secret = newSecret;
        returnButton.startGameMethod = newStartGameMethod;
        returnButton.onClick = returnButton.loadSecret;

        return returnButton;
    }

    public void loadSecret()
    {
        // Only buttonFactory sets secret, so this expects a button built through it.
        if (secret.isLocked)
            return;

        startGameMethod(secret.IndexNumber);
    }

    public override string GetName()
    {
        if (secret.isLocked)
        {
            return StringsMore.OptionLocked;
        }
        else
        {
            return name;
        }
    }
}
