#!/usr/bin/env bash
# Start script (stand-in for double-clicking APP1.exe on Windows): builds what is missing, starts
# the module stand-in on /dev/ttyACM0, makes the drivers folder stand-in and runs the program
# through the launcher with the modem-lines library and the font aliases. A command given as
# arguments (the tests' runner) is run in the program's place, among the same stand-ins.
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
out=$stubs/../src/bin/Debug
[ -f "$out/APP1.exe" ] || xbuild /nologo /v:quiet "$stubs/../src/APP1.csproj"
[ -f "$out/modemlines.so" ] || gcc -shared -fPIC -o "$out/modemlines.so" "$stubs/modemlines.c" -ldl
[ -f "$out/Launcher.exe" ] || mcs -r:System.Windows.Forms -out:"$out/Launcher.exe" "$stubs/Launcher.cs"
python3 "$stubs/module.py" /dev/ttyACM0 &
module=$!
trap 'kill $module' EXIT
for i in $(seq 50); do [ -e /dev/ttyACM0 ] && break; sleep 0.1; done
[ $# -gt 0 ] || set -- mono Launcher.exe APP1.exe
cd "$out"
mkdir -p C:/Windows/SysNative/drivers
touch C:/Windows/SysNative/drivers/CH341SER.SYS
LD_PRELOAD="$out/modemlines.so" MONO_IOMAP=all FONTCONFIG_FILE="$stubs/fonts.conf" "$@"
