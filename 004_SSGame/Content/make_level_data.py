#!/usr/bin/env python3
"""Writes the first action level `level1` and the data its hero, guns, shots and HUD load (art
blank), in the same formats as make_menu_data.py. Run from this folder."""
from make_menu_data import write, name_path, joint, CAM

def coll_rect(cid, flags, x, y, half_x, half_y, bind=-1):
    # id, name, bound joint (-1: placed where the file puts it; 0: on the root, moving with the
    # object), style (1 rect), flags, material (3 dirt), pos x y, angle, scale x y, half size x y,
    # radius, line end x y
    return [cid, "coll" + str(cid), bind, 1, flags, 3, x, y, 0, 1, 1, half_x, half_y, 0, 0, 0]

def draw_node(name, joints=(), colls=()):
    """joints: (id, parent id, x, y) besides the root joint 0; colls: coll node line lists."""
    lines = joint(0, -1, "root", 1)
    for jid, parent, x, y in joints:
        j = joint(jid, parent, "joint" + str(jid), 0)
        j[3], j[4] = x, y
        lines += j
    coll_lines = [len(colls)]
    for c in colls:
        coll_lines += c
    write(name_path("drawnodes", name, ".drawnode"),
          [0.4, 0] + CAM + [0, 1 + len(joints)] + lines + [0, 0] + coll_lines + [0])

def gameplay(name, ref_pose, count, frame_end=1):
    anims = [name + "_" + str(i) for i in range(count)]
    write(name_path("gameplay", name, ".gameplay"), [ref_pose, count] + anims)
    for anim in anims:
        # FrameStart, FrameEnd, Looping, keyed channels
        write(name_path("anims", anim, ".anim"), [0, frame_end, True, 0])

def obj(type_name, oid, node, gameplay_name, x, y, props=(), scale=None):
    # type, two empty byte blocks, blend not set, id, draw node, has gameplay, gameplay,
    # placeholder, load mask, pos x, pos y, [scale x, y: mask bits 2, 4], property count (name and
    # value lines), properties
    lines = [type_name, 0, 0, -1, oid, node, gameplay_name != ""]
    if gameplay_name != "":
        lines.append(gameplay_name)
    lines += [False, 0, x, y] if scale is None else [False, 6, x, y, scale[0], scale[1]]
    lines += [2 * len(props)]
    for prop_name, value in props:
        lines += [prop_name, value]
    return lines

SOLID = 64

# Volumes (and MenuBase) use `rectVol`: one rectangle, sized by the object's scale.
draw_node("rectVol", [], [coll_rect(0, 0, 0, 0, 50, 50)])

# The hero (HeroObj spawns SamSkelObj `hero\sam__2` with gameplay `hero\sam`): joints the hero
# indexes: right shoulder 14 -> right gun exit 16, left shoulder 18, neck 21.
# Its body is one rectangle on the root, hit as the hero (ALL_HERO).
draw_node("hero\\sam__2", [(14, 0, 0, 40), (16, 14, 30, 0), (18, 0, 0, 40), (21, 0, 0, 50)],
          [coll_rect(0, 1, 0, 0, 100, 300, 0)])
gameplay("hero\\sam", "hero\\sam__2", 23)        # HeroObj.ANIMS_RUN_SHOOT

draw_node("hero\\reticulefar")                 # gameplay hero\reticule (menu data)
draw_node("hero\\gunstacker")
gameplay("hero\\gunstacker", "hero\\gunstacker", 1)

# Guns (HeroGun.ANIMS: 6 clips), with the joints each indexes: tip 2 (laser also 15), stacker.
for gun, stacker in [("MachinePistol", 36), ("shotgun", 24), ("lasergun", 36),
                     ("rocketlaunchergun", 20), ("chainsawgun", 20),
                     ("grenadelaunchergun", 20), ("flamethrowergun", 20)]:
    extra = [(15, 0, 0, 0)] if gun == "lasergun" else []
    draw_node("hero\\" + gun, [(2, 0, 30, 0)] + extra + [(stacker, 0, 0, 0)])
    gameplay("hero\\" + gun, "hero\\" + gun, 6)

