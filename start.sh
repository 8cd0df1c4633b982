#!/usr/bin/env bash
# Builds and starts both web apps on 127.0.0.1: Aanwezigheden on port 8081, SellaNex on port 8082.
# Starts PostgreSQL, creates each app's database and schema when missing, runs a FastCGI Mono
# server per app with nginx in front, and waits until both answer.  `./start.sh stop` stops them.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
APPS="aanwezigheden:8081:9081:Aanwezigheden.Web:be.evtevik.aanwezigheden.db/schema.sql
sellanex:8082:9082:SellaNex/src:SellaNex/schema.sql"

stop() {
    for pid in "$RUN"/*.pid; do
        if [ -f "$pid" ]; then kill "$(cat "$pid")" 2>/dev/null || true; rm -f "$pid"; fi
    done
}
stop
if [ "${1:-}" = stop ]; then exit 0; fi

service postgresql start >/dev/null
until su postgres -c "pg_isready -q"; do sleep 1; done
sql() { su postgres -c "psql -tAc \"$1\""; }
for app in $APPS; do
    IFS=: read -r name port fcgi root schema <<< "$app"
    [ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = '$name'")" = 1 ] || sql "CREATE ROLE $name LOGIN PASSWORD '$name'"
    [ "$(sql "SELECT 1 FROM pg_database WHERE datname = '$name'")" = 1 ] || sql "CREATE DATABASE $name OWNER $name"
    PGPASSWORD=$name PGOPTIONS='-c client_min_messages=warning' \
        psql -h localhost -U "$name" -d "$name" -q -v ON_ERROR_STOP=1 -f "$schema"
done

dotnet build "$ROOT/Aanwezigheden.slnx" -nologo -v q -clp:ErrorsOnly

mkdir -p "$RUN/tmp"
chmod 777 "$RUN/tmp"
SERVERS=""
for app in $APPS; do
    IFS=: read -r name port fcgi root schema <<< "$app"
    fastcgi-mono-server4 /applications=/:"$ROOT/$root" /socket=tcp:127.0.0.1:"$fcgi" > "$RUN/$name.log" 2>&1 &
    echo $! > "$RUN/$name.pid"
    SERVERS="$SERVERS
    server {
        listen 127.0.0.1:$port;
        root $ROOT/$root;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO \"\";
            fastcgi_index Default.aspx;
            fastcgi_pass 127.0.0.1:$fcgi;
        }
    }"
done
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi;
    scgi_temp_path $RUN/tmp/scgi;
$SERVERS
}
CONF
nginx -c "$RUN/nginx.conf"

for app in $APPS; do
    IFS=: read -r name port fcgi root schema <<< "$app"
    for i in $(seq 120); do
        curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx" && break
        sleep 1
    done
    curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx" || { echo "$name did not start: see $RUN/$name.log"; exit 1; }
    echo "$name: http://127.0.0.1:$port/Default.aspx"
done
