#!/usr/bin/env bash
# Builds the station and its tests, starts the stand-ins (stubs/start.sh) and runs the tests under
# Mono with xunit's console runner. Extra arguments go to the runner (for example -method NAME).
set -eo pipefail
cd "$(dirname "$0")"
source stubs/start.sh
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" bin/UploadEL.Tests.dll -noshadow -parallel none "$@" | tee /tmp/uploadel-tests.log || status=$?
# xunit's summary "Total: T, Errors: E, Failed: F, Skipped: S" as a plain closing line.
counts=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' /tmp/uploadel-tests.log | tr -dc '0-9 ,' | tr ',' ' ')
read -r total errors failed skipped <<< "$counts"
[ -z "$total" ] || echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
exit $status