# Shot lists the guns and the hero fill at post load: gameplay (ANIMS count), draw node = ref pose.
# Shots start flying on a random inner frame (1 .. FrameEnd - 2): their clips have frames 0..2.
for shot, count in [("shots\\pistolshot", 2), ("shots\\lasershot", 2), ("shots\\hero_rocket", 2),
                    ("shots\\hero_grenade", 2), ("shots\\flameshot", 2), ("hero\\jumppad", 5),
                    ("EFFECTS\\explosioncloud", 1)]:
    draw_node(shot)
    gameplay(shot, shot, count, 3 if shot.startswith("shots") else 1)
draw_node("shots\\shotgunshot")                # ShotgunShot, gameplay shots\pistolshot

# The HUD (HudObj plays clip 0; its talking heads the 7 moods of menus\\headtalknet).
draw_node("menus\\hud_ingame")
gameplay("menus\\hud_ingame", "menus\\hud_ingame", 1)
for head in ["menus\\headtalksam", "menus\\headtalkGeneral"]:
    draw_node(head)
    gameplay(head, head, 7)

# Level geometry (EnvObj, static scenery): a solid floor whose top is at y 0.
draw_node("level1\\ground", [], [coll_rect(0, SOLID, 0, -50, 4000, 50)])

# The effect lists every action level holds (sparks, special effects, decals).
draw_node("fxsparklist")
draw_node("fxdecallist")

# A damage volume on the floor left of the start (its node tests with any flag: BULLET here).
draw_node("level1\\damagevol", [], [coll_rect(0, 8192, 0, 0, 50, 50, 0)])

# Weapons and pickups right of the start, one of each kind (ids from 100). All play gameplay
# hero\healthpup1 (menu data: float, picked up, no grab), equipment hero\shotgunpup; the hero touches
# their root-bound rectangle with HeroObj.pickupCollFlags (4).
PICKUPS = [("GameClasses.GunPupShotgun", "hero\\shotgunpup"), ("GameClasses.GunPupTommygun", "hero\\tommygunpup"),
           ("GameClasses.GunPupLasergun", "hero\\lasergunpup"), ("GunPupRocketgun", "hero\\rocketlauncherpup"),
           ("GunPupGrenadeGun", "hero\\grenadelauncherpup"), ("GameClasses.GunPupFlamethrower", "hero\\flamethrowerpup"),
           ("GameClasses.GunPupChainsaw", "hero\\chainsawpup"), ("MGunAmmoPup", "hero\\mgunammopup"),
           ("ShotgunAmmoPup", "hero\\shotgunammopup"), ("GameClasses.LaserAmmoPup", "hero\\laserammopup"),
           ("RocketAmmoPup", "hero\\rocketammopup"), ("GameClasses.GrenadeAmmoPup", "hero\\grenadeammopup"),
           ("GameClasses.FlameAmmoPup", "hero\\flameammopup"), ("HealthPill", "hero\\healthpup1"),
           ("GameClasses.HealthVial", "hero\\healthpup2"), ("GameClasses.HealthFlask", "hero\\healthpup3"),
           ("GameClasses.HealthBox", "hero\\healthpup4"), ("HealthMaxCannoli", "hero\\Cannoli"),
           ("ArmorShard", "hero\\armorpup1"), ("GameClasses.ArmorHelmet", "hero\\armorpup2"),
           ("ArmorYellowVest", "hero\\armorpup3"), ("GameClasses.ArmorGreenVest", "hero\\armorpup4"),
           ("ArmorBlueVest", "hero\\armorpup5"), ("GameClasses.ArmorBigVest", "hero\\armorpup6"),
           ("BackpackSmall", "hero\\backpackpup1"), ("GameClasses.BackpackBig", "hero\\backpackpup2"),
           ("GameClasses.InvincPup", "hero\\invincpup"), ("SuperSpeedPup", "hero\\superSpeedpup"),
           ("GameClasses.JumppadPup", "hero\\jumppadpup"), ("GunstackerPup", "hero\\Gunstackerpup"),
           ("PiePup", "hero\\piepickup")]

