#!/usr/bin/env bash
# Builds, starts the spreadsheet stand-in in the background, runs the host example on this terminal's
# input, and stops the server when the example ends.
set -euo pipefail
cd "$(dirname "$0")"
for project in stubs/SheetsServer example; do
    log=$(dotnet build "$project" -nologo -v q 2>&1) || { echo "$log" >&2; exit 1; }
done
port=${SHEETS_PORT:-5055}
dotnet stubs/SheetsServer/bin/Debug/net10.0/SheetsServer.dll "$port" >/dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
SHEETS_URL=${SHEETS_URL:-http://127.0.0.1:$port/v4/spreadsheets/YOUR_SPREADSHEET_ID/values/} dotnet example/bin/Debug/net10.0/Example.dll
