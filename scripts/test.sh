#!/usr/bin/env bash
# Builds everything and runs all tests under Mono; ends with "N passed, N failed".
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/setup.sh"
bash "$root/scripts/mariadb.sh"
export PATH="$root/stubs/windows/programs:$root/stubs/wmic:$PATH"
export WINDOWS_STATE="$root/tests/bin/Debug/windows-state"
cd "$root"
dotnet build RentalGames.sln -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net472"
gcc -shared -fPIC -o "$root/tests/bin/Debug/libUser32.so" "$root/stubs/windows/User32.c"
cd "$root/tests/bin/Debug"
# the runner beside the tests, which run in its domain: the tray form's X11 link outlives a domain unload
cp "$runner"/* .
set +e
rm -f "$root/tests/result.xml"
run=(mono xunit.console.exe Tests.dll -noappdomain -verbose -xml "$root/tests/result.xml")
# SolveNex's form and its message boxes need a display
[ -n "${DISPLAY:-}" ] || run=(xvfb-run -a -s "-screen 0 1280x800x24" "${run[@]}")
timeout 1800 "${run[@]}"
set -e
python3 - "$root/tests/result.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
total, passed = int(a.get('total')), int(a.get('passed'))
failed = int(a.get('failed')) + int(a.get('errors'))
print(f"{passed} passed, {failed} failed, {a.get('skipped')} skipped")
sys.exit(0 if failed == 0 and total > 0 else 1)
PY