def pickup_objects():
    gameplay("hero\\shotgunpup", "hero\\shotgunpup", 3)
    placed = []
    for i, (type_name, node) in enumerate(PICKUPS):
        draw_node(node, [], [coll_rect(0, 4, 0, 0, 40, 100, 0)])
        # The pie unlocks the challenge its property names (it indexes the challenge arrays).
        props = [("ChallengeUnlocked", 0)] if type_name == "PiePup" else []
        placed.append(obj(type_name, 100 + i, node, "", 300 + 55 * i, 40, props))
    return placed

def enemy_objects():
    """Enemies far right of the start (x > 2500): a firecracker soldier (SoldierBase, uniform
    scale 0.22, rocket joint 12), a small biomech and a marshhopper spawner; their bodies are hit
    as enemies."""
    body = [coll_rect(0, 16, 0, 300, 150, 400, 0)]          # CollNode.ALL_ENEMY
    draw_node("monsters\\Firecracker", [(12, 0, 0, 500)], body)
    gameplay("monsters\\Firecracker", "monsters\\Firecracker", 11, 10)   # SoldierBase.ANIMS
    draw_node("shots\\Rocketer_shot")
    gameplay("shots\\Rocketer_shot", "shots\\Rocketer_shot", 1, 3)
    draw_node("monsters\\Marshhopper", [], body)
    gameplay("monsters\\Marshhopper", "monsters\\Marshhopper", 3, 10)     # Marshhopper.ANIMS
    draw_node("monsters\\spawner_marshhopper", [], [coll_rect(0, 0, 0, 0, 50, 50)])   # a volume
    # BiomechSmall: arm joints 23 -> 71, laser limb 24; its laser flies with shots\\lasershot clips.
    # Its root is at the hip, 580 above its feet (BiomechBase.footDownTestLenBase).
    draw_node("monsters\\biomechsmall", [(23, 0, 0, 0), (71, 23, 200, 0), (24, 0, 200, 0)],
              [coll_rect(0, 16, 0, -200, 150, 400, 0)])
    gameplay("monsters\\biomechsmall", "monsters\\biomechsmall", 9, 10)  # BiomechBase.ANIMS
    draw_node("shots\\biomech_laser")
    # The floor near x 0 stops colliding once the camera is beyond its update range: a second
    # piece of it lies under the enemies.
    return [obj("GameClasses.EnvObj", 10, "level1\\ground", "", 3000, 0, [("CollOn", True)]),
            obj("FirecrackerSoldier", 7, "monsters\\Firecracker", "", 3000, 100),
            obj("GameClasses.BiomechSmall", 9, "monsters\\biomechsmall", "", 3200, 100),
            obj("GameClasses.SpawnerMarsh", 8, "monsters\\spawner_marshhopper", "", 3400, 100,
                [("TimeBetweenSpawns", 2.0), ("MaxAlive", 2)])]

# ---------------------------------------------------------------------------------------------
# Levels. Each level is a list of objects; `place` gives each the next free id of its section in its
# level and returns it (for links). Every story level has a floor, the hero start (x 0), and its exit at
# EXIT_X; what the level holds in between is placed by the sections below, each in its own
# x band: dialog, movies, music 200..1500; level objects 1500..4000; enemies 4000..6000;
# bosses 6000..7800. Each section numbers its objects from its own base (begin_section below).
STORY_LEVELS = ["level1", "level2", "level2more", "level3", "level4", "egyptboss", "level5",
                "level6", "level7", "level8", "level9", "hamsterboss", "level10", "level11",
                "level12", "level13", "level14", "finalboss"]     # NewGameMenu.levelStrNames
CHALLENGE_LEVELS = ["challenge" + str(i) for i in range(1, 13)]  # ChallengeMenu.challengeStrNames
EXIT_X = 8000
levels = {}
next_ids = {}     # (level, section's first id) -> next free id
section_base = 1  # each section numbers its objects from its own base: ids stay put when
                  # another section places more
