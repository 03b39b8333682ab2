#!/usr/bin/env bash
# Starts the card printer stand-in on 127.0.0.1 (default port 9100, as BriroRia's App.config says)
# and sets up the simulated card reader inside the printer: a reader file for the PC/SC stand-in
# (stubs/PCSC) with the two slots of the printer's reader (contact 0, contactless 1). The printer
# puts each card it loads on the contactless slot. Run BriroRia with PCSC_READERS set to that file.
#   bash stubs/EvolisPrinter/start.sh [--port N] [--cards UID,UID,...] [--readers FILE]
# Defaults: 3 cards (04A1B2C3,04D5E6F7,0411223A), reader file /tmp/briroria-readers.txt.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port=9100; cards="04A1B2C3,04D5E6F7,0411223A"; readers=/tmp/briroria-readers.txt
while [ $# -gt 1 ]; do
  case "$1" in --port) port=$2;; --cards) cards=$2;; --readers) readers=$2;; esac; shift 2
done
exe="$here/bin/Release/net48/EvolisPrinter.exe"
[ -f "$exe" ] || dotnet build "$here/EvolisPrinter.csproj" -c Release -v q >/dev/null
printf '%s\n' '# reader name | card | protocol | serial' \
  'HID Global OMNIKEY 5421 Smart Card Reader 0||T1|0' \
  'HID Global OMNIKEY 5421 Smart Card Reader 1||T1|0' > "$readers"
[ -f /tmp/evolisprinter.pid ] && kill "$(cat /tmp/evolisprinter.pid)" 2>/dev/null && sleep 0.5 || true
nohup mono "$exe" --port "$port" --cards "$cards" --readers "$readers" > /tmp/evolisprinter.log 2>&1 &
echo $! > /tmp/evolisprinter.pid
for i in $(seq 50); do grep -q "stand-in on" /tmp/evolisprinter.log && break; sleep 0.2; done
cat /tmp/evolisprinter.log
