#!/usr/bin/env python3
"""Writes the front menu's level, draw nodes, gameplay data and animations (art blank) in the
engine's text-line format: one value a line, "\\r\\n" line ends. Run from this folder."""
import os

def write(path, lines):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "w", newline="") as f:
        f.write("".join(str(v) + "\r\n" for v in lines))

def name_path(folder, name, ext):
    return os.path.join(folder, name.lower().replace("\\", "/") + ext)

CAM = [0, 0, 1, 1]  # CamInfo block: x, y, zoom, zoomMin

def joint(jid, parent, name, tint):
    # id, parent id, name, pos x, y, angle, scale x, y, tint r, g, b, alpha
    return [jid, parent, name, 0, 0, 0, 1, 1, tint, tint, tint, tint]

def draw_node(name, extra_joints=()):
    joints = joint(0, -1, "root", 1)  # the root holds the object's tint and alpha, others offsets
    for jid in extra_joints:
        joints += joint(jid, 0, "joint" + str(jid), 0)
    # version, iteration, camera, skins, joints, quads, verlet, collision, text
    write(name_path("drawnodes", name, ".drawnode"),
          [0.4, 0] + CAM + [0, 1 + len(extra_joints)] + joints + [0, 0, 0, 0])

def gameplay(name, ref_pose, anims):
    write(name_path("gameplay", name, ".gameplay"), [ref_pose, len(anims)] + anims)
    for anim in anims:
        # FrameStart, FrameEnd, Looping, keyed channels
        write(name_path("anims", anim, ".anim"), [0, 1, True, 0])

# Draw nodes, with the joint ids the classes index besides the root joint 0.
draw_node("menus\\ingame_title", [4])   # MenuTitle.startJointId
for node in ["menus\\dead_menu", "menus\\gunstackmenu", "menus\\headtalknet", "menus\\movieframe",
             "menus\\backdisc", "menus\\backcord", "menus\\demo_upsell", "hero\\reticule",
             "hero\\piepickup", "Selector", "DefaultAnimObj"]:
    draw_node(node)

# Gameplay data: one clip per animation index the classes play.
def clips(name, parts):
    return [name + "_" + p for p in parts]

gameplay("menus\\ingame_title", "menus\\ingame_title", clips("menus\\ingame_title", ["idle", "gone"]))
gameplay("menus\\pause_menu", "menus\\dead_menu", clips("menus\\pause_menu", ["idle"]))
gameplay("menus\\gunstackmenu", "menus\\gunstackmenu", clips("menus\\gunstackmenu",
         ["idle", "inv_highlight", "quick_highlight", "connector_highlight", "tutorial1", "tutorial2"]))
gameplay("menus\\headtalknet", "menus\\headtalknet", clips("menus\\headtalknet",
         ["off", "idle", "talk", "hurt", "smile_idle", "laughing", "happy"]))
gameplay("menus\\movieframe", "menus\\movieframe", clips("menus\\movieframe", ["0", "1", "2", "3"]))
gameplay("menus\\backdisc", "menus\\backdisc", clips("menus\\backdisc", ["idle", "sleep"]))
gameplay("menus\\backcord", "menus\\backcord", clips("menus\\backcord", ["idle", "sleep"]))
gameplay("menus\\demo_upsell", "menus\\demo_upsell", clips("menus\\demo_upsell",
         ["idle1", "idle2", "idle3", "idle4", "idle5", "off"]))
gameplay("hero\\reticule", "hero\\reticule", clips("hero\\reticule", ["down", "up"]))
gameplay("hero\\healthpup1", "hero\\piepickup", clips("hero\\healthpup1", ["float", "pickedup", "no_grab"]))
gameplay("Selector", "Selector", clips("Selector", ["spin"]))

# The front level: one layer holding the MenuTitle, always updated (A_U) wherever the game's
# camera is, so the pause and death menus it holds answer in every part of an action level.
write(name_path("levels", "front", ".level"),
      [0.15, 0] + CAM +
      [1, 1, 1,                                   # object id counter, layer id counter, layers
       "EditLayer", 0, "Layer0", True, 0, 0, 0, 1,  # layer: id, name, updated, x, y, depth, depthY,
       2, "A_U", True, 1,                         # props (name and value lines), children
       "MenuTitle", 0, 0, -1,                     # type, two empty byte blocks, blend not set
       0, "menus\\ingame_title", True, "menus\\ingame_title", False,  # id, draw node, gameplay, placeholder
       0, 0, 0, 0])                               # load mask, pos x, pos y, props
