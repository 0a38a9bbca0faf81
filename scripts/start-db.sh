#!/usr/bin/env bash
# Starts the SQL Server stand-in (stubs/SqlServer) in the background on 127.0.0.1:14330, its data in
# .data/sql under the repo root. An empty data folder is first loaded from db/*.sql (catalog ngmodel).
# Builds the stand-in if needed, waits until the port answers; pid in .data/sql.pid, log in .data/sql.log.
# Stop it with scripts/stop-db.sh; delete .data/sql to load db/ afresh.
set -euo pipefail
root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
port=14330
data="$root/.data/sql"
pidfile="$root/.data/sql.pid"
log="$root/.data/sql.log"
proj="$root/stubs/SqlServer"
dll="$proj/bin/Release/net10.0/SqlServer.dll"
mkdir -p "$root/.data"

stale() {
    [ -f "$data/.loaded" ] && [ -n "$(find "$root/db" -name '*.sql' -newer "$data/.loaded")" ] &&
        echo "note: db/ changed since $data was loaded; stop the stand-in and delete that folder to load it afresh" >&2
    return 0
}
if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then
    echo "SQL Server stand-in already running on 127.0.0.1:$port (pid $(cat "$pidfile"))"
    stale
    exit 0
fi
if [ ! -f "$dll" ] || [ -n "$(find "$proj" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$dll")" ]; then
    dotnet build "$proj/SqlServer.csproj" -c Release -nologo -v q >&2
fi

fresh=0
[ -f "$data/ngmodel.db" ] || fresh=1
[ "$fresh" = 1 ] || stale

nohup dotnet "$dll" --port "$port" --data "$data" --sa-password 'Local#Pass1' --catalog ngmodel --load "$root/db" >>"$log" 2>&1 &
pid=$!
echo "$pid" >"$pidfile"
for _ in $(seq 1 600); do
    if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
        [ "$fresh" = 1 ] && touch "$data/.loaded"
        echo "SQL Server stand-in on 127.0.0.1:$port (pid $pid, data $data)"
        exit 0
    fi
    if ! kill -0 "$pid" 2>/dev/null; then
        rm -f "$pidfile"
        echo "SQL Server stand-in did not start; the end of $log:" >&2
        tail -n 20 "$log" >&2
        exit 1
    fi
    sleep 0.2
done
echo "SQL Server stand-in did not answer on 127.0.0.1:$port in time; see $log" >&2
exit 1
