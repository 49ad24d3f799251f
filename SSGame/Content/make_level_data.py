#!/usr/bin/env python3
"""Writes the first action level `level1` and the data its hero, guns, shots and HUD load (art
blank), in the same formats as make_menu_data.py. Run from this folder."""
import struct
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

def gameplay(name, ref_pose, count, frame_end=1, once=()):
    anims = [name + "_" + str(i) for i in range(count)]
    write(name_path("gameplay", name, ".gameplay"), [ref_pose, count] + anims)
    for i, anim in enumerate(anims):
        # FrameStart, FrameEnd, Looping (the clips in `once` play once), keyed channels
        write(name_path("anims", anim, ".anim"), [0, frame_end, i not in once, 0])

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
# HeroObj.ANIMS_RUN_SHOOT. The layered one-shots the hero waits out (recoil, reload, jump pad
# throw, weapon swap) end: a looping swap never ends, and the gun stops following the aim.
gameplay("hero\\sam", "hero\\sam__2", 23, once=[5, 20, 21, 22])

draw_node("hero\\reticulefar")                 # gameplay hero\reticule (menu data)
draw_node("hero\\gunstacker")
gameplay("hero\\gunstacker", "hero\\gunstacker", 1)

# Guns (HeroGun.ANIMS: 6 clips), with the joints each indexes: tip 2 (laser also 15), stacker.
for gun, stacker in [("MachinePistol", 36), ("shotgun", 24), ("tommygun", 36), ("lasergun", 36),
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


# Secrets per story level (SecretsMenu.levelSecrets): level N owns the numbers N*10 and up.
SECRET_COUNTS = [9, 4, 3, 4, 5, 1, 4, 4, 5, 4, 5, 1, 4, 3, 4, 3, 2, 1]
game_ending = {}  # finalboss -> id of its GameEndingVolume (a trigger: links may wait on it)

def story_levels():
    """Story levels (NewGameMenu.levelStrNames): floor pieces, the hero start, the exit that
    loads the next level (finalboss: the GameEndingVolume), and left of the start the level's
    secrets: MessageVolumes with a SecretIndex (finding one unlocks it; a start from the Secrets
    menu puts the hero there)."""
    warps = {"level1": 2}
    for level in STORY_LEVELS[1:]:
        new_level(level)
        # A floor piece collides only while the camera is within its update range (EnvObj: 1700):
        # one every 2000. level4's UpdateModVolume (modifier 2) halves that range: one every 1000.
        for x in range(0, EXIT_X + 1, 1000 if level == "level4" else 2000):
            place(level, "GameClasses.EnvObj", "level1\\ground", "", x, 0, [("CollOn", True)])
        warps[level] = place(level, "HeroWarp", "rectVol", "", 0, 100, [("HeroStart", True)])
        # As in level1, the floor under the start loads first: the hero joins the level right
        # after it, so it updates (and collides) before the hero's first step, which also holds
        # the load time.
        levels[level] = levels[level][3:] + levels[level][:3]
    place("level1", "GameClasses.EnvObj", "level1\\ground", "", 4500, 0, [("CollOn", True)])
    for i, level in enumerate(STORY_LEVELS[:-1]):
        x = 4500 if level == "level1" else EXIT_X
        exit_id = next_ids[(level, 1)]
        # The player must be inside this volume and the ChangeLevelVol (itself); the hero of the
        # next level starts at its HeroStart warp, as no load volume there is its arrival (-1).
        exits[level] = place(level, "LoadLevelVolume", "rectVol", "", x, 200,
                             [("NewLevelName", STORY_LEVELS[i + 1]), ("ChangeLevelLink", exit_id),
                              ("StartHeroWarpLink", warps[level]), ("NewLoadVolId", -1)],
                             (2, 4))
    game_ending["finalboss"] = place("finalboss", "GameClasses.GameEndingVolume", "rectVol", "", EXIT_X, 200, (), (2, 4))
    for n, level in enumerate(STORY_LEVELS):
        # The floor at x 0 stops colliding once the camera is beyond its update range: a piece
        # of it lies under the secrets.
        place(level, "GameClasses.EnvObj", "level1\\ground", "", -1400, 0, [("CollOn", True)])
        for k in range(SECRET_COUNTS[n]):
            place(level, "GameClasses.MessageVolume", "rectVol", "", -2000 + 150 * k, 200,
                  [("SecretIndex", n * 10 + k)], (1, 4))


# Challenge i (ChallengeMenu index: its button, unlock flag, score slot and the guns HeroObj gives)
# loads level challengeStrNames[i]: its kind and the ammo of the gun HeroObj gives it (-1: none).
# Index 1 is the chainsaw one (cheat joystiq), 4 the flamethrower one (cheat cgr), 8 has only the
# pistol and the jump pad: a race.
CHALLENGES = [("challenge3", "quota", "ShotgunAmmoPup"), ("challenge1", "quota", None),
              ("challenge2", "time", "RocketAmmoPup"), ("challenge4", "killtime", "GameClasses.LaserAmmoPup"),
              ("challenge5", "quota", "GameClasses.FlameAmmoPup"), ("challenge6", "time", "GameClasses.GrenadeAmmoPup"),
              ("challenge7", "killtime", "MGunAmmoPup"), ("challenge8", "quota", "MGunAmmoPup"),
              ("challenge9", "race", None), ("challenge10", "time", "ShotgunAmmoPup"),
              ("challenge11", "race", "GameClasses.LaserAmmoPup"), ("challenge12", "killtime", "RocketAmmoPup")]


def challenge_levels():
    """Challenge levels (ChallengeMenu.challengeStrNames): floor, the hero start, the challenge
    volume at the start (ChallengeId = the menu index) and what its kind needs: kill kinds count
    the kills of marshhopper spawners linked to a kill tracker; the race ends in a trigger volume
    at x 3000; the time kind is survived among the spawners."""
    for cid, (level, kind, ammo) in enumerate(CHALLENGES):
        new_level(level)
        place(level, "GameClasses.EnvObj", "level1\\ground", "", 0, 0, [("CollOn", True)])
        place(level, "HeroWarp", "rectVol", "", 0, 100, [("HeroStart", True)])
        for x in (-3000, 3000, 6000):
            place(level, "GameClasses.EnvObj", "level1\\ground", "", x, 0, [("CollOn", True)])
        if ammo:
            place(level, ammo, dict(PICKUPS)[ammo], "", 200, 40)
        props = [("ChallengeId", cid)]
        if kind == "race":
            goal = place(level, "GameClasses.TriggerVolume", "rectVol", "", 3000, 200, [], (2, 4))
            props += [("RaceTimeLimit", 30000.0), ("GoalVolume", goal)]
            place(level, "FirecrackerSoldier", "monsters\\Firecracker", "", 1800, 100)
        else:
            tracker = place(level, "GameClasses.KillTrackerVolume", "rectVol", "", 0, 200)
            for x in (-900, 900):
                place(level, "GameClasses.SpawnerMarsh", "monsters\\spawner_marshhopper", "", x, 100,
                      [("TimeBetweenSpawns", 2.0), ("MaxAlive", 3), ("KillTracker", tracker)])
            if kind == "time":
                props += [("TimeLimit", 20000.0)]
            else:
                props += [("KillQuota", 10)] + ([("KillTimeLimit", 60000.0)] if kind == "killtime" else [])
            if cid == 4:
                place(level, "GameClasses.BiomechSmall", "monsters\\biomechsmall", "", 1500, 100)
        kind_class = {"quota": "GameClasses.ChallengeKillQuota", "killtime": "GameClasses.ChallengeKillTime",
                      "race": "GameClasses.ChallengeRace", "time": "GameClasses.ChallengeTime"}[kind]
        place(level, kind_class, "rectVol", "", 0, 200, props)
        # As in level1, the floor under the start and the start load first: the hero then lands
        # on the first frame, whose step also holds the load time.
        first = levels[level][3:5]
        levels[level] = first + [o for o in levels[level] if o not in first]


def enemy_body(feet, scale, half_x=150):
    """An enemy's body, hit as an enemy: a root-bound rectangle from its feet (`feet` below the
    root, in node units, as its foot test reaches) to 250 above them in the world."""
    top = 250.0 / scale - feet
    return [coll_rect(0, 16, 0, (top - feet) / 2, half_x, (top + feet) / 2, 0)]   # ALL_ENEMY


def enemy_data(name, joints, feet, scale, clips, once=(), half_x=150, frames=30):
    """Draw node and gameplay of an enemy; its clips have frames 0..30 unless given (the latest
    frame most enemies act on is 20). The clips in `once` play once (the code waits for the end of a layered
    clip; a death or jump clip would repeat its frame's effect on each loop)."""
    draw_node(name, joints, enemy_body(feet, scale, half_x))
    gameplay(name, name, clips, frames, once)


def enemy_shot(name, joints=()):
    draw_node(name, joints)
    gameplay(name, name, 1, 3)


def enemies_part1():
    """Soldiers, biomechs, gnarrs, dinos, chimputees, gollems, horses, worms and their spawners
    (band x 4000..5000 of a story level). Spawners are volumes (one rectangle); each fills the
    pools of every kind it can spawn, so those kinds' data is written too."""
    spawner_node = [coll_rect(0, 0, 0, 0, 50, 50)]
    for node in ["monsters\\spawner_soldier", "monsters\\spawner_biomech", "monsters\\spawner_gnarr",
                 "monsters\\spawner_chimputee", "monsters\\spawner_horse", "monsters\\spawner_worm"]:
        draw_node(node, [], spawner_node)
    spawn = [("TimeBetweenSpawns", 3.0), ("MaxAlive", 1)]

    # Laboratory (level2): a large biomech (rockets from limb 24; arm joints 23 -> 71 as the small
    # one), a spawner of large biomechs, the useless machine. The spawner also fills the small
    # biomech pools (its shemech pool holds small biomechs).
    enemy_data("monsters\\biomechbig", [(23, 0, 0, 0), (71, 23, 200, 0), (24, 0, 200, 0)], 580, 0.875, 9, [6, 7])
    draw_node("environment\\useless", [], [coll_rect(0, 16, 0, 50, 60, 50, 0)])
    gameplay("environment\\useless", "environment\\useless", 3, 30)
    place("level2", "GameClasses.UselessMachine", "environment\\useless", "", 4100, 0)
    place("level2", "BiomechLarge", "monsters\\biomechbig", "", 4400, 600)
    place("level2", "GameClasses.SpawnerBiomech", "monsters\\spawner_biomech", "", 4800, 600,
          spawn + [("SoldierSize", 1)])

    # Rooftops (level2more): a bomber (grenade hand 11, fuse sparks 245), a rocketer (shoulder 9 ->
    # launcher 270, gun 12), a soldier spawner (rocketers). Soldiers are scaled 0.22.
    # The spawner also fills the firecracker, kamikaze and femikaze pools (the last two:
    # enemies_part2).
    enemy_data("monsters\\bomber", [(11, 0, 0, 400), (245, 0, 0, 500)], 200, 0.22, 11, [5, 7, 9, 10])
    enemy_data("monsters\\rocketer", [(9, 0, 0, 450), (270, 9, 100, 0), (12, 9, 50, 0)], 200, 0.22, 11, [5, 7, 9, 10])
    place("level2more", "BomberSoldier", "monsters\\bomber", "", 4200, 100)
    place("level2more", "GameClasses.RocketerSoldier", "monsters\\rocketer", "", 4500, 100)
    place("level2more", "CloudberryKingdom.SpawnerSoldier", "monsters\\spawner_soldier", "", 4800, 100, spawn)

    # Sewers (level3): worms (small, big, a spawner of big ones) and gnarrs (male, female, a
    # spawner; blood joints 252, 253).
    enemy_data("monsters\\meatworm", [], 55, 0.4, 12, [6, 9, 11])
    enemy_data("monsters\\meatwormbaby", [], 55, 0.3, 12, [6, 9, 11])
    place("level3", "GameClasses.WormSmall", "monsters\\meatwormbaby", "", 4100, 100)
    place("level3", "GameClasses.Low.WormBig", "monsters\\meatworm", "", 4250, 100)
    place("level3", "GameClasses.WormSpawner", "monsters\\spawner_worm", "", 4400, 100,
          spawn + [("SizeType", 1)])
    enemy_data("monsters\\gnarr_female", [(252, 0, 0, 0), (253, 0, 0, 0)], 180, 0.3, 12, [6, 7, 8, 9, 10, 11])
    place("level3", "GameClasses.GnarrMale", "monsters\\gnarr_female", "", 4600, 100)
    place("level3", "GameClasses.GnarrFemale", "monsters\\gnarr_female", "", 4750, 100)
    # The spawner sends males (a pool of 100; the females' pool holds one, and a gnarr's corpse
    # keeps its place).
    place("level3", "SpawnerGnarr", "monsters\\spawner_gnarr", "", 4900, 100, spawn)

    # City (level4): a chimputee and a chimputee spawner (the chimputee, its banana and the shots
    # the soldiers, spiders and caterfighters share are written with the bosses).
    place("level4", "CloudberryKingdom.Chimputee", "monsters\\Chimputee", "", 4400, 200)
    place("level4", "CloudberryKingdom.SpawnerChimputee", "monsters\\spawner_chimputee", "", 4700, 200, spawn)

    # Dino chase (egyptboss): a spino (ankle 5 and mouth 17 reach the hero from 225 and 400 away,
    # where it kicks and bites), an armored theriz (helmet on its head joint 5, in front of the body
    # (the front is -x) at the hero's shot height, so the armor takes the hit first; armor 189,
    # lights 222 223, gun 190 -> barrel 191, neck 609), a dino spawner (spinos; it also fills the
    # thalas pool; the thalas is written with the bosses) and right of them a longi (its body stays
    # where it dies).
    enemy_data("monsters\\longi", [], 40, 0.25, 5, [4])
    enemy_data("monsters\\spino", [(5, 0, 300, -250), (17, 0, 600, -100), (189, 0, 0, 0)], 280, 0.6, 12, [6], 300)
    enemy_data("monsters\\theriz", [(5, 0, -250, -150), (189, 0, 0, 100), (222, 0, 0, 0), (223, 0, 0, 0),
                                   (190, 0, 100, 0), (191, 190, 50, 0), (609, 0, 0, 100)], 230, 0.8, 19, [4, 5, 6, 16], 200)
    draw_node("monsters\\theriz_mask", [], [coll_rect(0, 16, 0, 0, 80, 80, 0)])
    gameplay("monsters\\theriz_mask", "monsters\\theriz_mask", 3, 30)
    enemy_shot("shots\\theriz_shot")
    place("egyptboss", "Longi", "monsters\\longi", "", 4950, 100)
    place("egyptboss", "Spino", "monsters\\spino", "", 4300, 200)
    place("egyptboss", "GameClasses.Theriz", "monsters\\theriz", "", 4600, 200, [("HasArmor", True)])
    place("egyptboss", "GameClasses.SpawnerDino", "monsters\\spawner_gnarr", "", 4900, 200,
          spawn + [("DinoType", 2)])

    # Caves (level5): a lava gollem (lava drops) and a gollem spawner.
    # Its hops are in the air about 0.9 s: its bounce clips (frames 0..60) outlast them.
    enemy_data("Monsters\\lavagolem", [], 350, 0.4, 9, [3, 4, 8], frames=60)
    enemy_shot("shots\\lava_shot")
    # The cave's ceiling (x 3900..5100) stops the gollem's big jump (its foot test reaches along
    # its travel).
    place("level5", "GameClasses.EnvObj", "level1\\ground", "", 4500, 900, [("CollOn", True)], (0.15, 1))
    place("level5", "Boxer2dTest.LavaGollem", "Monsters\\lavagolem", "", 4300, 200)
    place("level5", "CloudberryKingdom.SpawnerGollem", "monsters\\spawner_chimputee", "", 4700, 200, spawn)

    # Devil's lair (level6): an obbedex horse and a horse spawner.
    enemy_data("monsters\\obbedex_skel", [], 100, 0.45, 9, [5, 8])
    place("level6", "ObbedexHorse", "monsters\\obbedex_skel", "", 4300, 100)
    place("level6", "SpawnerHorse", "monsters\\spawner_horse", "", 4700, 100, spawn)


def scaled_enemy_body(scale):
    """A root-bound body hit as an enemy (CollNode.ALL_ENEMY), about 250 wide and 500 high in the
    level at the object's uniform scale."""
    return [coll_rect(0, 16, 0, 0, 125 / scale, 250 / scale, 0)]


def draw_node_quads(name, joints, colls, quad_joints):
    """draw_node with one blank quad (no texture, size 0, alpha 0) bound to each of quad_joints,
    for code that reads a joint's quad (Joint.DrawNode)."""
    draw_node(name, joints, colls)
    path = name_path("drawnodes", name, ".drawnode")
    lines = open(path, newline="").read().split("\r\n")[:-1]
    at = 8 + 12 * (1 + len(joints))            # version, iteration, camera, skins, joint count, joints
    quads = [len(quad_joints)]
    for jid in quad_joints:
        # id, name, joint, texture, blend, pos, angle, scale, half size, uv, tint, alpha
        quads += [jid, "quad" + str(jid), jid, -1, 0, 0, 0, 0, 1, 1, 0, 0, 0, 0, 1, 1, 1, 1, 1, 0]
    write(path, lines[:at] + quads + lines[at + 1:])


def enemies_part2():
    """Fleas, vuvus, kamikazes, scarabs, caterfighters, spiders, fireballs and their spawners
    (band x 5000..6000 of a story level)."""
    draw_node("monsters\\spawner_scarab", [], [coll_rect(0, 0, 0, 0, 50, 50)])   # a volume
    # Kamikaze (spark joints 340, 341) and Femikaze (460, 461): ANIMS 7 clips; both blow up as a
    # KamikazeExplosion (EFFECTS\\explosioncloud, hero data).
    draw_node("monsters\\kamikaze", [(340, 0, 0, 200), (341, 0, 0, 200)], scaled_enemy_body(0.22))
    gameplay("monsters\\kamikaze", "monsters\\kamikaze", 7, 10)
    draw_node("monsters\\femikaze", [(460, 0, 0, 200), (461, 0, 0, 200)], scaled_enemy_body(0.45))
    gameplay("monsters\\femikaze", "monsters\\femikaze", 7, 10)
    # SpawnerSoldier fills the pools of every soldier kind (the rocketer's and bomber's data:
    # enemies_part1).
    for soldier_type, x in [(3, 5300), (4, 5700)]:        # SpawnerSoldier.SOLDIER_TYPE
        place("level8", "CloudberryKingdom.SpawnerSoldier", "monsters\\spawner_soldier", "", x, 100,
              [("SoldierType", soldier_type), ("TimeBetweenSpawns", 4.0)])
    # Vuvu (ANIMS 7; the swipe hits on frames 2, 13, 24 and loops at 28), from its spawner.
    draw_node("monsters\\vuvuzelator", [], scaled_enemy_body(0.3))
    gameplay("monsters\\VUVUZELATOR", "monsters\\vuvuzelator", 7, 30)
    place("level10", "GameClasses.SpawnerVuvu", "monsters\\spawner_horse", "", 5500, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 2)])
    # Scarab (ANIMS 21; fire joint 3, joint 106) and its flame shot.
    draw_node("monsters\\scarab", [(3, 0, 200, 100), (106, 0, 0, 0)], scaled_enemy_body(0.7))
    gameplay("monsters\\scarab", "monsters\\scarab", 21, 30)
    draw_node("shots\\scarabshot")
    gameplay("shots\\scarabshot", "shots\\scarabshot", 1, 3)
    place("level11", "CloudberryKingdom.SpawnerScarab", "monsters\\spawner_scarab", "", 5500, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 1)])
    # Giant flea (ANIMS 5; gore joints 2, 4, 5, 14, 9; it bursts on DIE frame 16): the spawner hands
    # each flea a trigger volume (the hero walks in) and a target volume it walks to.
    draw_node("monsters\\giantflea", [(2, 0, 0, 100), (4, 0, 0, 100), (5, 0, 0, 100), (14, 0, 0, 100),
                                      (9, 0, 0, 100)], scaled_enemy_body(1))
    gameplay("monsters\\giantflea", "monsters\\giantflea", 5, 30)
    trigger = place("level13", "GameClasses.TriggerVolume", "rectVol", "", 5000, 200, (), (4, 4))
    target = place("level13", "GameClasses.TriggerVolume", "rectVol", "", 5100, 200, (), (1, 1))
    place("level13", "GameClasses.SpawnerFlea", "monsters\\spawner_gnarr", "", 5800, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 1), ("FleaTriggerVolumeLink", trigger),
           ("TargetVolumeLink", target)])
    place("level13", "GameClasses.FleaDrawMarker", "rectVol", "", 5800, 200)
    # Big spider (SpiderBase ANIMS 7; back missile joints, laser limb 24).
    missiles = [74, 116, 77, 67, 72, 75, 68, 73, 76, 79, 78]
    draw_node_quads("monsters\\spiderbig", [(j, 0, 0, 200) for j in missiles + [24]], scaled_enemy_body(0.6),
                    missiles)
    gameplay("monsters\\spiderbig", "monsters\\spiderbig", 7, 30)     # rockets on SHOOT frames 10..22
    # Its spiders take its update range (U_D): a leap peaks 1500 above the floor, beyond the
    # default 1300 from the camera.
    place("level7", "SpawnerSpider", "monsters\\spawner_biomech", "", 5500, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 1), ("U_D", 2000.0)])
    # Caterfighter (ANIMS 12; body sections 18, 17, 16, head 19, bomb 236, laser 237, flame 238),
    # its head (ANIMS 4) and shots.
    draw_node("monsters\\caterpillar", [(18, 0, 0, 100), (17, 0, 0, 100), (16, 0, 0, 100), (19, 0, 300, 200),
                                        (236, 0, 100, 300), (237, 0, 300, 200), (238, 0, 300, 200)],
              scaled_enemy_body(0.5))
    gameplay("monsters\\caterpillar", "monsters\\caterpillar", 12, 30)
    draw_node("monsters\\caterpillarhead", [], scaled_enemy_body(0.5))
    gameplay("monsters\\caterpillarhead", "monsters\\caterpillarhead", 4, 10)
    draw_node("shots\\catshot_bomb", [(1, 0, 0, 0)])
    gameplay("shots\\catshot_bomb", "shots\\catshot_bomb", 2, 3)
    # Its dead fade and go back to the pool: a corpse left standing keeps its collision, catches
    # the hero's shots, holds the next caterfighter up and keeps its place in the pool of ten.
    place("level9", "SpawnerCaterpillar", "monsters\\spawner_biomech", "", 5500, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 1), ("FadesOnDeath", True)])
    # Fireballs rain around the hero from a scaled spawner volume.
    draw_node("shots\\fireball")
    gameplay("shots\\fireball", "shots\\fireball", 1, 3)
    # They fall once the hero has walked into the trigger volume (without a trigger the spawner
    # waits for itself to be activated).
    trigger = place("level12", "GameClasses.TriggerVolume", "rectVol", "", 5000, 200, (), (4, 4))
    place("level12", "GameClasses.SpawnerFireBall", "monsters\\spawner_horse", "", 5500, 200,
          [("TimeBetweenSpawns", 0.5), ("TriggerLink", trigger)], (2, 2))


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
    # SheMech: arm 23 -> 71, laser 24, kiss 513; the root is at the hip, 600 above its feet; its
    # body reaches below them (the hero's shots fly 5 above its feet).
    monster("monsters\\shemech", [(23, 0, 0, 0), (71, 23, 200, 0), (24, 0, 200, 0),
                                  (513, 0, 100, 300)], [body(150, 425, -200)], 9)
    monster("shots\\mech_rocket", [(4, 0, -30, 0)], [], 1, 3)
    monster("shots\\biomech_kiss", [], [], 1, 3)
    # Thalas: helmet 11, armor 78, grenade exit 79, armor light 109; its head is coll node 0.
    monster("monsters\\thalas", [(11, 0, 100, 100), (78, 0, 0, 0), (79, 0, 100, -50),
                                 (109, 0, 0, 50)], [body(200, 150)], 8)
    # Its helmet (DinoArmorBase: GLOW, GETHIT_LAYER, DESTROYED) has no collision: broken, it would
    # make the Thalas a friend that never dies, and its beacon waits for its death.
    monster("monsters\\Thalas_mask", [], [], 3)
    monster("shots\\Bomber_shot", [(1, 0, 0, 0)], [], 1, 3)
    # GeneralBoss: IDLE, FLOAT, SHOOT, DIE.
    monster("monsters\\general_fight", [], [body(400, 600)], 4)
    # FinalBoss: boot exits 6..8, chest 13, heads 37 / 559 / 603 / 604, blade 25 -> 1066, missile
    # exit 432, claw 474 (uniform scale 2.8). Its boots sit just above the hero's middle on the
    # floor: standing, the hero draws the boot gun; in the air, its blade, missiles and eye shots.
    monster("monsters\\FinalBoss", [(6, 0, 50, -134), (7, 0, 80, -134), (8, 0, 110, -134),
                                    (13, 0, 0, 150), (25, 0, 100, 100), (1066, 25, 150, 0),
                                    (37, 0, 0, 250), (559, 0, 0, 250), (603, 0, -40, 250),
                                    (604, 0, 40, 250), (432, 0, 50, 200), (474, 0, 120, 50)],
            [body(150, 250, 100)], 14)
    monster("shots\\spider_rocket", [(4, 0, -30, 0)], [], 1, 3)
    monster("shots\\catshot_laser", [], [], 1, 3)
    monster("shots\\circleshot", [], [], 1, 3)
    # An arena wall (hamsterboss): low enough for the hero to jump (its feet rise about 165),
    # high enough to turn the wheel (its forward probe runs at its centre, colRad 140 up).
    draw_node("bosses\\wall", [], [coll_rect(0, SOLID, 0, 75, 50, 75)])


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


