#!/usr/bin/env bash
# Sets up what the project needs (Mono, Xvfb and gcc from Debian's packages, when missing), builds
# every part and runs the tests under Mono. Usage: bash build.sh [setup|build|test] (all three by default).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all

setup() {
  if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v gcc >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb gcc
  fi
}

build() {
  dotnet build Backend.slnx -nologo -v q
}

test() {
  local out
  out=$(mktemp)
  set +e
  LD_LIBRARY_PATH=$PWD/stubs/ObjectPicker/bin/Debug/native xvfb-run -a mono tests/bin/Debug/runner/xunit.console.exe tests/bin/Debug/Backend.Tests.dll -noappdomain 2>&1 | tee "$out"
  local rc=${PIPESTATUS[0]}
  set -e
  # The plain closing line: "N passed, N failed".
  awk -F'[:,] *' '/Total: /{for(i=1;i<NF;i++){if($i~/Total$/)t=$(i+1);if($i~/Errors$/)e=$(i+1);if($i~/Failed$/)f=$(i+1);if($i~/Skipped$/)s=$(i+1)}}
    END{print "tests: " t-e-f-s " passed, " f+e " failed, " s+0 " skipped"}' "$out"
  rm -f "$out"
  return "$rc"
}

if [ $# -eq 0 ]; then set -- setup build test; fi
for step in "$@"; do "$step"; done
