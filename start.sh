#!/usr/bin/env bash
# Builds the controls, puts them into sample/bin, installs the trial licences into sample/ (existing
# ones stay, so the trial keeps counting) with the InstallUtil stand-in, and serves sample/ through
# Mono's FastCGI host behind nginx on 127.0.0.1:$PORT (default 8080). Ctrl-C stops both.
# Each argument VPATH:DIR (DIR relative to this folder) serves one more application, given the
# controls and licences the same way: the tests serve tests/site at /tests.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
export MONO_IOMAP=all

dotnet build DraveZa.sln -nologo -v quiet -clp:ErrorsOnly
APPS=/:$ROOT/sample
DIRS=sample
for app in "$@"; do
    APPS=$APPS,${app%%:*}:$ROOT/${app#*:}
    DIRS="$DIRS ${app#*:}"
done
for dir in $DIRS; do
    mkdir -p "$dir/bin"
    cp DraveZa.NavMenu/bin/Debug/net48/*.dll "$dir/bin/"
    mono stubs/InstallUtil/bin/Debug/net48/InstallUtil.exe /Path="$ROOT/$dir" DraveZa/bin/Debug/net48/DraveZa.dll
done

RUN=$(mktemp -d)
mkdir -p "$RUN/logs"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/logs/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN; fastcgi_temp_path $RUN; proxy_temp_path $RUN;
    uwsgi_temp_path $RUN; scgi_temp_path $RUN;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/sample;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF

trap 'kill $HOST $NGINX 2>/dev/null; wait; rm -rf "$RUN"' EXIT
trap 'exit 0' INT TERM
(cd sample && exec fastcgi-mono-server4 /applications=$APPS /socket=tcp:127.0.0.1:$FASTCGI_PORT) & HOST=$!
nginx -p "$RUN" -c "$RUN/nginx.conf" & NGINX=$!
echo "Serving http://127.0.0.1:$PORT/Default.aspx (Ctrl-C stops)"
wait