def shut_exit(level):
    """The level's exit starts without collision: the hero can't walk out past the boss; the
    beacon opens it (LoadLevelVolume.changeLevel turns collision on)."""
    o = next(o for o in levels[level] if o[4] == exits[level])
    p = 9 + (1 if o[6] else 0)                 # after the load mask: x, y, [scale x, y], count
    p += 2 + (2 if o[p - 1] & 6 else 0)
    o[p] += 2
    o += ["CollOn", False]


def boss_beacon(level, boss, x, closing, beacon="BossBeacon", props=()):
    """The beacon hidden in the boss: when the boss is dead it flies out to a point above the
    floor; shot down, it plays the closing movie and changes level through the exit."""
    target = place(level, "GameClasses.Volume", "rectVol", "", x - 300, 150)
    link = [("LoadLevelVolumeLink", exits[level])] if level in exits else []
    if link:
        shut_exit(level)
    return place(level, beacon, "hero\\beacon", "", x, 300,
                 [("TargetBossLink", boss), ("TargetPosLink", target),
                  ("PostMovieDirLink", closing)] + link + list(props))


def bosses():
    """Bosses, their beacons and boss volumes (band x 6000..7800)."""
    boss_data()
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
    # within that. It waits 1000 above its tube, beyond the camera's update range: A_U. The walls
    # too: a wall collides only while updated, and 1900 apart, one lies out of range of a hero
    # standing by the other (the wheel rolled through it).
    level = "hamsterboss"
    intro, dying, closing = boss_movies(level, 7000, 300)
    tubes = [("Tube%dLink" % (i + 1), place(level, "GameClasses.Volume", "rectVol", "", x, 900))
             for i, x in enumerate([6700, 7000, 7300])]
    for x in [6050, 7950]:
        place(level, "GameClasses.EnvObj", "bosses\\wall", "", x, 0, [("CollOn", True), ("A_U", True)])
    boss = place(level, "HamsterBoss", "monsters\\hamsterboss", "", 7000, 200,
                 [("TriggerLink", intro), ("DyingMovieDirectorLink", dying), ("A_U", True)] + tubes
                 + boss_stages(level, 7000))
    boss_beacon(level, boss, 7000, closing)
    # level3: a biomech boss (no trigger: it fights when the hero comes near).
    level = "level3"
    closing = movie(level, 7000, 5200, (7000, 300))
    boss = place(level, "BiomechBaseBoss", "monsters\\biomechsmall", "", 7000, 600)
    boss_beacon(level, boss, 7000, closing)
    # level7: an armored Thalas, flying in its idle volume.
    level = "level7"
    intro, closing = movie(level, 6200, 300, (7000, 300), scale=(2, 6)), movie(level, 7000, 5200, (7000, 300))
    idle = place(level, "GameClasses.Volume", "rectVol", "", 7000, 300, scale=(14, 6))
    boss = place(level, "ProjectMercury.GameClasses.Thalas", "monsters\\thalas", "", 7000, 300,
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
    # The general floats low enough for the hero's shots (level with his gun) to reach it.
    place(level, "GeneralBoss", "monsters\\general_fight", "", 6800, 150,
          [("DyingMovieDirectorLink", general_dying), ("DeadFlyMovieDirectorLink", fly_movie),
           ("FinalBossLink", boss)])
    boss_beacon(level, boss, 7000, closing, "FinalBossBeacon", [("CreditsFightTriggerLink", credits_vol)])


def coll_mat(cid, flags, material, x, y, half_x, half_y, bind=0):
    rect = coll_rect(cid, flags, x, y, half_x, half_y, bind)
    rect[5] = material
    return rect

def clip_file(name, frame_end, looping, keys=()):
    """A clip keying joint 1's Y offset: keys are (frame, y)."""
    channels = [1, 1, len(keys)] if keys else [0]
    for frame, y in keys:
        channels += [frame, 0, y, 0, 1, 1]
    write(name_path("anims", name, ".anim"), [0, frame_end, looping] + channels)

def level_objects():
    """Scenery, machinery and volumes (band x 1500..4000): level2 switches, doors, trigger objects
    and a moving platform; level3 tar, syrup, lava, sliding ground, trampoline and a volcano;
    level4 camera, checkpoint, message, controls, sound, effect and plain volumes with the ambient
    animations; level5 a kill tracker that opens a door, a purge volume and a jump pad door."""
    PLASTIC, LAVA = 10, 11
    # Doors: a wall on joint 1, which the slide clips lift 900 (SlidingDoor.ANIMS, 5 clips).
    draw_node("environment\\door", [(1, 0, 0, 0)], [coll_rect(0, SOLID, 0, 450, 40, 450, 1)])
    door = ["environment\\door_" + str(i) for i in range(5)]
    write(name_path("gameplay", "environment\\door", ".gameplay"), ["environment\\door", 5] + door)
    for i, keys in enumerate([[], [(0, 0), (30, 900)], [(0, 900)], [(0, 0), (30, -900)], [(0, -900)]]):
        clip_file(door[i], 30 if len(keys) == 2 else 1, len(keys) != 2, keys)
    # Solid objects stood on: their rectangle's top 20 above their position.
    for node, flags, material in [("environment\\FloorSwitch", SOLID, 3), ("tempground", SOLID, 3),
                                  ("ground\\movingplatform", SOLID, 3), ("environment\\slidingGround", SOLID, 3),
                                  ("ground\\trampoline", SOLID, 3), ("environment\\tar", SOLID, PLASTIC),
                                  ("environment\\Syrup", SOLID, PLASTIC), ("environment\\lava", SOLID, LAVA)]:
        draw_node(node, [], [coll_mat(0, flags, material, 0, 10, 150, 10)])
    draw_node("environment\\triggerwall", [], [coll_rect(0, SOLID, 0, 450, 40, 450, 0)])
    draw_node("environment\\shootswitchmain", [], [coll_rect(0, 16, 0, 300, 40, 300, 0)])
    for node in ["obstacles\\platform1cap", "Environment\\volcano_explode", "environment\\sand_sun",
                 "environment\\phoenix", "effects\\checkpointglow", "menus\\subtitleback"]:
        draw_node(node)
    for name, count in [("environment\\FloorSwitch", 3), ("environment\\shootswitchmain", 2),
                        ("ground\\trampoline", 2), ("Environment\\volcano_explode", 2),
                        ("environment\\tar", 1), ("environment\\Syrup", 1), ("environment\\lava", 1),
                        ("environment\\sand_sun", 1), ("environment\\phoenix", 2),
                        ("effects\\checkpointglow", 1), ("menus\\subtitleback", 3)]:
        gameplay(name, name, count, 30)

    level = "level2"
    # A target ahead of the hero (shot on the way: its door is the second), a floor switch and
    # the two doors.
    shoot = place(level, "CloudberryKingdom.ShootSwitch", "environment\\shootswitchmain", "", 1550, 0)
    switch = place(level, "FloorSwitch", "environment\\FloorSwitch", "", 1800, 0)
    place(level, "SlidingDoor", "environment\\door", "", 2000, 0, [("OpenLink1", switch)])
    place(level, "SlidingDoor", "environment\\door", "", 2300, 0, [("OpenLink1", shoot)])
    trigger = place(level, "GameClasses.TriggerVolume", "rectVol", "", 2500, 300, (), (1, 6))
    place(level, "GameClasses.EnvTriggerMaxilla", "environment\\triggerwall", "", 2700, 0,
          [("TriggerLink", trigger), ("StartOn", True), ("CollOn", True)])
    place(level, "GameClasses.EnvTriggerObj", "tempground", "", 2900, 400,
          [("TriggerLink", trigger), ("CollOn", True)])
    # The platform loads after its link volumes, which lie behind it (they link up first).
    first = place(level, "GameClasses.MovingPlatform", "ground\\movingplatform", "", 3150, -10,
                  [("StartLinkVolLink", next_ids[(level, section_base)] + 1), ("CollOn", True)])
    place(level, "GameClasses.Low.LinkVolume", "rectVol", "", 3150, -10, [("NextLinkVolumeLink", first + 2)])
    place(level, "GameClasses.Low.LinkVolume", "rectVol", "", 3750, -10, [("PrevLinkVolumeLink", first + 1)])

    level = "level3"
    for type_name, x in [("GameClasses.Tar", 1700), ("GameClasses.Syrup", 2100), ("GameClasses.Lava", 2500)]:
        place(level, type_name, "", "", x, 0, [("CollOn", True)])
    place(level, "GameClasses.SlidingGround", "environment\\slidingGround", "", 2900, 0, [("CollOn", True)])
    place(level, "GameClasses.Trampoline", "ground\\trampoline", "", 3300, 0)
    place(level, "GameClasses.Volcano", "Environment\\volcano_explode", "", 3700, 0)

    level = "level4"
    place(level, "CloudberryKingdom.EnvScroll", "DefaultAnimObj", "", 1550, 300)
    place(level, "GameClasses.EnvAnim", "", "", 1600, 300)
    plain = place(level, "VolumeSimple", "rectVol", "", 3900, 300, (), (2, 2))
    place(level, "GameClasses.EnvAnimRange", "", "", 3900, 300, [("RangeVolLink", plain)])
    place(level, "GameClasses.CamVolume", "rectVol", "", 1800, 300, [("Zoom", 0.5), ("LockToY", True)], (3, 6))
    checkpoint = place(level, "CloudberryKingdom.CheckpointGlow", "rectVol", "", 2100, 300, (), (1, 6))
    place(level, "PhoenixSecret", "", "", 2150, 500, [("TriggerLink", checkpoint)])
    place(level, "GameClasses.MessageVolume", "rectVol", "", 2400, 300, [("MessageIndex", 0)], (1, 6))
    place(level, "ShowControlsVolume", "rectVol", "", 2700, 300, [("MenuIndex", 6)], (2, 6))
    place(level, "GameClasses.UpdateModVolume", "rectVol", "", 3000, 300, [("UpdateModifier", 2.0)], (1, 6))
    place(level, "GameClasses.SoundVolume", "rectVol", "", 3200, 300,
          [("SoundName", "Switch"), ("DoLoop", False)], (1, 6))
    place(level, "FxEmitter", "rectVol", "", 3400, 600, [("TimeBetweenSpawnsMS", 300.0)], (2, 1))
    place(level, "GameClasses.BugCarpetStart", "rectVol", "", 3600, 50,
          [("TargetLink", plain), ("TimeBetweenSpawnsMS", 300.0), ("ParticleSpeedStart", 0.2)])
    place(level, "GameClasses.BuggyControlVolume", "rectVol", "", 3750, 300, (), (1, 6))
    # Objects load after those placed behind them (Level.GamePostLoad): the carpet fills its path
    # at load into the special effect list, so one such list lies behind it.
    place(level, "GameClasses.FxListSpecial", "fxsparklist", "", 0, 0)

    level = "level5"
    tracker = next_ids.get((level, section_base), section_base)
    place(level, "GameClasses.KillTrackerVolume", "rectVol", "", 1700, 300)
    place(level, "GameClasses.SpawnerMarsh", "monsters\\spawner_marshhopper", "", 1600, 100,
          [("TimeBetweenSpawns", 1.0), ("MaxAlive", 2), ("MaxSpawned", 2), ("KillTracker", tracker)])
    place(level, "SlidingDoor", "environment\\door", "", 2000, 0, [("OpenLink1", tracker)])
    place(level, "GameClasses.SpawnerMarsh", "monsters\\spawner_marshhopper", "", 2300, 100,
          [("TimeBetweenSpawns", 1.0), ("MaxAlive", 2), ("MaxSpawned", 2)])
    place(level, "GameClasses.PurgeVolume", "rectVol", "", 3300, 300, (), (1, 6))
    place(level, "GameClasses.JumppadPup", "hero\\jumppadpup", "", 3500, 40)
    place(level, "GameClasses.SlidingDoorJumppad", "environment\\door", "", 3800, 0)


def talk(level, x, talking_index, infos, link=-1, actors=(), force_fade=False, y=200):
    """A MovieDirectorVolume (the hero walks into it: scale 2, 4) running the HUD's talk
    `talking_index` (HudObj.talkingParts) along a chain of MovieInfoVolumes (x offset, travel,
    wait, drive ms), with its actors in slots 1.. and the exit it hands on to; a DialogVolume marks
    the same place."""
    next_id = next_ids.get((level, section_base), section_base)
    ids = list(range(next_id, next_id + len(infos)))
    for i, (dx, travel, wait, drive) in enumerate(infos):
        place(level, "GameClasses.MovieInfoVolume", "rectVol", "", x + dx, y,
              [("NextMovieInfoLink", ids[i + 1] if i + 1 < len(ids) else -1), ("TravelTime", travel),
               ("WaitTime", wait), ("DriveTime", drive)])
    props = [("StartMovieInfoLink", ids[0]), ("TalkingIndex", talking_index),
             ("LoadLevelVolumeLink", link), ("DoForceFadeOut", force_fade)]
    props += [("MovieActorLink" + str(i + 1), a) for i, a in enumerate(actors)]
    place(level, "GameClasses.DialogVolume", "rectVol", "", x, y, scale=(2, 4))
    return place(level, "GameClasses.MovieDirectorVolume", "rectVol", "", x, y, props, (2, 4))


def movie_actors(level, x):
    """The General (slot 1) and three others, cheering on clip 1 (clips 0 idle, 1 cheer, 2 big
    cheer); the kamikazes spark from their hair joints."""
    return [place(level, type_name, node, node, x + 80 * i, 100)
            for i, (type_name, node) in enumerate([
                ("GameClasses.MovieActor", "movies\\general"), ("MovieActorKami", "movies\\kami"),
                ("GameClasses.MovieActorFemi", "movies\\femi"), ("GameClasses.MovieActor", "movies\\general")])]


def dialog_movies_music():
    """Dialog, movies, subtitles and music volumes (band x 200..1500)."""
    draw_node("movies\\general")
    draw_node("movies\\kami", [(340, 0, 0, 100), (341, 0, 0, 100)])
    draw_node("movies\\femi", [(460, 0, 0, 100), (461, 0, 0, 100)])
    for node in ["movies\\general", "movies\\kami", "movies\\femi"]:
        gameplay(node, node, 3)
    for level in STORY_LEVELS:
        # A music volume turning the action music on: the game's MusicPlayer fades the level's
        # music cue in while it is on ("Level2more" + "Music": in cues.txt with the category Music).
        place(level, "GameClasses.MusicObjVolume", "rectVol", "", 200, 100, [("TurnOnAction", True)],
              (2, 4))
    # The level intros of the string tables (talks 0, 8 and 9): the camera pans to the info volume
    # and back while the heads talk; the level goes on after the last line. level1's is above its
    # pickups (y 150..550): off the walk over them, the hero jumps into it.
    talk("level1", 1300, 0, [(0, 500, 1000, 0)], y=350)
    talk("level2", 400, 8, [(0, 500, 1000, 0)])
    talk("level3", 400, 9, [(0, 500, 1000, 0)])
    # The General's first talk (10) in level2: the hero is driven on, the camera pans over the
    # actors, and the level goes on.
    talk("level2", 1000, 10, [(200, 1000, 1000, 1000), (-200, 1000, 1000, 0)],
         actors=movie_actors("level2", 1100))
    place("level2", "SubtitlesMovieDraw", "fxsparklist", "", 1000, 100)
    # The General's Gnaar talk (13) in level2more, started by a gnarr (GnarrMovie: red blood joints
    # 252, 253; body hit as an enemy; GnarrBase.ANIMS) running into its trigger volume on its way to
    # the hero; after the trigger it runs on to its disappear volume and vanishes.
    draw_node("movies\\gnarr", [(252, 0, 0, 100), (253, 0, 0, 100)],
              [coll_rect(0, 16, 0, 150, 100, 150, 0)])
    gameplay("movies\\gnarr", "movies\\gnarr", 12, 10)
    director = talk("level2more", 700, 13, [(300, 1000, 1000, 0)], actors=movie_actors("level2more", 800))
    trigger = place("level2more", "GameClasses.Volume", "rectVol", "", 1100, 100, scale=(2, 4))
    gone = place("level2more", "GameClasses.Volume", "rectVol", "", 1450, 100, scale=(2, 4))
    place("level2more", "GnarrMovie", "movies\\gnarr", "movies\\gnarr", 1300, 100,
          [("SpecTriggerLink", director), ("SpecTriggerVolLink", trigger), ("DisappearVolLink", gone)])
    # "General6, level 3 crushed" (15) ends level3, past its boss: after its last line the screen
    # fades and the level's exit loads the next level.
    talk("level3", 7800, 15, [(0, 1000, 600000, 0)], exits["level3"],
         movie_actors("level3", 7500), True)
    # The subtitle groups DialogController loads (Content/subtitles.xnb, read by
    # SubtitleDataTypeReader): version, name, group count (above the groups and the end marker),
    # comment, then group 0 with a part per DialogController.dialogLines line (bust index, seconds,
    # text: the line's cue name), each list ending in -1.
    lines = [1.0, "subtitles", 3, "", 0, "", ""]
    for cue in ["intro_first_encounter", "Intro_Approaching_doorway"]:
        lines += [0, 3.0, cue]
    payload = "".join(str(v) + "\r\n" for v in lines + [-1, -1]).encode()
    reader = b"TaltaNex.SubtitleDataTypeReader, GameClasses"
    body = bytes([1, len(reader)]) + reader + struct.pack("<i", 0) + bytes([0, 1]) + \
        struct.pack("<i", len(payload)) + payload
    with open("subtitles.xnb", "wb") as f:
        f.write(b"XNBd" + bytes([5, 0]) + struct.pack("<i", 10 + len(body)) + body)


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
