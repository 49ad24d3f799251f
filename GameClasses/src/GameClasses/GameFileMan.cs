/*
 * Caches per-level assets (draw nodes, reference skeletons, gameplay data and animation clips) in
 * fixed arrays, each paired with a HashGroup that maps a partial path name to its array slot.
 * Every Load method looks the name up first. On a hit it returns the cached object, with draw
 * nodes returned as a fresh copy. On a miss it registers the name at the group's currentIndex,
 * fills that slot from the matching BigFile when one is loaded or else from a loose file, then
 * advances currentIndex. InterLevelReset swaps in empty tables, and the audio engine and banks are
 * created once and disposed on Destroy.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace GameClasses
{
    public class GameFileMan : FileMan
    {
        /// <summary>
        /// The hash maps a name to its slot and namesList records the name held in each slot; each
        /// successful new load writes both.
        /// </summary>
        private FileMan.HashGroup drawNodeHash;      //link between drawNode name and position in the array
        public FileMan.HashGroup refPoseHash;
        public FileMan.HashGroup gameplayHash;
        public FileMan.HashGroup animHash;

        public Microsoft.Xna.Framework.Audio.AudioEngine audioEngine = null;
        public Microsoft.Xna.Framework.Audio.WaveBank waveBank = null;
        public Microsoft.Xna.Framework.Audio.SoundBank soundBank = null;

        public BigFile bigFileDrawNodes = null;
        public BigFile bigFileAnims = null;
        public BigFile bigFileGameplayData = null;

        //anim and gameplay and drawNode
        //make sure to avoid loading the same thing twice
        public int drawNodeMax = 600;
        /// <summary>
        /// The max fields size these arrays only when InterLevelReset runs, so changing one takes
        /// effect at the next reset; each max also bounds currentIndex in its Load method.
        /// </summary>
        private ObjScene[] drawNodes = null;
        public int refPoseMax = 500;
        public Skeleton[] refPoses = null;
        public int gameplayMax = 500;
        public GameplayData[] gameplayDatas = null;
        public int animMax = 850;
        public AnimClip[] animClips = null;

        public GameFileMan(LowGame newGame, string startPath, bool usesContentMan)
            : base(newGame, startPath, usesContentMan)
        {
            // Runs the reset at construction so the tables exist before the first load; it
            // allocates nothing while game is null.
            InterLevelReset();
        }

        public override void Destroy()
        {
            drawNodeHash = null;
            drawNodes = null;
            refPoseHash = null;
            refPoses = null;
            gameplayHash = null;
            gameplayDatas = null;
            animHash = null;
            animClips = null;

            bigFileDrawNodes = null;
            bigFileAnims = null;
            bigFileGameplayData = null;

            // Cached references are dropped before the base teardown, and the audio objects are
            // disposed last.
            base.Destroy();

            DisposeAudio();
        }

        /// <summary>
        /// Fresh HashGroup objects replace the old ones, so names cached during the previous level
        /// are no longer found and are loaded again on request.
        /// </summary>
        public override void InterLevelReset()
        {
            if (game != null)
            {
                drawNodeHash = new HashGroup(drawNodeMax);
                drawNodes = new ObjScene[drawNodeHash.maxEntries];
                refPoseHash = new HashGroup(refPoseMax);
                refPoses = new Skeleton[refPoseHash.maxEntries];
                gameplayHash = new HashGroup(gameplayMax);
                gameplayDatas = new GameplayData[gameplayMax];
                animHash = new HashGroup(animMax);
                animClips = new AnimClip[animMax];

                base.InterLevelReset();

            }
        }

        /// <summary>
        /// The banks are disposed before the engine they were created with, the reverse of
        /// LoadAudio's order. Each field is nulled so a later LoadAudio builds them again.
        /// </summary>
        private void DisposeAudio()
        {
            if (soundBank != null)
            {
                soundBank.Dispose();
                soundBank = null;
            }

            if (waveBank != null)
            {
                waveBank.Dispose();
                waveBank = null;
            }

            if (audioEngine != null)
            {
                audioEngine.Dispose();
                audioEngine = null;
            }
        }

        public void LoadAudio(string xgsFileName, string xwbFileName, string xsbFileName)
        {
            // Only the first call loads; while the engine exists, later calls do nothing, even
            // with different file names. GC memory is printed before and after the load.
            if (audioEngine == null)
            {
                Console.WriteLine("Audio loading. GCMem: " + GC.GetTotalMemory(false).ToString() + "\n");
                audioEngine = new Microsoft.Xna.Framework.Audio.AudioEngine(filePathStartAudio + xgsFileName);
                waveBank = new Microsoft.Xna.Framework.Audio.WaveBank(audioEngine, filePathStartAudio + xwbFileName);
                soundBank = new Microsoft.Xna.Framework.Audio.SoundBank(audioEngine, filePathStartAudio + xsbFileName);

                Console.WriteLine("Audio finished loading. GCMem: " + GC.GetTotalMemory(false).ToString() + "\n");
            }
        }

        public void LoadBigFiles(ContentManager contentMan)
        {
            // folderNameStatic is set just before each content load, so each BigFile load sees its
            // own folder value.
            FileMan.folderNameStatic = FileMan.DrawNodeFolder;
            bigFileDrawNodes = contentMan.Load<BigFile>(BigFile.drawNodeFileName);

            FileMan.folderNameStatic = FileMan.AnimFolder;
            bigFileAnims = contentMan.Load<BigFile>(BigFile.animFileName);

            FileMan.folderNameStatic = FileMan.GameplayFolder;
            bigFileGameplayData = contentMan.Load<BigFile>(BigFile.gameplayFileName);
        }

        /// <summary>
        /// Returns a new ObjScene on both a hit and a fresh load, or null when the table is full.
        /// </summary>
        public ObjScene LoadDrawNode(MidGame midGame, string partialPathName, ContentManager contentMan, int newThreadIndex)
        {
            string fileName = GetFullNodeFileName(partialPathName);
            // A hit returns a copy made by ObjScene.Copy, so each caller gets its own scene while
            // the cached one stays in drawNodes as the template.
            int drawNodeIndex = drawNodeHash.table.FindIndex(partialPathName);
            string consoleString = "Load DrawNode: " + partialPathName + ". ";

            if (drawNodeIndex > -1)
            {
                if (printLoads && printRepeatLoads)
                {
                    consoleString = consoleString + foundIndexStr + drawNodeIndex + gcMemStr + GC.GetTotalMemory(false);
                    Console.WriteLine(consoleString);
                }
                ObjScene copyScene = new ObjScene((LowGame)midGame, "drawNode");
                copyScene.Copy(drawNodes[drawNodeIndex], contentMan, newThreadIndex);
                return copyScene;
            }
            else if (drawNodeHash.currentIndex < drawNodeMax)
            {
                // The name is registered and the slot taken before any bytes are read, whichever
                // source then fills it.
                drawNodeHash.table.AddIndex(partialPathName, drawNodeHash.currentIndex);

                int currentDrawNodeIndex = drawNodeHash.currentIndex;

                if (bigFileDrawNodes != null)
                {
                    // With a draw-node BigFile loaded, the node comes from that archive's byte
                    // array; the loose-file path below is used only when none has been loaded.
                    if (BigFile.LoadWrap(bigFileDrawNodes, partialPathName))
                    {
                        drawNodes[currentDrawNodeIndex] = new ObjScene((LowGame)midGame, "drawNode");
                        drawNodes[currentDrawNodeIndex].Load(bigFileDrawNodes.byteArray, contentMan);
                    }
                }
                else
                {
                    ASSERT(File.Exists(fileName), "drawnode: " + fileName + " does not exist.");

                    drawNodes[currentDrawNodeIndex] = new ObjScene((LowGame)midGame, "drawNode");
                    FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    BinaryReader sr = new BinaryReader(fs);

                    // The whole file is read into midGame's draw-node byte array and parsed from
                    // it, and the reader is closed only after parsing.
                    ByteCounter.ReadByteArray(midGame.GetDrawNodeByteArray(), sr, fileName);

                    drawNodes[currentDrawNodeIndex].Load(midGame.GetDrawNodeByteArray(), null);
                    sr.Close();
                }

                drawNodeHash.namesList[currentDrawNodeIndex] = partialPathName;

                drawNodeHash.currentIndex++;
                // The check runs after incrementing, so it fails as soon as the last slot is
                // filled: with drawNodeMax 600, storing into slot 599 makes currentIndex 600.
                // Further new names then take the no-space branch and get null.
                ASSERT(drawNodeHash.currentIndex < drawNodeMax, "Allocate more drawNode space in FileMan.");

                if (printLoads)
                {
                    consoleString = consoleString + newIndexStr + currentDrawNodeIndex + gcMemStr + GC.GetTotalMemory(false);
                    Console.WriteLine(consoleString);
                }

                ObjScene copyScene = new ObjScene((LowGame)midGame, "drawNode");
                copyScene.Copy(drawNodes[currentDrawNodeIndex], contentMan, newThreadIndex);
                return copyScene;
            }
            else
            {
                // With every slot used, a new name is not loaded and the caller receives null.
                Console.WriteLine("Unable to load drawNode " + partialPathName + ". No more space.");
                return null;
            }
        }

        /// <summary>
        /// Clears the slot and its hash entry but leaves currentIndex and namesList unchanged, so
        /// the slot is not reused and a later load of the same name takes a new slot.
        /// </summary>
        public void RemoveRefPose(string partialPathName)
        {
            int refPoseIndex = refPoseHash.table.FindIndex(partialPathName);
            if (refPoseIndex > -1)
            {
                refPoses[refPoseIndex] = null;
                refPoseHash.table.RemoveIndex(partialPathName, refPoseIndex);
            }
        }

        public Skeleton LoadRefPose(string partialPathName)
        {
            string fileName = GetFullNodeFileName(partialPathName);
            int refPoseIndex = refPoseHash.table.FindIndex(partialPathName);
            string consoleString = "Load Reference Pose: " + partialPathName + ". ";

            // Unlike draw nodes, a cached reference pose is returned as the same Skeleton object
            // to every caller.
            if (refPoseIndex > -1)
            {
                if (printLoads && printRepeatLoads)
                {
                    consoleString = consoleString + foundIndexStr + refPoseIndex + gcMemStr + GC.GetTotalMemory(false);
                    Console.WriteLine(consoleString);
                }
                return refPoses[refPoseIndex];
            }
            else if (refPoseHash.currentIndex < refPoseMax)
            {
                // Reference poses are read only from loose files; no BigFile is consulted here.
                ASSERT(File.Exists(fileName), "refPose: " + fileName + " does not exist.");

                refPoseHash.table.AddIndex(partialPathName, refPoseHash.currentIndex);

                int currentRefPoseIndex = refPoseHash.currentIndex;

                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader sr = new BinaryReader(fs);
                ByteCounter.ReadByteArray(ObjScene.publicGame.GetSkelByteArray(), sr, fileName);

                float filePos = 0;
                int vertChunkIndex = 0;
                CamInfo info = new CamInfo();
                // LoadHeader advances filePos by reference to where the skeleton data begins, and
                // Skeleton.Load starts reading there; the header's other outputs are discarded.
                ObjScene.LoadHeader(ObjScene.publicGame.GetSkelByteArray(), ref filePos, ref vertChunkIndex, ref info, null, false);

                refPoses[currentRefPoseIndex] = new Skeleton("refPose");
                refPoses[currentRefPoseIndex].Load(ObjScene.publicGame.GetSkelByteArray(), filePos, null);
                refPoses[currentRefPoseIndex].MakeJointStartCopy();
                sr.Close();

                refPoseHash.namesList[currentRefPoseIndex] = partialPathName;

                refPoseHash.currentIndex++;
                // This uses the same post-increment check as for draw nodes: with refPoseMax 500
                // it fails once slot 499 is filled.
                ASSERT(refPoseHash.currentIndex < refPoseMax, "Allocate more refPose space in FileMan.");
                if (printLoads)
                {
                    consoleString = consoleString + newIndexStr + currentRefPoseIndex + gcMemStr + GC.GetTotalMemory(false);
                    Console.WriteLine(consoleString);
                }
                return refPoses[currentRefPoseIndex];
            }
            else
            {
                Console.WriteLine("Unable to load texture " + partialPathName + noMoreSpaceStr);
                return null;
            }

        }

        /// <summary>
        /// Returns the cached GameplayData for a known name, loading it first on a miss, or null
        /// when the table is full.
        /// </summary>
        public GameplayData LoadGameplayData(string partialPathName, ContentManager contentMan)
        {
            string fileName = GetFullGameplayFileName(partialPathName);
            int gameplayIndex = gameplayHash.table.FindIndex(partialPathName);
            string consoleString = "Load Gameplay: " + partialPathName + ". ";

            // A hit returns the cached instance itself, shared by all callers.
            if (gameplayIndex > -1)
            {
                if (printLoads && printRepeatLoads)
                {
                    consoleString = consoleString + foundIndexStr + gameplayIndex + gcMemStr + GC.GetTotalMemory(false);
                    Console.WriteLine(consoleString);
                }
                return gameplayDatas[gameplayIndex];
            }
            else if (gameplayHash.currentIndex < gameplayMax)
            {
                gameplayHash.table.AddIndex(partialPathName, gameplayHash.currentIndex);

                int currentGameplayIndex = gameplayHash.currentIndex;

                // As with draw nodes, the BigFile takes priority, and loose files are read only
                // when no gameplay BigFile is loaded.
                if (bigFileGameplayData != null)
                {
                    if (BigFile.LoadWrap(bigFileGameplayData, partialPathName))
                    {
                        gameplayDatas[currentGameplayIndex] = new GameplayData();
                        gameplayDatas[currentGameplayIndex].Load(bigFileGameplayData.byteArray, contentMan);
                    }
                }
                else
                {
                    ASSERT(File.Exists(fileName), "gameplay: " + fileName + " does not exist.");

                    FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    BinaryReader sr = new BinaryReader(fs);

                    ByteCounter.ReadByteArray(ObjScene.publicGame.GetGameplayByteArray(), sr, fileName);

                    gameplayDatas[currentGameplayIndex] = new GameplayData();
                    gameplayDatas[currentGameplayIndex].Load(ObjScene.publicGame.GetGameplayByteArray(), null);
                    sr.Close();
                }
                gameplayHash.namesList[currentGameplayIndex] = partialPathName;

                gameplayHash.currentIndex++;
                ASSERT(gameplayHash.currentIndex < gameplayMax, "Allocate more gameplayData space in FileMan.");
                if (printLoads)
                {
                    consoleString = consoleString + newIndexStr + currentGameplayIndex + gcMemStr + GC.GetTotalMemory(false);
                    Console.WriteLine(consoleString);
                }
                return gameplayDatas[currentGameplayIndex];
            }
            else
            {
                Console.WriteLine("Unable to load gameplay " + partialPathName + noMoreSpaceStr);
                return null;
            }
        }

        /// <summary>
        /// As in RemoveRefPose, the slot is cleared and unhashed but not reused.
        /// </summary>
        public void RemoveAnimation(string partialPathName)
        {
            int animClipIndex = animHash.table.FindIndex(partialPathName);
            if (animClipIndex > -1)
            {
                animClips[animClipIndex] = null;
                animHash.table.RemoveIndex(partialPathName, animClipIndex);
            }
        }

        static string noAnimText = "no Anim";

        public AnimClip LoadAnimation(string partialPathName, int animIndex, GameObj gameObj, ContentManager contentMan)
        {
            // The "no Anim" marker name returns null before any lookup, path building or load.
            if (partialPathName == noAnimText)
                return null;

            string fileName = GetFullAnimFileName(partialPathName);

            int animClipIndex = animHash.table.FindIndex(partialPathName);
            string consoleString = "Load Animation: " + partialPathName + ", index " + animIndex.ToString() + ". ";

            if (animClipIndex > -1)
            {
                if (printLoads && printRepeatLoads)
                {
                    consoleString = consoleString + foundIndexStr + animClipIndex + gcMemStr + GC.GetTotalMemory(false);
                    Console.WriteLine(consoleString);
                }

                // The clip is shared but each object has its own skeleton, so a hit still connects
                // this object's skeleton to the clip's channels. The clip keeps the animIndex it
                // was first created with, whatever index this caller passes.
                gameObj.DrawNode.Skel.ConnectToRefChannels(gameObj.RefPose, animClips[animClipIndex].ChannelList);
                gameObj.DrawNode.Skel.CopyZeroSkel(); //do this after connecting this time

                return animClips[animClipIndex];
            }
            else if (animHash.currentIndex < animMax)
            {
                animHash.table.AddIndex(partialPathName, animHash.currentIndex);

                int currentAnimIndex = animHash.currentIndex;
                // The channel tree is built from this object's RefPose, and the skeleton is
                // connected before loading because Load is given gameObj.DrawNode.Skel; the
                // calling object therefore needs both a RefPose and a DrawNode with a skeleton.
                animClips[currentAnimIndex] = new AnimClip(animIndex);
                animClips[currentAnimIndex].BuildTree(gameObj.RefPose, animClips[currentAnimIndex].ChannelList);
                gameObj.DrawNode.Skel.ConnectToRefChannels(gameObj.RefPose, animClips[currentAnimIndex].ChannelList);
                gameObj.DrawNode.Skel.CopyZeroSkel();

                if (bigFileAnims != null)
                {
                    if (BigFile.LoadWrap(bigFileAnims, partialPathName))
                    {
                        animClips[currentAnimIndex].LoadHeader(bigFileAnims.byteArray);
                        animClips[currentAnimIndex].Load(bigFileAnims.byteArray, gameObj.DrawNode.Skel, null);
                    }
                }
                else
                {
                    ASSERT(File.Exists(fileName), "anim: " + fileName + " does not exist.");

                    FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    BinaryReader sr = new BinaryReader(fs);

                    ByteCounter.ReadByteArray(ObjScene.publicGame.GetAnimByteArray(), sr, fileName);

                    animClips[currentAnimIndex].LoadHeader(ObjScene.publicGame.GetAnimByteArray());
                    animClips[currentAnimIndex].Load(ObjScene.publicGame.GetAnimByteArray(), gameObj.DrawNode.Skel, null);
                    sr.Close();
                }

                // Frame bounds are normalised once after loading, whichever source supplied the
                // data, so later hits return the already-normalised clip.
                animClips[currentAnimIndex].NormalizeFrameBounds();

                animHash.namesList[currentAnimIndex] = partialPathName;

                animHash.currentIndex++;
                ASSERT(animHash.currentIndex < animMax, "Allocate more animation space in FileMan.");
                if (printLoads)
                {
                    consoleString = consoleString + newIndexStr + currentAnimIndex + gcMemStr + GC.GetTotalMemory(false);
                    Console.WriteLine(consoleString);
                }
                return animClips[currentAnimIndex];
            }
            else
            {
                // When every animation slot is used, the caller receives null instead of a clip.
                Console.WriteLine("Unable to load animation " + partialPathName + noMoreSpaceStr);
                return null;
            }
        }

    }
}
