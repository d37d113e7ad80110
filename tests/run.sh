#!/usr/bin/env bash
# Builds the solution and runs every test under Mono; prints "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build Reports.slnx -nologo -v q || exit 1
export MONO_IOMAP=all
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=$(mktemp)
mono "$runner" tests/bin/Debug/Tests.dll -parallel none "$@" | tee "$out"
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out" | tail -1 | {
  read total errors failed skipped || { echo "0 passed, 1 failed"; exit 1; }
  echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
}
rm -f "$out"
exit $rc
