#!/usr/bin/env python3
"""Stand-in for a T22 tracking device, attached to a pseudo terminal (COMn) by socat.

Reads "$PFST,<cmd>" lines on stdin, case-insensitive, and writes one reply per '>'-separated part
on stdout, a short pause apart, as a device would. Its state (owner, password, places, version,
users, settings, battery) is kept in the JSON file named by the first argument.
"""
import json
import os
import sys
import time

STATE_FILE = sys.argv[1]
DEFAULTS = {
    "owner": False, "password": "1234", "imei": "356938035643809", "firmware": "2.1.0",
    "ld": "1.0", "lf": "1.3", "hw": "B", "battery_mv": 4100, "debug": False,
    "places": [], "users": [["+4917012345678", "1"]],
    "settings": {"SleepMode": "On", "PeriodicTime": "60", "MaxSpeed": "130"},
}


def load():
    state = dict(DEFAULTS)
    if os.path.exists(STATE_FILE):
        with open(STATE_FILE) as f:
            state.update(json.load(f))
    return state


def save(state):
    with open(STATE_FILE, "w") as f:
        json.dump(state, f, indent=1)


def answer(state, part):
    """The reply to one command, or None when the device stays silent."""
    args = [a.strip() for a in part.split(",")]
    cmd = args[0].lower()
    if cmd == "lu":
        return "lu: PC owner registered\r\n" if state["owner"] else None
    if cmd == "owner":
        if len(args) > 1 and args[1] == state["password"]:
            state["owner"] = True
            return "Owner: PC registered as owner\r\n"
        return "Owner: wrong password, owner not changed\r\n"
    if cmd == "version":
        return "T22: Firmware: %s, LD: %s, LF: %s, HW: %s, IMEI: %s" % (
            state["firmware"], state["ld"], state["lf"], state["hw"], state["imei"])
    if cmd == "info" and len(args) > 1 and args[1] == "11":
        return "Info 11, Batt:%dmV, Ext:12000mV, Temp:25C\r\n" % state["battery_mv"]
    if cmd == "info" and len(args) > 1 and args[1] == "5":
        if not state["places"]:
            return "Info 5, no places\r\n"
        return "".join("Place %d: %s, %s, %s, %s\r\n" % (i + 1, p[0], p[1], p[2], p[3])
                       for i, p in enumerate(state["places"]))
    if cmd == "addplace" and len(args) == 4:
        state["places"].append([args[1], args[2], args[3], "0050"])
        return "AddPlace: %s stored\r\n" % args[1]
    if cmd == "listuser":
        return "".join("User %d: %s, Level: %s\r\n" % (i + 1, u[0], u[1])
                       for i, u in enumerate(state["users"]))
    if cmd == "settings":
        return "".join("Setting %s: %s\r\n" % kv for kv in state["settings"].items())
    if cmd == "du":
        state["users"], state["owner"] = [], False
        return "DU: users deleted\r\n"
    if cmd == "debug":
        state["debug"] = len(args) > 1 and args[1].lower() == "on"
        if not state["debug"]:
            return "DEBUG: debug output off\r\n"
        return ("DEBUG: debug output on\r\nDEBUG: GPS fix 3D, 9 satellites\r\n"
                "DEBUG: GSM registered, signal 21\r\nDEBUG: Batt %dmV\r\n" % state["battery_mv"])
    return "OK\r\n"


def main():
    buffer = b""
    while True:
        data = os.read(0, 1024)
        if not data:
            return
        buffer += data
        while b"\n" in buffer:
            line, buffer = buffer.split(b"\n", 1)
            text = line.decode("latin-1").strip()
            if not text.upper().startswith("$PFST"):
                continue
            state = load()
            for part in text[len("$PFST"):].lstrip(",").split(">"):
                part = part.strip()
                if part.upper().startswith("$PFST"):
                    part = part[len("$PFST"):].lstrip(",")
                reply = answer(state, part)
                save(state)
                if reply is not None:
                    os.write(1, reply.encode("latin-1"))
                    time.sleep(0.3)


if __name__ == "__main__":
    main()
