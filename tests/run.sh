#!/usr/bin/env bash
# Builds everything, then runs the tests under Mono, the form tests under Xvfb, from a copy
# of the test build in a temp folder, where TmsApi writes its log; the folder goes afterwards.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build TMS.slnx -nologo -v quiet
out=$(mktemp -d)
trap 'rm -rf "$out"' EXIT
cp -r tests/bin/Debug/net48/. "$out"
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" "$out/TMS.Tests.dll" -noshadow