exits = {}        # level -> id of its exit (LoadLevelVolume)

def begin_section(base):
    global section_base
    section_base = base

def place(level, type_name, node, gameplay_name, x, y, props=(), scale=None):
    key = (level, section_base)
    oid = next_ids.get(key, section_base)
    next_ids[key] = oid + 1
    levels[level].append(obj(type_name, oid, node, gameplay_name, x, y, props, scale))
    return oid

def new_level(level):
    """A level with the effect lists every action level holds."""
    levels[level] = []
    for type_name, node in [("GameClasses.FxSparkLists", "fxsparklist"),
                            ("GameClasses.FxListSpecial", "fxsparklist"),
                            ("GameClasses.FxDecalLists", "fxdecallist")]:
        place(level, type_name, node, "", 0, 0)

def write_level(level):
    objects = levels[level]
    write(name_path("levels", level, ".level"),
          [0.15, 0] + CAM +
          # object id counter, layer id counter, layers
          [max(n for (l, _), n in next_ids.items() if l == level), 1, 1,
           "EditLayer", 0, "Layer0", True, 0, 0, 0, 1, 0, len(objects)] +
          sum(objects, []))

# level1: the first level's own objects (ids as they were), then the chain gives it its exit.
levels["level1"] = [obj("GameClasses.EnvObj", 1, "level1\\ground", "", 0, 0, [("CollOn", True)]),
                    obj("HeroWarp", 2, "rectVol", "", 0, 100, [("HeroStart", True)]),
                    obj("DamageVolume", 6, "level1\\damagevol", "", -600, 50),
                    obj("GameClasses.FxSparkLists", 3, "fxsparklist", "", 0, 0),
                    obj("GameClasses.FxListSpecial", 4, "fxsparklist", "", 0, 0),
                    obj("GameClasses.FxDecalLists", 5, "fxdecallist", "", 0, 0)] + enemy_objects()
levels["level1"] += pickup_objects()
next_ids[("level1", 1)] = 100 + len(PICKUPS)


def story_levels():
    """Story levels (NewGameMenu.levelStrNames): floor pieces, the hero start, and the exit that
    loads the next level."""
    for level in STORY_LEVELS[1:]:
        new_level(level)
        for x in range(0, EXIT_X + 1, 8000):
            place(level, "GameClasses.EnvObj", "level1\\ground", "", x, 0, [("CollOn", True)])
        place(level, "HeroWarp", "rectVol", "", 0, 100, [("HeroStart", True)])
    for i, level in enumerate(STORY_LEVELS[:-1]):
        x = 4500 if level == "level1" else EXIT_X
        exit_id = next_ids[(level, 1)]
        exits[level] = place(level, "LoadLevelVolume", "rectVol", "", x, 200,
                             [("NewLevelName", STORY_LEVELS[i + 1]), ("ChangeLevelLink", exit_id)],
                             (2, 4))


def challenge_levels():
    """Challenge levels (ChallengeMenu.challengeStrNames)."""
    pass


def enemies_part1():
    """Soldiers, biomechs, gnarrs, dinos, chimputees, gollems, horses, worms and their spawners
    (band x 4000..5000 of a story level)."""
    pass


def enemies_part2():
    """Fleas, vuvus, kamikazes, scarabs, caterfighters, spiders, fireballs and their spawners
    (band x 5000..6000 of a story level)."""
    pass


