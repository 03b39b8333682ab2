#!/usr/bin/env bash
# Starts the SelleRel service with mono-service against its stand-ins: the SQL Server stand-in
# with FentaTro's databases (CapaDatos_COTWs/db, fresh copies; the ticket table and the
# certificate configuration are in FentaTro.sql) and the login web service stand-in
# (stubs/AgipLoginWS) on 127.0.0.1:8091, where the service's App.config points its two login URLs.
# The service runs in the foreground from a run folder; its event log entries are written as files
# under <run>/eventlog (MONO_EVENTLOG_TYPE=local). It checks for an active ticket every 60 s.
# Stop with Ctrl-C (or SIGTERM). Needs a built tree (dotnet build Clarion.sln -c Release).
# SELLEREL_KEEP_DB=1 keeps the databases as they are (to share them with a running FentaTro);
# SELLEREL_SQL_PORT runs the database stand-in on another port than 1433.
#   bash SelleRel_Servicio/start.sh
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
cfg=Release
run="${SELLEREL_RUN_DIR:-/tmp/sellerel-run}"
port="${SELLEREL_SQL_PORT:-1433}"

if [ "${SELLEREL_KEEP_DB:-0}" = 1 ]; then
  bash "$root/stubs/SqlServer/start.sh" -p "$port"
else
  bash "$root/stubs/SqlServer/start.sh" -p "$port" "$root/CapaDatos_COTWs/db/FentaTro.sql" "$root/CapaDatos_COTWs/db/FentaTroMaster.sql"
fi

ws=""
if ! (exec 3<>/dev/tcp/127.0.0.1/8091) 2>/dev/null; then
  mono "$root/stubs/AgipLoginWS/bin/$cfg/net48/AgipLoginWS.exe" 8091 >"$run.loginws.log" 2>&1 &
  ws=$!
  for _ in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/8091) 2>/dev/null && break; sleep 0.2; done
fi
trap '[ -z "$ws" ] || kill "$ws" 2>/dev/null || true' EXIT

mkdir -p "$run/eventlog"
cp "$root/SelleRel_Servicio/bin/$cfg/net48/"*.dll "$root/SelleRel_Servicio/bin/$cfg/net48/SelleRel_Servicio.exe"* "$run/"
sed -i "s/Server=127.0.0.1,1433;/Server=127.0.0.1,$port;/" "$run/SelleRel_Servicio.exe.config"
cd "$run"
rm -f sellerel.lock
MONO_EVENTLOG_TYPE="local:$run/eventlog" mono-service --no-daemon -l:"$run/sellerel.lock" -d:"$run" SelleRel_Servicio.exe
