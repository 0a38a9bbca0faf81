#!/usr/bin/env bash
# Stops the SQL Server stand-in that scripts/start-db.sh started (pid in .data/sql.pid).
set -euo pipefail
root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
pidfile="$root/.data/sql.pid"
[ -f "$pidfile" ] || { echo "SQL Server stand-in is not running"; exit 0; }
pid="$(cat "$pidfile")"
if kill -0 "$pid" 2>/dev/null; then
    kill "$pid"
    for _ in $(seq 1 50); do
        kill -0 "$pid" 2>/dev/null || break
        sleep 0.2
    done
    kill -0 "$pid" 2>/dev/null && kill -9 "$pid"
fi
rm -f "$pidfile"
echo "SQL Server stand-in stopped"
