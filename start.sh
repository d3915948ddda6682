#!/bin/bash
# Starts a program of the suite from the program folder out/, e.g. ./start.sh netnovel_main.exe
# (tool/textsave2.exe, netnovel_storage.exe ...); ./start.sh --test runs the tests.
cd "$(dirname "$0")"
export MONO_IOMAP=all ALSA_CONFIG_PATH="$PWD/stubs/alsa-null.conf" DISPLAY="${DISPLAY:-:99}"
pgrep -x PCTalker >/dev/null || (setsid out/PCTalker >/dev/null 2>&1 &)
pgrep -f stubs/novelsite.py >/dev/null || (setsid python3 stubs/novelsite.py >/dev/null 2>&1 &)
for i in $(seq 50); do
	python3 -c "import socket; socket.create_connection(('127.0.0.1', 8931))" 2>/dev/null && break
	sleep 0.1
done
if [ "$1" = --test ]; then
	mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/tests.dll "${@:2}" | tee /tmp/netnovel-test.log
	rc=${PIPESTATUS[0]}
	sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/netnovel-test.log |
		awk '{ print "tests: " $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed, " $4 " skipped" }'
	exit $rc
fi
cd out
exec mono "$@"
