#!/usr/bin/env bash
# Builds everything and runs all tests under Mono; ends with "N passed, N failed".
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/setup.sh"
bash "$root/scripts/mariadb.sh"
export PATH="$root/stubs/wmic:$PATH"
cd "$root"
dotnet build RentalGames.sln -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
cd "$root/tests/bin/Debug"
set +e
rm -f "$root/tests/result.xml"
mono "$runner" Tests.dll -noshadow -verbose -xml "$root/tests/result.xml"
set -e
python3 - "$root/tests/result.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
total, passed = int(a.get('total')), int(a.get('passed'))
failed = int(a.get('failed')) + int(a.get('errors'))
print(f"{passed} passed, {failed} failed, {a.get('skipped')} skipped")
sys.exit(0 if failed == 0 and total > 0 else 1)
PY
