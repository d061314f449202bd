#!/usr/bin/env bash
# Stand-in for serial hardware: builds the modem-line preload library (modemlines.c) and starts a
# linked pty pair with socat, by default /dev/ttyUSB0 <-> /dev/ttyUSB1, which Mono's
# SerialPort.GetPortNames lists. Runs until killed. Start the program or the tests with
#   LD_PRELOAD=<this folder>/modemlines.so
# Usage: bash stubs/serial-pair.sh [END_A] [END_B]
set -e
here=$(cd "$(dirname "$0")" && pwd)
gcc -shared -fPIC -O2 -o "$here/modemlines.so" "$here/modemlines.c" -ldl
a=${1:-/dev/ttyUSB0}
b=${2:-/dev/ttyUSB1}
exec socat "pty,raw,echo=0,link=$a" "pty,raw,echo=0,link=$b"
