#!/usr/bin/env bash
# build | start | test | example — see README.md.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
cd "$ROOT"
XUNIT_VERSION=2.9.3

build() {
    [ -d node_modules/jquery ] || npm install --no-audit --no-fund --loglevel=error
    dotnet build TallaTor.sln -nologo -v q
}

# Lays the site out in $RUN/site and starts Xvfb, fastcgi-mono-server4 and nginx on 127.0.0.1:$PORT.
start_site() {
    RUN=$1 PORT=$2
    local site=$RUN/site fastcgi_port=$((PORT + 1000)) display=:$((PORT % 1000 + 100))
    mkdir -p "$site/bin" "$site/App_Data" "$RUN/tmp"
    tar -C TallaTor/web --exclude=./App_Data -cf - . | tar -C "$site" -xf -
    cp -rn TallaTor/web/App_Data/. "$site/App_Data/"
    cp TallaTor/bin/Debug/net48/*.dll stubs/SqlServerStandIn/bin/Debug/net48/SqlServerStandIn.exe "$site/bin/"
    cp node_modules/jquery/dist/jquery.js "$site/contents/scripts/jquery.js"
    if [ ! -f "$site/App_Data/tallator.db" ]; then
        mono "$site/bin/SqlServerStandIn.exe" "Data Source=$site/App_Data/tallator.db" "$site/App_Data/install.sql"
    fi
    sed -e "s#@RUN@#$RUN#g" -e "s#@SITE@#$site#g" -e "s#@PORT@#$PORT#g" -e "s#@FASTCGI_PORT@#$fastcgi_port#g" \
        TallaTor/nginx.conf > "$RUN/nginx.conf"
    Xvfb "$display" -screen 0 1024x768x24 -nolisten tcp >"$RUN/xvfb.log" 2>&1 &
    PIDS="$!"
    export DISPLAY=$display
    (cd "$site" && exec fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fastcgi_port >"$RUN/fastcgi.log" 2>&1) &
    PIDS="$PIDS $!"
    nginx -c "$RUN/nginx.conf" -p "$RUN" >"$RUN/nginx.log" 2>&1 &
    PIDS="$PIDS $!"
    trap stop_site EXIT
    for _ in $(seq 1 120); do
        curl -sf -o /dev/null -m 60 "http://127.0.0.1:$PORT/login.aspx" && return 0
        sleep 1
    done
    echo "the site did not answer; see $RUN/*.log" >&2
    return 1
}

stop_site() {
    [ -n "${PIDS:-}" ] && kill $PIDS 2>/dev/null || true
    wait 2>/dev/null || true
    PIDS=
}

case "${1:-}" in
    build)
        build ;;
    start)
        build
        start_site "$ROOT/.run/start" "${PORT:-8080}"
        echo "TallaTor admin site: http://127.0.0.1:$PORT/  (Ctrl+C stops it)"
        wait ;;
    test)
        build
        rm -rf "$ROOT/.run/test"
        start_site "$ROOT/.run/test" "${PORT:-8089}"
        packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
        status=0
        SITE_URL="http://127.0.0.1:$PORT/" SITE_DIR="$RUN/site/" \
            mono "$packages/xunit.runner.console/$XUNIT_VERSION/tools/net48/xunit.console.exe" \
            tests/Tests/bin/Debug/net48/Tests.dll -noshadow -xml "$RUN/results.xml" || status=$?
        python3 -c "import sys,xml.etree.ElementTree as E; a=E.parse(sys.argv[1]).getroot().find('assembly'); print('%s passed, %s failed, %s skipped' % (a.get('passed'), int(a.get('failed'))+int(a.get('errors')), a.get('skipped')))" "$RUN/results.xml" || status=1
        exit $status ;;
    *)
        echo "usage: ./run.sh build|start|test" >&2
        exit 2 ;;
esac
