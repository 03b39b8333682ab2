#!/usr/bin/env bash
# Starts FentaTro against its stand-ins: the SQL Server stand-in with the main and master
# databases (CapaDatos_COTWs/db/FentaTro.sql and FentaTroMaster.sql, fresh copies) and the
# transport-code web service stand-in (stubs/CotWS) on 127.0.0.1:8090, the URL the parameter
# COT_WS_ServidorPOST names. FentaTro runs in a run folder; the COT files and the answers go to
# the folder the parameter REMITO_UBICA_PDF names (/tmp/fentatro-run/remitos/<yyyy-MM>/<branch>/
# TB_*.txt and .xml). Needs a built tree
# (dotnet build Clarion.sln -c Release). Set FENTATRO_KEEP_DB=1 to keep the databases as they are,
# FENTATRO_SQL_PORT to run the database stand-in on another port than 1433.
#   bash FentaTro/start.sh [Id_Empresa Server DB MasterDB User Password]
# Without arguments it runs: 1 127.0.0.1,<port> FentaTro FentaTroMaster sa sa
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
cfg=Release
run="${FENTATRO_RUN_DIR:-/tmp/fentatro-run}"
port="${FENTATRO_SQL_PORT:-1433}"
args=("$@")
[ ${#args[@]} -gt 0 ] || args=(1 127.0.0.1,$port FentaTro FentaTroMaster sa sa)

if [ "${FENTATRO_KEEP_DB:-0}" = 1 ]; then
  bash "$root/stubs/SqlServer/start.sh" -p "$port"
else
  bash "$root/stubs/SqlServer/start.sh" -p "$port" "$root/CapaDatos_COTWs/db/FentaTro.sql" "$root/CapaDatos_COTWs/db/FentaTroMaster.sql"
fi

ws=""
if ! (exec 3<>/dev/tcp/127.0.0.1/8090) 2>/dev/null; then
  mono "$root/stubs/CotWS/bin/$cfg/net48/CotWS.exe" 8090 >"$run.cotws.log" 2>&1 &
  ws=$!
  for _ in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/8090) 2>/dev/null && break; sleep 0.2; done
fi

# FentaTro saves the connection strings its arguments make into its .config and reloads them, but
# Mono's ConfigurationManager.RefreshSection does nothing: write them there before it starts.
if [ ${#args[@]} -eq 6 ]; then
  sed -i -e "s|\"strSQL\" connectionString=\"[^\"]*\"|\"strSQL\" connectionString=\"Server=${args[1]};DataBase=${args[2]};User Id=${args[4]};Password=${args[5]}\"|" \
    -e "s|\"strSQLMaster\" connectionString=\"[^\"]*\"|\"strSQLMaster\" connectionString=\"Server=${args[1]};DataBase=${args[3]};User Id=${args[4]};Password=${args[5]}\"|" \
    "$root/FentaTro/bin/$cfg/net48/FentaTro.exe.config"
fi

mkdir -p "$run"
cd "$run"
rc=0
MONO_IOMAP=all mono "$root/FentaTro/bin/$cfg/net48/FentaTro.exe" "${args[@]}" || rc=$?
[ -z "$ws" ] || kill "$ws"
exit $rc
