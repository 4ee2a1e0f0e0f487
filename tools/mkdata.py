#!/usr/bin/env python3
# Builds the field content of Assets/Resources from the texts in tools/data/: the maps' files
# (*.map), their attribute files, the scripts (mstr_*.bytes, assembled from *.scr) and the sjis
# table of every character the scripts use.  Run from the repository root: python3 tools/mkdata.py
import glob, os, re, struct

SRC = os.path.join(os.path.dirname(__file__), 'data')
OUT = os.path.join(os.path.dirname(__file__), '..', 'Assets', 'Resources')

def put(name, data):
    with open(os.path.join(OUT, name + '.bytes'), 'wb') as f:
        f.write(bytes(data))

# A map is drawn in its .map text, one character a cell: '#' wall (tile 1), '~' sea (tile 2), anything else
# floor (tile 0); ',' is a floor where monsters of encounter group 0 (map_monster_group_tbl) appear.
def make_map(name):
    rows = [l.rstrip('\n') for l in open(os.path.join(SRC, name + '.map'), encoding='utf-8') if l.strip()]
    w, h = len(rows[0]), len(rows)
    cell = lambda x, y: {'#': 1, '~': 2}.get(rows[y][x], 0)
    # tiles: LE16 width, LE16 height, then LE16 tile numbers row by row
    put(name + '_t', struct.pack('<HH', w, h) + b''.join(struct.pack('<H', cell(x, y)) for y in range(h) for x in range(w)))
    # overlays: LE16 width, LE16 height, a byte a cell, 255 none
    put(name + '_o', struct.pack('<HH', w, h) + bytes([255] * (w * h)))
    # heights: width, height, 4-bit heights high nibble first, all 1
    put(name + '_h', bytes([w, h]) + bytes([0x11] * ((w * h + 1) // 2)))
    # encounter grid: LE16 width, LE16 height, a byte a cell (x fastest), the group or 255 none
    if any(',' in r for r in rows):
        put(name + '_e', struct.pack('<HH', w, h) + bytes(0 if rows[y][x] == ',' else 255 for y in range(h) for x in range(w)))

# An attribute file has a byte a tile number from offset 123: on the field tile 0 floor (attribute 0), tile 1
# wall (1). On the world map tile 0 land (0), 1 mountains (4), 2 sea (3) and 3 shallows (21, on no map):
# the player walks below the shallows' class and a ship sails from it to the sea's (map_hit_get). Tiles 4-15
# (attribute 23, on no map) take the first twelve classes, so land is class 12, the first an airship lands on.
def make_atr(name, atrs):
    put(name, bytes(123) + bytes(atrs))

# Script source, one statement a line ('#' starts a comment):
#   :N              label N (bytes FF FC N)
#   >N              (as an operand) a reference to label N (bytes FC N)
#   bytes A B ...   raw bytes; >N gives a reference
#   text "..."      Shift-JIS text; \n is the line end (byte 0), any other backslash is itself
#   an opcode name with its operands, each 2 bytes (LE16, or a reference)
OPS = {'stop': 0, 'jmp': 1, 'msg': 2, 'chars': 6, 'talk': 8, 'flag': 23, 'set': 24, 'ifflag': 25,
       'ifvar': 26, 'call': 29, 'ret': 31, 'addr': 32, 'warp': 33, 'move': 34, 'chest': 39, 'effect': 42}
CMP = {'!=': 246, '==': 247, '<': 248, '>': 249, '<=': 250, '>=': 251}
chars = set()

def operand(tok, size):
    if tok.startswith('>'):
        n = int(tok[1:])
        return bytes([252 | (n >> 8), n & 255])
    v = CMP[tok] if tok in CMP else int(tok, 0)
    return bytes([v & 255]) if size == 1 else struct.pack('<H', v & 0xffff)

def assemble(name):
    out = bytearray()
    for line in open(os.path.join(SRC, name + '.scr'), encoding='utf-8'):
        line = line.strip()
        if line.startswith('text '):
            s = re.match(r'text "(.*)"\s*(#.*)?$', line).group(1)
            chars.update(s.replace('\\n', ''))
            out += b'\0'.join(p.encode('shift_jis') for p in s.split('\\n'))
            continue
        toks = line.split('#')[0].split()
        if not toks:
            continue
        if toks[0].startswith(':'):
            out += bytes([255, 252, int(toks[0][1:])])
        elif toks[0] == 'bytes':
            for t in toks[1:]:
                out += operand(t, 1 if not t.startswith('>') else 2)
        else:
            out.append(OPS[toks[0]])
            for t in toks[1:]:
                out += operand(t, 2)
    put(name, out)

if __name__ == '__main__':
    put('map_none', [0])
    for m in ('map0', 'map17', 'map18', 'map29', 'map34'):
        make_map(m)
    make_atr('atr_field', [0, 1])
    make_atr('atr_world', [0, 4, 3, 21] + [23] * 12)
    for s in sorted(glob.glob(os.path.join(SRC, 'mstr_*.scr'))):
        assemble(os.path.basename(s)[:-4])
    with open(os.path.join(OUT, 'sjis.txt'), 'w') as f:
        for c in sorted(chars):
            f.write('%X\t%X\n' % (int.from_bytes(c.encode('shift_jis'), 'big'), ord(c)))
