#!/usr/bin/env bash
# Stops the SQL Server stand-in started by start.sh (same -p PORT) and its private PostgreSQL.
#   bash stubs/SqlServer/stop.sh [-p PORT]
set -uo pipefail
port=1433
[ "${1:-}" = "-p" ] && port="$2"
state="${SQLSTANDIN_DIR:-/tmp/sqlserver-standin-$port}"
if [ -f "$state/standin.pid" ]; then
  pid="$(cat "$state/standin.pid")"
  if grep -qs SqlServerStandIn "/proc/$pid/cmdline"; then
    kill "$pid" && for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
  fi
  rm -f "$state/standin.pid"
fi
pgbin="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)"
as_pg=()
if [ "$(id -u)" = 0 ]; then as_pg=(runuser -u postgres --); fi
if [ -f "$state/pg/PG_VERSION" ]; then
  "${as_pg[@]}" "$pgbin/pg_ctl" -D "$state/pg" -m fast -w stop >/dev/null 2>&1 || true
fi
exit 0
