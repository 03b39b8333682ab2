#!/usr/bin/env bash
# Starts the UDP peer of TelteVo (listens on 127.0.0.1:10500, log /tmp/udppeer.log) and sets up the
# simulated ACS readers for the PC/SC stand-in (stubs/PCSC): two ACR1252 readers, each with its
# contactless (PICC) and SAM slot, serials 1 and 2, no card. Run TelteVo with PCSC_READERS set to
# the reader file; put a card on a reader by writing its UID into the second field of its line.
#   bash stubs/UdpPeer/start.sh [--readers FILE]      (default /tmp/teltevo-readers.txt)
# Close TelteVo:  mono stubs/UdpPeer/bin/Release/net48/UdpPeer.exe --send CERAPP
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
readers=/tmp/teltevo-readers.txt
[ "${1:-}" = "--readers" ] && readers=$2
exe="$here/bin/Release/net48/UdpPeer.exe"
[ -f "$exe" ] || dotnet build "$here/UdpPeer.csproj" -c Release -v q >/dev/null
printf '%s\n' '# reader name | card | protocol | serial' \
  'ACS ACR1252 1S CL Reader PICC 0||T1|1' 'ACS ACR1252 1S CL Reader SAM 0||T0|1' \
  'ACS ACR1252 1S CL Reader PICC 1||T1|2' 'ACS ACR1252 1S CL Reader SAM 1||T0|2' > "$readers"
[ -f /tmp/udppeer.pid ] && kill "$(cat /tmp/udppeer.pid)" 2>/dev/null && sleep 0.5 || true
nohup mono "$exe" < /dev/null > /tmp/udppeer.log 2>&1 &
echo $! > /tmp/udppeer.pid
for i in $(seq 50); do grep -q "UDP peer on" /tmp/udppeer.log && break; sleep 0.2; done
cat /tmp/udppeer.log