def boss_data():
    """Draw nodes, gameplay data and clips the bosses, their shots and minions load: the joints
    their code indexes, a body hit as an enemy (bound to the root), one clip per ANIMS entry.
    Clips run 30 frames (the frame events the code waits for lie below that)."""
    def body(half_x, half_y, y=0, cid=0):
        return coll_rect(cid, 16, 0, y, half_x, half_y, 0)            # CollNode.ALL_ENEMY

    def monster(name, joints, colls, clips, frame_end=30):
        draw_node(name, joints, colls)
        gameplay(name, name, clips, frame_end)

    # BossBeacon: IDLE, IDLE_BREAK1, IDLE_BREAK2, DIE, GETHIT_LAYER.
    monster("hero\\beacon", [], [body(150, 150)], 5)
    # HamsterBoss: mouth 10, grenade exits 17 and 14, tongue 251 -> 252, back spikes 253..255.
    monster("monsters\\hamsterboss", [(10, 0, 300, 100), (14, 0, 0, 300), (17, 0, 50, 300),
                                      (251, 0, 300, 100), (252, 0, 900, 100), (253, 0, -200, 200),
                                      (254, 0, -250, 150), (255, 0, -300, 100)],
            [body(200, 200, 50)], 14)
    monster("monsters\\hamsterwheelmiddle", [], [], 1)
    monster("monsters\\hamsterwheelseg", [], [], 1)
    monster("shots\\hamstershot", [], [], 1, 3)
    # GorillaBoss: grenade exits 11..13, blade 15, jets 19..23 with flames 24..28 (a jet is shot
    # off through the collision node bound to it), laser 32.
    jets = [(19 + i, 0, -200 + 100 * i, 0) for i in range(5)]
    flames = [(24 + i, 19 + i, 0, -100) for i in range(5)]
    monster("monsters\\gorillaboss", [(11, 0, 100, 200), (12, 0, 150, 200), (13, 0, 200, 200),
                                      (15, 0, 300, 100)] + jets + flames + [(32, 0, 150, 300)],
            [body(250, 300, 150)] + [coll_rect(1 + i, 16, 0, 0, 60, 60, 19 + i) for i in range(5)],
            16)
    monster("monsters\\Chimputee", [(1, 0, 0, -100), (9, 0, 100, 50)], [body(100, 150)], 8)
    monster("shots\\banana", [], [], 1, 3)
    monster("shots\\gorillablade", [], [], 1, 3)
    # SheMech: arm 23 -> 71, laser 24, kiss 513; the root is at the hip, 600 above its feet.
    monster("monsters\\shemech", [(23, 0, 0, 0), (71, 23, 200, 0), (24, 0, 200, 0),
                                  (513, 0, 100, 300)], [body(150, 400, -200)], 9)
    monster("shots\\mech_rocket", [(4, 0, -30, 0)], [], 1, 3)
    monster("shots\\biomech_kiss", [], [], 1, 3)
    # Thalas: helmet 11, armor 78, grenade exit 79, armor light 109; its head is coll node 0.
    monster("monsters\\thalas", [(11, 0, 100, 100), (78, 0, 0, 0), (79, 0, 100, -50),
                                 (109, 0, 0, 50)], [body(200, 150)], 8)
    monster("monsters\\Thalas_mask", [], [], 3)          # DinoArmorBase: GLOW, GETHIT_LAYER, DESTROYED
    monster("shots\\Bomber_shot", [(1, 0, 0, 0)], [], 1, 3)
    # GeneralBoss: IDLE, FLOAT, SHOOT, DIE.
    monster("monsters\\general_fight", [], [body(400, 600)], 4)
    # FinalBoss: boot exits 6..8, chest 13, heads 37 / 559 / 603 / 604, blade 25 -> 1066, missile
    # exit 432, claw 474 (uniform scale 2.8).
    monster("monsters\\FinalBoss", [(6, 0, 50, -100), (7, 0, 80, -100), (8, 0, 110, -100),
                                    (13, 0, 0, 150), (25, 0, 100, 100), (1066, 25, 150, 0),
                                    (37, 0, 0, 250), (559, 0, 0, 250), (603, 0, -40, 250),
                                    (604, 0, 40, 250), (432, 0, 50, 200), (474, 0, 120, 50)],
            [body(150, 250, 100)], 14)
    monster("shots\\spider_rocket", [(4, 0, -30, 0)], [], 1, 3)
    monster("shots\\catshot_laser", [], [], 1, 3)
    monster("shots\\circleshot", [], [], 1, 3)
    # An arena wall (hamsterboss): low enough for the hero to jump, high enough to turn the wheel.
    draw_node("bosses\\wall", [], [coll_rect(0, SOLID, 0, 100, 50, 100)])
    monster("monsters\\femikaze", [(460, 0, 0, 50), (461, 0, 0, 100)], [body(100, 200, 200)], 7)


