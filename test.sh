#!/usr/bin/env bash
# Builds VelreNex and runs its tests under Mono: windows under Xvfb, serial tests against a socat pty
# pair with the modem-line preload library (stubs/), every socket inside a network namespace made
# here (lo up, default route on lo), so that no packet leaves this machine.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/VelreNex.Tests

ns=velrenex-test-$$
pair=
cleanup() {
	[ -n "$pair" ] && kill "$pair" 2>/dev/null
	ip netns del "$ns" 2>/dev/null || true
}
trap cleanup EXIT

bash stubs/serial-pair.sh /dev/ttyUSB0 /dev/ttyUSB1 &
pair=$!
for _ in $(seq 100); do [ -e /dev/ttyUSB0 ] && [ -e /dev/ttyUSB1 ] && break; sleep 0.1; done

ip netns add "$ns"
ip netns exec "$ns" ip link set lo up
ip netns exec "$ns" ip route add default dev lo
ip netns exec "$ns" env LD_PRELOAD="$PWD/stubs/modemlines.so" DOTNET_CLI_TELEMETRY_OPTOUT=1 \
	xvfb-run -a dotnet test tests/VelreNex.Tests --no-build "$@"
