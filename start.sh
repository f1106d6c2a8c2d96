#!/usr/bin/env bash
# Starts DorneVik here: the backend server stand-in on 127.0.0.1 and the app in the host stand-in,
# which shows the app's pages as text and reads commands from standard input.
set -euo pipefail
cd "$(dirname "$0")"
port=${DORNEVIK_API_PORT:-5080}
dotnet build stubs/DorneVikHost/DorneVikHost.csproj -v q -nologo -clp:NoSummary >&2
dotnet build stubs/DorneVikApi/DorneVikApi.csproj -v q -nologo -clp:NoSummary >&2
# The server prints the codes it sends (the SMS gateway's part) into this file.
log=${DORNEVIK_API_LOG:-/tmp/dornevik-api.log}
dotnet stubs/DorneVikApi/bin/Debug/net10.0/DorneVikApi.dll --urls "http://127.0.0.1:$port" > "$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until curl -s "http://127.0.0.1:$port/api/BusinessData/countries" > /dev/null; do sleep 0.3; done
echo "server: http://127.0.0.1:$port (sent codes are written to $log)" >&2
# A new install each start, since the server keeps its members in memory only.
export DORNEVIK_HOST_DATA=${DORNEVIK_HOST_DATA:-$(mktemp -d)}
DORNEVIK_API_HOST="http://127.0.0.1:$port" dotnet stubs/DorneVikHost/bin/Debug/net10.0/DorneVikHost.dll
