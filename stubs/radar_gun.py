#!/usr/bin/env python3
"""Stand-in for the radar gun, a device that is not here: a pseudo-terminal that sends packets.

Prints the path of the port for the example to open, then for each line read from standard
input, `pitch 87` or `hit 95`, writes one packet: STX 0x81, a status byte (0x10 for a hit,
0x00 for a pitch), seven filler bytes, the speed right-aligned in three ASCII characters, CR.
Ends when its input ends."""
import os
import sys
import tty

master, slave = os.openpty()
tty.setraw(slave)
print(os.ttyname(slave), flush=True)
for line in sys.stdin:
    kind, speed = line.split()
    status = 0x10 if kind == "hit" else 0x00
    os.write(master, bytes([0x81, status]) + b"0" * 7 + speed.rjust(3).encode("ascii") + b"\r")
