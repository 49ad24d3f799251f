#!/usr/bin/env python3
"""Wrap a data file into the .xnb that MonoGame's ContentManager loads with a TaltaNex reader.

    python3 xnb.py READER IN_FILE OUT.xnb     e.g. xnb.py SubtitleDataTypeReader subtitles.txt subtitles.xnb

XNB: "XNB", platform 'd', version 5, flags 0, Int32 file size, one reader ("TaltaNex.READER,
GameClasses", Int32 version 0), no shared resources, the object's reader index 1, then the payload
that ByteCounter.ReadByteArray reads from a ContentReader: an Int32 byte count and the file's bytes.
"""
import struct
import sys


def string7(text):
    data = text.encode("utf-8")
    size, prefix = len(data), b""
    while size >= 0x80:
        prefix += bytes([size & 0x7F | 0x80])
        size >>= 7
    return prefix + bytes([size]) + data


reader, in_file, out_file = sys.argv[1:4]
payload = open(in_file, "rb").read()
body = b"\x01" + string7("TaltaNex." + reader + ", GameClasses") + struct.pack("<i", 0) + b"\x00\x01"
body += struct.pack("<i", len(payload)) + payload
with open(out_file, "wb") as out:
    out.write(b"XNBd\x05\x00" + struct.pack("<i", 10 + len(body)) + body)
