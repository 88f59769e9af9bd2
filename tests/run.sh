#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono on a virtual screen.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/ZalleDor.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
MONO_IOMAP=all xvfb-run -a -s "-screen 0 1920x1080x24" \
    mono "$packages/xunit.runner.console/2.9.3/tools/net462/xunit.console.exe" \
    tests/bin/Debug/net48/ZalleDor.Tests.dll -parallel none -noshadow "$@"
