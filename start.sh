#!/bin/bash
# Serves the site with Mono's fastcgi-mono-server4 behind nginx on 127.0.0.1.
# Usage: ./start.sh [http port, 8080] [fastcgi port, 9000] [site folder, src/POS_WEB]; Ctrl-C stops it.
PORT=${1:-8080}
FASTCGI=${2:-9000}
SITE=$(realpath "${3:-$(dirname "$0")/src/POS_WEB}")
[ -f "$SITE/App_Data/POS.db" ] || sqlite3 "$SITE/App_Data/POS.db" < "$SITE/App_Data/POS.sql"
RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
events {}
http {
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FASTCGI;
        }
    }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null' EXIT
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FASTCGI &
nginx -c "$RUN/nginx.conf" -g 'daemon off;' &
wait
