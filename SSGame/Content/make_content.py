#!/usr/bin/env python3
"""Writes the placeholder content beside this file: blank PNG textures and the XACT audio files.

    python3 SSGame/Content/make_content.py

Textures: one PNG per name the code loads through a ContentManager (root "Content"); MonoGame
loads a raw .png when no .xnb is there. Sizes cover the source rectangles the code reads (sprite
sheets: (cell + 1) * cells - 1 per axis, see SpriteAnimShared). No art: transparent, except the
plain colour squares the code tints.

Audio (read by MonoGame's AudioEngine, WaveBank and SoundBank):
  Kitty.xgs       categories Global, Default, Music; cue variable setVolume (0..1, public) with a
                  volume curve (0 -> -96 dB, 1 -> 0 dB, about linear in amplitude between).
  Wave Bank.xwb   one wave: 50 ms of silence, 16-bit mono PCM, 22050 Hz.
  Sound Bank.xsb  one simple cue per line of cues.txt ("name" or "name Category"), each a sound
                  playing that wave in its category (Default when none is given).
"""
import os
import struct
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))

CLEAR, WHITE, BLACK = (0, 0, 0, 0), (255, 255, 255, 255), (0, 0, 0, 255)

# name (as loaded, '/' for '\\'), width, height, colour
TEXTURES = [
    ("textures/effects/basic/colorSquare", 8, 8, WHITE),      # BEffect quads, tinted
    ("white_rect1", 1, 1, WHITE),                             # DebugDraw lines
    ("textures/menus/blackrect64", 64, 64, BLACK),            # FadeScreenBox cell 63
    ("textures/menus/black_rect512", 512, 512, BLACK),
    ("textures/effects/effectsbig", 1024, 1024, CLEAR),       # cell 99, 10 x 10
    ("textures/effects/effectsbigmore", 1024, 256, CLEAR),    # cell 49, 5 rows x 20 columns
    ("textures/effects/bugcarpet_group", 520, 172, CLEAR),    # cell 129 x 85, 2 x 4
    ("textures/effects/bullet_case", 16, 16, CLEAR),          # cell 15
    ("effects/chunks", 128, 128, CLEAR),                      # cell 15, up to 4 x 8
    ("waterfall", 256, 256, CLEAR),
    ("textures/menus/mivenor_logo_loading", 512, 256, CLEAR),
    ("textures/menus/FullScreenBorder", 1280, 720, CLEAR),
    ("textures/menus/menu_wordbox", 150, 36, CLEAR),          # ButtonBase: 50-wide caps + centre
    ("textures/menus/HUD_wordbox", 300, 64, CLEAR),           # LoFi: 100-wide caps + centre
    ("textures/menus/gunstackmenuConnecter", 80, 80, CLEAR),  # GSConnector cell 79
    ("textures/menus/gunselector", 32, 64, CLEAR),
    ("textures/menus/quickselect_stackbox", 128, 128, CLEAR),
    ("textures/menus/SteamAchievements", 448, 448, CLEAR),    # cell 63, 7 x 7
    ("textures/menus/SteamAchievements_off", 448, 448, CLEAR),
    ("textures/menus/damageScreenEdge", 256, 256, CLEAR),
    ("textures/menus/HUD", 132, 90, CLEAR),                   # ChallengeHud cell 131 x 89
    ("textures/menus/HUD_challenge_skull", 32, 32, CLEAR),
    ("textures/menus/HUD_challenge_timer", 32, 32, CLEAR),
    ("textures/menus/HUD_challenge_arrow", 32, 32, CLEAR),
    ("textures/menus/HUD_ammobox_menu", 60, 30, CLEAR),       # GSAmmoBox cell 59 x 29
    ("textures/menus/HUD_gunicons_small_all", 120, 960, CLEAR),  # cell 119 x 59, 16 x 1
    ("textures/menus/HUD_gunbox_menu", 128, 64, CLEAR),
    ("textures/menus/HUD_ammobar_back", 104, 12, CLEAR),
    ("textures/menus/HUD_ammobar_front", 100, 8, CLEAR),
    ("textures/menus/HUD_infinity", 32, 16, CLEAR),
    ("textures/menus/HUD_bosshealth_back", 420, 40, CLEAR),   # Slider centres the bar on the back
    ("textures/menus/HUD_bosshealth_bar", 400, 20, CLEAR),
    ("textures/menus/HUD_sprite_bars", 256, 128, CLEAR),
    ("textures/menus/HUD_sprite_numbers", 256, 128, CLEAR),
    ("textures/menus/HUD_treasure", 64, 64, CLEAR),
    ("textures/menus/HUD_player_health_bar", 200, 20, CLEAR),
    ("textures/menus/HUD_player_ammo_bar", 200, 20, CLEAR),
]


def png(width, height, rgba):
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    row = b"\0" + bytes(rgba) * width
    return (b"\x89PNG\r\n\x1a\n"
            + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(row * height, 9))
            + chunk(b"IEND", b""))


