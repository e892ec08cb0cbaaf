#!/bin/bash
# Starts WEBBL: MariaDB (db/setup.sh), build (skip with SKIP_BUILD=1),
# fastcgi-mono-server4 on 127.0.0.1:9000 and nginx on 127.0.0.1:8080.
set -e
WEB="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(dirname "$WEB")"
RUN="$WEB/run"

"$WEB/stop.sh" >/dev/null 2>&1 || true
bash "$ROOT/db/setup.sh"

if [ "${SKIP_BUILD:-0}" != 1 ]; then
  dotnet build "$ROOT/src/WEBBL.csproj" -c Release -nologo -v q
fi

mkdir -p "$RUN/tmp" "$WEB/Logs"
export MONO_IOMAP=all
setsid fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:9000 \
  /logfile="$RUN/fastcgi.log" /loglevels=Standard \
  </dev/null >"$RUN/fastcgi.out.log" 2>"$RUN/fastcgi.err.log" &
echo $! >"$RUN/fastcgi.pid"

nginx -c "$WEB/nginx.conf" -p "$WEB/"

for i in $(seq 60); do
  code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/ || true)
  [ "$code" != 000 ] && [ "$code" != 502 ] && break
  sleep 1
done
if [ "$code" = 000 ] || [ "$code" = 502 ]; then
  echo "WEBBL did not answer (HTTP $code); see $RUN/*.log" >&2
  exit 1
fi
echo "WEBBL listening on http://127.0.0.1:8080/Service.ashx"
