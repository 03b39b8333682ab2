#!/usr/bin/env bash
# Stops the card printer stand-in started by start.sh.
[ -f /tmp/evolisprinter.pid ] && kill "$(cat /tmp/evolisprinter.pid)" 2>/dev/null; rm -f /tmp/evolisprinter.pid
