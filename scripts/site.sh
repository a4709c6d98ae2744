#!/usr/bin/env bash
# site.sh start|stop: the site (Telnera.Promotion.Web/src, built into src/bin) under fastcgi-mono-server4
# behind nginx on 127.0.0.1:SITE_PORT. Settings (environment): RUN_DIR, SITE_PORT, FCGI_PORT.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN_DIR=${RUN_DIR:-$ROOT/.run}
SITE_PORT=${SITE_PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
SITE=$ROOT/Telnera.Promotion.Web/src
URL=http://127.0.0.1:$SITE_PORT
mkdir -p "$RUN_DIR/nginx"
case "$1" in
start)
  # Domain (the address the static-page managers fetch from) is this site's own address.
  grep -q "value=\"$URL\"" "$SITE/Web.config" ||
    sed -i "s#key=\"Domain\" value=\"[^\"]*\"#key=\"Domain\" value=\"$URL\"#" "$SITE/Web.config"
  if ! (exec 3<>/dev/tcp/127.0.0.1/$FCGI_PORT) 2>/dev/null; then
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT \
      >"$RUN_DIR/fastcgi.log" 2>&1 &
    echo $! > "$RUN_DIR/fastcgi.pid"
  fi
  if ! (exec 3<>/dev/tcp/127.0.0.1/$SITE_PORT) 2>/dev/null; then
    cat > "$RUN_DIR/nginx/nginx.conf" <<EOF
daemon off;
worker_processes 1;
pid $RUN_DIR/nginx/nginx.pid;
error_log $RUN_DIR/nginx/error.log;
events {}
http {
  access_log off;
  client_max_body_size 20m;
  client_body_temp_path $RUN_DIR/nginx/body;
  fastcgi_temp_path $RUN_DIR/nginx/fastcgi;
  proxy_temp_path $RUN_DIR/nginx/proxy;
  uwsgi_temp_path $RUN_DIR/nginx/uwsgi;
  scgi_temp_path $RUN_DIR/nginx/scgi;
  server {
    listen 127.0.0.1:$SITE_PORT;
    root $SITE;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
EOF
    nohup nginx -p "$RUN_DIR/nginx" -e "$RUN_DIR/nginx/error.log" -c "$RUN_DIR/nginx/nginx.conf" >/dev/null 2>&1 &
  fi
  # The first request starts the application (Global.asax) and compiles the page: give it time.
  for i in $(seq 120); do
    code=$(curl -s -o /dev/null -m 60 -w '%{http_code}' "$URL/Head.aspx" || true)
    [ "$code" = 200 ] && break
    sleep 1
  done
  [ "$code" = 200 ] || { echo "site did not answer at $URL (last status $code); see $RUN_DIR/fastcgi.log" >&2; exit 1; }
  ;;
stop)
  # Touching Web.config unloads the application, so Application_End runs (the static-page list is
  # saved in topicStatic/staticlist.txt) before the server is stopped.
  if [ -f "$RUN_DIR/fastcgi.pid" ]; then
    touch "$RUN_DIR/stop.mark" "$SITE/Web.config"
    for i in $(seq 20); do [ "$SITE/topicStatic/staticlist.txt" -nt "$RUN_DIR/stop.mark" ] && break; sleep 0.5; done
  fi
  for f in "$RUN_DIR/nginx/nginx.pid" "$RUN_DIR/fastcgi.pid"; do
    [ -f "$f" ] || continue
    pid=$(cat "$f"); kill "$pid" 2>/dev/null || true
    for i in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
    kill -9 "$pid" 2>/dev/null || true
  done
  rm -f "$RUN_DIR/fastcgi.pid" "$RUN_DIR/nginx/nginx.pid"
  ;;
esac
