#!/usr/bin/env bash
# Serves the site folder $1 (default src) at http://127.0.0.1:$2/ (default 8080):
# fastcgi-mono-server4 on the next port behind nginx, both on 127.0.0.1 only, until stopped.
set -e
site=$(cd "${1:-src}" && pwd)
port=${2:-8080}
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            fastcgi_pass 127.0.0.1:$((port + 1));
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
env -u DISPLAY fastcgi-mono-server4 "/applications=/:$site/" /socket=tcp:127.0.0.1:$((port + 1)) &
mono=$!
nginx -e "$run/error.log" -p "$run" -c "$run/nginx.conf" &
web=$!
trap 'exit' INT TERM
trap 'kill $mono $web 2>/dev/null; wait; rm -rf "$run"' EXIT
echo "Serving $site at http://127.0.0.1:$port/"
wait
