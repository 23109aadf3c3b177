#!/usr/bin/env bash
# Lays out an install from the build, as the packages, 001 and the wizard's Config expect it, and
# writes its registry values into Mono's registry:
#   <root>/VSWizard/bin            the wizard assembly (and SetGalsaZaWebDAVServerLicense.exe)
#   <root>/Server/bin/.Net 4.0     the engine (its stand-in)
#   <root>/VSWizardSampleModel     the sample model
#   HKLM\SOFTWARE\GalsaZa\WebDAV Server Engine .NET: one value per package version = <root>/VSWizard,
#   and InstallPath = <root>/, which 4.0.2416 reads under a 14.0 registry root (as <root>/v4.0.2416\VSWizard14);
#   <root>/VSWizard11, where 002 registers the wizard when Visual Studio 2012's TextTemplating is there.
# Usage: bash install.sh [root]   (default ~/GalsaZaWebDAV); run `bash build.sh build` first.
set -euo pipefail
cd "$(dirname "$0")"
root=$(realpath -m "${1:-$HOME/GalsaZaWebDAV}")
mkdir -p "$root/VSWizard/bin" "$root/Server/bin/.Net 4.0"
cp GalsaZa.WebDAV.Server.Wizard/bin/Debug/* "$root/VSWizard/bin/"
if [ -d SetGalsaZaWebDAVServerLicense/bin/Debug ]; then cp SetGalsaZaWebDAVServerLicense/bin/Debug/* "$root/VSWizard/bin/"; fi
cp stubs/GalsaZa.WebDAV.Server/bin/Debug/GalsaZa.WebDAV.Server.dll "$root/Server/bin/.Net 4.0/"
rm -rf "$root/VSWizardSampleModel" && cp -r VSWizardSampleModel "$root/"
ln -sfn . "$root/v4.0.2416" && ln -sfn VSWizard "$root/VSWizard14" && ln -sfn VSWizard "$root/VSWizard11"
csharp -e '
var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\GalsaZa\WebDAV Server Engine .NET");
foreach (var version in new[] { "3.6.1443", "3.6.1472", "3.6.1525", "3.7.1638", "4.0.2416" })
    key.SetValue(version, "'"$root"'/VSWizard");
key.SetValue("InstallPath", "'"$root"'/");'
echo "installed in $root"
