/*
 * Describes one secret map by index and links it to the game state that tracks unlocks. Locked
 * state is read from the shared MidGame's secretsUnlocked array; unlock records the secret there
 * and grants an achievement for four specific secrets. Each secret owns a QuickSave keyed by its
 * index, and doLoad loads it only once the secret is unlocked.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses
{
    /// <summary>
    /// Class holds information about secret maps and handles unlocking and loading secrets
    /// </summary>
    public class Secret
    {
        #region SHARED_SECRET_INFO
        /// <summary>
        /// Shared by all secrets and set by the first one constructed; later constructor arguments
        /// are ignored.
        /// </summary>
        protected static MidGame MidGameAccess = null;
        #endregion

        protected int indexNumber;
        protected string name = string.Empty;

        protected string description = string.Empty;

        private QuickSave secretSave = null;

        public int IndexNumber
        {
            get { return indexNumber; }
        }

        public QuickSave QuickSaveAccess
        {
            get { return secretSave; }
        }

        public bool isLocked
        {
            // Read live from the game's unlock array, so it changes as soon as unlockSecret
            // updates that array.
            get { return !MidGameAccess.secretsUnlocked[indexNumber]; }
        }

        #region STRING_NAMES
        public string Name
        {
            // Reads the names array on every call rather than returning the name field.
            get { return SecretsMenu.secretStrNames[indexNumber]; }
        }

        public string Description
        {
            get { return description; }
        }
        #endregion

        public Secret(int newIndexNumber, MidGame newMidGame)
        {
            indexNumber = newIndexNumber;

            name = SecretsMenu.secretStrNames[newIndexNumber];
            // Description is filled from the same names array entry as the name.
            description = SecretsMenu.secretStrNames[newIndexNumber];

            if (MidGameAccess == null)
                MidGameAccess = newMidGame;

            // the filename for the quicksave is a number
            secretSave = new QuickSave(newIndexNumber, QuickSave.SAVE_TYPE.SECRET);
        }

        public void unlock()
        {
            MidGameAccess.unlockSecret(IndexNumber);

            // Only these four secrets grant an achievement; any other index is just recorded as
            // unlocked.
            switch ((SecretsMenu.SECRETS)indexNumber)
            {
                case SecretsMenu.SECRETS.TEMPLETONS_STASH:
                    MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_TEMPLETONS_BUDDY);
                    break;
                case SecretsMenu.SECRETS.REDLIGHT_DISTRICT:
                    MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_RED_LIGHT_RENDEZVOUS);
                    break;
                case SecretsMenu.SECRETS.SKELETON_CLOSET:
                    MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_SKELETONS_IN_CLOSET);
                    break;
                case SecretsMenu.SECRETS.PARALLAX_MONUMENT:
                    MidGameAccess.unlockAchievement(DALSATIX.SteamFacade.ACH_INDEX.ACH_I_HEARD_YOU_LIKE_PARALLAX);
                    break;
            }
        }

        public void doLoad()
        {
            // A locked secret does nothing here, leaving the current game state unchanged.
            if (MidGameAccess.secretsUnlocked[indexNumber])
            {
                secretSave.load(MidGameAccess);
            }
        }
    }
}
