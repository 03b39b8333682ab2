#!/usr/bin/env bash
# Starts RenraVex against its stand-ins: the SQL Server stand-in with db/RenraVex.sql (fresh
# copy), the authorisation service stand-in (stubs/Wsfev1) on 127.0.0.1:8089, and RenraVex.exe from
# a run folder that holds the CalveVanWSAA.exe stand-in (the program starts it by that name) and
# receives the TX/RX/NRO files. Needs a built tree (dotnet build Clarion.sln -c Release).
#   bash RenraVex/start.sh [RenraVex arguments]
# Without arguments it runs: -s 127.0.0.1,1433 -u sa -p sa -d RenraVex -n "Empresa Demo"
#   -cuit 20123456786 -v off -c on
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
cfg=Release
run="${RENRAVEX_RUN_DIR:-/tmp/renravex-run}"
args=("$@")
[ ${#args[@]} -gt 0 ] || args=(-s 127.0.0.1,1433 -u sa -p sa -d RenraVex -n "Empresa Demo" -cuit 20123456786 -v off -c on)

bash "$root/stubs/SqlServer/start.sh" -p 1433 "$root/RenraVex/db/RenraVex.sql"

ws=""
if ! (exec 3<>/dev/tcp/127.0.0.1/8089) 2>/dev/null; then
  mono "$root/stubs/Wsfev1/bin/$cfg/net48/Wsfev1.exe" 8089 >"$run.wsfev1.log" 2>&1 &
  ws=$!
  for _ in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/8089) 2>/dev/null && break; sleep 0.2; done
fi

mkdir -p "$run"
cp "$root/stubs/CalveVanWSAA/bin/$cfg/net48/CalveVanWSAA.exe" "$root/stubs/CalveVanWSAA/bin/$cfg/net48/CalveVanWSAA.exe.config" "$run/"
cd "$run"
rc=0
MONO_IOMAP=all mono "$root/RenraVex/bin/$cfg/net48/RenraVex.exe" "${args[@]}" || rc=$?
[ -z "$ws" ] || kill "$ws"
exit $rc
