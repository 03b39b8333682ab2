#!/usr/bin/env bash
# Stops the UDP peer started by start.sh.
[ -f /tmp/udppeer.pid ] && kill "$(cat /tmp/udppeer.pid)" 2>/dev/null; rm -f /tmp/udppeer.pid
