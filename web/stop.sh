#!/bin/bash
# Stops nginx and fastcgi-mono-server4 started by start.sh; with --db also MariaDB.
set -e
WEB="$(cd "$(dirname "$0")" && pwd)"
RUN="$WEB/run"

stop_pid() {  # pid file
  [ -f "$1" ] || return 0
  local pid; pid=$(cat "$1")
  if kill "$pid" 2>/dev/null; then
    for i in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
    kill -9 "$pid" 2>/dev/null || true
  fi
  rm -f "$1"
}
stop_pid "$RUN/nginx.pid"
stop_pid "$RUN/fastcgi.pid"

if [ "$1" = "--db" ]; then
  mysqladmin shutdown 2>/dev/null || true
fi
echo "WEBBL stopped"
