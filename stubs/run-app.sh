#!/usr/bin/env bash
# Starts the school server stand-in on 127.0.0.1:$PORT (default 5080) and the phone host pointed at it.
# The phone host reads commands on standard input; the server stops when the phone host ends.
set -e
cd "$(dirname "$0")/.."
PORT="${PORT:-5080}"
dotnet build stubs/SchoolServer -v q -nologo >/dev/null
dotnet build stubs/PhoneHost -v q -nologo >/dev/null
dotnet run --no-build --project stubs/SchoolServer -- "$PORT" >/tmp/schoolserver-$PORT.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 1 60); do
	curl -s "http://127.0.0.1:$PORT/api/Init/Availability" >/dev/null && break
	sleep 0.5
done
SCHOOLAPP_SERVER_URL="http://127.0.0.1:$PORT" dotnet run --no-build --project stubs/PhoneHost