def movie(level, x, y, focus, wait=1000.0, scale=None):
    """A movie director at x, y whose one movie info pans the camera to `focus` and waits."""
    info = place(level, "GameClasses.MovieInfoVolume", "rectVol", "", focus[0], focus[1],
                 [("TravelTime", 500.0), ("WaitTime", wait)])
    return place(level, "GameClasses.MovieDirectorVolume", "rectVol", "", x, y,
                 [("StartMovieInfoLink", info)], scale)


def boss_movies(level, x, y):
    """A boss's movies, each panning to the boss at x, y (a director needs its first movie info):
    the intro (walking into it at x 6200 starts it; a started director counts as active, so it is
    also the boss's trigger), and the dying and closing movies, which code forces on: they lie
    high above the floor, where the hero never stands."""
    return [movie(level, 6200, 300, (x, y), scale=(2, 6)),
            movie(level, x, 5000, (x, y)), movie(level, x, 5200, (x, y))]


def boss_stages(level, x):
    """Three boss volumes the boss switches on at its health marks (Stage1Vol..Stage3Vol)."""
    return [(name, place(level, "GameClasses.BossVolume", "rectVol", "", x + 100 * i, 4000,
                         [("Name", name)]))
            for i, name in enumerate(["Stage1Vol", "Stage2Vol", "Stage3Vol"])]


def boss_beacon(level, boss, x, closing, beacon="BossBeacon", props=()):
    """The beacon hidden in the boss: when the boss is dead it flies out to a point above the
    floor; shot down, it plays the closing movie and changes level through the exit."""
    target = place(level, "GameClasses.Volume", "rectVol", "", x - 300, 150)
    link = [("LoadLevelVolumeLink", exits[level])] if level in exits else []
    return place(level, beacon, "hero\\beacon", "", x, 300,
                 [("TargetBossLink", boss), ("TargetPosLink", target),
                  ("PostMovieDirLink", closing)] + link + list(props))


