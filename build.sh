#!/usr/bin/env bash
# Sets up what the project needs (Mono, Xvfb, xdpyinfo and gcc from Debian's packages, when missing), builds
# every part and runs the tests under Mono. Usage: bash build.sh [setup|build|test] (all three by default).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all

setup() {
  if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xdpyinfo >/dev/null \
    || ! command -v gcc >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb x11-utils gcc
  fi
}

build() {
  dotnet build Backend.slnx -nologo -v q
}

test() {
  local out xlog rc try
  out=$(mktemp) xlog=$(mktemp)
  set +e
  # xvfb-run -a runs the command even when none of its Xvfb starts, and Mono's forms then fail for the
  # whole run; so the tests start only on a display that answers, else Xvfb's own messages are shown and
  # another Xvfb is started.
  for try in 1 2 3; do
    LD_LIBRARY_PATH=$PWD/stubs/ObjectPicker/bin/Debug/native xvfb-run -a -e "$xlog" \
      sh -c 'xdpyinfo >/dev/null 2>&1 || { echo "No display answers."; exit 1; }; exec "$@"' tests \
      mono tests/bin/Debug/runner/xunit.console.exe tests/bin/Debug/Backend.Tests.dll -noappdomain 2>&1 | tee "$out"
    rc=${PIPESTATUS[0]}
    grep -q '^No display answers' "$out" || break
    echo "Xvfb did not answer (try $try of 3):"; cat "$xlog"; : >"$xlog"; sleep 10
  done
  rm -f "$xlog"
  set -e
  # The plain closing line: "N passed, N failed".
  awk -F'[:,] *' '/Total: /{for(i=1;i<NF;i++){if($i~/Total$/)t=$(i+1);if($i~/Errors$/)e=$(i+1);if($i~/Failed$/)f=$(i+1);if($i~/Skipped$/)s=$(i+1)}}
    END{print "tests: " t-e-f-s " passed, " f+e " failed, " s+0 " skipped"}' "$out"
  rm -f "$out"
  return "$rc"
}

if [ $# -eq 0 ]; then set -- setup build test; fi
for step in "$@"; do "$step"; done
