#!/bin/sh
# Stops nginx, the FastCGI server and the mail server started by scripts/start-site.sh, then the SQL Server
# stand-in (scripts/stop-db.sh, if present) unless called with --keep-db.
ROOT=$(cd "$(dirname "$0")/.." && pwd)
DATA="$ROOT/.data"
for f in "$DATA/nginx/nginx.pid" "$DATA/fastcgi.pid" "$DATA/smtp.pid"; do
    if [ -f "$f" ]; then
        pid=$(cat "$f")
        kill "$pid" 2>/dev/null
        i=0
        while kill -0 "$pid" 2>/dev/null && [ $i -lt 50 ]; do
            sleep 0.2
            i=$((i + 1))
        done
        rm -f "$f"
    fi
done
if [ "$1" != "--keep-db" ] && [ -x "$ROOT/scripts/stop-db.sh" ]; then
    "$ROOT/scripts/stop-db.sh"
fi
exit 0
