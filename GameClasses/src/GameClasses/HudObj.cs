/*
 * Runs the in-game heads-up display and the on-screen dialogue for cutscenes. One instance is
 * spawned through SpawnStatic and kept in staticHud until LevelDestroy clears it. A conversation
 * starts when SetTalkingWhole picks an entry from talkingParts. Update then waits for the frame
 * animation, advances one line per button prompt, drives the head boxes and movie actors, and
 * closes the frames after the last line. DrawDirect draws either that cutscene overlay or the
 * gameplay HUD (health, armor, boss bar, gun ammo icons, timed messages, achievement banner), then
 * the full-screen fade. Message text can hold bracketed tokens such as [YY], which
 * StrButtonReplace swaps for player 0's bound button or key name.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

//---------
//Levedit Stuff
//---------


namespace GameClasses
{
    /// <summary>
    /// A level-editor-visible HUD object with collision off; it updates and draws its frames, head
    /// boxes, fade box, challenge HUD and death cover itself rather than leaving them to the level
    /// lists.
    /// </summary>
    [LevEditClass()]
	public class HudObj : GameObj
	{
        /// <summary>
        /// Cast to int, these values index headBox and the three-sound groups in headTalkSounds
        /// (SAM 0, NETTY 1, GENERAL 2); BLANK is 3, and PostLoad never fills headBox[3], so a BLANK
        /// line animates no head.
        /// </summary>
        public enum HEAD_TYPE { SAM, NETTY, GENERAL, BLANK }
        public enum ANIM_FRAMES { OFF, ON, ON_NO_DIALOG, DIALOG_ONLY }

        public enum HEAD_MOOD { NORMAL, HURT, ANGRY, SAD, CONFUSED, LAUGHING, HAPPY }

        /// <summary>
        /// Set by SetTalkingWhole and read by PlayActorAnims; Update calls ForceFadeOut on it and
        /// drops it when a conversation ends, and LevelDestroy clears it.
        /// </summary>
        private MovieDirectorVolume movieDirector = null;

        /// <summary>
        /// Scale of the random HUD shake offset; ShakePosMake multiplies it by a 0..1 fraction of
        /// the hurt window, so the offset length is at most this many units.
        /// </summary>
        private static float hudShakePos = 10.0f;

        //Time after save game key where the "quicksaving" message comes up
        float quickSaveTime = 1000.0f;
        /// <summary>
        /// Set to quickSaveTime by DoQuickSaveMessage and counted down in Update by the unmodified
        /// frame step until it reaches zero or below.
        /// </summary>
        float quickSaveTimer = 0.0f;
        /// <summary>
        /// One shared backing box for HUD messages, the achievement banner and DrawTextBox; each
        /// caller sets Offset, width and Alpha before drawing, so nothing carries over between
        /// draws.
        /// </summary>
        public TextBoxSprite textBox = null;


        /// <summary>
        /// How long, in milliseconds, a HUD message holds at full strength before its fade-out
        /// starts.
        /// </summary>
        float messageTime = 2000.0f;
        /// <summary>
        /// Reset to messageTime by every DoHUDMessage call; when Update takes it to zero or below
        /// it starts the fade-out by loading messageSwitchTimer with fadeOutTime.
        /// </summary>
        float messageTimer = 0.0f;
        /// <summary>
        /// True after DoMovieMessage; such a message counts down with the unmodified step, is drawn
        /// at half the viewport height and is drawn again after the fade screen so it shows over
        /// it.
        /// </summary>
        bool movieMessage = false;
        //----
        //timer for slide in
        float scaleInTime = 300.0f;
        /// <summary>
        /// Length, in milliseconds, of the fade-out that DrawHudMessage applies once messageTimer
        /// has run out.
        /// </summary>
        float fadeOutTime = 300.0f;
        /// <summary>
        /// Drives both transitions: scaleInTime when the text changes and fadeOutTime when the hold
        /// ends. Update lowers it every frame with no floor, so any value at or below zero means no
        /// transition is running.
        /// </summary>
        float messageSwitchTimer = 0.0f;

        //simple one for the scale method
        int messageIndex = 0;

        //--------
        //talking head stuff
        TalkingWhole[] talkingParts = new TalkingWhole[]
        {
            new TalkingWhole(new TalkingBit[]//0, level intros
            {
                new TalkingBit(HEAD_TYPE.SAM, 3, 3, CutsceneString.IntroLevel1_Sam01),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.IntroLevel1_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, 2, 4, CutsceneString.IntroLevel1_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.IntroLevel1_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, 2, 4, CutsceneString.IntroLevel1_Sam2),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.IntroLevel1_Trix3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.IntroLevel1_Trix4),
            }),

            new TalkingWhole(new TalkingBit[]//1, enemy spawn before tutmoor death (moved)
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.TutEnemySpawn_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.TutEnemySpawn_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.TutEnemySpawn_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.TutEnemySpawn_Sam2)
            }),

            new TalkingWhole(new TalkingBit[]//2, first door
            {
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.FirstDoor_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.FirstDoor_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, 2, 4, CutsceneString.FirstDoor_Sam2)
            }),

            new TalkingWhole(new TalkingBit[]//3, TherizdonFirst
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.TherizFirst_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.TherizFirst_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.TherizFirst_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.TherizFirst_Sam2),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.TherizFirst_Trix3),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.TherizFirst_Sam3)
            }),

            new TalkingWhole(new TalkingBit[]//4, TherixdonSecond
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.TherizSecond_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.TherizSecond_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.TherizSecond_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.TherizSecond_Sam2)
            }),

            new TalkingWhole(new TalkingBit[]//5, TherixdornThird
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.TherizThird_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.TherizThird_Sam1)
            }),

             new TalkingWhole(new TalkingBit[]//6, Dino Dead, street
            {
                //dinos running toward you, amble in front of you, you kill them.

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.IntroDino_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.IntroDino_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.IntroDino_Sam2),
                
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.IntroDino_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.IntroDino_Sam3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.IntroDino_Trix3),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.IntroDino_Sam4),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.IntroDino_Trix4)
            }),

            new TalkingWhole(new TalkingBit[]//7, chimp boss dead (left in for rerecording)
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.ChimpBoss_Trix2),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.ChimpBoss_Trix3),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.ChimpBoss_Sam2)
            }),

            new TalkingWhole(new TalkingBit[]//8, Level 2 intro
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Level2_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Level2_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Level2_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Level2_Sam2),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Level2_Trix3),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Level2_Sam3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Level2_Trix4),
            }),

            new TalkingWhole(new TalkingBit[]//9, Level 3 intro
            {
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Level3_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Level3_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Level3_Sam2)
            }),

            new TalkingWhole(new TalkingBit[]//10, General1, opening, unclean, Enemies Beheaded
            {
                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen1_Behead1),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "BeheadedSight", CutsceneString.Gen1_Behead2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen1_Behead3),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER1, "BeheadedSight", CutsceneString.Gen1_Behead4),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen1_Behead5),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER2, "BeheadedSight", CutsceneString.Gen1_Behead6),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen1_Behead7),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER3, "BeheadedSight", CutsceneString.Gen1_Behead8),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen1_Behead9),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen1_Behead10),
                
                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen1_Behead11),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER1, "BeheadedWound", CutsceneString.Gen1_Behead12),

                new TalkingBit(HEAD_TYPE.GENERAL, 0, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen1_Behead13)
            }),

            new TalkingWhole(new TalkingBit[]//11, General2, Kamikaze enemies
            {
                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen2_Kami1),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER1, "BeheadedSight", CutsceneString.Gen2_Kami2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen2_Kami3),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER1, "BeheadedSight", CutsceneString.Gen2_Kami4),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen2_Kami5a),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen2_Kami5b),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER1, "BeheadedSight", CutsceneString.Gen2_Kami6),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen2_Kami7),
                
                new TalkingBit(HEAD_TYPE.BLANK, 2, MovieDirectorVolume.ACTORS.OTHER1, "AttackKamikazeNoLoop", CutsceneString.Gen2_Kami8),

                new TalkingBit(HEAD_TYPE.GENERAL, 2, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen2_Kami9)
            }),

            new TalkingWhole(new TalkingBit[]//12, General3, Femikaze Enemies
            {
                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen3_Femi1),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER1, "AttackFemikazeNoLoop", CutsceneString.Gen3_Femi2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen3_Femi3),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.OTHER1, "AttackFemikazeNoLoop", CutsceneString.Gen3_Femi4),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen3_Femi5),

                new TalkingBit(HEAD_TYPE.BLANK, 2, MovieDirectorVolume.ACTORS.OTHER1, "AttackFemikazeNoLoop", CutsceneString.Gen3_Femi6),

                new TalkingBit(HEAD_TYPE.GENERAL, 2, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen3_Femi7)
            }),

             new TalkingWhole(new TalkingBit[]//13, General4, Gnaar enemies
            {
                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen4_Gnaar1),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "GnaarSight", CutsceneString.Gen4_Gnaar2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen4_Gnaar3),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "GnaarSight", CutsceneString.Gen4_Gnaar2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen4_Gnaar4),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "GnaarSight", CutsceneString.Gen4_Gnaar2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen4_Gnaar5),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen4_Gnaar6),
                
                new TalkingBit(HEAD_TYPE.BLANK, 2, MovieDirectorVolume.ACTORS.OTHER1, "GnaarMumble", CutsceneString.Gen4_Gnaar8),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen4_Gnaar7)
            }),

             new TalkingWhole(new TalkingBit[]//14, General5, Obbedex enemies
            {
                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen5_Obbedex1),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "ObbedexCheer", CutsceneString.Gen5_Obbedex2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen5_Obbedex3),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "ObbedexCheer", CutsceneString.Gen5_Obbedex2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen5_Obbedex4),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "ObbedexCheer", CutsceneString.Gen5_Obbedex2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen5_Obbedex5a),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen5_Obbedex5b),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "ObbedexCheerLong", CutsceneString.Gen5_Obbedex6),
     
                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen5_Obbedex7)
            }),

            new TalkingWhole(new TalkingBit[]//15, General6, level 3 crushed
            {
                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen6_Chimp1),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen6_Chimp2),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen6_Chimp3),

                new TalkingBit(HEAD_TYPE.BLANK, 1, MovieDirectorVolume.ACTORS.ALL_ENEMIES, "Monkeytaunt", CutsceneString.Gen6_Chimp4),

                new TalkingBit(HEAD_TYPE.GENERAL, 1, MovieDirectorVolume.ACTORS.GENERAL, CutsceneString.Gen6_Chimp5)
            }),

             new TalkingWhole(new TalkingBit[]//16, Boss1 chim  dead
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Boss1Dead_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Boss1Dead_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Boss1Dead_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Boss1Dead_Sam2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Boss1Dead_Sam3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Boss1Dead_Trix3),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Boss1Dead_Sam4),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Boss1Dead_Sam5),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Boss1Dead_Trix4)
            }),

            new TalkingWhole(new TalkingBit[]//17, Shemech dead, Look out
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.ShemechDead_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.ShemechDead_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.ShemechDead_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.ShemechDead_Sam2),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.ShemechDead_Trix3),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.ShemechDead_Sam3)
            }),

            new TalkingWhole(new TalkingBit[]//18, volcano cutscene, Pomp intro
            {
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.PompIntro_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.PompIntro_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.PompIntro_Sam2),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.PompIntro_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.PompIntro_Sam3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.PompIntro_Trix3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.PompIntro_Trix4),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.PompIntro_Sam4),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.PompIntro_Trix5),
            }),

            new TalkingWhole(new TalkingBit[]//19, ManyRats's intro, after general
            {
                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.Vol1_Gen1),

                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.Vol1_Gen2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Vol1_Sam1),

                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.Vol1_Gen3),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Vol1_Sam2),

                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.Vol1_Gen4),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Vol1_Trix1),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Vol1_Sam3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Vol1_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Vol1_Sam4),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Vol1_Trix3),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Vol1_Sam5)
            }),

             new TalkingWhole(new TalkingBit[]//20, General Boss is badass
            {
                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.GenBoss_Gen1),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GenBoss_Sam1),
                
                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.GenBoss_Gen2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GenBoss_Sam2),
                
                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.GenBoss_Gen3),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GenBoss_Sam3),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GenBoss_Sam4),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GenBoss_Sam5),

                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.GenBoss_Gen4),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GenBoss_Sam6)
            }),

             new TalkingWhole(new TalkingBit[]//21, Gen is dead.
            {
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GenDead_Sam1),
                
                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.GenDead_Gen1),
                
                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.GenDead_Gen2),

                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.GenDead_Gen3),

                new TalkingBit(HEAD_TYPE.GENERAL, CutsceneString.GenDead_Gen4)
            }),

            new TalkingWhole(new TalkingBit[]//22, NextHen's intro
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Volcano2_Trix1),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Volcano2_Sam1),
                
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Volcano2_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Volcano2_Sam2),
                
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Volcano2_Trix3),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Volcano2_Sam3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Volcano2_Trix4),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Volcano2_Sam4),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Volcano2_Trix5),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.Volcano2_Sam5),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.Volcano2_Trix6)
            }),

             new TalkingWhole(new TalkingBit[]//23, Spongue + ye olde are down
            {
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.HamBoss_Sam1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.HamBoss_Trix1),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.HamBoss_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.HamBoss_Sam2),
                
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.HamBoss_Trix3),
                
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.HamBoss_Trix4),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.HamBoss_Sam3),

                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.HamBoss_Trix5),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.HamBoss_Sam4)
            }),

            new TalkingWhole(new TalkingBit[]//24, End game
            {
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.GameEnd_Trix1),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GameEnd_Sam1),
                
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.GameEnd_Trix2),

                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GameEnd_Sam2),
                
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.GameEnd_Trix3),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GameEnd_Sam3),
                
                new TalkingBit(HEAD_TYPE.NETTY, CutsceneString.GameEnd_Trix4),
                
                new TalkingBit(HEAD_TYPE.SAM, CutsceneString.GameEnd_Sam4)
            })
        };

        /// <summary>
        /// Index into talkingParts for the current conversation; -1 is the "no dialogue" request,
        /// which SetTalkingWhole turns into frames without text and Update then ends.
        /// </summary>
        int talkingWholeIndex = 0;
        /// <summary>
        /// True while a conversation, or the -1 no-dialogue request, is running; DrawDirect uses it
        /// to pick the cutscene overlay over the gameplay HUD.
        /// </summary>
        bool talkingWholeActive = false;

        /// <summary>
        /// Writes the index with no range check; a value outside talkingParts throws
        /// IndexOutOfRangeException the next time Update or DrawDirect reads the conversation while
        /// the frames are on.
        /// </summary>
        public int TalkingWholeIndex
        {
            get { return talkingWholeIndex; }
            set {  talkingWholeIndex = value; }
        }
        
        /// <summary>
        /// Any assignment, true or false, also forces the frames to OFF if they are not, which
        /// replays frame animation 0 and resets stateFrameTime through the StateFrames setter.
        /// </summary>
        public bool TalkingWholeActive
        {
            get { return talkingWholeActive; }
            set 
            { 
                // The field is written before the frames change, so code that reads
                // talkingWholeActive during the state change already sees the new value.
                talkingWholeActive = value;

                if (stateFrames != STATES_FRAMES.OFF)
                {
                    StateFrames = STATES_FRAMES.OFF;
                }
            }
        }

        /// <summary>
        /// Position of the shown line inside talkingParts[talkingWholeIndex].bits; SetTalkingWhole
        /// resets it to 0 and Update raises it by one per accepted prompt.
        /// </summary>
        int talkingBitIndex = 0;
        /// <summary>
        /// Counts down from bitTimeStart + bitTimeEnd (6800 ms) for each line; above bitTimeEnd the
        /// text is still fading in, and below a length-based mark the speaker's mouth stops.
        /// </summary>
        float talkingBitTimer = 0.0f;

        public int TalkingBitIndex
        {
            get { return talkingBitIndex; }
        }

        /// <summary>
        /// Fade-in span for each dialogue line. A line cannot be skipped until talkingBitTimer has
        /// fallen by this much, from 6800 to 6000.
        /// </summary>
        static float bitTimeStart = 800.0f;
        /// <summary>
        /// Base for the mouth-stop mark (bitTimeEnd minus 50 ms per character) and the timer value
        /// below which a prompt may advance the line.
        /// </summary>
        static float bitTimeEnd = 6000.0f;

        /// <summary>
        /// Set whenever the prompt is not held; Update advances a line only if this is true and
        /// then clears it, so holding the button advances one line, not one per frame.
        /// </summary>
        bool releasedPrompt = false;

        public static string quickSaveStr = GameClasses.StringsMore.QuickSaving;
        public static string autoSaveStr = GameClasses.StringsMore.AutoSaving;
        
        static Vector2 textScale = new Vector2(1.0f, 1.0f);

        /// <summary>
        /// Screen position of the "proceed" prompt; DrawDirect recomputes it each frame from the
        /// viewport width and viewHeightAdd.
        /// </summary>
        public static Vector2 proceedStrOfs = new Vector2(300.0f, 300.0f);
        
        //--------
        STATES_FRAMES stateFrames = STATES_FRAMES.OFF;//current anim state
        
        /// <summary>
        /// Milliseconds spent in the current frame state; the StateFrames setter zeroes it, Update
        /// adds the unmodified step, and lines are only updated and drawn once it exceeds
        /// stateFrameTimeDone.
        /// </summary>
        float stateFrameTime = 0.0f;//time we are in our current anim state
        /// <summary>
        /// Playback speed passed to every movieFrames.PlayAnim call.
        /// </summary>
        static float framesPlaySpeed = 1.0f;//speed for all things movie frames
        
        /// <summary>
        /// 500 ms gate before heads and text show in an ON state; it is also the blend time the
        /// StateFrames setter passes when switching the frames to animations 1 and 2.
        /// </summary>
        static float stateFrameTimeDone = (500.0f);//the time it takes to get to "on" state, in which the text boxes come in.

        /// <summary>
        /// Copy of the last value given to FadeAlpha; the getter reads fadeScreenBox.Alpha instead.
        /// </summary>
        float fadeAlpha = 1.0f;//alpha for heroObj fades, etc
        //--------
        //hud elements
        private GameObj movieFrames;

        /// <summary>
        /// Full-screen cover drawn last in DrawDirect; PostLoad starts it at alpha 1, so the screen
        /// stays covered until Update clears it on first start.
        /// </summary>
        private FadeScreenBox fadeScreenBox;

        /// <summary>
        /// HUD textures loaded in PostLoad; DrawDirect uses them in the gameplay branch and assumes
        /// PostLoad has run.
        /// </summary>
        Texture2D bossHealthBack, bossHealthBar, hudSpriteNumbers, hudSpriteBars,
            playerHealthBar, playerArmorBar, hudTreasureBox,
            skullIcon;

        /// <summary>
        /// One-shot flag so the first-start fade clear in Update runs once.
        /// </summary>
        bool firstStartCleared = false;

        /// <summary>
        /// Damage-colored screen edge, updated every frame and drawn first in DrawDirect so the HUD
        /// and overlays sit above it.
        /// </summary>
        public ScreenFuzz damageEdge;

        public static Color hurtColor = Color.DarkRed;//color to draw for damage
        public static Color loveColor = new Color(1.0f, 0.0f, 0.8f);

        /// <summary>
        /// Eight ammo icon slots. Slot i shows the gun from heroObj.GetGunPossibleIndex(i), and
        /// only collected guns are drawn.
        /// </summary>
        public GSGunIconBoxHud[] gunAmmos;

        /// <summary>
        /// Screen offset for head box 0; every other non-null head box uses headBoxRightPos.
        /// </summary>
        public static Vector2 headBoxLeftPos = new Vector2(-300.0f, 115.0f);//leftside talking head pictures appear
        public static Vector2 headBoxRightPos = new Vector2(300.0f, 115.0f);//rightside talking head pictures appear
        /// <summary>
        /// Added to the text position for GENERAL and NETTY lines; SAM lines get no offset.
        /// </summary>
        public static Vector2 headBoxRightTextPosAdd = new Vector2(-150.0f, 0.0f);//points added to text box if dude's on right
        /// <summary>
        /// Used, instead of headBoxRightTextPosAdd, for lines whose speaker is none of the three
        /// heads, such as BLANK.
        /// </summary>
        static Vector2 headBoxEnemyPosAdd = new Vector2(-150.0f, 50.0f);//points added to text box if dude's on right

        /// <summary>
        /// Base screen position for dialogue text; a per-speaker offset is added in DrawDirect.
        /// </summary>
        public static Vector2 headTextPos = new Vector2(350.0f, 00.0f);//text box for dudes talking, to be incremented by letter size when doing anything
        /// <summary>
        /// Head box scale before division by camera zoom.
        /// </summary>
        public static float headBoxScale = 0.8f;//scale of the 2 boxes, change to resize

        /// <summary>
        /// Four slots indexed by HEAD_TYPE; PostLoad fills 0 to 2 and leaves 3 null, and every loop
        /// over it skips null slots.
        /// </summary>
        private TalkingHeadBox[] headBox = null;//heads

        public static Vector2 headPosition = new Vector2(250.0f, 200.0f);//center of those 2 boxes in original size

        /// <summary>
        /// Speed passed to head box talk and idle animations.
        /// </summary>
        public static float talkPlaySpeed = 1.0f;//speed at which the dudes move their mouth

        /// <summary>
        /// Achievement index for the current banner, or -1 for a golden gun unlock. At 0 or above,
        /// the banner gets the unlock prefix and DrawAchMessage draws that achievement's icon.
        /// </summary>
        private int achUnlockIndex = 0;

        /// <summary>
        /// Vertical shift for viewports taller than the default; UpdateViewAdd recomputes it every
        /// DrawDirect call, so this start value only matters before the first draw.
        /// </summary>
        public static int viewHeightAddY = MidGame.startResolutionHeight / 2;
        public static Vector2 viewHeightAdd = new Vector2(0, viewHeightAddY);

        public ChallengeHud challengeHud = null;

        public DeathCover deathCover;

        /// <summary>
        /// Message index whose text carries two button tokens; DoHUDMessage runs StrButtonReplace a
        /// second time for it.
        /// </summary>
        public static int LeftStickMovesIndex = 9; //for pompousity boss

        /// <summary>
        /// Replaces the first "[xx]" token in the string with a binding name from player 0's
        /// control config; each call handles one token, so strings with two tokens need two calls.
        /// A null or token-free string comes back unchanged.
        /// </summary>
        public static string StrButtonReplace(string sourceStr, MidGame midgame)
        {
            if (sourceStr != null)
            {
                if (sourceStr.Contains(buttonStrStart))
                {
                    //We should support multiplayer at S-some- point.
                    int playerIndex = 0;

                    // The first "[" is the token start; the code then takes the two characters
                    // after it and drops four characters in all, so the string must have at least
                    // three characters after the "[" or Substring throws.
                    int stubIndex = sourceStr.IndexOf(buttonStrStart);
                    int otherIndex = sourceStr.IndexOf(buttonStrEnd);

                    // Stays empty for an unknown code or an unmatched stick index, so such a token
                    // is removed from the text rather than left in it.
                    string buttonStrReplace = "";

                    // Example: for "Press [YY] to save", stubIndex is 6 and the code read is "YY".
                    string buttonStrSrc = sourceStr.Substring(stubIndex + 1, 2);

                    // Gamepad players get pad button names; mouse users go to the keyboard and
                    // mouse branch below.
                    if (!HeroObj.controlConfig[playerIndex].usingMouse)
                    {
                        switch (buttonStrSrc)
                        {
                            case "YY": buttonStrReplace = HeroObj.controlConfig[playerIndex].buttonQuicksave.ToString(); break;
                            case "XX": buttonStrReplace = HeroObj.controlConfig[playerIndex].buttonShowGuns.ToString(); break;
                            case "AA": buttonStrReplace = HeroObj.controlConfig[playerIndex].buttonMenus.ToString(); break;
                            case "BB": buttonStrReplace = HeroObj.controlConfig[playerIndex].buttonMenusCancel.ToString(); break;
                            case "RS": buttonStrReplace = HeroObj.controlConfig[playerIndex].buttonSwapGuns.ToString(); break;
                            case "LS": buttonStrReplace = HeroObj.controlConfig[playerIndex].buttonJumpPad.ToString(); break;
                            // If pushing the move stick up jumps, the prompt tells the player to
                            // hold the stick up instead of naming a button.
                            case "LT": 
                                if (HeroObj.controlConfig[playerIndex].moveStickUpIsJump)
                                    buttonStrReplace = StringsMore.HoldLeftStickUp;
                                else
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].buttonJump.ToString();
                                break;
                            case "RT": buttonStrReplace = HeroObj.controlConfig[playerIndex].buttonShoot.ToString(); break;
                            // Stick index 0 reads as left stick and 1 as right stick; any other
                            // index leaves the replacement empty.
                            case "M1":
                                if(HeroObj.controlConfig[playerIndex].moveStickIndex == 0)
                                    buttonStrReplace = StringsMore.LeftStick;
                                else
                                    if (HeroObj.controlConfig[playerIndex].moveStickIndex == 1)
                                        buttonStrReplace = StringsMore.RightStick;
                                break;
                            case "L1":
                                if (HeroObj.controlConfig[playerIndex].aimStickIndex == 0)
                                    buttonStrReplace = StringsMore.LeftStick;
                                else
                                    if (HeroObj.controlConfig[playerIndex].aimStickIndex == 1)
                                        buttonStrReplace = StringsMore.RightStick;
                                break;
                            // Names the stick-down gesture or the jump-plus-down combination,
                            // depending on the player's setting.
                            case "DJ":
                                if (HeroObj.controlConfig[playerIndex].moveStickDownIsJumpDown)
                                    buttonStrReplace = StringsMore.HoldLeftStickDown;
                                else
                                    buttonStrReplace = StringsMore.HoldJumpAndDown;
                                break;
                        }
                    }
                    else
                    {
                        // For each action the bound key name is used unless the key is Keys.None,
                        // in which case the mouse binding's name comes from
                        // ControlConfig.GetMouseStr.
                        switch (buttonStrSrc)
                        {
                            // Movement names both directions joined with StringsMore.and, each by
                            // the same key-or-mouse fallback.
                            case "M1":
                                if (HeroObj.controlConfig[playerIndex].keyMoveLeft != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyMoveLeft.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseMoveLeft);
                                }
                                buttonStrReplace += StringsMore.and;
                                if (HeroObj.controlConfig[playerIndex].keyMoveRight != Keys.None)
                                {
                                    buttonStrReplace += HeroObj.controlConfig[playerIndex].keyMoveRight.ToString();
                                }
                                else
                                {
                                    buttonStrReplace += ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseMoveRight);
                                }
                                break;
                            // Aiming with mouse controls is shown as the mouse, whatever bindings
                            // exist.
                            case "L1": buttonStrReplace = StringsMore.Mouse; break;
                            case "YY":
                                if (HeroObj.controlConfig[playerIndex].keyQuicksave != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyQuicksave.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseQuicksave);
                                }
                                break;
                            case "XX":
                                if (HeroObj.controlConfig[playerIndex].keyShowGuns != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyShowGuns.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseShowGuns);
                                }
                                break;
                            case "BB":
                                if (HeroObj.controlConfig[playerIndex].keyMenusCancel != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyMenusCancel.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseMenusCancel);
                                }
                                break;
                            case "AA":
                                if (HeroObj.controlConfig[playerIndex].keyMenus != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyMenus.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseMenus);
                                }
                                break;
                            case "RS":
                                if (HeroObj.controlConfig[playerIndex].keySwapGuns != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keySwapGuns.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseSwapGuns);
                                }
                                break;
                            case "LS":
                                if (HeroObj.controlConfig[playerIndex].keyJumpPad != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyJumpPad.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseJumpPad);
                                }
                                break;
                            case "LT":
                                if (HeroObj.controlConfig[playerIndex].keyJump != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyJump.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseJump);
                                }
                                break;
                            case "DJ":
                                if (HeroObj.controlConfig[playerIndex].keyJumpDown != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyJumpDown.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseJumpDown);
                                }
                                break;
                            case "RT":
                                if (HeroObj.controlConfig[playerIndex].keyShoot != Keys.None)
                                {
                                    buttonStrReplace = HeroObj.controlConfig[playerIndex].keyShoot.ToString();
                                }
                                else
                                {
                                    buttonStrReplace = ControlConfig.GetMouseStr(HeroObj.controlConfig[playerIndex].mouseShoot);
                                }
                                break;
                        }
                    }
                    //-------------
                    //make new string

                    string newStr = sourceStr.Substring(0, stubIndex) + buttonStrReplace + sourceStr.Substring(stubIndex + 4);

                    // Example: "Press [YY] to save" becomes "Press " + the quicksave binding name
                    // + " to save".
                    return newStr;
                }
                else
                {
                    return sourceStr;
                }
            }
            else
            {
                return sourceStr;
            }
        }

        /// <summary>
        /// Gives no offset until the hurt timer passes HeroObj.lastHurtTimeShake. Past that point,
        /// the excess divided by the window (lastHurtTime minus lastHurtTimeShake) scales
        /// hudShakePos into a random vector. If the threshold were 500 and the window end 1000, a
        /// timer of 900 gives 0.8 and an offset length of 8.
        /// </summary>
        Vector2 ShakePosMake(float lastHurtTimer)
        {
            if (lastHurtTimer > HeroObj.lastHurtTimeShake)
            {
                lastHurtTimer -= HeroObj.lastHurtTimeShake;
                lastHurtTimer /= (HeroObj.lastHurtTime - HeroObj.lastHurtTimeShake);

                // Uses the level's random source, so each call gives a new offset; DrawDirect
                // calls this once for health and again for armor, so the two numbers shake apart.
                return MathHelp.RandVector2(level.Rand, lastHurtTimer * hudShakePos);
            }
            else
            {
                lastHurtTimer = 0.0f;
                return Vector2.Zero;
            }
        }

        /// <summary>
        /// Goes through the property, not the field, so the frames are also switched to OFF.
        /// </summary>
        public void ClearTalkingWhole()
        {
            TalkingWholeActive = false;
        }

        /// <summary>
        /// Creates the single HUD object only while staticHud is null; LevelDestroy clears the
        /// reference, so the next level's call makes a new one.
        /// </summary>
        public static void SpawnStatic(GameObj heroOwner)
        {
            if (staticHud == null)
            {
                // The postLoading flag is raised around the spawn and lowered after it, so only
                // this creation runs under it.
                GameObj.postLoading = true;

                staticHud = (HudObj)GameObj.SpawnObj("GameClasses.HudObj", heroOwner, heroOwner, Vector2.Zero, 0.0f, Vector2.One, 1, 1, heroOwner.LevelAccess, heroOwner.Layer, AddStyle.LIST_END);

                GameObj.postLoading = false;
            }
        }

        public static HudObj staticHud = null;

        /// <summary>
        /// Sets up the HUD as a non-colliding object drawn from the "menus\hud_ingame" node; the
        /// sub-objects and textures are built later in PostLoad.
        /// </summary>
        public override void Initialize(Level newLevel, Vector2 startPos, string objName)
        {
            base.Initialize(newLevel, startPos, objName);

            this.CollOn = false;

            A_U = true;

            drawNodeName = "menus\\hud_ingame";

            gameplayName = "menus\\hud_ingame";
        }

        /// <summary>
        /// Builds every HUD part. movieFrames must be spawned before the first StateFrames
        /// assignment, because the setter calls movieFrames.PlayAnim.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();

            GatherCollExtents(loadingThreadIndex);
            
            //set anim states etc
            PlayAnim(0, 0.0f, 1.0f);
            
            // Spawned with DONT_ADD, so the HUD updates and draws the frames itself; the same
            // holds for the head boxes and death cover below.
            movieFrames = GameObj.SpawnObj("GameObj", this, this, "menus\\movieframe", "menus\\movieframe", Vector2.Zero, 0.0f, Vector2.One, 1, 1, this.LevelAccess, Layer, AddStyle.DONT_ADD);

            // Starts with the frames off (animation 0) and stateFrameTime at zero.
            StateFrames = STATES_FRAMES.OFF;

            //set up the talking head pictures
            headBox = new TalkingHeadBox[4];

            // Slot order matches HEAD_TYPE: 0 for SAM, 1 for NETTY, 2 for GENERAL.
            headBox[0] = (TalkingHeadBox)GameObj.SpawnObj("TalkingHeadBox", this, this, "menus\\headtalksam", "menus\\headtalksam", Vector2.Zero, 0.0f, Vector2.One, 1, 1, this.LevelAccess, Layer, AddStyle.DONT_ADD);
            headBox[1] = (TalkingHeadBox)GameObj.SpawnObj("TalkingHeadBox", this, this, "menus\\headtalknet", "menus\\headtalknet", Vector2.Zero, 0.0f, Vector2.One, 1, 1, this.LevelAccess, Layer, AddStyle.DONT_ADD);
            headBox[2] = (TalkingHeadBox)GameObj.SpawnObj("TalkingHeadBox", this, this, "menus\\headtalkGeneral", "menus\\headtalkGeneral", Vector2.Zero, 0.0f, Vector2.One, 1, 1, this.LevelAccess, Layer, AddStyle.DONT_ADD);
            //headBoxes handled by movie anm

            skullIcon = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_challenge_skull");

            //initialize the text box
            textBox = new TextBoxSprite();
            // The text box needs the shared content manager before any message or banner is drawn.
            textBox.LoadContent(MidGameAccess.Content, MidGameAccess);

            damageEdge = new ScreenFuzz();
            damageEdge.LoadContent(MidGameAccess.Content, MidGameAccess);
            // Damage edge takes hurtColor (dark red).
            damageEdge.DrawColor = hurtColor;

            fadeScreenBox = new FadeScreenBox();
            fadeScreenBox.LoadContent(MidGameAccess.Content, MidGameAccess);
            // The fade box is owned by this HUD and is drawn by DrawFadeScreen, not by the level.
            fadeScreenBox.LaunchInternal(this, Vector2.Zero);

            // Starts fully opaque; Update clears it once the hero no longer needs an auto-save and
            // no movie is playing.
            fadeScreenBox.Alpha = 1.0f;

            challengeHud = new ChallengeHud();
            challengeHud.LoadContent(MidGameAccess.Content, MidGameAccess);
            challengeHud.LaunchInternal(this, Vector2.Zero);
            // Challenge HUD starts invisible and is only drawn while MidGame.ChallengeMode is
            // true.
            challengeHud.Alpha = 0.0f;

            // Death cover is updated and drawn only while the hero is dead.
            deathCover = (DeathCover)GameObj.SpawnObj("GameClasses.DeathCover", this, this, Vector2.Zero, 0.0f, Vector2.One, 1, 1, this.LevelAccess, Layer, AddStyle.DONT_ADD);

            bossHealthBack = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_bosshealth_back");
            bossHealthBar = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_bosshealth_bar");

            hudSpriteBars = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_sprite_bars");
            hudSpriteNumbers = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_sprite_numbers");

            hudTreasureBox = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_treasure");

            playerHealthBar = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_player_health_bar");
            playerArmorBar = MidGameAccess.Content.Load<Texture2D>("textures\\menus\\HUD_player_ammo_bar");

            //little shiny icons of how much ammo you have, this is the first one, the most powerful.
            gunAmmos = new GSGunIconBoxHud[8];

            // Each icon box is built with its own slot index and launched under this HUD.
            int i = 0;
            for (; i < gunAmmos.Length; i++)
            {
                gunAmmos[i] = new GSGunIconBoxHud(i);
                gunAmmos[i].LoadContent(MidGameAccess.Content, MidGameAccess);
                gunAmmos[i].LaunchInternal(this, Vector2.Zero);
            }
        }

        /// <summary>
        /// Releases the HUD's references and clears staticHud so SpawnStatic can create a fresh HUD
        /// for the next level.
        /// </summary>
        public override void LevelDestroy()
        {
            base.LevelDestroy();

            // Only movieFrames gets an explicit LevelDestroy here; the other parts are just
            // dropped.
            if (movieFrames != null)
            {
                movieFrames.LevelDestroy();
            }

            movieDirector = null;
            movieFrames = null;
            headBox = null;
            staticHud = null;
            fadeScreenBox = null;
        }

        /// <summary>
        /// Restarts the quicksave message window at quickSaveTime (1000 ms).
        /// </summary>
        public void DoQuickSaveMessage()
        {
            quickSaveTimer = quickSaveTime;
        }

        /// <summary>
        /// Applies the current line's actor direction to the movie director's actors. It reads
        /// movieDirector and the current line without checks, so it must run only after
        /// SetTalkingWhole has stored a director and set a valid conversation and line.
        /// </summary>
        void PlayActorAnims(int newThreadIndex)
        {
            //first end all 
            int i = 0;
            // Every actor first ends its current section, so no animation from the last line runs
            // on.
            for(;i < movieDirector.movieActors.Length;i++)
            {
                if (movieDirector.movieActors[i] != null)
                {
                    movieDirector.movieActors[i].EndedSection(newThreadIndex);
                }
            }

            // actorIndex chooses who acts (-1 none, 5 all enemies, otherwise one actor slot) and
            // actorAnim the special animation to play.
            int acIndex = talkingParts[talkingWholeIndex].bits[talkingBitIndex].actorIndex;
            int acAnIndex = talkingParts[talkingWholeIndex].bits[talkingBitIndex].actorAnim;

            // With no actor (-1), neither animations nor the line's sound effect are started.
            if (acIndex != -1)
            {
                //all enemies are 5 for now
                if (acIndex == 5)
                {
                    //hero stop firing...for now.
                    movieDirector.movieActors[1].PlayAnimSpec(0);

                    // For the all-enemies case, actor 1 is put back to special animation 0, and
                    // every non-null actor from slot 2 on plays the line's animation.
                    i = 2;
                    for(;i < movieDirector.movieActors.Length;i++)
                    {
                        if (movieDirector.movieActors[i] != null)
                        {
                            movieDirector.movieActors[i].PlayAnimSpec(acAnIndex);
                        }
                    }
                }
                else
                {

                    // Otherwise every non-null actor from slot 1 except the chosen one goes back
                    // to animation 0, then the chosen one plays the line's animation; slot 0 is
                    // left alone.
                    i = 1;
                    for(;i < movieDirector.movieActors.Length;i++)
                    {
                        if(i != acIndex)
                        {
                            if (movieDirector.movieActors[i] != null)
                            {
                                movieDirector.movieActors[i].PlayAnimSpec(0);
                            }
                        }
                    }

                    movieDirector.movieActors[acIndex].PlayAnimSpec(acAnIndex);
                }

                // A null or empty sound name plays nothing.
                if (talkingParts[talkingWholeIndex].bits[talkingBitIndex].soundFXName != null &&
                    talkingParts[talkingWholeIndex].bits[talkingBitIndex].soundFXName != "")
                {
                    PlaySound(talkingParts[talkingWholeIndex].bits[talkingBitIndex].soundFXName);
                }
            }
        }

        //head talk sounds
        static int talkGroupMax = 3;
        /// <summary>
        /// Three sounds per head in HEAD_TYPE order; the entry is head index × 3 + rotation.
        /// Example: NETTY (1) with rotation 2 gives 1 × 3 + 2 = 5, the third "Net" entry.
        /// </summary>
        static string[] headTalkSounds = new string[]
        {
            "Samhead1",
            "Samhead2",
            "Samhead4",

            "Nethead1",
            "Nethead3",
            "Nethead4",

            "Genhead1",
            "Genhead2",
            "Genhead3"
        };
        /// <summary>
        /// Shared by all heads and cycling 0, 1, 2, so lines in a row rotate through each group
        /// whoever speaks.
        /// </summary>
        static int talkSoundIndex = 0; //'lil cheating but it'll do.

        /// <summary>
        /// Expects a head index of 0 to 2; callers only pass indexes of non-null head boxes, so
        /// BLANK (3) never reaches it.
        /// </summary>
        void PlayHeadTalkSound(int index)
        {
            PlaySound(headTalkSounds[(index * talkGroupMax) + talkSoundIndex]);

            talkSoundIndex++;

            if (talkSoundIndex >= talkGroupMax)
            {
                talkSoundIndex = 0;
            }
        }

        /// <summary>
        /// Starts a conversation, or with index -1 shows the frames without dialogue. The call is
        /// taken when the frames are OFF, or when a different non-negative index is asked for; a
        /// repeat of the current index while the frames are on, or -1 while they are on, does
        /// nothing.
        /// </summary>
        public void SetTalkingWhole(int newWholeIndex, int newThreadIndex, MovieDirectorVolume movieDirectorNew)
        {
            if (stateFrames == STATES_FRAMES.OFF || (talkingWholeIndex != newWholeIndex && newWholeIndex != -1))
            {
                //don't start talking while talking, for now
                movieDirector = movieDirectorNew;

                talkingWholeIndex = newWholeIndex;
                talkingWholeActive = true;

                // 6800 ms: the first 800 ms fade the line's text in.
                talkingBitTimer = bitTimeStart + bitTimeEnd;
                talkingBitIndex = 0;

                // Restarts frame animation 0 and refreshes its skeleton before the state setter
                // picks the ON or no-dialogue animation.
                movieFrames.PlayAnim(0, 0.0f, framesPlaySpeed);
                movieFrames.RefreshSkel(newThreadIndex);

                // A non-negative index must be a valid talkingParts index, since the code below
                // reads its first line.
                if (talkingWholeIndex > -1)
                {
                    //new talk
                    if (stateFrames == HudObj.STATES_FRAMES.ON_NO_DIALOG)
                    {
                        // Whatever the previous state, the frames end up ON: animation 1, with
                        // stateFrameTime reset, so heads and text appear after stateFrameTimeDone.
                        StateFrames = STATES_FRAMES.ON;

                        StateFrames = STATES_FRAMES.ON;
                    }
                    else
                    {

                        StateFrames = STATES_FRAMES.ON;
                    }

                    //play talk starts
                    int i = 0;
                    for (; i < headBox.Length; i++)
                    {
                        if (headBox[i] != null)
                        {
                            // The head whose slot matches the first line's speaker plays that
                            // line's talk animation and a talk sound; the other heads go back to
                            // animation 0.
                            int speakerType = (int)talkingParts[talkingWholeIndex].bits[talkingBitIndex].headType;
                            if (speakerType != i)
                            {
                                headBox[i].PlayAnim(0, 0.0f, talkPlaySpeed);
                            }
                            else
                            {
                                headBox[i].PlayAnim(talkingParts[talkingWholeIndex].bits[talkingBitIndex].talkingAnim, AnimBlend.defaultBlendTime, talkPlaySpeed);
                                PlayHeadTalkSound(i);
                            }
                        }
                    }

                    //play anim on other dudes and set their anims
                    PlayActorAnims(newThreadIndex);
                }
                else
                {
                    //end it all
                    int i = 0;
                    for (; i < headBox.Length; i++)
                    {
                        if (headBox[i] != null)
                        {
                            // Speed 0 freezes every head on animation 0.
                            headBox[i].PlayAnim(0, 0.0f, 0.0f);
                        }
                    }

                    // With index -1, Update sees a negative index once the 500 ms gate passes and
                    // clears talkingWholeActive.
                    StateFrames = STATES_FRAMES.ON_NO_DIALOG;
                }
            }
        }

        /// <summary>
        /// Callers refer to messages by position: 9 must match LeftStickMovesIndex, and 18 is the
        /// weapon-swap hint that mouse-wheel users get in another form. Slots 8 and 12 show the
        /// same text.
        /// </summary>
        static string[] messages =
            {
                StringsMore.PressYSaveProgress,//0
                StringsMore.ArmorPlus,//1
                StringsMore.HealthPlus,//2
                StringsMore.AmmoPlus,//3
                StringsMore.FoundSecretArmor,//4
                StringsMore.FoundSecretHealth,//5
                StringsMore.YouGotThe,//6
                StringsMore.FoundSecretPlace,//7
                StringsMore.ButtonThrowJumpPad,//8
                StringsMore.LeftStickMoves,//9
                StringsMore.RightTriggerFires,//10 
                StringsMore.HoldBothSticksOpposite,//11
                StringsMore.ButtonThrowJumpPad,//12 reuse
                StringsMore.FoundTripleSecretPlace,//13 
                StringsMore.PressDownAndJump,//14
                StringsMore.JumpToAvoidGnarr, //15
                StringsMore.JumpingHigh, //16 
                StringsMore.OneHundredPercentItems, //17
                StringsMore.SwapWeapons, //18 
                StringsMore.FoundSecretTunnel, //19 
                StringsMore.FoundSecretGunStash,  //20
                StringsMore.DidNotFindSecret,//21
                StringsMore.FoundSecretBloodbath,//22
                StringsMore.ThereAreMultipleSaves,//23
                StringsMore.LookAroundRightStick,//24
                StringsMore.MultipleJumpPads,//25
                StringsMore.UseRightStickWithJumppad,//26
                StringsMore.JumpPadOnDead,//27
                StringsMore.JumpPadSideWalls,//28
                StringsMore.MessageSecretDuneWorm,//29
                StringsMore.MessageSecretDreamVan,//30
                StringsMore.MessagesSecretGraveTime,//31
                StringsMore.FoundSecretLeftArmor,//32
                StringsMore.FoundSecretClimbHealth,//33
                StringsMore.FoundSecretSuperHighStacker,//34
                StringsMore.Checkpoint1, //35 "Checkpoint 1"
                StringsMore.Meanwhile //36 "Meanwhile"
            };

        /// <summary>
        /// An index outside messages is ignored. Otherwise the text is front string + message +
        /// extra string, then handed to the string overload with the index so its special cases
        /// apply.
        /// </summary>
        public void DoHUDMessage(int messageEnum, bool doSound, string newExtraString, string newFrontString)
        {
            if (messageEnum >= 0 && messageEnum < messages.Length)
            {
                messageIndex = messageEnum;
                messageTimer = messageTime;
                DoHUDMessage(newFrontString + messages[messageEnum] + newExtraString, doSound,
                    messageEnum);
            }
        }

        /// <summary>
        /// Shows a message: swaps in button names, restarts the hold timer, starts a fade-in only
        /// when the raw text differs from the last one, and can play a sound. It clears
        /// movieMessage, so DoMovieMessage has to set that flag after calling this.
        /// </summary>
        public void DoHUDMessage(string newMessageString, bool doSound = false, int messageEnum = -1)
        {
            movieMessage = false;

            // Keeps the shown text so the sound below plays only when what is displayed really
            // changes.
            string temp = hudString;

            hudString = StrButtonReplace(newMessageString, MidGameAccess);

            // Second pass for the message with two button tokens, since each StrButtonReplace call
            // handles one token.
            if (messageEnum == LeftStickMovesIndex)
            {
                hudString = StrButtonReplace(hudString, MidGameAccess);
            }
            else if (messageEnum == 18 && HeroObj.controlConfig[0].usingMouse &&
                HeroObj.controlConfig[0].allowMouseWheel)
            {
                // Mouse players who allow the wheel get a fixed wheel hint for message 18, which
                // also replaces any front or extra text.
                hudString = StringsMore.UseMouseWheelToSwapWeapons;
            }

            // Repeating the same message extends its hold without replaying the fade-in.
            messageTimer = messageTime;

            // Compared before button replacement, so the same source text with changed bindings
            // does not restart the fade-in.
            if (newMessageString != lastHudString)
            {
                messageSwitchTimer = scaleInTime;
                lastHudString = newMessageString;
            }

            // Sound plays only on request, when the shown text changed, and while no movie is
            // playing.
            if (doSound && temp != hudString)
            {
                if (!MidGame.MoviePlaying)
                {
                    PlaySound("MenuScore_Instant");
                }
            }
        }

        public void DoHUDMessage(int messageEnum, bool doSound, string newExtraString)
        {
            DoHUDMessage(messageEnum, doSound, newExtraString, string.Empty);
        }

        public void DoHUDMessage(int messageEnum, bool doSound)
        {
            DoHUDMessage(messageEnum, doSound, "");
        }

        /// <summary>
        /// The flag is set after the call because the string overload clears it.
        /// </summary>
        public void DoMovieMessage(int messageEnum, bool doSound)
        {
            DoHUDMessage(messageEnum, doSound, "");

            movieMessage = true;
        }
        //NOT AA, LS, XX, RS
        static string buttonStrStart = "[";

        /// <summary>
        /// The replacement finds only the start marker and assumes a fixed four-character token
        /// such as "[AA]".
        /// </summary>
        static string buttonStrEnd = "]";

        static char[] buttonStrChars = new char[512];
        //Left stick is [LS], L1 is but gets replaced by movestick variable.
        static string[] buttonNames = new string[]
        {
            "YY",
            "RT",
            "LT",
            "XX",
            "LS",
            "RS",
            "BB",
            "M1",
            "L1",
            "AA"
        };

        /// <summary>
        /// Token other code can put in text so StrButtonReplace fills in the menu-accept binding.
        /// </summary>
        public static string MenuProgressStrReplace = buttonStrStart + "AA" + buttonStrEnd;

        /// <summary>
        /// Sets the banner text, adding the unlock prefix when achUnlockIndex is 0 or more, and
        /// shows it for 6000 ms. Update sets achUnlockIndex before calling, and sets -1 for gun
        /// unlocks so they get no prefix.
        /// </summary>
        public void AchievementMessage(string newAchString)
        {
            achString = newAchString;

            if (achUnlockIndex >= 0)
            {
                achString = ExtraStrings.AchievementUnlocked + achString;
            }

            // This 6000 ms countdown pauses while a movie plays, and no new pending checks run
            // until it ends.
            achMessageTimer = 6000.0f;

            if (!MidGame.MoviePlaying)
            {
                PlaySound("MenuScore_Instant");
            }
        }

        /// <summary>
        /// Shows the given text with no prefix for 6000 ms; achUnlockIndex is left as it was, and
        /// DrawAchMessage reads it.
        /// </summary>
        public void GoldenGunUnlock(string newGunString)
        {
            achString = newGunString;

            achMessageTimer = 6000.0f;

            if (!MidGame.MoviePlaying)
            {
                PlaySound("MenuScore_Instant");
            }
        }

        /// <summary>
        /// Draws the editor node's collision shapes in debugObjColor.
        /// </summary>
        public override void DebugDrawLevEditor(ObjScene editorDrawNode, DebugDraw ddraw)
        {
            CollNode.collNodeColor = debugObjColor;

            editorDrawNode.CollNodes.DebugDrawLevEditor(ddraw);
        }

        public override void DebugDraw(DebugDraw ddraw)
        {
            DebugDrawLevEditor(drawNode, ddraw);
        }

        static public Vector3 debugObjColor = new Vector3(0.8f, 1.0f, 0.2f);

        #region HUD Message Prettiness

        /// <summary>
        /// Shown message text after button replacement; it is not cleared when a message fades, and
        /// DrawHudMessage decides from the timers whether to draw it.
        /// </summary>
        string hudString = "";
        /// <summary>
        /// Raw text of the last message, used to tell when a new one needs a fresh fade-in.
        /// </summary>
        string lastHudString = "";

        string achString = "";

        float achMessageTimer = 0.0f;
        /// <summary>
        /// Pending achievements and gun unlocks are checked at most every 2000 ms.
        /// </summary>
        protected DelayTimer checkPendingAchsTimer = new DelayTimer(2000.0f);

        public DelayTimer CheckPendingAchsTimer
        {
            get { return checkPendingAchsTimer; }
        }

        /// <summary>
        /// Advances every HUD timer and part once per frame. This covers the first-start fade
        /// clear, quicksave and message timers, pending achievement banners, the ammo icons and
        /// other sub-parts, the dialogue line timing and prompts, the movie frames and the death
        /// cover. Most timers use the unmodified step; ordinary HUD messages use the frame step
        /// instead.
        /// </summary>
        public override void Update(FrameTime frameTime, int newThreadIndex)
        {
            // The fade box covers the screen from PostLoad; it is cleared here once the hero
            // exists and needs no auto-save, unless a movie is running.
            if (!firstStartCleared)
            {
                HeroObj tempHero = GetHero();
                if (tempHero != null)
                {
                    if (!tempHero.NeedsAutoSave())
                    {
                        firstStartCleared = true;

                        if (!MidGame.MoviePlaying && !MidGame.NonHeroMoviePlaying)
                        {
                            FadeAlpha = 0.0f;
                        }
                    }
                }
            }
            // Unmodified frame step used by most timers below.
            float step = frameTime.GetStepNoMod();
            
            base.Update(frameTime, newThreadIndex);

            if (quickSaveTimer > 0.0f)
            {
                quickSaveTimer -= step;
            }

            checkPendingAchsTimer.update(frameTime);

            // Pending items are checked only when the delay is ready and no banner is showing.
            if (checkPendingAchsTimer.isReady())
            {
                if (achMessageTimer <= 0.0f)
                {
                    //check achs visual
                    int i = 0;
                    for (; i < MidGame.achievmentsPending.Length; i++)
                    {
                        if (MidGame.achievmentsPending[i] == true)
                        {
                            // Stops at the first pending achievement, so several pending ones are
                            // shown one per check.
                            achUnlockIndex = i;

                            // The pending flags and the achievement table are read with the same
                            // index, so their orders must match.
                            AchievementMessage(DALSATIX.SteamFacade.SteamStuff.achievements[i].displayName);

                            MidGame.achievmentsPending[i] = false;

                            break;
                        }
                    }

                    //check gun unlocks
                    i = 0;
                    for (; i < MidGame.goldGunsUnlockPending.Length; i++)
                    {
                        if (MidGame.goldGunsUnlockPending[i] == true)
                        {
                            // -1 marks the banner as a gun unlock so AchievementMessage adds no
                            // achievement prefix.
                            achUnlockIndex = -1;

                            // The pending slot is mapped to a gun through gunIndexes before its
                            // name is looked up.
                            AchievementMessage(ExtraStrings.YouUnlockedGold + GSGunIconBox.gunNames[GSGunIconBox.gunIndexes[i]]);
                            MidGame.goldGunsUnlockPending[i] = false;
                        }
                    }

                    // Reset only inside the no-banner branch; while a banner shows, the timer
                    // stays ready and the check runs on the first frame after it ends.
                    checkPendingAchsTimer.reset();
                }
            }

            if (messageTimer > 0.0f)
            {
                float timerStep = step;
                // Ordinary messages count down with the frame step; movie messages keep the
                // unmodified step.
                if (!movieMessage)
                {
                    timerStep = MidGameAccess.FrameTimeAccess.GetStep();
                }

                messageTimer -= timerStep;

                if (messageTimer <= 0.0f)
                {
                    // Hold over: the 300 ms fade-out starts.
                    messageSwitchTimer = fadeOutTime;
                }
            }

            // Lowered every frame, so it goes negative when no transition is running.
            messageSwitchTimer -= step;

            //ammo box
            int i1 = 0;
            for (; i1 < gunAmmos.Length; i1++)
            {
                // Every icon slot is updated against the hero, collected or not.
                gunAmmos[i1].Update(frameTime, GetHero(), newThreadIndex);
            }

            challengeHud.Update(frameTime, newThreadIndex);

            textBox.Update(frameTime, newThreadIndex);

            damageEdge.Update(frameTime, newThreadIndex);

            stateFrameTime += step;

            // Line logic runs only while the frames are on and past the 500 ms gate.
            if (!(stateFrames == STATES_FRAMES.OFF || stateFrameTime <= stateFrameTimeDone))
            {
                // The -1 no-dialogue request ends here by clearing the active flag; the frames
                // stay in ON_NO_DIALOG.
                if (talkingWholeIndex < 0)
                {
                    talkingWholeActive = false;
                }
                else
                {

                    int i = 0;
                    for (; i < headBox.Length; i++)
                    {
                        if (headBox[i] != null)
                        {
                            headBox[i].Update(frameTime, newThreadIndex);
                        }
                    }

                    float oldTimer = talkingBitTimer;
                    //bit time shrink = speed
                    float mouthStopTime = (bitTimeEnd - (talkingParts[talkingWholeIndex].bits[talkingBitIndex].drawStr.Length * 50.0f));

                    talkingBitTimer -= step;

                    // The crossing is found by comparing the old and new timer, so the idle
                    // animation starts once per line.
                    if (oldTimer >= mouthStopTime && talkingBitTimer < mouthStopTime)
                    {
                        //head is done talking
                        if (headBox[(int)talkingParts[talkingWholeIndex].bits[talkingBitIndex].headType] != null)
                        {
                            //play idle
                            headBox[(int)talkingParts[talkingWholeIndex].bits[talkingBitIndex].headType].PlayAnim(
                                talkingParts[talkingWholeIndex].bits[talkingBitIndex].idleAnim, AnimBlend.defaultBlendTime, talkPlaySpeed);
                        }
                    }

                    if (!CheckTalkingButtonPrompt(MidGameAccess))
                        releasedPrompt = true;

                    // A prompt counts only after the 800 ms fade-in, once the timer is at or below
                    // bitTimeEnd.
                    if (talkingBitTimer <= bitTimeEnd)
                    {
                        bool buttonPromt = false;
                        if (releasedPrompt)
                            buttonPromt = CheckTalkingButtonPrompt(MidGameAccess);

                        if (buttonPromt)
                        {
                            // Prompts before the last line move on and restart the line; a prompt
                            // on the last line closes the conversation.
                            if (talkingBitIndex < talkingParts[talkingWholeIndex].bits.Length - 1)
                            {
                                talkingBitIndex++;

                                // Speaker of the new line, checked against each head slot as
                                // SetTalkingWhole does.
                                int speakerType = (int)talkingParts[talkingWholeIndex].bits[talkingBitIndex].headType;

                                int headIndex = 0;
                                for (; headIndex < headBox.Length; headIndex++)
                                {
                                    if (headBox[headIndex] != null)
                                    {
                                        if (speakerType != headIndex)
                                        {
                                            headBox[headIndex].PlayAnim(0, 0.0f, talkPlaySpeed);
                                        }
                                        else
                                        {
                                            headBox[headIndex].PlayAnim(talkingParts[talkingWholeIndex].bits[talkingBitIndex]
                                                .talkingAnim, AnimBlend.defaultBlendTime, talkPlaySpeed);

                                            //play random head talk sound
                                            PlayHeadTalkSound(headIndex);
                                        }
                                    }
                                }

                                // Actor animations and sound for the new line; movieDirector must
                                // still be set.
                                PlayActorAnims(newThreadIndex);

                                // New line: 800 ms fade-in again and a fresh mouth timer.
                                talkingBitTimer = bitTimeStart + bitTimeEnd;

                                // buttonPromt is true here, so this clears the flag and the button
                                // must be released before the next line.
                                releasedPrompt = !buttonPromt;
                            }
                            else
                            {
                                //done talking about this area, fade screen
                                if (talkingWholeActive)
                                {
                                    // Uses the field, not the property, so the frames go to
                                    // ON_NO_DIALOG rather than OFF.
                                    talkingWholeActive = false;

                                    StateFrames = STATES_FRAMES.ON_NO_DIALOG;

                                    int it = 0;
                                    for (; it < headBox.Length; it++)
                                    {
                                        if (headBox[it] != null)
                                        {
                                            headBox[it].PlayAnim(0, 0.0f, 0.0f);
                                        }
                                    }

                                    // Replays frame animation 2 from its start, right after the
                                    // setter has started it with a blend.
                                    movieFrames.PlayAnim(2, 0.0f, framesPlaySpeed);

                                    if (movieDirector != null)
                                    {
                                        // The director gets its fade-out and is released, so later
                                        // lines cannot use it by mistake.
                                        movieDirector.ForceFadeOut();
                                        movieDirector = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (stateFrames == HudObj.STATES_FRAMES.ON_NO_DIALOG)
            {
                if (CheckTalkingButtonPrompt(MidGameAccess))
                {

                }
            }

            // Frames update every frame, dialogue or not.
            movieFrames.Update(frameTime, newThreadIndex);

            if (!MidGame.MoviePlaying)
            {
                // The banner timer stops while a movie plays, so banners wait until the movie
                // ends.
                if (achMessageTimer > 0)
                {
                    achMessageTimer -= step;
                }
            }

            // GetHero must return a hero here; the death cover runs only while that hero is dead.
            if (GetHero().IsDead())
            {
                deathCover.Update(frameTime, newThreadIndex);
            }
        }

        #endregion

        /// <summary>
        /// True if the menu button was pressed or the fire button is held now. Fire is read as
        /// held, not as a new press, which is why Update also tracks releasedPrompt.
        /// </summary>
        public static bool CheckTalkingButtonPrompt(MidGame midGame)
        {
            int i = 0;

            bool menusPress = HeroObj.TestMenusButtonPress(midGame.currentGamePadStatesRaw[MenuBase.menuPlayerIndex],
                midGame.lastGamePadStatesRaw[MenuBase.menuPlayerIndex], midGame.currentKeyboardState,
                midGame.gameMouse, i, true, midGame);

            bool fireShot = HeroGun.FireShotButtonDown(midGame.currentGamePadStatesRaw[MenuBase.menuPlayerIndex],
                midGame.currentKeyboardState, midGame.gameMouse, i, true);

            return menusPress || fireShot;
        }

        /// <summary>
        /// Like the talking prompt, except fire counts only on a new press, found by comparing
        /// current and last pad and keyboard states.
        /// </summary>
        public static bool CheckAcceptButton(MidGame midGame)
        {
            int i = 0;

            bool menusPress = HeroObj.TestMenusButtonPress(midGame.currentGamePadStatesRaw[MenuBase.menuPlayerIndex],
                midGame.lastGamePadStatesRaw[MenuBase.menuPlayerIndex], midGame.currentKeyboardState,
                midGame.gameMouse, i, true, midGame);

            bool fireShot = HeroGun.FireShotButtonPressed(midGame.currentGamePadStatesRaw[MenuBase.menuPlayerIndex],
                midGame.lastGamePadStatesRaw[MenuBase.menuPlayerIndex], midGame.currentKeyboardState,
                midGame.lastKeyboardState, midGame.gameMouse, i, true);

            return menusPress || fireShot;
        }

        /// <summary>
        /// True when the menu-cancel button is pressed for the menu player.
        /// </summary>
        public static bool CheckCancelButton(MidGame midGame)
        {
            int i = 0;

            bool menusCancelPress =
                HeroObj.TestMenusCancelButtonPress(midGame.currentGamePadStatesRaw[MenuBase.menuPlayerIndex], midGame.currentKeyboardState,
                    midGame.gameMouse, i, true);

            return menusCancelPress;
        }

        //what state the anim is in
        enum STATES_FRAMES { OFF, ON, ON_NO_DIALOG }
        /// <summary>
        /// Getter and setter both go through the fade box, so it is the only source of the screen's
        /// fade.
        /// </summary>
        public float FadeAlpha
        {
            get { return fadeScreenBox.Alpha; }
            set 
            { 
                fadeAlpha = value;

                fadeScreenBox.Alpha = fadeAlpha;
            }
        }

        /// <summary>
        /// Changing state zeroes stateFrameTime and picks frame animation 0 (off), 1 (on) or 2 (on
        /// without dialogue); both on states blend over stateFrameTimeDone. movieFrames must exist.
        /// </summary>
        STATES_FRAMES StateFrames
        {
            set
            {
                stateFrames = value;

                stateFrameTime = 0.0f;

                switch (stateFrames)
                {
                    case STATES_FRAMES.OFF:
                        { 
                        //play anim off
                        movieFrames.PlayAnim(0, 0.0f, framesPlaySpeed);
                    } break;
                    case STATES_FRAMES.ON:
                        {
                        //play anim on
                        movieFrames.PlayAnim(1, stateFrameTimeDone, framesPlaySpeed);
                    } break;
                    case STATES_FRAMES.ON_NO_DIALOG:
                    {
                        //play anim on
                        movieFrames.PlayAnim(2, stateFrameTimeDone, framesPlaySpeed);
                    } break;
                }
            }
        }

       //Here's our core calling libarary for talking dudes - it's around the hud mostly because the hud's biggest
       //job is just to be a medium for a bunch of talking dudes
        
        public void DrawDirect(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            // Draws one frame of the HUD into the open sprite batch: the damage edge first, then
            // either the cutscene overlay (frames, heads, dialogue text, proceed prompt) or the
            // gameplay HUD, and last the fade screen and any movie message. The batch is ended and
            // begun again around text so sprites and text draw in order.
            damageEdge.Draw(LowGame.spriteBatch, camInfo);

            // Recomputes the tall-screen shift before any position below uses viewHeightAdd.
            UpdateViewAdd(graphics);

            // The cutscene overlay replaces the gameplay HUD while dialogue is active or any movie
            // plays.
            if (talkingWholeActive || MidGame.MoviePlaying || MidGame.NonHeroMoviePlaying)
            {
                Vector2 frameDrawPos = new Vector2(0,0);

                Vector2 textPos = headTextPos;

                //cutscene backing
                this.Pos = frameDrawPos / camInfo.Zoom;
                // Screen-fixed drawing: position is divided by zoom and the camera position taken
                // away. Example: zoom 2 and camera (100, 50) give (-100, -50) at scale 0.5.
                this.Pos -= camInfo.Pos;

                this.UniformScale = 1.0f / camInfo.Zoom;

                movieFrames.Pos = frameDrawPos / camInfo.Zoom;
                movieFrames.Pos -= camInfo.Pos;

                movieFrames.UniformScale = 1.0f / camInfo.Zoom;

                // Forces the frame animation onto the skeleton before drawing, since the frames
                // are not updated by the level.
                movieFrames.ForceAnimRefresh(updateThreadIndex);

                movieFrames.Draw(graphics, ddraw, camInfo);

                //heads and text boxes
                frameDrawPos = new Vector2(0, 0);

                HeroObj heroObj = MidGameAccess.playerList[0];

                // Heads and text show only after the same 500 ms gate Update uses.
                if (!(stateFrames == STATES_FRAMES.OFF || stateFrameTime <= stateFrameTimeDone))
                {
                    if (talkingWholeIndex > -1 && talkingWholeActive)
                    {
                        Vector2 hPos = HudObj.headPosition;

                        //easy cheese justification
                        TalkingHeadBox curTalkBox = null;

                        int i = 0;
                        for (; i < headBox.Length; i++)
                        {
                            curTalkBox = headBox[i];

                            if (curTalkBox != null)
                            {
                                // Head 0 draws on the left; heads 1 and 2 share the right-hand
                                // spot.
                                if (i == 0)
                                {
                                    frameDrawPos = headBoxLeftPos;
                                }
                                else
                                {
                                    frameDrawPos = headBoxRightPos;
                                }

                                curTalkBox.Pos = frameDrawPos / camInfo.Zoom;
                                curTalkBox.Pos -= camInfo.Pos;

                                curTalkBox.UniformScale = HudObj.headBoxScale / camInfo.Zoom;

                                curTalkBox.ForceAnimRefresh(updateThreadIndex);

                                curTalkBox.Draw(graphics, ddraw, camInfo);
                            }
                        }

                        // Flushes the head sprites so the text batch starts on top of them.
                        LowGame.spriteBatch.End();

                        LowGame.SpriteBatchBegin();

                        float bitAlpha = 1.0f;

                        // Fades text in over the first 800 ms of a line. Example: a timer of 6400
                        // gives 1 − 400/800 = 0.5.
                        if (talkingBitTimer > bitTimeEnd)
                        {
                            bitAlpha = 1.0f - ((talkingBitTimer - bitTimeEnd) / bitTimeStart);
                        }

                        BitmapFont smallFont = LowGame.fonts[4];

                        BitmapFont largeFont = LowGame.fonts[4];

                        BitmapFont bossFont = LowGame.fonts[8];

                        BitmapFont fontToUse = smallFont;

                        int talkBoxTypeInt = (int)talkingParts[talkingWholeIndex].bits[talkingBitIndex].headType;
                        Vector2 textPosAdd = Vector2.Zero;
                        // Each speaker gets its own color and offset: GENERAL orange and NETTY
                        // light green with the right-side offset, SAM white with none, and any
                        // other speaker tomato-colored in the larger font at 1.1 scale with the
                        // enemy offset.
                        if (talkBoxTypeInt == (int)HudObj.HEAD_TYPE.GENERAL)
                        {
                            textPosAdd = headBoxRightTextPosAdd;

                            fontToUse = smallFont;

                            MenuBase.DrawWrapStr(talkingParts[talkingWholeIndex].bits[talkingBitIndex].drawStr,
                                         fontToUse.Font, graphics, LowGame.spriteBatch, textScale, textPos + textPosAdd,
                                         Color.Orange, bitAlpha, true);
                        }
                        else
                        {
                            if (talkBoxTypeInt == (int)HudObj.HEAD_TYPE.NETTY)
                            {
                                textPosAdd = headBoxRightTextPosAdd;

                                fontToUse = largeFont;

                                MenuBase.DrawWrapStr(talkingParts[talkingWholeIndex].bits[talkingBitIndex].drawStr,
                                         fontToUse.Font, graphics, LowGame.spriteBatch, textScale, textPos + textPosAdd,
                                         Color.LightGreen, bitAlpha, true);
                            }
                            else
                            {
                                if (talkBoxTypeInt == (int)HudObj.HEAD_TYPE.SAM)
                                {
                                    MenuBase.DrawWrapStr(talkingParts[talkingWholeIndex].bits[talkingBitIndex].drawStr,
                                         fontToUse.Font, graphics, LowGame.spriteBatch, textScale, textPos + textPosAdd,
                                         Color.White, bitAlpha, true);
                                }
                                else
                                {
                                    //even more dinky
                                    MenuBase.DrawWrapStr(talkingParts[talkingWholeIndex].bits[talkingBitIndex].drawStr,
                                         bossFont.Font, graphics, LowGame.spriteBatch, textScale * 1.1f,
                                         textPos + headBoxEnemyPosAdd,
                                         Color.Tomato, bitAlpha, true);
                                }
                            }
                        }
                        fontToUse = smallFont;

                        // The proceed prompt is centered on the viewport and pulses through
                        // ProceedMessagePulseScale; its text may carry a button token.
                        proceedStrOfs = new Vector2((float)(graphics.GraphicsDevice.Viewport.Width / 2), 290.0f);
                        proceedStrOfs += viewHeightAdd;
                        fontToUse.DrawStringShadowed(StrButtonReplace(StringsMore.Proceed,
                            MidGameAccess), proceedStrOfs, Color.Wheat, 0.0f, HudObj.ProceedMessagePulseScale(MidGameAccess));

                        //end the batch

                        LowGame.spriteBatch.End();

                        LowGame.SpriteBatchBegin();
                    }
                }
            }
            else
            {
                //ammo and health display

                Vector2 drawPos = new Vector2(80, 60); //drawpos - 25 for the 1's digit...ugh

                Vector2 textPos = new Vector2(20.0f, -4.0f);

                // HUD origin: (80, -60) shifted by half the viewport width to the left and half
                // the height down. Viewports taller than the default use the default half height
                // instead.
                Vector2 healthPosz = new Vector2(drawPos.X, -drawPos.Y);
                if (graphics.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                {
                    healthPosz += new Vector2(-graphics.GraphicsDevice.Viewport.Width / 2,
                        MidGame.defaultResolutionHeightHalf);
                }
                else
                {
                    healthPosz += new Vector2(-graphics.GraphicsDevice.Viewport.Width / 2, graphics.GraphicsDevice.Viewport.Height / 2);
                }

                // On tall screens the text column also moves down by viewHeightAdd.
                if (graphics.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                {
                    drawPos += viewHeightAdd;
                }

                this.Pos = healthPosz / camInfo.Zoom;
                this.Pos -= camInfo.Pos;

                this.UniformScale = 1.0f / camInfo.Zoom;

                ForceAnimRefresh(updateThreadIndex);

                HeroObj heroObj = MidGameAccess.playerList[0];

                Vector2 hurtShakePos = Vector2.Zero;

                // The shake is frozen while paused.
                if (!MidGameAccess.FrameTimeAccess.Paused)
                {
                    hurtShakePos = ShakePosMake(heroObj.LastHurtTimer);
                }

                if (MidGame.DrawHUD && MidGame.hudType != MidGame.HUD_TYPE.NONE)
                {
                    Vector2 drawGunBars = new Vector2(20.0f, 0.0f);
                    if (graphics.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                    {
                        drawGunBars += viewHeightAdd;
                    }

                    // One-hit-kill mode skips the bars or numbers frame and shows the skull icon
                    // below.
                    if (MidGame.oneHitKillMode)
                    {
                        //...nothing here.
                    }
                    else if (MidGame.hudType == MidGame.HUD_TYPE.BARS)
                    {
                        LowGame.spriteBatch.Draw(hudSpriteBars, drawGunBars, Color.White);
                    }
                    else if (MidGame.hudType == MidGame.HUD_TYPE.NUMBERS)
                    {
                        LowGame.spriteBatch.Draw(hudSpriteNumbers, drawGunBars, Color.White);
                    }

                    if (MidGame.showSecretHintTreasureBox)
                    {
                        // The treasure hint's opacity comes from MidGame.treasureAroundDist.
                        LowGame.spriteBatch.Draw(hudTreasureBox, drawGunBars + new Vector2(150.0f, 80.0f), new Color(1.0f, 1.0f, 1.0f, MidGame.treasureAroundDist));
                    }

                    if (MidGame.oneHitKillMode)
                    {
                        LowGame.spriteBatch.Draw(
                            skullIcon,
                            (drawGunBars + new Vector2(32.0f, 20.0f)),
                            Color.White);
                    }
                    else if (MidGame.hudType == MidGame.HUD_TYPE.BARS)
                    {
                        // Bar width is health out of 200, and the source rectangle is cropped by
                        // the same fraction so the bar is cut, not stretched. Example: health 150
                        // gives 0.75 of the texture width.
                        float healthRatio = heroObj.Health;
                        float healthMax = 200;

                        float rationed = healthRatio / healthMax;

                        healthPosz = drawGunBars + new Vector2(38.0f, 17.0f);

                        healthPosz += hurtShakePos;

                        LowGame.spriteBatch.Draw(playerHealthBar, new Rectangle(
                            (int)healthPosz.X, (int)healthPosz.Y, (int)(playerHealthBar.Width * rationed),
                            playerHealthBar.Height),
                            new Rectangle?(new Rectangle(0, 0, (int)(playerHealthBar.Width * rationed), playerHealthBar.Height)),
                            Color.White);

                        float armorRatio = heroObj.Armor;
                        float armorMax = 200;

                        rationed = armorRatio / armorMax;

                        // Armor bar uses the same out-of-200 scale, 23 pixels below the health
                        // bar.
                        LowGame.spriteBatch.Draw(playerArmorBar, new Rectangle(
                            (int)healthPosz.X, (int)healthPosz.Y + 23, (int)(playerArmorBar.Width * rationed),
                            playerArmorBar.Height),
                            new Rectangle?(new Rectangle(0, 0, (int)(playerArmorBar.Width * rationed), playerArmorBar.Height)),
                            Color.White);
                    }
                }


                if (MidGame.bossCurrent != null)
                {
                    if (MidGame.DrawHUD && MidGame.hudType != MidGame.HUD_TYPE.NONE)
                    {

                        float healthRatio = MidGame.bossCurrent.Health;
                        float healthMax = MidGame.bossCurrent.HealthMax;

                        // Boss bar fill is Health / HealthMax on the bar width, centered across
                        // the screen at 8% of the viewport height.
                        float rationed = healthRatio / healthMax;

                        Vector2 healthPos = new Vector2(graphics.GraphicsDevice.Viewport.Width / 2, graphics.GraphicsDevice.Viewport.Height * 0.08f);
                        if (graphics.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                        {
                            healthPos += viewHeightAdd;
                        }

                        LowGame.spriteBatch.Draw(bossHealthBack, new Rectangle(
                            (int)healthPos.X - (bossHealthBack.Width / 2) - 10, (int)healthPos.Y - 19, bossHealthBack.Width, bossHealthBack.Height),
                            Color.White);

                        LowGame.spriteBatch.Draw(bossHealthBar, new Rectangle(
                            (int)healthPos.X - (bossHealthBack.Width / 2), (int)healthPos.Y, (int)(bossHealthBar.Width * rationed), bossHealthBar.Height),
                            new Rectangle?(new Rectangle(0, 0, (int)(bossHealthBar.Width * rationed), bossHealthBar.Height)),
                            Color.White);
                    }
                }

                if (MidGame.ChallengeMode == true)
                {
                    challengeHud.Draw(LowGame.spriteBatch, camInfo);
                }

                // Ends the sprite batch and begins a plain one for the number text.
                LowGame.spriteBatch.End();

                //hud messages
                LowGame.spriteBatch.Begin();

                BitmapFont msgFont = LowGame.fonts[4];

                //ammo counter
                drawPos.Y = drawPos.Y - 25; // This seems to make the numbers align properly

                // Each HUD row (health, then armor) is 30 pixels tall.
                float addToDrawPos = 30.0f;
                if (MidGame.hudType == MidGame.HUD_TYPE.NUMBERS)
                {
                    float healthRatio = heroObj.Health;
                    int health = (int)healthRatio;
                    // Health between 0 and 1 would round down to 0, so it shows as 1; 0.4 shows as
                    // 1.
                    if (healthRatio > 0 && healthRatio <= 1)
                    {
                        health = 1;
                    }
                    int armor = (int)heroObj.Armor;

                    // Health under 20 is drawn red as a warning.
                    if (health < 20)
                    {
                        msgFont.DrawStringShadowed(health.ToString(), drawPos + textPos + hurtShakePos, Color.Red);
                    }
                    else
                    {
                        msgFont.DrawStringShadowed(health.ToString(), drawPos + textPos + hurtShakePos, Color.White);
                    }
                    drawPos.Y = drawPos.Y + addToDrawPos;
                    if (!MidGameAccess.FrameTimeAccess.Paused)
                    {
                        // Fresh shake offset so the armor number moves apart from the health
                        // number.
                        hurtShakePos = ShakePosMake(heroObj.LastHurtTimer);
                    }
                    msgFont.DrawStringShadowed(armor.ToString(), drawPos + textPos + hurtShakePos, Color.White);
                    drawPos.Y = drawPos.Y + addToDrawPos;
                }
                else
                {
                    // Without numbers the same two rows are still skipped, so the gun icons start
                    // at the same height.
                    drawPos.Y = drawPos.Y + addToDrawPos * 2;
                }

                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();

                if (MidGame.DrawHUD && MidGame.hudType != MidGame.HUD_TYPE.NONE)
                {
                    drawPos.Y = drawPos.Y + GSGunIconBoxHud.spaceBetweenBoxes;

                    int i = 0;
                    for (; i < gunAmmos.Length; i++)
                    {
                        // The slot is mapped to a gun index; only collected guns are placed, and
                        // each one moves the next down a box height plus spacing, so icons stack
                        // with no gaps.
                        int getGun = heroObj.GetGunPossibleIndex(i);

                        if (heroObj.HeroPersistAccess.gunsCollected[getGun] == true)
                        {
                            gunAmmos[i].Pos = new Vector2(drawPos.X, drawPos.Y);
                            gunAmmos[i].Draw(LowGame.spriteBatch, camInfo);

                            drawPos.Y = (drawPos.Y + (GSGunIconBoxHud.ammoBoxHeight + GSGunIconBoxHud.spaceBetweenBoxes));
                        }
                    }

                    LowGame.spriteBatch.End();

                    LowGame.SpriteBatchBegin();

                    // Counts are drawn in a second batch after all boxes so the numbers sit on
                    // top.
                    i = 0;
                    for (; i < gunAmmos.Length; i++)
                    {
                        int getGun = heroObj.GetGunPossibleIndex(i);

                        if (heroObj.HeroPersistAccess.gunsCollected[getGun] == true)
                        {
                            gunAmmos[i].DrawCount(LowGame.spriteBatch, msgFont);
                        }
                    }

                    LowGame.spriteBatch.End();

                    LowGame.SpriteBatchBegin();
                }

                // The death cover is drawn over the gameplay HUD while the hero is dead.
                if (GetHero().IsDead())
                {
                    deathCover.Draw(graphics, ddraw, camInfo);
                }

                //wise words
                DrawHudMessage(graphics, 0.15f, camInfo);

                // The banner is drawn while its timer runs, after the HUD message.
                if (achMessageTimer > 0.0f)
                {
                    DrawAchMessage(graphics, camInfo);
                }
            }

            // The fade screen is drawn in both branches after everything else, so it covers the
            // HUD and overlay alike.
            DrawFadeScreen(graphics, camInfo);

            // A movie message is drawn again after the fade screen so it shows through a black
            // cover.
            if (movieMessage)
            {
                DrawHudMessage(graphics, 0.5f, camInfo);
            }
        }

        /// <summary>
        /// Passes each icon its own current gun type again so its look is refreshed.
        /// </summary>
        public void refreshAmmoIcons()
        {
            int i = 0;
            for (; i < gunAmmos.Length; i++)
            {
                int ammo = gunAmmos[i].CurrentGun;
                gunAmmos[i].SetGunType(ammo);
            }
        }

        /// <summary>
        /// Stretches the fade box from the screen origin over the viewport. Example: a 1280-wide
        /// viewport, 64-wide cell and zoom 1 give an X scale of 20.
        /// </summary>
        void DrawFadeScreen(GraphicsDeviceManager graphics, CamInfo camInfo)
        {
            // A negative alpha is clamped to zero.
            if (fadeScreenBox.Alpha <= 0.0f)
            {
                fadeScreenBox.Alpha = 0.0f;
            }

            fadeScreenBox.Pos = new Vector2(0.0f, 0.0f);
            fadeScreenBox.Scale =
                new Vector2((float)graphics.GraphicsDevice.Viewport.Width / (fadeScreenBox.CellWidth * camInfo.Zoom),
                    (float)graphics.GraphicsDevice.Viewport.Height / (fadeScreenBox.CellHeight * camInfo.Zoom));

            fadeScreenBox.Origin = new Vector2(0.0f, 0.0f);

            fadeScreenBox.Draw(LowGame.spriteBatch, camInfo);
        }

        /// <summary>
        /// Uses 12 units per character for the box width.
        /// </summary>
        public void DrawTextBox(Vector2 startPos, CamInfo camInfo, string str)
        {
            DrawTextBox(startPos, camInfo, str, 12.0f);
        }

        /// <summary>
        /// An empty string draws nothing. Otherwise the box is placed at startPos with width =
        /// length × letterSize (20 characters at 12 give 240) at full opacity.
        /// </summary>
        public void DrawTextBox(Vector2 startPos, CamInfo camInfo, string str, float letterSize)
        {
            if (str != "")
            {
                textBox.Offset = startPos;
                textBox.setWidth((str.Length * letterSize));
                textBox.Alpha = 1.0f;

                textBox.Draw(LowGame.spriteBatch, camInfo);
            }
        }

        /// <summary>
        /// Scale between 0.70 and 0.80, following sin(2 × total seconds), so one pulse takes π
        /// seconds.
        /// </summary>
        public static float ProceedMessagePulseScale(MidGame midGame)
        {
            return (0.75f + (float)Math.Sin(2.0f * midGame.FrameTimeAccess.totalSeconds) * 0.05f);
        }

        /// <summary>
        /// Draws the banner centered across the screen at Y 250 (plus viewHeightAdd on tall
        /// screens) on a half-transparent box sized 12 units per character. It adds the achievement
        /// icon when achUnlockIndex is 0 or more, and draws nothing for an empty string.
        /// </summary>
        void DrawAchMessage(GraphicsDeviceManager graphics, CamInfo camInfo)
        {
            if (achString != string.Empty)
            {
                Vector2 drawPos = new Vector2(graphics.GraphicsDevice.Viewport.X + graphics.GraphicsDevice.Viewport.Width * 0.5f,
                    (float)graphics.GraphicsDevice.Viewport.Y + (float)graphics.GraphicsDevice.Viewport.Height);

                // Overrides the bottom-edge Y computed above with a fixed height.
                drawPos.Y = 250.0f;

                if (graphics.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight)
                {
                    drawPos += viewHeightAdd;
                }

                //draw box.
                textBox.Alpha = 0.5f;
                textBox.Offset = drawPos;

                float letterSize = 12.0f;

                textBox.setWidth((achString.Length * letterSize));
                textBox.Draw(LowGame.spriteBatch, camInfo);

                if (achUnlockIndex >= 0)
                {
                    // Draws the icon for the achievement being announced, using the menu's shared
                    // instance.
                    AchievementMenu.staticThis.DrawDuringUnlock(graphics, camInfo, achUnlockIndex);
                }

                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();

                BitmapFont msgFont = LowGame.fonts[4];

                msgFont.DrawStringShadowed(achString, drawPos, Color.Wheat);

                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();
            }
        }

        /// <summary>
        /// Draws the current message in three phases from the two timers. Fade-in alpha is (300 −
        /// switch) / 300, so switch 75 gives 0.75. Fade-out alpha is switch / 300 in gray, and the
        /// hold is full Wheat. When no phase applies, nothing is drawn but the batch is still
        /// flushed.
        /// </summary>
        void DrawHudMessage(GraphicsDeviceManager graphics, float drawHeightPerc, CamInfo camInfo)
        {
            if (hudString != string.Empty)
            {
                Vector2 drawPos = new Vector2(graphics.GraphicsDevice.Viewport.X + graphics.GraphicsDevice.Viewport.Width * 0.5f,
                    (float)graphics.GraphicsDevice.Viewport.Y + (float)graphics.GraphicsDevice.Viewport.Height);

                if (!movieMessage)
                {
                    // Ordinary messages sit at Y 120; movie messages sit at half the viewport
                    // height and do not take the tall-screen shift.
                    drawPos.Y = 120.0f;
                }
                else
                {
                    drawPos.Y = 0.5f * graphics.GraphicsDevice.Viewport.Height;
                }

                if (graphics.GraphicsDevice.Viewport.Height > MidGame.defaultResolutionHeight && !movieMessage)
                {
                    drawPos += viewHeightAdd;
                }

                // The box is drawn only in one of the three phases.
                bool textDraw = false;


                if (messageTimer > 0.0f && messageSwitchTimer > 0.0f)
                {
                    textDraw = true;
                    // Box and text use the same alpha formula, so they fade together.
                    textBox.Alpha = (scaleInTime - messageSwitchTimer) / scaleInTime;
                }
                else if (messageTimer <= 0.0f && messageSwitchTimer > 0.0f)
                {
                    textDraw = true;
                    textBox.Alpha = (messageSwitchTimer) / (fadeOutTime);
                }
                else if (messageTimer > 0.0f)
                {
                    textDraw = true;
                    textBox.Alpha = 1.0f;
                }

                if (textDraw == true)
                {
                    textBox.Offset = drawPos;
                    float letterSize = 12.0f;

                    textBox.setWidth((hudString.Length * letterSize));
                    textBox.Draw(LowGame.spriteBatch, camInfo);
                }

                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();

                BitmapFont msgFont = LowGame.fonts[4];

                if (messageTimer > 0.0f && messageSwitchTimer > 0.0f)
                {
                    float alphaer = (scaleInTime - messageSwitchTimer) / scaleInTime;
                    // Multiplying the color by the fade value scales all four channels, alpha
                    // included.
                    msgFont.DrawStringShadowed(hudString, drawPos,
                        Color.White * alphaer);
                }
                else if (messageTimer <= 0.0f && messageSwitchTimer > 0.0f)
                {
                    float alphaer = (messageSwitchTimer) / (fadeOutTime);
                    msgFont.DrawStringShadowed(hudString, drawPos,
                        Color.Gray * alphaer);
                }
                else if (messageTimer > 0.0f)
                {
                    msgFont.DrawStringShadowed(hudString, drawPos,
                        Color.Wheat);
                }

                LowGame.spriteBatch.End();

                LowGame.SpriteBatchBegin();
            }
        }

        /// <summary>
        /// Shift = half the viewport height minus half the default height. Example: a 1080 viewport
        /// and a half default of 360 give 540 − 360 = 180; smaller viewports give a negative shift.
        /// </summary>
        static public void UpdateViewAdd(GraphicsDeviceManager graphics)
        {
            viewHeightAddY = graphics.GraphicsDevice.Viewport.Height / 2;
            viewHeightAddY -= MidGame.defaultResolutionHeightHalf;
            viewHeightAdd = new Vector2(0, viewHeightAddY);
        }

        //not used anymore
        override public void Draw(GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
        }
    }
}
