#!/bin/bash
# Starts the SchoolApp web site (001_SchoolApp/src: the WebForms pages) on this machine:
#   MariaDB (Debian's package) with the database "schoolapp", its tables (schema.sql) and a first
#   administrator, then the site under Mono's ASP.NET FastCGI host behind nginx, on 127.0.0.1:PORT.
# Usage: run-site.sh [PORT]        start (default port 8080); browse http://127.0.0.1:PORT/login.aspx
#        run-site.sh stop [PORT]   stop the host and nginx started for PORT (MariaDB keeps running)
# First administrator: login code DIR1.50001, password $ADMIN_PASSWORD (default Admin#1234), made only
# while the database has no user, with the school it belongs to ("Head office", school code 50001).
# Installs what it needs with apt-get when it is missing (needs root).
set -e
here=$(cd "$(dirname "$0")" && pwd)
action=start
if [ "$1" = "stop" ]; then action=stop; shift; fi
port=${1:-8080}
run=${SITE_RUN_DIR:-/tmp/schoolapp-web-$port}

stop_site() {
    for name in nginx fcgi; do
        if [ -f "$run/$name.pid" ]; then
            pid=$(cat "$run/$name.pid")
            kill "$pid" 2>/dev/null || true
            # wait for it to end, for it holds its port till then: gone, or a zombie (Z) none of whose threads (l) run
            for i in $(seq 1 300); do
                ps -o stat= -p "$pid" | grep -qv '^Z[^l]*$' || break
                sleep 0.1
            done
            rm -f "$run/$name.pid"
        fi
    done
}

if [ "$action" = "stop" ]; then
    stop_site
    exit 0
fi

fcgi_port=${FCGI_PORT:-$((port + 1))}
admin_password=${ADMIN_PASSWORD:-Admin#1234}

# 1. Packages: MariaDB, Mono's ASP.NET FastCGI host, nginx.
if ! command -v mariadbd >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null; then
    apt-get update -qq >/dev/null
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server mono-fastcgi-server4 nginx-light curl >/dev/null
fi

# 2. MariaDB, the database, its user (the one Web.config's connString names), the tables, the first administrator.
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null
fi
mysql -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS schoolapp;
CREATE USER IF NOT EXISTS 'schoolapp'@'localhost' IDENTIFIED BY 'schoolapp';
CREATE USER IF NOT EXISTS 'schoolapp'@'127.0.0.1' IDENTIFIED BY 'schoolapp';
GRANT ALL ON schoolapp.* TO 'schoolapp'@'localhost';
GRANT ALL ON schoolapp.* TO 'schoolapp'@'127.0.0.1';
SQL
mysql -uroot schoolapp < "$here/schema.sql"
password_hash=$(printf '%s' "$admin_password" | sha256sum | cut -d' ' -f1)   # as login.aspx.cs checks it
mysql -uroot schoolapp <<SQL
INSERT INTO Schools (Name, SchoolCode)
    SELECT 'Head office', '50001' FROM DUAL
    WHERE NOT EXISTS (SELECT 1 FROM Users) AND NOT EXISTS (SELECT 1 FROM Schools WHERE SchoolCode = '50001');
INSERT INTO Users (SchoolId, Name, Username, Email, Phone, Password, Role, RoleShort, LoginCode)
    SELECT Id, 'Administrator', 'admin', 'admin@localhost', '-', '$password_hash', 'Director', 'DIR', 'DIR1.50001'
    FROM Schools WHERE SchoolCode = '50001' AND NOT EXISTS (SELECT 1 FROM Users) LIMIT 1;
SQL

# 3. The site: built into $run/site (pages with their folders, assemblies in bin/).
mkdir -p "$run"
dotnet build "$here/SchoolApp.Web.csproj" -nologo -v q -o "$run/site" >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }

# 4. The host: fastcgi-mono-server4 on 127.0.0.1:$fcgi_port, nginx on 127.0.0.1:$port in front of it.
stop_site
cat >"$run/nginx.conf" <<EOF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_max_body_size 10m;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        root $run/site;
        index default.aspx;
        location / {
            fastcgi_pass 127.0.0.1:$fcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
EOF
setsid fastcgi-mono-server4 --applications=/:"$run/site" --socket=tcp:127.0.0.1:$fcgi_port \
    --printlog --loglevels=Standard </dev/null >"$run/fcgi.log" 2>&1 &
echo $! >"$run/fcgi.pid"
nginx -c "$run/nginx.conf"

# 5. Wait for the first page (its first request compiles the pages).
for i in $(seq 1 120); do
    if [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/login.aspx")" = "200" ]; then
        echo "SchoolApp web site: http://127.0.0.1:$port/login.aspx"
        exit 0
    fi
    sleep 1
done
echo "the site did not answer on port $port; see $run/fcgi.log and $run/nginx-error.log" >&2
exit 1
