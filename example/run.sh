#!/usr/bin/env bash
# Builds the library into example/bin and starts the example site on http://127.0.0.1:8080:
# fastcgi-mono-server4 on 127.0.0.1:9000 behind nginx. Stop it: kill $(cat /tmp/dalmero-example/*.pid)
set -e
site=$(cd "$(dirname "$0")" && pwd)
run=/tmp/dalmero-example
dotnet build "$site/../src/Sources/DALMERO.Utility" -o "$site/bin"
mkdir -p $run
cat > $run/nginx.conf <<EOF
user root;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_max_body_size 4m;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    server {
        listen 127.0.0.1:8080;
        root $site;
        location /files/ { alias $run/files/; }
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
EOF
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:$site/ /socket=tcp:127.0.0.1:9000 > $run/fastcgi.log 2>&1 &
echo $! > $run/fastcgi.pid
nginx -c $run/nginx.conf
