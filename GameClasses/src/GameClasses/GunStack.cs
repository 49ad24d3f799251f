/*
 * Keeps a fixed list of gun indices for a hero, with -1 marking an empty slot. Adding shifts later
 * entries right and reports what fell off the end, while removing shifts entries left and pads
 * with -1. After every change or load, activeNum is recounted as the number of non-empty slots, so
 * the one-argument add inserts right after the filled slots when they are packed from the front.
 * QuickSave and QuickLoad pass every slot in order through GameObj, and HasAmmo looks each held
 * index up in the hero's gunsPossible.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace GameClasses
{
    public class GunStack
    {
        /// <summary>
        /// Shared by every stack and read when each stack builds its array.
        /// </summary>
        public static int stackMax = 6;
        public int[] gunArray;
        public int activeNum = 0;
                //Constructor
        public GunStack()
        {
            activeNum = 0;
            gunArray = new int[stackMax];
            for (int i = 0; i < gunArray.Length; i++)
                gunArray[i] = -1;
        }        
        public GunStack Clone()
        {
            GunStack newStack = new GunStack();
            newStack.activeNum = this.activeNum ;
            // A fresh array keeps later changes to the clone from reaching the original.
            newStack.gunArray = new int[this.gunArray.Length];
            for (int i = 0; i < gunArray.Length; i++)
                newStack.gunArray[i] = gunArray[i];

            return newStack;
        }
        public void QuickSave(BinaryWriter fs)
        {
            for (int i = 0; i < gunArray.Length; i++)
            {
                GameObj.write(fs, gunArray[i]);
            }
        }
        public void QuickLoad(BinaryReader sr)
        {
            int val = 0;
            for (int i = 0; i < gunArray.Length; i++)
            {
                GameObj.read(sr, ref val);
                gunArray[i] = val;
            }
            // activeNum is not saved, so it is rebuilt from the loaded slots.
            activeNum = 0;
            for (int i = 0; i < stackMax; i++)
            {
                if (gunArray[i] != -1)
                    activeNum++;
            }
        }
        //Very basic
        public bool AddToGunStack(int gunPossibleIndex, ref int gunPossibleIndexRemoved)
        {
            return AddToGunStack(activeNum, gunPossibleIndex, ref gunPossibleIndexRemoved);
        }
        //Inserts at requested spot and does the overflow dance
        public bool AddToGunStack(int slotRequestedIndex, int gunPossibleIndex, ref int gunPossibleIndexRemoved)
        {
            if (slotRequestedIndex < stackMax)
            {
                // The last slot is reported even when it holds -1, so a caller gets -1 when
                // nothing was pushed out. Example: [3,7,-1,-1,-1,-1] with 5 inserted at 1 becomes
                // [3,5,7,-1,-1,-1] with -1 removed and activeNum 3.
                gunPossibleIndexRemoved = gunArray[stackMax - 1];
                //Really just replacing the new one with the old one, but the goal is blissful ignorance anyway                
                for (int i = stackMax - 1; i >= slotRequestedIndex; i--)
                    if (i - 1 >= 0)
                        gunArray[i] = gunArray[i - 1];                        
                gunArray[slotRequestedIndex] = gunPossibleIndex;
                activeNum = 0;
                for (int i = 0; i < stackMax; i++)
                {
                    if (gunArray[i] != -1)
                        activeNum++;
                }
                return true;
            }
            else return false;
        }
        public bool RemoveFromGunStack(int slotRequestedIndex, ref int gunPossibleIndexRemoved)
        {
            if (slotRequestedIndex < stackMax)
            {
                // Example: removing slot 0 from [3,5,7,-1,-1,-1] reports 3 and leaves
                // [5,7,-1,-1,-1,-1].
                gunPossibleIndexRemoved = gunArray[slotRequestedIndex];
                for (int i = slotRequestedIndex; i < stackMax - 1; i++)
                {
                    gunArray[i] = gunArray[i + 1];
                    gunArray[i + 1] = -1;
                }
                gunArray[stackMax - 1] = -1;
                activeNum = 0;
                for (int i = 0; i < stackMax; i++)
                {
                    if (gunArray[i] != -1)
                        activeNum++;
                }
                return true;
            }
            else return false;
        }        
        public bool HasAmmo(HeroObj hero)
        {
            bool foundOne = false;
            for (int i = 0; i < gunArray.Length; i++)
                if (gunArray[i] != -1)
                {
                    // Any held gun with a non-empty clip makes the result true; an empty stack
                    // gives false.
                    foundOne = foundOne | !hero.gunsPossible[gunArray[i]].Ammo.EmptyClip();
                }
            return foundOne;        
        }
    }
}
