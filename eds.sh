#!/usr/bin/env bash
# Builds EDS.exe, the stand-ins in stubs/ and the tests, installing Mono and Xvfb where missing.
#   bash eds.sh test    builds everything and runs the tests
#   bash eds.sh start [E10]   starts the stand-in server on stubs/data and EDS.exe beside it,
#                             through the Ensign stand-in, which sends it the lines typed here
set -eo pipefail
cd "$(dirname "$0")"
root=$(pwd)

install() {
  local need=""
  command -v mono >/dev/null || need="$need mono-devel"
  [ -f /usr/lib/mono/4.5/System.Windows.Forms.dll ] || need="$need libmono-system-windows-forms4.0-cil"
  command -v xvfb-run >/dev/null || need="$need xvfb"
  command -v xauth >/dev/null || need="$need xauth"
  command -v cc >/dev/null || need="$need gcc"
  if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
  fi
}

build() {
  install
  dotnet build tests/EDS.Tests.csproj -c Release -nologo -v q
  cc -shared -fPIC -Wall -o bin/libUser32.so stubs/user32/user32.c
  cp bin/libUser32.so tests/bin/
}

# Runs a command with a display: Xvfb's where there is none.
display() {
  if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a -s "-screen 0 1024x768x24" "$@"; fi
}

export MONO_IOMAP=all
case "$1" in
  test)
    build
    cd tests/bin
    set +e
    display mono xunit.console.exe EDS.Tests.dll -noappdomain -parallel none | tee "$root/tests/bin/results.txt"
    status=${PIPESTATUS[0]}
    # The plain closing line: N passed, N failed.
    awk -F'[:,] *' '/Total:/ { for (i = 1; i < NF; i++) { if ($i ~ /Total$/) t = $(i+1); if ($i ~ /Failed$/ || $i ~ /Errors$/) f += $(i+1) } }
      END { print t - f " passed, " f " failed" }' "$root/tests/bin/results.txt"
    exit $status
    ;;
  start)
    # The builds read nothing of what is typed or piped: all of it goes to the Ensign stand-in.
    build </dev/null
    dotnet build stubs/ensign/Ensign.csproj -c Release -nologo -v q </dev/null
    export DDFPLUS_SERVER=127.0.0.1:7500 http_proxy=http://127.0.0.1:7501/
    export EDS_WINDOWS="${EDS_WINDOWS:-$root/bin/windows}"
    mkdir -p "$EDS_WINDOWS"
    mono bin/server/FeedServer.exe stubs/data 7500 7501 &
    server=$!
    trap 'kill $server' EXIT
    cd bin
    display mono Ensign.exe "${@:2}"
    ;;
  *)
    echo "usage: bash eds.sh test|start [E10]" >&2
    exit 2
    ;;
esac
