#!/usr/bin/env bash
# Starts the SQL Server stand-in: a private PostgreSQL (reused when already running) and the TDS
# server SqlServerStandIn.exe on 127.0.0.1:PORT, then (re)creates each named database from its
# schema file (database name = file name without .sql). Returns when the server answers.
#   bash stubs/SqlServer/start.sh [-p PORT] [path/Catalog.sql ...]   (DB=path/Catalog.sql also accepted)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port=1433
files=()
while [ $# -gt 0 ]; do
  case "$1" in
    -p) port="$2"; shift 2 ;;
    DB=*) files+=("${1#DB=}"); shift ;;
    *) files+=("$1"); shift ;;
  esac
done
state="${SQLSTANDIN_DIR:-/tmp/sqlserver-standin-$port}"
pgport=$(( port < 15000 ? port + 50000 : port - 10000 ))
pgbin="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)"
[ -x "$pgbin/initdb" ] || { echo "start.sh: PostgreSQL is not installed (apt-get install postgresql)" >&2; exit 1; }
as_pg=()
if [ "$(id -u)" = 0 ]; then as_pg=(runuser -u postgres --); fi
mkdir -p "$state"
[ "$(id -u)" = 0 ] && chown postgres "$state"

# PostgreSQL
if ! "${as_pg[@]}" "$pgbin/pg_ctl" -D "$state/pg" status >/dev/null 2>&1; then
  if [ ! -f "$state/pg/PG_VERSION" ]; then
    "${as_pg[@]}" "$pgbin/initdb" -D "$state/pg" -U postgres --auth=trust -E UTF8 --locale=C >"$state/initdb.log"
  fi
  "${as_pg[@]}" "$pgbin/pg_ctl" -D "$state/pg" -l "$state/pg.log" -w -t 60 \
    -o "-c listen_addresses=127.0.0.1 -c port=$pgport -c unix_socket_directories=$state" start >/dev/null
fi
export PGOPTIONS="-c client_min_messages=warning"
psql=("${as_pg[@]}" "$pgbin/psql" -h 127.0.0.1 -p "$pgport" -U postgres -v ON_ERROR_STOP=1 -q -X)

# databases
for f in "${files[@]}"; do
  [ -f "$f" ] || { echo "start.sh: no schema file $f" >&2; exit 1; }
  db="$(basename "$f" .sql)"
  "${psql[@]}" -d postgres -c "DROP DATABASE IF EXISTS \"$db\" WITH (FORCE)" -c "CREATE DATABASE \"$db\""
  "${psql[@]}" -d "$db" -c "ALTER DATABASE \"$db\" SET search_path = dbo, public"
  "${psql[@]}" -d "$db" <"$here/tsql.sql"
  "${psql[@]}" -d "$db" <"$f"
  # kept as the comment of schema dbo: the stand-in names a SELECT *'s columns as the script wrote them
  "${psql[@]}" -d "$db" -v script="$(cat "$f")" <<<"COMMENT ON SCHEMA dbo IS :'script';"
done

# TDS server
pid="$(cat "$state/standin.pid" 2>/dev/null || true)"
if [ -n "$pid" ] && grep -qs SqlServerStandIn "/proc/$pid/cmdline" && (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
  exit 0
fi
exe=""
for c in Release Debug; do
  [ -f "$here/bin/$c/net48/SqlServerStandIn.exe" ] && { exe="$here/bin/$c/net48/SqlServerStandIn.exe"; break; }
done
if [ -z "$exe" ]; then
  dotnet build "$here/SqlServerStandIn.csproj" -c Release >"$state/build.log"
  exe="$here/bin/Release/net48/SqlServerStandIn.exe"
fi
nohup mono "$exe" --port "$port" --pg-port "$pgport" >"$state/standin.log" 2>&1 &
echo $! >"$state/standin.pid"
for _ in $(seq 1 100); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then exit 0; fi
  kill -0 "$(cat "$state/standin.pid")" 2>/dev/null || { cat "$state/standin.log" >&2; exit 1; }
  sleep 0.2
done
echo "start.sh: the stand-in did not answer on port $port" >&2
exit 1
