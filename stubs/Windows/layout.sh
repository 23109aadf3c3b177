#!/usr/bin/env bash
# Stand-in for the Windows folder that 002 (AppHelper) reads. Under Mono the program's Windows folder
# is empty, so its paths such as Microsoft.NET\Framework\v4.0.30319\regasm.exe are relative to the
# working directory, backslashes and all: the file and folder calls look for entries with those
# names, and the runtime, with MONO_IOMAP=all, starts a program from the same path as nested
# folders. This lays out both forms in <folder>, with the regasm stand-in.
# Usage: bash stubs/Windows/layout.sh <folder> [--texttemplating11] [--v2-only]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
folder=$1; shift
mkdir -p "$folder/Microsoft.NET\\assembly\\GAC_MSIL"
framework=v4.0.30319
for option in "$@"; do
  case "$option" in
    --texttemplating11) mkdir -p "$folder/Microsoft.NET\\assembly\\GAC_MSIL/Microsoft.VisualStudio.TextTemplating.11.0" ;;
    --v2-only) framework=v2.0.50727 ;;
  esac
done
mkdir -p "$folder/Microsoft.NET/Framework/$framework"
cp "$here/Regasm/bin/Debug/regasm.exe" "$folder/Microsoft.NET/Framework/$framework/regasm.exe"
ln -sfn "Microsoft.NET/Framework/$framework/regasm.exe" "$folder/Microsoft.NET\\Framework\\$framework\\regasm.exe"
echo "Windows folder stand-in in $folder"
