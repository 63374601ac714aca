#!/usr/bin/env bash
# Runs the built tests under Mono with xunit's console runner and ends with "N passed, N failed".
# Build first: dotnet build MbxMig.sln
set -uo pipefail
cd "$(dirname "$0")/.."
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
dll=tests/MbxMig.Tests/bin/Debug/net48/MbxMig.Tests.dll
result=$(mktemp)
# The tests keep HKLM and the event log in folders of their own.
state=$(mktemp -d)
export MONO_REGISTRY_PATH="$state/registry" MONO_EVENTLOG_TYPE="local:$state/eventlog"
# The settings program's windows need a display.
display=""
[ -n "${DISPLAY:-}" ] || display="xvfb-run -a"
MONO_IOMAP=all $display mono "$runner" "$dll" -xml "$result" -parallel none
code=$?
python3 - "$result" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find('assembly')
    total, failed, skipped = int(a.get('total')), int(a.get('failed')) + int(a.get('errors', 0)), int(a.get('skipped'))
except Exception:
    total, failed, skipped = 0, 1, 0
print(f"{total - failed - skipped} passed, {failed} failed")
PY
rm -rf "$result" "$state"
exit $code