def bosses():
    """Bosses, their beacons and boss volumes (band x 6000..7800)."""
    boss_data()
    # The floor pieces stop colliding once the camera is beyond their update range (their centres
    # lie at x 0 and 8000): one more piece lies under each arena.
    for level in ["egyptboss", "hamsterboss", "level3", "level7", "level9", "finalboss"]:
        place(level, "GameClasses.EnvObj", "level1\\ground", "", 7000, 0, [("CollOn", True)])
    # egyptboss: the gorilla (HudObj's talk 16, "Boss1 chim dead": the first boss, with chimps),
    # flying in its fly volume above the floor.
    level = "egyptboss"
    intro, dying, closing = boss_movies(level, 7000, 600)
    fly = place(level, "GameClasses.Volume", "rectVol", "", 7000, 650, scale=(14, 7))
    boss = place(level, "CloudberryKingdom.GorillaBoss", "monsters\\gorillaboss", "", 7000, 600,
                 [("TriggerLink", intro), ("DyingMovieDirectorLink", dying), ("FlyVolumeId", fly)]
                 + boss_stages(level, 7000))
    boss_beacon(level, boss, 7000, closing)
    # hamsterboss: the hamster comes out of the middle of three tubes in the ceiling and rolls in
    # its wheel between two walls; it turns 490 short of a wall, so the tubes it walks to lie
    # within that.
    level = "hamsterboss"
    intro, dying, closing = boss_movies(level, 7000, 300)
    tubes = [("Tube%dLink" % (i + 1), place(level, "GameClasses.Volume", "rectVol", "", x, 900))
             for i, x in enumerate([6700, 7000, 7300])]
    for x in [6050, 7950]:
        place(level, "GameClasses.EnvObj", "bosses\\wall", "", x, 0, [("CollOn", True)])
    boss = place(level, "HamsterBoss", "monsters\\hamsterboss", "", 7000, 200,
                 [("TriggerLink", intro), ("DyingMovieDirectorLink", dying)] + tubes
                 + boss_stages(level, 7000))
    boss_beacon(level, boss, 7000, closing)
    # level3: a biomech boss (no trigger: it fights when the hero comes near).
    level = "level3"
    closing = movie(level, 7000, 5200, (7000, 300))
    boss = place(level, "BiomechBaseBoss", "monsters\\biomechsmall", "", 7000, 600)
    boss_beacon(level, boss, 7000, closing)
    # level7: an armored Thalas, flying in its idle volume.
    level = "level7"
    intro, closing = movie(level, 6200, 300, (7000, 500), scale=(2, 6)), movie(level, 7000, 5200, (7000, 500))
    idle = place(level, "GameClasses.Volume", "rectVol", "", 7000, 500, scale=(14, 6))
    boss = place(level, "ProjectMercury.GameClasses.Thalas", "monsters\\thalas", "", 7000, 500,
                 [("HasArmor", True), ("TriggerLink", intro), ("IdleVolLink", idle)])
    boss_beacon(level, boss, 7000, closing)
    # level9: the shemech walks in during its intro until it reaches its movie target, and taunts.
    level = "level9"
    intro, dying, closing = boss_movies(level, 7000, 300)
    target = place(level, "GameClasses.Volume", "rectVol", "", 7300, 300, scale=(4, 8))
    boss = place(level, "SheMech", "monsters\\shemech", "", 7500, 700,
                 [("TriggerLink", intro), ("MovieTargetLink", target), ("DyingMovieDirectorLink", dying)]
                 + boss_stages(level, 7000))
    boss_beacon(level, boss, 7000, closing)
    # finalboss: the general fights first; dead, it flies (during its long movie) into the final
    # boss's chest joint, which wakes the final boss. The final beacon has no exit to open: beaten,
    # it rolls the credits, switches on its credits-fight volume and ends the game.
    level = "finalboss"
    intro, dying, closing = boss_movies(level, 7000, 400)
    general_dying, fly_movie, missile_movie, face_movie = [
        movie(level, 7300, 5400 + 200 * i, (7300, 700), wait)
        for i, wait in enumerate([1000.0, 20000.0, 1000.0, 1000.0])]
    area = place(level, "GameClasses.Volume", "rectVol", "", 7000, 700, scale=(14, 14))
    health_vol, credits_vol = [place(level, "GameClasses.BossVolume", "rectVol", "", 7000 + 100 * i, 4400,
                                     [("Name", name)])
                               for i, name in enumerate(["HeathVolTrigger", "CreditsFightTrigger"])]
    boss = place(level, "Tharsis.Game.FinalBoss", "monsters\\FinalBoss", "", 7300, 420,
                 [("BoundaryVolLink", area), ("HeathVolTriggerLink", health_vol),
                  ("MissileMovieDirectorLink", missile_movie), ("FaceMovieDirectorLink", face_movie),
                  ("DyingMovieDirectorLink", dying)]
                 + boss_stages(level, 7000))
    place(level, "GeneralBoss", "monsters\\general_fight", "", 6800, 600,
          [("DyingMovieDirectorLink", general_dying), ("DeadFlyMovieDirectorLink", fly_movie),
           ("FinalBossLink", boss)])
    boss_beacon(level, boss, 7000, closing, "FinalBossBeacon", [("CreditsFightTriggerLink", credits_vol)])


def level_objects():
    """Scenery, machinery and volumes (band x 1500..4000)."""
    pass


def dialog_movies_music():
    """Dialog, movies, subtitles and music volumes (band x 200..1500)."""
    pass


story_levels()
begin_section(1)
challenge_levels()
begin_section(1000)
enemies_part1()
begin_section(2000)
enemies_part2()
begin_section(3000)
bosses()
begin_section(4000)
level_objects()
begin_section(5000)
dialog_movies_music()
for level in levels:
    write_level(level)
