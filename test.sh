#!/usr/bin/env bash
# Builds the station and its tests, starts the stand-ins (stubs/start.sh) and runs the tests under
# Mono with xunit's console runner. Extra arguments go to the runner (for example -method NAME).
set -e
cd "$(dirname "$0")"
source stubs/start.sh
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" bin/UploadEL.Tests.dll -noshadow -parallel none "$@"
