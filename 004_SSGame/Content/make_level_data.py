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


def enemy_body(scale):
    """A root-bound body hit as an enemy (CollNode.ALL_ENEMY), about 250 wide and 500 high in the
    level at the object's uniform scale."""
    return [coll_rect(0, 16, 0, 0, 125 / scale, 250 / scale, 0)]


import os, time
RUN_START = time.time()


def defined_this_run(folder, name, ext):
    """Whether an earlier section of this run wrote the named file already."""
    path = name_path(folder, name, ext)
    return os.path.exists(path) and os.path.getmtime(path) >= RUN_START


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


def spawner_node(name):
    if not defined_this_run("drawnodes", name, ".drawnode"):        # other sections' spawners
        draw_node(name, [], [coll_rect(0, 0, 0, 0, 50, 50)])         # a volume


def enemies_part2():
    """Fleas, vuvus, kamikazes, scarabs, caterfighters, spiders, fireballs and their spawners
    (band x 5000..6000 of a story level)."""
    # The story levels' floor pieces (x 0, 8000) stop colliding beyond the camera's update range:
    # one more lies under this band.
    for level in ["level2", "level3", "level4", "level5", "level7", "level9", "level12"]:
        place(level, "GameClasses.EnvObj", "level1\\ground", "", 5500, 0, [("CollOn", True)])
    for node in ["monsters\\spawner_gnarr", "monsters\\spawner_horse", "monsters\\spawner_scarab",
                 "monsters\\spawner_biomech", "monsters\\spawner_soldier"]:
        spawner_node(node)
    # Kamikaze (spark joints 340, 341) and Femikaze (460, 461): ANIMS 7 clips; both blow up as a
    # KamikazeExplosion (EFFECTS\\explosioncloud, hero data).
    draw_node("monsters\\kamikaze", [(340, 0, 0, 200), (341, 0, 0, 200)], enemy_body(0.22))
    gameplay("monsters\\kamikaze", "monsters\\kamikaze", 7, 10)
    draw_node("monsters\\femikaze", [(460, 0, 0, 200), (461, 0, 0, 200)], enemy_body(0.45))
    gameplay("monsters\\femikaze", "monsters\\femikaze", 7, 10)
    # SpawnerSoldier fills the pools of every soldier kind: the rocketer and bomber soldiers (enemies
    # part 1) get the firecracker's data unless that section defined theirs.
    for soldier in ["monsters\\rocketer", "monsters\\bomber"]:
        if not defined_this_run("gameplay", soldier, ".gameplay"):
            draw_node(soldier, [(12, 0, 0, 500)], [coll_rect(0, 16, 0, 300, 150, 400, 0)])
            gameplay(soldier, soldier, 11, 10)                      # SoldierBase.ANIMS
    if not defined_this_run("gameplay", "shots\\Bomber_shot", ".gameplay"):
        draw_node("shots\\Bomber_shot")                              # the bomber's grenade
        gameplay("shots\\Bomber_shot", "shots\\Bomber_shot", 1, 3)
    for soldier_type, x in [(3, 5300), (4, 5700)]:        # SpawnerSoldier.SOLDIER_TYPE
        place("level2", "CloudberryKingdom.SpawnerSoldier", "monsters\\spawner_soldier", "", x, 100,
              [("SoldierType", soldier_type), ("TimeBetweenSpawns", 4.0)])
    # Vuvu (ANIMS 7; the swipe hits on frames 2, 13, 24 and loops at 28), from its spawner.
    draw_node("monsters\\vuvuzelator", [], enemy_body(0.3))
    gameplay("monsters\\VUVUZELATOR", "monsters\\vuvuzelator", 7, 30)
    place("level3", "GameClasses.SpawnerVuvu", "monsters\\spawner_horse", "", 5500, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 2)])
    # Scarab (ANIMS 21; fire joint 3, joint 106) and its flame shot.
    draw_node("monsters\\scarab", [(3, 0, 200, 100), (106, 0, 0, 0)], enemy_body(0.7))
    gameplay("monsters\\scarab", "monsters\\scarab", 21, 30)
    draw_node("shots\\scarabshot")
    gameplay("shots\\scarabshot", "shots\\scarabshot", 1, 3)
    place("level4", "CloudberryKingdom.SpawnerScarab", "monsters\\spawner_scarab", "", 5500, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 1)])
    # Giant flea (ANIMS 5; gore joints 2, 4, 5, 14, 9; it bursts on DIE frame 16): the spawner hands
    # each flea a trigger volume (the hero walks in) and a target volume it walks to.
    draw_node("monsters\\giantflea", [(2, 0, 0, 100), (4, 0, 0, 100), (5, 0, 0, 100), (14, 0, 0, 100),
                                      (9, 0, 0, 100)], enemy_body(1))
    gameplay("monsters\\giantflea", "monsters\\giantflea", 5, 30)
    trigger = place("level5", "GameClasses.TriggerVolume", "rectVol", "", 5000, 200, (), (4, 4))
    target = place("level5", "GameClasses.TriggerVolume", "rectVol", "", 5100, 200, (), (1, 1))
    place("level5", "GameClasses.SpawnerFlea", "monsters\\spawner_gnarr", "", 5800, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 1), ("FleaTriggerVolumeLink", trigger),
           ("TargetVolumeLink", target)])
    place("level5", "GameClasses.FleaDrawMarker", "rectVol", "", 5800, 200)
    # Big spider (SpiderBase ANIMS 7; back missile joints, laser limb 24) and its rocket (fire
    # limb 4).
    missiles = [74, 116, 77, 67, 72, 75, 68, 73, 76, 79, 78]
    draw_node_quads("monsters\\spiderbig", [(j, 0, 0, 200) for j in missiles + [24]], enemy_body(0.6),
                    missiles)
    gameplay("monsters\\spiderbig", "monsters\\spiderbig", 7, 30)     # rockets on SHOOT frames 10..22
    draw_node("shots\\spider_rocket", [(4, 0, 0, 0)])
    gameplay("shots\\spider_rocket", "shots\\spider_rocket", 1, 3)
    place("level7", "SpawnerSpider", "monsters\\spawner_biomech", "", 5500, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 1)])
    # Caterfighter (ANIMS 12; body sections 18, 17, 16, head 19, bomb 236, laser 237, flame 238),
    # its head (ANIMS 4) and shots.
    draw_node("monsters\\caterpillar", [(18, 0, 0, 100), (17, 0, 0, 100), (16, 0, 0, 100), (19, 0, 300, 200),
                                        (236, 0, 100, 300), (237, 0, 300, 200), (238, 0, 300, 200)],
              enemy_body(0.5))
    gameplay("monsters\\caterpillar", "monsters\\caterpillar", 12, 30)
    draw_node("monsters\\caterpillarhead", [], enemy_body(0.5))
    gameplay("monsters\\caterpillarhead", "monsters\\caterpillarhead", 4, 10)
    draw_node("shots\\catshot_laser")
    gameplay("shots\\catshot_laser", "shots\\catshot_laser", 1, 3)
    draw_node("shots\\catshot_bomb", [(1, 0, 0, 0)])
    gameplay("shots\\catshot_bomb", "shots\\catshot_bomb", 2, 3)
    place("level9", "SpawnerCaterpillar", "monsters\\spawner_biomech", "", 5500, 200,
          [("TimeBetweenSpawns", 2.0), ("MaxAlive", 1)])
    # Fireballs rain around the hero from a scaled spawner volume.
    draw_node("shots\\fireball")
    gameplay("shots\\fireball", "shots\\fireball", 1, 3)
    # They fall once the hero has walked into the trigger volume (without a trigger the spawner
    # waits for itself to be activated).
    trigger = place("level12", "GameClasses.TriggerVolume", "rectVol", "", 5000, 200, (), (4, 4))
    place("level12", "GameClasses.SpawnerFireBall", "monsters\\spawner_horse", "", 5500, 200,
          [("TimeBetweenSpawns", 0.5), ("TriggerLink", trigger)], (2, 2))


def bosses():
    """Bosses, their beacons and boss volumes (band x 6000..7800)."""
    pass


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
