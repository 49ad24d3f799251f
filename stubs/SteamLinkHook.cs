// Stand-in for the Steam link: Steam (an outside achievement and sign-in service) cannot be had
// here. It has no connection to refresh the achievements from, so the flags that OptionsSave
// loaded from the save file stand.
public class SteamLinkHook
{
    public static SteamLinkHook SH = new SteamLinkHook();

    public void UpdateAchievementsFromSteam()
    {
    }
}
