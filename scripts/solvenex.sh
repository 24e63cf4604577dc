#!/usr/bin/env bash
# Starts SolveNex from its build folder (profiles/ beside it) with the stand-in Windows (stubs/windows):
# libUser32.so beside the program, QRes.exe, SetDpi.exe, powershell.exe and UWPLaunch.exe on PATH,
# the state in WINDOWS_STATE (default /tmp/windows-state). Without a DISPLAY it starts Xvfb on :7
# with a system tray (trayer). Arguments go to SolveNex (-user NAME, -no_mouse).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/setup.sh"
dotnet build "$root/SolveNex/SolveNex.csproj" -nologo -v q
out="$root/SolveNex/bin/Debug"
gcc -shared -fPIC -o "$out/libUser32.so" "$root/stubs/windows/User32.c"
mkdir -p "$out/profiles"
export PATH="$root/stubs/windows/programs:$root/stubs/wmic:$PATH"
export WINDOWS_STATE="${WINDOWS_STATE:-/tmp/windows-state}"
if [ -z "${DISPLAY:-}" ]; then
    export DISPLAY=:7
    (Xvfb :7 -screen 0 1280x800x24 >/dev/null 2>&1 &)
    sleep 1
    (trayer --edge top --align right --widthtype pixel --width 100 --heighttype pixel --height 24 >/dev/null 2>&1 &)
    sleep 1
fi
cd "$out"
exec mono SolveNex.exe "$@"
