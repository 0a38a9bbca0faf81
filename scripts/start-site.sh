#!/bin/sh
# Starts the site on 127.0.0.1: builds App.dll if needed, starts the SQL Server stand-in
# (scripts/start-db.sh), the mail server, Debian's mono-fastcgi-server4 and nginx, then prints the URL.
# Logs, pid files and the generated nginx config go to .data/. Stop with scripts/stop-site.sh.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
DATA="$ROOT/.data"
PORT=${SITE_PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
URL="http://127.0.0.1:$PORT/"

mkdir -p "$DATA/nginx"
"$ROOT/scripts/stop-site.sh" --keep-db

# Build when App.dll or the example plug-in (examples/VisitEvents, built with it) is missing or older
# than a source file.
PLUGIN="$ROOT/web/CustomFunctions/VisitEvents.dll"
if [ ! -f "$ROOT/web/bin/App.dll" ] || [ ! -f "$PLUGIN" ] || [ -n "$(find "$ROOT/examples" \( -name '*.cs' -o -name '*.csproj' \) -newer "$PLUGIN" | head -1)" ] \
    || [ -n "$(find "$ROOT/src" "$ROOT/web" "$ROOT/stubs" "$ROOT/App.csproj" \( -name '*.cs' -o -name '*.csproj' -o -name '*.props' \) -newer "$ROOT/web/bin/App.dll" 2>/dev/null | head -1)" ]; then
    dotnet build "$ROOT/App.csproj" -nologo -v q
fi

# A new company's catalog gets web/DBScripts/ngschema.txt (PageFunctionsCustom.ExecuteDBScript):
# the files of db/ in name order, batches split on GO lines.
for f in $(ls "$ROOT"/db/*.sql | LC_ALL=C sort); do cat "$f"; printf '\nGO\n'; done >"$ROOT/web/DBScripts/ngschema.txt"

if [ -x "$ROOT/scripts/start-db.sh" ]; then
    "$ROOT/scripts/start-db.sh"
fi

# Mail server (Debian's python3-aiosmtpd) on the port of the mail-settings rows (db/seed_mail.sql);
# what the site sends is stored in the Maildir .data/mail.
setsid /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$DATA/mail" \
    >"$DATA/smtp.log" 2>&1 </dev/null &
echo $! >"$DATA/smtp.pid"

# FastCGI server; MONO_IOMAP=all maps the code's '\' path separators.
cd "$ROOT/web"
MONO_IOMAP=all setsid fastcgi-mono-server4 --applications=/:"$ROOT/web" --socket=tcp:127.0.0.1:$FCGI_PORT \
    --logfile="$DATA/fastcgi.log" --loglevels=Standard >"$DATA/fastcgi.out" 2>&1 </dev/null &
echo $! >"$DATA/fastcgi.pid"

cat >"$DATA/nginx/nginx.conf" <<CONF
worker_processes 1;
pid $DATA/nginx/nginx.pid;
error_log $DATA/nginx/error.log;
events { worker_connections 64; }
http {
    include /etc/nginx/mime.types;
    access_log $DATA/nginx/access.log;
    client_body_temp_path $DATA/nginx/body;
    fastcgi_temp_path $DATA/nginx/fastcgi;
    proxy_temp_path $DATA/nginx/proxy;
    uwsgi_temp_path $DATA/nginx/uwsgi;
    scgi_temp_path $DATA/nginx/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/web;
        index index.aspx;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -e "$DATA/nginx/error.log" -c "$DATA/nginx/nginx.conf" -p "$DATA/nginx/"

# The first request compiles the pages; wait until the sign-in page answers.
i=0
until [ "$(curl -s -o /dev/null -w '%{http_code}' "$URL" || true)" = "200" ]; do
    i=$((i + 1))
    if [ $i -gt 120 ]; then
        echo "site did not answer; see $DATA/fastcgi.log and $DATA/nginx/error.log" >&2
        exit 1
    fi
    sleep 1
done
echo "$URL"