# ---------------------------------------------------------------- XACT
CATEGORIES = ["Global", "Default", "Music"]
ZERO_DB = 180            # XACT volume byte for 0 dB
RATE, SAMPLES = 22050, 1102
WAVE_BANK = "Wave Bank"
# setVolume -> volume in hundredths of a dB (RpcParameter.Volume)
VOLUME_CURVE = [(0.0, -9600.0), (0.1, -2000.0), (0.25, -1204.0), (0.5, -602.0), (0.75, -250.0), (1.0, 0.0)]


def cstrings(names):
    return b"".join(n.encode("utf-8") + b"\0" for n in names)


def xgs():
    head = 77
    cats = b"".join(struct.pack("<BHHBHBB", 255, 0, 0, 0, 0xFFFF if i == 0 else 0, ZERO_DB,
                                (3 if name == "Music" else 2)) for i, name in enumerate(CATEGORIES))
    variables = struct.pack("<Bfff", 1 | 4, 1.0, 0.0, 1.0)   # public, per cue instance
    cat_names = cstrings(CATEGORIES)
    var_names = cstrings(["setVolume"])
    curve = struct.pack("<HBH", 0, len(VOLUME_CURVE), 0) + b"".join(
        struct.pack("<ffB", pos, value, 0) for pos, value in VOLUME_CURVE)
    o_cats = head
    o_vars = o_cats + len(cats)
    o_cat_names = o_vars + len(variables)
    o_var_names = o_cat_names + len(cat_names)
    o_rpc = o_var_names + len(var_names)
    header = (b"XGSF" + struct.pack("<HHHIIB", 42, 0, 0, 0, 0, 1)
              + struct.pack("<7H", len(CATEGORIES), 1, 0, 0, 1, 0, 0)
              + struct.pack("<11I", o_cats, o_vars, 0, 0, 0, 0, o_cat_names, o_var_names, o_rpc, 0, 0))
    assert len(header) == head
    return header + cats + variables + cat_names + var_names + curve, o_rpc


def xwb():
    data = b"\0\0" * SAMPLES
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)   # PCM, mono, block align 2, 16-bit
    bank = struct.pack("<II", 0, 1) + WAVE_BANK.encode().ljust(64, b"\0") + struct.pack("<III", 24, 64, 4)
    entry = struct.pack("<IIIIII", SAMPLES << 4, fmt & 0xFFFFFFFF, 0, len(data), 0, 0)
    o_bank = 52
    o_entries = o_bank + len(bank)
    o_data = o_entries + len(entry)
    header = b"WBND" + struct.pack("<II", 46, 44) + struct.pack(
        "<10I", o_bank, len(bank), o_entries, len(entry), 0, 0, 0, 0, o_data, len(data))
    assert len(header) == o_bank
    return header + bank + entry + data


def xsb(cues, rpc_offset):
    head = 74
    names = cstrings(name for name, _ in cues)
    bank_names = WAVE_BANK.encode().ljust(64, b"\0")
    # simple sound: flags (2 = has RPC), category, volume, pitch, priority, size, track, wave bank;
    # then the RPC block: its length, curve count, curve offsets in the .xgs
    rpc = struct.pack("<HBI", 7, 1, rpc_offset)
    sounds = [struct.pack("<BHBhBHHB", 2, CATEGORIES.index(cat), ZERO_DB, 0, 0, 12 + len(rpc), 0, 0) + rpc
              for _, cat in cues]
    o_cues = head
    o_bank_names = o_cues + 5 * len(cues)
    o_names = o_bank_names + len(bank_names)
    o_sounds = o_names + len(names)
    cue_table = b""
    at = o_sounds
    for sound in sounds:
        cue_table += struct.pack("<BI", 0, at)
        at += len(sound)
    header = (b"SDBK" + struct.pack("<HHHIIB", 43, 0, 0, 0, 0, 1)
              + struct.pack("<HHHHBHHH", len(cues), 0, 0, len(cues), 1, len(cues), len(names), 0)
              + struct.pack("<10I", o_cues, 0, o_names, 0, 0, 0, o_bank_names, 0, 0, o_sounds))
    assert len(header) == head
    return header + cue_table + bank_names + names + b"".join(sounds)


def read_cues():
    cues = []
    with open(os.path.join(HERE, "cues.txt")) as f:
        for line in f:
            parts = line.split()
            if parts and not parts[0].startswith("#"):
                cues.append((parts[0], parts[1] if len(parts) > 1 else "Default"))
    return cues


def write(name, data):
    path = os.path.join(HERE, name)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


def main():
    for name, width, height, rgba in TEXTURES:
        write(name + ".png", png(width, height, rgba))
    settings, rpc_offset = xgs()
    write("Kitty.xgs", settings)
    write("Wave Bank.xwb", xwb())
    write("Sound Bank.xsb", xsb(read_cues(), rpc_offset))


if __name__ == "__main__":
    main()
